/*
 * Lists border styles for email elements, with None as the default value 0.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum BorderStyles
    {
        None,
        Dotted,
        Dashed,
        Solid,
        Double,
        Groove,
        Ridge,
        Inset,
        Outset
    }
}
