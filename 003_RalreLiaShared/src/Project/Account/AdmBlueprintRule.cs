using System.Collections.Generic;
using Newtonsoft.Json;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.Account
{
    /// <summary>
    /// Limits the accounts it is given to the listed blueprints and blueprint folders.
    /// </summary>
    public class AdmBlueprintRule : IHasUpdates, IHasEditMode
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

        /// <summary>
        /// Whether the rule is the one being edited in the blueprint rules grid; client state only.
        /// </summary>
        [JsonIgnore]
        public bool InEditMode { get; set; }
    }
}
