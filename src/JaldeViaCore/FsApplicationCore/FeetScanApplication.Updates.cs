using System;
using System.IO;

using Microsoft.Win32;

using JaldeVia.FsApplicationCore.Manager;

namespace JaldeVia.FsApplicationCore
{
    public abstract partial class FeetScanApplication
    {
        #region Updates

        /// <summary>
        /// Reads the maker's version file for the about dialog. Errors are thrown, so the dialog
        /// shows them.
        /// </summary>
        /// <param name="url">Address of the version file.</param>
        /// <param name="downloadLink">Receives the address of the new setup.</param>
        /// <param name="isMandatory">Receives whether the new version is mandatory.</param>
        /// <returns>True when a newer version is available.</returns>
        public bool CheckForUpdate(string url, ref string downloadLink, ref bool isMandatory)
        {
            string setupFileUrl;
            bool isMandatoryVersion;

            if (!UpdateManager.ReadVersionInfo(url, out setupFileUrl, out isMandatoryVersion)) return false;

            downloadLink = setupFileUrl;
            isMandatory = isMandatoryVersion;
            return true;
        }

        /// <summary>
        /// Downloads the new setup to a file the user picks.
        /// </summary>
        /// <param name="downloadLink">Address of the setup.</param>
        public void DownloadUpdate(string downloadLink)
        {
            SaveFileDialog dialog = new SaveFileDialog();

            dialog.FileName = Path.GetFileName(new Uri(downloadLink).LocalPath);
            if (dialog.ShowDialog() != true) return;

            this.BeginWait();
            try
            {
                UpdateManager.DownloadFile(downloadLink, dialog.FileName);
            }
            catch (Exception ex)
            {
                LogError(ex);
                this.EndWait();
                this.ShowMessageBox(String.Format(LngTextProvider.GetText("MessageUpdateDownloadFailed"), ex.Message), MsgBoxButtons.OK, MsgBoxIcon.Error);
                return;
            }
            this.EndWait();
        }

        /// <summary>
        /// Downloads the new setup, starts it and quits the program (without asking when the update
        /// is mandatory).
        /// </summary>
        /// <param name="downloadLink">Address of the setup.</param>
        /// <param name="isMandatory">True for a mandatory update.</param>
        public void InstallUpdate(string downloadLink, bool isMandatory)
        {
            this.BeginWait();
            try
            {
                UpdateManager.InstallUpdate(Global.ApplicationName, downloadLink, isMandatory, force =>
                {
                    this.EndWait();
                    return this.QuitApplication(force);
                });
            }
            catch (Exception ex)
            {
                LogError(ex);
                this.EndWait();
                this.ShowMessageBox(String.Format(LngTextProvider.GetText("MessageUpdateDownloadFailed"), ex.Message), MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
        }

        #endregion
    }
}
