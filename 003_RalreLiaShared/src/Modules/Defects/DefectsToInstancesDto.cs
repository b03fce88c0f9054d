using System.Collections.Generic;

namespace RalreLia.Shared.Modules.Defects
{
    /// <summary>
    /// Links (or unlinks) existing defects to items of one module.
    /// </summary>
    public class DefectsToInstancesDto
    {
        public int ModuleId { get; set; }
        public List<int> DefectIds { get; set; }
        public List<int> InstanceIds { get; set; }

        public DefectsToInstancesDto()
        {
            DefectIds = new List<int>();
            InstanceIds = new List<int>();
        }

        /// <summary>
        /// One defect; the items are added to InstanceIds afterwards.
        /// </summary>
        public DefectsToInstancesDto(int moduleId, int defectId) : this()
        {
            ModuleId = moduleId;
            DefectIds.Add(defectId);
        }

        public DefectsToInstancesDto(int moduleId, List<int> defectIds, List<int> instanceIds)
        {
            ModuleId = moduleId;
            DefectIds = defectIds ?? new List<int>();
            InstanceIds = instanceIds ?? new List<int>();
        }
    }
}
