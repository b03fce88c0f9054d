/*
 * Holds one module's settings: the raw configuration (owner groups, dropdown menus, processes,
 * tabs, custom forms, grid columns and detail fields) together with the menus and side-panel lists
 * built from it. ConvertRawMenus turns the raw data into display menus. Call it only after
 * RawOwnerMenuLists, DropdownMenus, RawProcessList, GridColumns, Tabs, CustomFormDictionary and
 * ModuleType are filled, because the conversions read all of them. Most properties backed by a
 * field raise PropertyChanged when set, so bound views refresh. The static helpers build
 * side-panel lists from process and survey lists that the caller passes in.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.Account;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Portal;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Project.Registry;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Settings.Menus;
using RalreLia.Shared.Settings.Modules.CoreSettings;
using Newtonsoft.Json;

namespace RalreLia.Shared.Settings.ModuleParts;

public class SettingsCollection : INotifyPropertyChanged
{
    public List<string> NewItemFields { get; set; }

    private List<SidePanelListItem> _processSidePanelList;
    private List<SidePanelListItem> _deploymentUnitSidePanelList;
    private List<SidePanelListItem> _defectsSidePanelList;
    private List<SidePanelListItem> _tasksSidePanelList;
    private List<SidePanelListItem> _dependenciesSidePanelList;
    private List<SurveySharedConfig> _surveyList;
    private List<SidePanelListItem> _surveysSidePanelList;
    private List<SidePanelListItem> _testSignOffsSidePanelList;
    private List<SurveySharedConfig> _testSignOffList;
    private MenuItemsCollection _teamsMenu;
    private MenuItemsCollection _setTeamMemberMenu;
    private MenuItemsCollection _processMenu;
    /// <summary>
    /// Keyed by dropdown group name, each value is that group's items. ConvertMenuViewToMenuItems
    /// turns it into GridDropdownsMenu.
    /// </summary>
    private Dictionary<string, List<MenuItemViewDto>> _dropdownMenus;
    /// <summary>
    /// Stored and raised as a notifying property, but no method in this class reads or derives it.
    /// </summary>
    private Dictionary<string, List<MenuItemViewDto>> _visibleDropdownMenus;
    private MenuItemsCollection _gridDropdownsMenu;
    private MenuItemsCollection _griCustomFormsSegmentMenu;
    /// <summary>
    /// Outer key is an owner column's internal name, which also becomes the menu's filter type.
    /// Inner key is an account key used as the filter string, and inner value is the text shown.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _rawOwnerMenuLists;
    /// <summary>
    /// Same shape as the raw owner lists, minus connector accounts. ConvertRawMenus rebuilds it for
    /// the info bar, which needs no menu objects.
    /// </summary>
    private Dictionary<string, Dictionary<string, string>> _setTeamMemberDictionary;
    /// <summary>
    /// Resolves the user-facing label of the module's id column from the detail field settings, so
    /// it depends on DetailFields being loaded.
    /// </summary>
    public string IdLabel
    {
        get
        {
            string idColName = "";
            // Maps each module type with a known id column to that column's internal name. For
            // example, Devices maps to "DeviceId"; other module types choose no name here.
            switch (ModuleType)
            {
                case ModuleType.Applications:
                    idColName = "AppId";
                    break;
                case ModuleType.UserMigrations:
                    idColName = "MigrationId";
                    break;
                case ModuleType.Devices:
                    idColName = "DeviceId";
                    break;
                case ModuleType.Mailboxes:
                    idColName = "MailId";
                    break;
                case ModuleType.BespokeModule:
                    idColName = "BespokeId";
                    break;
                case ModuleType.DeploymentUnits:
                    idColName = "DeployUnitId";
                    break;
                case ModuleType.Defects:
                    idColName = "DefectId";
                    break;
                case ModuleType.Contacts:
                    idColName = "ContactId";
                    break;
            }

            // Returns the display name of the first detail field whose internal name matches, or
            // "Not Found" when none matches.
            foreach (var field in DetailFields.Where(field => field.MsInternalName == idColName))
            {
                return field.DisplayName;
            }

            return "Not Found";
        }
    }

    /// <summary>
    /// Read by IdLabel and by BuildCustomFormsGridMenu to look up custom form ids, so set it before
    /// calling ConvertRawMenus.
    /// </summary>
    public ModuleType ModuleType { get; set; }
    /// <summary>
    /// These visibility flags are plain auto-properties and raise no PropertyChanged.
    /// </summary>
    public bool SidePanelDeploymentUnitIsVisible { get; set; }
    public bool SidePanelDefectsIsVisible { get; set; }
    public bool SidePanelDependenciesIsVisible { get; set; }
    public bool SidePanelSurveysIsVisible { get; set; }
    public bool SidePanelTestSignOffsIsVisible { get; set; }

    /// <summary>
    /// Each notifying property below follows the same pattern: store the field, then raise
    /// PropertyChanged with the property's own name, filled in by CallerMemberName.
    /// </summary>
    public List<SidePanelListItem> ProcessSidePanelList
    {
        get => _processSidePanelList;
        set
        {
            _processSidePanelList = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Excluded from Newtonsoft.Json serialization, so it is not written out with the settings and
    /// is not filled when they are read back.
    /// </summary>
    [JsonIgnore] public ICommand ClearProcessSidePanelSelectionCommand { get; set; }

    public List<SidePanelListItem> DeploymentUnitSidePanelList
    {
        get => _deploymentUnitSidePanelList;
        set
        {
            _deploymentUnitSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SidePanelListItem> DefectsSidePanelList
    {
        get => _defectsSidePanelList;
        set
        {
            _defectsSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SidePanelListItem> TasksSidePanelList
    {
        get => _tasksSidePanelList;
        set
        {
            _tasksSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SidePanelListItem> DependenciesSidePanelList
    {
        get => _dependenciesSidePanelList;
        set
        {
            _dependenciesSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SurveySharedConfig> SurveyList
    {
        get => _surveyList;
        set
        {
            _surveyList = value;
            OnPropertyChanged();
        }
    }

    public List<SidePanelListItem> SurveysSidePanelList
    {
        get => _surveysSidePanelList;
        set
        {
            _surveysSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SidePanelListItem> TestSignOffsSidePanelList
    {
        get => _testSignOffsSidePanelList;
        set
        {
            _testSignOffsSidePanelList = value;
            OnPropertyChanged();
        }
    }

    public List<SurveySharedConfig> TestSignOffList
    {
        get => _testSignOffList;
        set
        {
            _testSignOffList = value;
            OnPropertyChanged();
        }
    }

    public MenuItemsCollection TeamsMenu
    {
        get => _teamsMenu;
        set
        {
            _teamsMenu = value;
            OnPropertyChanged();
        }
    }

    public MenuItemsCollection SetTeamMemberMenu
    {
        get => _setTeamMemberMenu;
        set
        {
            _setTeamMemberMenu = value;
            OnPropertyChanged();
        }
    }

    public MenuItemsCollection ProcessMenu
    {
        get => _processMenu;
        set
        {
            _processMenu = value;
            OnPropertyChanged();
        }
    }

    public Dictionary<string, List<MenuItemViewDto>> DropdownMenus
    {
        get => _dropdownMenus;

        // Notifies before the conversion runs, so listeners already see the new dictionary.
        set
        {
            _dropdownMenus = value;
            OnPropertyChanged();

            // we need to convert any inbound menus (tool tips for global grid drop down menus and the custom forms user interface) into the display version
            ConvertMenuViewToMenuItems(_dropdownMenus);
        }
    }

    public Dictionary<string, List<MenuItemViewDto>> VisibleDropdownMenus
    {
        get => _visibleDropdownMenus;

        set
        {
            _visibleDropdownMenus = value;
            OnPropertyChanged();
        }
    }


    /// <summary>
    /// Built by ConvertRawMenus from DropdownMenus. Only groups with at least one visible item are
    /// shown.
    /// </summary>
    public MenuItemsCollection GridDropdownsMenu
    {
        get => _gridDropdownsMenu;
        set
        {
            _gridDropdownsMenu = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Filled only by ConvertRawMenus through BuildCustomFormsGridMenu. The constructor leaves it
    /// null.
    /// </summary>
    public MenuItemsCollection GriCustomFormsSegmentMenu
    {
        get => _griCustomFormsSegmentMenu;
        set
        {
            _griCustomFormsSegmentMenu = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike the menu properties, this setter and the next one raise no PropertyChanged, so bound
    /// views are not told about replacements.
    /// </summary>
    public Dictionary<string, Dictionary<string, string>> RawOwnerMenuLists
    {
        get => _rawOwnerMenuLists;
        set => _rawOwnerMenuLists = value;
    }

    public Dictionary<string, Dictionary<string, string>> SetTeamMemberDictionary
    {
        get => _setTeamMemberDictionary;
        set => _setTeamMemberDictionary = value;
    }
    /// <summary>
    /// Derived by ConvertRawMenus from RawProcessList. Reassigning it raises no change
    /// notification.
    /// </summary>
    public List<ProcessItem> VisibleProcessList { get; set; }
    /// <summary>
    /// Source for ProcessMenu and VisibleProcessList. It keeps hidden processes, and the
    /// conversions filter them out.
    /// </summary>
    public List<ProcessItem> RawProcessList { get; set; }
    public List<MsButton> RawUIButtonsList { get; set; }
    public List<MsEmailTemplate> RawEmailTemplatesList { get; set; }
    public PortalSharedConfig PortalConfig { get; set; }

    public MainModuleSettings ModuleSettings { get; set; }
    private List<MainGridColumnSetting> _gridColumns;

    /// <summary>
    /// Also serves as the lookup table for owner-group display names in the team menus.
    /// </summary>
    public List<MainGridColumnSetting> GridColumns
    {
        get => _gridColumns;
        // Assigning a list clears HasUpdates on every item in it, so freshly loaded columns start
        // unmodified. A null value is stored as is and skips the loop.
        set
        {
            _gridColumns = value;
            if (_gridColumns == null)
            {
                return;
            }

            // The items are changed in place, so any other holder of the same objects sees the
            // cleared flag too.
            foreach (var item in _gridColumns)
            {
                item.HasUpdates = false;
            }
        }
    }

    private List<DetailsFieldSetting> _detailFields;
    /// <summary>
    /// Same reset rule as GridColumns. IdLabel searches this list.
    /// </summary>
    public List<DetailsFieldSetting> DetailFields
    {
        get => _detailFields;
        set
        {
            _detailFields = value;
            if (_detailFields == null)
            {
                return;
            }

            foreach (var item in _detailFields)
            {
                item.HasUpdates = false;
            }
        }
    }

    private List<DetailViewCustomFieldConfig> _detailCustomFields;

    /// <summary>
    /// Same reset rule as GridColumns: each item's HasUpdates is set to false on assignment, and
    /// null is stored without a loop.
    /// </summary>
    public List<DetailViewCustomFieldConfig> DetailCustomFields
    {
        get => _detailCustomFields;
        set
        {
            _detailCustomFields = value;
            if (_detailCustomFields == null)
            {
                return;
            }

            foreach (var item in _detailCustomFields)
            {
                item.HasUpdates = false;
            }
        }
    }
    public List<ModuleTabSetting> Tabs { get; set; }
    /// <summary>
    /// No method in this class reads it. BuildCustomFormsGridMenu walks Tabs instead.
    /// </summary>
    public Dictionary<string, ModuleTabSetting> TabDictionary { get; set; }
    /// <summary>
    /// Keyed by custom form id as returned by CustomFormTypes.GetCustomFormId. Each value is that
    /// form's sections in display order.
    /// </summary>
    public Dictionary<int, List<CustomClientSection>> CustomFormDictionary { get; set; }

    /// <summary>
    /// Gives most collections an empty instance so the conversions and getters can run on a fresh
    /// object. SurveyList, TestSignOffList and GriCustomFormsSegmentMenu stay null until they are
    /// set. Going through the setters clears flags on empty lists and raises PropertyChanged before
    /// anyone can subscribe.
    /// </summary>
    public SettingsCollection()
    {
        ModuleSettings = new MainModuleSettings();
        PortalConfig = new PortalSharedConfig();
        GridColumns = new List<MainGridColumnSetting>();
        DetailFields = new List<DetailsFieldSetting>();
        DetailCustomFields = new List<DetailViewCustomFieldConfig>();
        Tabs = new List<ModuleTabSetting>();
        TabDictionary = new Dictionary<string, ModuleTabSetting>();
        CustomFormDictionary = new Dictionary<int, List<CustomClientSection>>();
        VisibleProcessList = new List<ProcessItem>();
        RawUIButtonsList = new List<MsButton>();
        RawProcessList = new List<ProcessItem>();
        ProcessSidePanelList = new List<SidePanelListItem>();
        DeploymentUnitSidePanelList = new List<SidePanelListItem>();
        DefectsSidePanelList = new List<SidePanelListItem>();
        TasksSidePanelList = new List<SidePanelListItem>();
        DependenciesSidePanelList = new List<SidePanelListItem>();
        SurveysSidePanelList = new List<SidePanelListItem>();
        TestSignOffsSidePanelList = new List<SidePanelListItem>();
        RawEmailTemplatesList = new List<MsEmailTemplate>();
        GridDropdownsMenu = new MenuItemsCollection();
        DropdownMenus = new Dictionary<string, List<MenuItemViewDto>>();
        VisibleDropdownMenus = new Dictionary<string, List<MenuItemViewDto>>();
        ProcessMenu = new MenuItemsCollection();
        TeamsMenu = new MenuItemsCollection();
        SetTeamMemberMenu = new MenuItemsCollection();
        SetTeamMemberDictionary = new Dictionary<string , Dictionary<string,string>>();
        RawOwnerMenuLists = new Dictionary<string, Dictionary<string, string>>();
        NewItemFields = new List<string>();
    }

    /// <summary>
    /// Rebuilds every derived menu and list from the raw data in one pass. Properties with
    /// notifying setters raise PropertyChanged for each assignment. SetTeamMemberDictionary and
    /// VisibleProcessList do not notify.
    /// </summary>
    public void ConvertRawMenus()
    {
        // The view menu keeps every owner group. The set menu adds a "Clear" entry per group and
        // drops groups that have no members.
        TeamsMenu = ConvertTeamsToMenuItems(RawOwnerMenuLists, false);
        SetTeamMemberMenu = ConvertTeamsToMenuItems(RawOwnerMenuLists, true);
        SetTeamMemberDictionary = ConvertTeamsToDictionary(RawOwnerMenuLists,true);  // we have a different conversion for the info bar since we don't actually need the menu
        // Rebuilds from the current DropdownMenus. Only groups with visible items get a visible
        // parent.
        GridDropdownsMenu = ConvertMenuViewToMenuItems(DropdownMenus);
        ProcessMenu = ConvertToProcessMenu(RawProcessList);
        GriCustomFormsSegmentMenu = BuildCustomFormsGridMenu();
        // Gives the same fixed list each time; it does not depend on any settings.
        DependenciesSidePanelList = ConvertToDependenciesSidePanelList();
        // Keeps only visible processes, passes each through ShallowCopy, and sorts by DisplayOrder
        // and then ProcessName. For example, orders 2/"B", 1/"Z", 2/"A" come out as Z, A, B.
        VisibleProcessList = RawProcessList.Where(x => x.IsVisible)
            .Select(process => process.ShallowCopy())
            .OrderBy(x => x.DisplayOrder)
            .ThenBy(x => x.ProcessName).ToList();
    }

    /// <summary>
    /// Copies each owner group into a new dictionary, leaving out entries whose key matches a
    /// connector account username, compared without regard to case. Every group key appears in the
    /// result, even when all of its entries were removed.
    /// </summary>
    private Dictionary<string,Dictionary<string, string>> ConvertTeamsToDictionary(Dictionary<string, Dictionary<string, string>> configOwnerGroups, bool isSetMenu)
    {
        var accTypeDictionary = new Dictionary<string, Dictionary<string,string>>();
        var actTypes = ConnectorAccounts.AccTypes;

        foreach (var apiGrouping in configOwnerGroups.Keys)
        {
            // the top level items are the grouping types, it is possible that we have none, some or all of the groups stored in our dictionary. 

            if (!accTypeDictionary.ContainsKey(apiGrouping))
            {
                accTypeDictionary.Add(apiGrouping, new Dictionary<string, string>());
            }
            
            // Each entry is checked against all connector account types. One match is enough to
            // skip it, for example a key "svcAccount" against a username "SVCACCOUNT".
            foreach (var groupUnit in configOwnerGroups[apiGrouping])
            {
                var skip = false;
                foreach (var actType in actTypes)
                {
                    if (actType.Username.Equals(groupUnit.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        skip = true;
                        break;
                    }
                }

                if (!skip)
                {
                    accTypeDictionary[apiGrouping].Add(groupUnit.Key, groupUnit.Value);
                }
            }
        }

        return accTypeDictionary;
    }
    /// <summary>
    /// Returns the display name of the first grid column whose internal name matches exactly, or
    /// the internal name itself when no column matches.
    /// </summary>
    private string ConvertInternalNameToDisplayName(string internalName)
    {
        foreach (var col in GridColumns)
        {
            if (col.MsInternalName == internalName)
            {
                return col.DisplayName;
            }
        }

        return internalName;
    }

    /// <summary>
    /// Builds one parent menu item per owner group, each listing that group's members as filter
    /// entries. isSetMenu switches between the view-filter form and the assign-owner form.
    /// </summary>
    private MenuItemsCollection ConvertTeamsToMenuItems(Dictionary<string, Dictionary<string, string>> configOwnerGroups, bool isSetMenu)
    {
        var menuItems = new MenuItemsCollection();
        var actTypes = ConnectorAccounts.AccTypes;
        // parent nodes would be the column type with display names like: Setup Owner, QA Owner etc.
        foreach (var ownerGrouping in configOwnerGroups.Keys)
        {
            // "<any>" as the parent's filter string lets the parent itself stand for the group as
            // a whole.
            var parMenItem = new MenuItem
            {
                Text = ConvertInternalNameToDisplayName(ownerGrouping),
                ParentFilterType = "Team",
                MenuFilterType = ownerGrouping,
                MenuFilterStr = "<any>",
                FontIcon = "\uF0C0"
            };

            // Runs after the lookup above and sets the text again from every matching column, so
            // the last matching column's display name is the one kept.
            foreach (var column in GridColumns)
            {
                if (column.MsInternalName == ownerGrouping)
                {
                    parMenItem.Text = column.DisplayName;
                }
            }

            // Only the set menu gets "Clear", and its filter string "-1" marks that choice among
            // the members.
            if (isSetMenu)
            {
                parMenItem.Items.Add(new MenuItem
                {
                    Text = "Clear",
                    IsVisible = true,
                    ParentFilterType = "Team",
                    MenuFilterType = ownerGrouping,
                    MenuFilterStr = "-1",
                    FontIcon = "\uF506"
                });
            }
            // Connector accounts are left out of the menu, matched the same way as in
            // ConvertTeamsToDictionary.
            foreach (var groupUnit in configOwnerGroups[ownerGrouping])
            {
                var skip = false;
                foreach (var actType in actTypes)
                {
                    if (actType.Username.Equals(groupUnit.Key, StringComparison.OrdinalIgnoreCase))
                    {
                        skip = true;
                        break;
                    }
                }

                if (!skip)
                {
                    var groupUnitItem = new MenuItem
                    {
                        Text = groupUnit.Value,
                        MenuFilterType = ownerGrouping,
                        MenuFilterStr = groupUnit.Key,
                        ParentFilterType = "Team",
                        FontIcon = "\uF007"
                    };
                    parMenItem.Items.Add(groupUnitItem);
                }
            }

            // In the set menu "Clear" is always the first child, so a count above one means at
            // least one real member remains. The view menu keeps the group even when it has no
            // children.
            if (isSetMenu)
            {
                if (parMenItem.Items.Count > 1)
                {
                    menuItems.Add(parMenItem);
                }
            }
            else
            {
                menuItems.Add(parMenItem);
            }
        }

        return menuItems;
    }

    /// <summary>
    /// Turns each dropdown group into a parent menu item whose children are the group's visible
    /// items, with the group key as their filter type.
    /// </summary>
    private MenuItemsCollection ConvertMenuViewToMenuItems(Dictionary<string, List<MenuItemViewDto>> configMenuGroups)
    {
        var mainCollection = new MenuItemsCollection();
        foreach (var menuGroup in configMenuGroups.Keys)
        {
            var parMenItem = new MenuItem
            {
                Text = menuGroup,
                ParentFilterType = "Dropdown",
                IsVisible = false
            };

            foreach (var item in configMenuGroups[menuGroup])
            {
                // Hidden items are left out entirely, not added as invisible children.
                if (item.IsVisible)
                {
                    var groupUnitItem = new MenuItem(item)
                    {
                        MenuFilterType = menuGroup,
                        ParentFilterType = "Dropdown"
                    };
                    parMenItem.Items.Add(groupUnitItem);
                }
            }

            // The parent title comes from the first item in the source list, whether or not that
            // item is visible. An empty group never reaches this index because its child count is
            // zero.
            if (parMenItem.Items.Count > 0)
            {
                parMenItem.IsVisible = true;
                // we use the display name in the first menu item to set the parent/child menu title
                parMenItem.Text = configMenuGroups[menuGroup][0].DisplayName;
            }

            // Groups with no visible items are still added, but with IsVisible left false.
            mainCollection.Add(parMenItem);
        }

        return mainCollection;
    }

    /// <summary>
    /// Builds a two-level menu: visible processes sorted by DisplayOrder then ProcessName, each
    /// holding its visible sub-processes sorted the same way. The filter types "process" and
    /// "subprocess" tell the two levels apart.
    /// </summary>
    private MenuItemsCollection ConvertToProcessMenu(List<ProcessItem> processes)
    {
        // first we need to remove all processes that are not visible

        processes = processes.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder).ThenBy(x=>x.ProcessName).ToList();

        var mainCollection = new MenuItemsCollection();

        // Any exception is written to the console and then rethrown unchanged, so callers still
        // see the failure.
        try
        {
            foreach (var item in processes)
            {
                var proc = new MenuItem
                {
                    Text = item.ProcessName,
                    MenuFilterId = item.ProcessId,
                    MenuFilterType = "process"
                };
            
                foreach (var subItem in item.SubProcesses.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder).ThenBy(x=>x.SubProcessName))
                {
                    var subProc = new MenuItem
                    {
                        Text = subItem.SubProcessName,
                        MenuFilterId = subItem.SubProcessId,
                        MenuFilterType = "subprocess"
                    };
                    proc.Items.Add(subProc);
                }
                mainCollection.Add(proc);
            }
        }
        catch (Exception e)
        { 
            Console.WriteLine(e);
            throw;
        }

        return mainCollection;
    }

    /// <summary>
    /// Builds the custom forms filter menu. There is one entry per visible custom tab whose form
    /// has filterable fields, plus a final "Adv. Filter" entry that lists every such form for the
    /// advanced filter.
    /// </summary>
    private MenuItemsCollection BuildCustomFormsGridMenu()
    {
        var customFormMenu = new MenuItemsCollection();

        // This collector ends up last in the menu and is added even when no form qualified.
        var advFilter = new MenuItem("Adv. Filter", 0, "");

        foreach (var tab in Tabs.Where(x => x.IsVisible && x.IsCustomTab))
        {
            // Tabs whose internal name gives no form id, or whose form is not in
            // CustomFormDictionary, are skipped completely.
            var fid = CustomFormTypes.GetCustomFormId(ModuleType, tab.MsInternalName);
            if (fid != null && CustomFormDictionary.ContainsKey(fid.Value))
            {
                // we are using the form id to find the form and store the tab ID in the sub element

                advFilter.Items.Add(new MenuItem(tab.DisplayName, fid.Value, "CustomFormAdvFilter")
                {
                    MenuFilterStr = "Form"
                });

                // The advanced filter entry above is added before the fields are checked, so a
                // form with no filterable fields still appears there.
                var formHasFields = false;

                var tabForm = new MenuItem(tab.DisplayName, fid.Value, tab.MsInternalName);

                foreach (var section in CustomFormDictionary[fid.Value])
                {
                    // Visible sections are added even when none of their fields qualify, but they
                    // only show if some other field in the same form does.
                    if (section.IsVisible)
                    {
                        var sectionItem = new MenuItem(section.SectionName, 0, "");

                        foreach (var fieldConfig in section.CustomFormFields)
                        {
                            // A field is offered only when it is visible, marked for filtering, a
                            // data control, and not one of the API control types.
                            if (fieldConfig.IsVisible && fieldConfig.AddFilter && fieldConfig.IsDataControl() && !CustomControlTypes.ApiControls.Contains(fieldConfig.ControlType))
                            {
                                formHasFields = true;

                                var fieldItem = new MenuItem(fieldConfig.FieldName, fieldConfig.FieldId, "");
                            
                                // Multi-option controls get one child per list option, with the
                                // option text as the filter string.
                                if (CustomControlTypes.MultiOptionControls.Contains(fieldConfig.ControlType))
                                {
                                    var options = fieldConfig.GetListOptions("Items", null);

                                    foreach (var opt in options)
                                    {
                                        fieldItem.Items.Add(new MenuItem(opt, fieldConfig.FieldId, "CustomFormField")
                                        {
                                            MenuFilterStr = opt
                                        });
                                    }
                                }
                                else if(fieldConfig.ControlType == "CHECKBOX")
                                {
                                    // Checkboxes get two fixed children that filter on "TRUE" and
                                    // "FALSE".
                                    fieldItem.Items.Add(new MenuItem("Checked", fieldConfig.FieldId, "CustomFormField")
                                    {
                                        MenuFilterStr = "TRUE"
                                    });
                                    fieldItem.Items.Add(new MenuItem("Unchecked", fieldConfig.FieldId, "CustomFormField")
                                    {
                                        MenuFilterStr = "FALSE"
                                    });
                                }
                                else
                                {
                                    // Any other field type falls back to the advanced filter. It
                                    // carries the form id, plus the field id in MenuFilterSubId.
                                    fieldItem.Items.Add(new MenuItem("Adv. Filter", fid.Value,
                                        "CustomFormAdvFilter")
                                    {
                                        MenuFilterStr = "Field",
                                        MenuFilterSubId = fieldConfig.FieldId
                                    });
                                }
                            
                                sectionItem.Items.Add(fieldItem);
                            }
                        }
                    
                        tabForm.Items.Add(sectionItem);
                    }
                }


                // Whole tab forms are kept only when at least one field qualified, which avoids
                // menus that contain only empty sections.
                if (formHasFields)
                {
                    customFormMenu.Add(tabForm);
                }
            
            }
        }

        // Added after all tab forms, so it is always the last entry.
        customFormMenu.Add(advFilter);
        return customFormMenu;
    }

    /// <summary>
    /// Builds a process side-panel list for a target panel. Fixed header rows come first, then
    /// visible processes with their visible sub-processes nested in SecondLevel, both sorted by
    /// display order and then name. The caller's list is not modified, because filtering builds a
    /// new list.
    /// </summary>
    public static List<SidePanelListItem> ConvertToSidePanelProcessList(List<ProcessItem> sourceList, string target)
    {
        var filterType = "";

        sourceList = sourceList.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder).ThenBy(x=>x.ProcessName).ToList();

        var list = new List<SidePanelListItem>();


        // Negative ids mark header rows. Any target not listed adds no headers and leaves the
        // filter type empty. The "With No" rows are created hidden.
        switch (target)
        {
            case "Process":
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "All Items",
                    Id = -1,
                    IsFirstLevel = true,
                });

                break;
            case "DeploymentUnit":
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "In Deployment Unit",
                    Id = -1,
                    IsFirstLevel = true,
                });
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "Not In Deployment Unit",
                    Id = -2,
                    IsFirstLevel = true,
                });

                break;
            case "Defects":
                filterType = "Defect";
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With Any Defects",
                    Id = -1,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "any"
                });
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With No Defects",
                    Id = -2,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "none",
                    IsVisible = false
                });

                break;
            case "Tasks":
                filterType = "Task";
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With Any Tasks",
                    Id = -1,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "any"
                });
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With No Tasks",
                    Id = -2,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "none",
                    IsVisible = false
                });

                break;
        }

        // Every process row carries the target's filter type. For example, process 12 under
        // "Defects" gets FilterType "Defect", FilterString "process" and FilterInt 12.
        foreach (var process in sourceList)
        {
            var proc = new SidePanelListItem
            {
                StatusLabel = process.ProcessName,
                Id = process.ProcessId,
                IsFirstLevel = true,
                FilterType = filterType,
                FilterString = "process",
                FilterInt = process.ProcessId
            };

            // Sub-process rows point back to their process through ParentId and filter with the
            // string "subprocess" and their own id.
            foreach (var subItem in process.SubProcesses.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder).ThenBy(x=>x.SubProcessName))
            {
                proc.SecondLevel.Add(new SidePanelListItem
                {
                    StatusLabel = subItem.SubProcessName,
                    Id = subItem.SubProcessId,
                    ParentId = process.ProcessId,
                    FilterType = filterType,
                    FilterString = "subprocess",
                    FilterInt = subItem.SubProcessId
                });
            }

            list.Add(proc);
        }


        return list;
    }

    /// <summary>
    /// Builds a survey side-panel list. The target chooses which surveys are kept and what filter
    /// type the result rows carry. An unknown target keeps every survey, adds no header rows and
    /// leaves the filter type empty.
    /// </summary>
    public static List<SidePanelListItem> ConvertToSidePanelSurveyList(List<SurveySharedConfig> sourceList, string target)
    {
        var list = new List<SidePanelListItem>();

        var filterType = "";

        // "Survey" keeps enabled non-testing surveys and "TestSignOff" keeps enabled testing ones,
        // so one source list can feed both panels.
        switch (target)
        {
            case "Survey":
                filterType = "SurveyId";
                
                sourceList = sourceList.Where(x => !x.IsTestingExtSurvey && x.IsEnabled).ToList();
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With Any Surveys",
                    Id = -1,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "any"
                });
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With No Surveys",
                    Id = -2,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "none",
                    IsVisible = false
                });
                break;

            case "TestSignOff":
                filterType = "TestSignOffId";
                
                sourceList = sourceList.Where(x => x.IsTestingExtSurvey && x.IsEnabled).ToList();
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With Any Test Sign-Offs",
                    Id = -1,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "any"
                });
                list.Add(new SidePanelListItem
                {
                    StatusLabel = "With No Test Sign-Offs",
                    Id = -2,
                    IsFirstLevel = true,
                    FilterType = filterType,
                    FilterString = "none", 
                    IsVisible = false
                    
                });
                break;
        }


        // The survey row itself has an empty filter type, so only its children filter.
        foreach (var survey in sourceList)
        {
            var sur = new SidePanelListItem
            {
                StatusLabel = survey.SurveyName,
                Id = survey.SurveyId,
                IsFirstLevel = true,
                FilterType = ""
            };

            // Each survey gets Pass (id 1), Fail (id 0) and Untested (id 2) in that order. For
            // survey 7 under "Survey", each child has FilterType "SurveyId", FilterInt 7, and
            // FilterString "pass", "fail" or "untested".
            sur.SecondLevel.Add(new SidePanelListItem
            {
                StatusLabel = "Pass",
                Id = 1,
                IsFirstLevel = false,
                ParentId = survey.SurveyId,
                FilterType = filterType,
                FilterInt = survey.SurveyId,
                FilterString = "pass"
            });
            sur.SecondLevel.Add(new SidePanelListItem
            {
                StatusLabel = "Fail",
                Id = 0,
                IsFirstLevel = false,
                ParentId = survey.SurveyId,
                FilterType = filterType,
                FilterInt = survey.SurveyId,
                FilterString = "fail"
            });
            sur.SecondLevel.Add(new SidePanelListItem
            {
                StatusLabel = "Untested",
                Id = 2,
                IsFirstLevel = false,
                ParentId = survey.SurveyId,
                FilterType = filterType,
                FilterInt = survey.SurveyId,
                FilterString = "untested"
            });

            list.Add(sur);
        }

        return list;
    }

    /// <summary>
    /// Returns a fixed list. Ids -1 and -2 mean any and no dependencies, and 1 to 5 match the
    /// statuses in the order listed. No filter type or string is set on these rows.
    /// </summary>
    public static List<SidePanelListItem> ConvertToDependenciesSidePanelList()
    {
        var list = new List<SidePanelListItem>();
        // Exceptions are written to the console and then rethrown.
        try
        {
            list.Add(new SidePanelListItem
            {
                StatusLabel = "Any Dependencies",
                Id = -1,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "No Dependencies",
                Id = -2,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "Inactive",
                Id = 1,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "In Progress",
                Id = 2,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "On Hold",
                Id = 3,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "Ready",
                Id = 4,
                IsFirstLevel = true
            });
            list.Add(new SidePanelListItem
            {
                StatusLabel = "Out of Scope",
                Id = 5,
                IsFirstLevel = true
            });
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
            throw;
        }

        return list;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Raises nothing when there are no subscribers. Setters leave out the name so the compiler
    /// fills in the calling property's name.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
