/*
 * Drives a WPF screen that imports rows from a CSV or Excel file into one project module. Init
 * records the target module, builds from the project configuration the lists of fields a column
 * can map to, sets default match keys, then asks the user for a file and loads it with the Telerik
 * spreadsheet providers. Choosing a worksheet or toggling SkipFirstRow rebuilds ImportDescriptors,
 * one per column, which the user maps by hand, through AutoMatchColumns or from a saved contract.
 * BuildImportDataContract turns the current choices into an ImportDataContract, which is either
 * exported as JSON or sent with the file path to the module's update service as a preview or a
 * real import.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Shared.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Api;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Import;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.TextBased.Csv;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Collections.ObjectModel;
using System.ComponentModel;
using RalreLia.Shared.Project.Blueprints;
using RalreLia.Wpf.Extensions;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Shared.Project.Processes;
using RalreLia.Shared.Settings;

namespace RalreLia.Wpf.ViewModel.Import
{
    /// <summary>
    /// Holds all state for one import session. Most commands read members that only Init fills in,
    /// such as MatchOnFields, DetailFields and FilePath, so Init is expected to run before the view
    /// uses them.
    /// </summary>
    public class ImportDataViewModel : ObservableObject, IDisposable
    {
        /// <summary>
        /// A display name paired with a ModuleType.
        /// </summary>
        public class ImportModule
        {
            public string Name { get; set; }

            public ModuleType ModuleType { get; set; }
        }

        /// <summary>
        /// One built-in match-key checkbox. InternalName is the value copied into the contract's
        /// MatchOnKey when IsChecked is true, while Name and ToolTip are display text only. The
        /// interface is implemented by hand so that IsChecked changes made in code, as in
        /// LoadImportDataContract, reach the bound checkbox.
        /// </summary>
        public class MatchOn : INotifyPropertyChanged
        {
            public string Name { get; set; }
            public string InternalName { get; set; }

            public string ToolTip { get; set; }

            private bool _isChecked;
            /// <summary>
            /// Raises PropertyChanged on every set, even when the value does not change.
            /// </summary>
            public bool IsChecked
            {
                get => _isChecked;
                set
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }


            public event PropertyChangedEventHandler? PropertyChanged;

            /// <summary>
            /// CallerMemberName supplies the calling property's name when no name is passed;
            /// IsChecked passes its name explicitly.
            /// </summary>
            protected virtual void OnPropertyChanged(
                [System.Runtime.CompilerServices.CallerMemberName]
                string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

        }

        /// <summary>
        /// The module API and the project settings are resolved once from MainViewModel in the
        /// constructor. They are reused for the import call, the blueprint lookup and the module
        /// name used by auto-match.
        /// </summary>
        private readonly RalreLia.Api.Api _api;
        private readonly ProjectSettings _projectConfig;
        /// <summary>
        /// Stays Invalid until Init. It then selects the field lists, the default match keys, the
        /// service that runs the import, and the module a loaded contract must belong to.
        /// </summary>
        private ModuleType _targetModule = ModuleType.Invalid;

        /// <summary>
        /// Passed to FireAndForgetAsync together with each preview or import task.
        /// </summary>
        public ObservableIsBusy IsBusy { get; set; }

        /// <summary>
        /// A single dialog instance serves both the file pick in Init and ImportDataContract, so
        /// each caller sets its own Filter before showing it. RestoreDirectory puts the working
        /// directory back after a pick.
        /// </summary>
        private OpenFileDialog? _openFileDialog;

        private ObservableCollection<MatchOn> _matchOnFields;
        /// <summary>
        /// Init fills this per module with default ticks. LoadImportDataContract unticks every
        /// entry and then ticks the ones named in a contract.
        /// </summary>
        public ObservableCollection<MatchOn> MatchOnFields
        {
            get => _matchOnFields;
            set => SetProperty(ref _matchOnFields, value);
        }

        private ObservableCollection<ImportContractField> _matchOnCustom;
        /// <summary>
        /// Extra match keys taken as they are from a loaded contract and written back by
        /// BuildImportDataContract; this class never edits the entries.
        /// </summary>
        public ObservableCollection<ImportContractField> MatchOnCustom
        {
            get => _matchOnCustom;
            set => SetProperty(ref _matchOnCustom, value);
        }

        private ObservableCollection<ImportDescriptor> _importDescriptors;

        /// <summary>
        /// One entry per column of the active worksheet. Each entry holds the header, two sample
        /// values and the target the user chose in each field list. Replacing the collection drops
        /// every mapping; ReloadExcelFile avoids this by putting the old descriptor objects back.
        /// </summary>
        public ObservableCollection<ImportDescriptor> ImportDescriptors
        {
            get => _importDescriptors;
            set => SetProperty(ref _importDescriptors, value);
        }

        // COMMAND TO TOGGLE IGNORE FIELD
        public RelayCommand<ImportDescriptor> ToggleIgnoreRowCommand { get; private set; }
        /// <summary>
        /// Flips the Ignore flag on the descriptor bound to the clicked row.
        /// </summary>
        private void ToggleIgnoreRow(ImportDescriptor importDescriptor)
        {
            importDescriptor.Ignore = !importDescriptor.Ignore;
        }


        private bool _skipFirstRow = false;
        /// <summary>
        /// Moves the header row from index 0 to index 1. The setter re-runs
        /// PreviewExcelSheetHeaders, which replaces every descriptor, so column mappings made
        /// before the toggle are lost. Set it before mapping columns or loading a contract; a
        /// contract does not restore it.
        /// </summary>
        public bool SkipFirstRow
        {
            get => _skipFirstRow;
            set
            {
                SetProperty(ref _skipFirstRow, value);
                PreviewExcelSheetHeaders();
            }
        }

        private bool _createIfNotFound = false;
        /// <summary>
        /// Copied into the contract. ImportTask forces both this flag and UpdateIfFound to false
        /// for a preview.
        /// </summary>
        public bool CreateIfNotFound
        {
            get => _createIfNotFound;
            set => SetProperty(ref _createIfNotFound, value);
        }

        private bool _updateIfFound = true;
        /// <summary>
        /// Defaults to true while CreateIfNotFound defaults to false, so by default the contract
        /// asks for updates and not for new records.
        /// </summary>
        public bool UpdateIfFound
        {
            get => _updateIfFound;
            set => SetProperty(ref _updateIfFound, value);
        }

        private bool _importBlankFields = false;
        /// <summary>
        /// The three blank-value switches are only copied into the contract and restored from it;
        /// this class does not interpret them.
        /// </summary>
        public bool ImportBlankFields
        {
            get => _importBlankFields;
            set => SetProperty(ref _importBlankFields, value);
        }

        private bool _importBlankDates = false;
        public bool ImportBlankDates
        {
            get => _importBlankDates;
            set => SetProperty(ref _importBlankDates, value);
        }

        private bool _importBlankNumbers = false;
        public bool ImportBlankNumbers
        {
            get => _importBlankNumbers;
            set => SetProperty(ref _importBlankNumbers, value);
        }

        // show tabs depending on what module and project settings are in place
        private bool _showDetailFields = false;
        /// <summary>
        /// Each Show flag controls more than tab visibility: BuildImportDataContract and
        /// AutoMatchColumns also skip a tab whose flag is false. A mapping kept on such a tab is
        /// therefore left out of the contract.
        /// </summary>
        public bool ShowDetailFields
        {
            get => _showDetailFields;
            set => SetProperty(ref _showDetailFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _detailFields = null;
        /// <summary>
        /// Null until Init. Init always assigns a new collection, and LoadImportDataContract
        /// iterates it without a null check.
        /// </summary>
        public ObservableCollection<ImportFieldMapping> DetailFields
        {
            get => _detailFields;
            set => SetProperty(ref _detailFields, value);
        }

        private bool _showSpecialFields = false;
        /// <summary>
        /// Init always sets this to true, unlike the other Show flags, which come from the module's
        /// tab settings.
        /// </summary>
        public bool ShowSpecialFields
        {
            get => _showSpecialFields;
            set => SetProperty(ref _showSpecialFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _specialFields = null;
        /// <summary>
        /// Fixed extra targets that Init picks by module. They are keyed by
        /// ImportContractSpecialFields names rather than by project fields.
        /// </summary>
        public ObservableCollection<ImportFieldMapping> SpecialFields
        {
            get => _specialFields;
            set => SetProperty(ref _specialFields, value);
        }



        private bool _showDiscoveryFields = false;
        public bool ShowDiscoveryFields
        {
            get => _showDiscoveryFields;
            set => SetProperty(ref _showDiscoveryFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _discoveryFields = null;
        /// <summary>
        /// This list and the other custom-form lists below stay null when the module has no form of
        /// that kind. That is why LoadImportDataContract uses ?. and TryAutoMatchCustomFormField
        /// checks for null. Each entry's InternalName is the form field's id as text.
        /// </summary>
        public ObservableCollection<ImportFieldMapping> DiscoveryFields
        {
            get => _discoveryFields;
            set => SetProperty(ref _discoveryFields, value);
        }

        private bool _showCustomTab1Fields = false;
        /// <summary>
        /// Set from the module's tab settings, separately from CustomTab1Fields, so the tab can be
        /// shown while its list is still null. Both the contract builder and auto-match handle that
        /// case.
        /// </summary>
        public bool ShowCustomTab1Fields
        {
            get => _showCustomTab1Fields;
            set => SetProperty(ref _showCustomTab1Fields, value);
        }

        private ObservableCollection<ImportFieldMapping> _customTab1Fields = null;
        public ObservableCollection<ImportFieldMapping> CustomTab1Fields
        {
            get => _customTab1Fields;
            set => SetProperty(ref _customTab1Fields, value);
        }

        private bool _showCustomTab2Fields = false;
        public bool ShowCustomTab2Fields
        {
            get => _showCustomTab2Fields;
            set => SetProperty(ref _showCustomTab2Fields, value);
        }

        private ObservableCollection<ImportFieldMapping> _customTab2Fields = null;
        public ObservableCollection<ImportFieldMapping> CustomTab2Fields
        {
            get => _customTab2Fields;
            set => SetProperty(ref _customTab2Fields, value);
        }

        private bool _showConnectorFields = false;
        public bool ShowConnectorFields
        {
            get => _showConnectorFields;
            set => SetProperty(ref _showConnectorFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _connectorFields = null;
        public ObservableCollection<ImportFieldMapping> ConnectorFields
        {
            get => _connectorFields;
            set => SetProperty(ref _connectorFields, value);
        }

        private bool _showServicePlanFields = false;
        public bool ShowServicePlanFields
        {
            get => _showServicePlanFields;
            set => SetProperty(ref _showServicePlanFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _servicePlanFields = null;
        public ObservableCollection<ImportFieldMapping> ServicePlanFields
        {
            get => _servicePlanFields;
            set => SetProperty(ref _servicePlanFields, value);
        }

        private bool _showHiddenTabFields = false;
        public bool ShowHiddenTabFields
        {
            get => _showHiddenTabFields;
            set => SetProperty(ref _showHiddenTabFields, value);
        }

        private ObservableCollection<ImportFieldMapping> _hiddenTabFields = null;
        public ObservableCollection<ImportFieldMapping> HiddenTabFields
        {
            get => _hiddenTabFields;
            set => SetProperty(ref _hiddenTabFields, value);
        }


        private bool _addToBlueprint1Opt = false;
        /// <summary>
        /// BuildImportDataContract writes AddToBlueprint1Id only when this is true and
        /// AddBlueprint1 is set; choosing a blueprint on its own has no effect.
        /// </summary>
        public bool AddToBlueprint1Opt
        {
            get => _addToBlueprint1Opt;
            set => SetProperty(ref _addToBlueprint1Opt, value);
        }
        private bool _addToBlueprint2Opt = false;
        public bool AddToBlueprint2Opt
        {
            get => _addToBlueprint2Opt;
            set => SetProperty(ref _addToBlueprint2Opt, value);
        }

        public RelayCommand<object> AddToBlueprint1Command { get; private set; }
        /// <summary>
        /// Handler for the view's command. It accepts only a BlueprintTreeItem and ignores any
        /// other parameter, leaving the current choice in place.
        /// </summary>
        private void AddToBlueprint1(object bp)
        {
            if (bp is BlueprintTreeItem blueprintItem)
            {
                AddBlueprint1 = blueprintItem;
            }
        }

        private BlueprintTreeItem? _addBlueprint1;
        public BlueprintTreeItem? AddBlueprint1
        {
            get => _addBlueprint1;
            set => SetProperty(ref _addBlueprint1, value);
        }


        public RelayCommand<object> AddToBlueprint2Command { get; private set; }
        /// <summary>
        /// Same rule as AddToBlueprint1, applied to the second blueprint slot.
        /// </summary>
        private void AddToBlueprint2(object bp)
        {
            if (bp is BlueprintTreeItem blueprintItem)
            {
                AddBlueprint2 = blueprintItem;
            }
        }

        private BlueprintTreeItem? _addBlueprint2;
        public BlueprintTreeItem? AddBlueprint2 
        {
            get => _addBlueprint2;
            set => SetProperty(ref _addBlueprint2, value);
        }


        private bool _moveToProcess = false;
        /// <summary>
        /// As with the blueprint options, the process choice reaches the contract only while this
        /// is true and SelectedProcesses is not null. A sub-process chosen without a process is
        /// dropped.
        /// </summary>
        public bool MoveToProcess
        {
            get => _moveToProcess;
            set => SetProperty(ref _moveToProcess, value);
        }

        private List<SidePanelListItem>? _processes;
        /// <summary>
        /// Taken from the module's ProcessSidePanelList in Init. LoadImportDataContract looks up
        /// saved ids in this list and in each item's SecondLevel list.
        /// </summary>
        public List<SidePanelListItem>? Processes
        {
            get => _processes;
            set => SetProperty(ref _processes, value);
        }

        
        private SidePanelListItem? _selectedProcesses;
        public SidePanelListItem? SelectedProcesses
        {
            get => _selectedProcesses;
            set => SetProperty(ref _selectedProcesses, value);
        }

        private SidePanelListItem? _selectedSubProcesses;
        /// <summary>
        /// Sent only together with a selected process. LoadImportDataContract searches for it only
        /// in the chosen process's SecondLevel.
        /// </summary>
        public SidePanelListItem? SelectedSubProcesses
        {
            get => _selectedSubProcesses;
            set => SetProperty(ref _selectedSubProcesses, value);
        }


        private string _fileName;
        /// <summary>
        /// The file name without its folder, set in Init for display; nothing in this class reads
        /// it back.
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        private string _filePath;
        /// <summary>
        /// The full path used for every file read, for choosing between CSV and Excel by its
        /// ending, and as the path passed to the import service.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value);
        }




        private ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Worksheet> _workSheets;

        /// <summary>
        /// Every sheet of the most recently loaded workbook. Each load or reload replaces the
        /// collection instead of changing it.
        /// </summary>
        public ObservableCollection<Telerik.Windows.Documents.Spreadsheet.Model.Worksheet> WorkSheets
        {
            get => _workSheets;
            set => SetProperty(ref _workSheets, value);
        }

        private Worksheet _activeWorksheet;
        /// <summary>
        /// Setting a sheet always rebuilds ImportDescriptors through PreviewExcelSheetHeaders, even
        /// when the same sheet is set again, so mappings do not survive a sheet change.
        /// </summary>
        public Worksheet ActiveWorksheet
        {
            get => _activeWorksheet;
            set
            {
                SetProperty(ref _activeWorksheet, value);
                PreviewExcelSheetHeaders();
            }
        }

    #region Construct

        /// <summary>
        /// Wires the commands first and then resolves the services; the Ioc lookups assume
        /// MainViewModel is registered. No file is read until Init.
        /// </summary>
        public ImportDataViewModel()
        {
            IsBusy = new ObservableIsBusy();
            ImportDescriptors = new ObservableCollection<ImportDescriptor>();

            WireCommands();

            _api = Ioc.Default.GetService<MainViewModel>().Api;
            _projectConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
        }

        /// <summary>
        /// Prepares the screen for one module and loads a file the user picks. It returns false
        /// when the dialog is cancelled, when the workbook cannot be read or when an exception is
        /// caught, and true once a sheet is loaded. All field lists are built before the dialog
        /// opens, so they are set even when it returns false.
        /// </summary>
        public bool Init(ModuleType module)
        {
            _targetModule = module;

            var proj = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
            var hasDU = false;
            // hasDU stays false when the deployment-unit settings have no entry for this module;
            // otherwise it follows that entry's IsEnabled.
            var duc = proj.DeploymentUnit.ModuleConfig;
            if (duc.ContainsKey((int)module))
            {
                hasDU = duc[(int)module].IsEnabled;
            }

            // Every field list and tab flag below comes from this module's core configuration.
            var config = proj.Core[(int)_targetModule];

            DetailFields = new ObservableCollection<ImportFieldMapping>();
            // Sorting a bool in descending order puts visible fields first, then sorts each group
            // by DisplayName. For example, a visible "Zeta" is listed before a hidden "Alpha".
            foreach (var f in config.DetailFields.OrderByDescending(x => x.IsVisible).ThenBy(x => x.DisplayName))
            {
                // The id fields named here are offered whatever their read-only and visible
                // settings are. Other fields need one of the two next branches, or must be
                // editable and visible.
                if (f.MsInternalName == "AppId" || f.MsInternalName == "MigrationId" ||
                    f.MsInternalName == "DeviceId" || f.MsInternalName == "MailId" ||
                    f.MsInternalName == "BespokeId" || f.MsInternalName == "DefectId" ||
                    f.MsInternalName == "ContactId" || f.MsInternalName == "TaskId")
                {
                    DetailFields.Add(new ImportFieldMapping(f.MsInternalName, f.DisplayName));
                }
                else if (module == ModuleType.DeploymentUnits && (f.MsInternalName == "DeployUnitId" || f.MsInternalName == "TargetModule"))
                {
                    DetailFields.Add(new ImportFieldMapping(f.MsInternalName, f.DisplayName));
                }
                else if (hasDU && (f.MsInternalName == "DeployUnitId" || f.MsInternalName == "DeployUnit"))
                {
                    DetailFields.Add(new ImportFieldMapping(f.MsInternalName, f.DisplayName));
                }
                else
                {
                    // Any other field is offered only when its Ms settings make it editable and
                    // visible.
                    if (!f.MsIsReadOnly && f.MsIsVisible)
                    {
                        DetailFields.Add(new ImportFieldMapping(f.MsInternalName, f.DisplayName));
                    }
                }
            }

            SpecialFields = new ObservableCollection<ImportFieldMapping>();

            // SpecialFields is built in blocks, and the block order sets the order on screen. For
            // a module where IsCoreSixModule is true, the defect-link entries therefore come
            // before any Contacts or IsCoreFiveModule entries and before the second
            // IsCoreSixModule block.
            if (_targetModule == ModuleType.Applications)
            {
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AppStatus, "App Status"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.SupersededByAppId, "Superseded By App Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.SupersededByLegacyId, "Superseded By Legacy Id"));
            }

            if (ModuleTypeHelper.IsCoreSixModule(_targetModule))
            {
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DefectLinkInstanceId, "Defect Link to Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DefectLinkLegacyInstanceId, "Defect Link to Legacy Id"));
            }

            if (_targetModule == ModuleType.Contacts)
            {
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactLinkId, "Contact Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactLinkType, "Contact Type"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactMigrationId, "Link to Migration Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactAppId, "Link to App Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactDeviceId, "Link to Device Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactDeploymentUnitId, "Link to Deployment Unit Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactDefectId, "Link to Defect Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactTaskId, "Link to Task Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactBespokeId, "Link to Bespoke Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.ContactMailboxId, "Link to Mailbox Id"));
            }

            // "(Req)" and "(Opt)" in these labels are display text only; nothing in this class
            // checks that required entries are mapped.
            if (ModuleTypeHelper.IsCoreFiveModule(_targetModule))
            {
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DeployUnitName, "Deploy Unit Name (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DeployUnitSlotTime, "Deploy Unit Slot Time (Opt)"));
            }

            if (ModuleTypeHelper.IsCoreSixModule(_targetModule))
            {
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.IsArchived, "Is Archived"));

                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.CustomFieldId, "Custom Field Id (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.CustomFieldValue, "Custom Field Value (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.CustomFieldLastUpdated, "Custom Field - Date (Opt)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.CustomFieldUserName, "Custom Field - UserName (Opt))"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.CustomFieldLegacyId, "Custom Field LegacyId (Req)"));

                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.NoteText, "Add Note - Text (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.NoteDate, "Add Note - Date (Opt)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.NoteProcess, "Add Note - Process (Opt)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.NoteUserName, "Add Note - UserName (Opt))"));

                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.BlueprintId, "Blueprint Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.BlueprintPath, "Blueprint Path"));

                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DependencyChildModule, "Dependency Child Module (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DependencyChildId, "Dependency Child Id"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.DependencyChildLegacyId, "Dependency Child Legacy Id"));

                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AttachmentFileName, "Attachment File Name (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AttachmentType, "Attachment Type (Req)"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AttachmentAddedOn, "Attachment Added On"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AttachmentAddedBy, "Attachment Added By"));
                SpecialFields.Add(new ImportFieldMapping(ImportContractSpecialFields.AttachmentSearchFolder, "Attachment Search Folder (Req)"));
            }

            // Each flag needs the tab key to be present and the tab's IsVisible to be true. The &&
            // stops before the indexer when the key is missing, so a missing tab gives false
            // without throwing.
            ShowDetailFields = config.TabDictionary.ContainsKey(PrimaryModuleTabs.Details.Value) && config.TabDictionary[PrimaryModuleTabs.Details.Value].IsVisible;
            ShowSpecialFields = true;

            ShowDiscoveryFields = config.TabDictionary.ContainsKey(PrimaryModuleTabs.Discovery.Value) && config.TabDictionary[PrimaryModuleTabs.Discovery.Value].IsVisible;

            ShowCustomTab1Fields = config.TabDictionary.ContainsKey(PrimaryModuleTabs.CustomTab1.Value) && config.TabDictionary[PrimaryModuleTabs.CustomTab1.Value].IsVisible;
            ShowCustomTab2Fields = config.TabDictionary.ContainsKey(PrimaryModuleTabs.CustomTab2.Value) && config.TabDictionary[PrimaryModuleTabs.CustomTab2.Value].IsVisible;



            ShowServicePlanFields = config.TabDictionary.ContainsKey(AdditionalTabs.ServicePlans.Value) && config.TabDictionary[AdditionalTabs.ServicePlans.Value].IsVisible;
            ShowConnectorFields = config.TabDictionary.ContainsKey(AdditionalTabs.Connectors.Value) && config.TabDictionary[AdditionalTabs.Connectors.Value].IsVisible;
            ShowHiddenTabFields = config.TabDictionary.ContainsKey(PrimaryModuleTabs.HiddenTab.Value) && config.TabDictionary[PrimaryModuleTabs.HiddenTab.Value].IsVisible;

            // Each custom form is routed to the tab list it feeds. If two forms map to the same
            // tab, the one that comes later in the dictionary replaces the earlier list. Forms
            // without a case here add no import fields.
            foreach (var clientSection in config.CustomFormDictionary)
            {
                var formType = (CustomFormEnum)clientSection.Key;
                switch (formType)
                {
                    case CustomFormEnum.ApplicationDiscovery:
                    case CustomFormEnum.UserMigrationDiscovery:
                    case CustomFormEnum.DeviceMigrationDiscovery:
                    case CustomFormEnum.MailboxDiscovery:
                    case CustomFormEnum.BespokeDiscovery:
                    case CustomFormEnum.DeploymentUnitDiscovery:
                        DiscoveryFields = ParseCustomForm(clientSection.Value);
                        break;
                    case CustomFormEnum.ApplicationCustomTab1:
                    case CustomFormEnum.UserMigrationCustomTab1:
                    case CustomFormEnum.DeviceMigrationCustomTab1:
                    case CustomFormEnum.MailboxCustomTab1:
                    case CustomFormEnum.BespokeCustomTab1:
                    case CustomFormEnum.DeploymentUnitCustomTab1:
                        CustomTab1Fields = ParseCustomForm(clientSection.Value);
                        break;
                    case CustomFormEnum.ApplicationCustomTab2:
                    case CustomFormEnum.UserMigrationCustomTab2:
                    case CustomFormEnum.DeviceMigrationCustomTab2:
                    case CustomFormEnum.MailboxCustomTab2:
                    case CustomFormEnum.BespokeCustomTab2:
                    case CustomFormEnum.DeploymentUnitCustomTab2:
                        CustomTab2Fields = ParseCustomForm(clientSection.Value);
                        break;
                    case CustomFormEnum.ApplicationHiddenTab:
                    case CustomFormEnum.UserMigrationHiddenTab:
                    case CustomFormEnum.DeviceMigrationHiddenTab:
                    case CustomFormEnum.MailboxHiddenTab:
                    case CustomFormEnum.BespokeHiddenTab:
                    case CustomFormEnum.DeploymentUnitHiddenTab:
                        HiddenTabFields = ParseCustomForm(clientSection.Value);
                        break;
                    case CustomFormEnum.ApplicationConnectors:
                    case CustomFormEnum.UserMigrationConnectors:
                    case CustomFormEnum.DeviceMigrationConnectors:
                    case CustomFormEnum.MailboxConnectors:
                    case CustomFormEnum.BespokeConnectors:
                    case CustomFormEnum.DeploymentUnitConnectors:
                        ConnectorFields = ParseCustomForm(clientSection.Value);
                        break;
                    case CustomFormEnum.ApplicationServicePlans:
                    case CustomFormEnum.UserMigrationServicePlans:
                    case CustomFormEnum.DeviceMigrationServicePlans:
                    case CustomFormEnum.MailboxServicePlans:
                    case CustomFormEnum.BespokeServicePlans:
                    case CustomFormEnum.DeploymentUnitServicePlans:
                        ServicePlanFields = ParseCustomForm(clientSection.Value);
                        break;
                }
            }

            Processes = config.ProcessSidePanelList;

            // Both match lists are created again here, so calling Init a second time discards
            // whatever an earlier contract loaded.
            MatchOnFields = new ObservableCollection<MatchOn>();
            MatchOnCustom = new ObservableCollection<ImportContractField>();
            // The default ticks per module become the match keys unless the user or a contract
            // changes them. Modules not listed get no built-in keys, which leaves only
            // MatchOnCustom.
            switch (_targetModule)
            {
                case ModuleType.Applications: // 1
                    MatchOnFields.Add(new MatchOn() { Name = "On App Id", InternalName = "matchOnAppId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Customer Id", InternalName = "matchOnCustomerId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Full Current Name", InternalName = "matchOnCurrentName", IsChecked = true, ToolTip = "Matches App Vendor-Name-Version as currently seen in the UI" });
                    MatchOnFields.Add(new MatchOn() { Name = "On Full Original Name", InternalName = "matchOnOriginalName", IsChecked = false, ToolTip = "Matches App Vendor-Name-Version as it was originally when imported into MS" });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.UserMigrations:  // 2
                    MatchOnFields.Add(new MatchOn() { Name = "On Migration Id", InternalName = "matchOnMigrationId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Sam Account", InternalName = "matchOnSamAccount", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On AD SID", InternalName = "matchOnAdSid", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On AD UPN", InternalName = "matchOnUserPrincipalName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Azure Id", InternalName = "matchOnAzObjectId", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Employee Id", InternalName = "matchOnEmployeeId", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Email", InternalName = "matchOnEmail", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Full Name", InternalName = "matchOnFullName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.Devices:  // 3
                    MatchOnFields.Add(new MatchOn() { Name = "On Device Id", InternalName = "matchOnDeviceId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Hostname", InternalName = "matchOnHostname", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Asset Tag", InternalName = "matchOnAssetTag", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On AD Sid", InternalName = "matchOnAdSid", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Azure Id", InternalName = "matchOnAzObjectId", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Azure Device Id", InternalName = "matchOnAzDeviceId", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On InTune Id", InternalName = "matchOnInTuneId", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On SmBios Guid", InternalName = "matchOnSmBiosGuid", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.Mailboxes:  // 4
                    MatchOnFields.Add(new MatchOn() { Name = "On Mail Id", InternalName = "matchOnMailId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On AD Sid", InternalName = "matchOnAdSid", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Mailbox Name All", InternalName = "matchOnMailboxFullName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Mailbox Name", InternalName = "matchOnMailboxName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.BespokeModule:  // 5
                    MatchOnFields.Add(new MatchOn() { Name = "On Bespoke Id", InternalName = "matchOnBespokeId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On AD Sid", InternalName = "matchOnAdSid", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Bespoke Full Name", InternalName = "matchOnBespokeFullName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Bespoke Name", InternalName = "matchOnBespokeName", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.DeploymentUnits:  // 6
                    MatchOnFields.Add(new MatchOn() { Name = "On DeployUnit Id", InternalName = "matchOnDeployUnitId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On DeployUnit Name", InternalName = "matchOnDeployUnitName", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.Contacts: //12
                    MatchOnFields.Add(new MatchOn() { Name = "On Contact Id", InternalName = "matchOnContactId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.Defects:  // 8
                    MatchOnFields.Add(new MatchOn() { Name = "On Defect Id", InternalName = "matchOnDefectId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Short Description", InternalName = "matchOnShortDescription", IsChecked = false });
                    MatchOnFields.Add(new MatchOn() { Name = "On Legacy Id", InternalName = "matchOnLegacyId", IsChecked = false });
                    break;
                case ModuleType.Tasks: //14
                    MatchOnFields.Add(new MatchOn() { Name = "On Task Id", InternalName = "matchOnTaskId", IsChecked = true });
                    MatchOnFields.Add(new MatchOn() { Name = "On Subject", InternalName = "matchOnSubject", IsChecked = false });
                    break;
                default:
                    break;

            }

            try
            {
                // ??= keeps one dialog across calls. The filter is set again because
                // ImportDataContract uses the same instance with a .txt filter.
                _openFileDialog ??= new OpenFileDialog { RestoreDirectory = true };
                _openFileDialog.Filter = "Excel Worksheets (*.csv;*.xls;*.xlsx;*.xlsm)|*.csv;*.xls;*.xlsx;*.xlsm";

                var result = _openFileDialog.ShowDialog();

                // ShowDialog returns a nullable bool; null and false both mean that no file was
                // chosen.
                if (result != true)
                {
                    return false;
                }

                FilePath = _openFileDialog.FileName;
                FileName = Path.GetFileName(_openFileDialog.FileName);

                // A false return means PreviewExcelFile has already shown its own message box.
                var loaded = PreviewExcelFile();
                if (!loaded) { return false; }
            }
            catch (System.IO.InvalidDataException)
            {
                // InvalidDataException is not an IOException, so it is handled here and never
                // reaches the next catch.
                var window = ConfirmWindow.ShowErrorMessage("Invalid File", $"Import file was not .", "OK");
                return false;
            }
            catch (System.IO.IOException)
            {
                // A FileNotFoundException from PreviewExcelFile for a missing path is an
                // IOException, so it is shown by this handler too.
                var window = ConfirmWindow.ShowErrorMessage("File in use", $"The import file was not recognised as a valid Excel file. Please open in Excel and Save As a new file to repair.", "OK");
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure, such as an error while reading a CSV file, is shown with the
                // full exception text.
                MessageBox.Show(ex.ToString());
                return false;
            }

            return true;
        }


    #endregion

    #region Wire up commands

        /// <summary>
        /// Called once from the constructor. The command properties have private setters and are
        /// not replaced later.
        /// </summary>
        private void WireCommands()
        {
            ToggleIgnoreRowCommand = new RelayCommand<ImportDescriptor>(ToggleIgnoreRow);

            AddToBlueprint1Command = new RelayCommand<object>(AddToBlueprint1);
            AddToBlueprint2Command = new RelayCommand<object>(AddToBlueprint2);

            ImportDataCommand = new RelayCommand(ImportData);
            ReloadImportFileCommand = new RelayCommand(ReloadImportFile);
            PreviewImportDataCommand = new RelayCommand(PreviewImportData);
            ExportDataContractCommand = new RelayCommand(ExportDataContract);
            ImportDataContractCommand = new RelayCommand(ImportDataContract);
            AutoMatchColumnsCommand = new RelayCommand(AutoMatchColumns);
        }

        public RelayCommand ExportDataContractCommand { get; private set; }

        /// <summary>
        /// Serializes the current choices for the active sheet as indented JSON. With no sheet
        /// loaded, reading ActiveWorksheet.Name throws, and the catch sends the failure message
        /// with the exception text.
        /// </summary>
        private void ExportDataContract()
        {
            try
            {
                var jsonString =
                    JsonConvert.SerializeObject(BuildImportDataContract(ActiveWorksheet.Name), Formatting.Indented);

                // The saved file holds JSON text despite the .txt filter; ImportDataContract reads
                // the same format back.
                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "Import Contract(*.txt)|*.txt|All(*.*)|*";
                if (dlg.ShowDialog() == true)
                {
                    File.WriteAllText(dlg.FileName, jsonString);
                }

            }
            catch (Exception ex)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Failed to export Import Data Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
                return;
            }

            WeakReferenceMessenger.Default.Send(new MsMessage("Import Data Contract exported successfully", MsMessageStatus.Success));
        }

        public RelayCommand ImportDataContractCommand { get; private set; }

        /// <summary>
        /// Loads a saved contract and applies it to the current field lists and descriptors. It
        /// does not change the loaded file, the sheet or SkipFirstRow, so the column indexes in the
        /// contract are matched against whichever sheet is open.
        /// </summary>
        private void ImportDataContract()
        {
            try
            {
                _openFileDialog ??= new OpenFileDialog { RestoreDirectory = true };
                _openFileDialog.Filter = "Import Data Contract(*.txt)|*.txt|All(*.*)|*";

                var result = _openFileDialog.ShowDialog();

                if (result != true)
                {
                    return;
                }

                var jsonString = File.ReadAllText(_openFileDialog.FileName);
                var importDataContract = (ImportDataContract?)JsonConvert.DeserializeObject<ImportDataContract>(jsonString);

                if (importDataContract == null)
                {
                    var window = ConfirmWindow.ShowWarning("Invalid Import Data Contract", $"Invalid Import Data Contract", "OK", "");
                    return;
                }

                // A contract saved for another module is refused before any setting changes, and
                // the message names both modules.
                if (importDataContract.TargetModule != (int)_targetModule)
                {
                    var window = ConfirmWindow.ShowWarning("Invalid Import Data Contract", $"This import contract is for {(ModuleType)importDataContract.TargetModule}, not {_targetModule}", "OK", "");
                    return;
                }

                LoadImportDataContract(importDataContract);
            }
            catch (Exception ex)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Failed to open Import Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
                return;
            }

            WeakReferenceMessenger.Default.Send(new MsMessage("Import Contract loaded successfully", MsMessageStatus.Success));
        }


        public RelayCommand ReloadImportFileCommand { get; private set; }

        /// <summary>
        /// Re-reads the file from disk and keeps the column mappings; ReloadExcelFile does the
        /// work.
        /// </summary>
        private void ReloadImportFile()
        {
            try
            {
                ReloadExcelFile();
                WeakReferenceMessenger.Default.Send(new MsMessage("Import File Reloaded", MsMessageStatus.Success));
            }
            catch (System.IO.IOException)
            {
                // A FileNotFoundException from ReloadExcelFile is an IOException too, so a missing
                // file also shows this message.
                var window = ConfirmWindow.ShowErrorMessage("File in use", $"The import file is in use, please close the file and try again.", "OK");
                return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }


        public RelayCommand PreviewImportDataCommand { get; private set; }

        private void PreviewImportData()
        {
           // ImportTask(true) runs synchronously up to its first await. The selection check and
           // the file-lock check therefore run on the calling thread before FireAndForgetAsync
           // receives the task.
           TaskUtilities.FireAndForgetAsync(ImportTask(true), IsBusy, "", false);
        }

        public RelayCommand ImportDataCommand { get; private set; }

        /// <summary>
        /// Only a real import asks for confirmation; a preview goes straight to ImportTask.
        /// </summary>
        private void ImportData()
        {
            var result = ConfirmWindow.ShowConfirm("Confirm Import", "Confirm Import, this will change data. You can use the 'Preview Import' to test your settings first.", "Import");

            if (!result)
            {
                return;
            }

            TaskUtilities.FireAndForgetAsync(ImportTask(false), IsBusy, "", false);
        }


        /// <summary>
        /// Builds the contract, checks that the file is not held open, sends the path and the
        /// contract to the module's update service, and shows the report it returns. A warning or
        /// error returns early, before the service is called.
        /// </summary>
        private async Task ImportTask(bool isPreview)
        {
            // A chosen file and a named active sheet are both required. The warning goes to the
            // messenger rather than to a dialog.
            if (string.IsNullOrWhiteSpace(FilePath) || ActiveWorksheet == null || string.IsNullOrWhiteSpace(ActiveWorksheet.Name))
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("No Import Excel file / worksheet selected", MsMessageStatus.Warning));
                return;
            }

            var importDataContract = BuildImportDataContract(ActiveWorksheet.Name);

            importDataContract.FileType =
                FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase)
                    ? RalreLia.Shared.Project.Import.ImportDataContract.FileTypes.Csv
                    : RalreLia.Shared.Project.Import.ImportDataContract.FileTypes.Excel;

            // A preview sends the same mappings with both create and update switched off.
            if (isPreview)
            {
                importDataContract.CreateIfNotFound = false;
                importDataContract.UpdateIfFound = false;
            }

            try
            {
                // Opening with FileShare.None fails while any other handle is open on the file,
                // for example a spreadsheet program that still has it open; the stream is closed
                // at once. Any failure here, a missing file included, shows the in-use message.
                var st = File.Open(FilePath, FileMode.Open, FileAccess.Read, FileShare.None);
                st.Close();
            }
            catch (Exception)
            {
                var window = ConfirmWindow.ShowErrorMessage("File in use", $"The import file is in use, please close the file and try again.", "OK");
                return;
            }

            // The service receives only the path and the contract. The workbook held in memory for
            // the preview, including the CSV date rewrite, is not sent.
            var service = _api.ServiceLocator.Base(_targetModule);
            var report = await service.Update.ImportDataFromFileAsync(FilePath, importDataContract);

            string result = report.GetReport(true, _targetModule.ToString());
            // The report is shown in a large window with no Cancel button; the out value is
            // discarded.
            GetInputWindow.TryGetInput("Import Report", "", result, true, "", new List<string> { "LargeWindow", "HideCancel" }, out string nonsense);
        }



        #endregion

        #region Importer Contract

        /// <summary>
        /// Applies a saved contract to the current screen. Options are copied over. Process and
        /// blueprint choices are cleared and selected again only if their saved ids still exist.
        /// Match keys are replaced, and column mappings are applied again by column position.
        /// </summary>
        private void LoadImportDataContract(ImportDataContract contract)
        {
            CreateIfNotFound = contract.CreateIfNotFound;
            UpdateIfFound = contract.UpdateIfFound;
            ImportBlankFields = contract.ImportBlankFields;
            ImportBlankDates = contract.ImportBlankDates;
            ImportBlankNumbers = contract.ImportBlankNumbers;

            // These two assignments write into the contract that was passed in, replacing its
            // saved module and start row with the current ones. The start row follows the
            // SkipFirstRow checkbox, not the saved value.
            contract.TargetModule = (int)_targetModule;

            contract.StartDataRowIndex = SkipFirstRow == true ? 1 : 0;

            MoveToProcess = false;
            SelectedProcesses = null;
            SelectedSubProcesses = null;

            // A saved process id that no longer exists leaves MoveToProcess off. The sub-process
            // is looked up only inside the process that was found.
            if (contract.MoveToProcessId != null)
            {
                var process = Processes.FirstOrDefault(x => x.Id == contract.MoveToProcessId);
                if (process != null)
                {
                    MoveToProcess = true;
                    SelectedProcesses = process;

                    if (contract.MoveToSubProcessId != null)
                    {
                        var subProcess = process.SecondLevel.FirstOrDefault(x => x.Id == contract.MoveToSubProcessId);
                        if (subProcess != null)
                        {
                            SelectedSubProcesses = subProcess;
                        }
                    }

                }
            }

            AddToBlueprint1Opt = false;
            AddToBlueprint2Opt = false;

            AddBlueprint1 = null;
            AddBlueprint2 = null;

            // A blueprint id the project cannot find leaves the option off and the slot empty.
            if (contract.AddToBlueprint1Id != null)
            {
                if (_projectConfig.TryFindBlueprint(contract.AddToBlueprint1Id.Value, out var bp1))
                {
                    AddToBlueprint1Opt = true;
                    AddBlueprint1 = bp1;
                }
            }

            if (contract.AddToBlueprint2Id != null)
            {
                if (_projectConfig.TryFindBlueprint(contract.AddToBlueprint2Id.Value, out var bp2))
                {
                    AddToBlueprint2Opt = true;
                    AddBlueprint2 = bp2;
                }
            }

            // The previous custom match keys are dropped even when the contract has none.
            MatchOnCustom = new ObservableCollection<ImportContractField>();
            if (contract.MatchOnCustom != null && contract.MatchOnCustom.Any())
            {
                foreach (var item in contract.MatchOnCustom)
                {
                    MatchOnCustom.Add(item);
                }
            }

            // Every built-in key is unticked first, so only the contract's keys end up ticked.
            // Names are compared without regard to case, and names not in MatchOnFields are
            // skipped.
            foreach (var item in MatchOnFields)
            {
                item.IsChecked = false;
            }

            foreach (var c in contract.MatchOnKey)
            {
                foreach (var item in MatchOnFields)
                {
                    if (item.InternalName.Equals(c, StringComparison.InvariantCultureIgnoreCase))
                    {
                        item.IsChecked = true;
                    }
                }
            }

            // If several contract entries name the same column, the last match found in the list
            // wins. Example: an entry with ColumnIndex 2 and TargetField "Title" sets DetailField
            // on the third descriptor when DetailFields contains an item whose InternalName is
            // "title" in any case.
            var columnIndex = 0;
            foreach (var importDescriptor in ImportDescriptors)
            {
                var preMatchedDetailFields = contract.ImportDetailFields
                    .Where(x => x.ColumnIndex == columnIndex).ToList();
                foreach (var preMatchedField in preMatchedDetailFields)
                {
                    var matchf = DetailFields.FirstOrDefault(x 
                        => x.InternalName.Equals(preMatchedField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchf != null)
                    {
                        importDescriptor.DetailField = matchf;
                    }
                }

                var preMatchedSpecialFields = contract.ImportSpecialFields.Where(x => x.ColumnIndex == columnIndex).ToList();
                foreach (var preMatchedSpecialField in preMatchedSpecialFields)
                {
                    var matchf = SpecialFields.FirstOrDefault(x => x.InternalName.Equals(preMatchedSpecialField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchf != null)
                    {
                        importDescriptor.SpecialField = matchf;
                    }
                }


                // A custom entry carries only the target id, not the tab it came from. Each entry
                // is therefore tried against all six custom-form lists, and it sets every tab
                // where that id appears.
                var preMatchedCustomFields = contract.ImportCustomFields.Where(x => x.ColumnIndex == columnIndex).ToList();
                foreach (var preMatchedCustomField in preMatchedCustomFields)
                {
                    var matchd = DiscoveryFields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchd != null)
                    {
                        importDescriptor.DiscoveryField = matchd;
                    }

                    var match1 = CustomTab1Fields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (match1 != null)
                    {
                        importDescriptor.CustomTab1Field = match1;
                    }

                    var match2 = CustomTab2Fields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (match2 != null)
                    {
                        importDescriptor.CustomTab2Field = match2;
                    }

                    var matchh = HiddenTabFields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchh != null)
                    {
                        importDescriptor.HiddenTabField = matchh;
                    }

                    var matchc = ConnectorFields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchc != null)
                    {
                        importDescriptor.ConnectorField = matchc;
                    }

                    var matchp = ServicePlanFields?.FirstOrDefault(x
                        => x.InternalName.Equals(preMatchedCustomField.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (matchp != null)
                    {
                        importDescriptor.ServicePlanField = matchp;
                    }
                }

                columnIndex++;
            }
        }

        /// <summary>
        /// Builds a contract from the current screen state. It reads the view model without
        /// changing it and stores workSheetName as given.
        /// </summary>
        private ImportDataContract BuildImportDataContract(string workSheetName)
        {
            var uic = new ImportDataContract();

            uic.CreateIfNotFound = CreateIfNotFound;
            uic.UpdateIfFound = UpdateIfFound;
            uic.ImportBlankFields = ImportBlankFields;
            uic.ImportBlankDates = ImportBlankDates;
            uic.ImportBlankNumbers = ImportBlankNumbers;


            uic.TargetModule = (int)_targetModule;
            // The file type follows the ending of the path: "data.csv" gives Csv, while ".xlsx",
            // ".xlsm" and ".xls" all give Excel. FilePath must be set, or EndsWith throws.
            uic.FileType = FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase)
                        ? RalreLia.Shared.Project.Import.ImportDataContract.FileTypes.Csv
                        : RalreLia.Shared.Project.Import.ImportDataContract.FileTypes.Excel;

            uic.WorkSheetName = workSheetName;
            // 0 when the header is the first row, 1 when SkipFirstRow moves it to the second row.
            uic.StartDataRowIndex = SkipFirstRow == true ? 1 : 0;

            uic.MoveToProcessId = null;
            uic.MoveToSubProcessId = null;
            // A process id is sent only when MoveToProcess is ticked and a process is chosen; a
            // sub-process also needs a chosen process.
            if (MoveToProcess && SelectedProcesses != null)
            {
                uic.MoveToProcessId = SelectedProcesses.Id;

                if (SelectedSubProcesses != null)
                {
                    uic.MoveToSubProcessId = SelectedSubProcesses.Id;
                }
            }

            uic.AddToBlueprint1Id = null;
            if (AddToBlueprint1Opt && AddBlueprint1 != null)
            {
                uic.AddToBlueprint1Id = AddBlueprint1.ItemId;
            }


            uic.AddToBlueprint2Id = null;
            if (AddToBlueprint2Opt && AddBlueprint2 != null)
            {
                uic.AddToBlueprint2Id = AddBlueprint2.ItemId;
            }

            // MatchOnKey lists the InternalName of each ticked built-in key in list order.
            // MatchOnCustom entries are then copied into a new list.
            uic.MatchOnKey = new List<string>();
            foreach (var item in MatchOnFields)
            {
                if (item.IsChecked == true)
                {
                    uic.MatchOnKey.Add(item.InternalName);
                }
            }

            uic.MatchOnCustom = new List<ImportContractField>();
            if (MatchOnCustom != null)
            {
                foreach (var item in MatchOnCustom)
                {
                    uic.MatchOnCustom.Add(item);
                }
            }


            // Only descriptors whose RowIndicatorStatus equals 1 contribute. One column can add
            // several entries, one for each tab where it is mapped and whose Show flag is true.
            // Every custom-form tab goes into ImportCustomFields, while detail and special
            // mappings go into their own lists. Each entry pairs the descriptor's ColumnIndex with
            // the field's InternalName.
            foreach (var item in ImportDescriptors)
            {
                // ignore rows
                if (item.RowIndicatorStatus == 1)
                {
                    if (ShowDetailFields && item.DetailField != null)
                    {
                        uic.ImportDetailFields.Add(new ImportContractField(item.ColumnIndex, item.DetailField.InternalName));
                    }

                    if (ShowSpecialFields && item.SpecialField != null)
                    {
                        uic.ImportSpecialFields.Add(new ImportContractField(item.ColumnIndex, item.SpecialField.InternalName));
                    }

                    if (ShowDiscoveryFields && item.DiscoveryField != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.DiscoveryField.InternalName));
                    }

                    if (ShowCustomTab1Fields && item.CustomTab1Field != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.CustomTab1Field.InternalName));
                    }

                    if (ShowCustomTab2Fields && item.CustomTab2Field != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.CustomTab2Field.InternalName));
                    }

                    if (ShowConnectorFields && item.ConnectorField != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.ConnectorField.InternalName));
                    }

                    if (ShowServicePlanFields && item.ServicePlanField != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.ServicePlanField.InternalName));
                    }

                    if (ShowHiddenTabFields && item.HiddenTabField != null)
                    {
                        uic.ImportCustomFields.Add(new ImportContractField(item.ColumnIndex, item.HiddenTabField.InternalName));
                    }
                }
            }

            return uic;
        }

        #endregion


        #region Auto Match Function

        public RelayCommand AutoMatchColumnsCommand { get; private set; }

        /// <summary>
        /// Fills in targets from the header names. Headers are trimmed and lower-cased and every
        /// test ignores case, so a header " Title " matches a field named "TITLE". On each tab the
        /// first matching field wins, and an existing choice is replaced only when a match is
        /// found, so hand-made mappings on tabs with no match are kept.
        /// </summary>
        private void AutoMatchColumns()
        {
            // Used as a prefix. With a module name "Mod" and a detail field "Title", the header
            // "mod_title" matches.
            var moduleName = _projectConfig.ProjectHelpers.GetModuleInternalName((int)_targetModule);

            foreach (var importDescriptor in ImportDescriptors)
            {
                var check = importDescriptor.ImportColumnName.Trim().ToLower();

                //match detail fields
                if (ShowDetailFields)
                {
                    foreach (var field in DetailFields)
                    {
                        // Three forms are accepted: the module prefix plus the internal name, the
                        // internal name alone, or the field's CustomName.
                        if (check.Equals(moduleName + "_" + field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                           check.Equals(field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                           check.Equals(field.CustomName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            importDescriptor.DetailField = field;
                            break;
                        }
                    }
                }


                if (ShowSpecialFields)
                {
                    foreach (var field in SpecialFields)
                    {
                        if (check.Equals(moduleName + "_" + field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                           check.Equals(field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                           check.Equals(field.CustomName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            importDescriptor.SpecialField = field;
                            break;
                        }
                    }
                }

                // Custom-form tabs use TryAutoMatchCustomFormField, which also accepts a
                // CustomField_ prefix and the last part of the section path.
                if (ShowDiscoveryFields)
                {
                    if (TryAutoMatchCustomFormField(check, DiscoveryFields, out var fieldMapping))
                    {
                        importDescriptor.DiscoveryField = fieldMapping;
                    }
                }

                if (ShowCustomTab1Fields)
                {
                    if (TryAutoMatchCustomFormField(check, CustomTab1Fields, out var fieldMapping))
                    {
                        importDescriptor.CustomTab1Field = fieldMapping;
                    }
                }

                if (ShowCustomTab2Fields)
                {
                    if (TryAutoMatchCustomFormField(check, CustomTab2Fields, out var fieldMapping))
                    {
                        importDescriptor.CustomTab2Field = fieldMapping;
                    }
                }

                if (ShowConnectorFields)
                {
                    if (TryAutoMatchCustomFormField(check, ConnectorFields, out var fieldMapping))
                    {
                        importDescriptor.ConnectorField = fieldMapping;
                    }
                }

                if (ShowServicePlanFields)
                {
                    if (TryAutoMatchCustomFormField(check, ServicePlanFields, out var fieldMapping))
                    {
                        importDescriptor.ServicePlanField = fieldMapping;
                    }
                }

                if (ShowHiddenTabFields)
                {
                    if (TryAutoMatchCustomFormField(check, HiddenTabFields, out var fieldMapping))
                    {
                        importDescriptor.HiddenTabField = fieldMapping;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first field whose id or names match headerName, ignoring case. A null list,
        /// as for a module without that form, gives false.
        /// </summary>
        private bool TryAutoMatchCustomFormField(string headerName, ObservableCollection<ImportFieldMapping> fields, out ImportFieldMapping fieldMapping)
        {
            if (fields == null)
            {
                fieldMapping = null;
                return false;
            }

            foreach (var field in fields)
            {
                // Takes the text after the last backslash, or the whole name when there is none,
                // because LastIndexOf returns -1 and adding 1 gives 0. Example: "General\Owner"
                // gives "Owner", so the header "owner" matches.
                var shortCustomName = field.CustomName.Substring(field.CustomName.LastIndexOf('\\') + 1);
                // label name match
                if (headerName.Equals(field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                    headerName.Equals("CustomField_" + field.InternalName, StringComparison.InvariantCultureIgnoreCase) ||
                    headerName.Equals(field.CustomName, StringComparison.InvariantCultureIgnoreCase)
                    )
                {
                    fieldMapping = field;
                    return true;
                }

                // file shortened label name match
                if (headerName.Equals(shortCustomName, StringComparison.InvariantCultureIgnoreCase)
                )
                {
                    // The short name is tested right after the full names of the same field. An
                    // earlier field whose short name matches therefore wins over a later field
                    // whose full name matches.
                    fieldMapping = field;
                    return true;
                }
            }
            fieldMapping = null;
            return false;
        }

        /// <summary>
        /// Turns a module's custom form into import targets. Hidden sections are skipped as a
        /// whole, and a field is kept only if it is editable, visible and a data control. The
        /// target key is the field id as text and the label is "Section\Field", so the same field
        /// name in two sections stays distinct.
        /// </summary>
        private ObservableCollection<ImportFieldMapping> ParseCustomForm(List<CustomClientSection> sections)
        {
            var items = new ObservableCollection<ImportFieldMapping>();

            foreach (var customClientSection in sections)
            {
                if (!customClientSection.IsVisible)
                {
                    continue;
                }

                foreach (var customFormField in customClientSection.CustomFormFields)
                {
                    if (!customFormField.IsReadOnly && customFormField.IsVisible && customFormField.IsDataControl())
                    {
                        var name = customClientSection.SectionName + "\\" + customFormField.FieldName;
                        items.Add(new ImportFieldMapping(customFormField.FieldId.ToString(), name, customFormField.ToolTip));
                    }
                }
            }

            return items;
        }


        #endregion

        #region Excel and CSV Preview (Worksheet, headers, file names)


        /// <summary>
        /// Loads FilePath into WorkSheets and ActiveWorksheet, and setting ActiveWorksheet rebuilds
        /// ImportDescriptors. A missing path throws FileNotFoundException. Files ending in csv go
        /// through the CSV provider, and any error there reaches the caller; every other ending is
        /// read as xlsx, and a failure is reported in a message box with a false return.
        /// </summary>
        private bool PreviewExcelFile()
        {
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("File not found", FilePath);
            }

            // Cleared first; on success the ActiveWorksheet setter fills it again.
            ImportDescriptors = new ObservableCollection<ImportDescriptor>();

            if (FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
            {
                var formatProvider = new CsvFormatProvider();

                using (Stream input = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    // Both providers get a ten-minute import timeout.
                    var workbook = formatProvider.Import(input, TimeSpan.FromMinutes(10));

                    // Scans rows 0 to max(RowCount, 2) - 1 and columns 0 to the last used column.
                    // Even a one-row sheet therefore has its first two rows checked.
                    for (int r = 0; r < Math.Max(workbook.ActiveWorksheet.UsedCellRange.RowCount, 2); r++)
                    {
                        for (int c = 0; c <= workbook.ActiveWorksheet.UsedCellRange.ToIndex.ColumnIndex; c++)
                        {
                            // Cells formatted as dd/mm/yyyy, in any case, lose that format.
                            // Numeric ones are rewritten as text through DateTime.FromOADate and
                            // the dd/MM/yyyy pattern, so the preview shows a date string instead
                            // of a serial number, and any time part is dropped. Only the workbook
                            // in memory changes, not the file.
                            var checkType = workbook.ActiveWorksheet.Cells[r, c].GetFormat().Value.FormatString;
                            if (!string.IsNullOrWhiteSpace(checkType) && checkType.Equals("dd/mm/yyyy", StringComparison.OrdinalIgnoreCase))
                            {
                                workbook.ActiveWorksheet.Cells[r, c].SetFormat(new CellValueFormat(""));
                                var value = workbook.ActiveWorksheet.Cells[r, c].GetValue();
                                if (value.Value is NumberCellValue number)
                                {
                                    var dt = DateTime.FromOADate(Convert.ToDouble(value.Value.RawValue));
                                    var dateText = dt.ToString("dd/MM/yyyy");
                                    workbook.ActiveWorksheet.Cells[r, c].SetValue(
                                        CellValueFactory.ToTextCellValue(dateText.ToString()));
                                }
                            }
                        }
                    }

                    // WorkSheets is set before ActiveWorksheet so the list is in place when the
                    // setter rebuilds the descriptors.
                    WorkSheets = new ObservableCollection<Worksheet>(workbook.Worksheets.ToList());

                    ActiveWorksheet = workbook.ActiveWorksheet;
                }
            }
            else
            {
                try
                {
                    var formatProvider = new XlsxFormatProvider();

                    using (Stream input = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        var workbook = formatProvider.Import(input, TimeSpan.FromMinutes(10));
                        WorkSheets = new ObservableCollection<Worksheet>(workbook.Worksheets.ToList());

                        ActiveWorksheet = workbook.ActiveWorksheet;
                    }

                }
                catch
                {
                    // Every xlsx read failure ends up here. A .xls extension gets the
                    // legacy-format message, and any other file gets the generic one.
                    if (Path.GetExtension(FilePath).Equals(".xls", StringComparison.OrdinalIgnoreCase))
                    {
                        MessageBox.Show("Legacy Excel files cannot be imported, only xlsx files are supported!", "File Format not supported", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                    else
                    {
                        MessageBox.Show("An unknown error occurred during import. Please make sure you open a supported file!", "Import failed", MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

            }

            return true;
        }


        /// <summary>
        /// Re-reads the file while keeping the user's mappings. It saves the current descriptor
        /// objects and lets the new ActiveWorksheet rebuild ImportDescriptors from the file. It
        /// then copies the new headers and samples into the saved descriptors and puts those saved
        /// objects back in place of the new ones.
        /// </summary>
        private void ReloadExcelFile()
        {
            if (!File.Exists(FilePath))
            {
                throw new FileNotFoundException("File not found", FilePath);
            }

            // A copy is needed because setting ActiveWorksheet below replaces ImportDescriptors
            // with a new collection.
            var tempImportDescriptors = new List<ImportDescriptor>();
            foreach (var item in ImportDescriptors)
            {
                tempImportDescriptors.Add(item);
            }


            // Unlike PreviewExcelFile, this CSV branch loads the workbook as it is, without
            // rewriting date cells.
            if (FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase))
            {
                var formatProvider = new CsvFormatProvider();

                using (Stream input = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    var workbook = formatProvider.Import(input, TimeSpan.FromMinutes(10));
                    WorkSheets = new ObservableCollection<Worksheet>(workbook.Worksheets.ToList());

                    ActiveWorksheet = workbook.ActiveWorksheet;
                }
            }
            else
            {
                var formatProvider = new XlsxFormatProvider();

                using (Stream input = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    var workbook = formatProvider.Import(input, TimeSpan.FromMinutes(10));
                    // For xlsx the previously active sheet is kept by name. If no sheet has that
                    // name, the workbook's own active sheet is used.
                    var previousSheetName = ActiveWorksheet?.Name;
                    WorkSheets = new ObservableCollection<Worksheet>(workbook.Worksheets.ToList());
                    ActiveWorksheet = workbook.Worksheets.FirstOrDefault(x => x.Name == previousSheetName) ?? workbook.ActiveWorksheet;
                }
            }


            // Values come from ImportDescriptors[i], the same position as the saved descriptor.
            // Example: a saved descriptor at position 3 with ColumnIndex 3, when the new sheet
            // still has column 3, receives the header and samples of the fourth new descriptor.
            for (int i = 0; i < tempImportDescriptors.Count; i++)
            {
                foreach (var importDescriptor in ImportDescriptors)
                {
                    if (importDescriptor.ColumnIndex == tempImportDescriptors[i].ColumnIndex)
                    {
                        tempImportDescriptors[i].ImportColumnName = ImportDescriptors[i].ImportColumnName;
                        tempImportDescriptors[i].SampleData1 = ImportDescriptors[i].SampleData1;
                        tempImportDescriptors[i].SampleData2 = ImportDescriptors[i].SampleData2;
                    }
                }
            }

            // Saved descriptors replace new ones with the same ColumnIndex, so their mappings
            // survive. Columns that are new keep fresh, unmapped descriptors, and saved
            // descriptors for columns that no longer exist are dropped.
            for (int i = 0; i < ImportDescriptors.Count; i++)
            {
                foreach (var importDescriptor in tempImportDescriptors)
                {
                    if (ImportDescriptors[i].ColumnIndex == importDescriptor.ColumnIndex)
                    {
                        ImportDescriptors[i] = importDescriptor;
                    }
                }
            }


        }

        /// <summary>
        /// Reads the header row and the two rows after it for each column. With SkipFirstRow on,
        /// the header comes from row 1 and the samples from rows 2 and 3; with it off, from rows 0,
        /// 1 and 2. Values are read as text under the general format.
        /// </summary>
        private void PreviewExcelSheetHeaders()
        {
            // The SkipFirstRow setter calls this method and can run before any sheet is loaded.
            if (ActiveWorksheet == null)
                return;

            ImportDescriptors = new ObservableCollection<ImportDescriptor>();
            var excelHeaderRow = SkipFirstRow == true ? 1 : 0;
            var excelSampleDataRow1 = 1 + excelHeaderRow;
            var excelSampleDataRow2 = 2 + excelHeaderRow;

            // One descriptor is built per column up to the last used one, and ColumnIndex is set to
            // its position.
            // LoadImportDataContract and ReloadExcelFile both rely on ColumnIndex equalling the
            // descriptor's index in ImportDescriptors.
            for (int c = 0; c <= ActiveWorksheet.UsedCellRange.ToIndex.ColumnIndex; c++)
            {
                ImportDescriptors.Add(new ImportDescriptor()
                {
                    ImportColumnName = ActiveWorksheet.Cells[excelHeaderRow, c].GetValue().Value.GetResultValueAsString(CellValueFormat.GeneralFormat),
                    SampleData1 = ActiveWorksheet.Cells[excelSampleDataRow1, c].GetValue().Value.GetResultValueAsString(CellValueFormat.GeneralFormat),
                    SampleData2 = ActiveWorksheet.Cells[excelSampleDataRow2, c].GetValue().Value.GetResultValueAsString(CellValueFormat.GeneralFormat),
                    ColumnIndex = c,

                });
            }
        }


        #endregion

        /// <summary>
        /// Releases nothing; the file streams are closed by their using blocks.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
