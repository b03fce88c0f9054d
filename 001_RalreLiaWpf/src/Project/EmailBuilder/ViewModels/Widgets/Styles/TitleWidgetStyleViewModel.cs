/*
 * Holds a title widget's text style: heading size, font, alignment, line height and letter
 * spacing. Both constructors run Init for defaults and ranges, then the model constructor parses
 * the stored enum names and loads the remaining values over them. TitleSize, FontStyle and
 * TextAlign use backing fields with SetProperty, so replacing them raises PropertyChanged.
 * GetModel writes heading size and alignment back as enum names, the same strings the constructor
 * parses.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using System;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Windows;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles
{
    public class TitleWidgetStyleViewModel : WidgetStyleViewModel<TitleStyle>
    {
        [Display(Order = 1)]
        [DisplayName("Title")]
        [Description("Select the heading size to structure your email content, from H1 (largest) to H6 (smallest).")]
        public TitleSizes TitleSize { get => _titleSize; set => SetProperty(ref _titleSize, value); }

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
        /// Until they are set, _titleSize and _textAlign hold their enums' zero values, which the
        /// parameterless constructor leaves in place.
        /// </summary>
        FontStyleViewModel _fontStyle = new FontStyleViewModel();
        TextAlignment _textAlign;
        TitleSizes _titleSize;

        public TitleWidgetStyleViewModel()
        {
            Init();
        }

        public TitleWidgetStyleViewModel(TitleStyle style)
        {
            Init();

            // Parsing is case-sensitive, so a lowercase name, null or any name outside TitleSizes
            // falls back to H1; alignment falls back to Left the same way.
            TitleSize = Enum.TryParse<TitleSizes>(style.TitleSize, out var titleSize) ? titleSize : TitleSizes.H1;
            TextAlign = Enum.TryParse<TextAlignment>(style.TextAlign, out var textAlign) ? textAlign : TextAlignment.Left;
            FontStyle.Load(style.FontStyle);
            LineHeight.Load(style.LineHeight);
            LetterSpacing.Load(style.LetterSpacing);
        }

        private void Init()
        {
            // Defaults are Arial bold in black at size 38, limited to 1 to 100, which is larger
            // than the paragraph's 16.
            FontStyle.Load(defaultFontFamily: Shared.Project.EmailBuilder.Enums.FontFamilies.Arial, defaultFontWeight: Shared.Project.EmailBuilder.Enums.FontWeights.Bold, defaultFontColor: "#000000");
            FontStyle.FontSize.Load(defaultValue: 38, minValue: 1, maxValue: 100, stepValue: 1);
            // Line height defaults to 1 within 1 to 4 and letter spacing to 0 within 0 to 99, both
            // stepping by 1.
            LineHeight.Load(defaultValue: 1, minValue: 1, maxValue: 4, stepValue: 1);
            LetterSpacing.Load(defaultValue: 0, minValue: 0, maxValue: 99, stepValue: 1);
        }

        public override TitleStyle GetModel()
        {
            return new TitleStyle
            {
                TitleSize = TitleSize.ToString(),
                FontStyle = FontStyle.GetModel(),
                TextAlign = TextAlign.ToString(),
                LineHeight = LineHeight.GetModel(),
                LetterSpacing = LetterSpacing.GetModel()
            };
        }
    }
}
