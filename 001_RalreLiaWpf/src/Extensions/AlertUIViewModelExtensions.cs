/*
 * Sends user-facing messages from view models to the UI through the default
 * WeakReferenceMessenger, or shows them in a modal Telerik alert window over the main window. Each
 * string overload wraps its text in an MsMessage and passes it to the matching MsMessage overload.
 * That overload stamps the target window id, sends the message and then checks its ExtData for a
 * file to fetch. When ExtData carries a download session key, the file is fetched through the main
 * view model's API and offered in a save dialog.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.Win32;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.Extensions;

public static class AlertUIViewModelExtensions
{
    public static void AlertUI(this IAlertUI details, string message)
    {
        AlertUI(details, new MsMessage(message, MsMessageStatus.Info, 0));
    }

    public static void AlertUI(this IAlertUI details, string message, MsMessageStatus status)
    {
        AlertUI(details, new MsMessage(message, status, 0));
    }

    public static void AlertUI(this IAlertUI details, MsMessage message)
    {
        // Window id 0 is forced here and replaces any id the message already had, so IAlertUI
        // callers cannot target a specific client window.
        message.ClientWindowId = 0;
        WeakReferenceMessenger.Default.Send(message);

        TryDownloadMessageFile(message);
    }



    /// <summary>
    /// Info messages stay off the side bar unless addToSideBar is passed as true.
    /// </summary>
    public static void AlertUI(this IDetailsObservableObject details, string message, bool addToSideBar = false)
    {
        AlertUI(details, new MsMessage(message, MsMessageStatus.Info, details.ClientWindowId) { AddToSideBar = addToSideBar });
    }

    public static void AlertUI(this IDetailsObservableObject details, string message, MsMessageStatus status)
    {
        // Only statuses other than Info are added to the side bar.
        AlertUI(details, new MsMessage(message, status, details.ClientWindowId) { AddToSideBar = (status != MsMessageStatus.Info) });
    }

    public static void AlertUI(this IDetailsObservableObject details, MsMessage message)
    {
        message.ClientWindowId = details.ClientWindowId;
        // The message is sent before any download starts, so the alert shows even if the download
        // later fails or is cancelled.
        WeakReferenceMessenger.Default.Send(message);

        TryDownloadMessageFile(message);
    }



    /// <summary>
    /// Alert message using a pop-up window.
    /// </summary>
    public static void AlertWindow(this IAlertUI details, string message)
    {
        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()
        {
            Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow,
            DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,
            WindowStyle = System.Windows.Application.Current.Resources["RadAlertWindowStyle"] as System.Windows.Style,
            Content = message
        });
    }


    public static void AlertWindow(this IDetailsObservableObject details, string message)

    {

        Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters()

        {

            Owner = (System.Windows.Controls.ContentControl)System.Windows.Application.Current.MainWindow,

            DialogStartupLocation = System.Windows.WindowStartupLocation.CenterOwner,

            WindowStyle = System.Windows.Application.Current.Resources["RadAlertWindowStyle"] as System.Windows.Style,

            Content = message

        });

    }



    private static void TryDownloadMessageFile(MsMessage message)

    {

        // Messages with no extra data stop here, before any task is started.
        if (message.ExtData == null || message.ExtData.Count == 0)
            return;

        try
        {
            // The download task is started and handed off without being awaited, so the alert call
            // returns while the download runs.
            TaskUtilities.FireAndForgetSafeAsync(TryDownloadMessageFileTask(message));
        }
        catch
        {
        }
    }

    private static async Task TryDownloadMessageFileTask(MsMessage message)
    {
        // Without a registered MainViewModel or its API there is nowhere to download from, so the
        // message stays a plain alert.
        var api = Ioc.Default.GetService<MainViewModel>()?.Api;
        if (api is null)
            return;

        if (message.ExtData == null)
            return;

        if (message.ExtData.TryGetValue("DownloadSessionKey", out var sessionKey))
        {
            // Item1 of the result is the suggested file name and Item2 holds the bytes written to
            // disk.
            var fileInfo = await api.Common.DownloadSessionFileAsync(sessionKey);

            var saveFileDialog = new SaveFileDialog()
            {
                FileName = fileInfo.Item1
            };

            // If the user cancels or closes the dialog it returns false or null, and nothing is
            // written.
            if (saveFileDialog.ShowDialog() != true)
                return;

            saveFileDialog.FileName = saveFileDialog.FileName;

            try
            {
                // Disposing the writer at the end of the block closes the file stream, and write
                // errors are swallowed without any alert.
                var stream = saveFileDialog.OpenFile();
                using var sr = new StreamWriter(stream);
                await sr.BaseStream.WriteAsync(fileInfo.Item2, 0, fileInfo.Item2.Length);
            }
            catch { }
        }
    }
}
