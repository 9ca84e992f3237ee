using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;

namespace JaldeVia.FsApplicationCore.Manager
{
    /// <summary>
    /// Finds and installs new versions of the program. The maker publishes a plain-text version file
    /// of <c>name=value</c> lines:
    /// <code>
    /// Version=1.2.3.4
    /// Setup=FootStepsSetup.exe
    /// Mandatory=false
    /// </code>
    /// <c>Setup</c> is the address of the setup program; a relative address is taken from the
    /// version file's address. <c>Mandatory=true</c> marks a version the program must not run
    /// without.
    /// </summary>
    public static class UpdateManager
    {
        #region Private Fields

        private static Version m_CurrentVersion;

        #endregion

        #region Internal Properties

        /// <summary>
        /// The running version: the entry assembly's version unless set.
        /// </summary>
        internal static Version CurrentVersion
        {
            get
            {
                return m_CurrentVersion ?? Assembly.GetEntryAssembly().GetName().Version;
            }
            set { m_CurrentVersion = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the version file and tells whether it names a version newer than the running one.
        /// Runs on a worker thread at start: an unreachable server or a bad version file counts as no
        /// update (the error is logged).
        /// </summary>
        /// <param name="versionInfoUrl">Address of the version file.</param>
        /// <param name="setupFileUrl">Absolute address of the new setup; null without an update.</param>
        /// <param name="isMandatoryVersion">True when the new version is mandatory.</param>
        /// <returns>True when a newer version is available.</returns>
        public static bool CheckForUpdate(string versionInfoUrl, out string setupFileUrl, out bool isMandatoryVersion)
        {
            setupFileUrl = null;
            isMandatoryVersion = false;

            try
            {
                return ReadVersionInfo(versionInfoUrl, out setupFileUrl, out isMandatoryVersion);
            }
            catch (Exception ex)
            {
                FeetScanApplication.LogError(ex);
                setupFileUrl = null;
                isMandatoryVersion = false;
                return false;
            }
        }

        /// <summary>
        /// Downloads the setup into the temp folder, starts it and quits the program.
        /// </summary>
        /// <param name="applicationName">Name of the program; names the download folder.</param>
        /// <param name="setupFileUrl">Address of the setup.</param>
        /// <param name="isMandatory">True for a mandatory update: the program quits without asking.</param>
        /// <param name="quitApplication">Quits the program; its argument forces the quit.</param>
        public static void InstallUpdate(string applicationName, string setupFileUrl, bool isMandatory, Func<bool, bool> quitApplication)
        {
            string setupFile = DownloadSetup(setupFileUrl, Path.Combine(Path.GetTempPath(), applicationName + " Update"));

            ProcessStartInfo info = new ProcessStartInfo(setupFile);

            info.UseShellExecute = true;
            Process.Start(info);

            quitApplication(isMandatory);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Reads the version file and compares it with <see cref="CurrentVersion"/>; errors are thrown.
        /// </summary>
        internal static bool ReadVersionInfo(string versionInfoUrl, out string setupFileUrl, out bool isMandatoryVersion)
        {
            setupFileUrl = null;
            isMandatoryVersion = false;

            // The program's built-in address is written without a scheme.
            if (!versionInfoUrl.Contains("://")) versionInfoUrl = "http://" + versionInfoUrl;

            string text;

            using (HttpClient client = new HttpClient())
            {
                text = client.GetStringAsync(versionInfoUrl).GetAwaiter().GetResult();
            }

            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            foreach (string line in text.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int separator = line.IndexOf('=');

                if (separator > 0) values[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }

            string versionText, setupText, mandatoryText;

            if (!values.TryGetValue("Version", out versionText) || !values.TryGetValue("Setup", out setupText))
            {
                throw new InvalidDataException(String.Format("'{0}' is no version file.", versionInfoUrl));
            }

            if (Version.Parse(versionText) <= CurrentVersion) return false;

            setupFileUrl = new Uri(new Uri(versionInfoUrl), setupText).AbsoluteUri;
            isMandatoryVersion = values.TryGetValue("Mandatory", out mandatoryText) && Boolean.Parse(mandatoryText);
            return true;
        }

        /// <summary>
        /// Downloads a file to the given path.
        /// </summary>
        /// <returns>The path.</returns>
        internal static string DownloadFile(string url, string targetFile)
        {
            using (HttpClient client = new HttpClient())
            using (Stream source = client.GetStreamAsync(url).GetAwaiter().GetResult())
            using (FileStream target = File.Create(targetFile))
            {
                source.CopyTo(target);
            }

            return targetFile;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Downloads the setup into the given folder, under the file name of its address.
        /// </summary>
        /// <returns>The full path of the downloaded file.</returns>
        private static string DownloadSetup(string setupFileUrl, string targetDirectory)
        {
            Directory.CreateDirectory(targetDirectory);

            return DownloadFile(setupFileUrl, Path.Combine(targetDirectory, Path.GetFileName(new Uri(setupFileUrl).LocalPath)));
        }

        #endregion
    }
}
