using System.Collections.Generic;

namespace RalreLia.Wpf.Interfaces;

/// <summary>
/// A special interface that the UI must implement if it intends to receive any navigation data
/// that was sent.
/// </summary>
internal interface IOnNavToPage
{
    /// <summary>
    /// Fires when a page is navigating to this page, data was sent.   An example of sent data
    /// could be as follows,
    /// ("CurrentObservableObjectId", 123.ToString()), ("ModuleType", ModuleType.Survey.ToString())
    /// </summary>
    /// <param name="list"></param>
    void OnNavTo(params KeyValuePair<string, string>[] list);
}
