/*
 * Defines a component that renders itself to an HTML string, given a Table.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailElements;

namespace RalreLia.Shared.Project.EmailBuilder.Support
{
    public interface IHtmlComponent
    {
        string ToHtml(Table table);
    }
}
