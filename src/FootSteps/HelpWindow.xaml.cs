/*
 * Shows RTF help pages in a rich text box, placed near a given screen point and kept on the
 * desktop. LoadRTF loads a file into the box and also scans its raw text for a page background
 * colour. Hyperlinks in the loaded page are caught at window level, resolved to sibling RTF files
 * and loaded in turn through LoadRTF. currentFilePath holds the last loaded file, so later links
 * resolve against its folder. The window closes itself when it is deactivated and hands activation
 * back to its owner.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using JaldeVia.FsApplicationCore;

namespace JaldeVia
{
    /// <summary>
    /// Interaction logic for HelpWindow.xaml
    /// </summary>
    public partial class HelpWindow : Window
    {
        /// <summary>
        /// Path of the last file LoadRTF found. It is null until then, and in that case link
        /// targets resolve against FsHelpProvider.HelpDirectory.
        /// </summary>
        string currentFilePath;

        public HelpWindow()
        {
            this.InitializeComponent();

            WpfHelper.SetOwnerOrMainWindow(this, null, true);

            // Registered on the window, so RequestNavigate bubbling up from any Hyperlink in the
            // loaded document reaches HandleHyperlinkClick.
            this.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(HandleHyperlinkClick));
        }

        /// <summary>
        /// Positions the window before showing it, so it opens at the clamped Left and Top.
        /// </summary>
        public void Show(int screenX, int screenY)
        {
            SetPosition(screenX, screenY);

            Show();
        }

        /// <summary>
        /// Same as Show(int, int), but modal; returns the ShowDialog result.
        /// </summary>
        public bool? ShowDialog(int screenX, int screenY)
        {
            SetPosition(screenX, screenY);

            return ShowDialog();
        }

        /// <summary>
        /// Returns false and changes nothing when the file is missing. Otherwise the file is read
        /// twice: once as RTF into the box's current selection, and once as plain text to find the
        /// page background. The background becomes null when the file defines none.
        /// </summary>
        public bool LoadRTF(string filePath)
        {
            bool foundIt = File.Exists(filePath);

            if (foundIt == true)
            {
                currentFilePath = filePath;

                using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    richTextBox.Selection.Load(stream, System.Windows.DataFormats.Rtf);

                using (StreamReader reader = File.OpenText(filePath))
                {
                    string rtfText = reader.ReadToEnd();

                    richTextBox.Background = ExtractPageBackground(rtfText);
                }
            }

            return foundIt;
        }

        void SetPosition(int screenX, int screenY)
        {
            // Space taken from the primary screen by bars such as the taskbar. For example, a 1080
            // high screen with a 1040 high work area gives 40.
            int horiAdjustment = (int)(SystemParameters.PrimaryScreenWidth - SystemParameters.WorkArea.Width);
            int vertAdjustment = (int)(SystemParameters.PrimaryScreenHeight - SystemParameters.WorkArea.Height);

            // Centres the window horizontally on the point and puts its top a quarter of its
            // height above the point. For example, x 800 and width 400 give left 600.
            int left = screenX - (int)(this.Width / 2);
            int top = screenY - (int)(this.Height / 4);

            // Largest Left and Top that keep the whole window on the virtual desktop, less the bar
            // space.
            int totalWidth = (int)(SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth - this.Width - horiAdjustment);
            int totalHeight = (int)(SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight - this.Height - vertAdjustment);

            // keep help window within desktop area
            // (Manual, since CenterOwner would win over Left and Top)
            WindowStartupLocation = WindowStartupLocation.Manual;

            // Clamped between the virtual screen origin and the totals. When the window is wider
            // than the desktop, the upper bound wins.
            Left = Math.Min(Math.Max(SystemParameters.VirtualScreenLeft, left), totalWidth);
            Top = Math.Min(Math.Max(SystemParameters.VirtualScreenTop, top), totalHeight);

            // Keeps the window no taller than the virtual screen less the bar space.
            Height = Math.Min(Height, SystemParameters.VirtualScreenHeight - vertAdjustment);
        }

        Brush ExtractPageBackground(string rtfText)
        {
            string preTag = "{\\*\\background";
            string colorTag = "{\\sp{\\sn fillColor}{\\sv ";

            Brush brush = null;

            int tagIndex = rtfText.IndexOf(preTag);

            if (tagIndex >= 0)
            {
                int colorIndex = rtfText.IndexOf(colorTag);

                if (colorIndex >= 0)
                {
                    // The number text lies between the fill colour tag and the next "}}".
                    int startIndex = colorIndex + colorTag.Length;
                    int endIndex = rtfText.IndexOf("}}", startIndex);

                    if (endIndex != 0)
                    {
                        string colorValueStr = rtfText.Substring(startIndex, endIndex - startIndex);
                        int colorValue = 0;

                        //Rgb values in our system are in reverse ordering

                        if (int.TryParse(colorValueStr, out colorValue) == true)
                        {
                            // FromArgb(int) puts the lowest byte in B, which is then used as red.
                            // For example, 255 gives B 255 and becomes opaque red; alpha is always
                            // 255.
                            System.Drawing.Color color = System.Drawing.Color.FromArgb(colorValue);

                            brush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, color.B, color.G, color.R));
                        }
                    }
                }
            }

            return brush;
        }

        void HandleHyperlinkClick(object inSender, RoutedEventArgs inArgs)
        {
            Hyperlink link = inArgs.Source as Hyperlink;

            if(link != null)
            {
                // Unescaping turns sequences such as %20 into plain characters. Only the file name
                // is kept and joined to the current page's folder, so any folder part of the link
                // is dropped.
                string navigateLink = System.Uri.UnescapeDataString(link.NavigateUri.ToString());

                if(string.IsNullOrWhiteSpace(navigateLink) == false)
                {
                    string dir = string.IsNullOrEmpty(currentFilePath) == true ? FsHelpProvider.HelpDirectory : Path.GetDirectoryName(currentFilePath);

                    string fullLinkPath = Path.Combine(dir, Path.GetFileName(navigateLink));

                    // A missing target leaves the current page shown, and ScrollToHome still runs.
                    LoadRTF(fullLinkPath);

                    richTextBox.ScrollToHome();
                }
            }
        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Any deactivation closes the window and then reactivates its owner. Failures are
            // logged, not thrown out of the event.
            try
            {
                //The window owner must be the workspace window or something else.
                //If the window is still visible, it must be closed and the workspace owner window brought up again.

                if (IsVisible)
                {
                    Close();
                }

                if (Owner != null)
                {
                    Owner.Activate();
                }
            }
            catch (Exception ex)
            {
                FeetScanApplication.LogError(ex);
            }
        }
    }
}
