/*
 * Builds the lists of trigger events a project module can offer, each entry carrying its own list
 * of narrower sub-options. GetEventListByModule picks a set by module type, and the shared groups
 * nest: the CoreFive group contains the CommonSix group, which contains the Common group. Any
 * MsEvent built from a ProjectEvent calls GetSubEvent from its constructor, so its SubEvents are
 * filled as it is created. GetSubEvent builds its options with the three-argument constructor,
 * which leaves SubEvents empty, so nesting stops at one level. Every sub-option list begins with
 * an entry whose Id is -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Project.Registry
{
    public static class MsEvents
    {
        /// <summary>
        /// Returns a new list with new entries on each call, so callers may change it freely. For
        /// example, Applications gets 1 NoTrigger + 2 App + 21 CoreFive = 24 entries; the four
        /// modules that take only CoreFive get 22, DeploymentUnits 19 and Defects 17.
        /// </summary>
        public static List<MsEvent> GetEventListByModule(ModuleType module)
        {
            List<MsEvent> result = new List<MsEvent>();

            // Every module's list starts with this entry. Its only sub-option is the -1
            // "NoTrigger" entry, so no "Any" entry is added to it.
            result.Add(new MsEvent(ProjectEvent.NoTrigger));

            switch (module)
            {
                case ModuleType.RalreLia:

                    // Email
                    result.Add(new MsEvent(ProjectEvent.EmailQueued, "Email Queued"));
                    result.Add(new MsEvent(ProjectEvent.EmailSent, "Email Sent"));
                    result.Add(new MsEvent(ProjectEvent.EmailReceivedPost, "Email Received"));
                    // Project
                    result.Add(new MsEvent(ProjectEvent.ProjectUserAdded, "Project User Added"));
                    // Script
                    result.Add(new MsEvent(ProjectEvent.ScriptFailed, "PowerShell Script Failed"));
                    break;

                // Order matters for display: the two App events come first, then the three
                // deploy-unit and cross-project events, then Defect and Blueprint, then the 16
                // common events.
                case ModuleType.Applications:

                    // App
                    result.AddRange(GetAppModuleEvents());
                    // Core 5
                    result.AddRange(GetCoreFiveModuleEvents());
                    break;

                // UserMigrations, Devices, Mailboxes and BespokeModule all produce the same
                // 22-entry list.
                case ModuleType.UserMigrations:

                    // Core 5
                    result.AddRange(GetCoreFiveModuleEvents());
                    break;

                case ModuleType.Devices:

                    // Core 5
                    result.AddRange(GetCoreFiveModuleEvents());
                    break;

                case ModuleType.Mailboxes:

                    // Core 5
                    result.AddRange(GetCoreFiveModuleEvents());
                    break;

                case ModuleType.BespokeModule:

                    // Core 5
                    result.AddRange(GetCoreFiveModuleEvents());
                    break;

                case ModuleType.DeploymentUnits:

                    // Common 6
                    result.AddRange(GetCommonSixModuleEvents());
                    break;

                case ModuleType.Defects:

                    // Common
                    result.AddRange(GetCommonModuleEvents());
                    break;

                case ModuleType.Tasks:

                    // Tasks are built inline rather than from the Common group, so they have no
                    // Cloned, dependency, contact, attachment, email or Excel import events.
                    result.Add(new MsEvent(ProjectEvent.Created));
                    result.Add(new MsEvent(ProjectEvent.Updated));
                    result.Add(new MsEvent(ProjectEvent.ProcessChanged));
                    result.Add(new MsEvent(ProjectEvent.TeamMemberChanged, "Team Member"));
                    result.Add(new MsEvent(ProjectEvent.SurveySignedOff, "Survey Result"));
                    result.Add(new MsEvent(ProjectEvent.TestSignedOff, "Test Sign-Off"));
                    result.Add(new MsEvent(ProjectEvent.Locked, "Lock"));
                    result.Add(new MsEvent(ProjectEvent.Archived, "Archive"));
                    result.Add(new MsEvent(ProjectEvent.FlaggedForDelete, "Flag for Delete"));
                    result.Add(new MsEvent(ProjectEvent.Deleted));

                    break;

                case ModuleType.Contacts:

                    result.Add(new MsEvent(ProjectEvent.Created));
                    result.Add(new MsEvent(ProjectEvent.Updated));
                    result.Add(new MsEvent(ProjectEvent.FlaggedForDelete, "Flag for Delete"));
                    result.Add(new MsEvent(ProjectEvent.Deleted));

                    break;

                case ModuleType.ImportData:

                    result.Add(new MsEvent(ProjectEvent.ExcelDataImported));

                    break;

                // These module types are valid but have no triggers, so they return only the
                // NoTrigger entry.
                case ModuleType.Invalid:
                case ModuleType.Dashboard:
                case ModuleType.CustomForms:
                case ModuleType.Blueprints:
                    return result;

                default:
                    // Any ModuleType value not named above throws rather than returning an empty
                    // list.
                    throw new ArgumentOutOfRangeException(nameof(module), module, null);
            }
            return result;
        }

        /// <summary>
        /// Returns the options that can narrow a trigger. For yes/no events, 1 is the positive
        /// outcome, 0 the negative and -1 is "Any". Events with no case here, such as Created, get
        /// a single "Any" entry from the check at the end.
        /// </summary>
        public static List<MsEvent> GetSubEvent(ProjectEvent projectEvent)
        {
            List<MsEvent> result = new List<MsEvent>();

            switch (projectEvent)
            {
                case ProjectEvent.Locked:
                    // Inserting at index 0 on an empty list behaves like Add. Each entry's
                    // position still keeps the -1 entry first, ahead of the entries added after
                    // it.
                    result.Insert(0, new MsEvent(-1, "Any", "Locked or Unlocked"));
                    result.Add(new MsEvent(1, "Locked", "Locked"));
                    result.Add(new MsEvent(0, "Unlocked", "Unlocked"));
                    break;

                case ProjectEvent.Archived:
                    result.Insert(0, new MsEvent(-1, "Any", "Archived or Unarchived"));
                    result.Add(new MsEvent(1, "Archived", "Archived"));
                    result.Add(new MsEvent(0, "Unarchived", "Unarchived"));
                    break;

                case ProjectEvent.FlaggedForDelete:
                    result.Insert(0, new MsEvent(-1, "Any", "Delete or Undelete"));
                    result.Add(new MsEvent(1, "FlagDelete", "Flag to Delete"));
                    result.Add(new MsEvent(0, "Undelete", "Undelete"));
                    break;

                case ProjectEvent.SurveySignedOff:
                    result.Insert(0, new MsEvent(-1, "Any", "Passed or Failed"));
                    result.Add(new MsEvent(1, "Passed", "Passed"));
                    result.Add(new MsEvent(0, "Failed", "Failed"));
                    break;

                case ProjectEvent.TestSignedOff:
                    result.Insert(0, new MsEvent(-1, "Any", "Passed or Failed"));
                    result.Add(new MsEvent(1, "Passed", "Passed"));
                    result.Add(new MsEvent(0, "Failed", "Failed"));
                    break;

                // Status lists have no -1 entry of their own, so the check below puts "Any" in
                // front. The result is Any(-1), Inactive(1) … OutOfScope(5).
                case ProjectEvent.ProcessStatusChanged:
                    result.Add(new MsEvent(1, "Inactive", "Inactive"));
                    result.Add(new MsEvent(2, "InProgress", "In Progress"));
                    result.Add(new MsEvent(3, "OnHold", "On Hold"));
                    result.Add(new MsEvent(4, "Ready", "Ready"));
                    result.Add(new MsEvent(5, "OutOfScope", "Out Of Scope"));
                    break;

                // Same pattern as the process statuses: the final check adds "Any"(-1) ahead of
                // the four codes 1 to 4.
                case ProjectEvent.AppStatusChanged:
                    result.Add(new MsEvent(1, "Accepted", "Accepted"));
                    result.Add(new MsEvent(2, "Pending", "Pending"));
                    result.Add(new MsEvent(3, "Rationalised", "Rationalised"));
                    result.Add(new MsEvent(4, "Rejected", "Rejected"));
                    break;

                case ProjectEvent.CrossProjectAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.BlueprintAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.DependencyAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.DefectAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.AttachmentAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.ContactAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                case ProjectEvent.TaskAddRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Added or Removed"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    break;

                // Moved takes code 2 and is added last, so the order is Any, Added(1), Removed(0),
                // Moved(2) rather than numeric order.
                case ProjectEvent.DeployUnitAddMoveRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Add / Move / Remove"));
                    result.Add(new MsEvent(1, "Added", "Added"));
                    result.Add(new MsEvent(0, "Removed", "Removed"));
                    result.Add(new MsEvent(2, "Moved", "Moved"));
                    break;

                case ProjectEvent.TeamMemberChanged:
                    // Add is used here instead of Insert, but the list is empty, so this -1 entry
                    // still lands at index 0 and the check below skips.
                    result.Add(new MsEvent(-1, "Any", "Any Change"));
                    result.Add(new MsEvent(1, "Me", "Assigned to me"));
                    break;

                // Unlike the yes/no events, 0 here means Set rather than a negative outcome. Codes
                // run 0 to 3 after the -1 entry.
                case ProjectEvent.DeployUnitSlotSetUpdateRemove:
                    result.Insert(0, new MsEvent(-1, "Any", "Any Change"));
                    result.Add(new MsEvent(0, "Set", "Set"));
                    result.Add(new MsEvent(1, "Updated", "Updated"));
                    result.Add(new MsEvent(2, "Removed", "Removed"));
                    result.Add(new MsEvent(3, "UserBooked", "User Booked"));
                    break;

                case ProjectEvent.NoTrigger:
                    // The -1 entry is named "NoTrigger" rather than "Any". Because an Id of -1 is
                    // present, the check below leaves it as the only option.
                    result.Insert(0, new MsEvent(-1, "NoTrigger", "No Trigger"));
                    break;
            }

            // Add an 'Any' event if the list does not already hold one
            if (result.All(x => x.Id != -1))
            {
                // Because every branch either has a -1 entry at index 0 or gets this one, callers
                // can rely on the first sub-option always being the catch-all.
                result.Insert(0, new MsEvent(-1, "Any", "Any"));
            }

            return result;
        }

        /// <summary>
        /// The 16 events shared by most modules, as a fresh list on each call. Labels are given
        /// where the enum name alone would read poorly. Entries without one take a label derived
        /// from the enum name.
        /// </summary>
        static List<MsEvent> GetCommonModuleEvents()
        {
                return new List<MsEvent>
                {
                    new MsEvent(ProjectEvent.Created),
                    new MsEvent(ProjectEvent.Updated),
                    new MsEvent(ProjectEvent.Cloned),
                    new MsEvent(ProjectEvent.ProcessChanged),
                    new MsEvent(ProjectEvent.TeamMemberChanged, "Team Member"),
                    new MsEvent(ProjectEvent.DependencyAddRemove, "Dependency"),
                    new MsEvent(ProjectEvent.SurveySignedOff, "Survey Result"),
                    new MsEvent(ProjectEvent.TestSignedOff, "Test Sign-Off"),
                    new MsEvent(ProjectEvent.ContactAddRemove, "Contact"),
                    new MsEvent(ProjectEvent.AttachmentAddRemove, "Attachment"),
                    new MsEvent(ProjectEvent.EmailReceivedPost, "Email Received"),
                    new MsEvent(ProjectEvent.Locked, "Lock"),
                    new MsEvent(ProjectEvent.Archived, "Archive"),
                    new MsEvent(ProjectEvent.FlaggedForDelete, "Flag for Delete"),
                    new MsEvent(ProjectEvent.Deleted),
                    new MsEvent(ProjectEvent.ExcelDataImported),
                };
        }

        /// <summary>
        /// Puts Defect and Blueprint ahead of the 16 common events, giving 18 entries.
        /// </summary>
        static List<MsEvent> GetCommonSixModuleEvents()
        {
            List<MsEvent> result = new List<MsEvent>
            {
                new MsEvent(ProjectEvent.DefectAddRemove, "Defect"),
                new MsEvent(ProjectEvent.BlueprintAddRemove, "Blueprint"),
            };
            result.AddRange(GetCommonModuleEvents());

            return result;
        }

        /// <summary>
        /// Puts deploy unit, deploy unit slot and cross project ahead of the 18 CommonSix entries,
        /// giving 21 entries.
        /// </summary>
        static List<MsEvent> GetCoreFiveModuleEvents()
        {
            List<MsEvent> result = new List<MsEvent>
            {
                new MsEvent(ProjectEvent.DeployUnitAddMoveRemove, "Deploy Unit"),
                new MsEvent(ProjectEvent.DeployUnitSlotSetUpdateRemove, "Deploy Unit - Slot"),
                new MsEvent(ProjectEvent.CrossProjectAddRemove, "Cross Project"),
            };
            result.AddRange(GetCommonSixModuleEvents());

            return result;
        }

        /// <summary>
        /// Both are built with the one-argument constructor, so their labels come from the enum
        /// names. AppStatusChanged gets "Any" plus four statuses, while AppSupersededBy has no case
        /// in GetSubEvent and gets only "Any".
        /// </summary>
        static List<MsEvent> GetAppModuleEvents()
        {
            return new List<MsEvent>
            {
                new MsEvent(ProjectEvent.AppSupersededBy),
                new MsEvent(ProjectEvent.AppStatusChanged),
            };
        }
    }

    /// <summary>
    /// One selectable trigger or sub-option. For top-level entries, Id is the ProjectEvent's
    /// integer value. For sub-options, it is a code that only has meaning within its parent's list,
    /// so values such as 1 repeat across parents.
    /// </summary>
    public class MsEvent
    {
        public int Id { get; set; }
        public string InternalName { get; set; }
        public string Label { get; set; }

        /// <summary>
        /// Every constructor sets this to a list, so it is never null on a newly built instance.
        /// </summary>
        public List<MsEvent> SubEvents { get; set; }

        /// <summary>
        /// Leaves Id at 0 and both names null; only SubEvents is initialised.
        /// </summary>
        public MsEvent()
        {
            SubEvents = new List<MsEvent>();
        }

        /// <summary>
        /// Used for sub-options. Its SubEvents stays empty, which is what keeps GetSubEvent from
        /// recursing.
        /// </summary>
        public MsEvent(int id, string internalName, string label)
        {
            Id = id;
            InternalName = internalName;
            Label = label;
            SubEvents = new List<MsEvent>();
        }

        /// <summary>
        /// InternalName is the enum member's name, and Label is that name passed through
        /// StringHelper.DisplayCamelCaseString. Building this entry calls GetSubEvent, so each
        /// entry gets its own sub-option list.
        /// </summary>
        public MsEvent(ProjectEvent projectEvent)
        {
            Id = (int)projectEvent;
            InternalName = projectEvent.ToString();
            Label = StringHelper.DisplayCamelCaseString(projectEvent.ToString(), false);
            SubEvents = MsEvents.GetSubEvent(projectEvent);
        }

        /// <summary>
        /// Same as the one-argument form except that the caller supplies the display label.
        /// </summary>
        public MsEvent(ProjectEvent projectEvent, string label)
        {
            Id = (int)projectEvent;
            InternalName = projectEvent.ToString();
            Label = label;
            SubEvents = MsEvents.GetSubEvent(projectEvent);
        }
    }
}
