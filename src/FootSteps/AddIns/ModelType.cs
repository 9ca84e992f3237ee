/*
 * Distinguishes the two model kinds, Foot and Skeleton, as enum values.
 */
namespace JaldeVia.FootSteps.AddIns
{
    public enum ModelType
    {
        Foot,
        Skeleton
    }
}
