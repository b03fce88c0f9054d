/*
 * Translates between the ModuleType enum and the strings, short codes, route names, id column
 * names and flag values used for each module kind. GetModuleId and GetModuleType parse free text
 * case-insensitively after trimming. When nothing matches, they return -1 or ModuleType.Invalid.
 * The other methods map a ModuleType, or an int cast to one, back to a string or a ModuleTypeFlags
 * value, with a fallback such as an empty string, "??" or "Not Found". The IsCore checks nest:
 * each wider set calls the narrower one and adds a kind. The static id and type lists beside them
 * are maintained separately.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace RalreLia.Shared.Enum
{
    public static class ModuleTypeHelper
    {
        /// <summary>
        /// Help labels are display text and may contain spaces, unlike the route names below.
        /// Lowercased, every label here matches a GetModuleId case except "Dashboards", because
        /// only "dashboard" is listed there.
        /// </summary>
        public const string RalreLiaApiHelpLabel = "RalreLia";
        public const string DashboardApiHelpLabel = "Dashboards";
        public const string ApplicationApiHelpLabel = "Applications";
        public const string UserMigrationApiHelpLabel = "User Migrations";
        public const string DeviceApiHelpLabel = "Devices";
        public const string TasksApiHelpLabel = "Tasks";
        public const string DeploymentUnitApiHelpLabel = "Deployment Units";
        public const string MailboxApiHelpLabel = "Mailboxes";
        public const string BespokeApiHelpLabel = "Bespoke";
        public const string DefectApiHelpLabel = "Defects";
        public const string ContactApiHelpLabel = "Contacts";

        /// <summary>
        /// Route names carry no spaces, and GetModuleRouteName returns them per kind. Only some of
        /// them, such as "UserMigrations" and "TestSignOffs", also match a parsing case once
        /// lowercased.
        /// </summary>
        public const string DashboardRouteName = "Dashboards";
        public const string ApplicationRouteName = "Applications";
        public const string UserMigrationRouteName = "UserMigrations";
        public const string DeviceRouteName = "Devices";
        public const string DeploymentUnitRouteName = "DeploymentUnits";
        public const string MailboxRouteName = "Mailboxes";
        public const string BespokeRouteName = "Bespoke";
        public const string DefectRouteName = "Defects";
        public const string TasksRouteName = "Tasks";
        public const string ContactRouteName = "Contacts";
        public const string TestSignOffsRouteName = "TestSignOffs";
        public const string ImportDataRouteName = "ImportData";
        public const string ConfigurationRouteName = "Config";

        /// <summary>
        /// Lowercases and then trims the text before matching, so "  Devices " gives the Devices
        /// value, and a null argument throws at ToLower. Unlike GetModuleType, two-letter codes
        /// such as "dv" are not accepted here. The only numeric strings recognised are 13, 15, 51,
        /// 52 and 54 to 57, so GetModuleId("3") returns -1.
        /// </summary>
        public static int GetModuleId(string module)
        {
            switch (module.ToLower().Trim())
            {
                case "ralrelia":
                    return (int)ModuleType.RalreLia;
                case "applications":
                case "application":
                    return (int)ModuleType.Applications;
                case "user migrations":
                case "usermigrations":
                case "user migration":
                case "usermigration":
                    return (int)ModuleType.UserMigrations;
                case "devices":
                case "device":
                    return (int)ModuleType.Devices;
                case "deployment units":
                case "deploymentunits":
                case "deploymentunit":
                    return (int)ModuleType.DeploymentUnits;
                case "mailbox":
                case "mailboxes":
                    return (int)ModuleType.Mailboxes;
                case "bespoke module":
                case "bespokemodule":
                case "bespoke":
                    return (int)ModuleType.BespokeModule;
                case "defects":
                case "defect":
                    return (int)ModuleType.Defects;
                case "tasks":
                case "task":
                    return (int)ModuleType.Tasks;
                case "dashboard":
                    return (int)ModuleType.Dashboard;
                case "customforms":
                case "customform":
                    return (int)ModuleType.CustomForms;
                case "blueprint":
                case "blueprints":
                    return (int)ModuleType.Blueprints;
                case "contact":
                case "contacts":
                    return (int)ModuleType.Contacts;
                case "importdata":
                    return (int)ModuleType.ImportData;
                case "surveys":
                case "survey":
                // The numeric text is compared as a string after trimming, so " 15" matches but
                // "015" does not.
                case "15":
                    return (int)ModuleType.Surveys;
                case "testsignoffs":
                case "testsignoff":
                case "13":
                    return (int)ModuleType.TestSignOffs;
                // These later kinds match only in run-together form, so "emailqueue" works while
                // "email queue" with a space falls through to -1.
                case "emailqueue":
                case "51":
                    return (int)ModuleType.EmailQueue;
                case "dependencies":
                case "dependency":
                case "52":
                    return (int)ModuleType.Dependencies;
               case "attachments":
                case "attachment":
                case "54":
                    return (int)ModuleType.Attachments;
               case "selfschedule":
                case "55":
                    return (int)ModuleType.SelfSchedule;
                case "slotschedule":
                case "56":
                    return (int)ModuleType.SlotSchedule;
                case "emailreport":
                case "57":
                    return (int)ModuleType.EmailReport;
                // Unknown text yields -1. The IsCore checks treat -1 as not core, because they
                // require a value above zero.
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Uses the same lowercase-and-trim normalisation as GetModuleId. It also accepts the
        /// two-letter codes ap, um, dv, mb, bm, du, df, tk and ct, plus a numeric string for every
        /// kind listed, so both "DF" and "8" give Defects. Text that matches nothing gives
        /// ModuleType.Invalid rather than throwing, while null still throws at ToLower.
        /// </summary>
        public static ModuleType GetModuleType(string module)
        {
            switch (module.ToLower().Trim())
            {
                case "ralrelia":
                case "0":
                    return ModuleType.RalreLia;
                case "applications":
                case "application":
                case "ap":
                case "1":
                    return ModuleType.Applications;
                case "um":
                case "user migrations":
                case "usermigrations":
                case "user migration":
                case "usermigration":
                case "2":
                    return ModuleType.UserMigrations;
                case "dv":
                case "devices":
                case "device":
                case "3":
                    return ModuleType.Devices;
                case "mb":
                case "mailbox":
                case "mailboxes":
                case "4":
                    return ModuleType.Mailboxes;
                case "bm":
                case "bespoke module":
                case "bespokemodule":
                case "bespoke":
                case "5":
                    return ModuleType.BespokeModule;
                case "deployment units":
                case "du":
                case "deploymentunits":
                case "deploymentunit":
                case "6":
                    return ModuleType.DeploymentUnits;
                case "df":
                case "defects":
                case "defect":
                case "8":
                    return ModuleType.Defects;
                case "14":
                case "tk":
                case "tasks":
                case "task":
                    return ModuleType.Tasks;
                case "dashboard":
                case "7":
                    return ModuleType.Dashboard;
                case "customforms":
                case "customform":
                case "9":
                    return ModuleType.CustomForms;
                case "10":
                case "blueprint":
                case "blueprints":
                    return ModuleType.Blueprints;
                case "12":
                case "ct":
                case "contact":
                case "contacts":
                    return ModuleType.Contacts;
                case "50":
                case "importdata":
                    return ModuleType.ImportData;
                case "15":
                case "surveys":
                case "survey":
                    return ModuleType.Surveys;
                case "testsignoffs":
                case "testsignoff":
                case "13":
                    return ModuleType.TestSignOffs;
                case "51":
                case "emailqueue":
                    return ModuleType.EmailQueue;
                case "dependencies":
                case "52":
                case "dependency":
                    return ModuleType.Dependencies;
                 case "attachments":
                case "54":
                case "attachment":
                    return ModuleType.Attachments;
                 case "selfschedule":
                case "55" :
                    return ModuleType.SelfSchedule;
                case "slotschedule":
                case "56":
                    return ModuleType.SlotSchedule;
                   case "emailreport":
                case "57":
                    return ModuleType.EmailReport;
                default:
                    return ModuleType.Invalid;
            }
        }

        /// <summary>
        /// Extension method. Only the thirteen kinds listed here have a route name. Surveys,
        /// CustomForms, Blueprints, the scheduling, email, dependency and attachment kinds, and any
        /// other value fall through to an empty string, so an empty result means the kind has no
        /// route.
        /// </summary>
        public static string GetModuleRouteName(this ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Dashboard:
                    return ModuleTypeHelper.DashboardRouteName;

                case ModuleType.Applications:
                    return ModuleTypeHelper.ApplicationRouteName;
                case ModuleType.UserMigrations:
                    return ModuleTypeHelper.UserMigrationRouteName;
                case ModuleType.Devices:
                    return ModuleTypeHelper.DeviceRouteName;
                case ModuleType.DeploymentUnits:
                    return ModuleTypeHelper.DeploymentUnitRouteName;
                case ModuleType.Mailboxes:
                    return ModuleTypeHelper.MailboxRouteName;
                case ModuleType.BespokeModule:
                    return ModuleTypeHelper.BespokeRouteName;
                case ModuleType.Defects:
                    return ModuleTypeHelper.DefectRouteName;
                case ModuleType.Contacts:
                    return ModuleTypeHelper.ContactRouteName;

                case ModuleType.Tasks:
                    return ModuleTypeHelper.TasksRouteName;
                case ModuleType.TestSignOffs:
                    return ModuleTypeHelper.TestSignOffsRouteName;
                case ModuleType.ImportData:
                    return ModuleTypeHelper.ImportDataRouteName;
                // The RalreLia kind is served from the Config route, not a route of its
                // own name.
                case ModuleType.RalreLia:
                    return ModuleTypeHelper.ConfigurationRouteName;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Casts without a range check, so any int with no matching case, including one outside the
        /// enum, returns "??".
        /// </summary>
        public static string GetModuleShortName(int module)
        {
            return GetModuleShortName((ModuleType)module);
        }

        /// <summary>
        /// GetModuleType parses the lowercase forms of AP, UM, DV, MB, BM, DU, DF, TK and CT back
        /// to their kinds. It does not parse TST or MS, so passing the short name of TestSignOffs
        /// or RalreLia back through GetModuleType gives Invalid.
        /// </summary>
        public static string GetModuleShortName(ModuleType module)
        {
            switch (module)
            {
                case ModuleType.Applications:
                    return "AP";
                case ModuleType.UserMigrations:
                    return "UM";
                case ModuleType.Devices:
                    return "DV";
                case ModuleType.DeploymentUnits:
                    return "DU";
                case ModuleType.Mailboxes:
                    return "MB";
                case ModuleType.BespokeModule:
                    return "BM";
                case ModuleType.Defects:
                    return "DF";
                case ModuleType.Contacts:
                    return "CT";
                case ModuleType.Tasks:
                    return "TK";
                case ModuleType.TestSignOffs:
                    return "TST";
                case ModuleType.RalreLia:
                    return "MS";
                default:
                    return "??";

            }
        }

        /// <summary>
        /// Always resolves the bracketed name first, then strips the square brackets when
        /// includeBrackets is false. For Devices that goes from "[DeviceId]" to "DeviceId". "Not
        /// Found" contains no brackets, so it comes back unchanged either way.
        /// </summary>
        public static string GetModuleIdFieldName(int module, bool includeBrackets = true)
        {
            string result = GetModuleIdFieldName((ModuleType)module);
            if (!includeBrackets)
            {
                result = result.Replace("[", "").Replace("]", "");
            }
            return result;
        }

        /// <summary>
        /// Gives the enum member name, such as "UserMigrations", which differs from the spaced help
        /// label.
        /// </summary>
        public static string GetModuleNameAsString(ModuleType moduleId)
        {
            return moduleId.ToString();
        }

        /// <summary>
        /// An int that matches no member comes back as its digits, as Enum.ToString does for
        /// undefined values, rather than throwing.
        /// </summary>
        public static string GetModuleNameAsString(int moduleId)
        {
            return ((ModuleType)moduleId).ToString();
        }

        /// <summary>
        /// The bracketed switch covers nine kinds. Any other kind drops out of it into the plain
        /// switch and ends at "Not Found", so only those nine ever get brackets.
        /// </summary>
        public static string GetModuleIdFieldName(ModuleType module, bool includeBrackets = true)
        {
            if (includeBrackets)
            {
                switch (module)
                {
                    case ModuleType.Applications:
                        return "[AppId]";
                    case ModuleType.UserMigrations:
                        return "[MigrationId]";
                    case ModuleType.Devices:
                        return "[DeviceId]";
                    case ModuleType.Mailboxes:
                        return "[MailId]";
                    case ModuleType.BespokeModule:
                        return "[BespokeId]";
                    case ModuleType.DeploymentUnits:
                        return "[DeployUnitId]";
                    case ModuleType.Defects:
                        return "[DefectId]";
                    case ModuleType.Tasks:
                        return "[TaskId]";
                    case ModuleType.Contacts:
                        return "[ContactId]";
                }
            }
            // Reached when includeBrackets is false, or when the kind has no bracketed case above.
            switch (module)
            {
                case ModuleType.Applications:
                    return "AppId";
                case ModuleType.UserMigrations:
                    return "MigrationId";
                case ModuleType.Devices:
                    return "DeviceId";
                case ModuleType.Mailboxes:
                    return "MailId";
                case ModuleType.BespokeModule:
                    return "BespokeId";
                case ModuleType.DeploymentUnits:
                    return "DeployUnitId";
                case ModuleType.Defects:
                    return "DefectId";
                case ModuleType.Tasks:
                    return "TaskId";
                case ModuleType.Contacts:
                    return "ContactId";
                default:
                    return "Not Found";
            }
        }

        /// <summary>
        /// Casts the int without checks, so an unmatched value ends up as ModuleTypeFlags.None.
        /// </summary>
        public static ModuleTypeFlags ModuleTypeFlagConverter(int moduleTypeId)
        {
            return ModuleTypeFlagConverter((ModuleType)moduleTypeId);
        }
        /// <summary>
        /// TestSignOffs maps to the Testing flag rather than a like-named one. ImportData, the
        /// scheduling, email, dependency and attachment kinds, and Invalid all give None.
        /// </summary>
        public static ModuleTypeFlags ModuleTypeFlagConverter(ModuleType moduleType)
        {
            switch (moduleType)
            {
                case ModuleType.RalreLia:
                    return ModuleTypeFlags.RalreLia;

                case ModuleType.Applications:
                    return ModuleTypeFlags.Applications;

                case ModuleType.UserMigrations:
                    return ModuleTypeFlags.UserMigrations;

                case ModuleType.Devices:
                    return ModuleTypeFlags.Devices;

                case ModuleType.Mailboxes:
                    return ModuleTypeFlags.Mailboxes;

                case ModuleType.BespokeModule:
                    return ModuleTypeFlags.BespokeModule;


                case ModuleType.DeploymentUnits:
                    return ModuleTypeFlags.DeploymentUnits;

                case ModuleType.Dashboard:
                    return ModuleTypeFlags.Dashboard;
                   
                case ModuleType.Defects:
                    return ModuleTypeFlags.Defects;

                case ModuleType.CustomForms:
                    return ModuleTypeFlags.CustomForms;

                case ModuleType.Blueprints:
                    return ModuleTypeFlags.Blueprints;

                case ModuleType.Contacts:
                    return ModuleTypeFlags.Contacts;
                    case ModuleType.Surveys:
                    return ModuleTypeFlags.Surveys;

                case ModuleType.TestSignOffs:
                    return ModuleTypeFlags.Testing;
                 case ModuleType.Tasks:
                    return ModuleTypeFlags.Tasks;

                default:
                    return ModuleTypeFlags.None;
            }
        }

        /// <summary>
        /// Casts to int and defers to the int overload, so both forms share one range rule.
        /// </summary>
        public static bool IsCoreFiveModule(this ModuleType moduleId)
        {
            return IsCoreFiveModule((int)moduleId);
        }
        /// <summary>
        /// 0 (RalreLia) and negative numbers such as the -1 from GetModuleId are never
        /// core.
        /// </summary>
        public static bool IsCoreFiveModule(this int moduleId)
        {
            return moduleId > 0 && moduleId <= 5;
        }

        public static bool IsCoreSixModule(this ModuleType moduleId)
        {
            return IsCoreSixModule((int)moduleId);
        }
        /// <summary>
        /// Widens the core-five range by one. Because the test is numeric, membership depends on
        /// the enum's underlying values, not on member names.
        /// </summary>
        public static bool IsCoreSixModule(this int moduleId)
        {
            return moduleId > 0 && moduleId <= 6;
        }

        public static bool IsCoreSevenModule(this ModuleType moduleId)
        {
            return IsCoreSevenModule((int)moduleId);
        }
        /// <summary>
        /// Builds on IsCoreSixModule and adds only Defects. The seven, eight and nine checks each
        /// call the one below and add a single kind, so changing a lower range changes every wider
        /// set.
        /// </summary>
        public static bool IsCoreSevenModule(this int moduleId)
        {
            if (IsCoreSixModule(moduleId))
            {
                return true;
            }
            if (moduleId == (int)ModuleType.Defects)
            {
                return true;
            }

            return false;
        }

        public static bool IsCoreEightModule(this ModuleType moduleId)
        {
            return IsCoreEightModule((int)moduleId);
        }
        /// <summary>
        /// Adds Tasks on top of the core-seven set.
        /// </summary>
        public static bool IsCoreEightModule(this int moduleId)
        {
            if (IsCoreSevenModule(moduleId))
            {
                return true;
            }
            if (moduleId == (int)ModuleType.Tasks)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Unlike the narrower checks, both IsCoreNineModule overloads are plain static methods,
        /// not extensions, so they must be called through ModuleTypeHelper.
        /// </summary>
        public static bool IsCoreNineModule(ModuleType moduleId)
        {
            return IsCoreNineModule((int)moduleId);
        }
        /// <summary>
        /// Adds Contacts on top of the core-eight set.
        /// </summary>
        public static bool IsCoreNineModule(int moduleId)
        {
            if (IsCoreEightModule(moduleId))
            {
                return true;
            }
            if (moduleId == (int)ModuleType.Contacts)
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// These lists are separate from the IsCore methods, which never read them. They are
        /// mutable shared fields, so an Add or Remove by one caller is seen by every other. Each
        /// wider list repeats the narrower one and appends ids, which is why CoreNineModuleIds ends
        /// with 14 then 12 rather than in numeric order.
        /// </summary>
        public static List<int> CoreFiveModuleIds = new List<int>() { 1, 2, 3, 4, 5 };
        public static List<int> CoreSixModuleIds = new List<int>() { 1, 2, 3, 4, 5, 6 };
        public static List<int> CoreSevenModuleIds = new List<int>() { 1, 2, 3, 4, 5, 6, 8 };
        public static List<int> CoreEightModuleIds = new List<int>() { 1, 2, 3, 4, 5, 6, 8, 14 };
        public static List<int> CoreNineModuleIds = new List<int>() { 1, 2, 3, 4, 5, 6, 8, 14, 12 };

        /// <summary>
        /// Holds the kinds as enum values rather than ids. It is not derived from
        /// CoreEightModuleIds or IsCoreEightModule, so a change to one is not reflected in the
        /// others.
        /// </summary>
        public static List<ModuleType> CoreEightModuleTypes = new List<ModuleType>() { ModuleType.Applications, ModuleType.UserMigrations, ModuleType.Devices, ModuleType.Mailboxes, ModuleType.BespokeModule, ModuleType.DeploymentUnits, ModuleType.Defects, ModuleType.Tasks };

        /// <summary>
        /// Reads every defined ModuleType member through Enum.GetValues. The list therefore
        /// includes Invalid and every other member, whether or not GetModuleId or GetModuleType can
        /// parse it.
        /// </summary>
        public static List<int> AllModuleIds()
        {
            return System.Enum.GetValues(typeof(ModuleType)).Cast<ModuleType>().Select(v => (int)v).ToList();
        }

    }
}
