using System;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Saves one attachment of a module to a file the user picks: Init asks where to save it, and the
/// dialog downloads it (Attachments.DownloadAttachmentAsync) and closes when done.
/// </summary>
public partial class DownloadAttachmentsWindow : ProjectWindowBase
{
    private readonly Api.Api _api;
    private readonly ModuleType _module;
    private int _attachmentId;
    private string _filePath;

    public DownloadAttachmentsWindow(Api.Api api, ModuleType module)
    {
        InitializeComponent();
        _api = api;
        _module = module;
    }

    /// <summary>
    /// False when the user cancels the save dialog, and then nothing is downloaded.
    /// </summary>
    public bool Init(int attachmentId, string fileName)
    {
        var saveFileDialog = new SaveFileDialog { FileName = fileName };
        if (saveFileDialog.ShowDialog() != true) return false;

        _attachmentId = attachmentId;
        _filePath = saveFileDialog.FileName;
        Status.Text = "Downloading " + Path.GetFileName(_filePath);
        return true;
    }

    private async void Window_OnLoaded(object sender, RoutedEventArgs e)
    {
        try
        {
            var bytes = await _api.ServiceLocator.Base(_module).Attachments.DownloadAttachmentAsync(_attachmentId);
            await File.WriteAllBytesAsync(_filePath, bytes);
            WeakReferenceMessenger.Default.Send(new MsMessage("Attachment Downloaded", MsMessageStatus.Success));
            DialogResult = true;
        }
        catch (Exception ex)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Download Failed", ex.Message, MsMessageStatus.Error));
            DialogResult = false;
        }

        Close();
    }
}
