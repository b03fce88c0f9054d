using System.Collections.Generic;
using Newtonsoft.Json;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// Limits the accounts it is given to the listed blueprints and blueprint folders.
    /// </summary>
    public class AdmBlueprintRule
    {
        public int BlueprintRuleId { get; set; }

        /// <summary>
        /// Alias for BlueprintRuleId; reads and writes go to the same value.
        /// </summary>
        [JsonIgnore]
        public int Id
        {
            get => BlueprintRuleId;
            set => BlueprintRuleId = value;
        }

        public string RuleName { get; set; }
        public List<int> BlueprintIds { get; set; } = new List<int>();
        public List<int> FolderIds { get; set; } = new List<int>();
        public bool HasUpdates { get; set; }
        public bool DeleteThis { get; set; }
    }
}
