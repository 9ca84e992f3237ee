namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Texts of the analysis results.
    /// </summary>
    public static class AnalysisHelper
    {
        /// <summary>
        /// The text of a foot type in the current language (text key "FootType" + the member
        /// name), followed by the skew foot text (key "FootTypeSkewFoot") for a skew foot.
        /// </summary>
        /// <param name="footType">The foot type.</param>
        /// <param name="isSkewFoot">Whether the forefoot turns inwards.</param>
        public static string GetFootTypeText(FootType footType, bool isSkewFoot)
        {
            string text = LngTextProvider.GetText("FootType" + footType.ToString());
            if (isSkewFoot)
            {
                text += ", " + LngTextProvider.GetText("FootTypeSkewFoot");
            }
            return text;
        }
    }
}
