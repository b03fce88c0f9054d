namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// This interface is exclusively for use in the details windows.  It will be called when the currently selected tab in
/// the details window changed.
/// </summary>
internal interface IInFocusTabChanged
{
    /// <summary>
    /// This is called when the selected tab changed.
    /// </summary>
    void InFocusTabChanged();
}
