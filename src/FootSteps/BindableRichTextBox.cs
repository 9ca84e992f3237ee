using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace JaldeVia
{
    /// <summary>
    /// The read-only box <see cref="HelpWindow"/> shows its RTF help pages in. HelpWindow loads a
    /// page into the box's selection, so a page reached through a link must replace the whole
    /// page shown rather than go in at the caret.
    /// </summary>
    public class BindableRichTextBox : RichTextBox
    {
        #region Constructor

        /// <summary>
        /// Creates an empty box.
        /// </summary>
        public BindableRichTextBox()
        {
            // Handled here, before the window's own link handler loads the linked page.
            this.AddHandler(Hyperlink.RequestNavigateEvent, new RoutedEventHandler(this.Hyperlink_RequestNavigate));
        }

        #endregion

        #region Events

        /// <summary>
        /// Selects the whole page, so that loading the linked page into the selection replaces it;
        /// once the link is handled, the caret goes back to the top and nothing stays selected.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RoutedEventArgs e)
        {
            this.SelectAll();
            this.Dispatcher.BeginInvoke(new Action(() =>
                this.Selection.Select(this.Document.ContentStart, this.Document.ContentStart)));
        }

        #endregion
    }
}
