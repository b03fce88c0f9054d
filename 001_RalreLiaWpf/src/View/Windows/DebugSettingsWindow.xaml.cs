using System;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Shows and saves the client's logging switches (UserPrefs Logging), which MainViewModel hands to
/// Api.StartLogging when the client starts.
/// </summary>
public partial class DebugSettingsWindow : ProjectWindowBase
{
    public DebugSettingsWindow()
    {
        InitializeComponent();
        // The form shows the saved prefs, which can differ from the switches the running client
        // logs with, since those were read at startup.
        var logging = UserPrefsFactory.ReadPrefs().Logging;
        LogException.IsChecked = logging.LogException;
        LogRequest.IsChecked = logging.LogRequest;
        LogRequestContent.IsChecked = logging.LogRequestContent;
        LogFunctionCall.IsChecked = logging.LogFunctionCall;
    }

    private void Save_Click(object sender, EventArgs e)
    {
        // Prefs are read again at save time and only the Logging switches are changed, so other
        // preferences saved since the window opened are kept.
        var prefs = UserPrefsFactory.ReadPrefs();
        // An indeterminate box saves as false.
        prefs.Logging.LogException = LogException.IsChecked.GetValueOrDefault();
        prefs.Logging.LogRequest = LogRequest.IsChecked.GetValueOrDefault();
        prefs.Logging.LogRequestContent = LogRequestContent.IsChecked.GetValueOrDefault();
        prefs.Logging.LogFunctionCall = LogFunctionCall.IsChecked.GetValueOrDefault();
        UserPrefsFactory.UpdateAllPrefs(prefs);

        WeakReferenceMessenger.Default.Send(new MsMessage("Debug settings saved; they apply the next time RalreLia starts", MsMessageStatus.Success));
        Close();
    }

    private void Close_Click(object sender, EventArgs e)
    {
        Close();
    }
}
