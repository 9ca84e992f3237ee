using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FootSteps.AddIns
{
	/// <summary>
	/// Interaction logic for FootStepsLastFittingControl.xaml
	/// </summary>
	public partial class FootStepsLastFittingControl : UserControl, ILastFittingControl
	{
		private LastFittingAddIn m_AddIn = null;

		/// <summary>
		/// Static, so every instance of this control shares one palette and the constructor's Clear
		/// wipes items added by any earlier instance.
		/// </summary>
		private static LastPaletteItem m_LastPaletteRootItem = new LastPaletteCategoryItem(string.Empty);
		private static ObservableCollection<LastPaletteItem> m_LastPaletteItems = new ObservableCollection<LastPaletteItem>();

		#region Constructors

		public FootStepsLastFittingControl(LastFittingAddIn addIn)
		{
			if (addIn == null) throw new ArgumentNullException("addIn");
			m_AddIn = addIn;

			//  Die Höhenzahlen an den Messpunkten werden von der footAnalyzer-Klasse berechnet und bei einer Änderung in der Fußmitte zeigt die View (PictureBox) diese
			//  auch an dieser Stelle an. Dadurch entstehen bei einem HelpSystem optische Überlappungen. Auch ist die Verwendung des HelpSystems bei einem per Mausverhalten nachbearbeitbare
			//  PictureBox performancetechnisch nur ungeschickt, da dessen Mauseigenschaften entsprechend nachgebildet werden müssen.
			//  Aus diesem Grund werden die Möglichkeit der Einblendung des Messpunkt- und Spitzenhöhenwertes im HelpSystem (diese Addin nutzt die PictureBox) abgeschaltet.
			InitializeComponent();

			// Turned off after InitializeComponent so the mid-foot height values are not drawn
			// twice and the help system need not mimic the picture box's mouse handling.
			m_AddIn.PictureBoxLeft.UseHelpSystem = false;
			m_AddIn.PictureBoxRight.UseHelpSystem = false;

			// Each picture box belongs to the add-in and can have only one host, so only one
			// instance of this control should be created per add-in.
			leftWinFormsHost.Child = m_AddIn.PictureBoxLeft;
			rightWinFormsHost.Child = m_AddIn.PictureBoxRight;

			lastsPalette.ItemsSource = LastPaletteItems;

			// Clearing first keeps the shared palette from holding duplicates when the control is
			// built again.
			LastPaletteItems.Clear();
			// Lasten-Palette
			foreach (var item in AddIn.GetLastsPaletteItem())
			{
				LastPaletteItems.Add(item);
			}
			
		}

		#endregion // End of Constructors


		#region Methods

		public LastFittingAddIn AddIn
		{
			get { return m_AddIn; }
		}


		public LastPaletteItem LastPaletteRootItem
		{
			get { return m_LastPaletteRootItem; }
		}

		public ObservableCollection<LastPaletteItem> LastPaletteItems
		{
			get { return m_LastPaletteItems; }
		}

		public void Clear()
		{
		}

		/// <summary>
		/// Aktualisierung der Schuhgrößen und Leistenbreiten
		/// </summary>
		public void InitCustomer()
		{
			var shoeSizeCorrection = Global.ShoesizeCorrection;

			var leftFootAnalyzer = AddIn.GetAnalyzer(Side.Left);
			var rightFootAnalyzer = AddIn.GetAnalyzer(Side.Right);

			// If either analyzer is missing, the labels of both sides are cleared, so they don't
			// keep an earlier customer's values.
			if (leftFootAnalyzer != null && rightFootAnalyzer != null)
			{
				// Only the ball-width, Mondopoint and European labels are passed; the null slots
				// are values this view does not show.
				AddIn.DisplayMeasuredValues(leftFootAnalyzer, shoeSizeCorrection, null, 
					leftBallWidthLabel, null, null, null, null, 
					leftMondoPointLabel, leftEuropeanLabel, null, null, null, null, 
					null, null);

				AddIn.DisplayMeasuredValues(rightFootAnalyzer, shoeSizeCorrection, null,
					rightBallWidthLabel, null, null, null, null, 
					rightMondoPointLabel, rightEuropeanLabel, null, null, null, null, 
					null, null);
			}
			else
			{
				leftBallWidthLabel.Content = leftMondoPointLabel.Content = leftEuropeanLabel.Content = null;
				rightBallWidthLabel.Content = rightMondoPointLabel.Content = rightEuropeanLabel.Content = null;
			}
		}

		public void UpdateShoesizeVisibility()
		{
			// Anzeige der Schuhgrößen und Leistenbreiten
			var visible = WpfHelper.GetVisibility(Global.ShowShoeSizeMP);
			centerMondoPointLabel.Visibility = leftMondoPointLabel.Visibility = rightMondoPointLabel.Visibility = visible;
			visible = WpfHelper.GetVisibility(Global.ShowShoeSizeEU);
			centerEuropeanLabel.Visibility = leftEuropeanLabel.Visibility = rightEuropeanLabel.Visibility = visible;
		}

		#endregion // End of Methods

		#region Event-Handlers

		/// <summary>
		/// Any selection that is not a last image, or no selection at all, removes the overlay from
		/// both feet.
		/// </summary>
		private void lastsPalette_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			var item = lastsPalette.SelectedItem as LastPaletteItem;
			if (item != null)
			{
				item.IsSelected = true;
				if (item is LastPaletteImageItem)
				{
					var imageItem = (LastPaletteImageItem)item;
					SetOverlayImage(m_AddIn.PictureBoxLeft, imageItem, Side.Left);
					SetOverlayImage(m_AddIn.PictureBoxRight, imageItem, Side.Right);
				}
				else
				{
					SetOverlayImage(m_AddIn.PictureBoxLeft, null, Side.Left);
					SetOverlayImage(m_AddIn.PictureBoxRight, null, Side.Right);
				}
			}
			else
			{
				SetOverlayImage(m_AddIn.PictureBoxLeft, null, Side.Left);
				SetOverlayImage(m_AddIn.PictureBoxRight, null, Side.Right);
			}
		}

		void SetOverlayImage(FsPictureBox pictureBox, LastPaletteImageItem lastImageItem, Side side)
		{
			// With no foot scan or no last, the overlay is reset to neutral values: no image,
			// angle 0, scale 1, empty text.
			if (FsImage.IsNullOrEmpty(pictureBox.Picture) || lastImageItem == null)
			{
				pictureBox.OverlayImage = null;
				pictureBox.OverlayImageAngle = 0;
				pictureBox.OverlayImageScale = 1f;
				pictureBox.OverlayImageText = string.Empty;
				return;
			}
			else if (!lastImageItem.ImagesLoaded)
			{
				// Last images load lazily on first use, so loading cost is paid only for lasts
				// that are actually picked.
				lastImageItem.LoadImages();
			}

			FsImage image = null;
			FsFootAnalyzer analyzer = null;
			switch (side)
			{
				case Side.Left:		
					image = lastImageItem.LeftImage;
					analyzer = lastImageItem.LeftAnalyzer;
					break;
				case Side.Right:	
					image = lastImageItem.RightImage;
					analyzer = lastImageItem.RightAnalyzer;
					break;
				default:
					throw new ArgumentException("side");
			}

			var pictureBoxImage = pictureBox.Picture.Picture;
			// The scale is the ratio of DPI values, so the last is drawn at the scan's physical
			// size; for example, a 300 DPI scan and a 150 DPI last image give a factor of 2, and a
			// 400 px wide last becomes 800 px.
			var xScale = pictureBoxImage.HorizontalResolution / image.Picture.HorizontalResolution;
			var yScale = pictureBoxImage.VerticalResolution / image.Picture.VerticalResolution;

			// The overlay is rotated by the last's own foot angle, which comes from the last's
			// analyzer and not from the customer's.
			pictureBox.OverlayImageAngle = analyzer.FootAngle;
			pictureBox.OverlayImageScale = 1f;
			// GetThumbnailImage is used to resample the last to the scaled size, so the overlay
			// scale stays at 1.
			pictureBox.OverlayImage = (System.Drawing.Bitmap)image.Picture.GetThumbnailImage((int)Math.Round(image.Picture.Width * xScale), (int)Math.Round(image.Picture.Height * yScale), null, IntPtr.Zero);
			pictureBox.OverlayImageText = lastImageItem.Category + Environment.NewLine +
				string.Format("Leistenbreite: {0}", lastImageItem.LastWidth) + Environment.NewLine +
				string.Format("Größe MP: {0}", lastImageItem.SizeMondopoint) + Environment.NewLine;
		}

		#endregion
	}
}
