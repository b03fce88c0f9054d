/*
 * Shows modal prompt dialogs and turns what the user enters into a string, int or DateTime result.
 * Two window instances are created on first use and then reused, so each public entry point must
 * first configure a window (InitialiseWindowAndInputControl, then a Setup call) before a private
 * helper calls ShowDialog and reads its controls. Text prompts go through the private TryGetInput,
 * which trims the text and treats blank as failure, sending a warning through
 * WeakReferenceMessenger when warning text is given. Button prompts, integers and date/time values
 * are read from the picker that matches the input type. Cancelling or closing the dialog returns
 * false on every path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.UI;
using RalreLia.Wpf.View.BaseWindows;

namespace RalreLia.Wpf.Assets.Controls;

public static class GetInputWindow
{
    /// <summary>
    /// The primary-constructor title becomes Header. AltConfirmButton defaults to empty and
    /// ClientWindowId to 0, and that id only travels with the warning message sent when blank input
    /// is rejected.
    /// </summary>
    public class Options(string title)
    {
        public string Header { get; set; } = title;
        public string Question { get; set; }
        public string InitialText { get; set; }
        public string WaterMark { get; set; }
        public string ConfirmButton { get; set; } = "OK";
        public string AltConfirmButton { get; set; } = "";
        public bool IsMultiline { get; set; } = false;
        public bool IsLargeWindow { get; set; } = false;
        public string Warning { get; set; } = "";
        public int ClientWindowId { get; set; } = 0;
    }

    /// <summary>
    /// Each window is built once and shared by every prompt, so anything a call sets and the next
    /// call does not reset carries over to later prompts.
    /// </summary>
    private static GetInputWindowView _getInputWindowView;
    private static GetInputTextBlockWindowView _getInputTextBlockWindowView;

    public static GetInputWindowView GetInputWindowView
    {
        get { return _getInputWindowView ?? (_getInputWindowView = new GetInputWindowView()); }
    }

    public static GetInputTextBlockWindowView GetInputTextBlockWindowView
    {
        get { return _getInputTextBlockWindowView ?? (_getInputTextBlockWindowView = new GetInputTextBlockWindowView()); }
    }

    /// <summary>
    /// Asks for a value shaped by the button's input type, falling back to TextSingleLine when
    /// UserInputTypeId is null, and returns it as a string whose format depends on that type.
    /// </summary>
    public static bool TryGetUserButtonInput(MsButton button, out string userInput)
    {
        userInput = "";
        UserInputTypes inputType = (UserInputTypes)UserInputTypes.TextSingleLine;
        if (button.UserInputTypeId.HasValue)
        {
            inputType = (UserInputTypes)button.UserInputTypeId.Value;
        }

        // Empty strings are passed for the confirm and alternate button labels.
        GetInputWindowView.InitialiseWindowAndInputControl(inputType, button.ButtonLabel, button.UserInputLabel, button.UserInputControlArgs, "", "");
        if (GetInputWindowView.ShowDialog() != true)
        {
            return false;
        }

        // Even after the user confirms, an empty picker returns false. Text is the exception: it
        // is trimmed but may come back empty with true.
        switch (inputType)
        {
            case (UserInputTypes)UserInputTypes.TextSingleLine:
            case (UserInputTypes)UserInputTypes.TextMultiLine:
                userInput = GetInputWindowView.TextBox.Text.Trim();
                break;
            case (UserInputTypes)UserInputTypes.Integer:
            case (UserInputTypes)UserInputTypes.Decimal:
                if (GetInputWindowView.NumberPicker.Value == null)
                {
                    return false;
                }
                userInput = GetInputWindowView.NumberPicker.Value.ToString();
                break;
            case (UserInputTypes)UserInputTypes.DateTime:
                if (GetInputWindowView.DateTimePicker.SelectedValue == null)
                {
                    return false;
                }
                // The invariant culture and the fixed yyyy-MM-dd HH:mm:ss pattern keep separators
                // and digits independent of the user's locale.
                userInput = GetInputWindowView.DateTimePicker.SelectedValue.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                break;
            case (UserInputTypes)UserInputTypes.Date:
                if (GetInputWindowView.DatePicker.SelectedValue == null)
                {
                    return false;
                }
                // Date values use the same full pattern as DateTime, so a time part is always
                // included in the string.
                userInput = GetInputWindowView.DatePicker.SelectedValue.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                break;
            case (UserInputTypes)UserInputTypes.Time:
                if (GetInputWindowView.TimePicker.SelectedValue == null)
                {
                    return false;
                }
                userInput = GetInputWindowView.TimePicker.SelectedValue.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                break;
            case (UserInputTypes)UserInputTypes.Bool:
                // A null IsChecked counts as false, and bool.ToString gives "True"/"False", so the
                // result is "TRUE" or "FALSE".
                userInput = GetInputWindowView.BoolPicker.IsChecked.GetValueOrDefault().ToString().ToUpper();
                break;
            case (UserInputTypes)UserInputTypes.Dropdown:
                if (GetInputWindowView.DropdownPicker.SelectedItem == null)
                {
                    return false;
                }
                // The selected item's text is upper-cased, as with Bool.
                userInput = GetInputWindowView.DropdownPicker.SelectedItem.ToString().ToUpper();
                break;
            case (UserInputTypes)UserInputTypes.ListBox:
                if (GetInputWindowView.ListBoxPicker.SelectedItem == null)
                {
                    return false;
                }
                // SelectedItem only checks that something is selected. All SelectedItems are
                // joined with a trailing '|', e.g. A and B give "A|B|", and TrimEnd turns that
                // into "A|B".
                userInput = GetInputWindowView.ListBoxPicker.SelectedItems.Cast<object>().Aggregate("", (current, item) => current + (item?.ToString() + "|"));
                userInput = userInput.TrimEnd('|');
                break;
            // Reached only after the dialog was shown and confirmed, for a type id with no case
            // here.
            default:
                throw new ArgumentOutOfRangeException();
        }

        return true;
    }

    /// <summary>
    /// Options-based prompt: IsLargeWindow picks the text-block window, sized to half the main
    /// window, e.g. a 800x1200 main window gives 400x600. Otherwise it uses the standard window,
    /// then shows it through the shared helper.
    /// </summary>
    public static bool TryGetInput(Options options, out string input, out bool isAltConfirm)
    {
        // Only the standard window uses this type. The large window takes no input type.
        UserInputTypes inputType = options.IsMultiline ? (UserInputTypes)UserInputTypes.TextMultiLine : (UserInputTypes)UserInputTypes.TextSingleLine;
        if (options.IsLargeWindow == true)
        {
            GetInputTextBlockWindowView.Height = Application.Current.MainWindow!.ActualHeight * 0.5;
            GetInputTextBlockWindowView.Width = Application.Current.MainWindow!.ActualWidth * 0.5;
            GetInputTextBlockWindowView.InitialiseWindowAndInputControl(options.Header, options.Question, options.ConfirmButton, options.AltConfirmButton);
            GetInputTextBlockWindowView.SetupDialogString(options.InitialText, options.WaterMark);
        }
        else
        {
            GetInputWindowView.InitialiseWindowAndInputControl(inputType, options.Header, options.Question, "", options.ConfirmButton, options.AltConfirmButton);
            GetInputWindowView.SetupDialogString(options.InitialText, options.WaterMark);
        }

        return TryGetInput(options.IsLargeWindow, options.Warning, options.ClientWindowId, out input, out isAltConfirm);
    }

    /// <summary>
    /// Integer prompt: min, max and initialValue configure the number picker before it is shown.
    /// </summary>
    public static bool TryGetInputInt(string header, string question, int min, int max, int initialValue, out int input)
    {
        GetInputWindowView.InitialiseWindowAndInputControl(UserInputTypes.Integer, header, question, "");
        GetInputWindowView.SetupDialogNUmber(initialValue, min, max);
        return TryGetInputInt(out input);
    }

    /// <summary>
    /// The inputType passed here decides which picker TryGetInputDateTime reads later, because that
    /// method switches on the window's InputType.
    /// </summary>
    public static bool TryGetInputDate(UserInputTypes inputType, string header, string question, bool allowNull, string confirmButtonText, System.DateTime? min, System.DateTime? max, DateTime? initialValue, out System.DateTime? input)
    {
        GetInputWindowView.InitialiseWindowAndInputControl(inputType, header, question, "", confirmButtonText);
        GetInputWindowView.SetupDialogDateTime(initialValue, min, max);
        return TryGetInputDateTime(allowNull, out input);
    }

    /// <summary>
    /// The option flags are matched case-insensitively, and a null list is treated as empty.
    /// LargeWindow switches windows, while WrapText and MonoSpaced apply only to the large window.
    /// HideCancel applies to both.
    /// </summary>
    public static bool TryGetInput(string header, string question, string initialText, bool isMultiline, string warning, List<string> options ,out string input)
    {
        options ??= [];
        UserInputTypes inputType = isMultiline ? (UserInputTypes)UserInputTypes.TextMultiLine : (UserInputTypes)UserInputTypes.TextSingleLine;
        var largeWindow = options.Contains("LargeWindow", StringComparer.OrdinalIgnoreCase);
            
        if (largeWindow)
        {
            GetInputTextBlockWindowView.Height = Application.Current.MainWindow!.ActualHeight * 0.5;
            GetInputTextBlockWindowView.Width = Application.Current.MainWindow!.ActualWidth * 0.5;
            GetInputTextBlockWindowView.InitialiseWindowAndInputControl(header, question);
            GetInputTextBlockWindowView.SetupDialogString(initialText, "");

            if (options.Contains("HideCancel", StringComparer.OrdinalIgnoreCase))
            {
                // Hidden rather than Collapsed, so the button row keeps its layout. The window is
                // reused, and InitialiseWindowAndInputControl shows Cancel again.
                GetInputTextBlockWindowView.Cancel.Visibility = Visibility.Hidden;

            }
            if (options.Contains("WrapText", StringComparer.OrdinalIgnoreCase))
            {
                // Wrapping is reset by InitialiseWindowAndInputControl, but the font is only ever
                // switched on here and carries over to later prompts on the same window.
                GetInputTextBlockWindowView.TextBox.TextWrapping = TextWrapping.Wrap;

            }
            if (options.Contains("MonoSpaced", StringComparer.OrdinalIgnoreCase))
            {
                // Setting the font on the shared window means later prompts on it keep Courier New
                // until something sets another font.
                GetInputTextBlockWindowView.TextBox.FontFamily = new System.Windows.Media.FontFamily("Courier New");

            }
            
        }
        else
        {
            GetInputWindowView.InitialiseWindowAndInputControl(inputType, header, question, "");
            GetInputWindowView.SetupDialogString(initialText, "");
            
            if (options.Contains("HideCancel", StringComparer.OrdinalIgnoreCase))
            {
                GetInputWindowView.Cancel.Visibility = Visibility.Hidden;

            }

        }

        // The alternate-confirm flag is read but discarded by this overload.
        bool isAltClick;

        return TryGetInput(largeWindow, warning, 0, out input, out isAltClick);
    }
    
    /// <summary>
    /// Watermark variant: the box always starts empty, and largeWindow is passed as a bool rather
    /// than an option flag.
    /// </summary>
    public static bool TryGetInput(string header, string question, bool isMultiline, string warning, string watermark, bool largeWindow, out string input)
    {
        UserInputTypes inputType = isMultiline ? (UserInputTypes)UserInputTypes.TextMultiLine : (UserInputTypes)UserInputTypes.TextSingleLine;
        if (largeWindow)
        {
            GetInputTextBlockWindowView.Height = Application.Current.MainWindow!.ActualHeight * 0.5;
            GetInputTextBlockWindowView.Width = Application.Current.MainWindow!.ActualWidth * 0.5;
            GetInputTextBlockWindowView.InitialiseWindowAndInputControl(header, question);
            GetInputTextBlockWindowView.SetupDialogString("", watermark);
            
        }
        else
        {
            GetInputWindowView.InitialiseWindowAndInputControl(inputType, header, question, "");
            GetInputWindowView.SetupDialogString("", watermark);

        }
        bool isAltClick;

        return TryGetInput(largeWindow, warning, 0, out input, out isAltClick);
    }

    /// <summary>
    /// Shows whichever window the caller configured; largeWindow must match that choice or the
    /// wrong window appears. The trimmed text decides the result. With no warning, blank input such
    /// as "   " returns false silently. With a warning, blank input also sends an MsMessage of
    /// Warning status. isAltConfirm is read from the window only after a confirmed dialog.
    /// </summary>
    private static bool TryGetInput(bool largeWindow, string warning, int clientWindowId, out string input, out bool isAltConfirm)
    {
        input = "";
        isAltConfirm = false;

        if (((largeWindow ? GetInputTextBlockWindowView.ShowDialog() : GetInputWindowView.ShowDialog()) != true))
        {
            return false;
        }

        if (largeWindow)
        {
            input = GetInputTextBlockWindowView.TextBox.Text.Trim();
            isAltConfirm = GetInputTextBlockWindowView.IsAltClick;
        }
        else
        {
            input = GetInputWindowView.TextBox.Text.Trim();
            isAltConfirm = GetInputWindowView.IsAltClick;
        }

        if (string.IsNullOrWhiteSpace(warning))
        {
            return !string.IsNullOrWhiteSpace(input);
        }

        if( string.IsNullOrWhiteSpace(input))
        {
            // clientWindowId goes into the message. The overloads without Options always pass 0.
            WeakReferenceMessenger.Default.Send(new MsMessage(warning, (MsMessageStatus)MsMessageStatus.Warning, clientWindowId));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Reads the number picker after the dialog closes. input stays 0 whenever this returns false,
    /// whether from cancel or an empty picker.
    /// </summary>
    private static bool TryGetInputInt(out int input)
    {
        bool? result = GetInputWindowView.ShowDialog();
        input = 0;
        if (result != true)
        {
            return false;
        }

        if( GetInputWindowView.NumberPicker.Value == null)
        {
            return false;
        }

        input = (int)GetInputWindowView.NumberPicker!.Value!;
        return true;
    }

    private static bool TryGetInputDateTime(bool allowNull, out System.DateTime? input)
    {
        bool? result = GetInputWindowView.ShowDialog();
        // input starts as the current time, so on cancel, or for an input type with no case below,
        // the caller receives DateTime.Now rather than null.
        input = DateTime.Now;
        if (result != true)
        {
            return false;
        }

        // Switches on the window's InputType rather than on a parameter, so it relies on the type
        // given to InitialiseWindowAndInputControl just before.
        switch (GetInputWindowView.InputType)
        {
            case UserInputTypes.DateTime:
                if (GetInputWindowView.DateTimePicker!.SelectedValue == null)
                {
                    // With allowNull, an empty picker counts as a valid answer of null. Without
                    // it, the empty picker fails. The Date and Time cases repeat this rule.
                    if (allowNull)
                    {
                        input = null;
                        return true;
                    }

                    return false;
                }

                input = GetInputWindowView.DateTimePicker.SelectedValue;
                return true;
 
            case UserInputTypes.Date:
                if (GetInputWindowView.DatePicker!.SelectedValue == null)
                {
                    if (allowNull)
                    {
                        input = null;
                        return true;
                    }

                    return false;
                }

                input = GetInputWindowView.DatePicker.SelectedValue;
                return true;
            case UserInputTypes.Time:
                if (GetInputWindowView.TimePicker!.SelectedValue == null)
                {
                    if (allowNull)
                    {
                        input = null;
                        return true;
                    }

                    return false;
                }

                input = GetInputWindowView.TimePicker.SelectedValue;
                return true;
            
        }

        // Any other input type, e.g. Integer, ends here with false even though the user confirmed.
        return false;

    }

}
