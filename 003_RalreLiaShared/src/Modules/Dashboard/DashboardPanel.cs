using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace RalreLia.Shared.Modules.Dashboard
{
    /// <summary>
    /// One tab of a dashboard: its widgets, palette and, per module, whether the panel's own data
    /// source applies and the filter it holds (as JSON).
    /// </summary>
    public class DashboardPanel : INotifyPropertyChanged
    {
        /// <summary>
        /// Each instance gets a fresh guid unless one is assigned. This is apart from PanelId,
        /// which stays 0 until set.
        /// </summary>
        public Guid LocalGuid { get; set; } = Guid.NewGuid();
        public int PanelId { get; set; }
        public int DashboardId { get; set; }
        public int DisplayOrder { get; set; }
        public string TabHeader { get; set; }
        public string PanelTitle { get; set; }
        public bool ShowTitle { get; set; }
        public string Palette { get; set; }

        /// <summary>
        /// Each Use...DataSource flag goes with the ...DataSourceJson of the same module below.
        /// </summary>
        public bool UseAppsDataSource { get; set; }
        public bool UseUsersDataSource { get; set; }
        public bool UseDevicesDataSource { get; set; }
        public bool UseMailDataSource { get; set; }
        public bool UseBespokeDataSource { get; set; }
        public bool UseDeployUnitDataSource { get; set; }
        public bool UseDefectsDataSource { get; set; }
        public bool UseTasksDataSource { get; set; }

        public string AppsDataSourceJson { get; set; }
        public string UsersDataSourceJson { get; set; }
        public string DevicesDataSourceJson { get; set; }
        public string MailDataSourceJson { get; set; }
        public string BespokeDataSourceJson { get; set; }
        public string DeployUnitDataSourceJson { get; set; }
        public string DefectsDataSourceJson { get; set; }
        public string TasksDataSourceJson { get; set; }

        /// <summary>
        /// A new panel starts with an empty list rather than null.
        /// </summary>
        public List<DashboardPanelItem> PanelItems { get; set; } = new List<DashboardPanelItem>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The properties here are plain auto-properties and raise no change event. The event fires
        /// only through this method.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
