using System;
using System.ComponentModel;
using System.Globalization;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// A measuring correction in millimetres for each edge of a foot. It is a value: the settings
    /// dialog edits a copy and writes it back only when the user saves.
    /// </summary>
    [TypeConverter(typeof(FsPaddingConverter))]
    public struct FsPadding
    {
        #region Public Properties

        /// <summary>
        /// Gets or sets the correction at the left edge.
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// Gets or sets the correction at the top edge.
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// Gets or sets the correction at the right edge.
        /// </summary>
        public int Right { get; set; }

        /// <summary>
        /// Gets or sets the correction at the bottom edge.
        /// </summary>
        public int Bottom { get; set; }

        #endregion
    }

    /// <summary>
    /// Writes an <see cref="FsPadding"/> as the text "left,top,right,bottom" for the settings
    /// files, and reads it back.
    /// </summary>
    internal sealed class FsPaddingConverter : TypeConverter
    {
        #region Public Methods

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string[] parts = ((string)value).Split(',');

            return new FsPadding
            {
                Left = Int32.Parse(parts[0], CultureInfo.InvariantCulture),
                Top = Int32.Parse(parts[1], CultureInfo.InvariantCulture),
                Right = Int32.Parse(parts[2], CultureInfo.InvariantCulture),
                Bottom = Int32.Parse(parts[3], CultureInfo.InvariantCulture)
            };
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            FsPadding padding = (FsPadding)value;

            return String.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", padding.Left, padding.Top, padding.Right, padding.Bottom);
        }

        #endregion
    }
}
