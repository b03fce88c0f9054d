/*
 * Describes a time-in-process tier panel with a fresh Guid, a fixed header and the TimeInProcess
 * type. It raises no change notifications, since it does not implement INotifyPropertyChanged.
 */
using System;
using static RalreLia.Wpf.ViewModel.Reporting.Support.DataMiningUIConfig;

namespace RalreLia.Wpf.ViewModel.Reporting.Support;

public class TimeInProcessPanel : ITierPanel
{
    public Guid PanelId { get; set; }
    public DataminingTierPanelType TierType { get; set; }
    public bool IsTopTier { get; set; }
    public int ModuleId { get; set; }


    public string Header { get; set; }


    public TimeInProcessPanel()
    {
        PanelId = Guid.NewGuid();
        IsTopTier = false;
        Header = "Time In Process";
        TierType = DataminingTierPanelType.TimeInProcess;
    }
}
