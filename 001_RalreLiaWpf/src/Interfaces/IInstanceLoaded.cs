namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// This interface is exclusively for use in the details windows.  It will be called when an instance has been loaded.
/// An instance could be a survey, a surveyresponse, a firm, a todoitem...
/// </summary>
internal interface IInstanceLoaded
{
    /// <summary>
    /// This is called when an instance has been loaded.
    /// </summary>
    void OnInstanceLoaded();

    /// <summary>
    /// This is called when an instance has had its tab counts loaded.  Generally users cause the tab counts to load 
    /// by selecting a tab.
    /// </summary>
    void OnTabCountsLoaded();
}
