using System.Collections.Generic;

namespace RalreLia.Shared.Project.Common
{
    /// <summary>
    /// The hits for one search; SearchText echoes the term searched, so a caller can drop an answer
    /// that no longer matches what was typed.
    /// </summary>
    public class GlobalSearchResult
    {
        public string SearchText { get; set; }
        public List<GlobalSearchViewDto> Results { get; set; } = new List<GlobalSearchViewDto>();
    }
}
