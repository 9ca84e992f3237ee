using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;

namespace JaldeVia.FootSteps.AddIns
{
	/// <summary>
	/// The 2D analysis: both feet in their picture boxes, left foot on the left, with the
	/// measured values of each foot under it.
	/// </summary>
	public partial class FootStepsAnalysisControl : UserControl, IAnalysisControl
	{
		#region Private Fields

		/// <summary>
		/// The captions of the rows, in the order of the value parameters of
		/// <see cref="FsPictureBoxAddIn.DisplayMeasuredValues"/>.
		/// </summary>
		private static readonly string[] m_Captions = new string[]
		{
			"Foot length", "Ball width", "Heel width", "Midfoot width", "Arch index", "Foot type",
			"MP", "EU", "UK", "US (men)", "US (women)", "Shoe", "Insole", "Pronation"
		};

		private readonly FootStepsAnalysisAddIn m_AddIn;
		private readonly TextBlock[] m_LeftValues = new TextBlock[m_Captions.Length];
		private readonly TextBlock[] m_RightValues = new TextBlock[m_Captions.Length];

		#endregion

		#region Constructor

		/// <summary>
		/// Creates the view of the add-in; the feet's picture boxes show the help marks of the
		/// measuring lines.
		/// </summary>
		public FootStepsAnalysisControl(FootStepsAnalysisAddIn addIn)
		{
			m_AddIn = addIn;
			this.InitializeComponent();
			this.pictureBoxHost.Child = addIn.PictureBoxHost;
			addIn.PictureBoxLeft.UseHelpSystem = addIn.PictureBoxRight.UseHelpSystem = true;

			for (int row = 0; row < m_Captions.Length; row++)
			{
				this.valuesGrid.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
				m_LeftValues[row] = this.AddCell(row, 0, null, TextAlignment.Right);
				TextBlock caption = this.AddCell(row, 1, m_Captions[row], TextAlignment.Center);
				// A value hidden by the display settings hides its caption too.
				caption.SetBinding(UIElement.VisibilityProperty, new Binding("Visibility") { Source = m_LeftValues[row] });
				m_RightValues[row] = this.AddCell(row, 2, null, TextAlignment.Left);
			}
		}

		#endregion

		#region IAnalysisControl Members

		public AnalysisAddIn AddIn
		{
			get { return m_AddIn; }
		}

		/// <summary>
		/// Shows the measured values of both feet, as the display settings ask.
		/// </summary>
		public void DisplayMeasuredValues()
		{
			this.DisplayMeasuredValues(Side.Left, m_LeftValues);
			this.DisplayMeasuredValues(Side.Right, m_RightValues);
		}

		/// <summary>
		/// Shows the values again after a display setting changed.
		/// </summary>
		public void UpdateUI()
		{
			this.DisplayMeasuredValues();
		}

		#endregion

		#region Private Methods

		private void DisplayMeasuredValues(Side side, TextBlock[] v)
		{
			m_AddIn.DisplayMeasuredValues(m_AddIn.GetAnalyzer(side), Global.ShoesizeCorrection,
				v[0], v[1], v[2], v[3], v[4], v[5], v[6], v[7], v[8], v[9], v[10], v[11], v[12], v[13]);
		}

		private TextBlock AddCell(int row, int column, string text, TextAlignment alignment)
		{
			TextBlock cell = new TextBlock() { Text = text, TextAlignment = alignment, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(5, 1, 5, 1) };
			Grid.SetRow(cell, row);
			Grid.SetColumn(cell, column);
			this.valuesGrid.Children.Add(cell);
			return cell;
		}

		#endregion
	}
}
