/*
 * Holds the editable look of a table row, with each part kept in its own style sub view model. The
 * Display, DisplayName and Description attributes give each property its order, label and help
 * text in the editor that shows them. A row starts either from defaults or from a stored
 * TableRowStyle, and GetModel gathers every sub view model's model into a new TableRowStyle.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

public class RowStyleViewModel : StyleViewModel<TableRowStyle>
{
    [Display(Order = 1)]     
    [DisplayName("Background Color")]
    [Description("Defines the row's background color.")]
    public ColorStyleViewModel BackgroundColor { get; set; } = new(true);

    
    [Display(Order = 2)]
    [DisplayName("Border")]
    [Description("Defines the row's outline.")]
    public BorderStyleViewModel BorderStyle { get; set; } = new();

    [Display(Order = 3)]
    [DisplayName("Round Corners")]
    [Description("Round the corners of the row's outline border.")]
    public CornerRadiusStyleViewModel CornerRadius { get; set; } = new("Corner Radius");

    [Display(Order = 4)]
    [DisplayName("Padding")]
    [Description("Add padding between the row and its content")]
    public ThicknessStyleViewModel Padding { get; set; } = new("padding");

    [Display(Order = 5)]
    [DisplayName("Margin")]
    [Description("Add margin between the row and its neighbors")]
    public ThicknessStyleViewModel Margin { get; set; } = new("margin");


    [Display(Order = 6)] 
    [DisplayName("Vertical Align")]
    [Description("Align the content of this row Top, Middle, Bottom")]
    public VerticalAlignmentStyleViewModel VerticalAlign { get; set; } = new(VerticalAlignments.Top);
    
    public RowStyleViewModel()
    {
        Init();
    }

    /// <summary>
    /// this() runs Init first, so the top and bottom padding start at 0. Each part is then loaded
    /// from the matching part of the stored style.
    /// </summary>
    public RowStyleViewModel(TableRowStyle style) : this()
    {
        BackgroundColor.Load(style.BackgroundColor);
        BorderStyle.Load(style.BorderStyle);
        Padding.Load(style.Padding);
        CornerRadius.Load(style.CornerRadius);
        VerticalAlign.Load(style.VerticalAlign);
        Margin.Load(style.Margin);
    }

    /// <summary>
    /// Sets only the vertical padding to zero. Left and right padding keep whatever values
    /// ThicknessStyleViewModel starts with.
    /// </summary>
    private void Init()
    {
        Padding.Top = 0;
        Padding.Bottom = 0;
    }

    /// <summary>
    /// Builds a new TableRowStyle on every call from the current models of the sub view models.
    /// </summary>
    public override TableRowStyle GetModel()
    {
        return new TableRowStyle()
        {
            BackgroundColor = BackgroundColor.GetModel(),
            BorderStyle = BorderStyle.GetModel(),
            CornerRadius = CornerRadius.GetModel(),
            Padding = Padding.GetModel(),
            VerticalAlign = VerticalAlign.GetModel(),
            Margin = Margin.GetModel()
        };
    }
}
