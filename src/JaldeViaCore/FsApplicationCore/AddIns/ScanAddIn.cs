using System;
using System.Drawing;
using System.IO;

using JaldeVia.FsApplicationCore.Objects;
using JaldeVia.ImageAcquisition;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the scan add-in: scans both feet of the current customer (<see cref="Scan2D"/>),
    /// or keeps the foot type and shoe size the user picks instead (<see cref="SelectFeet"/>),
    /// as the customer's new scan data.
    /// </summary>
    public abstract class ScanAddIn : FsApplicationAddIn
    {
        #region Nested Types

        /// <summary>
        /// How the feet are taken.
        /// </summary>
        public enum ScanType
        {
            /// <summary>Both feet are scanned.</summary>
            Scan2D,

            /// <summary>The user picks foot type and shoe size.</summary>
            NoScan
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected ScanAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract IScanControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 5;
        }

        public override string GetName()
        {
            return "ScanAddIn";
        }

        /// <summary>
        /// In expert mode the feet are always scanned: the view drops "No Scan". A change of mode
        /// makes the add-in and its view anew.
        /// </summary>
        public override void UpdateUI()
        {
            if (this.AddInHost.Mode == ApplicationMode.ExpertMode && this.UserControl != null)
            {
                this.UserControl.UpdateUI();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Scans both feet with the scanner(s) set, keeps the scan, cuts out both feet with the
        /// kernel's filter settings, analyses them (foot type: the one of both feet needing more
        /// support; shoe size: the European size of the longer foot) and keeps all as the
        /// customer's new scan data. A failure is told to the user.
        /// </summary>
        public void Scan2D()
        {
            Customer customer = this.Customer;
            this.AddInHost.BeginWait();
            try
            {
                Bitmap scan = this.ScanBothFeet();
                FsImageFilter filter = new FsImageFilter();
                filter.Settings = this.AddInHost.ImageFilterSettings;
                Bitmap leftFoot;
                Bitmap rightFoot;
                filter.ExtractFeetFromScan(scan, out leftFoot, out rightFoot);
                if (leftFoot == null || rightFoot == null)
                {
                    throw new Exception(LngTextProvider.GetText("MessageNoFeetFound"));
                }

                ScanData scanData = new ScanData();
                string directory = Global.CustomerScansDirectory;
                scanData.OriginalImage = new FsImage(scan, Customer.GetOriginalImageFileName(directory, customer, scanData.CreationUtc));
                scanData.LeftFootImage = new FsImage(leftFoot, Customer.GetImageFileName(directory, customer, Side.Left, scanData.CreationUtc));
                scanData.RightFootImage = new FsImage(rightFoot, Customer.GetImageFileName(directory, customer, Side.Right, scanData.CreationUtc));
                FsFootAnalyzer left = new FsFootAnalyzer(scanData.LeftFootImage, Side.Left);
                FsFootAnalyzer right = new FsFootAnalyzer(scanData.RightFootImage, Side.Right);
                scanData.FootType = (FootType)Math.Max((int)left.FootType, (int)right.FootType);
                scanData.ShoeSize = Math.Max(left.GetShoeSizeEuropean(Global.ShoesizeCorrection), right.GetShoeSizeEuropean(Global.ShoesizeCorrection));
                scanData.ShoeSizeUnit = ShoeSizeUnit.EUshoeSize;
                KeepScanData(customer, scanData);
            }
            catch (Exception ex)
            {
                FeetScanApplication.LogError(ex);
                this.AddInHost.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
            }
            finally
            {
                this.AddInHost.EndWait();
            }
        }

        /// <summary>
        /// Asks the foot type and shoe size (no scan) and keeps them as the customer's new scan
        /// data.
        /// </summary>
        public void SelectFeet()
        {
            SelectFeet(this.AddInHost, this.Customer);
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Asks the foot type and shoe size in the user interface's dialog and, unless it is
        /// cancelled, keeps them as the customer's new scan data (without images).
        /// </summary>
        internal static void SelectFeet(IFeetScanApplicationAddInHost host, Customer customer)
        {
            ISelectFeetDialog dialog = host.UserInterface.GetSelectFeetDialog();
            if (dialog.ShowDialog() != DlgResult.OK)
            {
                return;
            }
            ScanData scanData = new ScanData();
            scanData.FootType = dialog.FootType;
            scanData.ShoeSize = dialog.ShoeSize;
            scanData.ShoeSizeUnit = dialog.ShoeSizeUnit;
            KeepScanData(customer, scanData);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Makes the scan data the customer's current one and saves it, unless the customer is
        /// empty.
        /// </summary>
        private static void KeepScanData(Customer customer, ScanData scanData)
        {
            customer.CurrentScanData = scanData;
            if (Customer.ProceedWithSavingScanData(customer))
            {
                customer.SaveScanData();
            }
        }

        /// <summary>
        /// A scan of both feet: one scanner scans both, two scanners scan a foot each and their
        /// scans are joined, the right foot's scan first (as one scanner sees the soles).
        /// </summary>
        private Bitmap ScanBothFeet()
        {
            string fileName = FsImage.GetTemporaryFileName();
            if (this.AddInHost.ScannerDriverCount == 0)
            {
                throw new Exception(LngTextProvider.GetText("MessageNoScannerDriverSelected"));
            }
            if (this.AddInHost.ScannerDriverCount == 1)
            {
                ScannerDriverInfo driver;
                this.AddInHost.GetScannerDriver(out driver);
                SingleScannerDevice device = new SingleScannerDevice(driver);
                device.FileName = fileName;
                device.Scan(FeetScanApplication.LogMessage);
                return ReadScan(fileName);
            }
            ScannerDriverInfo driverLeft;
            ScannerDriverInfo driverRight;
            this.AddInHost.GetScannerDriver(out driverLeft, out driverRight);
            DualScannerDevice dualDevice = new DualScannerDevice(driverLeft, driverRight);
            dualDevice.FileNameLeft = Path.ChangeExtension(fileName, null) + "_Left.png";
            dualDevice.FileNameRight = Path.ChangeExtension(fileName, null) + "_Right.png";
            dualDevice.Scan(FeetScanApplication.LogMessage);
            using (Bitmap leftScan = ReadScan(dualDevice.FileNameLeft))
            using (Bitmap rightScan = ReadScan(dualDevice.FileNameRight))
            {
                return GdiHelpers.JoinBitmaps(rightScan, leftScan);
            }
        }

        /// <summary>
        /// Reads a scan the scanner wrote and deletes its file.
        /// </summary>
        private static Bitmap ReadScan(string fileName)
        {
            try
            {
                return new FsImage(fileName).Picture;
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        #endregion
    }

    /// <summary>
    /// The view of the scan add-in (<see cref="ScanAddIn"/>).
    /// </summary>
    public interface IScanControl
    {
        /// <summary>
        /// Gets the add-in of the view.
        /// </summary>
        ScanAddIn AddIn { get; }

        /// <summary>
        /// Drops "No Scan" from the view.
        /// </summary>
        void UpdateUI();
    }
}
