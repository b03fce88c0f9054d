/*
 * Deployment unit slot details for an item: an optional unit id, local and UTC slot bounds as
 * separate nullable values, scheduling switches and external self-schedule text.
 */
using System;

namespace RalreLia.Shared.Interfaces
{
	public interface IDeployUnitSlotInfo
	{
		int? DeployUnitId { get; set; }
		string DeployUnit { get; set; }
		string DuShortLocation { get; set; }
		DateTime? DeployUnitSlotStart { get; set; }
		DateTime? DeployUnitSlotEnd { get; set; }
		/// <summary>
		/// Nothing here keeps these UTC bounds in step with the local ones.
		/// </summary>
		DateTime? DeployUnitUtcSlotStart { get; set; }
		DateTime? DeployUnitUtcSlotEnd { get; set; }
		DateTime? DeployUnitStartDate { get; set; }
		bool SelfScheduleIsLocked { get; set; }
		bool AllowExpiredSelfSchedule { get; set; }
		bool IsSchedulingException { get; set; }
		string ExtSelfScheduleLink { get; set; }
		string ExtSelfScheduleStatus { get; set; }
		string ExtSelfScheduleSlotNote { get; set; }
	}
}
