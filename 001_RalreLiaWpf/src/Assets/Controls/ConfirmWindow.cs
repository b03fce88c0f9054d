/*
 * Shows modal confirm, warning, delete, error and restart dialogs through one shared
 * ConfirmWindowView that is created on first use. Each public helper picks the owner (mostly the
 * application's main window cast to ContentControl), the button texts and a FontButtonStyle, then
 * forwards to one of two private ShowDialog overloads. These overloads set cancel-button
 * visibility, centering and owner, load the texts and block until the view closes. Most helpers
 * return true only for a true dialog result, while ShowWarningCancel passes the nullable result
 * through. Because the view instance is reused, every call must set each view setting it depends
 * on.
 */
using System.Windows;

namespace RalreLia.Wpf.Assets.Controls
{
    using System.Windows.Controls;

    public class ConfirmWindow
    {
        /// <summary>
        /// Backing field for the single reused view; it stays null until the first dialog is
        /// requested.
        /// </summary>
        private static ConfirmWindowView _confirmWindowView;
        /// <summary>
        /// Created through ??= on first access and then reused, so a setting left by one dialog
        /// stays unless the next call overwrites it.
        /// </summary>
        public static ConfirmWindowView ConfirmWindowView => _confirmWindowView ??= new ConfirmWindowView();

        /// <summary>
        /// Default confirm: the main window is the owner, the button text is "OK" and the style is
        /// Primary.
        /// </summary>
        public static bool ShowConfirm(string header, string question)
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, "OK", FontButtonStyle.Primary);

        /// <summary>
        ///     Shows new confirm dialog
        /// </summary>
        /// <param name="header">Window title</param>
        /// <param name="question">Question text</param>
        /// <param name="confirmText">Text of confirm button</param>
        public static bool ShowConfirm(string header, string question, string confirmText)
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, confirmText, FontButtonStyle.Primary);
        
        /// <summary>
        ///     Shows new confirm dialog
        /// </summary>
        /// <param name="owner">Owner control</param>
        /// <param name="header">Window title</param>
        /// <param name="question">Text question</param>
        /// <param name="confirmText">Text of confirm button</param>
        public static bool ShowConfirm(ContentControl owner, string header, string question, string confirmText) 
            => ShowDialog(owner, header, question, confirmText, FontButtonStyle.Primary);
        
        /// <summary>
        /// Same as the default confirm but with the Warning style.
        /// </summary>
        public static bool ShowWarning(string header, string question) 
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, "OK", FontButtonStyle.Warning);

        /// <summary>
        /// An empty cancelText is passed to Load unchanged, and hideCancelButton true collapses the
        /// cancel button.
        /// </summary>
        public static bool ShowWarning(string header, string question, string confirmText, string cancelText = "", bool hideCancelButton = false) 
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, confirmText, FontButtonStyle.Warning, cancelText, hideCancelButton);

        /// <summary>
        /// Three-way variant that returns the view's nullable result without comparing it to true.
        /// </summary>
        public static bool? ShowWarningCancel(string header, string question, string confirmText, string rejectText, string cancelText = "", bool hideCancelButton = false) 
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, confirmText, rejectText, FontButtonStyle.Warning, cancelText, hideCancelButton);

        /// <summary>
        /// Delete style with "OK" as the confirm text.
        /// </summary>
        public static bool ShowDelete(string header, string question)
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, "OK", FontButtonStyle.Delete);

        public static bool ShowDelete(string header, string question, string confirmText)
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, confirmText, FontButtonStyle.Delete);

        /// <summary>
        /// The cancel button is always hidden here, so only the confirm button shows, in Warning
        /// style.
        /// </summary>
        public static bool ShowErrorMessage(string header, string question, string confirmText = "OK") 
            => ShowDialog((ContentControl)Application.Current.MainWindow, header, question, confirmText, FontButtonStyle.Warning, hideCancelButton: true);
        
        /// <summary>
        /// Fixed header, text and "Restart" button with cancel hidden; it returns true only when
        /// the view reports true.
        /// </summary>
        public static bool ShowRestartWarning()
            => ShowDialog((ContentControl)Application.Current.MainWindow, "RalreLia - Update", "RalreLia has been updated and needs to restart", "Restart", FontButtonStyle.Primary, hideCancelButton: true);


        /// <summary>
        ///     Shows dialog
        /// </summary>
        /// <param name="owner">Control that is interacting.</param>
        /// <param name="header">Dialog title</param>
        /// <param name="question">Dialog text</param>
        /// <param name="okText">Text of OK button</param>
        private static bool ShowDialog(ContentControl owner, string header, string question, string okText,
            FontButtonStyle style, string cancelText = "", bool hideCancelButton = false)
        {
            // Reset to Visible first because the view is shared; otherwise an earlier call with
            // hideCancelButton true would leave it collapsed.
            ConfirmWindowView.CancelButton.Visibility = Visibility.Visible;
            if (hideCancelButton)
                ConfirmWindowView.CancelButton.Visibility = Visibility.Collapsed;

            ConfirmWindowView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ConfirmWindowView.Owner = owner;
            ConfirmWindowView.Load(header, question, okText, cancelText, style);
            // ShowDialog blocks until the view closes, and both null and false map to false.
            return ConfirmWindowView.ShowDialog() == true;
        }


        /// <summary>
        ///     Show dialog question.
        /// </summary>
        /// <param name="owner">Control that is interacting.</param>
        /// <param name="header">Title of the question.</param>
        /// <param name="question">Question.</param>
        /// <param name="yesText">Content of the "Yes" button.</param>
        /// <param name="noText">Content of the "No" button.</param>
        private static bool? ShowDialog(ContentControl owner, string header, string question, string yesText,
             string noText,  FontButtonStyle style, string cancelText = "", bool hideCancelButton = false)
        {
            // Same visibility reset as the two-button overload, for the same shared-view reason.
            ConfirmWindowView.CancelButton.Visibility = Visibility.Visible;
            if (hideCancelButton)
                ConfirmWindowView.CancelButton.Visibility = Visibility.Collapsed;

            ConfirmWindowView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ConfirmWindowView.Owner = owner;
            // This Load overload also gets the reject text between the yes text and the cancel
            // text.
            ConfirmWindowView.Load(header, question, yesText, noText, cancelText, style);
            // Returned as is, so callers can tell true, false and null apart.
            return ConfirmWindowView.ShowDialog();
        }
    }
}
