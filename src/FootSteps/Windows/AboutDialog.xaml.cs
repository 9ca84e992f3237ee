using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace JaldeVia.FootSteps.Windows
{
    public partial class AboutDialog : System.Windows.Window
    {
        /// <summary>
        /// Core application that runs the update check, shows message boxes and downloads or
        /// installs updates; the constructor rejects null.
        /// </summary>
        private JaldeVia.FsApplicationCore.FeetScanApplication m_CoreApp = null;
        /// <summary>
        /// Filled through a ref parameter by CheckForUpdate and read by DownloadUpdate and
        /// InstallUpdate; it stays null until a check has run.
        /// </summary>
        private string                                          m_UpdateDownLoadLink = null;

        public AboutDialog(JaldeVia.FsApplicationCore.FeetScanApplication coreApp)
        {
            this.InitializeComponent();

            // InitializeComponent has already run at this point, so the window's controls exist
            // even when this throws.
            if (coreApp == null) throw new ArgumentNullException("coreApp");

            JaldeVia.FsApplicationCore.WpfHelper.SetOwnerOrMainWindow(this);
            m_CoreApp = coreApp;
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Reflection.AssemblyName assemblyInfo = this.GetType().Assembly.GetName();

            string version = String.Format("Version {0}", assemblyInfo.Version.ToString(3));
            string revision = String.Empty;

            if (assemblyInfo.Version.Revision != 0) revision = String.Format(", Revision {0}", assemblyInfo.Version.Revision);

            string copyright = String.Format("Copyright © {0} 2010-2021", JaldeVia.FsApplicationCore.Global.ManufacturerName);

            foreach (object a in this.GetType().Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyCopyrightAttribute), true))
            {
                System.Reflection.AssemblyCopyrightAttribute ca = a as System.Reflection.AssemblyCopyrightAttribute;

                if (ca != null) copyright = ca.Copyright;
            }

            this.versionLabel.Content = String.Format("{0} {4}{4}{1}{2}{4}{3}", JaldeVia.FsApplicationCore.Global.ApplicationName,version, revision, copyright, Environment.NewLine);

            this.hyperLinkTextBlock.Text = JaldeVia.FsApplicationCore.Global.VendorHomepage.Replace("http://", "");

            // Swaps the literal product word in the title for the configured application name.
            this.Title = this.Title.Replace("FootSteps", JaldeVia.FsApplicationCore.Global.ApplicationName);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ProcessStartInfo info  = new ProcessStartInfo();

                info.FileName  = JaldeVia.FsApplicationCore.Global.VendorHomepage;
                // With shell execution the address is opened by the system's default handler
                // rather than started as a program file.
                info.UseShellExecute = true;
                Process.Start(info);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, JaldeVia.FsApplicationCore.Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CheckForUpdates_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            bool isMandatory = false;

            try
            {
                // The update check runs synchronously, so a wait cursor is shown; the finally
                // block clears it even when the check throws.
                Mouse.OverrideCursor = Cursors.Wait;

                if (m_CoreApp.CheckForUpdate(JaldeVia.FsApplicationCore.Global.CheckUpdateUrl, ref m_UpdateDownLoadLink, ref isMandatory))
                {
                    this.checkForUpdatesLabel.Visibility = System.Windows.Visibility.Hidden;    
                    this.downloadOptionsGrid.Visibility  = System.Windows.Visibility.Visible;
                }
                else
                {
                    this.checkForUpdatesTextBlock.Text = LngTextProvider.GetText("LabelNoUpdatesFound");
                }
                
                // The mandatory flag is checked after either branch; answering Yes installs the
                // update at once, which closes this dialog.
                if (isMandatory)
                {
                    if (m_CoreApp.ShowMessageBox(LngTextProvider.GetText("MessageMandatoryUpdateAvailable"), JaldeVia.FsApplicationCore.MsgBoxButtons.YesNo, JaldeVia.FsApplicationCore.MsgBoxIcon.Exclamation) == JaldeVia.FsApplicationCore.DlgResult.Yes) InstallUpdate(isMandatory);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, JaldeVia.FsApplicationCore.Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void DownloadUpdate()
        {
            // The dialog closes before the core application takes over the download.
            this.Close();

            m_CoreApp.DownloadUpdate(m_UpdateDownLoadLink);
        }

        private void InstallUpdate(bool isMandatory)
        {
            this.Close();

            m_CoreApp.InstallUpdate(m_UpdateDownLoadLink, isMandatory);
        }

        private void DownloadUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DownloadUpdate();
        }

        private void InstallUpdate_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The install button always takes the non-mandatory path.
            this.InstallUpdate(false);
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
