/*
 * Builds the customer-management WPF control once, on the first GetUserControl call, and returns
 * that same instance on every later call. Styling is chosen at that moment from the global touch
 * settings.
 */
using System.Windows;
using System.Windows.Controls;

using CustomControls;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FootSteps.AddIns
{
	public class FootStepsCustomerMgmtAddIn : CustomerMgmtAddIn
	{
		private FootStepsCustomerMgmtControl m_UserControl;

		public FootStepsCustomerMgmtAddIn(IFeetScanApplicationAddInHost addInHost)
			: base (addInHost)
		{
		}

		public override FrameworkElement GetUserControl()
		{
			if (m_UserControl == null)
			{
                m_UserControl = new FootStepsCustomerMgmtControl(this);

                // Touch mode is set before the resource branch below, because that branch reads
                // IsTouchUIEnabled to choose between the touch and standard dictionaries.
                TouchUI.OskManager.TouchUIMode = TouchUI.TouchUIHelper.GetTouchUiMode(Global.IsTouchUIEnabled, Global.TouchUIForceWin7OSK);

				Global.AddResourceDictionary(m_UserControl, "/FootSteps.CustomerMgmtAddIn;component/ResourceDictionary Datagrid 4.0.xaml");

                if (TouchUI.OskManager.IsTouchUIEnabled)
                {
                    Global.AddResourceDictionary(m_UserControl, "ResourceDic FootSteps TouchUI.xaml");
                    Global.AddControlStyle(m_UserControl, typeof(DataGridCell), "TouchUISimpleDataGridCellStye");
                }
                else
                {
                    Global.AddResourceDictionary(m_UserControl, "ResourceDic FootSteps StandardUI.xaml");
                }
			}

			return m_UserControl;
		}

		/// <summary>
		/// Gives the base class the cached control; it stays null until GetUserControl has run.
		/// </summary>
		protected override ICustomerMgmtControl UserControl
		{
			get { return m_UserControl; }
		}
	}
}
