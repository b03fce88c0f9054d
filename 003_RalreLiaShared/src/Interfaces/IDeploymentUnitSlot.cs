/*
 * Slot settings for one deployment unit in one project. Unlike IDeployUnitSlotInfo, both ids here
 * are non-nullable.
 */
using System;

namespace RalreLia.Shared.Interfaces
{
	public interface IDeploymentUnitSlot
	{
		int DeployUnitId { get; set; }
		int ProjectId { get; set; }
		DateTime? DeployUnitSlotStart { get; set; }
		DateTime? DeployUnitSlotEnd { get; set; }
		bool SelfScheduleIsLocked { get; set; }
		bool AllowExpiredSelfSchedule { get; set; }
		bool IsSchedulingException { get; set; }
	}
}
