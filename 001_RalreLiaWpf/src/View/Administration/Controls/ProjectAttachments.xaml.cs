/*
 * Code-behind that passes attachment actions to the AdministrationViewModel in DataContext, so
 * every handler here needs that type there. Picking a tree node sets the resource category whose
 * files the grid shows. Adding opens a file dialog and passes the chosen path to the upload
 * command. Replacing asks for confirmation first, then passes the attachment id and the new path
 * to the replace command.
 */
using System.IO;
using System.Windows.Controls;
using RalreLia.Shared.Project.Common;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.ViewModel.Administration;
using Microsoft.Win32;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Interaction logic for ProjectAttachments.xaml
/// </summary>
public partial class ProjectAttachments : UserControl
{
    public ProjectAttachments()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The grid lists the resources of the category picked here.
    /// </summary>
    private void Categories_OnSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
    {
        // Only MenuItem nodes change the category; any other selection, or none, keeps the current
        // one.
        if (e.NewValue is Shared.Settings.Menus.MenuItem category)
            ((AdministrationViewModel)DataContext).SelectedResourceCategory = category;
    }

    private void AddAttachments_OnButtonClick(object sender, EventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();

        // A cancelled or closed dialog gives false or null, so nothing is uploaded.
        if (!openFileDialog.ShowDialog().GetValueOrDefault())
            return;

        var viewModel = (AdministrationViewModel)DataContext;
        var filePath = openFileDialog.FileName;
        viewModel.UploadProjectResourceCommand.Execute(filePath);
    }

    private void ReplaceAttachments_OnButtonClick(object sender, EventArgs e)
    {
        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.Multiselect = false;
        var result = openFileDialog.ShowDialog();

        if (!result.GetValueOrDefault())
            return;

        var viewModel = (AdministrationViewModel)DataContext;

        // With multiselect off, the chosen file is the single entry.
        var filePath = openFileDialog.FileNames[0];

        // The attachment to replace comes from the button's CommandParameter; any other sender or
        // parameter drops the chosen file without a message.
        if (sender is FontIconOnlyButton button)
        {
            if (button.CommandParameter is AttachmentListItem item)
            {
                var confirm = ConfirmWindow.ShowConfirm("Replace Project Resource",
                    $"Do you want to replace '{item.FileNameOrig}' with '{Path.GetFileName(filePath)}'?", "Replace");

                if (!confirm)
                    return;

                // The key is the existing attachment id, and the value is the full path of the
                // replacement file.
                viewModel.ReplaceProjectResourceCommand.Execute(new KeyValuePair<int, string>(item.AttachmentId, filePath));
            }
        }
    }
}
