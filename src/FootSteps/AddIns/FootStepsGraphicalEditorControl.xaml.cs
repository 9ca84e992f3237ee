/*
 * Hosts the add-in's WinForms picture boxes and property grid inside WPF, builds a palette of
 * shape images, and passes saturation, save and annotation input to the add-in. The palette has
 * one group for the template directory and one for each of its direct subfolders. Pressing on a
 * palette image and moving past the system drag distance starts a drag and drop of the image's
 * file path. Saturation is applied only while the check box is on, and save passes the slider
 * value only in that state.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using JaldeVia.FsApplicationCore;
using JaldeVia.FsApplicationCore.AddIns;
using Application = System.Windows.Application;
using Brushes = System.Windows.Media.Brushes;
using Cursors = System.Windows.Input.Cursors;
using Panel = System.Windows.Controls.Panel;

namespace JaldeVia.FootSteps.AddIns
{

    public partial class FootStepsGraphicalEditorControl : UserControl, IGraphicalEditorControl
    {

        private GraphicalEditorAddIn m_AddIn;

        public FootStepsGraphicalEditorControl(GraphicalEditorAddIn addIn)
        {
            // A null add-in is rejected at once because every other member reads m_AddIn.
            if (addIn == null)
                throw new ArgumentNullException("addIn");
            m_AddIn = addIn;

            InitializeComponent();

            m_AddIn.PictureBoxLeft.UseHelpSystem = false;
            m_AddIn.PictureBoxRight.UseHelpSystem = false;

            // The add-in's WinForms controls appear inside the WindowsFormsHost elements declared
            // in the XAML.
            leftWinFormsHost.Child = m_AddIn.PictureBoxLeft;
            rightWinFormsHost.Child = m_AddIn.PictureBoxRight;
            propertyGridWinFormsHost.Child = m_AddIn.PropertyGrid;

            FillShapePalette(shapePalette);
        }

        public GraphicalEditorAddIn AddIn
        {
            get {return m_AddIn;}
        }

        /// <summary>
        /// Fills both inputs from the given values and leaves the check box as it is.
        /// </summary>
        public void InitValues(float saturationValue, String annotationText)
        {
            saturationSlider.Value = saturationValue;
            annotationsTextBox.Text = annotationText;
        }
        
        private void ClearShapePalette(WrapPanel palette)
        {
            // Walks the children from last to first, removes the two preview mouse handlers from
            // each direct child, and then empties the panel.
            for (int i = palette.Children.Count - 1; i >= 0; i--)
            {
                palette.Children[i].PreviewMouseDown -= image_PreviewMouseDown;
                palette.Children[i].PreviewMouseMove -= image_PreviewMouseMove;
            }
            palette.Children.Clear();
        }

        private void FillShapePalette(Panel palette)
        {
            // If the root folder is missing, the palette stays empty. Subfolders below the first
            // level are never searched. For example, a root with subfolders A and B gives three
            // groups: the root, then A and B in the order GetDirectories returns them.
            string shapeTemplateDirectory = Global.GetShapeTemplateDirectory(false);
            if (Directory.Exists(shapeTemplateDirectory))
            {
                FillShapePalette(palette, shapeTemplateDirectory);
                foreach (string directory in Directory.GetDirectories(shapeTemplateDirectory))
                    FillShapePalette(palette, directory);
            }                    
        }

        private void FillShapePalette(Panel palette, String directory)
        {

            // Each call adds two children to the palette: a header that shows the folder name,
            // then a WrapPanel of image tiles. A folder with no images therefore still shows its
            // header.
            const int borderMargin = 3;

            // Add a border with text label for this palette group (folder).
            Border borderGroup = new Border()
            {
                Child = new TextBlock()
                {
                    Text = Path.GetFileName(directory),
                    TextAlignment = TextAlignment.Center,                    
                    Style = (Style)FindResource("JaldeViaTextBlockStyle")
                },
                MinHeight = 23,
                Padding = new Thickness(borderMargin),
                Margin = new Thickness(borderMargin),
                CornerRadius = new CornerRadius(5),
                Background = FindResource("SelectedBrush") as Brush
            };            
            palette.Children.Add(borderGroup);

            // Add each shape image item for the group.
            WrapPanel imagePanel = new WrapPanel();
            foreach (Image img in m_AddIn.GetPaletteImages(directory))
            {
                // The handlers are attached to the Image itself, not to the Border around it, so
                // sender in the handlers is the Image that StartDrag casts.
                img.PreviewMouseDown += image_PreviewMouseDown;
                img.PreviewMouseMove += image_PreviewMouseMove;

                Border border = new Border()
                {
                    Child = img,
                    Margin = new Thickness(2),
                    Padding = new Thickness(1),
                    Background = Brushes.White,
                    CornerRadius = new CornerRadius(5),
                    Cursor = Cursors.Hand
                };                    
                imagePanel.Children.Add(border);
            }
            palette.Children.Add(imagePanel);
        }

        private void satCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the box loads the stored saturation from the add-in, shows it on the slider
            // and applies it.
            if (satCheckBox.IsChecked == true)
            {
                float saturation = m_AddIn.LoadSaturation();
                saturationSlider.Value = saturation;
                m_AddIn.ApplySaturation(saturation);
            }
        }

        private void satCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking the box clears the saturation in the add-in.
            if (satCheckBox.IsChecked != true)
                m_AddIn.ClearSaturation();            
        }

        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Save receives the slider value only while saturation is on; otherwise the overload
            // without a value is used.
            if (satCheckBox.IsChecked == true)
                m_AddIn.Save((float)saturationSlider.Value);
            else
                m_AddIn.Save();
        }

        private void saturationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (IsSaturationOn)
                m_AddIn.ApplySaturation((float)saturationSlider.Value);
        }

        private void annotationsTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The text is written only when a customer and current scan exist and the text
            // differs, so identical text leaves Annotations unassigned.
            if (m_AddIn.Customer != null && m_AddIn.Customer.CurrentScanData != null)
            {
                if (m_AddIn.Customer.CurrentScanData.Annotations != annotationsTextBox.Text)
                    m_AddIn.Customer.CurrentScanData.Annotations = annotationsTextBox.Text;
            }
        }

        // indicates if the user is using the dragging function.
        private bool dragging = false;
        // default point of drag and drop.
        private Point dragStartPoint;

        private void image_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Passing null measures the position relative to the root, so StartDrag compares
            // points in the same space.
            dragStartPoint = e.GetPosition(null);
        }

        private void image_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The dragging flag blocks a second start while DoDragDrop is running, and moves
            // without the left button do nothing.
            if (e.LeftButton == MouseButtonState.Pressed && !dragging)
            {
                StartDrag(sender, e);
            }

        }

        /// <summary>
        /// Starts dragging the palette image once the mouse has moved far enough from where it
        /// was pressed: the shape's file (the image's Tag) goes as a file drop, which the picture
        /// boxes of the feet take. DoDragDrop returns when the shape is dropped or the drag is
        /// cancelled.
        /// </summary>
        private void StartDrag(object sender, MouseEventArgs e)
        {
            Image image = sender as Image;
            Vector moved = e.GetPosition(null) - dragStartPoint;
            // Reaching the minimum on either axis is enough. If both minimums were 4, a move of
            // (3, 2) would return, while (5, 0) would start the drag.
            if (image == null || (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance))
                return;

            dragging = true;
            try
            {
                // Tag is cast to string and sent as a one-element FileDrop array that allows only
                // the Copy effect.
                DataObject data = new DataObject(DataFormats.FileDrop, new string[] { (string)image.Tag });
                DragDrop.DoDragDrop(image, data, DragDropEffects.Copy);
            }
            finally
            {
                // The flag is reset even if DoDragDrop throws, so later drags are not blocked.
                dragging = false;
            }
        }

        private void image_DoubleClick(object sender, MouseEventArgs e)
        {
        }


        private bool IsSaturationOn
        {
            // The null check covers calls made before the check box exists. IsChecked is nullable,
            // so only true counts as on.
            get { return (satCheckBox != null && satCheckBox.IsChecked == true); }
        }

    }
}
