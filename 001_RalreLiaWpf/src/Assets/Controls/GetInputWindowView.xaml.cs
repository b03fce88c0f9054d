/*
 * Shows a reusable dialog that asks the user for one value, built as a single window holding one
 * control per input kind. InitialiseWindowAndInputControl must run first: it resets every control,
 * parses the option text, and shows only the control that matches the requested input type. The
 * optional Setup methods then seed that control with a starting value and bounds. The three click
 * handlers close the window, and the caller reads DialogResult, IsAltClick and the visible
 * control's value to learn the answer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace RalreLia.Wpf.Assets.Controls
{
    public partial class GetInputWindowView
    { 
        /// <summary>
        /// Set to false by the main confirm button and to true by the alternate one, so the caller
        /// can tell which confirm path closed the dialog; Cancel leaves it as it was.
        /// </summary>
        public bool IsAltClick { get; set; } = false; 
        /// <summary>
        /// Recorded by InitialiseWindowAndInputControl; SetupDialogDateTime switches on it to pick
        /// which picker to seed, so initialisation has to come first.
        /// </summary>
        public UserInputTypes InputType { get; set; }
        public GetInputWindowView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before any Setup method. It resets all controls, applies button labels, then
        /// configures exactly one control from the key/value options parsed out of controlArgs, so
        /// a reused window never keeps the previous question's state.
        /// </summary>
        public void InitialiseWindowAndInputControl(UserInputTypes userInputType, string header, string question, string controlArgs, string confirmButtonText = "", string altConfirmButtonText = "")
        {
            this.InputType = userInputType;
            this.Header = header;
            this.QuestionTitle.Text = question;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Starts as not confirmed; only the two confirm handlers set it to true.
            this.DialogResult = false;
            // Everything is collapsed first so the switch below can make a single control visible.
            this.AltInputButton.Visibility = Visibility.Collapsed;
            this.TextBox.Visibility = Visibility.Collapsed;
            this.NumberPicker.Visibility = Visibility.Collapsed;
            this.DatePicker.Visibility = Visibility.Collapsed;
            this.DateTimePicker.Visibility = Visibility.Collapsed;
            this.TimePicker.Visibility = Visibility.Collapsed;
            this.BoolPicker.Visibility = Visibility.Collapsed;
            this.DropdownPicker.Visibility = Visibility.Collapsed;
            this.ListBoxPicker.Visibility = Visibility.Collapsed;

            // Values are cleared so an earlier answer does not show up as the default for a new
            // question.
            this.TextBox.Text = "";
            this.NumberPicker.Value = 0;
            this.DatePicker.SelectedValue = DateTime.Now.Date;
            this.DateTimePicker.SelectedValue = DateTime.Now.Date;
            this.TimePicker.SelectedValue = DateTime.Now.Date;
            this.BoolPicker.IsChecked = false;
            this.DropdownPicker.SelectedItem = null;
            this.ListBoxPicker.SelectedItem = null;


            // Parsed once and then looked up by key in each case; when a key is absent, the
            // lookups give null and each case's fallback value applies.
            var options = CustomFormTools.ParseOptions(controlArgs);

            // Empty or whitespace text falls back to "OK".
            this.ConfirmButton.LabelPt1 = !string.IsNullOrWhiteSpace(confirmButtonText) ? confirmButtonText : "OK";

            // The alternate button stays collapsed unless a label for it is supplied.
            if (!string.IsNullOrWhiteSpace(altConfirmButtonText))
            {
                this.AltInputButton.Visibility = Visibility.Visible;
                this.AltInputButton.LabelPt1 = altConfirmButtonText;
            }
                
            
           
            switch (userInputType)
            {
                case UserInputTypes.TextSingleLine:
                    this.TextBox.Visibility = Visibility.Visible;
                    this.TextBox.MinLines = 1;
                    this.TextBox.MaxLines = 1;
                    this.TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    this.TextBox.AcceptsReturn = false;
                    this.TextBox.TextWrapping = TextWrapping.Wrap;
                    // NaN lets WPF size the box from its content rather than from a fixed height.
                    this.TextBox.Height = Double.NaN;
                    break;
                case UserInputTypes.TextMultiLine:
                    this.TextBox.Visibility = Visibility.Visible;
                    // Falls back to 5 minimum and 7 maximum lines when the options omit them.
                    this.TextBox.MinLines = CustomFormTools.GetIntOption("MinLines", options) ?? 5;
                    this.TextBox.MaxLines = CustomFormTools.GetIntOption("MaxLines", options) ?? 7;
                    this.TextBox.AcceptsReturn = true;
                    this.TextBox.TextWrapping = TextWrapping.Wrap;
                    this.TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    this.TextBox.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
                    break;
                case UserInputTypes.Integer:
                    this.NumberPicker.Visibility = Visibility.Visible;
                    // Both number kinds default to the full Int32 range; Decimal input reads its
                    // bounds as text, so fractional limits are kept.
                    this.NumberPicker.Maximum = CustomFormTools.GetIntOption("MaxValue", options) ?? Int32.MaxValue;
                    this.NumberPicker.Minimum = CustomFormTools.GetIntOption("MinValue", options) ?? Int32.MinValue;
                    this.NumberPicker.IsInteger = true;
                    break;
                case UserInputTypes.Decimal:
                    this.NumberPicker.Visibility = Visibility.Visible;
                    // A missing or non-numeric option makes TryParse fail, which falls back to the
                    // Int32 bound; for example, MaxValue "2.5" gives a maximum of 2.5.
                    this.NumberPicker.Maximum = double.TryParse(CustomFormTools.GetStringOption("MaxValue", options), out double decMax) ? decMax : Int32.MaxValue;
                    this.NumberPicker.Minimum = double.TryParse(CustomFormTools.GetStringOption("MinValue", options), out double decMin) ? decMin : Int32.MinValue;
                    this.NumberPicker.IsInteger = false;
                    break;
                case UserInputTypes.DateTime:
                    this.DateTimePicker.Visibility = Visibility.Visible;
                    // These bounds come from the options; SetupDialogDateTime can replace them
                    // afterwards.
                    this.DateTimePicker.SelectableDateEnd = CustomFormTools.GetDateTimeOption("MaxDate", options);;
                    this.DateTimePicker.SelectableDateStart = CustomFormTools.GetDateTimeOption("MinDate", options);
                    var interval = CustomFormTools.GetStringOption("Interval", options) ?? "";
                    // Matching is case-insensitive through ToUpper, so "halfhour" gives 30
                    // minutes; any other text, including an empty or missing option, gives 60
                    // minutes.
                    switch (interval.ToUpper())
                    {
                        case "HALFHOUR":
                            this.DateTimePicker.TimeInterval = TimeSpan.FromMinutes(30);
                            break;
                        case "QUARTERHOUR":
                            this.DateTimePicker.TimeInterval = TimeSpan.FromMinutes(15);
                            break;
                        default:
                            this.DateTimePicker.TimeInterval = TimeSpan.FromMinutes(60);
                            break;
                    }
                    break;
                case UserInputTypes.Date:
                    this.DatePicker.Visibility = Visibility.Visible;
                    this.DatePicker.SelectableDateEnd = CustomFormTools.GetDateTimeOption("MaxDate", options);;
                    this.DatePicker.SelectableDateStart = CustomFormTools.GetDateTimeOption("MinDate", options);
                    break;
                case UserInputTypes.Time:
                    this.TimePicker.Visibility = Visibility.Visible;
                    // Hours default to 0 and 23. A value outside 0..23, such as MaxHour 25, is
                    // ignored, and the picker keeps whatever end or start time it already had.
                    int currentEditMinHour = CustomFormTools.GetIntOption("MinHour", options) ?? 0;
                    int currentEditMaxHour = CustomFormTools.GetIntOption("MaxHour", options) ?? 23;
                    if (currentEditMaxHour is >= 0 and <= 23)
                    {
                        this.TimePicker.EndTime =
                            new TimeSpan(currentEditMaxHour, 0, 0);
                    }

                    if (currentEditMinHour is >= 0 and <= 23)
                    {
                        this.TimePicker.StartTime = new TimeSpan(currentEditMinHour, 0, 0);
                    }

                    // Same interval rules as the DateTime case: 30, 15, or otherwise 60 minutes.
                    var interval2 = CustomFormTools.GetStringOption("Interval", options) ?? "";
                    switch (interval2.ToUpper())
                    {
                        case "HALFHOUR":
                            this.TimePicker.TimeInterval = TimeSpan.FromMinutes(30);
                            break;
                        case "QUARTERHOUR":
                            this.TimePicker.TimeInterval = TimeSpan.FromMinutes(15);
                            break;
                        default:
                            this.TimePicker.TimeInterval = TimeSpan.FromMinutes(60);
                            break;
                    }
                    break;
                case UserInputTypes.Bool:
                    this.BoolPicker.Visibility = Visibility.Visible;
                    break;
                case UserInputTypes.Dropdown:
                    this.DropdownPicker.Visibility = Visibility.Visible;
                    // The Dropdown allows a single choice, while the ListBox below switches to
                    // multiple selection over the same "Items" list option.
                    this.DropdownPicker.ItemsSource = CustomFormTools.GetListOptions("Items", options);
                    break;
                case UserInputTypes.ListBox:
                    ListBoxPicker.Visibility = Visibility.Visible;
                    ListBoxPicker.SelectionMode = SelectionMode.Multiple;
                    ListBoxPicker.ItemsSource = CustomFormTools.GetListOptions("Items", options);
                    break;
                 // An unsupported type throws only after the resets above have already run.
                 default:
                    throw new ArgumentOutOfRangeException(nameof(userInputType), userInputType, null);
            }

        }
        
        /// <summary>
        /// For the text input types; the watermark shows while the text is empty, and focus goes to
        /// the box so the user can type at once.
        /// </summary>
        public void SetupDialogString(string initialValue, string watermark = "")
        {
            this.TextBox.WatermarkContent = watermark;
            this.TextBox.Text = initialValue;
            this.TextBox.Focus();
        }
        
        /// <summary>
        /// Replaces any bounds that InitialiseWindowAndInputControl read from the options. The
        /// minimum and maximum are set before the value, so the starting value is applied against
        /// the new range.
        /// </summary>
        public void SetupDialogNUmber(int initialValue, int min = Int32.MinValue, int max = Int32.MaxValue)
        {
            
            this.NumberPicker.Minimum =  min;
            this.NumberPicker.Maximum =  max;
            this.NumberPicker.Value =  initialValue;
        }
         
        /// <summary>
        /// Only the DateTime, Date and Time types are handled; for any other InputType the call
        /// does nothing. Null arguments overwrite the option-derived bounds with null rather than
        /// keeping them.
        /// </summary>
        public void SetupDialogDateTime(DateTime? initialValue, DateTime? min = null, DateTime? max = null)
        {
            switch (this.InputType)
            {
                case UserInputTypes.DateTime:
                    this.DateTimePicker.SelectedValue = initialValue;
                    this.DateTimePicker.SelectableDateStart = min;
                    this.DateTimePicker.SelectableDateEnd = max;
                    break;
                case UserInputTypes.Date:
                    this.DatePicker.SelectedValue = initialValue ;
                    this.DatePicker.SelectableDateStart = min ;
                    this.DatePicker.SelectableDateEnd =  max;
                    break;
                case UserInputTypes.Time:
                    this.TimePicker.SelectedValue = initialValue  ;
                    this.TimePicker.SelectableDateStart = min ;
                    this.TimePicker.SelectableDateEnd = max  ;
                    break;
            }
        }

         /// <summary>
         /// Main confirm: clears the alternate flag, marks the dialog as confirmed, then closes it.
         /// </summary>
         private void SaveInputClick(object sender, EventArgs e)
        {
            this.IsAltClick = false;
            this.DialogResult = true;
            this.Close();
        }
        
        /// <summary>
        /// Alternate confirm: also counts as a confirmed result, so callers need IsAltClick to tell
        /// it apart from the main button.
        /// </summary>
        private void AltInputClick(object sender, EventArgs e)
        {
            this.IsAltClick = true;
            this.DialogResult = true;
            this.Close();
        }
        
        /// <summary>
        /// Cancel marks the dialog as not confirmed; IsAltClick is not touched, so callers should
        /// check DialogResult first.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
        
        
    }
}
