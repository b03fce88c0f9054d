/*
 * Lists divider line styles, with Solid as the default value 0.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum DividerLineTypes
    {
        Solid, 
        Dotted,
        Dashed,
    }
}
