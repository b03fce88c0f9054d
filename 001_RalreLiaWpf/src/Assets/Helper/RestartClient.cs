using System.Diagnostics;
using System.Linq;
using System.Windows;
using RalreLia.Wpf.Extensions;

namespace RalreLia.Wpf.Assets.Helper;

/// <summary>
/// Starts a fresh client and closes this one, used after a project switch, a logout or a change
/// that needs the config reloaded. The new client logs in again from the saved user prefs.
/// </summary>
public static class RestartClient
{
    public static void Restart(int? projectId = null)
    {
        var processStart = new ProcessStartInfo
        {
            FileName = TaskUtilities.GetRalreLiaExePath(),
            UseShellExecute = true,
            Arguments = projectId == null ? "" : $"-ProjectId {projectId}"
        };
        Process.Start(processStart);
        Application.Current.Shutdown();
    }

    /// <summary>
    /// True while the Velopack updater (Update.exe) is running, i.e. an update is being installed.
    /// </summary>
    public static bool IsUpgradeInProgress()
    {
        return Process.GetProcessesByName("Update").Any();
    }
}
