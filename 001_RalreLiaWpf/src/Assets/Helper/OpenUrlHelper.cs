using System;
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;

namespace RalreLia.Wpf.Assets.Helper;

/// <summary>
/// Opens a link in the user's default browser; a link that can't be opened is reported as an
/// error message.
/// </summary>
public static class OpenUrlHelper
{
    public static void OpenUrl(string url, string errorHeader = "Could not open link", string errorDetail = null)
    {
        try
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage(errorHeader, errorDetail ?? url, MsMessageStatus.Error));
        }
    }
}
