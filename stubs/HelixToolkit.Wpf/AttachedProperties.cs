// Stand-in for the HelixToolkit.Wpf 3D library, which no package registry serves: the name that
// models and visuals can carry.
using System.Windows;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Attached properties of 3D models and visuals.
    /// </summary>
    public static class AttachedProperties
    {
        /// <summary>
        /// The name of a model or visual (models have no Name property of their own).
        /// </summary>
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.RegisterAttached("Name", typeof(string), typeof(AttachedProperties));

        /// <summary>
        /// Gets the name of a model or visual; null when it has none.
        /// </summary>
        public static string GetName(this DependencyObject obj)
        {
            return (string)obj.GetValue(NameProperty);
        }

        /// <summary>
        /// Sets the name of a model or visual.
        /// </summary>
        public static void SetName(this DependencyObject obj, string value)
        {
            obj.SetValue(NameProperty, value);
        }
    }
}
