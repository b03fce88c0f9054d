using System.Text.Json;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.EmailBuilder.Support;
using RalreLia.Shared.Project.Registry;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels;

/// <summary>
/// The email template open in EmailBuilderWindow: loads the template and its keywords, holds the
/// page being designed and the palettes to drag from, applies the window's drag and drop moves,
/// and saves the design back into the template.
/// </summary>
public class EmailBuilderViewModel : ObservableObject
{
    private readonly RalreLia.Api.Api _api;
    private MsEmailTemplate _emailTemplate;
    private EmailPageViewModel _email = new EmailPageViewModel();
    private List<EmailKeyword> _keywords = new List<EmailKeyword>();

    public EmailBuilderViewModel(int emailTemplateId)
    {
        _api = Ioc.Default.GetService<MainViewModel>().Api;
        SaveEmailCommand = new RelayCommand(SaveEmail);

        AvailableRows = Enumerable.Range(1, 6)
            .Select(n => new TableRowViewModel(n) { IsConstructionRow = true })
            .ToList();
        AvailableElements = new[]
            {
                WidgetFactory.WidgetTypes.Title, WidgetFactory.WidgetTypes.Paragraph, WidgetFactory.WidgetTypes.Button,
                WidgetFactory.WidgetTypes.Image, WidgetFactory.WidgetTypes.Divider, WidgetFactory.WidgetTypes.Spacer
            }
            .Select(t =>
            {
                var widget = WidgetFactory.NewWidgetViewModel(t);
                widget.IsConstructionWidget = true;
                return widget;
            })
            .ToList();
        WrapperRow = new TableRowViewModel(1) { IsConstructionRow = true, IsWrapperContentRow = true };
        WrapperRow.Cells[0].Content = new WrapperContentWidgetViewModel();

        LoadEmailTask(emailTemplateId).FireAndForgetAsync(IsBusy, "Loading Email Template");
    }

    public ObservableIsBusy IsBusy { get; } = new ObservableIsBusy();

    public MsEmailTemplate EmailTemplate
    {
        get => _emailTemplate;
        private set => SetProperty(ref _emailTemplate, value);
    }

    /// <summary>
    /// The page being designed.
    /// </summary>
    public EmailPageViewModel Email
    {
        get => _email;
        private set => SetProperty(ref _email, value);
    }

    /// <summary>
    /// The keywords the template's text may use, as the server lists them for this template.
    /// </summary>
    public List<EmailKeyword> Keywords
    {
        get => _keywords;
        private set => SetProperty(ref _keywords, value);
    }

    /// <summary>
    /// Empty rows of one to six cells to drag onto the page.
    /// </summary>
    public List<TableRowViewModel> AvailableRows { get; }

    /// <summary>
    /// One of each widget to drag into a cell or onto the page.
    /// </summary>
    public List<WidgetViewModelBase> AvailableElements { get; }

    /// <summary>
    /// The row that marks where a wrapper template puts the content of the emails using it.
    /// </summary>
    public TableRowViewModel WrapperRow { get; }

    public ICommand SaveEmailCommand { get; }

    private ICollection<TableRowViewModel> Rows => Email.MasterTable.Table.Rows;

    private async Task LoadEmailTask(int emailTemplateId)
    {
        EmailTemplate = await _api.Project.Registry.GetEmailTemplateAsync(emailTemplateId);
        Keywords = await _api.Project.Registry.GetEmailTemplateKeywordsAsync(emailTemplateId) ?? new List<EmailKeyword>();

        if (string.IsNullOrWhiteSpace(EmailTemplate?.TemplateBodyText))
        {
            // A template not designed yet starts from the default layout.
            var email = new EmailPageViewModel();
            email.ApplyDefaultTemplate();
            Email = email;
            return;
        }

        Email = new EmailPageViewModel(JsonSerializer.Deserialize<Page>(EmailTemplate.TemplateBodyText));
        foreach (var row in Rows.Where(r => r.Cells.Any(c => c.Content is WrapperContentWidgetViewModel)))
        {
            row.IsWrapperContentRow = true;
        }
    }

    private void SaveEmail()
    {
        if (EmailTemplate == null)
            return;

        SaveEmailTask().FireAndForgetAsync(IsBusy, "Saving Email Template");
    }

    private async Task SaveEmailTask()
    {
        EmailTemplate.TemplateBodyText = JsonSerializer.Serialize(Email.GetModel());
        EmailTemplate.IsBuilderEmail = true;
        MsMessage response = await _api.Project.Registry.UpdateEmailTemplateAsync(EmailTemplate);
        if (response != null)
        {
            WeakReferenceMessenger.Default.Send(response);
        }
    }

    public TableRowViewModel FindRowForCell(TableCellViewModel cell)
    {
        return Rows.FirstOrDefault(r => r.Cells.Contains(cell));
    }

    public TableRowViewModel FindRowForWidget(WidgetViewModelBase widget)
    {
        return Rows.FirstOrDefault(r => r.Cells.Any(c => c.Content == widget));
    }

    public void RemoveRow(TableRowViewModel row)
    {
        Email.MasterTable.Table.RemoveRow(row);
    }

    /// <summary>
    /// Puts a row on the page below target, or last when there is no target. A palette row is
    /// copied, so the palette keeps its own. Returns the row now on the page, or null when a
    /// second wrapper content row is refused.
    /// </summary>
    public TableRowViewModel AddRowBelow(TableRowViewModel source, TableRowViewModel target = null)
    {
        var row = source;
        if (source.IsConstructionRow)
        {
            if (source.IsWrapperContentRow && Rows.Any(r => r.IsWrapperContentRow))
                return null;

            row = new TableRowViewModel(source.NumOfVisibleCells) { IsWrapperContentRow = source.IsWrapperContentRow };
            if (source.IsWrapperContentRow)
                row.Cells[0].Content = new WrapperContentWidgetViewModel();
        }

        InsertBelow(row, target);
        return row;
    }

    public void MoveRowBelow(TableRowViewModel source, TableRowViewModel target)
    {
        if (ReferenceEquals(source, target))
            return;

        Email.MasterTable.Table.Rows.Remove(source);
        InsertBelow(source, target);
    }

    public void SwapRows(TableRowViewModel source, TableRowViewModel target)
    {
        var rows = Email.MasterTable.Table.Rows;
        var i = rows.IndexOf(source);
        var j = rows.IndexOf(target);
        if (i < 0 || j < 0 || i == j)
            return;

        rows[i] = target;
        rows[j] = source;
    }

    public void SwapWidgets(TableCellViewModel source, TableCellViewModel target)
    {
        (source.Content, target.Content) = (target.Content, source.Content);
    }

    private void InsertBelow(TableRowViewModel row, TableRowViewModel target)
    {
        var rows = Email.MasterTable.Table.Rows;
        var index = target == null ? -1 : rows.IndexOf(target);
        if (index < 0)
            rows.Add(row);
        else
            rows.Insert(index + 1, row);
    }
}
