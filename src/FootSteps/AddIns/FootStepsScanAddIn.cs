using System.Windows;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Objects;
using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FootSteps.AddIns
{
    public class FootStepsScanAddIn : ScanAddIn
    {
        #region member variables
        private FootStepsScanControl m_UserControl;
        #endregion
        public FootStepsScanAddIn(IFeetScanApplicationAddInHost addInHost)
            : base(addInHost)
        {
        }

        /// <summary>
        /// Set the current customer and save in the current scan definition
        /// </summary>
        /// <param name="customer">
        /// Current customer to set
        /// </param>
        public override void SetCustomer(Customer customer)
        {
            base.SetCustomer(customer);
            // Dereferences the control without a null check, so GetUserControl must have run
            // before a customer is set.
            m_UserControl.SetImageDisplayTime(Global.BackgroundImageDisplayTime);
        }


        /// <summary>
        /// Get the user control to display for this add-in
        /// </summary>
        public override FrameworkElement GetUserControl()
        {
            // Create user control if it has not been created yet
            if (m_UserControl == null)
            {
                // Created once and reused, so the slideshow state and the collapsed No Scan button
                // survive repeated calls.
                m_UserControl = new FootStepsScanControl(this);
            }

            return m_UserControl;
        }

        /// <summary>
        /// Null until GetUserControl has been called.
        /// </summary>
        protected override IScanControl UserControl
        {
            get { return m_UserControl; }
        }
    }
}
