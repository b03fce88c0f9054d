using System;
using System.Collections.Generic;
using RalreLia.Shared.Project.Reporting;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.BaseViewModel.Services;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// The interface that MUST be implemented by every observable object in the secondary grid shell.
/// </summary>
public interface IDetailsObservableObject : IDetailsSettingsCollection
{
    /// <summary>
    /// The type of object this observable represents
    /// </summary>
    public int ClientWindowId { get; set; }

    /// <summary>
    /// A dictionary of the custom forms available to the observable object.
    /// </summary>
    Dictionary<string, ObservableCustomForm> CustomForms { get; set; }

    /// <summary>
    /// The interface for the services available to the observable object.
    /// </summary>
    public NotesService Notes { get; set; }
    
    /// <summary>
    /// Determines if the item should actually be saved when navigating off-page. This is to stop saves firing when
    /// there is nothing to save, e.g. on project surveys when opening the page if the todoitem hasn't been created yet.
    /// </summary>
    public bool LastChanceSaveCheck();
    
     /// <summary>
    /// A reference to the selected dataming report
    /// </summary>
    public DataMiningReport? SelectedDmrReport { get; set; }
    
    /// <summary>
    /// The event that fires once a datamining report has completed
    /// Returns a dataming report result which contains an error message if something failed
    /// </summary>
    public event EventHandler<DataminingReportResult?>? OnDmrReportComplete;


    /// <summary>
    /// A datamining report result
    /// </summary>
    public DataminingReportResult? DmrReportResult { get; set; }
    
    /// <summary>
    /// Processes the wrapped datamining report
    /// </summary>
    public void RunDataminingReport();

}
