using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.MenuItems;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Windows;

/// <summary>
/// Picks files and an attachment type and uploads them to one item of a module
/// (Attachments.AddAsync). The dialog result is true once the upload succeeded.
/// </summary>
public partial class UploadAttachmentsWindow : ProjectWindowBase
{
    private readonly Api.Api _api;
    private readonly ModuleType _module;
    private int _instanceId;

    public UploadAttachmentsWindow(Api.Api api, ModuleType module, List<MenuItemViewDto> attachmentTypes)
    {
        InitializeComponent();
        _api = api;
        _module = module;
        AttachmentType.ItemsSource = attachmentTypes;
    }

    /// <summary>
    /// Resets the window for an upload to the given item.
    /// </summary>
    public void Init(int instanceId)
    {
        // Clears the file list and the instance from any earlier use of the window.
        DialogResult = false;
        _instanceId = instanceId;
        Files.Items.Clear();
        // Defaults to the first attachment type. With no types, nothing is selected and the upload
        // sends type id 0.
        AttachmentType.SelectedIndex = AttachmentType.Items.Count > 0 ? 0 : -1;
    }

    private void Browse_Click(object sender, EventArgs e)
    {
        var openFileDialog = new OpenFileDialog { Multiselect = true };
        if (openFileDialog.ShowDialog() != true) return;

        // Paths already listed are skipped by exact string match, so the list never holds the same
        // path twice.
        foreach (var fileName in openFileDialog.FileNames.Where(x => !Files.Items.Contains(x)))
        {
            Files.Items.Add(fileName);
        }
    }

    private async void Upload_Click(object sender, EventArgs e)
    {
        var files = Files.Items.Cast<string>().ToList();
        // With no files listed, the click does nothing and the window stays open.
        if (files.Count == 0) return;

        var typeId = (AttachmentType.SelectedItem as MenuItemViewDto)?.MenuItemId ?? 0;
        IsBusy.IsBusy = true;
        var uploaded = await _api.ServiceLocator.Base(_module).Attachments.AddAsync(files, _instanceId, typeId);
        IsBusy.IsBusy = false;

        // A failed upload keeps the window open with its file list intact, so the upload can be
        // retried.
        if (!uploaded)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Upload Failed", MsMessageStatus.Error));
            return;
        }

        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
