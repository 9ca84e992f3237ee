/*
 * Converts between the program's own message box types and WPF's, as extension methods:
 * MsgBoxButtons and MsgBoxIcon become WPF values for showing a box, and WPF's MessageBoxResult
 * becomes the program's DlgResult. Each conversion is a switch over the named cases, and any value
 * without a case falls to a default.
 */
using System.Windows;

namespace JaldeVia.FsApplicationCore
{
    /// <summary>
    /// Turns the program's message box values into WPF's and back.
    /// </summary>
    public static class MessageBoxExtensions
    {
        #region Public Methods

        /// <summary>
        /// Gets WPF's buttons for the buttons.
        /// </summary>
        public static MessageBoxButton ToMessageBoxButton(this MsgBoxButtons buttons)
        {
            switch (buttons)
            {
                case MsgBoxButtons.OKCancel:
                    return MessageBoxButton.OKCancel;
                case MsgBoxButtons.YesNo:
                    return MessageBoxButton.YesNo;
                case MsgBoxButtons.YesNoCancel:
                    return MessageBoxButton.YesNoCancel;
                // Any value without a case, such as MsgBoxButtons.OK, gives a box with a single OK
                // button.
                default:
                    return MessageBoxButton.OK;
            }
        }

        /// <summary>
        /// Gets WPF's image for the icon.
        /// </summary>
        public static MessageBoxImage ToMessageBoxImage(this MsgBoxIcon icon)
        {
            switch (icon)
            {
                case MsgBoxIcon.Information:
                    return MessageBoxImage.Information;
                case MsgBoxIcon.Warning:
                    return MessageBoxImage.Warning;
                // WPF's Exclamation and Warning share one underlying value, so these two cases
                // show the same image.
                case MsgBoxIcon.Exclamation:
                    return MessageBoxImage.Exclamation;
                case MsgBoxIcon.Error:
                    return MessageBoxImage.Error;
                case MsgBoxIcon.Question:
                    return MessageBoxImage.Question;
                // Any icon without a case gives a box with no image.
                default:
                    return MessageBoxImage.None;
            }
        }

        /// <summary>
        /// Gets the answer for WPF's message box result.
        /// </summary>
        public static DlgResult ToDlgResult(this MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.OK:
                    return DlgResult.OK;
                case MessageBoxResult.Cancel:
                    return DlgResult.Cancel;
                case MessageBoxResult.Yes:
                    return DlgResult.Yes;
                case MessageBoxResult.No:
                    return DlgResult.No;
                // MessageBoxResult.None and any other value become DlgResult.None, so a caller
                // checking for Yes or OK treats it as a refusal.
                default:
                    return DlgResult.None;
            }
        }

        #endregion
    }
}
