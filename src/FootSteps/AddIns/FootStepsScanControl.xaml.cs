using System;
using JaldeVia.Controls;
using System.Windows;
using System.Windows.Controls;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using Microsoft.Win32;


namespace JaldeVia.FootSteps.AddIns
{
    /// <summary>
    /// User control that is displayed in the scan tab control.
    /// </summary>
    public partial class FootStepsScanControl : UserControl, IScanControl
    {
        #region member variables
        private ScanAddIn m_AddIn;
        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        public FootStepsScanControl(ScanAddIn addIn)
        {
            if (addIn == null)
            {
                throw new ArgumentNullException("addIn");
            }

            m_AddIn = addIn;
            InitializeComponent();
            // Set after InitializeComponent, because mediaPlayer does not exist until then.
            mediaPlayer.MediaDirectory = Global.GetBackgroundImagesDirectory(false);
        }

        public void SetImageDisplayTime(int seconds)
        {
            mediaPlayer.ImageDisplayTime = seconds;
        }

        #region IScanControl Members
        public ScanAddIn AddIn
        {
            get { return m_AddIn; }
        }

        public void UpdateUI()
        {
            // Hide the no scan button
            btnNoScan.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region private methods
        private void DoScanFeet(ScanAddIn.ScanType scanType)
        {
            // Captured before stopping, because StopAutoPlay would otherwise make the restore
            // below see the player as already stopped.
            bool isMediaPlayerWasAutoPlayEnabled = mediaPlayer.IsAutoPlayEnabled;
            try
            {
                // The slideshow is paused for the whole scan or feet selection, which run
                // synchronously on the UI thread.
                mediaPlayer.StopAutoPlay();
                switch (scanType)
                {
                    case ScanAddIn.ScanType.Scan2D:
                        AddIn.Scan2D();
                        break;
                    case ScanAddIn.ScanType.NoScan:
                        AddIn.SelectFeet();
                        break;
                    default:
                        // Any ScanType other than Scan2D and NoScan is rejected rather than
                        // ignored.
                        throw new UnexpectedValueException(scanType);
                }
            }
            finally
            {
                // Runs even when the scan throws, but only resumes a slideshow that was playing,
                // so a paused player stays paused.
                if (isMediaPlayerWasAutoPlayEnabled)
                {
                    mediaPlayer.StartAutoPlay();
                }
            }
        }
        #endregion

        #region Events
        private void btnScan2D_Click(object sender, RoutedEventArgs e)
        {
            // Perform the 2D scan operation
            DoScanFeet(ScanAddIn.ScanType.Scan2D);
        }

        private void btnNoScan_Click(object sender, RoutedEventArgs e)
        {
            // Perform the no scan operation
            DoScanFeet(ScanAddIn.ScanType.NoScan);
        }

        /// <summary>
        /// In case when player was loaded to start initial MediaFileIndex changed, and ImageSource of Image wasn't set
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // An index below zero means no file has been shown yet; with an empty list there is
            // nothing to show, so the call is skipped.
            if (mediaPlayer.MediaFiles.Count > 0 && mediaPlayer.CurrentMediaFileIndex < 0)
            {
                mediaPlayer.ChangeMediaFile();
            }
        }

        /// <summary>
        /// When UserControl is not visible, it isn't necessary to sweat and count slides interval
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Resumes only once a file has been selected; hidden or not yet started both fall
            // through to stopping.
            if (IsVisible && mediaPlayer.CurrentMediaFileIndex >= 0)
            {
                //Occasionally encountered crashes on for Help files, so player was switching to the next file once it was achieved
                if (FileHelper.IsImageFile(mediaPlayer.CurrentMediaFilePath))
                {
                    mediaPlayer.StartAutoPlay();
                }
            }
            else
            {
                mediaPlayer.StopAutoPlay();
            }
        }
        #endregion
    }
}
