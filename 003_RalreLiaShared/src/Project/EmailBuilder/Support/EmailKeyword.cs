/*
 * Pairs a display name with a keyword string, and Keywords holds child entries so keywords can
 * nest as a tree.
 */
namespace RalreLia.Shared.Project.EmailBuilder.Support
{
    public class EmailKeyword
    {
        public string? DisplayName { get; set; }
        public string? Keyword { get; set; }
        public List<EmailKeyword> Keywords { get; set; } = [];
        public EmailKeyword() { }
        public EmailKeyword(string displayName, string keyword)
        {
            DisplayName = displayName;
            Keyword = keyword;
        }
    }
}
