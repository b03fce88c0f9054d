/*
 * Defines the string codes that identify kinds of custom form controls, groups them into
 * case-insensitive sets by role, and maps display labels to those codes. TryGetControlType turns
 * an incoming name, either a full code or a three-letter alias, into one canonical code.
 * TryGetBaseType builds on it to choose the CLR type a control's value is held as. Every code is
 * upper case, so the ToUpper call in TryGetControlType can compare input directly against the
 * constants used as switch labels.
 */
using System;
using System.Collections.Generic;

namespace RalreLia.Shared.Project.CustomForms;

public static class CustomControlTypes
{
    public const string Header = "HEADER";

    public const string Info = "INFO";

    public const string Line = "LINE";

    public const string Spacer = "SPACER";

    public const string ToggleUIElements = "TOGGLEUIELEMENTS";


    public const string TextBox = "TEXTBOX";

    public const string TextBoxMultiLine = "TEXTBOXMULTILINE";

    public const string TextBoxList = "TEXTBOXLIST";

    public const string Combobox = "COMBOBOX";

    public const string RadioButton = "RADIOBUTTON";

    public const string ListBox = "LISTBOX";

    public const string Checkbox = "CHECKBOX";

    public const string CheckboxList = "CHECKBOXLIST";

    public const string DatePicker = "DATEPICKER";

    public const string TimePicker = "TIMEPICKER";

    public const string DateTimePicker = "DATETIMEPICKER";

    public const string NumberPickerInt = "NUMBERPICKERINT";

    public const string NumberPickerDec = "NUMBERPICKERDEC";

    public const string StarRating = "STARRATING";


    public const string HyperLink = "HYPERLINK";

    public const string Button = "BUTTON";

    public const string ScheduleTask = "SCHEDULETASK"; // = BUTTON

    public const string HtmlBlock = "HTMLBLOCK";

    public const string ProgressBar = "PROGRESSBAR";

    public const string SettingsTable = "SETTINGSTABLE";


    public const string Password = "PASSWORD";

    /// <summary>
    /// Lookups in these sets ignore case, so "header" and "HEADER" both match. Button and
    /// ProgressBar appear here and in ApiControls, so one code can belong to more than one set.
    /// </summary>
    public static readonly HashSet<string> NonContentControls = new(StringComparer.OrdinalIgnoreCase)
    {
        Header, Info, Line, Spacer, Button, ProgressBar
    };

    public static readonly HashSet<string> ApiControls = new(StringComparer.OrdinalIgnoreCase)
    {
        Button, ScheduleTask, HtmlBlock, ProgressBar, SettingsTable, Password
    };

    public static readonly HashSet<string> MultiOptionControls = new(StringComparer.OrdinalIgnoreCase)
    {
        RadioButton, CheckboxList, ListBox, Combobox
    };

    /// <summary>
    /// Keys are human-readable labels and values are codes. Unlike the sets, this uses the default
    /// case-sensitive comparer, so a label lookup must match exactly. Finding a label from a code
    /// means scanning the values. ScheduleTask keeps its own entry here even though
    /// TryGetControlType folds it into Button.
    /// </summary>
    public static Dictionary<string, string> ControlTypesDictionary = new()
    {
        // UI Elements -보여지는 정보에 대한 요소
        { "(UI) Header", Header },
        { "(UI) Info", Info },
        { "(UI) Line", Line },
        { "(UI) Spacer", Spacer },
        { "(UI) Toggle UI Elements", ToggleUIElements },

        // Field Elements - 데이터를 입력 받는 제어문
        { "Text Line", TextBox },
        { "Text Block", TextBoxMultiLine },
        { "Dropdown", Combobox },
        { "Radio Buttons", RadioButton },
        { "List Box", ListBox },
        { "Checkbox", Checkbox },
        { "Checkbox List", CheckboxList },

        // Utility Field Elements - 사용자의 데이터 입력을 돕게 도움을 주는 제어문
        { "Date Picker", CustomControlTypes.DatePicker },
        { "Time Picker", CustomControlTypes.TimePicker },
        { "Date/Time Picker", CustomControlTypes.DateTimePicker },

        { "Number Integer", NumberPickerInt },
        { "Number Decimal", NumberPickerDec },

        { "Star Rating", StarRating },

        { "Hyper Link", HyperLink },

        { "(API) Button", Button },
        { "(API) HTML Block", HtmlBlock },
        { "(API) Fast Text List", TextBoxList },


        { "(API) Progress Bar", ProgressBar },
        { "(API) Settings Table", SettingsTable },
        { "(API) Password", Password },
        { "(API) Schedule a Task", ScheduleTask },
    };


