/*
 * Provides the WPF panel for building an insole order for the current customer on top of an
 * OrdersAddIn, which holds the order items, addresses, analyzers and file and mail creation. The
 * constructor fills the foot-type lists and the insole categories from the template folder, and
 * binds the order grid to the add-in's OrderItems. Initialize then fills the view from the
 * customer's scan data. Choosing a category fills the model list, and adding a model appends an
 * order item and selects its row. The save, save-as and mail buttons all build the order files
 * through CreateInsoleOrderFiles, each between a BeginWait/EndWait pair.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

using Microsoft.Win32;
using System.Windows.Markup;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using JaldeVia.FsApplicationCore.Objects;

namespace JaldeVia.FootSteps.AddIns
{
	public partial class FootStepsOrdersControl : UserControl, IOrdersControl
	{
		private const string DragDropDataFormatName = "InsoleItemDataFormat";
		private const string defaultSelectionString = "TopSport";
		/// <summary>
		/// Template subfolder with this name, compared case-insensitively, is skipped when the
		/// folder is read for insole categories.
		/// </summary>
		private const string DetailsDirName = "Details";

		#region Data Members

		/// <summary>
		/// Set once in the constructor and never null afterwards, because a null add-in is rejected
		/// there.
		/// </summary>
		private JaldeVia.FsApplicationCore.AddIns.OrdersAddIn m_AddIn;

		private ObservableCollection<ShoeSizeUnitItem> m_ShoeSizeUnits = new ObservableCollection<ShoeSizeUnitItem>();
		/// <summary>
		/// Refilled on each Initialize call with the unique insole recommendation texts.
		/// </summary>
		private ObservableCollection<string> m_InsoleTypes = new ObservableCollection<string>();
		/// <summary>
		/// Filled once in the constructor, one entry per template category folder; indexes here
		/// match the category list box indexes used when syncing from the order grid.
		/// </summary>
		private ObservableCollection<InsoleCategory> m_InsolesCollection = new ObservableCollection<InsoleCategory>();

        /// <summary>
        /// True only while the order grid selection is being mirrored into the category and model
        /// lists, and reset in a finally block even if that mirroring throws.
        /// </summary>
        private bool switchingOrderItem = false;
		private Point? m_DragDropStartPoint = null;
		
		#endregion // Data Members

		#region Properties

		public JaldeVia.FsApplicationCore.AddIns.OrdersAddIn AddIn
		{
			get { return m_AddIn; }
		}

		public ObservableCollection<InsoleCategory> InsolesCollection
		{
			get { return m_InsolesCollection; }
		}

		public ObservableCollection<string> InsoleTypes
		{
			get { return m_InsoleTypes; }
		}

		public ObservableCollection<ShoeSizeUnitItem> ShoeSizeUnits
		{
			get { return m_ShoeSizeUnits; }
		}

		#endregion // Properties

		#region Construction

		/// <summary>
		/// Throws ArgumentNullException for a null add-in. InitializeComponent must run before the
		/// named controls are filled, and m_AddIn must be set before FillFootTypeComboBox, which
		/// reads AddIn for its texts.
		/// </summary>
		public FootStepsOrdersControl(JaldeVia.FsApplicationCore.AddIns.OrdersAddIn addIn)
		{
			if (null == addIn)
				throw new ArgumentNullException("addIn");

			InitializeComponent();

			m_AddIn = addIn;
            // The add-in is subscribed to here, so it can clear the annotations and show or hide
            // buttons later without going through Initialize.
            m_AddIn.OrderCleared += AddIn_OrderCleared;
			m_AddIn.ButtonVisibilityChanged += AddIn_ButtonVisibilityChanged;

			FillFootTypeComboBox(leftFootTypeCbo);
			FillFootTypeComboBox(rightFootTypeCbo);
			InitInsoleTemplates();

			m_ShoeSizeUnits.Clear();
			// Unit list in a fixed order of Mondopoint, EU, UK, US men and US women, each with its
			// localized label.
			m_ShoeSizeUnits.Add(new ShoeSizeUnitItem(ShoeSizeUnit.Mondopoint, LngTextProvider.GetText("LabelMondopoint")));
			m_ShoeSizeUnits.Add(new ShoeSizeUnitItem(ShoeSizeUnit.EUshoeSize, LngTextProvider.GetText("LabelEU")));
			m_ShoeSizeUnits.Add(new ShoeSizeUnitItem(ShoeSizeUnit.UKshoeSize, LngTextProvider.GetText("LabelUK")));
			m_ShoeSizeUnits.Add(new ShoeSizeUnitItem(ShoeSizeUnit.USshoeSizeMen, LngTextProvider.GetText("LabelUSMen")));
			m_ShoeSizeUnits.Add(new ShoeSizeUnitItem(ShoeSizeUnit.USshoeSizeWomen, LngTextProvider.GetText("LabelUSWomen")));

			// Grid rows share their indexes with AddIn.OrderItems, which the selection and remove
			// handlers rely on.
			orderItemsDataGrid.ItemsSource = AddIn.OrderItems;

			Loaded += FootStepsOrdersControl_Loaded;
		}

		#endregion // Construction

		#region Event Handling Methods

		private void FootStepsOrdersControl_Loaded(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Resets every customer-dependent part of the view, so it can be called again for a new
		/// order. The heading and the pressure check box read AddIn.Customer and the customer
		/// argument respectively.
		/// </summary>
		public void Initialize(Customer customer)
		{
            headingLabel.Content = string.Format("{0} {1} {2}", 
                LngTextProvider.GetText("LabelInsoleOrderFor").Trim(), AddIn.Customer.FirstName, AddIn.Customer.LastName);

            billingAddressTextblock.Text = m_AddIn.BillingAddress.ToString();
            shippingAddressTextblock.Text = m_AddIn.ShippingAddress.ToString();
			shippingAddressChkBox.IsChecked = !m_AddIn.ShippingAddress.IsEmpty;
			
            IFootAnalyzer leftFootAnalyzer = AddIn.GetAnalyzer(Side.Left);
            IFootAnalyzer rightFootAnalyzer = AddIn.GetAnalyzer(Side.Right);

			m_InsoleTypes.Clear();
			// Collects one recommendation text per known foot type without duplicates; the skew
			// variant is only added for FootType.Short, after the loop.
			string text = null;
			foreach (var item in Enum.GetValues(typeof(FootType)))
			{
				var ft = (FootType)item;
				if(ft == FootType.Unknown) continue;
				text = AddIn.GetInsoleRecommendationText(ft, false);
				if (! m_InsoleTypes.Contains(text))
					m_InsoleTypes.Add(text);
			}
			text = AddIn.GetInsoleRecommendationText(FootType.Short, true);
			if (!m_InsoleTypes.Contains(text))
				m_InsoleTypes.Add(text);

            // Combo text is set from the analyzers rather than by index, so it shows the analyzed
            // type together with its skew flag.
            leftFootTypeCbo.Text = AddIn.GetFootTypeText(leftFootAnalyzer.FootType, leftFootAnalyzer.IsSkewFoot);

            rightFootTypeCbo.Text = AddIn.GetFootTypeText(rightFootAnalyzer.FootType, rightFootAnalyzer.IsSkewFoot);

            // IndexOf returns -1 when the recommendation text is not among the items, which leaves
            // the combo box with no selection.
            leftInsoleComboBox.SelectedIndex = leftInsoleComboBox.Items.IndexOf(
                m_AddIn.GetInsoleRecommendationText(leftFootAnalyzer.FootType, leftFootAnalyzer.IsSkewFoot));
            rightInsoleComboBox.SelectedIndex = rightInsoleComboBox.Items.IndexOf(
                m_AddIn.GetInsoleRecommendationText(rightFootAnalyzer.FootType, rightFootAnalyzer.IsSkewFoot));

            // Images are cleared first so a previous customer's pictures never stay on screen when
            // the new scan lacks them.
            leftFootImage.Source = null;
            rightFootImage.Source = null;
            leftPressureImage.Source = null;
            rightPressureImage.Source = null;
            if (AddIn.Customer.CurrentScanData.HasLeftAndRightImages)
            {
                // Starts as checked and visible, then narrowed to the pressure-analysis flag below
                // when the scan has no pressure data.
                sendPressureImagesChkBox.IsChecked = true;
                SetControlVisibility(EnumerationHelper.Enumerate<FrameworkElement>(
                    feetImageLabel, sendPressureImagesChkBox, leftFootImage, leftPressureImage, rightFootImage, rightPressureImage),
                    Visibility.Visible);

                BitmapSource bmpSource = null;
                // The conversion reports failure through its return value; on failure the image
                // simply stays empty.
                if (WPFImageHelper.GdiImageToWpfImage(m_AddIn.LeftFootImage, out bmpSource))
                {
                    leftFootImage.Source = bmpSource;
                }
                if (WPFImageHelper.GdiImageToWpfImage(m_AddIn.RightFootImage, out bmpSource))
                {
                    rightFootImage.Source = bmpSource;
                }

                SetControlVisibility(EnumerationHelper.Enumerate<FrameworkElement>(leftPressureImage, rightPressureImage, sendPressureImagesChkBox),
                    customer.CurrentScanData.HasPressureAnalysis ? Visibility.Visible : Visibility.Collapsed);

                sendPressureImagesChkBox.IsChecked = customer.CurrentScanData.HasPressureAnalysis;

                if (customer.CurrentScanData.HasPressureAnalysis)
                {
                    if (WPFImageHelper.GdiImageToWpfImage(m_AddIn.LeftPressureImage, out bmpSource))
                    {
                        leftPressureImage.Source = bmpSource;
                    }
                    if (WPFImageHelper.GdiImageToWpfImage(m_AddIn.RightPressureImage, out bmpSource))
                    {
                        rightPressureImage.Source = bmpSource;
                    }
                }
            }
            else
            {
                sendPressureImagesChkBox.IsChecked = false;
                SetControlVisibility(EnumerationHelper.Enumerate<FrameworkElement>(
                    feetImageLabel, sendPressureImagesChkBox, leftFootImage, leftPressureImage, rightFootImage, rightPressureImage),
                    Visibility.Collapsed);
            }

			// Selecting the first category fires insoleCategoryListBox_SelectionChanged, which
			// fills the model list.
			if(insoleCategoryListBox.Items.Count > 0)
                insoleCategoryListBox.SelectedIndex = 0;

            SetButtonVisibility("SaveButton", AddIn.ShowSaveButton);
            SetButtonVisibility("SaveFileButton", AddIn.ShowSaveFileButton);
            SetButtonVisibility("SendMailButton", AddIn.ShowSendMailButton);
        }

		/// <summary>
		/// Each subfolder of the template folder becomes an InsoleCategory, except the Details
		/// folder and any folder named like a supported language, both compared case-insensitively.
		/// </summary>
		private void InitInsoleTemplates()
		{
            foreach (string dir in Directory.GetDirectories(Global.GetInsoleTemplateDirectory(true)))
			{
				string name = Path.GetFileName(dir);
				bool isCategory = true;

				if (String.Compare(name, DetailsDirName, true) == 0)
					isCategory = false;

				if (isCategory)
				{
					foreach (string languageName in LngTextProvider.GetLanguages())
					{
						if (String.Compare(name, languageName, true) == 0)
						{
							isCategory = false;
							break;
						}
					}
				}
				if (isCategory)
				{
                    var ic = new InsoleCategory(dir);
                    m_InsolesCollection.Add(ic);						
				}
			}
		}

        /// <summary>
        /// Sets each control's visibility and resizes the column it sits in within a parent Grid:
        /// Visible gives a 1* column, so it shares free space, and Collapsed gives an Auto column,
        /// so it shrinks to nothing. Columns outside the parent's ColumnDefinitions range are left
        /// alone.
        /// </summary>
        private void SetControlVisibility(IEnumerable<FrameworkElement> controls, Visibility visibility)
        {
            var desiredWidth = new GridLength(1, visibility == Visibility.Visible ? GridUnitType.Star : GridUnitType.Auto);
            foreach (var control in controls)
            {
                control.Visibility = visibility;

                var parentGrid = control.Parent as Grid;
                if (null != parentGrid)
                {
                    int column = Grid.GetColumn(control);
                    if (column >= 0 && column < parentGrid.ColumnDefinitions.Count)
                    {
                        parentGrid.ColumnDefinitions[column].Width = desiredWidth;
                    }
                }
            }
        }

		/// <summary>
		/// Returns the first path whose file name without extension equals name, ignoring case, or
		/// null when none does.
		/// </summary>
		private string FindImageFile(IEnumerable<string> files, string name)
		{
			foreach (string path in files)
			{
				if (String.Compare(Path.GetFileNameWithoutExtension(path), name, true) == 0)
					return path;
			}
			return null;
		}

		#endregion // Event Handling Methods

		#region Private Methods

		/// <summary>
		/// Adds two entries for each foot type except Unknown, first the plain text and then the
		/// skew text, so the list holds twice as many items as known foot types.
		/// </summary>
		private void FillFootTypeComboBox(ComboBox footTypeCbo)
		{
			footTypeCbo.Items.Clear();
			foreach (var item in Enum.GetValues(typeof(FootType)))
			{
				var ft = (FootType)item;
				if(ft == FootType.Unknown) continue;
                footTypeCbo.Items.Add(AddIn.GetFootTypeText(ft, false));
                footTypeCbo.Items.Add(AddIn.GetFootTypeText(ft, true));
			}
		}

		/// <summary>
		/// Like the foot-type list, but skips texts that are already present, because several foot
		/// types can share one recommendation.
		/// </summary>
		private void FillInsoleTypeComboBox(ComboBox comboBox)
		{
			comboBox.Items.Clear();
			
			foreach (var item in Enum.GetValues(typeof(FootType)))
			{
                var ft = (FootType)item;
                if (ft == FootType.Unknown) continue;
                string text = AddIn.GetInsoleRecommendationText(ft, false);
                if (!comboBox.Items.Contains(text))
                    comboBox.Items.Add(text);
                text = AddIn.GetInsoleRecommendationText(ft, true);
                if (!comboBox.Items.Contains(text))
                    comboBox.Items.Add(text);
            }
		}

        /// <summary>
        /// Shortcut for callers that only need the returned path and the PDF path; the RTF and CSV
        /// texts are thrown away.
        /// </summary>
        private string CreateInsoleOrderFiles(out string orderPdfFilePath)
        {
            string orderRtfText;
            string csvText;
            return CreateInsoleOrderFiles(out orderRtfText, out csvText, out orderPdfFilePath);
        }

        /// <summary>
        /// Returns the path from AddIn.CreateAttachmentFile, or an empty string after a warning
        /// when no billing address is set. The out values are set to empty or null first, so they
        /// are defined on that early return.
        /// </summary>
        private string CreateInsoleOrderFiles(out string orderRtfText, out string csvText, out string orderPdfFilePath)
		{
            orderRtfText = String.Empty;
            csvText = String.Empty;
            orderPdfFilePath = null;
			if (AddIn.BillingAddress.IsEmpty)
			{
				MessageBox.Show(LngTextProvider.GetText("MessageNoAddressSpecified"), Global.ApplicationName,
					MessageBoxButton.OK, MessageBoxImage.Warning);
				return String.Empty;
			}

			// A check box in an indeterminate (null) state counts as unchecked.
			bool sendPressureImages = sendPressureImagesChkBox.IsChecked.GetValueOrDefault(false);
			bool sendShippingAddress = shippingAddressChkBox.IsChecked.GetValueOrDefault(false);
			string annotations = annotationsTextBox.Text;

            return AddIn.CreateAttachmentFile(sendPressureImages, sendShippingAddress, 
                leftFootTypeCbo.Text, rightFootTypeCbo.Text, AddIn.OrderItems, annotations, out orderRtfText, out csvText, out orderPdfFilePath);
		}

        /// <summary>
        /// Maps the add-in's button names to the buttons here, with SaveFileButton mapped to
        /// SaveAttachmentButton; any other name is ignored.
        /// </summary>
        private void SetButtonVisibility(string buttonName, bool isVisible)
        {
            Visibility visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            switch (buttonName)
            {
                case "SaveButton":
                    SaveButton.Visibility = visibility;
                    break;
                case "SaveFileButton":
                    SaveAttachmentButton.Visibility = visibility;
                    break;
                case "SendMailButton":
                    SendMailButton.Visibility = visibility;
                    break;
            }
        }
		#endregion  // Private Methods

		#region Events

		private void SendMailButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				m_AddIn.BeginWait();
                string orderRtfText, csvText, orderPdfFilePath;
                // Mail is only sent when the returned path is non-empty and the file exists, so a
                // missing billing address or a failed build ends quietly.
                orderPdfFilePath = CreateInsoleOrderFiles(out orderRtfText, out csvText, out orderPdfFilePath);
				if (!String.IsNullOrEmpty(orderPdfFilePath) && File.Exists(orderPdfFilePath))
				{
					// Body is the plain text of the RTF order, then two line breaks, a CSV heading
					// with a separator line, and the CSV text.
					AddIn.SendEMail(Global.ContactEMail,
						String.Format("{0} {1} {2}", Global.ApplicationName, LngTextProvider.GetText("LabelInsoleOrderFor"), AddIn.Customer.FullName),
						String.Format("{0}{2}{2}CSV:{2}=============================================================================={2}{1}",
                        WPFRichTextHelper.RTFtoPlainText(orderRtfText), csvText, Environment.NewLine),
						orderPdfFilePath, true);
					if (AddIn.LastOrderDocument != null)
					{
						AddIn.Customer.AskForSettingDocumentIsDone(AddIn.AddInHost, AddIn.LastOrderDocument, true);
					}

                    // Main window is minimized after handing off the mail, so the window opened by
                    // SendEMail is not hidden behind the application.
                    Application.Current.MainWindow.WindowState = WindowState.Minimized;
				}
			}
			catch (Exception ex)
			{
				// Any failure is logged and shown to the user; EndWait in finally always matches
				// the BeginWait above.
				FeetScanApplication.LogError(ex);
                AddIn.AddInHost.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
			}
			finally
			{
				m_AddIn.EndWait();
			}
		}

		/// <summary>
		/// Builds the order files for their side effects only; the returned path is not used.
		/// </summary>
		private void SaveDocumentsButton_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				m_AddIn.BeginWait();
                string orderPdfFilePath;
				CreateInsoleOrderFiles(out orderPdfFilePath);
			}
			catch (Exception ex)
			{
				FeetScanApplication.LogError(ex);
                AddIn.AddInHost.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
			}
			finally
			{
                m_AddIn.EndWait();
            }
		}

		private void SaveAttachmentButton_Click(object sender, RoutedEventArgs e)
		{
			// Same billing-address check as CreateInsoleOrderFiles, done before the dialog so the
			// user is not asked for a file name first.
			if (AddIn.BillingAddress.IsEmpty)
			{
				string text = LngTextProvider.GetText("MessageNoAddressSpecified");
				AddIn.AddInHost.ShowMessageBox(text, MsgBoxButtons.OK, MsgBoxIcon.Warning);
				return;
			}
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.CheckPathExists = true;
			sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			// If the localized filter text cannot be read, a built-in filter for .fsdx files and
			// all files is used instead.
			try
			{
				sfd.Filter = LngTextProvider.GetText("FileFilterFSDXFiles");
			}
			catch (Exception)
			{
                sfd.Filter = "FSDX-Files|*.fsdx|All Files|*.*";
			}
			sfd.AddExtension = true;
			sfd.DefaultExt = ".fsdx";
			sfd.FileName = m_AddIn.GetAttachmentFileName(".fsdx");
			var result = sfd.ShowDialog(Application.Current.MainWindow);
			if (result == true)
			{
				try
				{
					m_AddIn.BeginWait();
					string destArchivePath, pdfPath;
                    // Files are only built after the user confirms a target, and the copy
                    // overwrites any existing file at that path.
                    destArchivePath = CreateInsoleOrderFiles(out pdfPath);
					if (!String.IsNullOrEmpty(destArchivePath) && File.Exists(destArchivePath))
					{
                        File.Copy(destArchivePath, sfd.FileName, true);
						
						// als er een pdf is oorspronkelijk, ook in de fsdx dir een kopie gooien
						if (!string.IsNullOrEmpty(pdfPath) && File.Exists(pdfPath))
						{
							// PDF keeps its own file name but goes into the folder the user chose
							// for the .fsdx file.
							var fsdxDir = Path.GetDirectoryName(sfd.FileName);
							var destPdfFile = Path.Combine(fsdxDir, Path.GetFileName(pdfPath));
							File.Copy(pdfPath, destPdfFile, true);
						}
						
						if (AddIn.LastOrderDocument != null)
						{
							AddIn.Customer.AskForSettingDocumentIsDone(AddIn.AddInHost, AddIn.LastOrderDocument, true);
						}
					}
				}
				catch (Exception ex)
				{
					FeetScanApplication.LogError(ex);
					AddIn.AddInHost.ShowMessageBox(ex.Message, MsgBoxButtons.OK, MsgBoxIcon.Error);
				}
				finally
				{
					m_AddIn.EndWait();
				}
			}
		}

        private void AddIn_ButtonVisibilityChanged(object sender, VisibilityChangedEventArgs e)
        {
            SetButtonVisibility(e.Name, e.IsVisible);
        }

        private void AddIn_OrderCleared(object sender, EventArgs e)
        {
            annotationsTextBox.Text = String.Empty;
        }

        /// <summary>
        /// Works out the index of the new choice from AddedItems, because the changing box's
        /// SelectedIndex may not be updated yet, and takes the other box's current index. With no
        /// added item both stay -1, and the analyzers decide.
        /// </summary>
        private void insoleTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int leftSelectedIdx = -1;
            int rightSelectedIdx = -1;

            if (sender == leftInsoleComboBox && e.AddedItems.Count > 0)
            {
                leftSelectedIdx = leftInsoleComboBox.Items.IndexOf(e.AddedItems[0]);
                rightSelectedIdx = rightInsoleComboBox.SelectedIndex;
            }
            else if (sender == rightInsoleComboBox && e.AddedItems.Count > 0)
            {
                leftSelectedIdx = leftInsoleComboBox.SelectedIndex;
                rightSelectedIdx = rightInsoleComboBox.Items.IndexOf(e.AddedItems[0]);
            }

            string recommendedType = GetRecommendedInsoleType(leftSelectedIdx, rightSelectedIdx);

            AddIn.UpdateInsoleType(recommendedType);
        }

        /// <summary>
        /// When both sides have a choice, the higher index wins, e.g. left 3 and right 1 gives
        /// left's item, and a tie also gives left's item. Otherwise the larger FootType value of
        /// the two analyzers is used, with skew set if either foot is skew, and an empty string
        /// results when an analyzer is missing.
        /// </summary>
        string GetRecommendedInsoleType(int leftSelectedIdx, int rightSelectedIdx)
        {
            // this should only be called when called from the shoe sole type combobox changed event
            // because leftSelectedIdx can only be the index of the InsoleTypeComboBox
            if (leftSelectedIdx >= 0 && rightSelectedIdx >= 0)
            {
                if (leftSelectedIdx >= rightSelectedIdx)
                    return leftInsoleComboBox.Items[leftSelectedIdx].ToString();
                else
                    return rightInsoleComboBox.Items[rightSelectedIdx].ToString();
            }

            string recommendedType = string.Empty;
            var leftFootAnalyzer = AddIn.GetAnalyzer(Side.Left);
            var rightFootAnalyzer = AddIn.GetAnalyzer(Side.Right);
            if (leftFootAnalyzer != null && rightFootAnalyzer != null)
            {
                FootType footType = (FootType)Math.Max((int)leftFootAnalyzer.FootType, (int)rightFootAnalyzer.FootType);
                bool isSkew = leftFootAnalyzer.IsSkewFoot || rightFootAnalyzer.IsSkewFoot;
                recommendedType = AddIn.GetInsoleRecommendationText(footType, isSkew);
            }
            return recommendedType;
        }

        private void insoleCategoryListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InsoleCategory ic = insoleCategoryListBox.SelectedItem as InsoleCategory;
            if (null != ic)
            {
                // Model list is only replaced for a real category; a cleared selection leaves the
                // old models shown.
                insoleModelList.ItemsSource = ic.Items;
            }
        }

        private void insoleModelList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

		/// <summary>
		/// Mirrors the selected order row into the category and model lists by matching CategoryA
		/// and ItemText against their names. Both searches run from the end, so with duplicate
		/// names the last match is selected, and no match leaves the lists unchanged.
		/// </summary>
		private void orderItemsDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			int idx = orderItemsDataGrid.SelectedIndex;
			if (idx >= 0)
			{
				var oi = AddIn.OrderItems[idx];
                try
                {
                    switchingOrderItem = true;
                    for (int i = m_InsolesCollection.Count - 1; i >= 0; i--)
                    {
                        if (m_InsolesCollection[i].Name == oi.CategoryA)
                        {
                            // Setting the category first fires its handler, which loads that
                            // category's models before a model index is chosen.
                            insoleCategoryListBox.SelectedIndex = i;
                            for (int j = m_InsolesCollection[i].Items.Count - 1; j >= 0; j--)
                            {
                                if (m_InsolesCollection[i].Items[j].Name == oi.ItemText)
                                {
                                    insoleModelList.SelectedIndex = j;
                                    break;
                                }
                            }
                            break;
                        }
                    }                            
                }
                finally
                {
                    switchingOrderItem = false;
                }
			}

		}
		
		private void AddSelectedInsoleItemToOrder()
		{
			InsoleItem it = insoleModelList.SelectedItem as InsoleItem;
			if (null != it) AddInsoleItemToOrder(it);
		}
		
		/// <summary>
		/// Insole type comes from the left combo box text only. Selecting the last grid row
		/// triggers the grid handler, which syncs the category and model lists to that row.
		/// </summary>
		private void AddInsoleItemToOrder(InsoleItem insoleItem)
		{
			InsoleCategory ic = insoleCategoryListBox.SelectedItem as InsoleCategory;
			string insoleTypeText = leftInsoleComboBox.Text;
			if (null != ic && null != insoleItem)
			{
				AddIn.AddOrderItem(ic, insoleItem, insoleTypeText);				
				orderItemsDataGrid.SelectedIndex = AddIn.OrderItems.Count - 1;
			}
		}

		private void AddOrderItemButton_Click(object sender, RoutedEventArgs e)
		{
			AddSelectedInsoleItemToOrder();
		}

		private void insoleModelList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			AddSelectedInsoleItemToOrder();
		}

		private void RemoveOrderItemButton_Click(object sender, RoutedEventArgs e)
		{
			if (orderItemsDataGrid.SelectedIndex >= 0)
			{
				var removeIdx = orderItemsDataGrid.SelectedIndex;
				AddIn.RemoveOrderItem(removeIdx);
                // Keeps the selection at the same position, or on the new last row: removing index
                // 2 of 3 items leaves 2, so index 1 is selected. Removing the only item gives -1,
                // which clears the selection.
                orderItemsDataGrid.SelectedIndex = Math.Min(removeIdx, AddIn.OrderItems.Count - 1);
			}
		}

		private void insoleModelList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Position is taken relative to the window (null element), and the event stays
			// unhandled so the list still selects the clicked item.
			m_DragDropStartPoint = e.GetPosition(null);
			e.Handled = false;
		}

		/// <summary>
		/// Only an exact DataGridCell source starts editing, so focus landing on a cell's child
		/// does not. The first Control inside the cell then takes focus, and a TextBox also has its
		/// text selected.
		/// </summary>
		private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
		{
			// Lookup for the source to be DataGridCell
			if (e.OriginalSource.GetType() == typeof(DataGridCell))
			{
				// Starts the Edit on the row;
				DataGrid grd = (DataGrid)sender;
				grd.BeginEdit(e);

				Control control = GetFirstChild<Control>(e.OriginalSource as DataGridCell);
				if (control != null)
				{
					control.Focus();
					if (control is TextBox)
						((TextBox)control).SelectAll();
				}
			}
		}

		/// <summary>
		/// Depth-first search of the visual tree that returns the first descendant of type T in
		/// child order, or null; the parent itself is never returned.
		/// </summary>
		private T GetFirstChild<T>(DependencyObject parent) where T : DependencyObject
		{
			for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(parent, i);

				if (child != null)
				{
					T result = child as T;
					if (result != null)
						return result;
					else
					{
						result = GetFirstChild<T>(child);
						if (result != null)
							return result;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Walks up the visual tree starting with current itself and returns the first element of
		/// type T, or null when the root is passed without a match.
		/// </summary>
		private static T FindAnchestor<T>(DependencyObject current)
				where T : DependencyObject
		{
			do
			{
				if (current is T)
				{
					return (T)current;
				}
				current = VisualTreeHelper.GetParent(current);
			}
			while (current != null);
			return null;
		}

		#endregion Events
	}
}
