/*
 * Holds a divider widget's style: thickness, color, line type, width, alignment and padding. Both
 * constructors run Init for defaults and ranges, the model constructor then loads the stored style
 * over them, and GetModel copies everything back into a new DividerStyle. LineType is a plain enum
 * property copied straight between model and view model.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailWidgetStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets.Styles;

public class DividerWidgetStyleViewModel : WidgetStyleViewModel<DividerStyle>
{
    [Display(Order = 1)]
    [DisplayName("Line Thickness")]
    public IntValueStyleViewModel LineThickness { get; set; } = new IntValueStyleViewModel();

    [Display(Order = 2)]
    [DisplayName("Line Color")]
    public ColorStyleViewModel LineColor { get; set; } = new ColorStyleViewModel(false);

    [Display(Order = 3)]
    [DisplayName("Line Type")]
    public Shared.Project.EmailBuilder.Enums.DividerLineTypes LineType { get; set; }

    [Display(Order = 4)]
    [DisplayName("Line Width")]
    public IntValueStyleViewModel LineWidth { get; set; } = new IntValueStyleViewModel();

    [Display(Order = 5)]
    [DisplayName("Alignment")]
    public HorizontalAlignmentStyleViewModel LineAlignment { get; set; } = new HorizontalAlignmentStyleViewModel();

    [Display(Order = 6)]
    [DisplayName("Padding")]
    public ThicknessStyleViewModel Padding { get; set; } = new ThicknessStyleViewModel("padding");

    public DividerWidgetStyleViewModel()
    {
        Init();
    }

    /// <summary>
    /// Init must run first so that each Load applies to children whose ranges and defaults are
    /// already set.
    /// </summary>
    public DividerWidgetStyleViewModel(DividerStyle style)
    {
        Init();
        LineThickness.Load(style.LineThickness);
        LineColor.Load(style.LineColor);
        LineType = style.LineType;
        LineWidth.Load(style.LineWidth);
        LineAlignment.Load(style.LineAlignment);
        Padding.Load(style.Padding);
    }
    private void Init()
    {
        // Thickness defaults to 1 within 1 to 30, and width defaults to 100 within 1 to 100 in
        // steps of 5.
        LineThickness.Load(defaultValue: 1, minValue: 1,  maxValue: 30, stepValue: 1);
        LineWidth.Load(defaultValue: 100, minValue: 1, maxValue: 100, stepValue: 5);
        // The default line is light grey #bbbbbb, centred, with 10 of padding on every side.
        LineColor.ColorHex = "#bbbbbb";
        LineAlignment.Alignment = Shared.Project.EmailBuilder.Enums.HorizontalAlignments.Center;
        Padding.SetUniform(10);
    }

    /// <summary>
    /// Rebuilds a new DividerStyle on each call.
    /// </summary>
    public override DividerStyle GetModel()
    {
        return new DividerStyle
        {
            LineThickness = LineThickness.GetModel(),
            LineColor = LineColor.GetModel(),
            LineType = LineType,
            LineWidth = LineWidth.GetModel(),
            LineAlignment = LineAlignment.GetModel(),
            Padding = Padding.GetModel()
        };
    }
}
