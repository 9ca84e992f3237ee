/*
 * Adapts the shared last-fitting add-in. It lazily creates a single control, which it exposes to
 * the base class through UserControl. It turns off the help system on both foot picture boxes
 * whenever a customer is set. UpdateUI only refreshes the visibility of the shoe-size labels.
 */
using System.Windows;

using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FootSteps.AddIns
{
	public class FootStepsLastFittingAddIn : LastFittingAddIn
	{
		private FootStepsLastFittingControl m_UserControl = null;		// User control der AddIn

		public FootStepsLastFittingAddIn(IFeetScanApplicationAddInHost addInHost) :
			base(addInHost)
		{
		}

		public override void SetCustomer(Customer customer)
		{
			base.SetCustomer(customer);
			PictureBoxLeft.UseHelpSystem = PictureBoxRight.UseHelpSystem = false;
		}

		public override void UpdateUI()
		{
			UserControl.UpdateShoesizeVisibility();
		}

		#region AddIn Members

		public override FrameworkElement GetUserControl()
		{
			// Created on the first request and reused afterwards; until then UserControl returns
			// null.
			if (m_UserControl == null) m_UserControl = new FootStepsLastFittingControl(this);
			return m_UserControl;
		}

		#endregion // End of AddIn Members

		#region FsApplicationSubAddin Members

		public override void Deactivate()
		{
			base.Deactivate();
		}
		
		protected override ILastFittingControl UserControl
		{
			get { return m_UserControl; }
		}

		#endregion // End of ApplicationSubAddin Members
	}
}
