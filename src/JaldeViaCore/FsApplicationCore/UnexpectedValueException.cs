using System;
using System.Globalization;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Thrown where a switch meets a value it has no case for.
    /// </summary>
    public class UnexpectedValueException : Exception
    {
        #region Constructor

        /// <summary>
        /// Creates the exception for the value.
        /// </summary>
        /// <param name="value">The value without a case.</param>
        public UnexpectedValueException(object value)
            : base(String.Format(CultureInfo.InvariantCulture, "Unexpected value: {0}", value))
        {
        }

        #endregion
    }
}
