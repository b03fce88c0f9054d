/*
 * Holds the bindable state of the data mining report screen: the module, backstage and column
 * display flags, the report lists, the link options, the column layout and removal lists, the
 * blueprint columns, and the tier panels with their ribbon menu items. Each property backed by a
 * field raises PropertyChanged with its own name through OnPropertyChanged, so bound WPF controls
 * refresh after a set; the auto-properties raise nothing. Setting ShowHiddenFields or
 * ShowHistoryFields also pushes both flags down into every report-tier panel in PanelTiers. The
 * nested ITierPanel interface and DataminingTierPanelType enum are the contract that panel classes
 * implement, so one collection can hold panels of different kinds.
 */
using RalreLia.Shared.Project.Reporting;
using RalreLia.Shared.Project.Reporting.Support;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RalreLia.Wpf.ViewModel.Reporting.Support
{
    /// <summary>
    /// View model for the data mining screen; implementing INotifyPropertyChanged is what lets WPF
    /// bindings observe these properties.
    /// </summary>
    public class DataMiningUIConfig: INotifyPropertyChanged 
    {
        private string _moduleName;
        private bool _isBackstageOpen;
        private bool _displayInternalColumnNames;
        private bool _showHiddenFields;
        private bool _showHistoryFields;
        /// <summary>
        /// Row deduplication starts switched on, while every other flag field starts false.
        /// </summary>
        private bool _deduplicateRows = true;
        /// <summary>
        /// The report lists start null because the constructor never sets them, so bindings see
        /// null until a caller assigns a list.
        /// </summary>
        private List<DataMiningReport> _myReports;
        private List<DataMiningReport> _publicReports;
        private bool _showLinkOptionsTab;
        private bool _linkOptionLinkId;
        private bool _linkOptionAppStatus;
        private bool _linkOptionPendingApps;
        private bool _linkOptionStatusInfo;
        private bool _linkOptionDeviceAffinity;
        private bool _linkOptionAppPreRationalisation;
        private bool _linkOptionLastUsedInfo;
        private bool _linkOptionLastModifiedInfo;
        private bool _linkOptionArchivedInfo;
        private bool _linkOptionIncludeTags;
        private bool _showLinkOptionUseLinkCache;
        private bool _linkOptionUseLinkCache;
        /// <summary>
        /// The constructor fills all four of these collections through their setters, so they are
        /// non-null until a caller assigns null.
        /// </summary>
        private ObservableCollection<LayoutColumn> _columnLayout;
        private ObservableCollection<string> _removeColumns;
        private ObservableCollection<BlueprintColumnUI> _blueprintColumns;
        private ObservableCollection<KeyValuePair<int, string>> _blueprintColumnModuleTypes;

        /// <summary>
        /// ModuleId is a plain auto-property, so changing it raises no PropertyChanged.
        /// </summary>
        public int ModuleId { get; set; }
        public string ModuleName
        {
            get { return _moduleName; }
            set { _moduleName = value; OnPropertyChanged(); }
        }
        public bool IsBackstageOpen
        {
            get { return _isBackstageOpen; }
            set { _isBackstageOpen = value; OnPropertyChanged(); }
        }
        public bool DisplayInternalColumnNames
        {
            get { return _displayInternalColumnNames; }
            set { _displayInternalColumnNames = value; OnPropertyChanged(); }
        }
        public bool ShowHiddenFields
        {
            get { return _showHiddenFields; }
            set 
            { 
                // The field is stored before the sync so that SyncShowHiddenAndHistoryFieldsToUI
                // reads the new value. PropertyChanged fires first, so its handlers run before the
                // panels are updated.
                _showHiddenFields = value; 
                OnPropertyChanged(); 
                SyncShowHiddenAndHistoryFieldsToUI();
            }
        }

        public bool ShowHistoryFields
        {
            get { return _showHistoryFields; }
            set 
            { 
                // This follows the same order as ShowHiddenFields. The sync also reapplies the
                // hidden-fields flag, because ShowAll takes both flags together.
                _showHistoryFields = value; 
                OnPropertyChanged(); 
                SyncShowHiddenAndHistoryFieldsToUI();
            }
        }

        public bool DeduplicateRows
        {
            get => _deduplicateRows;
            set { _deduplicateRows = value; OnPropertyChanged(); }
        }

        public List<DataMiningReport> MyReports
        {
            get { return _myReports; }
            set { _myReports = value; OnPropertyChanged(); }
        }
        public List<DataMiningReport> PublicReports
        {
            get { return _publicReports; }
            set { _publicReports = value; OnPropertyChanged(); }
        }
        public bool ShowLinkOptionsTab
        {
            get { return _showLinkOptionsTab; }
            set { _showLinkOptionsTab = value; OnPropertyChanged(); }
        }

        public bool LinkOptionLinkId
        {
            get { return _linkOptionLinkId; }
            set { _linkOptionLinkId = value; OnPropertyChanged(); }
        }
        public bool LinkOptionAppStatus
        {
            get { return _linkOptionAppStatus; }
            set { _linkOptionAppStatus = value; OnPropertyChanged(); }
        }
        
        public bool LinkOptionPendingApps
        {
            get { return _linkOptionPendingApps; }
            set { _linkOptionPendingApps = value; OnPropertyChanged(); }
        }

        public bool LinkOptionStatusInfo
        {
            get { return _linkOptionStatusInfo; }
            set { _linkOptionStatusInfo = value; OnPropertyChanged(); }
        }
        public bool LinkOptionDeviceAffinity
        {
            get { return _linkOptionDeviceAffinity; }
            set { _linkOptionDeviceAffinity = value; OnPropertyChanged(); }
        }

        public bool LinkOptionAppPreRationalisation
        {
            get { return _linkOptionAppPreRationalisation; }
            set { _linkOptionAppPreRationalisation = value; OnPropertyChanged(); }
        }
        public bool LinkOptionLastUsedInfo
        {
            get { return _linkOptionLastUsedInfo; }
            set { _linkOptionLastUsedInfo = value; OnPropertyChanged(); }
        }
        public bool LinkOptionLastModifiedInfo
        {
            get { return _linkOptionLastModifiedInfo; }
            set { _linkOptionLastModifiedInfo = value; OnPropertyChanged(); }
        }
        public bool LinkOptionArchivedInfo
        {
            get { return _linkOptionArchivedInfo; }
            set { _linkOptionArchivedInfo = value; OnPropertyChanged(); }
        }
        public bool LinkOptionIncludeTags
        {
            get { return _linkOptionIncludeTags; }
            set { _linkOptionIncludeTags = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Whether the link-cache option is shown is kept apart from the option's own value in
        /// LinkOptionUseLinkCache.
        /// </summary>
        public bool ShowLinkOptionUseLinkCache
        {
            get { return _showLinkOptionUseLinkCache; }
            set { _showLinkOptionUseLinkCache = value; OnPropertyChanged(); }
        }
        public bool LinkOptionUseLinkCache
        {
            get { return _linkOptionUseLinkCache; }
            set { _linkOptionUseLinkCache = value; OnPropertyChanged(); }
        }
        public ObservableCollection<LayoutColumn> ColumnLayout
        {
            get { return _columnLayout; }
            set { _columnLayout = value; OnPropertyChanged(); }
        }

        public ObservableCollection<string> RemoveColumns
        {
            get { return _removeColumns; }
            set { _removeColumns = value; OnPropertyChanged(); }
        }
        public ObservableCollection<BlueprintColumnUI> BlueprintColumns
        {
            get { return _blueprintColumns; }
            set { _blueprintColumns = value; OnPropertyChanged(); }
        }
        /// <summary>
        /// Supplies the id/name choices of module for blueprint columns, seeded with three entries
        /// in the constructor.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> BlueprintColumnModuleTypes
        {
            get { return _blueprintColumnModuleTypes; }
            set { 
                _blueprintColumnModuleTypes = value; OnPropertyChanged();
            }
        }

        /// <summary>
        /// These collections are assigned once in the constructor and raise no PropertyChanged if
        /// replaced, so bindings keep the old instance; change their contents instead.
        /// </summary>
        public ObservableCollection<ITierPanel> PanelTiers { get; set; }
        public ObservableCollection<ReportTierMenuItem> ReadinessTierRibbonMenuItems { get; set; }
        public ObservableCollection<ReportTierMenuItem> ReportingTierRibbonMenuItems { get; set; }
        public DataMiningUIConfig()
        {
            PanelTiers = new ObservableCollection<ITierPanel>();
            ReadinessTierRibbonMenuItems = new ObservableCollection<ReportTierMenuItem>();
            ReportingTierRibbonMenuItems = new ObservableCollection<ReportTierMenuItem>();
            RemoveColumns = new ObservableCollection<string>();
            ColumnLayout = new ObservableCollection<LayoutColumn>();
            BlueprintColumns = new ObservableCollection<BlueprintColumnUI>();
            // A Telerik diagrams BaseCollection is used here. The assignment compiles only because
            // that type derives from ObservableCollection, so bindings still treat it as an
            // observable collection.
            BlueprintColumnModuleTypes = new Telerik.Windows.Diagrams.Core.BaseCollection<KeyValuePair<int, string>>();
            // The seeds go through Add, so they raise collection-change events rather than a
            // property change.
            BlueprintColumnModuleTypes.Add(new KeyValuePair<int, string>(1, "Applications"));
            BlueprintColumnModuleTypes.Add(new KeyValuePair<int, string>(2, "User Migrations"));
            BlueprintColumnModuleTypes.Add(new KeyValuePair<int, string>(3, "Devices"));
            
        }
        /// <summary>
        /// Walks every panel and applies the current flags. Only ReportTierPanel instances are
        /// touched, so readiness, expression, blueprint and other panels are skipped. Standard
        /// fields get both flags through ShowAll, while custom fields, nested as tab, then section,
        /// then field, get only the history flag.
        /// </summary>
        internal void SyncShowHiddenAndHistoryFieldsToUI()
        {
            foreach(ITierPanel tp in PanelTiers)
            {
                if(tp is ReportTierPanel rtp)
                {
                    foreach(ReportTierFields rtf in rtp.FieldsList)
                    {
                        rtf.ShowAll(this.ShowHiddenFields, this.ShowHistoryFields);
                    }
                    foreach(ReportTierCustomTab rtct in rtp.CustomTabsList)
                    {
                        foreach(ReportTierCustomSection rtcs in rtct.CustomSections)
                        {
                            foreach(ReportTierCustomField rtcf in rtcs.CustomFields)
                            {
                                // Custom fields take only the history flag, so ShowHiddenFields
                                // has no effect at this level.
                                rtcf.ShowHistory(this.ShowHistoryFields);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Kinds of tier panel. Each panel reports its kind through ITierPanel.TierType; for
        /// example, the blueprint and expression column panels set BlueprintColumns and
        /// ExpressionColumns.
        /// </summary>
        public enum DataminingTierPanelType
        {
            ReportingTier, 
            ReadinessTier,
            ExpressionColumns,
            BlueprintColumns,
            TimeInProcess
        }
        /// <summary>
        /// Contract shared by every panel kind so that PanelTiers can hold them together. PanelId
        /// tells apart panels of the same kind, and TierType says which kind a given entry is.
        /// </summary>
        public interface ITierPanel
        {
            bool IsTopTier { get; set; }
            string Header { get; set; }
            int ModuleId { get; set; }
            System.Guid PanelId { get; set; }
            DataminingTierPanelType TierType { get; set; }
           }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters pass nothing. The
        /// null-conditional invoke does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    }
}
