/*
 * Holds a button widget's editable style as child style view models, each tagged for a property
 * grid with display order, name and description. Both constructors call Init first, which sets
 * every default and numeric range, and the model constructor then loads stored values on top, so
 * Init must come before loading. GetModel copies each child's model into a new ButtonStyle.
 * ButtonText and ActionUrl are built in Init rather than by initializers, and neither is read from
 * the stored style nor written to the returned model.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles
{
    public class ButtonWidgetStyleViewModel : WidgetStyleViewModel<ButtonStyle>
    {
        [Display(Order = 2)]
        [DisplayName("Button Width (%)")]
        [Description("Set the width of the button to a % of the Cell containing the button")]
        public IntValueStyleViewModel ButtonWidth { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 3)]
        [DisplayName("Button Alignment")]
        [Description("Align the button Left, Right or Center in the containing Cell")]
        public HorizontalAlignmentStyleViewModel Alignment { get; set; } = new HorizontalAlignmentStyleViewModel();

        [Display(Order = 4)]
        [DisplayName("Font Family")]
        [Description("Choose a font style for the text of your button")]
        public FontStyleViewModel FontStyle { get; set; } = new FontStyleViewModel();

        [Display(Order = 5)]
        [DisplayName("Button Color")]
        [Description("Change the color of your button.")]
        public ColorStyleViewModel ButtonColor { get; set; } = new ColorStyleViewModel(true);

        [Display(Order = 6)]
        [DisplayName("Line Height")]
        [Description("Adjust the spacing between lines of text to improve readability and layout.")]
        public IntValueStyleViewModel LineHeight { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 7)]
        [DisplayName("Letter Spacing")]
        [Description("Adjust the space between characters to improve readability or style.")]
        public IntValueStyleViewModel LetterSpacing { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 8)]
        [DisplayName("Border")]
        [Description("Add a border to the button")]
        public BorderStyleViewModel BorderStyle { get; set; } = new BorderStyleViewModel();

        [Display(Order = 9)]
        [DisplayName("Round Corners")]
        [Description("Round the corners of the button")]
        public IntValueStyleViewModel CornerRadius { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 10)]
        [DisplayName("Padding")]
        [Description("Add padding between the edge of the button and its text")]
        public ThicknessStyleViewModel Padding { get; set; } = new ThicknessStyleViewModel("padding");

        /// <summary>
        /// Assigned in Init, not by an initializer, because its change callback calls an instance
        /// method, which a property initializer cannot reference.
        /// </summary>
        [Display(Order = 11)]
        [DisplayName("Button Text")]
        [Description("")]
        public StringPropertyValueStyleViewModel ButtonText { get; set; }

        [Display(Order = 12)]
        [DisplayName("Action Url")]
        [Description("")]
        public StringPropertyValueStyleViewModel ActionUrl { get; set; }

        public ButtonWidgetStyleViewModel()
        {
            Init();
        }

        /// <summary>
        /// Stored values overwrite the Init defaults, while button text and action url keep the
        /// instances Init just created.
        /// </summary>
        public ButtonWidgetStyleViewModel(ButtonStyle style)
        {
            Init();

            ButtonWidth.Load(style.ButtonWidth);
            Alignment.Load(style.Alignment);
            FontStyle.Load(style.FontStyle);
            ButtonColor.Load(style.ButtonColor);
            LineHeight.Load(style.LineHeight);
            LetterSpacing.Load(style.LetterSpacing);
            BorderStyle.Load(style.BorderStyle);
            CornerRadius.Load(style.CornerRadius);
            Padding.Load(style.Padding);
        }

        private void Init()
        {
            // Each lambda raises PropertyChanged on this view model under the child's own property
            // name whenever the child invokes it.
            ButtonText = new StringPropertyValueStyleViewModel(() => OnPropertyChanged(nameof(ButtonText)));
            ActionUrl = new StringPropertyValueStyleViewModel(() => OnPropertyChanged(nameof(ActionUrl)));

            // Width is in percent of the containing cell, with a default of 100, limits of 10 to
            // 100 and a step of 5.
            ButtonWidth.Load(defaultValue: 100, minValue: 10, maxValue: 100, stepValue: 5);

            // By default the button is centred in the cell, with #183153 text on a #FAB005 button.
            Alignment.Alignment = Shared.Project.EmailBuilder.Enums.HorizontalAlignments.Center;

            FontStyle.FontColor.ColorHex = "#183153";

            ButtonColor.ColorHex = "#FAB005";

            // Line height defaults to 1 within 1 to 4, and letter spacing defaults to 0 within 0
            // to 20, both in steps of 1.
            LineHeight.Load(defaultValue: 1, minValue: 1, maxValue: 4, stepValue: 1);

            LetterSpacing.Load(defaultValue: 0, minValue: 0, maxValue: 20, stepValue: 1);

            // The default border has a uniform thickness of 1, a solid line and the same #183153
            // as the text.
            BorderStyle.BorderThickness.SetUniform(1);
            BorderStyle.BorderColor.ColorHex = "#183153";
            BorderStyle.BorderLineStyle.BorderLineStyle = Shared.Project.EmailBuilder.Enums.BorderStyles.Solid;

            // Corner radius defaults to 4 and can be adjusted from 0 to 20.
            CornerRadius.Load(defaultValue: 4, minValue: 0, maxValue: 20, stepValue: 1);

            Padding.Load(20, 5);
        }



        /// <summary>
        /// Builds a new ButtonStyle on each call from whatever the children hold at that moment.
        /// </summary>
        public override ButtonStyle GetModel()
        {
            return new ButtonStyle
            {
                ButtonWidth = ButtonWidth.GetModel(),
                Alignment = Alignment.GetModel(),
                FontStyle = FontStyle.GetModel(),
                ButtonColor = ButtonColor.GetModel(),
                LineHeight = LineHeight.GetModel(),
                LetterSpacing = LetterSpacing.GetModel(),
                BorderStyle = BorderStyle.GetModel(),
                CornerRadius = CornerRadius.GetModel(),
                Padding = Padding.GetModel()
            };
        }
    }
}
