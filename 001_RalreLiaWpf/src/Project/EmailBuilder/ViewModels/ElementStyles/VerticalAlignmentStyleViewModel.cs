/*
 * Wraps one vertical alignment for editing, copying it from a VerticalAlignmentStyle and back into
 * a new one.
 */
using System.ComponentModel;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.Enums;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;

public class VerticalAlignmentStyleViewModel :StyleViewModel<VerticalAlignmentStyle>
{
    private VerticalAlignments _alignment;
    
   [Browsable(false)]
    public VerticalAlignments Alignment
    {
        get => _alignment;
        set => SetProperty(ref _alignment, value);
    }
   
   /// <summary>
   /// There is no parameterless constructor, so callers must supply either an alignment or a style
   /// to start from.
   /// </summary>
   public VerticalAlignmentStyleViewModel(VerticalAlignments alignment)
    {
        Alignment = alignment;
    }
   
   public VerticalAlignmentStyleViewModel(VerticalAlignmentStyle style)
   {
       Alignment = style.Alignment;
   }
    
   public void Load(VerticalAlignmentStyle verticalAlignStyle)
   {
       Alignment = verticalAlignStyle.Alignment;
   }

    /// <summary>
    /// Returns a new VerticalAlignmentStyle on each call, so later edits here do not change models
    /// returned earlier.
    /// </summary>
    public override VerticalAlignmentStyle GetModel()
    {
        return new VerticalAlignmentStyle(Alignment);
    }
}
