/*
 * Answers lookups over the loaded project configuration. Module data lives in Core, keyed by
 * module id. The per-module properties build a new wrapper on each read, pointing back at this
 * instance, so reading or editing through them reaches Core and nothing extra is serialized.
 * Blueprint lookups walk BlueprintTree depth first. Custom-field lookups flatten the forms of
 * every module in Core into maps where the first entry for a key wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Settings.ModuleParts;
using Newtonsoft.Json;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// The whole project configuration as loaded at login: project-wide settings, each module's
    /// settings (Core, keyed by module id), the blueprint tree, dashboards, reports and test
    /// sign-off forms. The per-module properties (Application, Device...) are views over Core.
    /// </summary>
    public class ProjectSettings
    {
        public Modules.CoreSettings.CoreSettings Project { get; set; } = new Modules.CoreSettings.CoreSettings();
        public Dictionary<int, SettingsCollection> Core { get; set; } = new Dictionary<int, SettingsCollection>();

        /// <summary>
        /// Per target module id, how deployment units schedule that module.
        /// </summary>
        public Dictionary<int, DeployUnitModuleConfig> DeployUnitModuleConfigs { get; set; } = new Dictionary<int, DeployUnitModuleConfig>();

        public Dictionary<string, string> ProjectEmails { get; set; } = new Dictionary<string, string>();
        public List<BlueprintTreeItem> BlueprintTree { get; set; } = new List<BlueprintTreeItem>();
        public List<DataMiningReport> DataminingReports { get; set; } = new List<DataMiningReport>();
        public DashboardSettings Dashboard { get; set; } = new DashboardSettings();
        public TestSignOffSettings TestSignOffs { get; set; } = new TestSignOffSettings();

        /// <summary>
        /// Each read makes a new wrapper holding only this instance and a module type, so there is
        /// no cached state to get stale. JsonIgnore keeps these derived views out of the JSON,
        /// which is only the stored dictionaries and lists.
        /// </summary>
        [JsonIgnore] public ProjectModuleConfig Application => new ProjectModuleConfig(this, ModuleType.Applications);
        [JsonIgnore] public ProjectModuleConfig UserMigration => new ProjectModuleConfig(this, ModuleType.UserMigrations);
        [JsonIgnore] public ProjectModuleConfig Device => new ProjectModuleConfig(this, ModuleType.Devices);
        [JsonIgnore] public ProjectModuleConfig Mailbox => new ProjectModuleConfig(this, ModuleType.Mailboxes);
        [JsonIgnore] public ProjectModuleConfig Bespoke => new ProjectModuleConfig(this, ModuleType.BespokeModule);
        [JsonIgnore] public ProjectModuleConfig Defect => new ProjectModuleConfig(this, ModuleType.Defects);
        [JsonIgnore] public ProjectModuleConfig Tasks => new ProjectModuleConfig(this, ModuleType.Tasks);
        [JsonIgnore] public ProjectModuleConfig Contact => new ProjectModuleConfig(this, ModuleType.Contacts);
        /// <summary>
        /// The deployment unit view also exposes DeployUnitModuleConfigs, so edits through it
        /// change this instance's dictionary.
        /// </summary>
        [JsonIgnore] public DeploymentUnitModuleConfig DeploymentUnit => new DeploymentUnitModuleConfig(this);
        [JsonIgnore] public ProjectHelpers ProjectHelpers => new ProjectHelpers(this);

        /// <summary>
        /// Clears HasUpdates on every module's grid columns, detail fields and custom fields by
        /// assigning the lists again.
        /// </summary>
        public void ResetHasUpdatesFlags()
        {
            // Module order in Core does not matter here, since each entry is handled on its own.
            foreach (var settings in Core.Values)
            {
                settings.GridColumns = settings.GridColumns;
                settings.DetailFields = settings.DetailFields;
                settings.DetailCustomFields = settings.DetailCustomFields;
            }
        }

        public bool TryFindBlueprint(int blueprintId, out BlueprintTreeItem blueprint)
        {
            // The IsBlueprint test keeps blueprints and folders apart, so a folder and a blueprint
            // with the same ItemId are found by separate calls.
            blueprint = FindInTree(BlueprintTree, x => x.IsBlueprint && x.ItemId == blueprintId);
            return blueprint != null;
        }

        public bool TryFindBlueprintFolder(int folderId, out BlueprintTreeItem folder)
        {
            folder = FindInTree(BlueprintTree, x => !x.IsBlueprint && x.ItemId == folderId);
            return folder != null;
        }

        /// <summary>
        /// Custom field id to form path, over every module's custom forms.
        /// </summary>
        public Dictionary<int, string> GetCustomFieldIdsAsInternalPaths()
        {
            var result = new Dictionary<int, string>();
            foreach (var field in GetCustomFieldMappings())
            {
                // TryAdd keeps the first path for an id, so when two forms carry field 7, the path
                // met first in Core.Values wins and the later one is dropped without error.
                result.TryAdd(field.FieldId, field.InternalPath);
            }
            return result;
        }

        /// <summary>
        /// Form path to custom field id, over every module's custom forms; paths match ignoring
        /// case.
        /// </summary>
        public Dictionary<string, int> GetCustomFieldInternalPathsAsIds()
        {
            // With this comparer, "Form/Field" and "form/field" are one key; the first id added
            // for it is kept.
            var result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var field in GetCustomFieldMappings())
            {
                result.TryAdd(field.InternalPath, field.FieldId);
            }
            return result;
        }

        private IEnumerable<CustomFormPathToFieldToId> GetCustomFieldMappings()
        {
            // Modules whose CustomFormDictionary is null add nothing. The query is lazy and is
            // re-run on each call of the two public maps.
            return Core.Values
                .Where(x => x.CustomFormDictionary != null)
                .SelectMany(x => CustomFormTypes.GetPathToNameToIdList(x.CustomFormDictionary));
        }

        private static BlueprintTreeItem FindInTree(IEnumerable<BlueprintTreeItem> items, Func<BlueprintTreeItem, bool> match)
        {
            // This returns null for a node whose SubItems is null, so leaves need no separate
            // check.
            if (items == null) return null;
            foreach (var item in items)
            {
                // Each item is tested before its children, so the first match in pre-order is
                // returned; the recursion goes as deep as the tree.
                if (match(item)) return item;
                var found = FindInTree(item.SubItems, match);
                if (found != null) return found;
            }
            return null;
        }
    }
}
