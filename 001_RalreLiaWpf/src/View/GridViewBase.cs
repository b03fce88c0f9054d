/*
 * Sets up a Telerik RadGridView for one module and handles what the user does with it. The grid's
 * columns are built from configuration, and list and process columns get colour rules. A
 * double-click or an incoming message opens a details tab for the item, or sends a window message
 * when there is no tab control. Close and select messages are handled too, and the class drives
 * the guided-tour callout. Init reads the module's settings into _moduleConfig, which
 * BuildGridColumns needs. The font-icon style comes only from a tab control, so one must be
 * supplied before BuildGridColumns.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Assets.GuidedTours;
using RalreLia.Wpf.Assets.ValueConverters;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.View.Applications;
using RalreLia.Wpf.View.Bespoke;
using RalreLia.Wpf.View.Contacts;
using RalreLia.Wpf.View.DeploymentUnits;
using RalreLia.Wpf.View.Defects;
using RalreLia.Wpf.View.Devices;
using RalreLia.Wpf.View.GridView;
using RalreLia.Wpf.View.Mailboxes;
using RalreLia.Wpf.View.UserMigrations;
using RalreLia.Wpf.ViewModel;
using RalreLia.Wpf.ViewModel.Applications;
using RalreLia.Wpf.ViewModel.Bespoke;
using RalreLia.Wpf.ViewModel.Contacts;
using RalreLia.Wpf.ViewModel.DeploymentUnits;
using RalreLia.Wpf.ViewModel.Defects;
using RalreLia.Wpf.ViewModel.Devices;
using RalreLia.Wpf.ViewModel.Mailboxes;
using RalreLia.Wpf.ViewModel.UserMigrations;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using ScrollViewer = System.Windows.Controls.ScrollViewer;

namespace RalreLia.Wpf.View;

public class GridViewBase
{
    /// <summary>
    /// Searched with FindName to find guided-tour anchors, the context menu, the toolbar, the
    /// ribbon and the side panel.
    /// </summary>
    private FrameworkElement _parentFrameworkElement;
    /// <summary>
    /// Cast to IGridObservableObject whenever the selection changes, so it must implement that
    /// interface if selection handling is on.
    /// </summary>
    private object _dataContext;
    
    /// <summary>
    /// Null means details open in separate windows through OpenDetailsWindowMsg instead of as tabs.
    /// </summary>
    private RadTabControl _tabControl;
    private RadGridView _grid;
    private ModuleType _module;
    private FaNameToIconConverter _fontNameToIconConverter;
    /// <summary>
    /// Set only by the tab-control constructor or SetTabControl; when it is null, font-icon columns
    /// are built with no cell style.
    /// </summary>
    private Style _gridViewFontIconStyle;
    /// <summary>
    /// The module's slot in the project's Core settings; it supplies DropdownMenus and
    /// RawProcessList for cell colouring and the config passed to guided tours.
    /// </summary>
    private SettingsCollection _moduleConfig;

    // Columns which should always be skipped
    private readonly HashSet<string> _illegalColumnTypes = ["Header", "Spacer", "Line"];
    /// <summary>
    /// Id and collection properties that never become visible columns; BuildGridColumns works on a
    /// copy, so the Contacts module can allow MigrationId back without changing this set.
    /// </summary>
    private readonly HashSet<string> _illegalColumnNames = ["AppId", "MigrationId", "DeviceId", "DeployUnitId", "MailId", "BespokeId", "DefectId", "ContactId", "Attachments", "Contacts", "Defects", "Tasks"];

    /// <summary>
    /// Both converters are created once and reused for every colour rule the grid builds.
    /// </summary>
    private readonly BrushConverter _brushConverter = new();
    private readonly Telerik.Windows.Data.ExpressionTypeConverter _expressionTypeConverter = new();
    private RadCallout _guidedTourCallout;

    /// <summary>
    /// FindResource walks up the resource lookup from the tab control and throws if the key is
    /// missing; the "as" cast gives null only when the resource is not a Style.
    /// </summary>
    public GridViewBase(object dataContext, FrameworkElement parentFrameworkElement, RadTabControl tabControl, RadGridView grid, ModuleType module, bool addMouseDoubleClick = true, bool addGridSelectionChanged = true)
    {
        _tabControl = tabControl;
        _gridViewFontIconStyle = tabControl.FindResource("GridViewFontIconStyle") as Style;

        Init(dataContext, parentFrameworkElement, grid, module, addMouseDoubleClick, addGridSelectionChanged);
    }

    /// <summary>
    /// With no tab control, double-clicks send window messages until SetTabControl is called.
    /// </summary>
    public GridViewBase(object dataContext, FrameworkElement parentFrameworkElement, RadGridView grid, ModuleType module, bool addMouseDoubleClick = true, bool addGridSelectionChanged = true)
    {
        Init(dataContext, parentFrameworkElement, grid, module, addMouseDoubleClick, addGridSelectionChanged);
    }
    
    private void Init(object dataContext, FrameworkElement parentFrameworkElement, RadGridView grid, ModuleType module, bool addMouseDoubleClick, bool addGridSelectionChanged)
    {
        _dataContext = dataContext;
        _module = module;
        _parentFrameworkElement = parentFrameworkElement;

        _fontNameToIconConverter = new();
        _grid = grid;

        if (addMouseDoubleClick)
        {
            // Registering with handledEventsToo means double-clicks still arrive after a cell or
            // editor has marked the event handled.
            _grid.AddHandler(GridViewCellBase.CellDoubleClickEvent, new EventHandler<RadRoutedEventArgs>(Grid_OnCellDoubleClick), handledEventsToo: true);
        }

        if (addGridSelectionChanged)
        {
            _grid.SelectionChanged += GridOnSelectionChanged;
        }

        // The three registrations share this instance as recipient; each handler checks the
        // message's module id, so grids for different modules can listen side by side.
        WeakReferenceMessenger.Default.Register<GridViewBase, OpenDetailsTabsMsg>(this, (r, m) =>
        {
            r.OpenDetailsTabsMsgReceived(m);
        });

        WeakReferenceMessenger.Default.Register<GridViewBase, CloseDetailsTabsMsg>(this, (r, m) =>
        {
            r.CloseDetailsTabMsgReceived(m);
        });

        WeakReferenceMessenger.Default.Register<GridViewBase, SelectGridItemsByIdsMsg>(this, (r, m) =>
        {
            r.SelectGridItemsByIdsMsgReceived(m);
        });

        // Needs MainViewModel registered in Ioc.Default; the module enum's integer value picks the
        // index in Core.
        this._moduleConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)_module];
        InitializeCallout();
    }

    /// <summary>
    /// Sends the whole SelectedItems collection, not just the changed items.
    /// </summary>
    public void GridOnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        ((IGridObservableObject)_dataContext).PrimaryGridSelectionChanged(_grid.SelectedItems);
    }

    /// <summary>
    /// Opens the Details window when double cell is double-clicked
    /// </summary>
    public void Grid_OnCellDoubleClick(object sender, RadRoutedEventArgs e)
    {
        // Reads the grid's current SelectedItem, not the cell that was clicked; rows that do not
        // implement IModuleLockArchiveDelete, or no selection, do nothing.
        if (_grid.SelectedItem is not IModuleLockArchiveDelete item)
            return;

        // Takes the same window-or-tab route as OpenDetailsTab, so a null tab control always leads
        // to a window message.
        if (_tabControl == null)
        {
            WeakReferenceMessenger.Default.Send<OpenDetailsWindowMsg>(new OpenDetailsWindowMsg((int)_module, item.Id));
        }
        else
        {
            OpenDetailsTab(item.Id);
        }
    }

    /// <summary>
    /// Lets the tab control be attached after construction; it must come before BuildGridColumns if
    /// font-icon columns should get their style.
    /// </summary>
    public void SetTabControl(RadTabControl tabControl)
    {
        _tabControl = tabControl;
        _gridViewFontIconStyle = tabControl.FindResource("GridViewFontIconStyle") as Style;
    }

    /// <summary>
    /// Dynamically creates columns based on config
    /// </summary>
    public void BuildGridColumns(List<MainGridColumnSetting> items)
    {
        // A copy of the shared set, so removing MigrationId for Contacts affects only this call.
        var modifedIllegalNames = new HashSet<string>(_illegalColumnNames);
        if (_module == ModuleType.Contacts)
        {
            modifedIllegalNames.Remove("MigrationId");
        }
        foreach (var item in items)
        {
            // Only add columns that are marked as visible
            if (item is not { MsIsVisible: true, IsVisibleGrid: true })
                continue;

            // THE CONFIG FILE USES MsColumnName THE DATABASE TABLE USES MsInternalName
            var bindingColumn = item.MsInternalName;

            // MsControlType must not be null, because it is lowercased here; the cases below
            // compare against lowercase names.
            var gridColumn = item.MsControlType.ToLower();

            // Skip columns that should be skipped (Not I_Lock_Archive_Delete properties)
            if (_illegalColumnTypes.Contains(item.MsControlType) || modifedIllegalNames.Contains(item.MsInternalName))
                continue;
            // User-list columns bind to a display-name property, so a column with internal name
            // Owner binds to OwnerDisplayName.
            if (gridColumn == "userlist")
            {
                bindingColumn += "DisplayName";
            }
            // The internal-name test ignores case, so CreatedBy or createdby both bind to the
            // matching DisplayName property.
            if (item.MsInternalName.ToLower() == "createdby")
            {
                bindingColumn += "DisplayName";
            }
            
            if (gridColumn == "fonticon")
            {
                // Font-icon cells run the bound value through the icon converter and are built
                // here with filtering off, skipping the typed switch below.
                var binding = new Binding
                {
                    Path = new PropertyPath(item.MsControlType ?? ""),
                    Converter = _fontNameToIconConverter,
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                };
                
                var gridViewDataColumn = new GridViewDataColumn
                {
                    Header = item.DisplayName,
                    DataMemberBinding = binding,
                    CellStyle = _gridViewFontIconStyle,

                    IsFilterable = false
                };
                
                _grid.Columns.Add(gridViewDataColumn);

                continue;
            }
            
            // Types not listed in the switch, such as plain text, leave DataType unset and only
            // bind the path.
            var gridViewDataColumn2 = new GridViewDataColumn
            {
                Header = item.DisplayName,
                DataMemberBinding = new Binding(bindingColumn),
            };

            // Configure different columns by their type
            switch (gridColumn)
            {
                case "datetime":
                    gridViewDataColumn2.DataType = typeof(DateTime);
                    // FormatString is applied only to datetime columns.
                    gridViewDataColumn2.DataFormatString = item.FormatString;
                    break;
                case "bool":
                    gridViewDataColumn2.DataType = typeof(bool);
                    break;
                case "decimal":
                    gridViewDataColumn2.DataType = typeof(decimal);
                    break;
                case "int":
                    gridViewDataColumn2.DataType = typeof(int);
                    break;
                case "long":
                    gridViewDataColumn2.DataType = typeof(long);
                    break;
                case "list":
                    // Colour rules are looked up under bindingColumn, so the DropdownMenus key
                    // must match the final binding path.
                    this.StyleMenuItemColumn(gridViewDataColumn2, bindingColumn);
                    break;
                case "process":
                    this.StyleProcessColumn(gridViewDataColumn2, false);
                    break;
                case "subprocess":
                    this.StyleProcessColumn(gridViewDataColumn2, true);
                    break;
            }

            // Add a single column to the list
            _grid.Columns.Add(gridViewDataColumn2);
        }

        // Hidden columns
        _grid.Columns.Add(new GridViewDataColumn
        {
            Header = "ProcessId",
            DataMemberBinding = new Binding("ProcessId"),
            DataType = typeof(int),
            IsVisible = false
        });
        _grid.Columns.Add(new GridViewDataColumn
        {
            Header = "SubProcessId",
            DataMemberBinding = new Binding("SubProcessId"),
            DataType = typeof(int),
            IsVisible = false
        });
        _grid.Columns.Add(new GridViewDataColumn
        {
            Header = "Extension1",
            DataMemberBinding = new Binding("Extension1"),
            DataType = typeof(string),
            IsVisible = false
        });
        _grid.Columns.Add(new GridViewDataColumn
        {
            Header = "Extension2",
            DataMemberBinding = new Binding("Extension2"),
            DataType = typeof(string),
            IsVisible = false
        });
        _grid.Columns.Add(new GridViewDataColumn
        {
            Header = "Extension3",
            DataMemberBinding = new Binding("Extension3"),
            DataType = typeof(string),
            IsVisible = false
        });

        // Both inserts use index 1: Blueprint B goes in first and Blueprint A then pushes it
        // right, giving [first column, Blueprint A, Blueprint B, …]. Index 1 always exists because
        // the hidden columns were already added.
        if (ModuleTypeHelper.IsCoreSixModule((int)_module)) // applications, user migrations, deployments, devices, mailboxes, bespoke
        {
            var blueprint2 = new GridViewDataColumn
            {
                Header = "Blueprint B",
                DataMemberBinding = new Binding("BlueprintCol2"),
                DataType = typeof(string),
                UniqueName = "BlueprintCol2"
            };
            // Visibility follows ShowBlueprintCol once the binding resolves.
            BindingOperations.SetBinding(blueprint2, GridViewDataColumn.IsVisibleProperty, new Binding("ShowBlueprintCol"));
            var blueprint1 = new GridViewDataColumn
            {
                Header = "Blueprint A",
                DataMemberBinding = new Binding("BlueprintCol1"),
                DataType = typeof(string),
                UniqueName = "BlueprintCol1",
                IsVisible = false // this needs to be hidden due to its very long strings taking up too much space
            };
            // SetBinding replaces the local IsVisible = false from the initializer, so this
            // binding decides visibility once it resolves.
            BindingOperations.SetBinding(blueprint1, GridViewDataColumn.IsVisibleProperty, new Binding("ShowBlueprintCol"));
            
            _grid.Columns.Insert(1, blueprint2);
            _grid.Columns.Insert(1, blueprint1);
        }

        // Inserted at index 1 after the blueprint columns, so in a module that is also a core-six
        // module the order becomes [first column, Last Modified, Blueprint A, Blueprint B, …].
        if (ModuleTypeHelper.IsCoreSevenModule((int)_module)) // all core modules
        {
            var lastModifiedDate = new GridViewDataColumn()
            {
                Header = "Last Modified",
                DataMemberBinding = new Binding("LastModifiedDate"),
                DataType = typeof(DateTime?),
                UniqueName = "LastModifiedDate",
                IsVisible = false
            };
            BindingOperations.SetBinding(lastModifiedDate, GridViewDataColumn.IsVisibleProperty, new Binding("ShowLastModifiedDateCol"));
            _grid.Columns.Insert(1, lastModifiedDate);

        }
    }

    /// <summary>
    /// Styles the Column as it reads data
    /// </summary>
    private void StyleMenuItemColumn(GridViewDataColumn gvc, string menuItemName)
    {
        // A list column with no matching dropdown menu keeps the default cell style.
        if (!_moduleConfig.DropdownMenus.ContainsKey(menuItemName))
        {
            return;
        }

        var styleSelector = new ConditionalStyleSelector();

        foreach (var layoutMenuItem in _moduleConfig.DropdownMenus[menuItemName])
        {
            // Menu item values are compared as quoted strings, giving conditions such as Status =
            // 'Open'.
            if (TryGetStyleRule(layoutMenuItem.ColorHex, menuItemName, layoutMenuItem.ItemValue, true, out var rule))
            {
                styleSelector.Rules.Add(rule);
            }
        }

        // The selector is attached only when at least one entry had a usable colour.
        if (styleSelector.Rules.Any())
        {
            gvc.CellStyleSelector = styleSelector;
        }
    }

    /// <summary>
    /// Styles the Column as it reads data
    /// </summary>
    private void StyleProcessColumn(GridViewDataColumn gvc, bool isSubProcess)
    {
        // Process columns get one rule per process on ProcessId; subprocess columns get one rule
        // per subprocess of every process on SubProcessId.
        var styleSelector = new ConditionalStyleSelector();

        foreach (var process in _moduleConfig.RawProcessList)
        {
            if (!isSubProcess)
            {
                // A process with id 3 and a colour gives the unquoted condition ProcessId = 3.
                if (TryGetStyleRule(process.ColorHex, $"ProcessId", process.ProcessId.ToString(), false, out var rule))
                {
                    styleSelector.Rules.Add(rule);
                }

                continue;
            }

            foreach (var subProcess in process.SubProcesses)
            {
                if (TryGetStyleRule(subProcess.ColorHex, $"SubProcessId", subProcess.SubProcessId.ToString(), false, out var rule))
                {
                    styleSelector.Rules.Add(rule);
                }
            }
        }

        if (styleSelector.Rules.Any())
        {
            gvc.CellStyleSelector = styleSelector;
        }
    }



    /// <summary>
    /// Parse config item for column styling
    /// </summary>
    private bool TryGetStyleRule(string colorHex, string left, string right, bool rightIsString, out StyleRule rule)
    {
        // Assigned up front so the out parameter has a value on every failure path; callers ignore
        // it when false is returned.
        rule = new StyleRule();

        // An empty or whitespace colour means the entry is not coloured at all.
        if (string.IsNullOrWhiteSpace(colorHex))
            return false;

        try
        {
            var conditionalStyle = new Style(typeof(GridViewCell));

            // BrushConverter takes colour names or hex forms such as #RRGGBB and #AARRGGBB; any
            // string it cannot parse throws, and the catch below turns that into false.
            var brush = (Brush)_brushConverter.ConvertFromString(colorHex);

            if (brush == null)
                return false; // No color

            conditionalStyle.Setters.Add(new Setter(Control.BackgroundProperty, brush));
            // The text colour is chosen from the background so it stays readable; IdealTextColor
            // needs a SolidColorBrush, and a failed cast also ends in the catch.
            conditionalStyle.Setters.Add(new Setter(Control.ForegroundProperty, IdealTextColor(brush)));

            // Create style:
            rule = new StyleRule
            {
                Style = conditionalStyle
            };

            // The expression text is parsed into a LINQ expression that the selector checks for
            // each row; for example, left "Status", right "Open" and rightIsString true give
            // Status = 'Open'.
            rule.Condition = rightIsString ? (System.Linq.Expressions.Expression)_expressionTypeConverter.ConvertFrom($"{left} = '{right}'") : (System.Linq.Expressions.Expression)_expressionTypeConverter.ConvertFrom($"{left} = {right}"); // e.g. ProcessId = 1

            return true;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Brightness uses the weights 0.299, 0.587 and 0.114. For red (255,0,0) that is 76, and 255 −
    /// 76 = 179 ≥ 105, so the text is white. For yellow (255,255,0) it is 226, and 29 &lt; 105, so
    /// the text is black. Throws if the brush is not a SolidColorBrush.
    /// </summary>
    public Brush IdealTextColor(Brush brush)
    {
        Color color = ((SolidColorBrush)brush).Color;

        const int nThreshold = 105;
        int bgDelta = Convert.ToInt32((color.R * 0.299) + (color.G * 0.587) + (color.B * 0.114));
        return new SolidColorBrush((255 - bgDelta) < nThreshold ? Colors.Black : Colors.White);
    }

    private void OpenDetailsTabsMsgReceived(OpenDetailsTabsMsg msg)
    {
        // Messages for other modules are ignored.
        if (msg.ModuleId != (int)_module)
            return;

        // Each id opens or focuses its own tab, and the last id ends up selected; without a tab
        // control, one window message is sent per id.
        foreach (var instanceId in msg.InstanceIds)
        {
            this.OpenDetailsTab(instanceId);
        }
    }

    /// <summary>
    /// Switches to an existing details tab or creates a new one
    /// </summary>
    /// <param name="id">instanceId</param>
    private void OpenDetailsTab(int id)
    {
        // Tab Control is null when OpenDetailsWindow is used
        if (_tabControl == null)
        {
            WeakReferenceMessenger.Default.Send(new OpenDetailsWindowMsg((int)_module, id));
            return;
        }

        // An id that already has a tab is only brought forward, so no item gets two tabs.
        var tab = FindTabItemById(id);
        if (tab != null)
        {
            _tabControl.SelectedItem = tab;
            return;
        }

        var newTab = new RadTabItem();

        // Binding for duplicate details detection and dynamic tab header
        var duplicateTabFinder = new Binding("InstanceId");
        var tabTitleBinding = new Binding("InstanceDetails.ItemName");

        // Header config
        var detailsTabHeader = new DetailsTabHeader((int)_module, id);
        var eventToListenTo = DetailsTabHeader.HeaderTextProperty;

        // The escaped braces give the format "#{0}: {1}", so InstanceId 42 with ItemName Payroll
        // shows "#42: Payroll".
        var multiBinding = new MultiBinding()
        {
            Bindings = { duplicateTabFinder, tabTitleBinding },
            StringFormat = $"#{{0}}: {{1}}"
        };
        BindingOperations.SetBinding(detailsTabHeader, eventToListenTo, multiBinding);

        newTab.Header = detailsTabHeader;

        // Details views hosted in tabs are built with isPopup false.
        bool isPopup = false;
        switch (_module)
        {
            case ModuleType.Applications:
                newTab.DataContext = new ApplicationDetailsViewModel(id);

                newTab.Content = new ApplicationDetailsView(isPopup);
                break;
            case ModuleType.UserMigrations:
                newTab.DataContext = new UserMigrationDetailsViewModel(id);

                newTab.Content = new UserMigrationDetailsView(isPopup);
                break;
            case ModuleType.Devices:
                newTab.DataContext = new DeviceDetailsViewModel(id);

                newTab.Content = new DeviceDetailsView(isPopup);
                break;
            case ModuleType.Mailboxes:
                newTab.DataContext = new MailboxDetailsViewModel(id);

                newTab.Content = new MailboxDetailsView(isPopup);
                break;
            case ModuleType.BespokeModule:
                newTab.DataContext = new BespokeDetailsViewModel(id);

                newTab.Content = new BespokeDetailsView(isPopup);
                break;
            case ModuleType.DeploymentUnits:
                newTab.DataContext = new DeploymentUnitDetailsViewModel(id);

                newTab.Content = new DeploymentUnitDetailsView(isPopup);
                break;
            case ModuleType.Defects:
                newTab.DataContext = new DefectDetailsViewModel(id);

                newTab.Content = new DefectDetailsView(isPopup);
                break;
            case ModuleType.Contacts:
                newTab.DataContext = new ContactDetailsViewModel(id);

                newTab.Content = new ContactDetailsView(isPopup);
                break;
            // A module outside these eight throws before the tab is added to the control.
            default:
                throw new ArgumentException($"No Details window found for Module Type: {_module}");
        }

        // The drop-down text block is not inside the tab, so it gets the view model as its own
        // DataContext and reuses the same MultiBinding.
        var textBlock = new TextBlock { DataContext = newTab.DataContext };
        BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiBinding);

        newTab.DropDownContent = textBlock;

        _tabControl.Items.Add(newTab);
        _tabControl.SelectedItem = newTab;
    }

    private void CloseDetailsTabMsgReceived(CloseDetailsTabsMsg msg)
    {
        if (msg.ModuleId != (int)_module)
            return;

        // Windows opened by message are not tracked here, so nothing is closed when there is no
        // tab control.
        if (_tabControl == null)
            return;

        var tab = FindTabItemById(msg.InstanceId);
        if (tab == null) return;

        // If the details view model's LastChanceSaveCheck returns false, the tab stays open.
        if (tab.DataContext is IDetailsObservableObject detailsObj)
            if (!detailsObj.LastChanceSaveCheck()) return; 

        _tabControl.Items.Remove(tab);
        ((IDisposable)(tab.Content as DetailsViewBase))?.Dispose();

        tab = null;
    }

    private void SelectGridItemsByIdsMsgReceived(SelectGridItemsByIdsMsg msg)
    {
        if (msg.ModuleId != (int)_module)
            return;

        try
        {
            // The selection is cleared first, so it ends up empty even when the size checks below
            // return early.
            _grid.SelectedItems.Clear();

            // More than 1000 distinct ids selects nothing; for example, 1500 ids just clear the
            // selection.
            var deDuped = new HashSet<int>(msg.InstanceIds.Distinct());

            if (deDuped.Count > 1000) // this is an arbitrary condition
                return;
        
            var itemsToSelect = new HashSet<IId>();
            // Each grid item must implement IId; an item that does not throws, and the catch ends
            // the method with the selection as it was at that point.
            foreach (IId item in _grid.Items)
            {
                var containsId = deDuped.Contains(item.Id);
                if (containsId)
                {
                    itemsToSelect.Add(item);
                }
            }
            // At most 999 matches are selected; 1000 found rows leave the selection empty.
            if(itemsToSelect.Count < 1000) // this is an arbitrary condition
            {
                _grid.Select(itemsToSelect);
            }
            
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Finds and tab in tab control of matching Id
    /// </summary>
    public RadTabItem FindTabItemById(int id)
    {
        // Needs a non-null tab control, which every caller in this class checks first; only tabs
        // whose DataContext implements IInstanceId can match, and the first match is returned.
        foreach (RadTabItem tabItem in _tabControl.Items)
        {
            if (tabItem.DataContext is IInstanceId instanceId && instanceId.InstanceId == id)
            {
                return tabItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Tour command passed up from a tour enabled control and into the ModuleGrids
    /// </summary>
    public void ShowGuidedTour(object sender)
    {
        // Sender must be a RadButton; the string form of its CommandParameter names the tour step
        // to load.
        var tourStepName = ((RadButton)sender).CommandParameter.ToString();

        var calloutContent = (GuidedTourCallout)_guidedTourCallout.Content;
        calloutContent.LoadTour(tourStepName, _moduleConfig);
    }

    /// <summary>
    /// Builds the callout once per instance: ending the tour closes it, and moving to a step
    /// positions it.
    /// </summary>
    private void InitializeCallout()
    {
        var calloutContent = new GuidedTourCallout();

        calloutContent.EndTourClicked += (object sender, EventArgs args) =>
        {
            CalloutPopupService.Close(_guidedTourCallout);
        };

        calloutContent.MoveToControlCommand += GuidedTour_MoveToControlCommand;

        _guidedTourCallout = Tours.NewGuidedTourCallout(calloutContent);
    }

    private void GuidedTour_MoveToControlCommand(GuidedTourStep step)
    {
        // Every open callout is closed before the next anchor is looked for.
        CalloutPopupService.CloseAll();
        // Anchors are found by name in the parent element's name scope.
        var control = _parentFrameworkElement.FindName(step.FocusControl) as FrameworkElement;

        // A missing anchor is reported as an error message and the tour moves to its next step
        // without showing this one.
        if (control == null) // If control not found, move the tour to the next step
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Guided Tour could not find anchor : " + step.FocusControl, MsMessageStatus.Error));

            var content = (GuidedTourCallout)_guidedTourCallout.Content;
            content.MoveNext();
            return;
        }

        // The callout style is read again from its content on each step, and the layout is updated
        // before the callout is shown.
        _guidedTourCallout.Style = ((GuidedTourCallout)_guidedTourCallout.Content).GetStyle();
        _guidedTourCallout.UpdateLayout();

        switch (step.SpecialAction)
        {
            case GuidedTourSpecialAction.OpenGridViewContextMenu:
                // Opens context menu and keeps it open
                if (_parentFrameworkElement.FindName("GridContextMenu") is GridContextMenu gridContextMenu)
                {
                    if (_parentFrameworkElement.FindName("ToolBar") is RadToolBarTray toolBar)
                    {
                        gridContextMenu.PlacementTarget = toolBar;
                        gridContextMenu.IsOpen = true;
                    }
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewContextMenuAppRationalisationMenuItem:
                // Adds an extra step to the OpenGridViewContextMenu action where the Rationalisation MenuItem 
                // is expanded
                if (_parentFrameworkElement.FindName("GridContextMenu") is GridContextMenu gridContextMenu2)
                {
                    if (_parentFrameworkElement.FindName("ToolBar") is RadToolBarTray toolBar)
                    {
                        gridContextMenu2.PlacementTarget = toolBar;
                        gridContextMenu2.IsOpen = true;
                        // Same as the step above, and the rationalisation submenu is also
                        // expanded.
                        gridContextMenu2.AppRationalisationMenuItem.IsSubmenuOpen = true;
                    }
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewRibbonMenu:
                // Opens Ribbon Bar
                if (_parentFrameworkElement.FindName("GridRibbonView") is RadRibbonView ribbonView)
                {
                    // Standard layout and an expanded ribbon make the ribbon's controls visible as
                    // anchors.
                    ribbonView.LayoutMode = Telerik.Windows.Controls.RibbonLayout.Standard;
                    ribbonView.IsMinimized = false;
                }
                break;
            case GuidedTourSpecialAction.OpenGridViewSidePanel:
                // Opens side panel
                if (_parentFrameworkElement.FindName("SidePanelBar") is RadOutlookBar sidePanel)
                {
                    sidePanel.IsMinimized = false;
                }
                break;
        }

        // Shown at the anchor with the popup settings from the current step.
        CalloutPopupService.Show(_guidedTourCallout, control, step.GetCalloutPopupSettings());
    }
}
