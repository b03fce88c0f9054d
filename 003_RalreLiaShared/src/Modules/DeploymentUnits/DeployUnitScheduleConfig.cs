using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RalreLia.Shared.Modules.DeploymentUnits
{
    /// <summary>
    /// One deployment unit's slot schedule: either the module's global slot rules or its own
    /// (local) rules and suspended days, plus the resulting slot utilisation.
    /// </summary>
    public class DeployUnitScheduleConfig
    {
        public int DeployUnitId { get; set; }
        public bool UseGlobalSchedule { get; set; } = true;
        public ObservableCollection<SlotScheduleGlobalConfig> SlotConfig { get; set; } = new ObservableCollection<SlotScheduleGlobalConfig>();
        public ObservableCollection<SlotScheduleSuspendedDay> SuspendedDays { get; set; } = new ObservableCollection<SlotScheduleSuspendedDay>();
        public List<DeploymentUnitSlotUtilisation> SlotUtilisation { get; set; } = new List<DeploymentUnitSlotUtilisation>();

        /// <summary>
        /// True when the unit uses its own slot rules rather than the global ones.
        /// </summary>
        public bool IsLocalSlots()
        {
            return !UseGlobalSchedule;
        }

        /// <summary>
        /// Checks the unit's slot rules with the same rules as the module configuration, writing
        /// IsValid and ValidationMessage on each slot.
        /// </summary>
        public bool ValidateSlotConfig()
        {
            return new DeployUnitModuleConfig { GlobalSlotConfig = SlotConfig ?? new ObservableCollection<SlotScheduleGlobalConfig>() }.ValidateSlotConfig();
        }

        public void ResetHasUpdateFlag()
        {
            new DeployUnitModuleConfig { GlobalSlotConfig = SlotConfig, SuspendedDays = SuspendedDays }.ResetGlobalSlotConfigHasUpdatesFlag();
        }
    }
}
