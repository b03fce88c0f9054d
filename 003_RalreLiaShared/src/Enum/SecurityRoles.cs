/*
 * Defines the permission role names as string constants and the lookups and builders that hand
 * them out. The constants are grouped into one nested static class per module, plus project-wide
 * and link groups. Switch-based lookups map a ModuleType, or an int cast to it, onto a single role
 * name or a small read or write list. Builder methods combine those lookups and constants into
 * flat lists for administrators, power users and API connectors. GetRoleNameWithProjectId adds a
 * project-id prefix to a role name, and IsValidRoleName removes that prefix before checking the
 * name against a fixed list of every known constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace RalreLia.Shared.Enum
{
    /// <summary>
    /// Static holder for all role groups and helpers. Every lookup and builder here returns role
    /// names as plain strings. IsValidRoleName compares them with exact, case-sensitive string
    /// equality, so the spelling of each constant value is its identity.
    /// </summary>
    public static class SecurityRoles
    {
        /// <summary>
        /// Marker returned by several per-module lookups when a module has no role for that action,
        /// such as Contacts for Lock or Tasks for the hidden tab. It is a static field rather than
        /// a const, so it is not a compile-time constant and cannot serve as a switch case label.
        /// IsValidRoleName does not list it, so it returns false for this text.
        /// </summary>
        public static string NoRoleExists = "NoRoleExists";

        /// <summary>
        /// Role names for the Application module, all in the form "Application-&lt;Action&gt;".
        /// Only this group defines OwnerOwnedBy and OwnerPackagedBy, and it has no
        /// InitiateMigration role, unlike the migration-style modules below.
        /// </summary>
        public static class ApplicationRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "Application-Deny"; // - Deny all visibility of any item
            /// <summary>
            /// This value is the only role in both CanReadRoles and CanWriteRoles below. Through
            /// GetEditAllModulesRoles it also appears in both the admin list and the power-user
            /// list.
            /// </summary>
            public const string Edit = "Application-Edit"; // - View and modify all items
            public const string ReadOnly = "Application-ReadOnly"; // - View all items
            /// <summary>
            /// Not part of CanReadRoles. A module's MyOnly role is handed out one at a time through
            /// GetMyOnlyRole, and no builder in this class includes it.
            /// </summary>
            public const string MyOnly = "Application-MyOnly"; // - View only items you own, are delegated to or owner of
            /// <summary>
            /// Returned by GetCreateRole(Applications) and collected by GetAllCreateModuleItemRoles
            /// into the power-user list.
            /// </summary>
            public const string Create = "Application-Create"; // - Create new items
            /// <summary>
            /// Returned by GetLockRole and collected by GetAllLockModuleItemRoles into the
            /// power-user list.
            /// </summary>
            public const string Lock = "Application-Lock"; // - Lock and unlock items
            public const string Archive = "Application-Archive"; // - Archive and unarchive items
            public const string Delete = "Application-Delete"; // - Delete items
            /// <summary>
            /// Returned by GetImporterRole and collected by GetAllModuleItemImporterRoles into the
            /// power-user list.
            /// </summary>
            public const string Importer = "Application-Importer"; // - ETL Import data
            /// <summary>
            /// No builder list contains this role. It is reached only through
            /// GetDisableContextMenuRole and recognised by IsValidRoleName.
            /// </summary>
            public const string DisableContextMenu = "Application-DisableContextMenu"; // - Disable the context menu on items
            /// <summary>
            /// Collected by GetAllRunCustomActionRoles and returned by GetCustomActionRole.
            /// </summary>
            public const string RunCustomActions = "Application-RunCustomActions"; // - Run the Element/User actions
            /// <summary>
            /// Collected by GetAllCanEmailRoles and returned by GetSendEmailRole(Applications).
            /// </summary>
            public const string SendEmails = "Application-SendEmails"; // - Permission to send emails from this module
            /// <summary>
            /// No builder list contains this role. It is reached only through
            /// GetHiddenTabAccessRole and IsValidRoleName.
            /// </summary>
            public const string ViewHiddenTab = "Application-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access

            /// <summary>
            /// Of the owner roles, only OwnerAssignedTo is gathered into the power-user list,
            /// through GetAllAssignToRoles. The delegate roles below are referenced in this class
            /// only by IsValidRoleName.
            /// </summary>
            public const string OwnerAssignedTo = "Application-OwnerAssignedTo"; // - Can be owner assigned to from UI
            /// <summary>
            /// OwnerOwnedBy and OwnerPackagedBy exist only in the Application group.
            /// IsValidRoleName checks them only here.
            /// </summary>
            public const string OwnerOwnedBy = "Application-OwnerOwnedBy"; // - Can be owner owned by from UI
            public const string OwnerPackagedBy = "Application-OwnerPackagedBy"; // - Can be owner packaged by from UI
            public const string OwnerDelegateTo1 = "Application-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "Application-OwnerDelegateTo2"; // - Can be owner delegate from UI
            
            /// <summary>
            /// Part of GetAdminRoles. GetModuleConfigRoleName(Applications) returns the same text
            /// as a literal, so the two must stay identical if this value ever changes.
            /// </summary>
            public const string Configuration = "Application-Configuration"; // - Edit this modules configuration

            /// <summary>
            /// Builds a new list on every call, so a caller that mutates the result does not affect
            /// other callers. The order is Edit then ReadOnly, giving ["Application-Edit",
            /// "Application-ReadOnly"].
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            /// <summary>
            /// A single-entry list holding Edit. GetWriteRoles, GetAllWriteRoles and
            /// GetEditAllModulesRoles all draw on it.
            /// </summary>
            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the UserMigration module. It has the same core set as Application plus
        /// InitiateMigration, and no OwnerOwnedBy or OwnerPackagedBy.
        /// </summary>
        public static class UserMigrationRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "UserMigration-Deny"; // - Deny all visibility of any item
            public const string Edit = "UserMigration-Edit"; // - View and modify all items
            public const string ReadOnly = "UserMigration-ReadOnly"; // - View all items
            public const string MyOnly = "UserMigration-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "UserMigration-Create"; // - Create new items
            public const string Lock = "UserMigration-Lock"; // - Lock and unlock items
            public const string Archive = "UserMigration-Archive"; // - Archive and unarchive items
            public const string Delete = "UserMigration-Delete"; // - Delete items
            public const string Importer = "UserMigration-Importer"; // - ETL Import data
            public const string DisableContextMenu = "UserMigration-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "UserMigration-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "UserMigration-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "UserMigration-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            /// <summary>
            /// No lookup method in this class returns this role. Within this class it is referenced
            /// only by IsValidRoleName.
            /// </summary>
            public const string InitiateMigration = "UserMigration-InitiateMigration";
            
            public const string OwnerAssignedTo = "UserMigration-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "UserMigration-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "UserMigration-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "UserMigration-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns a new two-entry list, ["UserMigration-Edit", "UserMigration-ReadOnly"],
            /// which ModuleRoles adds as its third and fourth entries.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            /// <summary>
            /// A single Edit entry, used by GetWriteRoles(UserMigrations) and by both all-modules
            /// write builders.
            /// </summary>
            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the Device module. The constant set mirrors UserMigrationRoles with the
        /// "Device-" prefix.
        /// </summary>
        public static class DeviceRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "Device-Deny"; // - Deny all visibility of any item
            public const string Edit = "Device-Edit"; // - View and modify all items
            public const string ReadOnly = "Device-ReadOnly"; // - View all items
            public const string MyOnly = "Device-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "Device-Create"; // - Create new items
            public const string Lock = "Device-Lock"; // - Lock and unlock items
            public const string Archive = "Device-Archive"; // - Archive and unarchive items
            public const string Delete = "Device-Delete"; // - Delete items
            public const string Importer = "Device-Importer"; // - ETL Import data
            public const string DisableContextMenu = "Device-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "Device-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "Device-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "Device-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            /// <summary>
            /// Like the UserMigration one, this is referenced in this class only by
            /// IsValidRoleName.
            /// </summary>
            public const string InitiateMigration = "Device-InitiateMigration";
            
            public const string OwnerAssignedTo = "Device-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "Device-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "Device-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "Device-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns ["Device-Edit", "Device-ReadOnly"] as a new list on each call.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the DeploymentUnit module. The set mirrors DeviceRoles and adds three
        /// slot-related roles at the end of the class.
        /// </summary>
        public static class DeploymentUnitRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "DeploymentUnit-Deny"; // - Deny all visibility of any item
            public const string Edit = "DeploymentUnit-Edit"; // - View and modify all items
            public const string ReadOnly = "DeploymentUnit-ReadOnly"; // - View all items
            public const string MyOnly = "DeploymentUnit-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "DeploymentUnit-Create"; // - Create new items
            public const string Lock = "DeploymentUnit-Lock"; // - Lock and unlock items
            public const string Archive = "DeploymentUnit-Archive"; // - Archive and unarchive items
            public const string Delete = "DeploymentUnit-Delete"; // - Delete items
            public const string Importer = "DeploymentUnit-Importer"; // - ETL Import data
            public const string DisableContextMenu = "DeploymentUnit-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "DeploymentUnit-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "DeploymentUnit-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "DeploymentUnit-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            public const string InitiateMigration = "DeploymentUnit-InitiateMigration";
            
            public const string OwnerAssignedTo = "DeploymentUnit-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "DeploymentUnit-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "DeploymentUnit-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "DeploymentUnit-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Added directly by GetPowerUserRoles and recognised by IsValidRoleName. No per-module
            /// lookup returns it.
            /// </summary>
            public const string PopulateDeploymentUnits = "DeploymentUnit-PopulateDeploymentUnits"; //Change Topology Screen - Populate Slots Button
            /// <summary>
            /// Like PopulateDeploymentUnits, this is granted only through the power-user list and
            /// never through a lookup.
            /// </summary>
            public const string CustomiseSchedulingSlots = "DeploymentUnit-CustomiseSchedulingSlots"; //Enable double clicking on a slot and change it to show 'Scheduling' is allowed to enable users to ONLY book in a migration but not add/edit/remove slots from the topology. 
            /// <summary>
            /// Also added directly by GetPowerUserRoles. Apart from that, only IsValidRoleName
            /// refers to it.
            /// </summary>
            public const string UpdateMigrationSlot = "DeploymentUnit-UpdateMigrationSlot";
            /// <summary>
            /// Returns ["DeploymentUnit-Edit", "DeploymentUnit-ReadOnly"]. The three slot roles
            /// above are not part of read or write access.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the Mailbox module, with the same constant set as DeviceRoles and a
        /// "Mailbox-" prefix.
        /// </summary>
        public static class MailboxRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "Mailbox-Deny"; // - Deny all visibility of any item
            public const string Edit = "Mailbox-Edit"; // - View and modify all items
            public const string ReadOnly = "Mailbox-ReadOnly"; // - View all items
            public const string MyOnly = "Mailbox-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "Mailbox-Create"; // - Create new items
            public const string Lock = "Mailbox-Lock"; // - Lock and unlock items
            public const string Archive = "Mailbox-Archive"; // - Archive and unarchive items
            public const string Delete = "Mailbox-Delete"; // - Delete items
            public const string Importer = "Mailbox-Importer"; // - ETL Import data
            public const string DisableContextMenu = "Mailbox-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "Mailbox-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "Mailbox-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "Mailbox-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            public const string InitiateMigration = "Mailbox-InitiateMigration";
            
            public const string OwnerAssignedTo = "Mailbox-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "Mailbox-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "Mailbox-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "Mailbox-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns ["Mailbox-Edit", "Mailbox-ReadOnly"] as a fresh list.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the BespokeModule module, again the DeviceRoles set with a
        /// "BespokeModule-" prefix.
        /// </summary>
        public static class BespokeModuleRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "BespokeModule-Deny"; // - Deny all visibility of any item
            public const string Edit = "BespokeModule-Edit"; // - View and modify all items
            public const string ReadOnly = "BespokeModule-ReadOnly"; // - View all items
            public const string MyOnly = "BespokeModule-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "BespokeModule-Create"; // - Create new items
            public const string Lock = "BespokeModule-Lock"; // - Lock and unlock items
            public const string Archive = "BespokeModule-Archive"; // - Archive and unarchive items
            public const string Delete = "BespokeModule-Delete"; // - Delete items
            public const string Importer = "BespokeModule-Importer"; // - ETL Import data
            public const string DisableContextMenu = "BespokeModule-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "BespokeModule-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "BespokeModule-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "BespokeModule-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            public const string InitiateMigration = "BespokeModule-InitiateMigration";
            
            public const string OwnerAssignedTo = "BespokeModule-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "BespokeModule-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "BespokeModule-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "BespokeModule-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns ["BespokeModule-Edit", "BespokeModule-ReadOnly"] as a fresh list.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the Defect module. Like Application it has the core set and three owner
        /// roles, but no InitiateMigration.
        /// </summary>
        public static class DefectRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "Defect-Deny"; // - Deny all visibility of any item
            public const string Edit = "Defect-Edit"; // - View and modify all items
            public const string ReadOnly = "Defect-ReadOnly"; // - View all items
            public const string MyOnly = "Defect-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "Defect-Create"; // - Create new items
            public const string Lock = "Defect-Lock"; // - Lock and unlock items
            public const string Archive = "Defect-Archive"; // - Archive and unarchive items
            public const string Delete = "Defect-Delete"; // - Delete items
            public const string Importer = "Defect-Importer"; // - ETL Import data
            public const string DisableContextMenu = "Defect-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "Defect-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "Defect-SendEmails"; // - Permission to send emails from this module
            public const string ViewHiddenTab = "Defect-ViewHiddenTab"; // - Permission to view the hidden Audit tabs accessable for authorised users or users with read-only access
            
            public const string OwnerAssignedTo = "Defect-OwnerAssignedTo"; // - Can be owner assigned to from UI
            public const string OwnerDelegateTo1 = "Defect-OwnerDelegateTo1"; // - Can be owner delegate from UI
            public const string OwnerDelegateTo2 = "Defect-OwnerDelegateTo2"; // - Can be owner delegate from UI
            public const string Configuration = "Defect-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns ["Defect-Edit", "Defect-ReadOnly"], which ModuleRoles adds as its thirteenth
            /// and fourteenth entries.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for the Task module, with a smaller set. There is no ViewHiddenTab,
        /// InitiateMigration or delegate role, so GetHiddenTabAccessRole returns NoRoleExists for
        /// Tasks.
        /// </summary>
        public static class TaskRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Deny = "Task-Deny"; // - Deny all visibility of any item
            public const string Edit = "Task-Edit"; // - View and modify all items
            public const string ReadOnly = "Task-ReadOnly"; // - View all items
            public const string MyOnly = "Task-MyOnly"; // - View only items you own, are delegated to or owner of
            public const string Create = "Task-Create"; // - Create new items
            public const string Lock = "Task-Lock"; // - Lock and unlock items
            public const string Archive = "Task-Archive"; // - Archive and unarchive items
            public const string Delete = "Task-Delete"; // - Delete items
            public const string Importer = "Task-Importer"; // - ETL Import data
            public const string DisableContextMenu = " Task-DisableContextMenu"; // - Disable the context menu on items
            public const string RunCustomActions = "Task-RunCustomActions"; // - Run the Element/User actions
            public const string SendEmails = "Task-SendEmails"; // - Permission to send emails from this module
            
            /// <summary>
            /// The only owner role for Tasks. GetAllAssignToRoles lists it last.
            /// </summary>
            public const string OwnerAssignedTo = "Task-OwnerAssignedTo"; // - Can be owner assigned to from UI
            /// <summary>
            /// GetModuleConfigRoleName(Tasks) returns the same literal text, and GetAdminRoles
            /// includes this constant.
            /// </summary>
            public const string Configuration = "Task-Configuration"; // - Edit this modules configuration
            
            /// <summary>
            /// Returns ["Task-Edit", "Task-ReadOnly"], the last two entries of ModuleRoles.
            /// </summary>
            public static List<string> CanReadRoles()
            {
                return new List<string> { Edit, ReadOnly };
            }

            public static List<string> CanWriteRoles()
            {
                return new List<string> { Edit };
            }
        }

        /// <summary>
        /// Role names for Contacts, limited to four action roles. Lookups that need any other
        /// action return NoRoleExists for Contacts, and GetMyOnlyRole returns an empty string.
        /// </summary>
        public static class ContactRoles
        {
            // Core module item permissions available to all modules (remember to add to the method below)
            public const string Create = "Contact-Create"; // - Create new items
            public const string Edit = "Contact-Edit"; // - View and modify all items
            public const string Delete = "Contact-Delete"; // - Delete items
            public const string Importer = "Contact-Importer"; // - ETL Import data
            
            public static List<string> CanReadRoles()
            {
                // Read access to contacts is project membership, so any holder of Project-Member
                // is a reader. ModuleRoles does not include this list, so project-wide read roles
                // never contain Project-Member.
                return new List<string> { ProjectRoles.Member };
            }

            public static List<string> CanWriteRoles()
            {
                // Contact-Edit is returned here and also lands in GetEditAllModulesRoles. Through
                // that it reaches both the admin and power-user lists, but not GetAllWriteRoles.
                return new List<string> { Edit };
            }
        }
        
        /// <summary>
        /// The only non-static type in the class. Every new instance rebuilds its list from the
        /// per-module CanReadRoles methods, so two instances never share a list.
        /// </summary>
        public class ModuleRoles
        {
            /// <summary>
            /// After construction it holds 16 names, the Edit and ReadOnly pair of each of the
            /// eight modules added below. The setter is public, so a holder of an instance may
            /// replace the list.
            /// </summary>
            public List<string> CanReadRoles { get; set; }
            
            public ModuleRoles()
            {
                // Filled in module order. GetReadRoles for RalreLia returns this list as
                // is, so the order below is the order callers see.
                CanReadRoles = new List<string>();

                CanReadRoles.AddRange(ApplicationRoles.CanReadRoles());
                CanReadRoles.AddRange(UserMigrationRoles.CanReadRoles());
                CanReadRoles.AddRange(DeviceRoles.CanReadRoles());
                CanReadRoles.AddRange(DeploymentUnitRoles.CanReadRoles());
                CanReadRoles.AddRange(MailboxRoles.CanReadRoles());
                CanReadRoles.AddRange(BespokeModuleRoles.CanReadRoles());
                CanReadRoles.AddRange(DefectRoles.CanReadRoles());
                // Contacts has no line here. A new module needs its own AddRange in this
                // constructor to count toward project-wide read access.
                CanReadRoles.AddRange(TaskRoles.CanReadRoles());
            }
        }
        
        /// <summary>
        /// Ten fixed names, "CustomPermission-1" to "CustomPermission-10". Within this class only
        /// IsValidRoleName refers to them, and no builder list grants them.
        /// </summary>
        public static class CustomPermissions
        {
            public const string CustomPermission1 = "CustomPermission-1";
            public const string CustomPermission2 = "CustomPermission-2";
            public const string CustomPermission3 = "CustomPermission-3";
            public const string CustomPermission4 = "CustomPermission-4";
            public const string CustomPermission5 = "CustomPermission-5";
            public const string CustomPermission6 = "CustomPermission-6";
            public const string CustomPermission7 = "CustomPermission-7";
            public const string CustomPermission8 = "CustomPermission-8";
            public const string CustomPermission9 = "CustomPermission-9";
            public const string CustomPermission10 = "CustomPermission-10";
        }


        /// <summary>
        /// Builds the administrator role list as a new list on every call.
        /// </summary>
        public static List<string> GetAdminRoles()
        {
            // The final list holds 56 explicit names followed by the 9 Edit roles from
            // GetEditAllModulesRoles, 65 in all. The explicit names are 47 project roles, then the
            // Configuration role of the eight modules and of Link.
            var roles = new List<string>();

            // Admin Roles
            roles.AddRange(new List<string>
            {
                ProjectRoles.Member,
                ProjectRoles.RunScriptsAs,
                ProjectRoles.ManageAdminUIAccess,
                ProjectRoles.ManageGlobalConfiguration,
                ProjectRoles.ManageSoftwareUpdates,
                ProjectRoles.ManageSoftwareLicense,
                ProjectRoles.SendEmails,
                ProjectRoles.EmailsViewQueue,
                ProjectRoles.EmailsEditQueue,
                
                ProjectRoles.ManageProjectConfiguration,
                ProjectRoles.ManageProjectContacts,
                ProjectRoles.ManageProjectScripts,
                ProjectRoles.ManageProjectScheduledTasks,
                ProjectRoles.ManageProjectBlueprints,
                ProjectRoles.ManageProjectExtensions,
                ProjectRoles.ManageProjectExtEsmPlans,
                ProjectRoles.ManageProjectExtPlugins,
                ProjectRoles.ManageProjectExtConnectors,
                ProjectRoles.ManageProjectExtConnectorsUI,
                ProjectRoles.ManageProjectExtCustomSettings,
                ProjectRoles.ManageProjectMicroUpdateService,
                ProjectRoles.ManageProjectResources,
                
                ProjectRoles.ManageModuleTabsDetailsMenuItems,
                ProjectRoles.ManageModuleWorkflow,
                ProjectRoles.ManagePortalWrappers,
                ProjectRoles.ManagePortalWrappersDelete,
                ProjectRoles.ManagePortalConfiguration,
                ProjectRoles.ManagePortalPages,
                ProjectRoles.ManagePortalPagesDelete,
                ProjectRoles.ManageModuleSurveys,
                ProjectRoles.ManageModuleSurveysDelete,
                ProjectRoles.ManageModuleTestTypes,
                ProjectRoles.ManageModuleTestTypesDelete,
                ProjectRoles.ManagePortalDataminingReports,
                ProjectRoles.ManagePortalDashboards,
                ProjectRoles.ManageModuleCustomForms,
                ProjectRoles.ManageModuleEmailTemplates,
                ProjectRoles.ManageModuleUiButtons,
                
                ProjectRoles.ManageUserAccounts,
                ProjectRoles.QueryUserAccounts,
                ProjectRoles.ApiElevated,
                ProjectRoles.ManageUserAccountsRoleGroups,
                ProjectRoles.ManageUserAccountsBlueprintRules,
                
                ProjectRoles.EndPointReportDatamining,
                ProjectRoles.EndPointReportProjection,
                ProjectRoles.EndPointReportBlueprintReadiness,
                ProjectRoles.EndPointReportHistory,

                ApplicationRoles.Configuration,
                UserMigrationRoles.Configuration,
                DeviceRoles.Configuration,
                DeploymentUnitRoles.Configuration,
                MailboxRoles.Configuration,
                BespokeModuleRoles.Configuration,
                DefectRoles.Configuration,
                LinkRoles.Configuration,
                TaskRoles.Configuration
            });

            // Edit All Module Items
            roles.AddRange(GetEditAllModulesRoles());

            // Admin gets configuration and edit roles but no per-module Create, Delete, Archive,
            // Lock or Importer roles. Project roles absent from this list include
            // ManageOwnSubscriptions, the three CrossProject roles and both Restrict-DMR roles.
            return roles;
        }

        /// <summary>
        /// Maps a module to the text of its Configuration role. For example, Devices yields
        /// "Device-Configuration". Contacts, Link and RalreLia have no case.
        /// </summary>
        public static string GetModuleConfigRoleName(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return "Application-Configuration";
                case ModuleType.UserMigrations:
                    return "UserMigration-Configuration";
                case ModuleType.Devices:
                    return "Device-Configuration";
                case ModuleType.Mailboxes:
                    return "Mailbox-Configuration";
                case ModuleType.BespokeModule:
                    return "BespokeModule-Configuration";
                case ModuleType.DeploymentUnits:
                    return "DeploymentUnit-Configuration";
                case ModuleType.Defects:
                    return "Defect-Configuration";
                case ModuleType.Tasks:
                    return "Task-Configuration";
                default:
                    // Unmatched modules, including any int cast to ModuleType without a member,
                    // get "Invalid" rather than an exception as in the other lookups.
                    // IsValidRoleName returns false for "Invalid".
                    return "Invalid";
            }
        }
        
        /// <summary>
        /// E.g. User can 'Create' a Application, those who can 'Read' fully have ReadOnly or Edit
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static List<string> GetReadRoles(int moduleId)
        {
            // A cast from int to an enum never fails in C#, so an id with no matching member is
            // passed on and reaches the default branch, which throws NotImplementedException.
            return GetReadRoles((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the roles that grant full read access. For example, Devices yields
        /// ["Device-Edit", "Device-ReadOnly"]. Contacts yields ["Project-Member"], and RalreLia
        /// yields the 16-entry ModuleRoles list.
        /// </summary>
        public static List<string> GetReadRoles(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.RalreLia:
                    // A new ModuleRoles instance is built per call, so each caller receives a
                    // separate list and changes to it are not seen elsewhere.
                    return new ModuleRoles().CanReadRoles;
                case ModuleType.Applications:
                    return ApplicationRoles.CanReadRoles();
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.CanReadRoles();
                case ModuleType.Devices:
                    return DeviceRoles.CanReadRoles();
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.CanReadRoles();
                case ModuleType.Mailboxes:
                    return MailboxRoles.CanReadRoles();
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.CanReadRoles();
                case ModuleType.Defects:
                    return DefectRoles.CanReadRoles();
                case ModuleType.Contacts:
                    return ContactRoles.CanReadRoles();
                case ModuleType.Tasks:
                    return TaskRoles.CanReadRoles();
                default:
                    // Thrown for any module without a case, including an out-of-range id coming
                    // from the int overload.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// E.g User can 'Create' a Application, those who can 'Write' fully have Edit
        /// </summary>
        /// <param name="moduleId"></param>
        /// <returns></returns>
        public static List<string> GetWriteRoles(int moduleId)
        {
            // Same int-to-enum cast as GetReadRoles. The result depends only on which switch case
            // the cast value matches.
            return GetWriteRoles((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the roles that grant full write access. For every module it is the single Edit
        /// role, for example ["Mailbox-Edit"]. RalreLia instead maps to the project configuration
        /// role.
        /// </summary>
        public static List<string> GetWriteRoles(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.CanWriteRoles();
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.CanWriteRoles();
                case ModuleType.Devices:
                    return DeviceRoles.CanWriteRoles();
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.CanWriteRoles();
                case ModuleType.Mailboxes:
                    return MailboxRoles.CanWriteRoles();
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.CanWriteRoles();
                case ModuleType.Defects:
                    return DefectRoles.CanWriteRoles();
                case ModuleType.Contacts:
                    return ContactRoles.CanWriteRoles();
                case ModuleType.Tasks:
                    return TaskRoles.CanWriteRoles();
                case ModuleType.RalreLia:
                    // Project-wide write access is Manage-Project-Configuration rather than an
                    // Edit role, because the RalreLia project has no module group of its own.
                    return new List<string> { ProjectRoles.ManageProjectConfiguration };
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Concatenates the write roles of six modules in the order Applications, UserMigrations,
        /// Devices, Mailboxes, BespokeModule, DeploymentUnits. That gives 6 names. Defect, Task and
        /// Contact Edit roles are not included here but are included by GetEditAllModulesRoles.
        /// </summary>
        public static List<string> GetAllWriteRoles()
        {
            var roles = new List<string>();
            roles.AddRange(GetWriteRoles(ModuleType.Applications));
            roles.AddRange(GetWriteRoles(ModuleType.UserMigrations));
            roles.AddRange(GetWriteRoles(ModuleType.Devices));
            roles.AddRange(GetWriteRoles(ModuleType.Mailboxes));
            roles.AddRange(GetWriteRoles(ModuleType.BespokeModule));
            roles.AddRange(GetWriteRoles(ModuleType.DeploymentUnits));

            return roles;
        }

        public static string GetCreateRole(int moduleId)
        {
            // Casts the id and delegates, so ids without a matching case throw from the enum
            // overload.
            return GetCreateRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Every handled module, Contacts included, has a real Create constant, so this lookup
        /// never returns NoRoleExists. RalreLia and unhandled values throw.
        /// </summary>
        public static string GetCreateRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.Create;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.Create;
                case ModuleType.Devices:
                    return DeviceRoles.Create;
                case ModuleType.Mailboxes:
                    return MailboxRoles.Create;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.Create;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.Create;
                case ModuleType.Defects:
                    return DefectRoles.Create;
                case ModuleType.Contacts:
                    return ContactRoles.Create;
                case ModuleType.Tasks:
                    return TaskRoles.Create;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetMyOnlyRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload below.
            return GetMyOnlyRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the module's MyOnly role. Contacts has none and gets an empty string instead of
        /// the NoRoleExists marker, so a caller testing for NoRoleExists does not match the
        /// Contacts result.
        /// </summary>
        public static string GetMyOnlyRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.MyOnly;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.MyOnly;
                case ModuleType.Devices:
                    return DeviceRoles.MyOnly;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.MyOnly;
                case ModuleType.Mailboxes:
                    return MailboxRoles.MyOnly;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.MyOnly;
                case ModuleType.Defects:
                    return DefectRoles.MyOnly;
                case ModuleType.Tasks:
                    return TaskRoles.MyOnly;
                case ModuleType.Contacts:
                    return "";
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetDisableContextMenuRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetDisableContextMenuRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the module's DisableContextMenu role. Contacts yields NoRoleExists, and RalreLia
        /// and unhandled values throw.
        /// </summary>
        public static string GetDisableContextMenuRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.DisableContextMenu;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.DisableContextMenu;
                case ModuleType.Devices:
                    return DeviceRoles.DisableContextMenu;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.DisableContextMenu;
                case ModuleType.Mailboxes:
                    return MailboxRoles.DisableContextMenu;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.DisableContextMenu;
                case ModuleType.Defects:
                    return DefectRoles.DisableContextMenu;
                case ModuleType.Tasks:
                    return TaskRoles.DisableContextMenu;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetSendEmailRole(int moduleId)
        {
            // Casts the id and delegates. An id equal to the RalreLia member is accepted here.
            return GetSendEmailRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Only this lookup and GetWriteRoles/GetReadRoles accept the project-wide RalreLia
        /// value. The other per-module lookups throw for it.
        /// </summary>
        public static string GetSendEmailRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.SendEmails;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.SendEmails;
                case ModuleType.Devices:
                    return DeviceRoles.SendEmails;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.SendEmails;
                case ModuleType.Mailboxes:
                    return MailboxRoles.SendEmails;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.SendEmails;
                case ModuleType.Defects:
                    return DefectRoles.SendEmails;
                case ModuleType.Tasks:
                    return TaskRoles.SendEmails;
                case ModuleType.RalreLia:
                    // Project-wide email permission is Project-Email-SendEmails, the same value
                    // GetAllCanEmailRoles appends at its end.
                    return ProjectRoles.SendEmails;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetCustomActionRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetCustomActionRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the RunCustomActions role for eight modules. Contacts yields NoRoleExists, and
        /// RalreLia and unhandled values throw.
        /// </summary>
        public static string GetCustomActionRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.RunCustomActions;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.RunCustomActions;
                case ModuleType.Devices:
                    return DeviceRoles.RunCustomActions;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.RunCustomActions;
                case ModuleType.Mailboxes:
                    return MailboxRoles.RunCustomActions;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.RunCustomActions;
                case ModuleType.Defects:
                    return DefectRoles.RunCustomActions;
                case ModuleType.Tasks:
                    return TaskRoles.RunCustomActions;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetLockRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetLockRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the Lock role. Contacts yields NoRoleExists, which is why
        /// GetAllLockModuleItemRoles lists only eight modules.
        /// </summary>
        public static string GetLockRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.Lock;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.Lock;
                case ModuleType.Devices:
                    return DeviceRoles.Lock;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.Lock;
                case ModuleType.Mailboxes:
                    return MailboxRoles.Lock;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.Lock;
                case ModuleType.Defects:
                    return DefectRoles.Lock;
                case ModuleType.Tasks:
                    return TaskRoles.Lock;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetArchiveRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetArchiveRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the Archive role. Contacts yields NoRoleExists, and that marker text therefore
        /// ends up in GetAllArchiveModuleItemRoles.
        /// </summary>
        public static string GetArchiveRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.Archive;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.Archive;
                case ModuleType.Devices:
                    return DeviceRoles.Archive;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.Archive;
                case ModuleType.Mailboxes:
                    return MailboxRoles.Archive;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.Archive;
                case ModuleType.Defects:
                    return DefectRoles.Archive;
                case ModuleType.Tasks:
                    return TaskRoles.Archive;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetDeleteRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetDeleteRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the Delete role. All nine handled modules, Contacts included, have a real
        /// constant here.
        /// </summary>
        public static string GetDeleteRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.Delete;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.Delete;
                case ModuleType.Devices:
                    return DeviceRoles.Delete;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.Delete;
                case ModuleType.Mailboxes:
                    return MailboxRoles.Delete;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.Delete;
                case ModuleType.Defects:
                    return DefectRoles.Delete;
                case ModuleType.Tasks:
                    return TaskRoles.Delete;
                case ModuleType.Contacts:
                    return ContactRoles.Delete;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetHiddenTabAccessRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetHiddenTabAccessRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the ViewHiddenTab role for seven modules. Tasks and Contacts define none and
        /// both yield NoRoleExists.
        /// </summary>
        public static string GetHiddenTabAccessRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.ViewHiddenTab;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.ViewHiddenTab;
                case ModuleType.Devices:
                    return DeviceRoles.ViewHiddenTab;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.ViewHiddenTab;
                case ModuleType.Mailboxes:
                    return MailboxRoles.ViewHiddenTab;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.ViewHiddenTab;
                case ModuleType.Defects:
                    return DefectRoles.ViewHiddenTab;
                case ModuleType.Tasks:
                    return NoRoleExists;
                case ModuleType.Contacts:
                    return NoRoleExists;
                default:
                    throw new NotImplementedException();
            }
        }
        
        public static string GetImporterRole(int moduleId)
        {
            // Casts the id and delegates to the enum overload.
            return GetImporterRole((ModuleType)moduleId);
        }
        
        /// <summary>
        /// Returns the Importer role. All nine handled modules have one, Contacts included, so no
        /// marker is returned.
        /// </summary>
        public static string GetImporterRole(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.Applications:
                    return ApplicationRoles.Importer;
                case ModuleType.UserMigrations:
                    return UserMigrationRoles.Importer;
                case ModuleType.Devices:
                    return DeviceRoles.Importer;
                case ModuleType.DeploymentUnits:
                    return DeploymentUnitRoles.Importer;
                case ModuleType.Mailboxes:
                    return MailboxRoles.Importer;
                case ModuleType.BespokeModule:
                    return BespokeModuleRoles.Importer;
                case ModuleType.Defects:
                    return DefectRoles.Importer;
                case ModuleType.Tasks:
                    return TaskRoles.Importer;
                case ModuleType.Contacts:
                    return ContactRoles.Importer;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the API connector list as the power-user list plus eleven project-level roles.
        /// </summary>
        public static List<string> GetApiConnectorsRoles()
        {
            // GetPowerUserRoles builds a new list each call, so the Add calls below change only
            // this caller's copy.
            var roles = GetPowerUserRoles();
            // Project-Member is already in the power-user list, so it occurs twice in the result.
            // Nothing here removes duplicates.
            roles.Add( ProjectRoles.Member );
            roles.Add( ProjectRoles.RunScriptsAs );
            roles.Add( ProjectRoles.ManageModuleCustomForms );
            roles.Add( ProjectRoles.ManageProjectExtensions );
            roles.Add( ProjectRoles.ManageProjectExtPlugins );
            roles.Add( ProjectRoles.ManageProjectBlueprints );
            roles.Add( ProjectRoles.QueryUserAccounts );
            roles.Add( ProjectRoles.ApiElevated );
            // Among the builders in this class, only this list grants the two CrossProject asset
            // roles.
            roles.Add( ProjectRoles.CrossProjectShareAsset );
            roles.Add( ProjectRoles.CrossProjectRemoveAsset );
            roles.Add( ProjectRoles.EndPointReportDatamining ); // Can modifcy Datamining Export defintions - and start jobs etc.
            
            return roles;
        }
        
        /// <summary>
        /// Builds the power-user list as a new list on every call. Entries are appended in the
        /// order of the calls below.
        /// </summary>
        public static List<string> GetPowerUserRoles()
        {
            // The result has 91 entries. These are 9 edit, 9 create, 9 archive, 9 delete, 8 lock,
            // 10 importer, 8 assign-to, 5 link, 9 email and 8 custom-action roles, plus 3
            // deployment-unit roles and 4 project roles. Link-Importer appears twice, once from
            // the importer list and once from the link list.
            var roles = new List<string>();

            // Edit All Modules Roles
            roles.AddRange(GetEditAllModulesRoles());
            
            // Create All Module Items Roles
            roles.AddRange(GetAllCreateModuleItemRoles());
            
            // Archive All Module Items Roles
            roles.AddRange(GetAllArchiveModuleItemRoles());
            
            // Delete All Module Items Roles
            roles.AddRange(GetAllDeleteModuleItemRoles());
            
            // Lock All Module Items Roles
            roles.AddRange(GetAllLockModuleItemRoles());
            
            // ETL Import All Module Items Roles
            roles.AddRange(GetAllModuleItemImporterRoles());
            
            // Assign To All Modules Roles
            roles.AddRange(GetAllAssignToRoles());
            
            // Linking Roles
            roles.AddRange(GetAllLinkRoles());

            //Mail
            roles.AddRange(GetAllCanEmailRoles());

            //Can run Custom actions
            roles.AddRange(GetAllRunCustomActionRoles());
            
            // These three slot roles are granted only through this list. No lookup returns them.
            roles.Add(DeploymentUnitRoles.CustomiseSchedulingSlots); //Allow changing the topology slot
            roles.Add(DeploymentUnitRoles.UpdateMigrationSlot); //Allow updating the migration slot
            roles.Add(DeploymentUnitRoles.PopulateDeploymentUnits); //Allow populating the Topology Stream

            // Other Roles:
            roles.Add(ProjectRoles.Member); // Can login to the project and can access the RalreLia project
            // Of the builders in this class, only this list grants ManageOwnSubscriptions. The
            // admin list does not contain it.
            roles.Add(ProjectRoles.ManageOwnSubscriptions); // Can manage own alert subscriptions
            roles.Add(ProjectRoles.EmailsViewQueue);   // Back end access to view the email queue
            roles.Add(ProjectRoles.EmailsEditQueue);    // Back end access to edit the email queue

            return roles;
        }

        #region Helper Methods

        /// <summary>
        /// The edit all modules roles are the 'write' roles for all modules
        /// </summary>
        /// <returns></returns>
        public static List<string> GetEditAllModulesRoles()
        {
            // Collects the single write role of nine modules. For each module that is its Edit
            // role, for example "Defect-Edit" and "Contact-Edit", giving 9 names.
            var roles = new List<string>();
            
            // The order here places DeploymentUnits before Mailboxes, unlike GetAllWriteRoles.
            roles.AddRange(GetWriteRoles(ModuleType.Applications));
            roles.AddRange(GetWriteRoles(ModuleType.UserMigrations));
            roles.AddRange(GetWriteRoles(ModuleType.Devices));
            roles.AddRange(GetWriteRoles(ModuleType.DeploymentUnits));
            roles.AddRange(GetWriteRoles(ModuleType.Mailboxes));
            roles.AddRange(GetWriteRoles(ModuleType.BespokeModule));
            roles.AddRange(GetWriteRoles(ModuleType.Defects));
            roles.AddRange(GetWriteRoles(ModuleType.Tasks));
            // Contacts is included here, so Contact-Edit reaches both the admin and power-user
            // lists.
            roles.AddRange(GetWriteRoles(ModuleType.Contacts));

            return roles;
        }

        /// <summary>
        /// One Create role for each of the nine modules, Contacts included, in the fixed order
        /// Applications through Contacts.
        /// </summary>
        public static List<string> GetAllCreateModuleItemRoles()
        {
            return new List<string>
            {
                GetCreateRole(ModuleType.Applications),
                GetCreateRole(ModuleType.UserMigrations),
                GetCreateRole(ModuleType.Devices),
                GetCreateRole(ModuleType.DeploymentUnits),
                GetCreateRole(ModuleType.Mailboxes),
                GetCreateRole(ModuleType.BespokeModule),
                GetCreateRole(ModuleType.Defects),
                GetCreateRole(ModuleType.Tasks),
                GetCreateRole(ModuleType.Contacts)
            };
        }
        
        /// <summary>
        /// Nine entries, but the Contacts call returns NoRoleExists, so the ninth entry is the
        /// marker text rather than a role name.
        /// </summary>
        public static List<string> GetAllArchiveModuleItemRoles()
        {
            return new List<string>
            {
                GetArchiveRole(ModuleType.Applications),
                GetArchiveRole(ModuleType.UserMigrations),
                GetArchiveRole(ModuleType.Devices),
                GetArchiveRole(ModuleType.DeploymentUnits),
                GetArchiveRole(ModuleType.Mailboxes),
                GetArchiveRole(ModuleType.BespokeModule),
                GetArchiveRole(ModuleType.Defects),
                GetArchiveRole(ModuleType.Tasks),
                GetArchiveRole(ModuleType.Contacts)
            };
        }

        /// <summary>
        /// Nine Delete roles. Contacts contributes the real Contact-Delete.
        /// </summary>
        public static List<string> GetAllDeleteModuleItemRoles()
        {
            return new List<string>
            {
                GetDeleteRole(ModuleType.Applications),
                GetDeleteRole(ModuleType.UserMigrations),
                GetDeleteRole(ModuleType.Devices),
                GetDeleteRole(ModuleType.DeploymentUnits),
                GetDeleteRole(ModuleType.Mailboxes),
                GetDeleteRole(ModuleType.BespokeModule),
                GetDeleteRole(ModuleType.Defects),
                GetDeleteRole(ModuleType.Tasks),
                GetDeleteRole(ModuleType.Contacts)
            };
        }
        
        /// <summary>
        /// Eight Lock roles. Contacts is left out, so the NoRoleExists marker does not appear here.
        /// </summary>
        public static List<string> GetAllLockModuleItemRoles()
        {
            return new List<string>
            {
                GetLockRole(ModuleType.Applications),
                GetLockRole(ModuleType.UserMigrations),
                GetLockRole(ModuleType.Devices),
                GetLockRole(ModuleType.DeploymentUnits),
                GetLockRole(ModuleType.Mailboxes),
                GetLockRole(ModuleType.BespokeModule),
                GetLockRole(ModuleType.Defects),
                GetLockRole(ModuleType.Tasks)
            };
        }
        
        /// <summary>
        /// Ten entries: nine module Importer roles followed by Link-Importer.
        /// </summary>
        public static List<string> GetAllModuleItemImporterRoles()
        {
            return new List<string>
            {
                GetImporterRole(ModuleType.Applications),
                GetImporterRole(ModuleType.UserMigrations),
                GetImporterRole(ModuleType.Devices),
                GetImporterRole(ModuleType.DeploymentUnits),
                GetImporterRole(ModuleType.Mailboxes),
                GetImporterRole(ModuleType.BespokeModule),
                GetImporterRole(ModuleType.Defects),
                GetImporterRole(ModuleType.Tasks),
                GetImporterRole(ModuleType.Contacts),
                
                LinkRoles.Importer
            };
        }

        /// <summary>
        /// Built from the constants directly rather than through GetSendEmailRole. It has eight
        /// module roles (no Contacts) and ends with Project-Email-SendEmails, giving 9 names.
        /// </summary>
        public static List<string> GetAllCanEmailRoles()
        {
            return new List<string>
            {
                ApplicationRoles.SendEmails,
                UserMigrationRoles.SendEmails,
                DeviceRoles.SendEmails,
                MailboxRoles.SendEmails,
                BespokeModuleRoles.SendEmails,
                DeploymentUnitRoles.SendEmails,
                DefectRoles.SendEmails,
                TaskRoles.SendEmails,
                ProjectRoles.SendEmails,


            };
        }

        /// <summary>
        /// Eight RunCustomActions roles read directly from the constants. Contacts has none and is
        /// omitted.
        /// </summary>
        public static List<string> GetAllRunCustomActionRoles()
        {
            return new List<string>
            {
                ApplicationRoles.RunCustomActions,
                UserMigrationRoles.RunCustomActions,
                DeviceRoles.RunCustomActions,
                MailboxRoles.RunCustomActions,
                BespokeModuleRoles.RunCustomActions,
                DeploymentUnitRoles.RunCustomActions,
                DefectRoles.RunCustomActions,
                TaskRoles.RunCustomActions,
            };
        }


        /// <summary>
        /// Five link roles. Link-Configuration is not included here and reaches users only through
        /// GetAdminRoles.
        /// </summary>
        public static List<string> GetAllLinkRoles()
        {
            return new List<string>()
            {
                LinkRoles.Create,
                LinkRoles.Delete,
                LinkRoles.Reject,
                LinkRoles.Importer,
                LinkRoles.BulkRead,
            };
        }


        /// <summary>
        /// The OwnerAssignedTo role of the eight modules that define one. No delegate, owned-by or
        /// packaged-by role is included.
        /// </summary>
        public static List<string> GetAllAssignToRoles()
        {
            return new List<string>
            {
                ApplicationRoles.OwnerAssignedTo,
                UserMigrationRoles.OwnerAssignedTo,
                DeviceRoles.OwnerAssignedTo,
                MailboxRoles.OwnerAssignedTo,
                BespokeModuleRoles.OwnerAssignedTo,
                DeploymentUnitRoles.OwnerAssignedTo,
                DefectRoles.OwnerAssignedTo,
                TaskRoles.OwnerAssignedTo
            };
        }

        #endregion

        #region Project Roles

        /// <summary>
        /// Role names for linking items. No ModuleType case in the lookups returns these, so they
        /// are used only through the builders and IsValidRoleName.
        /// </summary>
        public static class LinkRoles
        {
            public const string Create = "Link-Create";
            public const string Reject = "Link-Reject";
            public const string Delete = "Link-Delete";
            public const string Importer = "Link-Importer";

            /// <summary>
            /// Granted through GetAllLinkRoles. It is not tied to any module's read roles.
            /// </summary>
            public const string BulkRead = "Link-BulkRead";
            /// <summary>
            /// Placed in GetAdminRoles alongside the module Configuration roles, though
            /// GetModuleConfigRoleName has no Link case.
            /// </summary>
            public const string Configuration = "Link-Configuration";
        }

        /// <summary>
        /// Project-wide role names. Unlike the module groups, their values do not share one prefix;
        /// they start with "Project-", "Manage-", "EndPoint-", "CrossProject-", "Query-", "Api-" or
        /// "Restrict-".
        /// </summary>
        public static class ProjectRoles
        {
            /// <summary>
            /// Appears in the admin, power-user and API connector lists, and serves as the whole
            /// read list for Contacts.
            /// </summary>
            public const string Member = "Project-Member";
            /// <summary>
            /// Included in the admin and API connector lists but not in the power-user list.
            /// </summary>
            public const string RunScriptsAs = "Project-RunScriptsAs";
            public const string ManageAdminUIAccess = "Manage-AdminUI-Access";
            /// <summary>
            /// Granted only by GetPowerUserRoles among the builders here.
            /// </summary>
            public const string ManageOwnSubscriptions = "Manage-Own-Subscriptions";
            
            public const string ManageSoftwareUpdates = "Manage-Software-Updates";
            public const string ManageSoftwareLicense = "Manage-Software-License";

            public const string ManageGlobalConfiguration = "Manage-Global-Configuration";
            /// <summary>
            /// Listed in GetAdminRoles and returned by GetWriteRoles(RalreLia) as the project-wide
            /// write role.
            /// </summary>
            public const string ManageProjectConfiguration = "Manage-Project-Configuration";
            public const string ManageProjectMicroUpdateService = "Manage-Project-MicroUpdateService";
            public const string ManageProjectResources = "Manage-Project-Resources";
            public const string ManageProjectExtensions = "Manage-Project-Extensions";
            public const string ManageProjectExtEsmPlans = "Manage-Project-ExtEsmPlans";
            public const string ManageProjectExtPlugins = "Manage-Project-ExtPlugins";
            public const string ManageProjectExtConnectors = "Manage-Project-ExtConnectors";
            public const string ManageProjectExtConnectorsUI = "Manage-Project-ExtConnectorsUI";
            public const string ManageProjectExtCustomSettings = "Manage-Project-ExtCustomSettings";
            public const string ManageProjectContacts = "Manage-Project-Contacts";
            public const string ManageProjectScripts = "Manage-Project-Scripts";
            public const string ManageProjectScheduledTasks = "Manage-Project-ScheduledTasks";
            public const string ManageProjectBlueprints = "Manage-Project-Blueprints";
            
            public const string ManagePortalConfiguration = "Manage-Portal-Configuration";
            public const string ManagePortalWrappers = "Manage-Portal-Wrappers";
            public const string ManagePortalWrappersDelete = "Manage-Portal-Wrappers-Delete";
            public const string ManagePortalPages = "Manage-Portal-Pages";
            public const string ManagePortalPagesDelete = "Manage-Portal-Pages-Delete";
            public const string ManagePortalDataminingReports = "Manage-Portal-DataminingReports";
            public const string ManagePortalDashboards = "Manage-Portal-Dashboards";


            
            public const string ManageModuleTabsDetailsMenuItems = "Manage-Module-TabsDetailsMenuItems";
            public const string ManageModuleWorkflow = "Manage-Module-Workflow";
            public const string ManageModuleSurveys = "Manage-Module-Surveys";
            public const string ManageModuleSurveysDelete = "Manage-Module-Surveys-Delete";
            public const string ManageModuleTestTypes = "Manage-Module-TestTypes";
            public const string ManageModuleTestTypesDelete = "Manage-Module-TestTypes-Delete";
            public const string ManageModuleCustomForms = "Manage-Module-CustomForms";
            public const string ManageModuleEmailTemplates = "Manage-Module-EmailTemplates";
            public const string ManageModuleUiButtons = "Manage-Module-UIButtons";
            
            public const string ManageUserAccounts = "Manage-UserAccounts";
            public const string ManageUserAccountsRoleGroups = "Manage-UserAccounts-RoleGroups";
            public const string ManageUserAccountsBlueprintRules = "Manage-UserAccounts-BlueprintRules";
            
            /// <summary>
            /// The API connector list includes only the Datamining endpoint role. The admin list
            /// includes all four EndPoint roles.
            /// </summary>
            public const string EndPointReportDatamining = "EndPoint-Report-Datamining";
            public const string EndPointReportProjection = "EndPoint-Report-Projection";
            public const string EndPointReportBlueprintReadiness = "EndPoint-Report-BlueprintReadiness";
            public const string EndPointReportHistory = "EndPoint-Report-History";

            /// <summary>
            /// No builder grants this role. Within this class it is referenced only by
            /// IsValidRoleName.
            /// </summary>
            public const string CrossProjectConfiguration = "CrossProject-Configuration";
            /// <summary>
            /// Share and remove are granted only through GetApiConnectorsRoles.
            /// </summary>
            public const string CrossProjectShareAsset = "CrossProject-Share-Asset";
            public const string CrossProjectRemoveAsset = "CrossProject-Remove-Asset";
            
            /// <summary>
            /// QueryUserAccounts and ApiElevated are in both the admin and API connector lists.
            /// </summary>
            public const string QueryUserAccounts = "Query-UserAccounts";
            public const string ApiElevated = "Api-Elevated";
            
            /// <summary>
            /// Both email queue roles are in the admin list and the power-user list.
            /// </summary>
            public const string EmailsViewQueue = "Project-Email-ViewQueue";
            public const string EmailsEditQueue = "Project-Email-EditQueue";
            /// <summary>
            /// Returned by GetSendEmailRole(RalreLia) and appended by GetAllCanEmailRoles, and also
            /// listed in GetAdminRoles.
            /// </summary>
            public const string SendEmails = "Project-Email-SendEmails";
            /// <summary>
            /// Neither Restrict-DMR role is in any builder list. IsValidRoleName is their only
            /// reference here.
            /// </summary>
            public const string RestrictDMRCreateReport = "Restrict-DMR-CreateReport";
            public const string RestrictDMRRunReport = "Restrict-DMR-RunReport";
            
        }

        #endregion

        #region Other Common Method Variables

        /// <summary>
        /// Joins the id and the role with an underscore and does no validation. For example, role
        /// "Device-Edit" with project 42 gives "42_Device-Edit". IsValidRoleName removes this same
        /// prefix.
        /// </summary>
        public static string GetRoleNameWithProjectId(string role, int projectId)
        {
            return $"{projectId}_{role}";
        }

        /// <summary>
        /// Returns true only when the role, after an optional project prefix is removed, exactly
        /// equals one of the constants listed below. For example, ("42_Device-Edit", 42) gives
        /// true, while ("42_Device-Edit") with no projectId gives false.
        /// </summary>
        public static bool IsValidRoleName(string role, int? projectId = null)
        {
            // With a null projectId no prefix is removed, so a prefixed name never matches any
            // constant.
            if (projectId != null)
            {
                var startString = $"{projectId}_";
                // The prefix is optional even when a projectId is given. ("Project-Member", 5)
                // still returns true, and ("42_Project-Member", 5) keeps its prefix and returns
                // false.
                if (role.StartsWith(startString))
                {
                    // Removes the prefix only once, so "5_5_Project-Member" with project 5 becomes
                    // "5_Project-Member" and is rejected. A null role throws
                    // NullReferenceException at StartsWith above, or at the first Equals when
                    // projectId is null.
                    role = role.Substring(startString.Length);
                }
            }


            // string.Equals(string) is ordinal and case-sensitive, so "project-member" does not
            // match "Project-Member". Each check returns at the first match.
            if (role.Equals(ProjectRoles.Member)) return true;
            if (role.Equals(ProjectRoles.ManageOwnSubscriptions)) return true;
            if (role.Equals(ProjectRoles.RunScriptsAs)) return true;
            if (role.Equals(ProjectRoles.ManageAdminUIAccess)) return true;
            if (role.Equals(ProjectRoles.ManageSoftwareUpdates)) return true;
            if (role.Equals(ProjectRoles.ManageSoftwareLicense)) return true;
            if (role.Equals(ProjectRoles.ManageGlobalConfiguration)) return true;
            if (role.Equals(ProjectRoles.ManageProjectConfiguration)) return true;
            if (role.Equals(ProjectRoles.ManageProjectExtensions)) return true;
            if (role.Equals(ProjectRoles.ManageProjectExtPlugins)) return true;
            if (role.Equals(ProjectRoles.ManageProjectMicroUpdateService)) return true;
            if (role.Equals(ProjectRoles.ManageProjectResources)) return true;

            // The three project email roles are accepted here, matching their use in the admin and
            // power-user lists.
            if (role.Equals(ProjectRoles.SendEmails)) return true;
            if (role.Equals(ProjectRoles.EmailsViewQueue)) return true;
            if (role.Equals(ProjectRoles.EmailsEditQueue)) return true;

            if (role.Equals(ProjectRoles.RestrictDMRCreateReport)) return true;

            if (role.Equals(ProjectRoles.RestrictDMRRunReport)) return true;

            if (role.Equals(ProjectRoles.ManageProjectScripts)) return true;
            if (role.Equals(ProjectRoles.ManageProjectScheduledTasks)) return true;
            if (role.Equals(ProjectRoles.ManageProjectBlueprints)) return true;
            if (role.Equals(ProjectRoles.ManageProjectContacts)) return true;
            if (role.Equals(ProjectRoles.ManageProjectScripts)) return true;
            if (role.Equals(ProjectRoles.ManageProjectScheduledTasks)) return true;
            if (role.Equals(ProjectRoles.ManageProjectBlueprints)) return true;

            if (role.Equals(ProjectRoles.ManageModuleTabsDetailsMenuItems)) return true;
            if (role.Equals(ProjectRoles.ManageModuleWorkflow)) return true;

            if (role.Equals(ProjectRoles.ManagePortalConfiguration)) return true;
            if (role.Equals(ProjectRoles.ManagePortalPages)) return true;
            if (role.Equals(ProjectRoles.ManagePortalPagesDelete)) return true;
            if (role.Equals(ProjectRoles.ManagePortalWrappers)) return true;
            if (role.Equals(ProjectRoles.ManagePortalWrappersDelete)) return true;
            if (role.Equals(ProjectRoles.ManageModuleSurveys)) return true;
            if (role.Equals(ProjectRoles.ManageModuleSurveysDelete)) return true;
            if (role.Equals(ProjectRoles.ManageModuleTestTypes)) return true;
            if (role.Equals(ProjectRoles.ManageModuleTestTypesDelete)) return true;
            if (role.Equals(ProjectRoles.ManagePortalDataminingReports)) return true;
            if (role.Equals(ProjectRoles.ManagePortalDashboards)) return true;


            if (role.Equals(ProjectRoles.ManageModuleCustomForms)) return true;
            if (role.Equals(ProjectRoles.ManageModuleEmailTemplates)) return true;
            if (role.Equals(ProjectRoles.ManageModuleUiButtons)) return true;

            if (role.Equals(ProjectRoles.ManageUserAccounts)) return true;
            if (role.Equals(ProjectRoles.QueryUserAccounts)) return true;
            if (role.Equals(ProjectRoles.ApiElevated)) return true;
            if (role.Equals(ProjectRoles.ManageUserAccountsRoleGroups)) return true;
            if (role.Equals(ProjectRoles.ManageUserAccountsBlueprintRules)) return true;

            if (role.Equals(ProjectRoles.EndPointReportDatamining)) return true;
            if (role.Equals(ProjectRoles.EndPointReportProjection)) return true;
            if (role.Equals(ProjectRoles.EndPointReportBlueprintReadiness)) return true;
            if (role.Equals(ProjectRoles.EndPointReportHistory)) return true;

            if (role.Equals(ProjectRoles.CrossProjectConfiguration)) return true;
            if (role.Equals(ProjectRoles.CrossProjectRemoveAsset)) return true;
            if (role.Equals(ProjectRoles.CrossProjectShareAsset)) return true;

            if (role.Equals(ProjectRoles.ManageProjectExtEsmPlans)) return true;
            if (role.Equals(ProjectRoles.ManageProjectExtConnectors)) return true;
            if (role.Equals(ProjectRoles.ManageProjectExtConnectorsUI)) return true;
            if (role.Equals(ProjectRoles.ManageProjectExtCustomSettings)) return true;

            // Per-module role checks begin here, one block per module group. A new constant added
            // to any group must also get a line here, or its name is rejected.
            if (role.Equals(ApplicationRoles.Deny)) return true;
            if (role.Equals(ApplicationRoles.Edit)) return true;
            if (role.Equals(ApplicationRoles.ReadOnly)) return true;
            if (role.Equals(ApplicationRoles.MyOnly)) return true;
            if (role.Equals(ApplicationRoles.Create)) return true;
            if (role.Equals(ApplicationRoles.Lock)) return true;
            if (role.Equals(ApplicationRoles.Archive)) return true;
            if (role.Equals(ApplicationRoles.Delete)) return true;
            if (role.Equals(ApplicationRoles.Importer)) return true;
            if (role.Equals(ApplicationRoles.DisableContextMenu)) return true;
            if (role.Equals(ApplicationRoles.RunCustomActions)) return true;
            if (role.Equals(ApplicationRoles.SendEmails)) return true;
            if (role.Equals(ApplicationRoles.ViewHiddenTab)) return true;
            if (role.Equals(ApplicationRoles.OwnerAssignedTo)) return true;
            if (role.Equals(ApplicationRoles.OwnerOwnedBy)) return true;
            if (role.Equals(ApplicationRoles.OwnerPackagedBy)) return true;
            if (role.Equals(ApplicationRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(ApplicationRoles.OwnerDelegateTo2)) return true;
            if (role.Equals(ApplicationRoles.Configuration)) return true;

            if (role.Equals(UserMigrationRoles.Deny)) return true;
            if (role.Equals(UserMigrationRoles.Edit)) return true;
            if (role.Equals(UserMigrationRoles.ReadOnly)) return true;
            if (role.Equals(UserMigrationRoles.MyOnly)) return true;
            if (role.Equals(UserMigrationRoles.Create)) return true;
            if (role.Equals(UserMigrationRoles.Lock)) return true;
            if (role.Equals(UserMigrationRoles.Archive)) return true;
            if (role.Equals(UserMigrationRoles.Delete)) return true;
            if (role.Equals(UserMigrationRoles.Importer)) return true;
            if (role.Equals(UserMigrationRoles.DisableContextMenu)) return true;
            if (role.Equals(UserMigrationRoles.RunCustomActions)) return true;
            if (role.Equals(UserMigrationRoles.SendEmails)) return true;
            if (role.Equals(UserMigrationRoles.ViewHiddenTab)) return true;
            if (role.Equals(UserMigrationRoles.InitiateMigration)) return true;
            if (role.Equals(UserMigrationRoles.OwnerAssignedTo)) return true;
            if (role.Equals(UserMigrationRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(UserMigrationRoles.OwnerDelegateTo2)) return true;
            if (role.Equals(UserMigrationRoles.Configuration)) return true;

            if (role.Equals(DeviceRoles.Deny)) return true;
            if (role.Equals(DeviceRoles.Edit)) return true;
            if (role.Equals(DeviceRoles.ReadOnly)) return true;
            if (role.Equals(DeviceRoles.MyOnly)) return true;
            if (role.Equals(DeviceRoles.Create)) return true;
            if (role.Equals(DeviceRoles.Lock)) return true;
            if (role.Equals(DeviceRoles.Archive)) return true;
            if (role.Equals(DeviceRoles.Delete)) return true;
            if (role.Equals(DeviceRoles.Importer)) return true;
            if (role.Equals(DeviceRoles.DisableContextMenu)) return true;
            if (role.Equals(DeviceRoles.RunCustomActions)) return true;
            if (role.Equals(DeviceRoles.SendEmails)) return true;
            if (role.Equals(DeviceRoles.ViewHiddenTab)) return true;
            if (role.Equals(DeviceRoles.InitiateMigration)) return true;
            if (role.Equals(DeviceRoles.OwnerAssignedTo)) return true;
            if (role.Equals(DeviceRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(DeviceRoles.OwnerDelegateTo2)) return true;
            if (role.Equals(DeviceRoles.Configuration)) return true;

            if (role.Equals(DeploymentUnitRoles.Deny)) return true;
            if (role.Equals(DeploymentUnitRoles.Edit)) return true;
            if (role.Equals(DeploymentUnitRoles.ReadOnly)) return true;
            if (role.Equals(DeploymentUnitRoles.MyOnly)) return true;
            if (role.Equals(DeploymentUnitRoles.Create)) return true;
            if (role.Equals(DeploymentUnitRoles.Lock)) return true;
            if (role.Equals(DeploymentUnitRoles.Archive)) return true;
            if (role.Equals(DeploymentUnitRoles.Delete)) return true;
            if (role.Equals(DeploymentUnitRoles.Importer)) return true;
            if (role.Equals(DeploymentUnitRoles.DisableContextMenu)) return true;
            if (role.Equals(DeploymentUnitRoles.RunCustomActions)) return true;
            if (role.Equals(DeploymentUnitRoles.SendEmails)) return true;
            if (role.Equals(DeploymentUnitRoles.ViewHiddenTab)) return true;
            if (role.Equals(DeploymentUnitRoles.InitiateMigration)) return true;
            if (role.Equals(DeploymentUnitRoles.OwnerAssignedTo)) return true;
            if (role.Equals(DeploymentUnitRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(DeploymentUnitRoles.OwnerDelegateTo2)) return true;
            if (role.Equals(DeploymentUnitRoles.Configuration)) return true;
            // The three DeploymentUnit slot roles are accepted here. This is their only reference
            // outside GetPowerUserRoles.
            if (role.Equals(DeploymentUnitRoles.PopulateDeploymentUnits)) return true;
            if (role.Equals(DeploymentUnitRoles.CustomiseSchedulingSlots)) return true;
            if (role.Equals(DeploymentUnitRoles.UpdateMigrationSlot)) return true;
            
            // The Mailbox block checks Configuration before the owner roles, a different order
            // from the Device block. Since every check simply returns true, order does not affect
            // the result.
            if (role.Equals(MailboxRoles.Deny)) return true;
            if (role.Equals(MailboxRoles.Edit)) return true;
            if (role.Equals(MailboxRoles.ReadOnly)) return true;
            if (role.Equals(MailboxRoles.MyOnly)) return true;
            if (role.Equals(MailboxRoles.Create)) return true;
            if (role.Equals(MailboxRoles.Lock)) return true;
            if (role.Equals(MailboxRoles.Archive)) return true;
            if (role.Equals(MailboxRoles.Delete)) return true;
            if (role.Equals(MailboxRoles.Importer)) return true;
            if (role.Equals(MailboxRoles.DisableContextMenu)) return true;
            if (role.Equals(MailboxRoles.RunCustomActions)) return true;
            if (role.Equals(MailboxRoles.SendEmails)) return true;
            if (role.Equals(MailboxRoles.ViewHiddenTab)) return true;
            if (role.Equals(MailboxRoles.InitiateMigration)) return true;
            if (role.Equals(MailboxRoles.Configuration)) return true;
            if (role.Equals(MailboxRoles.OwnerAssignedTo)) return true;
            if (role.Equals(MailboxRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(MailboxRoles.OwnerDelegateTo2)) return true;

            if (role.Equals(BespokeModuleRoles.Deny)) return true;
            if (role.Equals(BespokeModuleRoles.Edit)) return true;
            if (role.Equals(BespokeModuleRoles.ReadOnly)) return true;
            if (role.Equals(BespokeModuleRoles.MyOnly)) return true;
            if (role.Equals(BespokeModuleRoles.Create)) return true;
            if (role.Equals(BespokeModuleRoles.Lock)) return true;
            if (role.Equals(BespokeModuleRoles.Archive)) return true;
            if (role.Equals(BespokeModuleRoles.Delete)) return true;
            if (role.Equals(BespokeModuleRoles.Importer)) return true;
            if (role.Equals(BespokeModuleRoles.DisableContextMenu)) return true;
            if (role.Equals(BespokeModuleRoles.RunCustomActions)) return true;
            if (role.Equals(BespokeModuleRoles.SendEmails)) return true;
            if (role.Equals(BespokeModuleRoles.ViewHiddenTab)) return true;
            if (role.Equals(BespokeModuleRoles.InitiateMigration)) return true;
            if (role.Equals(BespokeModuleRoles.Configuration)) return true;
            if (role.Equals(BespokeModuleRoles.OwnerAssignedTo)) return true;
            if (role.Equals(BespokeModuleRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(BespokeModuleRoles.OwnerDelegateTo2)) return true;

            if (role.Equals(DefectRoles.Create)) return true;

            if (role.Equals(DefectRoles.Deny)) return true;
            if (role.Equals(DefectRoles.Edit)) return true;
            if (role.Equals(DefectRoles.ReadOnly)) return true;
            if (role.Equals(DefectRoles.MyOnly)) return true;
            if (role.Equals(DefectRoles.Create)) return true;
            if (role.Equals(DefectRoles.Lock)) return true;
            if (role.Equals(DefectRoles.Archive)) return true;
            if (role.Equals(DefectRoles.Delete)) return true;
            if (role.Equals(DefectRoles.Importer)) return true;
            if (role.Equals(DefectRoles.DisableContextMenu)) return true;
            if (role.Equals(DefectRoles.RunCustomActions)) return true;
            if (role.Equals(DefectRoles.SendEmails)) return true;
            if (role.Equals(DefectRoles.ViewHiddenTab)) return true;
            if (role.Equals(DefectRoles.OwnerAssignedTo)) return true;
            if (role.Equals(DefectRoles.OwnerDelegateTo1)) return true;
            if (role.Equals(DefectRoles.OwnerDelegateTo2)) return true;
            if (role.Equals(DefectRoles.Configuration)) return true;

            // The Task block covers only the constants TaskRoles defines. There is no hidden-tab,
            // migration or delegate role to check.
            if (role.Equals(TaskRoles.Create)) return true;
            if (role.Equals(TaskRoles.Deny)) return true;
            if (role.Equals(TaskRoles.Edit)) return true;
            if (role.Equals(TaskRoles.ReadOnly)) return true;
            if (role.Equals(TaskRoles.MyOnly)) return true;
            if (role.Equals(TaskRoles.Create)) return true;
            if (role.Equals(TaskRoles.Lock)) return true;
            if (role.Equals(TaskRoles.Archive)) return true;
            if (role.Equals(TaskRoles.Delete)) return true;
            if (role.Equals(TaskRoles.Importer)) return true;
            if (role.Equals(TaskRoles.DisableContextMenu)) return true;
            if (role.Equals(TaskRoles.RunCustomActions)) return true;
            if (role.Equals(TaskRoles.SendEmails)) return true;
            if (role.Equals(TaskRoles.OwnerAssignedTo)) return true;
            if (role.Equals(TaskRoles.Configuration)) return true;

            // Only the four Contact constants are checked. Project-Member, the Contacts read role,
            // is accepted earlier in the project block.
            if (role.Equals(ContactRoles.Create)) return true;
            if (role.Equals(ContactRoles.Edit)) return true;
            if (role.Equals(ContactRoles.Delete)) return true;
            if (role.Equals(ContactRoles.Importer)) return true;

            // All six link roles are accepted, including Configuration, which is granted only
            // through GetAdminRoles.
            if (role.Equals(LinkRoles.Create)) return true;
            if (role.Equals(LinkRoles.Reject)) return true;
            if (role.Equals(LinkRoles.Delete)) return true;
            if (role.Equals(LinkRoles.Importer)) return true;
            if (role.Equals(LinkRoles.BulkRead)) return true;
            if (role.Equals(LinkRoles.Configuration)) return true;

            // The ten generic custom permissions are accepted here even though no builder grants
            // them.
            if (role.Equals(CustomPermissions.CustomPermission1)) return true;
            if (role.Equals(CustomPermissions.CustomPermission2)) return true;
            if (role.Equals(CustomPermissions.CustomPermission3)) return true;
            if (role.Equals(CustomPermissions.CustomPermission4)) return true;
            if (role.Equals(CustomPermissions.CustomPermission5)) return true;
            if (role.Equals(CustomPermissions.CustomPermission6)) return true;
            if (role.Equals(CustomPermissions.CustomPermission7)) return true;
            if (role.Equals(CustomPermissions.CustomPermission8)) return true;
            if (role.Equals(CustomPermissions.CustomPermission9)) return true;
            if (role.Equals(CustomPermissions.CustomPermission10)) return true;

            // Reached for any unlisted text, such as the NoRoleExists marker, the "Invalid" result
            // of GetModuleConfigRoleName, an empty string or a name carrying another project's
            // prefix.
            return false;
        }

        #endregion
    }
}
