/*
 * Holds a paragraph widget's text style: markdown switch, font, alignment, line height and letter
 * spacing. Both constructors run Init for defaults and ranges, and the model constructor then
 * loads the stored style over them. FontStyle and TextAlign use backing fields with SetProperty,
 * so replacing them raises PropertyChanged, while the other children are plain auto-properties.
 * Alignment travels as its enum name in the model and is parsed back on load.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles
{
    public class ParagraphWidgetStyleViewModel : WidgetStyleViewModel<ParagraphStyle>
    {
        [Display(Order = 1)]
        [DisplayName("Enable Markdown")]
        [Description("Allow the use of Markdown notation in the paragraph text.")]
        public BoolValueStyleViewModel EnableMarkdown { get; set; } = new BoolValueStyleViewModel();

        [Display(Order = 2)]
        [DisplayName("Font Family")]
        [Description("Choose a font style for your text to match your brand or design.")]
        public FontStyleViewModel FontStyle { get => _fontStyle; set => SetProperty(ref _fontStyle, value); }

        [Display(Order = 3)]
        [DisplayName("Align")]
        [Description("Align your text to the left, center, right, or justify.")]
        public TextAlignment TextAlign { get => _textAlign; set => SetProperty(ref _textAlign, value); }

        [Display(Order = 4)]
        [DisplayName("Line Height")]
        [Description("Adjust the spacing between lines of text to improve readability and layout.")]
        public IntValueStyleViewModel LineHeight { get; set; } = new IntValueStyleViewModel();

        [Display(Order = 5)]
        [DisplayName("Letter Spacing")]
        [Description("Adjust the space between characters to improve readability or style.")]
        public IntValueStyleViewModel LetterSpacing { get; set; } = new IntValueStyleViewModel();

        /// <summary>
        /// Backing fields for the notifying properties; _textAlign keeps the enum default, Left,
        /// when the parameterless constructor is used.
        /// </summary>
        FontStyleViewModel _fontStyle = new FontStyleViewModel();
        TextAlignment _textAlign;

        public ParagraphWidgetStyleViewModel()
        {
            Init();
        }

        public ParagraphWidgetStyleViewModel(ParagraphStyle style)
        {
            Init();

            FontStyle.Load(style.FontStyle);
            LineHeight.Load(style.LineHeight);
            LetterSpacing.Load(style.LetterSpacing);
            EnableMarkdown.Load(style.EnableMarkdown);
            // Enum.TryParse is case-sensitive here, so "Center" gives Center, while "center", an
            // unknown name or a null string falls back to Left.
            TextAlign = Enum.TryParse<TextAlignment>(style.TextAlign, out var textAlign) ? textAlign : TextAlignment.Left;
        }

        private void Init()
        {
            // Defaults are Arial regular in black at size 16, with size limited to 1 to 100.
            FontStyle.Load(defaultFontFamily: Shared.Project.EmailBuilder.Enums.FontFamilies.Arial, defaultFontWeight: Shared.Project.EmailBuilder.Enums.FontWeights.Regular, defaultFontColor: "#000000"); 
            FontStyle.FontSize.Load(defaultValue: 16, minValue: 1, maxValue: 100, stepValue: 1);
            LineHeight.Load(defaultValue: 1, minValue: 1, maxValue: 4, stepValue: 1);
            // Letter spacing ranges from 0 to 99, wider than the button's 0 to 20.
            LetterSpacing.Load(defaultValue: 0, minValue: 0, maxValue: 99, stepValue: 1);
        }

        /// <summary>
        /// TextAlign is saved as its name, for example "Justify", which is the form the constructor
        /// parses back.
        /// </summary>
        public override ParagraphStyle GetModel()
        {
            return new ParagraphStyle
            {
                EnableMarkdown = EnableMarkdown.GetModel(),
                FontStyle = FontStyle.GetModel(),
                TextAlign = TextAlign.ToString(),
                LineHeight = LineHeight.GetModel(),
                LetterSpacing = LetterSpacing.GetModel()
            };
        }
    }
}
