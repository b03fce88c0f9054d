/*
 * Lists horizontal alignments, with Left as the default value 0.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum HorizontalAlignments
    {
        Left,
        Center,
        Right
    }
}