    /// <summary>
    /// Upper-cases name using the current culture, then matches it against both the codes and the
    /// short aliases. A match writes the canonical code and returns true. Anything else writes an
    /// empty string and returns false. A null name throws before any case is checked. Example:
    /// "txt" becomes "TXT" and yields TEXTBOX.
    /// </summary>
    public static bool TryGetControlType(string name, out string controlType)
    {
        switch (name.ToUpper())
        {
            case "HDR":
            case Header:
                controlType = Header;
                break;

            case "SPC":
            case Spacer:
                controlType = Spacer;
                break;

            case "IFO":
            case Info:
                controlType = Info;
                break;

            case Line:
                controlType = Line;
                break;

            case ToggleUIElements:
                controlType = ToggleUIElements;
                break;

            case "TXT":
            case TextBox:
                controlType = TextBox;
                break;

            case "MLT":
            case TextBoxMultiLine:
                controlType = TextBoxMultiLine;
                break;

            case TextBoxList:
                controlType = TextBoxList;
                break;

            case "PAS":
            case Password:
                controlType = Password;
                break;

            case "CMB":
            case "CBF":
            case Combobox:
                controlType = Combobox;
                break;

            case "RDF":
            case "RDO":
            case RadioButton:
                controlType = RadioButton;
                break;

            case "CHK":
            case Checkbox:
                controlType = Checkbox;
                break;

            case CheckboxList:
                controlType = CheckboxList;
                break;

            case StarRating:
                controlType = StarRating;
                break;

            case "LST":
            case ListBox:
                controlType = ListBox;
                break;

            case "NPI":
            case NumberPickerInt:
                controlType = NumberPickerInt;
                break;

            case "NPD":
            case NumberPickerDec:
                controlType = NumberPickerDec;
                break;

            case "DTP":
            case DatePicker:
                controlType = DatePicker;
                break;

            case "TMP":
            case TimePicker:
                controlType = TimePicker;
                break;

            case "DTT":
            case DateTimePicker:
                controlType = DateTimePicker;
                break;

            case "HLK":
            case HyperLink:
                controlType = HyperLink;
                break;

            case "BTN":
            case Button:
                controlType = Button;
                break;

            // Both the alias and the full SCHEDULETASK code resolve to BUTTON, so callers never
            // receive ScheduleTask from this method. For example, "sdt" yields "BUTTON" and true.
            case "SDT":
            case ScheduleTask:
                controlType = Button;
                break;

            case "PRG":
            case ProgressBar:
                controlType = ProgressBar;
                break;

            case "SST":
            case SettingsTable:
                controlType = SettingsTable;
                break;

            case "HTM":
            case HtmlBlock:
                controlType = HtmlBlock;
                break;

            default:
                controlType = "";
                return false;
        }

        return true;
    }

    /// <summary>
    /// Starts from string, so every known code without a special case, and every unknown name,
    /// leaves baseType as string. Only the return flag tells those two outcomes apart. Resolving
    /// through TryGetControlType first lets aliases work: "npd" becomes NUMBERPICKERDEC and gives
    /// decimal.
    /// </summary>
    public static bool TryGetBaseType(string name, out System.Type baseType)
    {
        baseType = typeof(string);

        if (!TryGetControlType(name, out var controlType))
        {
            return false;
        }

        // Switches on the canonical code rather than on name, because casing and aliases were
        // already resolved above.
        switch (controlType)
        {
            case NumberPickerInt:
                baseType = typeof(int);
                break;

            case NumberPickerDec:
            // StarRating shares decimal with NumberPickerDec, so the type does not limit rating
            // values to whole numbers.
            case StarRating:
                baseType = typeof(decimal);
                break;

            case DatePicker:
            case TimePicker:
            case DateTimePicker:
                baseType = typeof(System.DateTime);
                break;
        }

        return true;
    }
}
