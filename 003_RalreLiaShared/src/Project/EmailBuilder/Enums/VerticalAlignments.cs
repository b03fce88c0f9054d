/*
 * Lists vertical alignments, with Top as the default value 0.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum VerticalAlignments
    {
        Top,
        Center,
        Bottom
    }
}
