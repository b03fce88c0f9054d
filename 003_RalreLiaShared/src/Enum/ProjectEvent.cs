/*
 * Project event triggers with fixed numbers, grouped by kind rather than in numeric order.
 */
namespace RalreLia.Shared.Enum;

public enum ProjectEvent
{
	/// <summary>
	/// NoTrigger is -1, and the numbers 14, 24 and 27 to 29 are unassigned.
	/// </summary>
	NoTrigger = -1,

	//Service:
	Created = 1,
	Updated = 2,

	Cloned = 34,

	Locked = 3,
	Archived = 4,
	Deleted = 5,
	FlaggedForDelete = 6,

	EmailQueued = 9,
	EmailSent = 8,
	/// <summary>
	/// The numbers do not follow the Pre/Post order: EmailReceivedPre is 13 and EmailReceivedPost
	/// is 7.
	/// </summary>
	EmailReceivedPre = 13,
	EmailReceivedPost = 7,
	ProjectUserAdded = 33,
	ScriptFailed = 36,

	//Process:
	ProcessChanged = 10,
	ProcessStatusChanged = 11,
	TeamMemberChanged = 12,
	BlueprintAddRemove = 15,
	DependencyAddRemove = 16,
	DefectAddRemove = 17,
	AttachmentAddRemove = 18,
	ContactAddRemove = 19,
	TaskAddRemove = 20,
	ExcelDataImported = 21,

	CrossProjectAddRemove = 35,

	// Signed off in panels
	SurveySignedOff = 22,
	TestSignedOff = 23,

	DeployUnitAddMoveRemove = 25,
	DeployUnitSlotSetUpdateRemove = 26,

	AppSupersededBy = 30,
	AppSupersededTo = 31,
	AppStatusChanged = 32,
}
