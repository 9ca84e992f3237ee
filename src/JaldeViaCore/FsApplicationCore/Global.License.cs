using System;

namespace JaldeVia.FsApplicationCore
{
    public static partial class Global
    {
        #region Licence

        /// <summary>
        /// Gets the address of the maker's licence server, from the global setting
        /// <c>LicenseServerUrl</c>; empty when it is not set.
        /// </summary>
        public static string LicenseServerUrl
        {
            get { return ReadGlobalConfigSetting<string>("LicenseServerUrl", String.Empty); }
        }

        #endregion
    }
}
