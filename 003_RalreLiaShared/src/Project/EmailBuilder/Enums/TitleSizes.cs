/*
 * Lists title sizes for email headings, with H1 as the default value 0.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Enums
{
    public enum TitleSizes
    {
        H1,
        H2,
        H3
    }
}
