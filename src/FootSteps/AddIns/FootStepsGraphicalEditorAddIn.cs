/*
 * Shows the graphical editor in WPF through a control that is built the first time it is asked
 * for. Both SetCustomer and the control's constructor turn off the help system on the two picture
 * boxes.
 */
using System.Windows;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FootSteps.AddIns
{

    public class FootStepsGraphicalEditorAddIn : GraphicalEditorAddIn
    {

        private FootStepsGraphicalEditorControl m_UserControl;

        public FootStepsGraphicalEditorAddIn(IFeetScanApplicationAddInHost addInHost) : base(addInHost)
        {
        }

        public override void SetCustomer(FsApplicationCore.Objects.Customer customer)
        {
            base.SetCustomer(customer);
            PictureBoxLeft.UseHelpSystem = PictureBoxRight.UseHelpSystem = false;
        }

        public override FrameworkElement GetUserControl()
        {
            // The control is built once and reused. UserControl returns null until GetUserControl
            // has been called.
            if (m_UserControl == null)
                m_UserControl = new FootStepsGraphicalEditorControl(this);
            return m_UserControl;
        }

        protected override IGraphicalEditorControl UserControl
        {
            get { return m_UserControl; }
        }

    }
}
