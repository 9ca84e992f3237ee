/*
 * Supplies the analysis add-in's user interface by creating one control on first request and
 * reusing it, then has that control redisplay its measured values after the base class stores an
 * override image or restores the original one.
 */
using System.Windows;

using JaldeVia.Controls.OverlayControls;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore;

namespace JaldeVia.FootSteps.AddIns
{
	public class FootStepsAnalysisAddIn : AnalysisAddIn
	{
		FootStepsAnalysisControl m_UserControl;

		public FootStepsAnalysisAddIn(IFeetScanApplicationAddInHost addInHost)
			: base(addInHost)
		{
		}

		public override FrameworkElement GetUserControl()
		{
			if( m_UserControl == null )
			{
				m_UserControl = new FootStepsAnalysisControl(this);
			}
			
			return m_UserControl;
		}

		/// <summary>
		/// Null until GetUserControl has created the control.
		/// </summary>
		protected override IAnalysisControl UserControl
		{
			get { return m_UserControl; }
		}

		protected override void OnStoreOverrideImage(OverrideImageEventArgs eventArgs)
		{
			// The base handling runs first, so values are redisplayed only after it.
			base.OnStoreOverrideImage(eventArgs);

			this.UserControl.DisplayMeasuredValues();
		}

		protected override void OnRestoreOriginalImage(RestoreImageEventArgs eventArgs)
		{
			base.OnRestoreOriginalImage(eventArgs);

			this.UserControl.DisplayMeasuredValues();
		}
	}
}
