/*
 * Builds the right-click menu for one module's data grid from the current user's roles and the
 * project configuration, and handles the clicks that act on the grid's selected rows.
 * InitialiseMenu drives the build: it fetches the shared MainViewModel and first runs a visibility
 * pass over the fixed menu items, and the result of that pass decides whether the blueprint and
 * deployment-unit submenus are built at all. Later steps fill submenus with field updaters, custom
 * forms, role-filtered custom buttons and cross-project targets. ModuleTypeId must hold the right
 * module before InitialiseMenu runs, because the config lookups and role checks are keyed on it.
 * GridView must be set before the click handlers can reach any rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using RalreLia.Shared.Assets;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Project;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Assets.ValueConverters;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Windows;
using RalreLia.Wpf.ViewModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View.GridView;

public partial class GridContextMenu : RadContextMenu
{
    /// <summary>
    /// Registered as a dependency property so XAML can bind it. It defaults to 0, and the config
    /// indexing, role lookups and messages in this class are all keyed on it.
    /// </summary>
    public static readonly DependencyProperty ModuleTypeIdProperty =
        DependencyProperty.Register(nameof(ModuleTypeId), typeof(int), typeof(GridContextMenu), new PropertyMetadata(0));

    /// <summary>
    /// The grid whose selected rows the click handlers read. It defaults to null, in which case
    /// both handlers report that no rows are selected.
    /// </summary>
    public static readonly DependencyProperty GridViewProperty =
        DependencyProperty.Register(nameof(GridView), typeof(RadGridView), typeof(GridContextMenu), new PropertyMetadata(null));
    /// <summary>
    /// Created on the first copy click and reused by later clicks rather than rebuilt.
    /// </summary>
    private AdvCopyWindow? _advCopyWindow;

    /// <summary>
    /// Casts the stored int to the enum. An id outside the enum still casts, but it then matches no
    /// named case in the switches below.
    /// </summary>
    private ModuleType ModuleType => (ModuleType)ModuleTypeId;

    public int ModuleTypeId
    {
        get => (int)GetValue(ModuleTypeIdProperty);
        set => SetValue(ModuleTypeIdProperty, value);
    }

    public RadGridView? GridView
    {
        get => (RadGridView?)GetValue(GridViewProperty);
        set => SetValue(GridViewProperty, value);
    }

    public GridContextMenu()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The order matters. The visibility pass runs first because the blueprint and deployment-unit
    /// checks below read the Visibility it leaves behind.
    /// </summary>
    public void InitialiseMenu()
    {
        // Resolved from the CommunityToolkit Ioc container. Its Api.User and ProjectConfig feed
        // every build step that follows.
        var mainViewModel = Ioc.Default.GetService<MainViewModel>();
        MenuItemVisibility(mainViewModel.Api.User, mainViewModel.ProjectConfig);
        BuildUpdateableFieldsMenuItems(mainViewModel.ProjectConfig.Core[ModuleTypeId], mainViewModel.ProjectConfig);
        BuildCustomFormsMenuItems(mainViewModel.ProjectConfig.Core[ModuleTypeId]);

        // These submenus are built only when the item survived the visibility pass. For example,
        // users without write access, or the Defects and Tasks modules, skip blueprint building
        // entirely.
        if (BlueprintsMenuItem.Visibility == Visibility.Visible)
        {
            BuildBlueprintMenuItems();
        }

        if (DeploymentUnitsMenuItem.Visibility == Visibility.Visible)
        {
            BuildDeploymentUnitMenuItems(mainViewModel.ProjectConfig);
        }

        BuildCustomButtons(mainViewModel.Api.User, mainViewModel);
        BuildCrossProjectMenuItems(mainViewModel.Api.User, mainViewModel.ProjectConfig);
    }

    /// <summary>
    /// Sets the fixed items' visibility in layers: role checks first, then write access, then
    /// project-wide module switches. A per-module switch comes last and overrides the earlier
    /// choices because it runs after them.
    /// </summary>
    private void MenuItemVisibility(UserAccount user, ProjectSettings projectConfig)
    {
        // A user holding the module's disable role gets the whole ContextMenu element collapsed,
        // but the rest of the method still runs and sets the individual items.
        if (user.IsInRole(SecurityRoles.GetDisableContextMenuRole(ModuleType)))
        {
            ContextMenu.Visibility = Visibility.Collapsed;
        }

        LockMenuItem.Visibility = user.IsInRole(SecurityRoles.GetLockRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        ArchiveMenuItem.Visibility = user.IsInRole(SecurityRoles.GetArchiveRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        // The separator and the delete item use the same role, so the separator is never left
        // showing without its item.
        DeleteSeparator.Visibility = user.IsInRole(SecurityRoles.GetDeleteRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;
        DeleteMenuItem.Visibility = user.IsInRole(SecurityRoles.GetDeleteRole(ModuleType)) ? Visibility.Visible : Visibility.Collapsed;

        // Write access gates the editing entries below. Several of them are narrowed again further
        // down.
        var canWrite = user.CanWrite(ModuleType);

        AddNoteMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        AddTestSignOffMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        MoveProcessMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        BlueprintsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        TeamsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        UpdateFieldsMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;
        UpdateCustomFormMenuItem.Visibility = canWrite ? Visibility.Visible : Visibility.Collapsed;

        // Overrides the write-based value just set. The sign-off item shows only when the module
        // has a TestSignOffs tab, that tab is visible, and the user can write.
        AddTestSignOffMenuItem.Visibility = Visibility.Collapsed;

        // TryGetValue runs first so the indexer lookups that follow only happen for a key that
        // exists.
        if (projectConfig.Core[ModuleTypeId].TabDictionary.TryGetValue("TestSignOffs", out _)
            && projectConfig.Core[ModuleTypeId].TabDictionary["TestSignOffs"].IsVisible
            && canWrite)
        {
            AddTestSignOffMenuItem.Visibility = Visibility.Visible;
        }

        // The defect and task modules are switched on or off project-wide. Either being off hides
        // its own add items and the shared separator.
        var defectsVisible = projectConfig.Defect.Settings.ModuleSettings.IsVisible;
        var tasksVisible = projectConfig.Tasks.Settings.ModuleSettings.IsVisible;

        if (!defectsVisible)
        {
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
            AddNewDefectMenuItem.Visibility = Visibility.Collapsed;
            AddExistingDefectMenuItem.Visibility = Visibility.Collapsed;
        }
        else
        {
            // Headers use the configured singular name. For example, a singular name of Bug gives
            // "Add New Bug" and "Add Existing Bug".
            AddNewDefectMenuItem.Header = "Add New " + projectConfig.Defect.Settings.ModuleSettings.SingularName;
            AddExistingDefectMenuItem.Header = "Add Existing " + projectConfig.Defect.Settings.ModuleSettings.SingularName;
        }

        if (!tasksVisible)
        {
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
            AddNewTaskMenuItem.Visibility = Visibility.Collapsed;
            AddExistingTaskMenuItem.Visibility = Visibility.Collapsed;
        }
        else
        {
            AddNewTaskMenuItem.Header = "Add New " + projectConfig.Tasks.Settings.ModuleSettings.SingularName;
            AddExistingTaskMenuItem.Header = "Add Existing " + projectConfig.Tasks.Settings.ModuleSettings.SingularName;
        }

        // The parent header reflects which modules are on. With both on it joins the plural names,
        // e.g. "Defects & Tasks". With one on it shows just that plural name, turning a null into
        // an empty string, and hides the separator because only one group remains. With neither
        // on, the parent is hidden.
        if (defectsVisible && tasksVisible)
        {
            DefectsAndTaskMenuItem.Header = projectConfig.Defect.Settings.ModuleSettings.PluralName + " & " + projectConfig.Tasks.Settings.ModuleSettings.PluralName;
        }
        else if (defectsVisible || tasksVisible)
        {
            DefectsAndTaskMenuItem.Header = defectsVisible
                ? projectConfig.Defect.Settings.ModuleSettings.PluralName ?? ""
                : projectConfig.Tasks.Settings.ModuleSettings.PluralName ?? "";
            DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
        }
        else
        {
            DefectsAndTaskMenuItem.Visibility = Visibility.Collapsed;
        }

        // In the Tasks module the whole defects-and-tasks parent is hidden, whatever the settings
        // above decided.
        if (ModuleTypeId == (int)ModuleType.Tasks)
        {
            DefectsAndTaskMenuItem.Visibility = Visibility.Collapsed;
        }

        // The add-to-parent entry shows only in the Defects module.
        AddDefectToParentMenuItem.Visibility = ModuleTypeId == (int)ModuleType.Defects ? Visibility.Visible : Visibility.Collapsed;

        // Links are offered only in core-five modules and only to users holding Link-Create. Each
        // add or remove target then shows only when that target module is visible in the project
        // settings.
        if (ModuleTypeHelper.IsCoreFiveModule(ModuleTypeId) && user.IsInRole("Link-Create"))
        {
            LinksMenuItem.Visibility = Visibility.Visible;
            AddLinksToAppsBtn.Visibility = projectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToUsersBtn.Visibility = projectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToDevicesBtn.Visibility = projectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToMailBtn.Visibility = projectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            AddLinksToBespokeBtn.Visibility = projectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            RemoveLinksToAppsBtn.Visibility = projectConfig.Core[(int)ModuleType.Applications].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToUsersBtn.Visibility = projectConfig.Core[(int)ModuleType.UserMigrations].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToDevicesBtn.Visibility = projectConfig.Core[(int)ModuleType.Devices].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToMailBtn.Visibility = projectConfig.Core[(int)ModuleType.Mailboxes].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            RemoveLinksToBespokeBtn.Visibility = projectConfig.Core[(int)ModuleType.BespokeModule].ModuleSettings.IsVisible ? Visibility.Visible : Visibility.Collapsed;

            // Inside a module, its own add and remove targets are hidden, so only links to other
            // modules remain.
            switch (ModuleType)
            {
                case ModuleType.Applications:
                    AddLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToAppsBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.UserMigrations:
                    AddLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToUsersBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Devices:
                    AddLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToDevicesBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.Mailboxes:
                    AddLinksToMailBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToMailBtn.Visibility = Visibility.Collapsed;
                    break;
                case ModuleType.BespokeModule:
                    AddLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    RemoveLinksToBespokeBtn.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        else
        {
            LinksMenuItem.Visibility = Visibility.Collapsed;
        }

        // These three start hidden, and only the per-module switch below can show them.
        AppRationalisationMenuItem.Visibility = Visibility.Collapsed;
        ModuleActionSeparator.Visibility = Visibility.Collapsed;
        TaskManagerTagsMenuItem.Visibility = Visibility.Collapsed;

        // Runs last, so its choices override everything above. For example, in Defects the
        // blueprint and deployment-unit items are hidden even for writers, which also makes
        // InitialiseMenu skip building their submenus.
        switch ((ModuleType)ModuleTypeId)
        {
            case ModuleType.Applications:
                AppRationalisationMenuItem.Visibility = Visibility.Visible;
                ModuleActionSeparator.Visibility = Visibility.Visible;
                break;

            case ModuleType.Defects:
                BlueprintsMenuItem.Visibility = Visibility.Collapsed;
                DeploymentUnitsMenuItem.Visibility = Visibility.Collapsed;
                DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
                AddNewDefectMenuItem.Visibility = Visibility.Collapsed;
                AddExistingDefectMenuItem.Visibility = Visibility.Collapsed;
                RemoveMultipleDefectsMenuItem.Visibility = Visibility.Visible;
                break;

            // Tasks hides most entries, including the note, blueprint, deployment-unit,
            // custom-form and open-details items, and shows the task-manager tags item instead.
            case ModuleType.Tasks:
                TaskManagerTagsMenuItem.Visibility = Visibility.Visible;
                DefectsAndTaskSeparator.Visibility = Visibility.Collapsed;
                AddNewTaskMenuItem.Visibility = Visibility.Collapsed;
                AddExistingTaskMenuItem.Visibility = Visibility.Collapsed;
                OpenDetailsMenuItem.Visibility = Visibility.Collapsed;
                ModuleActionSeparator.Visibility = Visibility.Collapsed;
                AppRationalisationMenuItem.Visibility = Visibility.Collapsed;
                AddLinksMenuItem.Visibility = Visibility.Collapsed;
                AddNoteMenuItem.Visibility = Visibility.Collapsed;
                DeploymentUnitsMenuItem.Visibility = Visibility.Collapsed;
                BlueprintsMenuItem.Visibility = Visibility.Collapsed;
                UpdateCustomFormMenuItem.Visibility = Visibility.Collapsed;
                OpenDetailsMenuItem.Visibility = Visibility.Collapsed;
                break;
        }
    }

    /// <summary>
    /// Ties the blueprint add and remove styles to this module. Each style gains a Visibility
    /// setter bound to the indexer IsVisible[id] on the item's data context, with the bool mapped
    /// through BoolToVisibilityConverter. For example, ModuleTypeId 3 binds to IsVisible[3].
    /// </summary>
    private void BuildBlueprintMenuItems()
    {
        if (TryFindResource("CtxAddToBlueprintMenuStyle") is Style addBlueprintMenuStyle)
        {
            var visibilityBinding = new System.Windows.Data.Binding($"IsVisible[{ModuleTypeId}]")
            {
                Converter = new BoolToVisibilityConverter()
            };

            addBlueprintMenuStyle.Setters.Add(new Setter(VisibilityProperty, visibilityBinding));
        }

        if (TryFindResource("CtxRemoveFromBlueprintMenuStyle") is Style removeBlueprintMenuStyle)
        {
            var visibilityBinding = new System.Windows.Data.Binding($"IsVisible[{ModuleTypeId}]")
            {
                Converter = new BoolToVisibilityConverter()
            };

            removeBlueprintMenuStyle.Setters.Add(new Setter(VisibilityProperty, visibilityBinding));
        }

        // Both templates are fetched as resources and given a visual tree from UIHelper only while
        // theirs is still null. A template that already has a visual tree is left as it is.
        if (((HierarchicalDataTemplate)TryFindResource("CtxAddToBlueprintMenuTemplate")).VisualTree == null)
        {
            ((HierarchicalDataTemplate)TryFindResource("CtxAddToBlueprintMenuTemplate")).VisualTree = UIHelper.GetBlueprintMenuTemplate(ModuleTypeId);
        }

        if (((HierarchicalDataTemplate)TryFindResource("CtxRemoveFromBlueprintMenuTemplate")).VisualTree == null)
        {
            ((HierarchicalDataTemplate)TryFindResource("CtxRemoveFromBlueprintMenuTemplate")).VisualTree = UIHelper.GetBlueprintMenuTemplate(ModuleTypeId);
        }
    }

    /// <summary>
    /// Labels the deployment-unit item with the configured plural name and icon. It then keeps the
    /// item visible only if this module has an entry in the deployment-unit module config and that
    /// entry is enabled. A missing entry or a disabled one collapses it.
    /// </summary>
    private void BuildDeploymentUnitMenuItems(ProjectSettings projectConfig)
    {
        DeploymentUnitsMenuItem.Header = projectConfig.DeploymentUnit.Settings.ModuleSettings.PluralName;
        DeploymentUnitsMenuItem.Icon = FontIcons.CreateImageSourceFromCode(projectConfig.DeploymentUnit.Settings.ModuleSettings.FontIconCode, FontIcons.BrushColor.Normal, 100);

        var visibility = Visibility.Collapsed;

        if (projectConfig.DeploymentUnit.ModuleConfig.ContainsKey(ModuleTypeId))
        {
            if (projectConfig.DeploymentUnit.ModuleConfig[ModuleTypeId].IsEnabled)
            {
                visibility = Visibility.Visible;
            }
        }

        DeploymentUnitsMenuItem.Visibility = visibility;
    }

    /// <summary>
    /// Builds the Update Fields submenu as a two-level tree: five category items, each holding one
    /// entry per editable field of that kind. Leaves carry MenuFilterType (the raw control type)
    /// and MenuFilterStr (the field's internal name). Dropdown and checkbox leaves also carry the
    /// value to apply.
    /// </summary>
    private void BuildUpdateableFieldsMenuItems(SettingsCollection moduleConfig, ProjectSettings projectConfig)
    {
        var updateFields = new MenuItemsCollection();

        var textFieldItems = new MenuItem()
        {
            Text = "Text Fields",
            FontIcon = FontIcons.TextField
        };

        var dropdownFieldItems = new MenuItem()
        {
            Text = "Dropdowns",
            FontIcon = FontIcons.DropdownField
        };

        var numberFieldItems = new MenuItem()
        {
            Text = "Numbers",
            FontIcon = FontIcons.NumberField
        };

        var datetimeFieldItems = new MenuItem()
        {
            Text = "Dates Times",
            FontIcon = FontIcons.DateField
        };

        var boolFieldItems = new MenuItem()
        {
            Text = "Checkboxes",
            FontIcon = FontDictionary.Icons["check-double"]
        };

        // In a module that is a cross-project child, the dropdown category is disabled and hidden.
        // It is still filled, and still added below if it has items.
        if (projectConfig.Project.IsCrossProjectModuleChild.Contains(ModuleTypeId))
        {
            dropdownFieldItems.IsEnabled = false;
            dropdownFieldItems.IsVisible = false;
        }

        // Only visible, writable fields qualify. A field marked read-only by either flag is
        // skipped.
        foreach (var field in moduleConfig.DetailFields)
        {
            if (field.IsVisible is false || field.IsReadOnly || field.MsIsReadOnly)
            {
                continue;
            }

            // The control type is matched case-insensitively, so TextLine and MULTILINE both land
            // in Text Fields. A type not listed here adds nothing.
            switch (field.MsControlType.ToLower())
            {
                case "textline":
                case "multiline":
                    // Text, number and date leaves carry the result of field.ShallowCopy() in Tag.
                    // Checkbox leaves carry a value string there instead.
                    textFieldItems.Items.Add(new MenuItem()
                    {
                        Text = field.DisplayName,
                        FontIcon = FontIcons.TextField,
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = field.ShallowCopy(),
                        ToolTip = field.Tooltip
                    });
                    break;

                case "list":
                    var dropdownParentItem = new MenuItem()
                    {
                        Text = field.DisplayName,
                        FontIcon = FontIcons.DropdownField
                    };

                    // Options come from the module's visible dropdown menus whose key equals the
                    // field's internal name, ignoring case.
                    foreach (var menuList in moduleConfig.VisibleDropdownMenus)
                    {
                        if (!menuList.Key.Equals(field.MsInternalName, System.StringComparison.CurrentCultureIgnoreCase))
                        {
                            continue;
                        }

                        foreach (var menuItem in menuList.Value)
                        {
                            dropdownParentItem.Items.Add(new MenuItem()
                            {
                                Text = menuItem.ItemValue,
                                MenuFilterType = field.MsControlType,
                                MenuFilterStr = field.MsInternalName,
                                MenuFilterId = menuItem.MenuItemId,
                                ToolTip = field.Tooltip
                            });
                        }
                    }

                    // A Clear entry with MenuFilterId 0 is placed first, but only when the field
                    // has options. A dropdown with no options is left out entirely. For example,
                    // options Low and High give the list Clear, Low, High.
                    if (dropdownParentItem.Items.Count > 0)
                    {
                        dropdownParentItem.Items.Insert(0, new MenuItem()
                        {
                            Text = "Clear",
                            MenuFilterType = field.MsControlType,
                            MenuFilterStr = field.MsInternalName,
                            MenuFilterId = 0,
                            ToolTip = field.Tooltip
                        });
                        dropdownFieldItems.Items.Add(dropdownParentItem);
                    }

                    break;

                // All four numeric control types share the Numbers group and the same sort icon.
                case "utcoffset":
                case "long":
                case "int":
                case "decimal":
                    numberFieldItems.Items.Add(new MenuItem()
                    {
                        Text = field.DisplayName,
                        FontIcon = FontDictionary.Icons["sort-numeric-down"],
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = field.ShallowCopy(),
                        ToolTip = field.Tooltip

                    });
                    break;

                case "datetime":
                    datetimeFieldItems.Items.Add(new MenuItem()
                    {
                        Text = field.DisplayName,
                        FontIcon = FontIcons.DateField,
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = field.ShallowCopy(),
                        ToolTip = field.Tooltip
                    });
                    break;

                // Each checkbox field gets its own parent with Checked and Unchecked children.
                // Their Tag holds the string "true" or "false" rather than a field copy.
                case "bool":
                    var parentBoolItem = new MenuItem()
                    {
                        Text = field.DisplayName,
                        FontIcon = FontDictionary.Icons["check-double"],
                        ToolTip = field.Tooltip
                    };
                    parentBoolItem.Items.Add(new MenuItem()
                    {
                        Text = "Checked",
                        FontIcon = FontDictionary.Icons["check-circle"],
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = "true"
                    });
                    parentBoolItem.Items.Add(new MenuItem()
                    {
                        Text = "Unchecked",
                        FontIcon = FontDictionary.Icons["circle"],
                        MenuFilterType = field.MsControlType,
                        MenuFilterStr = field.MsInternalName,
                        Tag = "false",
                    });

                    boolFieldItems.Items.Add(parentBoolItem);
                    break;
            }
        }

        // Categories are added in a fixed order and only when non-empty. For example, a module
        // whose only editable fields are dates shows a single "Dates Times" entry.
        if (textFieldItems.Items.Count > 0)
        {
            updateFields.Add(textFieldItems);
        }

        if (dropdownFieldItems.Items.Count > 0)
        {
            updateFields.Add(dropdownFieldItems);
        }

        if (numberFieldItems.Items.Count > 0)
        {
            updateFields.Add(numberFieldItems);
        }

        if (datetimeFieldItems.Items.Count > 0)
        {
            updateFields.Add(datetimeFieldItems);
        }

        if (boolFieldItems.Items.Count > 0)
        {
            updateFields.Add(boolFieldItems);
        }

        UpdateFieldsMenuItem.ItemsSource = updateFields;
    }

    /// <summary>
    /// Lists one entry per visible tab that resolves to a custom form type. The tab's internal name
    /// is first completed into a full form name for this module and then looked up; a tab that
    /// fails either step is skipped. Each entry is tagged "customform" and carries the type's Id.
    /// </summary>
    private void BuildCustomFormsMenuItems(SettingsCollection moduleConfig)
    {
        var updateCustomForms = new MenuItemsCollection();

        foreach (var tab in moduleConfig.Tabs)
        {
            if (!tab.IsVisible)
            {
                continue;
            }

            if (!CustomFormTypes.TryCompleteFormName((ModuleType)ModuleTypeId, tab.MsInternalName, out var fullFormName))
            {
                continue;
            }

            if (CustomFormTypes.TryGetCustomFormType(fullFormName, out var cft))
            {
                updateCustomForms.Add(new MenuItem()
                {
                    Text = tab.DisplayName,
                    MenuFilterType = "customform",
                    MenuFilterId = cft.Id,
                });
            }
        }

        UpdateCustomFormMenuItem.ItemsSource = updateCustomForms;
    }

    /// <summary>
    /// Puts the module's role-filtered custom buttons straight into the top level of the
    /// ContextMenu, just after the CustomButtonsInsertPoint item.
    /// </summary>
    private void BuildCustomButtons(UserAccount user, MainViewModel vm)
    {
        var buttons = vm.ProjectConfig.Core[ModuleTypeId].RawUIButtonsList;

        var iconTemplate = ContextMenu.TryFindResource("ContextMenuIconTemplate") as DataTemplate;
        var customButtonStyle = ContextMenu.TryFindResource("CtxCustomButtonStyle") as Style;
        // The user's role group ids, de-duplicated into a set for the per-button checks in
        // BuildButtonTree.
        var userRoles = vm.Api.User.RoleGroupIds.Distinct().ToHashSet();

        // Taken before any insertion. It is the position just after the marker, or 0 when the
        // marker is not found, which puts the buttons at the top of the menu.
        var customButtonInsertIndex = GetButtonIndex(ContextMenu, nameof(CustomButtonsInsertPoint));
        // A throwaway RadMenuItem serves as the root, so the filtered tree can be built in full
        // before its top-level items move into the menu.
        var customButtonMenuItems = BuildButtonTree(user, new RadMenuItem(), buttons, userRoles, iconTemplate, customButtonStyle);

        // The marker is shown only when at least one button passed the role filter.
        if (customButtonMenuItems.Items.Count > 0)
        {
            CustomButtonsInsertPoint.Visibility = Visibility.Visible;
        }

        // With items A, B, C and index 5: C goes to 5, then B to 5 pushes C to 6, then A to 5,
        // giving A, B, C. The removal is required because a WPF element can belong to only one
        // logical parent, so inserting it while it is still under the temporary root would fail.
        for (int i = customButtonMenuItems.Items.Count - 1; i >= 0; i--)
        {
            var item = customButtonMenuItems.Items[i];
            customButtonMenuItems.Items.Remove(item);   // Remove it from the submenu (very important)
            ContextMenu.Items.Insert(customButtonInsertIndex, item); // Insert maintains order when inserting in reverse
        }
    }

    /// <summary>
    /// Recursively copies the button tree, keeping a button when any of its three grant role group
    /// ids is in the user's set. A null id becomes -1, so it matches only if -1 is itself a role
    /// id. A rejected button drops its whole subtree. The root passed in is filled and returned, so
    /// each recursive call hands back the item it was given.
    /// </summary>
    private RadMenuItem BuildButtonTree(UserAccount user, RadMenuItem root, List<MsButton> buttons, HashSet<int> userRoles, DataTemplate? iconTemplate, Style? customButtonStyle)
    {
        foreach (var button in buttons)
        {
            if (userRoles.Contains(button.GrantRoleGroup1Id ?? -1)
                || userRoles.Contains(button.GrantRoleGroup2Id ?? -1)
                || userRoles.Contains(button.GrantRoleGroup3Id ?? -1)
               )
            {
                var item = ConvertMsButtonToRadMenuItem(user, button, iconTemplate, customButtonStyle);
                if (button.Items.Any())
                {
                    item = BuildButtonTree(user, item, button.Items.ToList(), userRoles, iconTemplate, customButtonStyle);
                }

                root.Items.Add(item);
            }
        }

        return root;
    }

    /// <summary>
    /// Turns one button into a menu item. A label of exactly four dashes yields a separator
    /// instead. For both kinds, IsEnabled decides visibility, so a disabled button is hidden rather
    /// than greyed out.
    /// </summary>
    private RadMenuItem ConvertMsButtonToRadMenuItem(UserAccount user, MsButton msButton, DataTemplate? iconDataTemplate, Style? customButtonStyle)
    {
        if (msButton.ButtonLabel == "----")
        {
            var separator = new RadMenuItem()
            {
                IsSeparator = true,
                Visibility = msButton.IsEnabled ? Visibility.Visible : Visibility.Collapsed
            };

            return separator;
        }

        var newItem = new RadMenuItem()
        {
            Header = msButton.ButtonLabel,
            IconTemplate = iconDataTemplate,
            // Top-level buttons sit in the menu itself, which gives them no container style.
            Style = customButtonStyle,
            ItemContainerStyle = customButtonStyle,
            CommandParameter = msButton,
            Visibility = msButton.IsEnabled ? Visibility.Visible : Visibility.Collapsed
        };

        // A non-blank tooltip is shown through the TooltipTemplate resource, with its display time
        // given in milliseconds.
        if (!string.IsNullOrWhiteSpace(msButton.ButtonToolTip))
        {
            var graphAssignTooltipTemplate = (DataTemplate)ContextMenu.TryFindResource("TooltipTemplate");
            RadToolTipService.SetToolTipContentTemplate(newItem, graphAssignTooltipTemplate);
            RadToolTipService.SetToolTipContent(newItem, msButton.ButtonToolTip);
            RadToolTipService.SetShowDuration(newItem, 60000); // 60 seconds
        }

        // A button with no email, script, action or plan to run gets no command, and its click is
        // marked handled so the event goes no further. The local null Command also outranks any
        // Command the style would set.
        if (msButton.SendEmailId is null
            && msButton.RunScriptId is null
            && msButton.RunActionId is null
            && msButton.RunEsmPlanId is null)
        {
            newItem.Command = null;
            newItem.Click += IgnoreClick_OnClick;
        }

        if (!string.IsNullOrWhiteSpace(msButton.FontIcon))
        {
            newItem.Icon = FontIcons.CreateImageSourceFromName(msButton.FontIcon, FontIcons.BrushColor.Normal);
        }

        return newItem;
    }

    /// <summary>
    /// Finds the insertion point just after a named top-level item. Only RadMenuItem entries are
    /// compared by Name, and the result is that item's index plus one: a marker at index 7 yields
    /// 8. With no match it returns 0. Because the loop never stops early, a repeated name makes the
    /// last match win.
    /// </summary>
    private static int GetButtonIndex(RadContextMenu ctx, string buttonName)
    {
        var index = 0;

        foreach (var item in ctx.Items)
        {
            if (item is not RadMenuItem menuItem)
            {
                continue;
            }

            if (menuItem.Name == buttonName)
            {
                index = ctx.Items.IndexOf(item);
                index++;
            }
        }

        return index;
    }

    /// <summary>
    /// Fills the Share To and Remove From submenus with target projects from the project's
    /// cross-project settings. The parent stays collapsed when there are no settings, when the user
    /// holds neither cross-project role, or when no link adds an entry.
    /// </summary>
    private void BuildCrossProjectMenuItems(UserAccount user, ProjectSettings projectConfig)
    {
        CrossProjectSharingMenuItem.Visibility = Visibility.Collapsed;

        if (projectConfig.Project.CrossProjectSettings == null || projectConfig.Project.CrossProjectSettings.Count == 0)
        {
            return;
        }

        if (!user.IsInAnyRole(["CrossProject-Share-Asset", "CrossProject-Remove-Asset"]))
        {
            return;
        }

        var hasCrossProjectSharing = false;

        foreach (var cpLink in projectConfig.Project.CrossProjectSettings)
        {
            // Only links that share this module out of the current project count.
            if (cpLink.FromProjectId != projectConfig.Project.ProjectId || cpLink.ShareModuleId != ModuleTypeId)
            {
                continue;
            }

            if (cpLink.ShareType is not (3 or 4))
            {
                continue;
            }

            // Each role adds its own entry, so a user with both roles sees the same target project
            // under both submenus. The command is bound by path against the data context, and the
            // parameter pairs the target project's id with its name.
            if (user.IsInRole("CrossProject-Share-Asset"))
            {
                var menuItem = new RadMenuItem { Header = cpLink.ToProjectName };
                menuItem.CommandParameter = new KeyValuePair<int, string>(cpLink.ToProjectId, cpLink.ToProjectName);
                var gridCxtCrossProjectShareToCommand = new System.Windows.Data.Binding("GridCxtCrossProjectShareToCommand");
                menuItem.SetBinding(RadMenuItem.CommandProperty, gridCxtCrossProjectShareToCommand);

                if (!string.IsNullOrWhiteSpace(cpLink.ToProjectIcon))
                {
                    menuItem.Icon = FontIcons.CreateImageSourceFromName(cpLink.ToProjectIcon, FontIcons.BrushColor.Normal);
                    menuItem.IconTemplate = ContextMenu.TryFindResource("ContextMenuIconTemplate") as DataTemplate;
                }

                CrossProjectShareToMenuItem.Items.Add(menuItem);
                hasCrossProjectSharing = true;
            }

            if (user.IsInRole("CrossProject-Remove-Asset"))
            {
                var menuItem = new RadMenuItem { Header = cpLink.ToProjectName };
                menuItem.CommandParameter = new KeyValuePair<int, string>(cpLink.ToProjectId, cpLink.ToProjectName);
                var gridCxtCrossProjectRemoveFromCommand = new System.Windows.Data.Binding("GridCxtCrossProjectRemoveFromCommand");
                menuItem.SetBinding(RadMenuItem.CommandProperty, gridCxtCrossProjectRemoveFromCommand);

                if (!string.IsNullOrWhiteSpace(cpLink.ToProjectIcon))
                {
                    menuItem.Icon = FontIcons.CreateImageSourceFromName(cpLink.ToProjectIcon, FontIcons.BrushColor.Normal);
                    menuItem.IconTemplate = ContextMenu.TryFindResource("ContextMenuIconTemplate") as DataTemplate;
                }

                CrossProjectRemoveFromMenuItem.Items.Add(menuItem);
                hasCrossProjectSharing = true;
            }
        }

        CrossProjectSharingMenuItem.Visibility = hasCrossProjectSharing ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Opens details for the selected rows in new tabs or windows, chosen by the clicked item's
    /// CommandParameter. One to five rows must be selected; for example, six rows show the limit
    /// message and send nothing. Ids come from casting each row to IModuleBase. A parameter other
    /// than NewTab or NewWindow sends no message.
    /// </summary>
    void PopOpen_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (GridView?.SelectedItems == null || GridView.SelectedItems.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        var ids = new List<int>();

        foreach (var selectedRow in GridView.SelectedItems)
        {
            ids.Add(((IModuleBase)selectedRow).Id);
        }

        if (ids.Count > 5)
        {
            MessageBox.Show("Too many rows selected. Max 5.");
            return;
        }

        var mnu = (RadMenuItem)e.OriginalSource;
        var pop = mnu.CommandParameter;

        // Sent through WeakReferenceMessenger, so the opening is done by whatever recipient
        // registered for this message type.
        if (pop != null && (string)pop == "NewTab")
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsTabsMsg(ModuleTypeId, ids));
        }

        if (pop != null && (string)pop == "NewWindow")
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowsMsg(ModuleTypeId, ids));
        }
    }

    /// <summary>
    /// Shows the advanced copy dialog for the selected rows. The window is created once and reused,
    /// and it opens modally only when LoadGridView reports success.
    /// </summary>
    void Copy_OnClick(object sender, RadRoutedEventArgs e)
    {
        if (GridView?.SelectedItems == null || GridView.SelectedItems.Count == 0)
        {
            MessageBox.Show("No rows selected");
            return;
        }

        _advCopyWindow ??= new AdvCopyWindow();

        if (_advCopyWindow.LoadGridView(GridView))
        {
            _advCopyWindow.ShowDialog();
        }
    }

    /// <summary>
    /// Attached to custom buttons that have nothing to run. It marks the click handled so the
    /// routed event stops at that item.
    /// </summary>
    private void IgnoreClick_OnClick(object sender, RadRoutedEventArgs e)
    {
        e.Handled = true;
    }
}
