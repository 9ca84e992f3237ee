using System.Windows;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FootSteps.AddIns {
   /// <summary>
   /// FootSteps implementation of <see cref="PressureAnalysisAddIn"/>.
   /// </summary>
   public class FootStepsPressureAnalysisAddIn : PressureAnalysisAddIn {
      /// <summary>The user interface control that was provided to the host.</summary>
      private FootStepsPressureAnalysisControl m_UserControl;

      /// <summary>
      /// Constructs a new instance of the <see cref="FootStepsPressureAnalysisAddIn"/> class.
      /// </summary>
      /// <param name="addInHost">A reference to the host object to which this does belong.</param>
      public FootStepsPressureAnalysisAddIn(IFeetScanApplicationAddInHost addInHost)
         : base(addInHost) {
      }

      /// <summary><inheritdoc /></summary>
      public override FrameworkElement GetUserControl() {
         // Created lazily on first request and then cached, so every later call returns the same
         // control whose picture boxes are already hosted.
         return m_UserControl ?? (m_UserControl = new FootStepsPressureAnalysisControl(this));
      }

      /// <summary><inheritdoc /></summary>
      protected override IPressureAnalysisControl UserControl {
         // Null until GetUserControl has been called at least once.
         get { return m_UserControl; }
      }
   }
}
