/*
 * Builds the administration centre's navigation tree for the signed-in user and hands it to the
 * view. One method creates a root node and returns early when the user lacks the admin-access
 * role. Otherwise it appends one child per area the user's roles allow: main modules, secondary
 * modules, user-account pages, extensions and automation, project settings and global settings.
 * Module nodes take their titles and icons from ProjectConfig.Core, are filled by
 * BuildSdtAdminMenu, and are kept only if that gives them children. The finished root is wrapped
 * in AdminNavItems and its children go to SetupNavView, so _api.User and ProjectConfig must be
 * ready before this runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DataConversion.Common;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.TreeView;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Shared.Project.Configuration;
using RalreLia.Shared.Project.Common;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.General;
using RalreLia.Wpf.Helper;
using RalreLia.Wpf.View.Administration;
using RalreLia.Wpf.View.Administration.Resources;
using RalreLia.Wpf.ViewModel.Administration;
using RalreLia.Shared.Project.Configuration.Defect;
using RalreLia.Shared.Project.Configuration.DeploymentUnit;
using RalreLia.Shared.Project.Configuration.Device;
using RalreLia.Shared.Project.Configuration.Mailbox;
using RalreLia.Shared.Project.Configuration.Task;
using RalreLia.Wpf.View.Admin.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using RalreLia.Shared.Project.Configuration.Application;
using RalreLia.Wpf.View.Administration.Resources.Views;
using RalreLia.Shared.Project.Configuration.UserMigration;
using System.Reflection;
using System.Windows.Controls;
using RalreLia.Shared.Project.Automation;
using RalreLia.Wpf.Models;
using CommunityToolkit.Mvvm.Input;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Models.CustomForms;
using RalreLia.Wpf.Models.Messages;
using RalreLia.Wpf.Models.Automation;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Wpf.Interfaces;

namespace RalreLia.Wpf.ViewModel.Administration
{
    public partial class AdministrationViewModel : ObservableObject, IAlertUI
    {
        /// <summary>
        /// Rebuilds AdminRoot from scratch on each call, so calling it again does not duplicate
        /// nodes. Every node below is gated by _api.User.IsInRole or IsInAnyRole. The order of the
        /// Children.Add calls is the order in which children are appended to the root and to each
        /// parent.
        /// </summary>
        private void LoadAdminNavItems()
        {
                // The root is created before the access check, so AdminRoot is replaced even for a
                // user who is turned away on the next line.
                AdminRoot = new AdminNavItem("Administration", "Admin", 0, "Administration", 0, Assets.Helper.FontIcons.Cogs);

                // On this early return only AdminRoot has changed. AdminNavItems, ShowLicensePanel
                // and ShowUpdatesPanel keep whatever they held before, and SetupNavView is not
                // called.
                if (!_api.User.IsInRole("Manage-AdminUI-Access")) { return; }// No access to Administration Centre

                // Main Modules
                AdminNavItem modulesAdmin;
                // A main module needs both its configuration role and IsVisible on its module
                // settings; if either fails, that module gets no node. Core is indexed by the
                // ModuleType value cast to int, so it must hold an entry at every index used here.
                if(_api.User.IsInRole("Application-Configuration") && ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible)
                {
                        // Title and icon come from the module's own settings: PluralName, and
                        // FontIcon resolved through FontIcons.GetIcon. Renaming a module in
                        // configuration therefore renames its node. The third and fifth arguments
                        // run 1 to 6 across the six main modules in the order they are added, and
                        // the last argument is an empty description.
                        modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.PluralName, CategoryMainModule, 1, "Applications", 1, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.FontIcon), "");
                        // BuildSdtAdminMenu receives the node, the module index and its plural
                        // name, and returns the node to keep. Its result replaces modulesAdmin, so
                        // the check and Add below act on whatever it returns, not necessarily the
                        // instance created above.
                        modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.Applications, ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.PluralName);
                        // A module node is attached only when the builder left it with at least
                        // one child. For example, a visible module whose builder adds nothing is
                        // left out entirely, rather than shown as an empty parent.
                        if (modulesAdmin.Children.Any()) 
                        {
                            AdminRoot.Children.Add(modulesAdmin);
                        }

                }

                // Same pattern as Applications, at position 2. modulesAdmin is shared across the
                // module blocks, but each block assigns it before reading it, so nothing carries
                // over from the previous module.
                if (_api.User.IsInRole("UserMigration-Configuration") && ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible)
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.PluralName, CategoryMainModule, 2, "UserMigrations", 2, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.FontIcon), "");
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.UserMigrations, ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // Devices block at position 3, gated by Device-Configuration plus the Devices
                // module's IsVisible, with the same empty-children check.
                if (_api.User.IsInRole("Device-Configuration") && ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible)
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.PluralName, CategoryMainModule, 3, "Devices", 3, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.FontIcon), "");
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.Devices, ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // Mailboxes block at position 4; same role-plus-visibility gate and same rule that
                // childless nodes are dropped.
                if (_api.User.IsInRole("Mailbox-Configuration") && ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible)
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.PluralName, CategoryMainModule, 4, "Mailboxes", 4, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.FontIcon), "");
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.Mailboxes, ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // BespokeModule block at position 5. Its title is whatever PluralName the
                // configuration gives this module, not a fixed label.
                if (_api.User.IsInRole("BespokeModule-Configuration") && ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible)
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.PluralName, CategoryMainModule, 5, "BespokeModule", 5, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.FontIcon), "");
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.BespokeModule, ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // DeploymentUnits block at position 6, the last of the CategoryMainModule entries.
                if (_api.User.IsInRole("DeploymentUnit-Configuration") && ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.IsVisible)
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.PluralName, CategoryMainModule, 6, "DeploymentUnits", 6, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.FontIcon), "");
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.DeploymentUnits, ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // Secondary Modules
                if (_api.User.IsInRole("Defect-Configuration"))
                {
                    // Secondary modules are gated only by role and IsVisible is not read, so
                    // Defects appears for a holder of Defect-Configuration even when its module
                    // settings say not visible. This call uses the constructor without the
                    // trailing description argument, with position 10 and fifth argument 8.
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Defects].ModuleSettings.PluralName, CategorySecondaryModule, 10, "Defects", 8, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.Defects].ModuleSettings.FontIcon));
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.Defects, ProjectConfig.Core[(int)ModuleType.Defects].ModuleSettings.PluralName);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // Tasks follows the Defects pattern with position 11 and fifth argument 14. Its
                // view key is TaskManager rather than the module name.
                if (_api.User.IsInRole("Task-Configuration"))
                {
                    modulesAdmin = new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Tasks].ModuleSettings.PluralName, CategorySecondaryModule, 11, "TaskManager", 14, Assets.Helper.FontIcons.GetIcon(ProjectConfig.Core[(int)ModuleType.Tasks].ModuleSettings.FontIcon));
                    // Only the Tasks module passes a set of names to BuildSdtAdminMenu. The set
                    // uses the default string comparer, so membership tests against it are exact
                    // and case-sensitive.
                    HashSet<string> hideUnderTaskDefs = new HashSet<string>{"Surveys", "TestTypes", "EmailTemplates", "UIButtons"};
                    // The extra set is the only difference from the other module calls. The
                    // empty-children check below still decides whether Tasks is shown.
                    modulesAdmin = BuildSdtAdminMenu(modulesAdmin, (int) ModuleType.Tasks, ProjectConfig.Core[(int)ModuleType.Tasks].ModuleSettings.PluralName, hideUnderTaskDefs);
                    if (modulesAdmin.Children.Any()) 
                    {
                            AdminRoot.Children.Add(modulesAdmin);
                    }
                }

                // From here on the entries are fixed pages. Their titles, icons and descriptions
                // are literals rather than module settings, and they are added without any
                // children check.
                if(_api.User.IsInRole("Manage-Project-Contacts"))
                {
                    // HelpTopicId is set through an object initializer after construction. Each
                    // page has its own topic id, and some entries further down carry an empty
                    // string instead.
                    AdminRoot.Children.Add(new AdminNavItem("Contacts", CategorySecondaryModule, 12, "ProjectContacts", 12, Assets.Helper.FontIcons.GetIcon("address-book")){
                        HelpTopicId = "14000128322"
                    });
                }

                // The three user-account pages each need their own role and share
                // CategoryUserAccModule with positions 30, 31 and 32, so a user may see any subset
                // of them.
                if( _api.User.IsInRole("Manage-UserAccounts") )
                {
                    AdminRoot.Children.Add(new AdminNavItem("User Accounts", CategoryUserAccModule, 30, "ProjectUserAccountsUsers", 0, Assets.Helper.FontIcons.GetIcon("users"), "Create and manage User access accounts for logging into RalreLia"){
                        HelpTopicId = "14000108609"
                    });
                }
                // Role Groups is independent of the User Accounts check above; holding only this
                // role still shows this page.
                if( _api.User.IsInRole("Manage-UserAccounts-RoleGroups") )
                {
                    AdminRoot.Children.Add(new AdminNavItem("Role Groups", CategoryUserAccModule, 31, "ProjectUserAccountsRoles", 0, Assets.Helper.FontIcons.GetIcon("user-tag"), "Manage permissions that Roles provide. e.g. Power Users and Restricted Users abilities"){
                        HelpTopicId = "14000108610"
                    });
                }
                // Blueprint Access Rules at position 32, also gated only by its own role.
                if( _api.User.IsInRole("Manage-UserAccounts-BlueprintRules") )
                {
                    AdminRoot.Children.Add(new AdminNavItem("Blueprint Access Rules", CategoryUserAccModule, 32, "ProjectUserAccountsBlueprints", 0, Assets.Helper.FontIcons.GetIcon("file-alt"), "Limit User's access to Apps, Users, Devices etc by Blueprint"){
                        HelpTopicId = "14000108611"
                    });
                }

                // Extensions or Automation
                if (_api.User.IsInRole("Manage-Project-Extensions"))
                {
                    // Extensions is a parent whose children depend on four further roles, each
                    // checked in addition to Manage-Project-Extensions. It is added to the root
                    // after all of them, whether or not any child qualified. Its position is 30,
                    // the same number as User Accounts, but in CategoryAutomationModule.
                    var extensions = new AdminNavItem("Extensions", CategoryAutomationModule, 30, "ExtensionSettings", 0, Assets.Helper.FontIcons.GetIcon("boxes-alt"), "Connectors, ESM, Plugins, Custom Settings"){
                        HelpTopicId = ""
                    };
                    if(_api.User.IsInRole("Manage-Project-ExtConnectors"))
                    {
                        // IsHelpIconVisible is switched off for this node while HelpTopicId is
                        // still set, so the id is stored but the icon is hidden for Connectors
                        // only.
                        var connectors = new AdminNavItem("Connectors", CategorySubAutomation1Module, 1, "ExtensionConnectorSettings", 0, Assets.Helper.FontIcons.GetIcon("network-wired"), "Configure AD, SCCM, SysTrack etc. connector settings "){
                            HelpTopicId = "14000119218",
                            IsHelpIconVisible = false
                        };
                        extensions.Children.Add(connectors);
                    }
                    // The servicing parent's fifth argument is -1, while its plan children use 1
                    // to 6, one per main module.
                    if(_api.User.IsInRole("Manage-Project-ExtEsmPlans"))
                    {
                        var servicing = new AdminNavItem("ESM Servicing Plans", CategorySubAutomation1Module, 2, "ExtensionServicingSettings", -1, Assets.Helper.FontIcons.GetIcon("trees"), "Manage and build ESM Servicing Plans"){
                            HelpTopicId = "14000127642"
                        };
                        // Each plan child checks only the module's configuration role, not
                        // IsVisible, so a plan entry can appear for a module that has no
                        // main-module node. Titles are SingularName plus " Plans": a module whose
                        // SingularName is "Device" yields "Device Plans".
                        if(_api.User.IsInRole("Application-Configuration"))
                        {
                            // All plan children share their parent's view key,
                            // ExtensionServicingSettings, and its help topic. What tells them
                            // apart is the fifth argument, from 1 for Applications up to 6 for
                            // DeploymentUnits, together with their position of 2 to 7.
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 2, "ExtensionServicingSettings", 1, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        if(_api.User.IsInRole("UserMigration-Configuration"))
                        {
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 3, "ExtensionServicingSettings", 2, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        if(_api.User.IsInRole("Device-Configuration"))
                        {
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 4, "ExtensionServicingSettings", 3, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        if(_api.User.IsInRole("Mailbox-Configuration"))
                        {
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 5, "ExtensionServicingSettings", 4, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        if(_api.User.IsInRole("BespokeModule-Configuration"))
                        {
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 6, "ExtensionServicingSettings", 5, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        if(_api.User.IsInRole("DeploymentUnit-Configuration"))
                        {
                            servicing.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.SingularName + " Plans", CategorySubAutomation2Module, 7, "ExtensionServicingSettings", 6, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                            {
                                HelpTopicId = "14000127642"
                            });
                        }
                        // The servicing node is attached even when none of the six module roles
                        // added a plan child.
                        extensions.Children.Add(servicing);
                    }
                    // Plugins sits at position 4 in CategorySubAutomation1Module and has an empty
                    // HelpTopicId, as do Custom Settings and the parent Extensions node.
                    if(_api.User.IsInRole("Manage-Project-ExtPlugins"))
                    {
                        var plugins = new AdminNavItem("Plugins", CategorySubAutomation1Module, 4, "ExtensionPluginSettings", 0, Assets.Helper.FontIcons.GetIcon("puzzle-piece"), "Manage settings RalreLia Plugins"){
                            HelpTopicId = ""
                        };
                        extensions.Children.Add(plugins);
                    }
                    // Custom Settings needs Manage-Project-ExtCustomSettings. The same role is
                    // checked again inside the Connectors UI block below.
                    if(_api.User.IsInRole("Manage-Project-ExtCustomSettings"))
                    {
                        var customSettings = new AdminNavItem("Custom Settings", CategorySubAutomation1Module, 5, "ExtensionCustomSettings", 0, Assets.Helper.FontIcons.GetIcon("drafting-compass"), "Manage settings for bespoke or internally developed RalreLia plugins"){
                            HelpTopicId = ""
                        };
                        extensions.Children.Add(customSettings);
                    }
                    // Connectors UI groups custom-form entries that all share the CustomForms view
                    // key. Each entry is told apart by its AltId, taken from a CustomFormTypes
                    // member.
                    if(_api.User.IsInRole("Manage-Project-ExtConnectorsUI"))
                    {
                        var customForms = new AdminNavItem("Connectors UI", CategorySubAutomation2Module, 6, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "");
                        extensions.Children.Add(customForms);

                        // type is reassigned before each child, and AltId is read from type.Id
                        // when that child's initializer runs. Reassigning the variable afterwards
                        // therefore does not change AltId on entries already added.
                        CustomFormType type = CustomFormTypes.ExtensionConnectorSettings;
                        // The first entry has a fixed title and position 1. The eight after it
                        // take their titles from each module's SingularName plus " Connector UI",
                        // at positions 2 to 9.
                        customForms.Children.Add(new AdminNavItem("Connector Admin UI", CategorySubAutomation2Module, 1, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), ""){HelpTopicId = "14000108616", AltId = type.Id});
                        type = CustomFormTypes.ApplicationConnectors;
                        // Unlike the servicing plans, these module entries are not gated by module
                        // roles: any holder of Manage-Project-ExtConnectorsUI gets all eight.
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Applications].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 2, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.UserMigrationConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 3, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.DeviceMigrationConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Devices].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 4, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.MailboxConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 5, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.BespokeConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 6, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.DeploymentUnitConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.DeploymentUnits].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 7, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.DefectConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Defects].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 8, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        type = CustomFormTypes.TaskConnectors;
                        customForms.Children.Add(new AdminNavItem(ProjectConfig.Core[(int)ModuleType.Tasks].ModuleSettings.SingularName + " Connector UI", CategorySubAutomation2Module, 9, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("file-invoice"), "")
                        {
                            HelpTopicId = "14000108616", AltId = type.Id
                        });
                        // Custom Settings UI and Plugin UI each need a second role on top of
                        // Manage-Project-ExtConnectorsUI. These are the same roles that gate the
                        // Custom Settings and Plugins pages above, so each form editor appears
                        // only alongside its settings page.
                        if(_api.User.IsInRole("Manage-Project-ExtCustomSettings"))
                        {
                            type = CustomFormTypes.ExtensionCustomSettings;
                            customForms.Children.Add(new AdminNavItem("Custom Settings UI", CategorySubAutomation2Module, 10, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("drafting-compass"), "")
                            {
                                HelpTopicId = "14000108616", AltId = type.Id
                            });
                        }
                        if(_api.User.IsInRole("Manage-Project-ExtPlugins"))
                        {
                            type = CustomFormTypes.ExtensionPluginSettings;
                            customForms.Children.Add(new AdminNavItem("Plugin UI", CategorySubAutomation2Module, 11, "CustomForms", 0, Assets.Helper.FontIcons.GetIcon("puzzle-piece"), "")
                            {
                                HelpTopicId = "", AltId = type.Id
                            });
                        }
                    }
                    // Adding extensions after every child block means its Children are complete by
                    // the time it joins the root.
                    AdminRoot.Children.Add(extensions);
                }

                // Any one of the three roles shows a single combined node. IsInAnyRole receives
                // the role names as a collection expression.
                if (_api.User.IsInAnyRole(["Manage-Project-Scripts", "Manage-Module-EmailTemplates", "Manage-Module-UIButtons"]))
                {
                    // Instead of three separate nodes, Tag packs the three area names into one
                    // pipe-separated string on this single RegistryTree entry.
                    AdminRoot.Children.Add(new AdminNavItem("PS Scripts, Emails, Buttons", CategoryAutomationModule, 32, "RegistryTree", 0, Assets.Helper.FontIcons.GetIcon("layer-group"), "Edit all PowerShell Scripts, Email Templates and Custom UI Buttons")
                    {
                        HelpTopicId = "14000135987",
                        Tag = "Scripts|Emails|Buttons"
                    });
                }

                // Scheduled Tasks (position 34) and Micro Update Service (position 38) follow the
                // combined scripts node at 32 in CategoryAutomationModule, each behind its own
                // role.
                if(_api.User.IsInRole("Manage-Project-ScheduledTasks"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Scheduled Tasks Manager", CategoryAutomationModule, 34, "ProjectScheduledTasks", 0, Assets.Helper.FontIcons.GetIcon("clock"), "Create Scheduled TaskManager that jobs, like running scripts and sending emails, can subscribe to"){
                        HelpTopicId = "14000111735"
                    });
                }
                if(_api.User.IsInRole("Manage-Project-MicroUpdateService"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Micro Update Service", CategoryAutomationModule, 38, "ProjectMicroUpdateService", 0, Assets.Helper.FontIcons.GetIcon("folder-upload"),  "This allows records to be updated from an external tool (e.g. SCCM) by reading a micro update files from a shared location."){
                        HelpTopicId = "14000127205"
                    });
                }

                // Settings
                if (_api.User.IsInRole("Manage-Project-Configuration"))
                {
                    // Settings pages use CategorySettingsModule at positions 50, 52, 54 and 56,
                    // each gated by its own role, so any subset may appear.
                    AdminRoot.Children.Add(new AdminNavItem("Project Settings", CategorySettingsModule, 50, "ProjectSettings", 0, Assets.Helper.FontIcons.GetIcon("cog"), "General Settings, Email Templates, Housekeeping Tasks and Portal Localisation"){
                        HelpTopicId = "14000128300"
                    });
                }

                // Portal Settings is separate from Project Settings; either can be shown without
                // the other.
                if (_api.User.IsInRole("Manage-Portal-Configuration"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Portal Settings", CategorySettingsModule, 52, "PortalSettings", 0, Assets.Helper.FontIcons.GetIcon("globe-pointer"), "Configure the Web Portal of RalreLia, these are pages users interact with outside of the client"){
                        HelpTopicId = "14000150720"
                    });
                }

                if(_api.User.IsInRole("Manage-Project-Blueprints"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Blueprints", CategorySettingsModule, 54, "ProjectBlueprints", 0, Assets.Helper.FontIcons.GetIcon("file-alt"), "Create and manage Blueprints in this Project"){
                        HelpTopicId = "14000108619"
                    });
                }

                if(_api.User.IsInRole("Manage-Project-Resources"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Project Resources", CategorySettingsModule, 56, "ProjectResources", 0, Assets.Helper.FontIcons.GetIcon("file-upload"), "Upload files that can be used as images in email templates or as attachments."){
                        HelpTopicId = "14000128324"
                    });
                }

                // CategoryGlobalSettings holds positions 90, 92 and 94, checked in that order.
                if (_api.User.IsInRole("Manage-Global-Configuration"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Global Settings", CategoryGlobalSettings, 90, "GlobalSettings", 0, Assets.Helper.FontIcons.GetIcon("globe"), "Global Settings, Email Settings and Global Portal Localisation"){
                        HelpTopicId = "14000111734"
                    });
                }

                if (_api.User.IsInRole("CrossProject-Configuration"))
                {
                    AdminRoot.Children.Add(new AdminNavItem("Cross Project Settings", CategoryGlobalSettings, 92, "CrossProjectSettings", 0, Assets.Helper.FontIcons.GetIcon("arrow-down-up-across-line"), "Cross Project Settings for sharing assets between multiple Projects"){
                        HelpTopicId = "14000033433"
                    });
                }

                // Either of the two roles adds the License & Updates node, which sets no
                // HelpTopicId. Which panels it shows is decided separately below.
                if(_api.User.IsInRole("Manage-Software-License") || _api.User.IsInRole("Manage-Software-Updates"))
                {
                    AdminNavItem licenseAndUpdates = new AdminNavItem("License & Updates", CategoryGlobalSettings, 94, "ProjectLicense", 0, Assets.Helper.FontIcons.GetIcon("file-certificate"), "Update RalreLia license tickets and update the RalreLia software");
                    AdminRoot.Children.Add(licenseAndUpdates);
                }

                // The panel flags follow each role on its own. For example, a user with
                // Manage-Software-Updates but not Manage-Software-License gets the node, with
                // ShowLicensePanel false and ShowUpdatesPanel true. These lines run only when the
                // admin-access check passed.
                ShowLicensePanel = _api.User.IsInRole("Manage-Software-License");
                ShowUpdatesPanel = _api.User.IsInRole("Manage-Software-Updates");

                // A new collection holding only AdminRoot replaces AdminNavItems, so the tree
                // source always has exactly one top node after a full build.
                AdminNavItems = new ObservableCollection<AdminNavItem>{AdminRoot};
                // SetupNavView is given the root's children, not the root itself, so it works with
                // the area entries directly. AdminNavItems[0] is AdminRoot because of the line
                // above.
                SetupNavView(AdminNavItems[0].Children);
        }
    }
}
