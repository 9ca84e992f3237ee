/*
 * Supplies the orders add-in's WPF view, creating a FootStepsOrdersControl on first request and
 * returning that same instance afterwards. The base class reaches the control through UserControl,
 * which stays null until GetUserControl has run once.
 */
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.Data;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Files;


using JaldeVia.TouchUI;

namespace JaldeVia.FootSteps.AddIns
{
  //======================================================================================
  //======================================================================================
  public class FootStepsOrdersAddIn : OrdersAddIn
  {
    //==================================================================================
    //==================================================================================
    public FootStepsOrdersAddIn( IFeetScanApplicationAddInHost addInHost )
      : base( addInHost )
    {
    }

    FootStepsOrdersControl m_UserControl = null;

    public override FrameworkElement GetUserControl()
    {
      if (m_UserControl == null) 
      {
        m_UserControl = new FootStepsOrdersControl( this );

        // The keyboard mode is set only when the control is first built, so later changes to the
        // global touch settings are not picked up here.
        OskManager.TouchUIMode = JaldeVia.TouchUI.TouchUIHelper.GetTouchUiMode(Global.IsTouchUIEnabled, Global.TouchUIForceWin7OSK);
      }

      return m_UserControl;
    }
    
    /// <summary>
    /// Returns null if GetUserControl has not been called yet.
    /// </summary>
    protected override IOrdersControl UserControl
    {
      get { return m_UserControl; }
    }
  }

}
