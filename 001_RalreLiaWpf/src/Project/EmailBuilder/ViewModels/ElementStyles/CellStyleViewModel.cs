/*
 * Holds a table cell's width, padding and background color and builds a TableCellStyle from them.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class CellStyleViewModel: StyleViewModel<TableCellStyle>
{
    /// <summary>
    /// Hidden from the property grid by Browsable(false). It starts at 1 and is copied into the
    /// model unchanged.
    /// </summary>
    private int _width = 1;
    
    [Browsable(false)]
    public int Width
    {
        get => _width;
        set => SetProperty(ref _width, value);
    }
    
    [Display(Order = 1)]
    [DisplayName("Padding")]
    [Description("Add padding between the Cell and its content")]
    public ThicknessStyleViewModel Padding { get; set; } = new("padding");
    
    [Display(Order = 2)]
    [DisplayName("Background Color")]
    [Description("Adds background color to this cell")]
    public ColorStyleViewModel BackgroundColor { get; set; } = new(true);
    
    public CellStyleViewModel()
    {
        Init();
    }

    /// <summary>
    /// An empty ColorHex stays empty after normalisation, so BackgroundColor.GetModel falls back to
    /// a Transparent ColorStyle until a color is set. Padding starts at 0 on all four sides.
    /// </summary>
    private void Init()
    {
        Padding.SetUniform(0);
        BackgroundColor.ColorHex = "";
    }
    
    public override TableCellStyle GetModel()
    {
        return new TableCellStyle
        {
            Width = this.Width,
            Padding = Padding.GetModel(),
            BackgroundColor = BackgroundColor.GetModel()
        };
    }
}
