/*
 * Wraps one horizontal alignment value for editing, copying it from an AlignmentStyle and back
 * into a new one.
 */
using System.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class HorizontalAlignmentStyleViewModel :StyleViewModel<AlignmentStyle>
{
    /// <summary>
    /// Holds the enum's default value until a style is loaded, because the parameterless
    /// constructor sets nothing.
    /// </summary>
    private HorizontalAlignments _alignment;
    
    [Browsable(false)]
    public HorizontalAlignments Alignment
    {
        get => _alignment;
        set => SetProperty(ref _alignment, value);
    }

    public HorizontalAlignmentStyleViewModel()
    {
    }

    public HorizontalAlignmentStyleViewModel(AlignmentStyle style)
    {
        Alignment = style.Alignment;
    }
    
    public void Load(AlignmentStyle alignmentStyle)
    {
        Alignment = alignmentStyle.Alignment;
    }
    
    /// <summary>
    /// Returns a new AlignmentStyle on each call.
    /// </summary>
    public override AlignmentStyle GetModel()
    {
        return new AlignmentStyle(Alignment);
    }
}
