using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Drawing;
using JaldeVia.FsApplicationCore;
using JaldeVia.ImageAcquisition;
using JaldeVia.FootSteps.Windows;
using lib;

namespace JaldeVia.FootSteps.Windows
{
	/// <summary>
	/// Interaction logic for ScannerSettingsDialog.xaml
	/// </summary>
	public partial class ScannerSettingsDialog : Window, IScannerSettingsDialog
	{
		private FeetScanApplication m_CoreApp;
		#region Members ########################################################
		private Bitmap m_OriginalImage;
		private Bitmap m_ExtractedImage;
		private FsImageFilter m_ImageFilter = new FsImageFilter();
		private FsImageFilterSettings m_ImageFilterSettings = FsImageFilterSettings.Empty;
		private int m_OriginalScannerResolution;
		private int m_OriginalScannerBrightness;
		private int m_OriginalScannerContrast;
		private bool m_OriginalRotateImage180Deg;
		private bool m_OriginalMirrorImage;

		/// <summary>
		/// Both timers debounce slider input: each change restarts the countdown, so a burst of
		/// changes gives one render 50 ms (filter) or 10 ms (saturation) after the last change.
		/// They fire on a thread-pool thread, so their Elapsed handlers must go through the
		/// dispatcher.
		/// </summary>
		private System.Timers.Timer m_FilterPreviewTimer = new System.Timers.Timer(50d);//50ms
		private System.Timers.Timer m_SaturationPreviewTimer = new System.Timers.Timer(10d); // 10ms
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="ScannerSettingsDialog" /> class.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public ScannerSettingsDialog(Window owner)
		{
			InitializeComponent();
			WpfHelper.SetOwnerOrMainWindow(this, owner, true);
			System.Windows.Interop.WindowInteropHelper ownerHelper = new System.Windows.Interop.WindowInteropHelper(owner);
			System.Windows.Forms.Screen ownerScreen = System.Windows.Forms.Screen.FromHandle(ownerHelper.Handle);
			// The XAML size of 1100 x 720 is reduced to the working area of the screen that shows
			// the owner.
			if (this.Height > ownerScreen.WorkingArea.Height)
			{
				this.Height = ownerScreen.WorkingArea.Height;
			}
			if (this.Width > ownerScreen.WorkingArea.Width)
			{
				this.Width = ownerScreen.WorkingArea.Width;
			}
			// Without the touch UI, the on-screen-keyboard controls get the ordinary combo box and
			// text box styles.
			if (!FsApplicationCore.Global.IsTouchUIEnabled)
			{
				FsApplicationCore.Global.AddControlStyle(this, typeof(TouchUI.OskComboBox), "JaldeViaComboBoxStyle");
				FsApplicationCore.Global.AddControlStyle(this, typeof(TouchUI.OskTextBox), "JaldeViaTextBoxStyle");
			}

			#region Fill comboboxes ...

			dpiComboBox.Items.Clear();
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 72);
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 96);
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 100);
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 150);
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 200);
			WpfComboBoxHelpers.AddComboBoxItem(dpiComboBox, 300);
			dpiComboBox.SelectedIndex = WpfComboBoxHelpers.GetComboBoxItemIndex(dpiComboBox, GlobalScannerSettings.Resolution);
			WpfComboBoxHelpers.SetComboBoxStyle(dpiComboBox);
			scannerBrightnessSlider.Value = GlobalScannerSettings.Brightness;
			scannerContrastSlider.Value = GlobalScannerSettings.Contrast;
			// These groups are hidden but their sliders are still filled, so their handlers keep
			// GlobalScannerSettings in step.
			ScannerBrightnessGroup.Visibility = Visibility.Collapsed;
			ScannerContrastGroup.Visibility = Visibility.Collapsed;
			rotateScanUpsideDownCheckBox.IsChecked = GlobalScannerSettings.RotateImage180Deg;
			mirrorScanCheckBox.IsChecked = GlobalScannerSettings.MirrorImage;
			FillScannerDriverComboBox(scanner1ComboBox);
			FillScannerDriverComboBox(scanner2ComboBox);
			#endregion

			// This is a snapshot of the values that the scanner-tab handlers write straight into
			// GlobalScannerSettings while the user edits; Cancel restores it. It is taken after
			// the sliders are filled, and their ValueChanged handlers have already written back
			// rounded, range-clamped values, so the snapshot holds those.
			m_OriginalScannerResolution = GlobalScannerSettings.Resolution;
			m_OriginalScannerBrightness = GlobalScannerSettings.Brightness;
			m_OriginalScannerContrast = GlobalScannerSettings.Contrast;
			m_OriginalRotateImage180Deg = GlobalScannerSettings.RotateImage180Deg;
			m_OriginalMirrorImage = GlobalScannerSettings.MirrorImage;

			m_FilterPreviewTimer.Elapsed += this.filterPreviewTimer_Elapsed;
			m_SaturationPreviewTimer.Elapsed += this.saturationPreviewTimer_Elapsed;
		}

		[ReadOnly(true)]
		public FeetScanApplication CoreApp
		{
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("CoreApp");
				}
				else
				{
					// Setting CoreApp fills the whole dialog from it. It must therefore be set
					// before ShowDialog, and it may overwrite ImageFilterSettings the caller
					// assigned earlier.
					m_CoreApp = value;
					if (m_CoreApp != null)
					{
						ApplySettingsToUI();
					}
				}
			}
		}

		#region IScannerSettingsDialog Members

		#region Public method impl.

		[STAThread]
		public DlgResult ShowDialog()
		{
			// ShowDialog maps true to OK and maps false or null to Cancel.
			if (m_CoreApp == null)
			{
				throw new InvalidOperationException("CoreApp property not set.");
			}
			if (base.ShowDialog() == true)
			{
				return DlgResult.OK;
			}
			return DlgResult.Cancel;
		}

		#endregion

		public FsImageFilterSettings ImageFilterSettings
		{
			get
			{
				return m_ImageFilterSettings;
			}
			set
			{
				// Setting this also pushes the values into the sliders, which write clamped values
				// back (see ApplyFilterSettingsToUI).
				m_ImageFilterSettings = value;
				ApplyFilterSettingsToUI();
			}
		}

		#endregion

		private void ApplySettingsToUI()
		{
			try
			{
				if (m_CoreApp.Customer != null)
				{
					// The dialog keeps its own copy of the customer's scan, because OriginalImage
					// disposes whatever it replaces.
					if (!FsImage.IsNullOrEmpty(m_CoreApp.Customer.CurrentScanData.OriginalImage))
					{
						OriginalImage = m_ImageFilter.CopyImage(m_CoreApp.Customer.CurrentScanData.OriginalImage.Picture, FsImageFilter.ImageProcessingMode.Memory);
					}
				}
				// Without scan data, the bundled sample gives the preview something to show. It is
				// assigned to the field directly because there is nothing to dispose yet.
				if (m_OriginalImage == null)
				{
					m_OriginalImage = Properties.Resources.A3_Plustek_P320_Sample;//Default image when we have no scandata
				}

				// The precedence is the core app's settings if set, else what the caller assigned,
				// else FsImageFilterSettings.Default.
				if (m_CoreApp.ImageFilterSettings != FsImageFilterSettings.Empty)
				{
					this.ImageFilterSettings = m_CoreApp.ImageFilterSettings;
				}
				if (this.ImageFilterSettings == FsImageFilterSettings.Empty)
				{
					this.ImageFilterSettings = FsImageFilterSettings.Default;
				}
				ScannerDriverInfo scannerDriver1 = new ScannerDriverInfo();
				ScannerDriverInfo scannerDriver2 = new ScannerDriverInfo();
				// With no driver configured, both infos stay newly constructed, and the combo
				// boxes are positioned by looking those up.
				if (m_CoreApp.ScannerDriverCount == 2)
				{
					m_CoreApp.GetScannerDriver(out scannerDriver1, out scannerDriver2);
				}
				else if (m_CoreApp.ScannerDriverCount == 1)
				{
					m_CoreApp.GetScannerDriver(out scannerDriver1);
				}
				dualScannerCheckBox.IsChecked = (m_CoreApp.ScannerDriverCount > 1);
				// Multi-pass is stored inverted, as SinglePassScanning.
				multiPassScanningCheckBox.IsChecked = !m_CoreApp.SinglePassScanning;
				pressureSaturationSlider.Value = m_CoreApp.DefaultPressureValue;
				defaultGammaSlider.Value = m_CoreApp.DefaultContrastValue;
				#region choose correct comboboxitems ...
				int index = WpfComboBoxHelpers.GetComboBoxItemIndex(scanner1ComboBox, scannerDriver1);
				scanner1ComboBox.SelectedIndex = index;
				index = WpfComboBoxHelpers.GetComboBoxItemIndex(scanner2ComboBox, scannerDriver2);
				scanner2ComboBox.SelectedIndex = index;

				#endregion
			}
			catch (Exception ex)
			{
				// Errors are logged and shown, and the setter then returns normally.
				FeetScanApplication.LogError(ex);
				MessageBox.Show(ex.Message, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);
		}

		/// <summary>
		/// Gets or sets the original image.
		/// </summary>
		/// <value>The original image.</value>
		private Bitmap OriginalImage
		{
			get
			{
				return m_OriginalImage;
			}
			set
			{
				// Assigning the same instance again must not dispose it. Any other previous bitmap
				// is disposed after the swap, so this dialog owns whatever bitmap it holds here.
				Bitmap oldImage = (m_OriginalImage != value) ? m_OriginalImage : null;
				m_OriginalImage = value;
				if (oldImage != null)
				{
					oldImage.Dispose(); oldImage = null;
				}
			}
		}

		/// <summary>
		/// Gets or sets the filtered image.
		/// </summary>
		/// <value>The filtered image.</value>
		private Bitmap FilteredImage
		{
			get
			{
				return m_ExtractedImage;
			}
			set
			{
				// Same ownership rule as OriginalImage: a replaced filtered bitmap is disposed,
				// and a re-assigned one is kept.
				Bitmap oldImage = (m_ExtractedImage != value) ? m_ExtractedImage : null;
				m_ExtractedImage = value;
				if (oldImage != null)
				{
					oldImage.Dispose(); oldImage = null;
				}
			}
		}

		/// <summary>
		/// Creates a new preview image based on actual filter settings.
		/// </summary>
		private void CreateFilterPreviewImage()
		{
			CreateFilterPreviewImage(true);
		}

		/// <summary>
		/// Creates a new preview image based on actual settings.
		/// </summary>
		/// <param name="applyMagicWand">if <c>true</c> also the Magic Wand filter will be applied. </param>
		private void CreateFilterPreviewImage(Boolean applyMagicWand)
		{
			try
			{
				Cursor = Cursors.AppStarting;
				if (OriginalImage != null)
				{
					m_ImageFilter.Settings = m_ImageFilterSettings;
					var imageProcessingMode = FsImageFilter.ImageProcessingMode.UseIfOneMegaPixel;
					Bitmap tmpScanImage = null;
					try
					{
						// The three preprocessing corrections are static on FsImageFilter and
						// shared by the whole application. They hold the slider values only for
						// this preview and are restored in the finally block, so tuning never
						// changes them. Only Save and close writes them for good.
						float prevBrightness = FsImageFilter.PreprocessingBrightnessCorrection;
						float prevContrast = FsImageFilter.PreprocessingContrastCorrection;
						float prevSaturation = FsImageFilter.PreprocessingSaturationCorrection;

						try
						{
							#region First cut ...
							if (applyMagicWand)
							{
								Bitmap extractedLeftFoot = null;
								Bitmap extractedRightFoot = null;
								Rectangle leftFootBoundRect = new Rectangle();
								Rectangle rightFootBoundRect = new Rectangle();
								// This works on a copy because ApplyImageCorrectionOnImage takes
								// the image by ref, and the original must stay untouched for the
								// next preview.
								tmpScanImage = GdiHelpers.CopyBitmap(OriginalImage);
								float brightnessCorrection;
								float contrastCorrection;
								float saturationCorrection;
								GetPreprocessingParameters(out brightnessCorrection, out contrastCorrection, out saturationCorrection);
								FsImageFilter.PreprocessingBrightnessCorrection = brightnessCorrection;
								FsImageFilter.PreprocessingContrastCorrection = contrastCorrection;
								FsImageFilter.PreprocessingSaturationCorrection = saturationCorrection;
								m_ImageFilter.ApplyImageCorrectionOnImage(ref tmpScanImage, brightnessCorrection, contrastCorrection, saturationCorrection);
								m_ImageFilter.ExtractFeetFromScan(tmpScanImage, out extractedLeftFoot, out leftFootBoundRect, out extractedRightFoot, out rightFootBoundRect, imageProcessingMode);
								// The fresh copy is only a canvas of the scan's size. It is
								// cleared to the background colour and both extracted feet are
								// drawn back at their bounding rectangles, so everything outside
								// the feet becomes background. If either foot is null, the
								// corrected but unextracted scan is shown instead. The corrected
								// copy is disposed once the canvas is made from it.
								Bitmap correctedImage = tmpScanImage;
								tmpScanImage = m_ImageFilter.CopyImage(correctedImage, imageProcessingMode);
								correctedImage.Dispose();
								if (extractedLeftFoot != null && extractedRightFoot != null)
								{
									//Now put the parts together ...
									using (var graph = Graphics.FromImage(tmpScanImage))
									{
										graph.Clear(FsImageFilter.BackgroundColor);
										graph.DrawImage(extractedLeftFoot, leftFootBoundRect.X, leftFootBoundRect.Y);
										graph.DrawImage(extractedRightFoot, rightFootBoundRect.X, rightFootBoundRect.Y);
									}
								}
								if (extractedLeftFoot != null)
								{
									extractedLeftFoot.Dispose();
								}
								if (extractedRightFoot != null)
								{
									extractedRightFoot.Dispose();
								}
							}
							else
							{
								//Create filtered image first
								m_ImageFilter.ExtractFilteredImageFromScan(OriginalImage, out tmpScanImage);
							}
							#endregion
						}
						finally
						{
							FsImageFilter.PreprocessingBrightnessCorrection = prevBrightness;
							FsImageFilter.PreprocessingContrastCorrection = prevContrast;
							FsImageFilter.PreprocessingSaturationCorrection = prevSaturation;
						}
						DisplayPreviewImage(tmpScanImage);
					}
					catch (Exception)
					{
					}
					finally
					{
						// This is stored in finally, so FilteredImage is replaced even when
						// display fails. The setter disposes the previous filtered bitmap.
						this.FilteredImage = tmpScanImage;
					}
					// The quick path without the magic wand schedules the full render through the
					// timer, and the timer calls the parameterless overload.
					if (!applyMagicWand)
					{
						m_FilterPreviewTimer.Start();
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Creates a new preview image based on actual sturation settings.
		/// </summary>
		private void CreateSaturationPreviewImage()
		{
			CreateSaturationPreviewImage((float)pressureSaturationSlider.Value, (float)defaultGammaSlider.Value);
		}

		/// <summary>
		/// Creates a new preview image based on actual sturation settings.
		/// </summary>
		/// <param name="saturation">The saturation.</param>
		/// <param name="gamma">gamma correction</param>
		private void CreateSaturationPreviewImage(float saturation, float gamma)
		{
			try
			{
				Cursor = Cursors.AppStarting;
				// The saturation preview works on the last filtered image. Before any filter
				// preview exists, it falls back to the unfiltered scan.
				var srcPicture = this.FilteredImage ?? this.OriginalImage;
				if (srcPicture != null)
				{
					Bitmap imageToDisplay = null;
					try
					{
						imageToDisplay = new Bitmap(srcPicture.Width, srcPicture.Height);
						using (var graph = Graphics.FromImage(imageToDisplay))
						{
							graph.Clear(System.Drawing.Color.Transparent);
							var attr = new System.Drawing.Imaging.ImageAttributes();
							TextureBrush brush = null;
							// The pressure slider runs from 0 to 100. Exactly 1 takes the overload
							// without the extra colour parameters.
							if (saturation != 1F)
							{
								brush = GdiHelpers.CreateTextureBrush(srcPicture, gamma, -50 + saturation, -50, -50, 0f, attr);
							}
							else
							{
								brush = GdiHelpers.CreateTextureBrush(srcPicture, gamma, 0f, attr);
							}
							graph.FillRectangle(brush, 0, 0, imageToDisplay.Width, imageToDisplay.Height);
							if (brush != null)
							{
								brush.Dispose();
							}
							brush = null;
							attr.Dispose();
						}
						DisplayPreviewImage(imageToDisplay);
					}
					catch (Exception)
					{
					}
					finally
					{
						if (imageToDisplay != null)
						{
							// Disposing here does not affect the preview, which holds the copy
							// made in DisplayPreviewImage.
							imageToDisplay.Dispose();
						}
						imageToDisplay = null;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Displays the preview image.
		/// </summary>
		/// <param name="tmpImage">The image to display.</param>
		private void DisplayPreviewImage(Bitmap tmpImage)
		{
			ImageSource tmpBitmapSource = null;
			if (tmpImage != null)
			{
				var tmpRect = Int32Rect.Empty;
				tmpRect.X = tmpRect.Y = 0;
				tmpRect.Width = tmpImage.Width;
				tmpRect.Height = tmpImage.Height;
				IntPtr hbitmap = IntPtr.Zero;
				try
				{
					// GetHbitmap creates a GDI object that the garbage collector does not free.
					// DeleteObject in the finally block releases it even if the conversion throws.
					// The BitmapSource gets its own copy of the pixels, so callers may dispose
					// tmpImage as soon as this returns.
					hbitmap = tmpImage.GetHbitmap();
					if (hbitmap != IntPtr.Zero)
					{
						tmpBitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
							hbitmap, IntPtr.Zero, tmpRect,
							System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(tmpImage.Width, tmpImage.Height)
							);
					}
				}
				finally
				{
					if (hbitmap != IntPtr.Zero)
					{
						WPFImageHelper.DeleteObject(hbitmap);
					}
				}
			}
			// If no source could be built, the current preview stays as it is.
			if (tmpBitmapSource != null)
			{
				previewImage.Source = tmpBitmapSource;
				previewImage.Stretch = Stretch.Uniform;
			}
		}

		/// <summary>
		/// Applies the filter settings to the user interface.
		/// </summary>
		private void ApplyFilterSettingsToUI()
		{
			// This is the inverse of GetPreprocessingParameters and reads the static corrections,
			// not m_ImageFilterSettings: 1.25 gives 25 and 0.01 gives -99. Each is rounded to the
			// whole step, so a value left untouched is saved as it was.
			imageBrightnessSlider.Value = Math.Round((FsImageFilter.PreprocessingBrightnessCorrection - 1) * 100);
			imageContrastSlider.Value = Math.Round((FsImageFilter.PreprocessingContrastCorrection - 1) * 100);
			imageSaturationSlider.Value = Math.Round((FsImageFilter.PreprocessingSaturationCorrection - 1) * 100);
			// Setting these sliders raises their ValueChanged handlers. Those write the slider
			// value back into m_ImageFilterSettings, clamped to the slider range and truncated to
			// int, and schedule a preview once the window is visible. gammaSlider writes back only
			// while gammaCheckbox is still checked from before.
			colorBrightnessSlider.Value = m_ImageFilterSettings.ColorFilterBrightness;
			colorFilterSlider.Value = m_ImageFilterSettings.ColorFilterLowValue;
			tresholdSlider.Value = m_ImageFilterSettings.ExtractionTreshold;
			gammaSlider.Value = m_ImageFilterSettings.Gamma;
			// Setting IsChecked from code does not raise Click, so gammaCheckbox_Click does not
			// run here.
			gammaCheckbox.IsChecked = m_ImageFilterSettings.GammaCorrection;
			DrawFilterColors();
		}

		#region private helper methods ...

		/// <summary>
		/// Fills the scanner driver combo box.
		/// </summary>
		/// <param name="comboBox">The combo box.</param>
		private void FillScannerDriverComboBox(ComboBox comboBox)
		{
			if (comboBox != null)
			{
				comboBox.Items.Clear();
				var allScannersDiscovered = new System.Collections.Generic.List<String>();
				try
				{
					// The first entry is ScannerDriverInfo.Empty, so "no scanner" can be chosen.
					WpfComboBoxHelpers.AddComboBoxItem(comboBox, ScannerDriverInfo.Empty);
					// TWAIN and WIA are enumerated in separate try blocks, so a failure in one
					// still lists the other's devices. Failures are only logged.
					try
					{
						foreach (var item in TWAINHelper.GetScanners(allScannersDiscovered))
						{
							WpfComboBoxHelpers.AddComboBoxItem(comboBox, item);
						}
					}
					catch (Exception ex)
					{
						FeetScanApplication.LogError(ex);
					}
					try
					{
						foreach (var item in WIAHelper.GetScanners())
						{
							WpfComboBoxHelpers.AddComboBoxItem(comboBox, item);
						}
					}
					catch (Exception ex)
					{
						FeetScanApplication.LogError(ex);
					}
				}
				finally
				{
					// This is logged in finally, so the discovered list is written even when
					// enumeration throws. Only the TWAIN call receives the list.
					FeetScanApplication.LogMessage(String.Join(Environment.NewLine, allScannersDiscovered));
				}
				WpfComboBoxHelpers.SetComboBoxStyle(comboBox);
			}
		}

		/// <summary>
		/// Gets the preprocessing parameters from UI.
		/// </summary>
		/// <param name="brightnessCorrection">brightness correction value.</param>
		/// <param name="contrastCorrection">The contrast correction.</param>
		/// <param name="saturationCorrection">The saturation correction.</param>
		private void GetPreprocessingParameters(out float brightnessCorrection, out float contrastCorrection, out float saturationCorrection)
		{
			// A slider that is still null leaves its factor at 1, meaning no change.
			brightnessCorrection = 1f;
			contrastCorrection = 1f;
			saturationCorrection = 1f;
			if (imageBrightnessSlider != null)
			{
				// The sliders run from -100 to 100 and map to a factor around 1: 25 becomes 1.25
				// and -30 becomes 0.7. The (int) cast truncates, so 12.7 gives 1.12.
				brightnessCorrection = 1 + ((int)imageBrightnessSlider.Value / 100f);
			}
			if (imageContrastSlider != null)
			{
				// Contrast is floored at 0.01, so a slider value of -100 gives 0.01 rather than 0.
				contrastCorrection = (Math.Max(0.01f, 1 + ((int)imageContrastSlider.Value / 100f)));
			}
			if (imageSaturationSlider != null)
			{
				saturationCorrection = 1 + ((int)imageSaturationSlider.Value / 100f);
			}
		}

		/// <summary>
		/// Draws the filter colors.
		/// </summary>
		private void DrawFilterColors()
		{
			System.Drawing.Color filterColor = System.Drawing.Color.Empty;
			// The slider range of 0 to 255 fits a byte.
			Byte brightness = (Byte)m_ImageFilterSettings.ColorFilterBrightness;
			//Set Brightness Colorbox
			filterColor = FsImageFilter.ColorkeyRawValueToColor(m_ImageFilterSettings.ColorFilterLowValue, brightness);
			colorBrightnessRectangle.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(filterColor.A, filterColor.R, filterColor.G, filterColor.B));
			//Set Colorbox for variation
			filterColor = FsImageFilter.ColorkeyRawValueToColor(m_ImageFilterSettings.ColorFilterLowValue);
			colorFilterLowRectangle.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(filterColor.A, filterColor.R, filterColor.G, filterColor.B));
		}

		#region Private Member with timers
		/// <summary>
		/// Restarts the filter preview timer.
		/// </summary>
		private void RestartFilterPreviewTimer()
		{
			// The timer is started only once the window is shown. Slider assignments from the
			// constructor and from the CoreApp and ImageFilterSettings setters raise ValueChanged
			// earlier, and those must not queue a render.
			if (this.IsInitialized && this.IsVisible)
			{
				// Stop then Start restarts the countdown from zero, which is what turns rapid
				// changes into a single render.
				if (m_FilterPreviewTimer.Enabled)
				{
					m_FilterPreviewTimer.Stop();
				}
				m_FilterPreviewTimer.Start();
			}
		}

		/// <summary>
		/// Restarts the saturation preview timer.
		/// </summary>
		private void RestartSaturationPreviewTimer()
		{
			if (this.IsInitialized && this.IsVisible)
			{
				if (m_SaturationPreviewTimer.Enabled)
				{
					m_SaturationPreviewTimer.Stop();
				}
				m_SaturationPreviewTimer.Start();
			}
		}

		#endregion
		#endregion

		#region EventHandler

		/// <summary>
		/// Handles the Click event of the testScanBtn control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void testScanBtn_Click(object sender, RoutedEventArgs e)
		{
			// A test scan replaces the preview's source image with a fresh scan and saves nothing.
			// A driver count of 0, or more than 2, raises an exception that is shown in the
			// message box.
			String tmpFileName = FsImage.GetTemporaryFileName();
			// BeginWait is paired with EndWait in the finally block.
			m_CoreApp.BeginWait();
			try
			{
				//Scanning ...
				switch (m_CoreApp.ScannerDriverCount)
				{
					case 0:
						throw new Exception(LngTextProvider.GetText("MessageNoScannerDriverSelected"));
					case 1:
						{
							#region Single Scanning
							ScannerDriverInfo scannerDriver;
							m_CoreApp.GetScannerDriver(out scannerDriver);
							SingleScannerDevice tmpScannerDevice = new SingleScannerDevice(scannerDriver);
							tmpScannerDevice.FileName = System.IO.Path.GetFullPath(tmpFileName);
							tmpScannerDevice.Scan(FeetScanApplication.LogMessage);
							m_ImageFilter.Settings = this.ImageFilterSettings;
							var tmpImage = new FsImage(tmpScannerDevice.FileName);
							// The new scan's Picture becomes the source, and the setter disposes
							// the previous scan or sample.
							OriginalImage = tmpImage.Picture;
							if (OriginalImage == null)
							{
								throw new Exception("Scanning failed.");
							}
							CreateFilterPreviewImage();
							#endregion
						}
						break;
					case 2:
						{
							#region Dual Scanning
							string fileExtension = System.IO.Path.GetExtension(tmpFileName);
							string filename = System.IO.Path.ChangeExtension(tmpFileName, null);
							ScannerDriverInfo scannerDriverLeft;
							ScannerDriverInfo scannerDriverRight;
							m_CoreApp.GetScannerDriver(out scannerDriverLeft, out scannerDriverRight);
							var tmpScannerDevice = new DualScannerDevice(scannerDriverLeft, scannerDriverRight);
							// For a temporary file scan.bmp, the two files are scan_Left.bmp
							// and scan_Right.bmp beside it.
							tmpScannerDevice.FileNameLeft = System.IO.Path.GetFullPath(filename + "_Left" + fileExtension);
							tmpScannerDevice.FileNameRight = System.IO.Path.GetFullPath(filename + "_Right" + fileExtension);
							tmpScannerDevice.Scan(FeetScanApplication.LogMessage);
							m_ImageFilter.Settings = tmpScannerDevice.ImageExtractionSettings;
							//Create image from left and right scan
							FsImage leftImage = new FsImage(tmpScannerDevice.FileNameLeft);
							FsImage rightImage = new FsImage(tmpScannerDevice.FileNameRight);
							// The right scan is passed first.
							OriginalImage = GdiHelpers.JoinBitmaps(rightImage.Picture, leftImage.Picture);
							leftImage.Dispose();
							rightImage.Dispose();
							if (OriginalImage == null)
							{
								throw new Exception("Scanning failed.");
							}
							CreateFilterPreviewImage();
							#endregion
						}
						break;
					default:
						throw new Exception("More than 2 Scanners are not supported.");
				}
			}
			catch (Exception ex)
			{
				FeetScanApplication.LogError(ex);
				MessageBox.Show(ex.Message, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			finally
			{
				m_CoreApp.EndWait();
			}
		}

		/// <summary>
		/// Handles the Click event of the btnSaveClose control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void btnSaveClose_Click(object sender, RoutedEventArgs e)
		{
			m_CoreApp.BeginWait();
			try
			{
				float brightnessCorrection, contrastCorrection, saturationCorrection;
				GetPreprocessingParameters(out brightnessCorrection, out contrastCorrection, out saturationCorrection);
				// Unlike the preview, Save and close writes the slider corrections into the static
				// FsImageFilter values permanently.
				FsImageFilter.PreprocessingBrightnessCorrection = brightnessCorrection;
				FsImageFilter.PreprocessingContrastCorrection = contrastCorrection;
				FsImageFilter.PreprocessingSaturationCorrection = saturationCorrection;

				m_CoreApp.ImageFilterSettings = this.ImageFilterSettings;
				bool singlePass = !multiPassScanningCheckBox.IsChecked.GetValueOrDefault(false);
				bool driverSelected = true;
				if (dualScannerCheckBox.IsChecked.GetValueOrDefault(false) == true)
				{
					// In dual mode, a missing second driver aborts the save with a message and
					// leaves the dialog open. A missing first driver only clears driverSelected.
					if (scanner1ComboBox.SelectedIndex < 0)
					{
						driverSelected = false;
					}
					if (scanner2ComboBox.SelectedIndex < 0)
					{
						driverSelected = false;
						throw new Exception(LngTextProvider.GetText("MessageNoSecondScannerDriverSelected"));
					}
					if (driverSelected)
					{
						var scannerDriver1Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
						var scannerDriver2Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner2ComboBox, scanner2ComboBox.SelectedIndex);
						m_CoreApp.SetScannerDriver(scannerDriver1Info, scannerDriver2Info);
					}
				}
				else
				{
					if (scanner1ComboBox.SelectedIndex < 0)
					{
						driverSelected = false;
					}
					else
					{
						var scannerDriver1Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
						m_CoreApp.SetScannerDriver(scannerDriver1Info, singlePass);
					}
				}
				m_CoreApp.SaveScannerSettings();
				m_CoreApp.DefaultPressureValue = (float)pressureSaturationSlider.Value;
				m_CoreApp.DefaultContrastValue = (float)defaultGammaSlider.Value;

				// The current customer's feet are extracted again with the new settings. Left and
				// right share one timestamp, so their file names match. They are saved only when
				// ProceedWithSavingScanData agrees.
				if (m_CoreApp.Customer != null && !FsImage.IsNullOrEmpty(m_CoreApp.Customer.CurrentScanData.OriginalImage))
				{
					Bitmap leftScan = null;
					Bitmap rightScan = null;
					m_ImageFilter.ExtractFeetFromScan(m_CoreApp.Customer.CurrentScanData.OriginalImage.Picture, out leftScan, out rightScan);
					DateTime dtCreation = DateTime.UtcNow;
					m_CoreApp.Customer.CurrentScanData.LeftFootImage = new FsImage(leftScan, JaldeVia.FsApplicationCore.Objects.Customer.GetImageFileName(Global.CustomerScansDirectory, m_CoreApp.Customer, Side.Left, dtCreation));
					m_CoreApp.Customer.CurrentScanData.RightFootImage = new FsImage(rightScan, JaldeVia.FsApplicationCore.Objects.Customer.GetImageFileName(Global.CustomerScansDirectory, m_CoreApp.Customer, Side.Right, dtCreation));
					if (JaldeVia.FsApplicationCore.Objects.Customer.ProceedWithSavingScanData(m_CoreApp.Customer))
					{
						m_CoreApp.Customer.SaveScanData();
					}
				}

				// By this point every setting is already stored, so answering No only keeps the
				// dialog open.
				if (driverSelected == false)
				{
					if (MessageBox.Show(LngTextProvider.GetText("MessageContinueWithoutScannerDriver"), Global.ApplicationName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
					{
						return;
					}
					System.Windows.Forms.Application.DoEvents();
				}
				// Setting DialogResult closes the modal dialog, and ShowDialog then returns OK.
				this.DialogResult = true;
			}
			catch (Exception ex)
			{
				FeetScanApplication.LogError(ex);
				MessageBox.Show(ex.Message, Global.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			finally
			{
				m_CoreApp.EndWait();
			}
		}

		/// <summary>
		/// Handles the Click event of the btnCancel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			// This restores only the five GlobalScannerSettings values captured in the
			// constructor.
			GlobalScannerSettings.Resolution = m_OriginalScannerResolution;
			GlobalScannerSettings.Brightness = m_OriginalScannerBrightness;
			GlobalScannerSettings.Contrast = m_OriginalScannerContrast;
			GlobalScannerSettings.RotateImage180Deg = m_OriginalRotateImage180Deg;
			GlobalScannerSettings.MirrorImage = m_OriginalMirrorImage;
			this.DialogResult = false;
			this.Close();
		}

		/// <summary>
		/// Handles the SelectionChanged event of the tabControl control.
		/// Display when filter or saturation settings.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a bubbling routed event. This handler also runs when a combo box
			// inside a tab changes its selection, not only when the tab changes.
			if (tabControl.SelectedItem == analysisSettingsTabItem)
			{
				// The Analysis tab shows the pressure and gamma preview. The other tabs show the
				// filtered scan, rendering it first if none exists yet.
				CreateSaturationPreviewImage();
			}
			else
			{
				if (FilteredImage != null)
				{
					DisplayPreviewImage(FilteredImage);
				}
				else
				{
					CreateFilterPreviewImage();
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the scanner1ComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void scanner1ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (scanner1ComboBox != null && scanner1ComboBox.SelectedIndex >= 0)
			{
				// In single mode the driver is registered at once. In dual mode it is registered
				// only when both combo boxes have a selection.
				if (dualScannerCheckBox.IsChecked.GetValueOrDefault(false) == false)
				{
					var scannerDriverInfo = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
					bool singlepass = !multiPassScanningCheckBox.IsChecked.GetValueOrDefault(false);
					m_CoreApp.SetScannerDriver(scannerDriverInfo, singlepass);
				}
				else
				{
					if (scanner1ComboBox.SelectedIndex >= 0 && scanner2ComboBox.SelectedIndex >= 0)
					{
						var scannerDriverInfo = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
						var scannerDriver2Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner2ComboBox, scanner2ComboBox.SelectedIndex);
						m_CoreApp.SetScannerDriver(scannerDriverInfo, scannerDriver2Info);
					}
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the scanner2ComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void scanner2ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (dualScannerCheckBox != null)
			{
				if (dualScannerCheckBox.IsChecked.GetValueOrDefault(false) == true &&
					scanner1ComboBox.SelectedIndex >= 0 && scanner2ComboBox.SelectedIndex >= 0)
				{
					var scannerDriver1Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
					var scannerDriver2Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner2ComboBox, scanner2ComboBox.SelectedIndex);
					m_CoreApp.SetScannerDriver(scannerDriver1Info, scannerDriver2Info);
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the dualScannerCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void dualScannerCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (dualScannerCheckBox.IsChecked.GetValueOrDefault(false) == true)
			{
				// Dual scanning and multi-pass scanning exclude each other, and each checkbox
				// clears the other.
				multiPassScanningCheckBox.IsChecked = false;
			}
			if (scanner1ComboBox.SelectedIndex >= 0)
			{
				if (dualScannerCheckBox.IsChecked.GetValueOrDefault(false) == false)
				{
					var scannerDriverInfo = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
					bool singlepass = !multiPassScanningCheckBox.IsChecked.GetValueOrDefault(false);
					m_CoreApp.SetScannerDriver(scannerDriverInfo, singlepass);
				}
				else
				{
					if (scanner1ComboBox.SelectedIndex >= 0 && scanner2ComboBox.SelectedIndex >= 0)
					{
						var scannerDriver1Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
						var scannerDriver2Info = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner2ComboBox, scanner2ComboBox.SelectedIndex);
						m_CoreApp.SetScannerDriver(scannerDriver1Info, scannerDriver2Info);
					}
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the multiPassScanningCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void multiPassScanningCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (multiPassScanningCheckBox != null)
			{
				// With no first driver selected nothing is registered, though the checkbox keeps
				// its new state.
				if (scanner1ComboBox.SelectedIndex >= 0)
				{
					var singlepass = !multiPassScanningCheckBox.IsChecked.GetValueOrDefault(false);
					if (singlepass == false)
					{
						dualScannerCheckBox.IsChecked = false;
					}
					var scannerDriverInfo = WpfComboBoxHelpers.GetComboBoxItemValue<ScannerDriverInfo>(scanner1ComboBox, scanner1ComboBox.SelectedIndex);
					m_CoreApp.SetScannerDriver(scannerDriverInfo, singlepass);
				}
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the dpiComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void dpiComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (dpiComboBox != null)
			{
				if (dpiComboBox.SelectedIndex >= 0)
				{
					var resolution = WpfComboBoxHelpers.GetComboBoxItemValue<int>(dpiComboBox, dpiComboBox.SelectedIndex);
					// A resolution of 0 is ignored.
					if (resolution != 0)
					{
						GlobalScannerSettings.Resolution = resolution;
					}
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the rotateScanUpsideDownCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void rotateScanUpsideDownCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (rotateScanUpsideDownCheckBox != null)
			{
				// This takes effect immediately in GlobalScannerSettings. Cancel restores it.
				GlobalScannerSettings.RotateImage180Deg = rotateScanUpsideDownCheckBox.IsChecked.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Handles the Click event of the mirrorScanCheckBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void mirrorScanCheckBox_Click(object sender, RoutedEventArgs e)
		{
			if (rotateScanUpsideDownCheckBox != null)
			{
				GlobalScannerSettings.MirrorImage = mirrorScanCheckBox.IsChecked.GetValueOrDefault();
			}
		}

		/// <summary>
		/// Handles the Click event of the gammaCheckbox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void gammaCheckbox_Click(object sender, RoutedEventArgs e)
		{
			var value = gammaCheckbox.IsChecked.GetValueOrDefault(false);
			m_ImageFilterSettings.GammaCorrection = value;
			// Slider changes are ignored while gamma is off, so the current slider value is copied
			// in when gamma is switched on.
			if (value)
			{
				m_ImageFilterSettings.Gamma = (float)gammaSlider.Value;
			}
			this.RestartFilterPreviewTimer();
		}

		/// <summary>
		/// Handles the ValueChanged event of the colorBrightnessSlider control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void colorBrightnessSlider_ValueChanged(object sender, RoutedEventArgs e)
		{
			if (colorBrightnessSlider != null)
			{
				m_ImageFilterSettings.ColorFilterBrightness = (int)colorBrightnessSlider.Value;
				DrawFilterColors();
				RestartFilterPreviewTimer();
			}
		}

		/// <summary>
		/// Handles the ValueChanged event of the colorFilterSlider control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void colorFilterSlider_ValueChanged(object sender, RoutedEventArgs e)
		{
			if (colorFilterSlider != null)
			{
				m_ImageFilterSettings.ColorFilterLowValue = (int)colorFilterSlider.Value;
				DrawFilterColors();
				RestartFilterPreviewTimer();
			}
		}

		/// <summary>
		/// Handles the ValueChanged event of the tresholdSlider control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void tresholdSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (tresholdSlider != null)
			{
				m_ImageFilterSettings.ExtractionTreshold = (int)tresholdSlider.Value;
				// The label shows the truncated value as a percentage, for example 42.8 as "42%".
				tresholdValueLabel.Content = String.Format("{0}%", (int)tresholdSlider.Value);
				RestartFilterPreviewTimer();
			}
		}

		/// <summary>
		/// Handles the ValueChanged event of the gammaSlider control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void gammaSlider_ValueChanged(object sender, RoutedEventArgs e)
		{
			if (gammaCheckbox != null)
			{
				if (gammaCheckbox.IsChecked.GetValueOrDefault(false))
				{
					m_ImageFilterSettings.Gamma = (float)gammaSlider.Value;
					RestartFilterPreviewTimer();
				}
			}
		}

		#region ScannerBrightnessEvents

		private void scannerBrightnessDown_Click(object sender, RoutedEventArgs e)
		{
			scannerBrightnessSlider.Value -= scannerBrightnessSlider.SmallChange;
		}

		private void scannerBrightnessUp_Click(object sender, RoutedEventArgs e)
		{
			scannerBrightnessSlider.Value += scannerBrightnessSlider.SmallChange;
		}

		private void scannerBrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
		{
			if (scannerBrightnessSlider != null)
			{
				// The value is rounded to the nearest integer before it goes to
				// GlobalScannerSettings.
				Int32 Value = (Int32)Math.Round(scannerBrightnessSlider.Value);
				GlobalScannerSettings.Brightness = Value;
				brightnessValueLabel.Content = Value.ToString();
			}
		}

		#endregion

		#region ScannerContrastEvents

		private void scannerContrastDown_Click(object sender, RoutedEventArgs e)
		{
			scannerContrastSlider.Value -= scannerContrastSlider.SmallChange;
		}

		private void scannerContrastUp_Click(object sender, RoutedEventArgs e)
		{
			scannerContrastSlider.Value += scannerContrastSlider.SmallChange;
		}

		private void scannerContrastSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
		{
			if (scannerContrastSlider != null)
			{
				Int32 Value = (Int32)Math.Round(scannerContrastSlider.Value);
				GlobalScannerSettings.Contrast = Value;
				contrastValueLabel.Content = Value.ToString();
			}
		}

		#endregion

		#region ImageBrightnessEvents

		private void imageBrightnessDown_Click(object sender, RoutedEventArgs e)
		{
			imageBrightnessSlider.Value -= imageBrightnessSlider.SmallChange;
		}

		private void imageBrightnessUp_Click(object sender, RoutedEventArgs e)
		{
			imageBrightnessSlider.Value += imageBrightnessSlider.SmallChange;
		}

		private void imageBrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
		{
			if (imageBrightnessSlider != null)
			{
				// The image sliders only update their label and schedule a preview.
				// GetPreprocessingParameters reads their values at render time.
				Int32 Value = (Int32)Math.Round(imageBrightnessSlider.Value);
				imageBrightnessValueLabel.Content = Value.ToString();
				RestartFilterPreviewTimer();
			}
		}

		#endregion

		#region ImageContrastEvents

		private void imageContrastDown_Click(object sender, RoutedEventArgs e)
		{
			imageContrastSlider.Value -= imageContrastSlider.SmallChange;
		}

		private void imageContrastUp_Click(object sender, RoutedEventArgs e)
		{
			imageContrastSlider.Value += imageContrastSlider.SmallChange;
		}

		private void imageContrastSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
		{
			if (imageContrastSlider != null)
			{
				Int32 Value = (Int32)Math.Round(imageContrastSlider.Value);
				imageContrastValueLabel.Content = Value.ToString();
				RestartFilterPreviewTimer();
			}
		}

		#endregion

		#region ImageSaturationEvents

		private void imageSaturationDown_Click(object sender, RoutedEventArgs e)
		{
			imageSaturationSlider.Value -= imageSaturationSlider.SmallChange;
		}

		private void imageSaturationUp_Click(object sender, RoutedEventArgs e)
		{
			imageSaturationSlider.Value += imageSaturationSlider.SmallChange;
		}

		private void imageSaturationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<Double> e)
		{
			if (imageSaturationSlider != null)
			{
				Int32 Value = (Int32)Math.Round(imageSaturationSlider.Value);
				imageSaturationValueLabel.Content = Value.ToString();
				RestartFilterPreviewTimer();
			}
		}

		#endregion

		/// <summary>
		/// Handles the Elapsed event of the saturationPreviewTimer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
		private void saturationPreviewTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stopped before rendering for the same reason as the filter timer, so one restart
			// gives exactly one saturation render.
			m_SaturationPreviewTimer.Stop();
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new CreateSaturationPreviewPictureDelegate(CreateSaturationPreviewImage));
		}

		/// <summary>
		/// These delegates let the timer threads marshal the preview renders onto the dispatcher.
		/// </summary>
		internal delegate void CreateFilterPreviewPictureDelegate();
		internal delegate void CreateSaturationPreviewPictureDelegate();

		/// <summary>
		/// Handles the Click event of the defaultPressureSaturationDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void pressureSaturationDown_Click(object sender, RoutedEventArgs e)
		{
			pressureSaturationSlider.Value -= pressureSaturationSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the defaultPressureSaturationUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void pressureSaturationUp_Click(object sender, RoutedEventArgs e)
		{
			pressureSaturationSlider.Value += pressureSaturationSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the defaultGammaDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void defaultGammaDown_Click(object sender, RoutedEventArgs e)
		{
			defaultGammaSlider.Value -= defaultGammaSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the defaultGammaUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void defaultGammaUp_Click(object sender, RoutedEventArgs e)
		{
			defaultGammaSlider.Value += defaultGammaSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterBrightnessDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterBrightnessDown_Click(object sender, RoutedEventArgs e)
		{
			colorBrightnessSlider.Value -= colorBrightnessSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterBrightnessUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterBrightnessUp_Click(object sender, RoutedEventArgs e)
		{
			colorBrightnessSlider.Value += colorBrightnessSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterHueDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterHueDown_Click(object sender, RoutedEventArgs e)
		{
			colorFilterSlider.Value -= colorFilterSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterHueUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterHueUp_Click(object sender, RoutedEventArgs e)
		{
			colorFilterSlider.Value += colorFilterSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterTresholdDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterTresholdDown_Click(object sender, RoutedEventArgs e)
		{
			tresholdSlider.Value -= tresholdSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterTresholdUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterTresholdUp_Click(object sender, RoutedEventArgs e)
		{
			tresholdSlider.Value += tresholdSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterGammaDown control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterGammaDown_Click(object sender, RoutedEventArgs e)
		{
			gammaSlider.Value -= gammaSlider.SmallChange;
		}

		/// <summary>
		/// Handles the Click event of the filterGammaUp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void filterGammaUp_Click(object sender, RoutedEventArgs e)
		{
			gammaSlider.Value += gammaSlider.SmallChange;
		}

		/// <summary>
		/// Handles the ValueChanged event of the pressureSaturationSlider control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void pressureSaturationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// defaultGammaSlider is also wired to this handler in the XAML, so both Analysis
			// sliders refresh the saturation preview.
			RestartSaturationPreviewTimer();
		}

		/// <summary>
		/// Handles the Elapsed event of the filterPreviewTimer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Timers.ElapsedEventArgs"/> instance containing the event data.</param>
		private void filterPreviewTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// Stop first because the timer auto-resets and would keep firing every 50 ms while
			// this render runs. Invoke is synchronous, so this thread waits for the render.
			// SystemIdle lets pending input and layout run before it.
			m_FilterPreviewTimer.Stop();
			this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new CreateFilterPreviewPictureDelegate(CreateFilterPreviewImage));
		}

		/// <summary>
		/// Handles the Click event of the saveAsStdButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void saveAsStdButton_Click(object sender, RoutedEventArgs e)
		{
			//temporay ...
			var oldBrightness = FsImageFilter.PreprocessingBrightnessCorrection;
			var oldContrast = FsImageFilter.PreprocessingContrastCorrection;
			var oldSaturation = FsImageFilter.PreprocessingSaturationCorrection;
			float brightnessCorrection;
			float contrastCorrection;
			float saturationCorrection;
			// The slider corrections are in place only while the defaults are saved. The values in
			// use before are put back afterwards.
			GetPreprocessingParameters(out brightnessCorrection, out contrastCorrection, out saturationCorrection);
			FsImageFilter.PreprocessingBrightnessCorrection = brightnessCorrection;
			FsImageFilter.PreprocessingContrastCorrection = contrastCorrection;
			FsImageFilter.PreprocessingSaturationCorrection = saturationCorrection;

			m_CoreApp.ImageFilterSettings = m_ImageFilterSettings;
			m_CoreApp.SaveDefaultFilterSettings();
			//temporay ...
			FsImageFilter.PreprocessingBrightnessCorrection = oldBrightness;
			FsImageFilter.PreprocessingContrastCorrection = oldContrast;
			FsImageFilter.PreprocessingSaturationCorrection = oldSaturation;
		}

		/// <summary>
		/// Handles the Click event of the loadStdButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void loadStdButton_Click(object sender, RoutedEventArgs e)
		{
			// Loading replaces the core app's filter settings, and the setter then refreshes every
			// filter slider.
			m_CoreApp.LoadDefaultFilterSettings();
			this.ImageFilterSettings = m_CoreApp.ImageFilterSettings;
		}

		/// <summary>
		/// Handles the Click event of the saveDefaultPressureSatButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void saveDefaultSatButton_Click(object sender, RoutedEventArgs e)
		{
			// This is stored in the core app immediately, independent of Save and close or Cancel.
			m_CoreApp.DefaultPressureValue = (float)pressureSaturationSlider.Value;
		}

		/// <summary>
		/// Handles the Click event of the saveDefaultGamButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
		private void saveDefaultGamButton_Click(object sender, RoutedEventArgs e)
		{
			m_CoreApp.DefaultContrastValue = (float)defaultGammaSlider.Value;
		}
		#endregion

    }
}
