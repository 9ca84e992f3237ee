using JaldeVia.Controls.OverlayControls;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FsApplicationCore.AddIns
{
    /// <summary>
    /// Base of the analysis add-ins: both feet of the current customer with their measured
    /// values. An edited foot image can replace the scanned one for the analysis
    /// (<see cref="OnStoreOverrideImage"/>) and be put back (<see cref="OnRestoreOriginalImage"/>).
    /// </summary>
    /// <remarks>
    /// The 2D analysis tab. An add-in of another tab deriving from it gives its own
    /// <see cref="GetSortIdentifier"/> and <see cref="GetName"/>.
    /// </remarks>
    public abstract class AnalysisAddIn : FsPictureBoxAddIn
    {
        #region Constructor

        /// <summary>
        /// Creates the add-in.
        /// </summary>
        /// <param name="addInHost">The kernel that makes the add-in.</param>
        protected AnalysisAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the add-in's view; null until it is made.
        /// </summary>
        protected abstract IAnalysisControl UserControl { get; }

        #endregion

        #region Add-In Members

        public override int GetSortIdentifier()
        {
            return 30;
        }

        public override string GetName()
        {
            return "AnalysisAddIn";
        }

        /// <summary>
        /// Shows the customer's feet and their measured values.
        /// </summary>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            this.UpdateRestoreMenus();
            if (customer != null && this.UserControl != null)
            {
                this.UserControl.DisplayMeasuredValues();
            }
        }

        /// <summary>
        /// Shows the current display settings in the view.
        /// </summary>
        public override void UpdateUI()
        {
            if (this.UserControl != null)
            {
                this.UserControl.UpdateUI();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Shows the customer's feet with the edited image of a foot, which replaces the scanned
        /// one for the analysis (see <see cref="OnStoreOverrideImage"/>).
        /// </summary>
        internal void StoreOverrideImage(Customer customer, Side side, FsImage image)
        {
            this.SetCustomer(customer);
            this.OnStoreOverrideImage(new OverrideImageEventArgs(side, image));
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Keeps the edited image with the current scan data and analyses and shows it instead
        /// of the scanned one.
        /// </summary>
        protected virtual void OnStoreOverrideImage(OverrideImageEventArgs eventArgs)
        {
            this.SetOverrideImage(eventArgs.Side, eventArgs.Image);
            this.GetPictureBox(eventArgs.Side).Picture = eventArgs.Image;
            this.UpdateRestoreMenus();
        }

        /// <summary>
        /// Drops the edited image from the current scan data and analyses and shows the scanned
        /// one again.
        /// </summary>
        protected virtual void OnRestoreOriginalImage(RestoreImageEventArgs eventArgs)
        {
            this.SetOverrideImage(eventArgs.Side, null);
            ScanData scan = this.Customer.CurrentScanData;
            this.GetPictureBox(eventArgs.Side).Picture = eventArgs.Side == Side.Left ? scan.LeftFootImage : scan.RightFootImage;
            this.UpdateRestoreMenus();
        }

        #endregion

        #region Private Methods

        private void SetOverrideImage(Side side, FsImage image)
        {
            if (side == Side.Left)
            {
                this.Customer.CurrentScanData.LeftFootOverrideImage = image;
            }
            else
            {
                this.Customer.CurrentScanData.RightFootOverrideImage = image;
            }
            this.SaveCurrentScanData();
        }

        /// <summary>
        /// Gives the picture box of each foot that shows an edited image a context menu that
        /// restores the scanned one (<see cref="OnRestoreOriginalImage"/>); the others get none.
        /// </summary>
        private void UpdateRestoreMenus()
        {
            ScanData scan = this.Customer == null ? null : this.Customer.CurrentScanData;

            foreach (Side side in new[] { Side.Left, Side.Right })
            {
                FsImage edited = scan == null ? null : (side == Side.Left ? scan.LeftFootOverrideImage : scan.RightFootOverrideImage);
                System.Windows.Forms.ContextMenuStrip menu = null;
                if (edited != null)
                {
                    menu = new System.Windows.Forms.ContextMenuStrip();
                    menu.Items.Add(LngTextProvider.GetText("MenuItem_RestoreScannedImage"), null,
                        (sender, e) => this.OnRestoreOriginalImage(new RestoreImageEventArgs(side)));
                }
                this.GetPictureBox(side).ContextMenuStrip = menu;
            }
        }

        #endregion
    }
}
