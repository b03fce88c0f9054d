/*
 * Identifies a defect's parent item by title, id and module, where the ids are nullable.
 */
namespace RalreLia.Shared.Interfaces
{
	public interface IHasDefectParent
	{
		string InstanceTitle { get; set; }
		int? InstanceId { get; set; }
		int? InstanceModuleId { get; set; }
		string InstanceModule { get; set; }
	}
}
