/*
 * Holds cross-project settings: id/name pairs of projects, the list of sharing links, and a
 * HashSet named IsCrossProjectModuleChild. The constructor creates both lists empty but leaves
 * that set null until a caller assigns it.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Configuration
{
    public class CrossProjectConfig
    {
        public List<KeyValuePair<int, string>> Projects { get; set; }
        
        public List<ProjectCrossProjectDto> CrossProjectSettings { get; set; }

        public HashSet<int> IsCrossProjectModuleChild { get; set; }

        public CrossProjectConfig()
        {
            Projects = new List<KeyValuePair<int, string>>();
            CrossProjectSettings = new List<ProjectCrossProjectDto>();
        }
    }
}
