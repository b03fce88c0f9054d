/*
 * Drives a WPF screen that maps the columns of a CSV or Excel sheet onto link fields and sends
 * them to the links import API. Init resets the action flags, builds the field-mapping lists from
 * the project's core module detail fields and has the user pick a file. Choosing a worksheet or
 * toggling SkipFirstRow rebuilds the per-column ImportDescriptors. BuildImportDataContract turns
 * the current flags and column mappings into an ImportLinksContract, which ImportTask sends for a
 * preview or a real import, and which the export and import commands save to or load from JSON
 * text. Init must run first, because the commands rely on the FilePath, ActiveWorksheet and
 * mapping lists it sets.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Links;
using RalreLia.Shared.Settings;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace RalreLia.Wpf.ViewModel.Import;

/// <summary>
/// Derives from ObservableObject, so each property setter's SetProperty call raises the change
/// notifications the view binds to.
/// </summary>
public class ImportLinksViewModel : ObservableObject, IDisposable
{
    /// <summary>
    /// Taken from MainViewModel at construction; ImportTask is its only user in this class.
    /// </summary>
    private readonly Api.Api _api;

    /// <summary>
    /// Created lazily and shared by Init and ImportDataContract; each caller sets its own Filter
    /// before showing it, because the other may have changed it.
    /// </summary>
    private OpenFileDialog _openFileDialog;
    private string _fileName;
    private string _filePath;
    private ObservableCollection<Worksheet> _workSheets;
    private Worksheet _activeWorksheet;
    private ObservableCollection<ImportDescriptor> _importDescriptors;
    private bool _skipFirstRow;
    /// <summary>
    /// One of four action flags. BuildImportDataContract uses the first true flag in the order
    /// Create, Reject, DeletePartial, DeleteWhole.
    /// </summary>
    private bool _createLinks;
    private bool _rejectLinks;
    private string _linkTag;
    private bool _deleteWholeLinks;
    private bool _deletePartialLinks;
    private bool _createIfNotFoundApps;
    /// <summary>
    /// Starts true, unlike the other create flags. Init does not reset it; only a loaded contract
    /// changes it apart from the user.
    /// </summary>
    private bool _createAppsInPending = true;
    private bool _createIfNotFoundUsers;
    private bool _createIfNotFoundDevices;
    private bool _createIfNotFoundMail;
    private bool _createIfNotFoundBespoke;
    private ObservableCollection<ImportFieldMapping> _appImportMappings;
    private ObservableCollection<ImportFieldMapping> _userImportMappings;
    private ObservableCollection<ImportFieldMapping> _deviceImportMappings;
    private ObservableCollection<ImportFieldMapping> _mailImportMappings;
    private ObservableCollection<ImportFieldMapping> _bespokeImportMappings;
    private ObservableCollection<ImportFieldMapping> _specialImportMappings;
    private bool _showSampleDataColumns;

    public ProjectSettings ProjectConfig { get; }
    /// <summary>
    /// Handed to FireAndForgetAsync for preview and import runs.
    /// </summary>
    public ObservableIsBusy IsBusy { get; set; }

    public ImportLinksViewModel()
    {
        IsBusy = new ObservableIsBusy();
        // Starts as an empty collection, so bindings and the loops in LoadImportDataContract and
        // BuildImportDataContract have something to iterate before any file is loaded.
        ImportDescriptors = [];
        WireCommands();

        // The API client and project settings both come from the MainViewModel registered in the
        // Ioc container, so that view model must already be registered.
        _api = Ioc.Default.GetService<MainViewModel>().Api;
        ProjectConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig;
    }

    private void WireCommands()
    {
        ToggleIgnoreRowCommand = new RelayCommand<ImportDescriptor>(ToggleIgnoreRow);
        ImportDataCommand = new RelayCommand(ImportData);
        ReloadImportFileCommand = new RelayCommand(ReloadImportFile);
        PreviewImportDataCommand = new RelayCommand(PreviewImportData);
        ExportDataContractCommand = new RelayCommand(ExportDataContract);
        ImportDataContractCommand = new RelayCommand(ImportDataContract);
    }

    /// <summary>
    /// Returns true only when a file was chosen and previewed without error. A cancelled dialog or
    /// a failed read returns false and leaves FilePath untouched.
    /// </summary>
    public bool Init()
    {
        var projConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig;

        // Only the four action flags are reset here. LinkTag and the create-if-not-found flags
        // keep their values from earlier calls.
        CreateLinks = true;
        RejectLinks = false;
        DeleteWholeLinks = false;
        DeletePartialLinks = false;

        // The dictionary is keyed by MsInternalName. ToDictionary throws on duplicate names, and
        // each indexer below throws KeyNotFoundException if a field is absent. Both happen outside
        // the try block, so they reach the caller of Init.
        var appDetailSettings = projConfig.Core[(int)ModuleType.Applications]
            .DetailFields.ToDictionary(x => x.MsInternalName, x => x);

        // The bracketed ordinal is added only to the display label. InternalName is what goes into
        // contracts. For example, the AppName field with display name "Name" becomes label "Name
        // (3rd)" with internal name "AppName".
        AppImportMappings =
        [
            new ImportFieldMapping(appDetailSettings["AppId"].MsInternalName,
                $"{appDetailSettings["AppId"].DisplayName} (1st)"),
            new ImportFieldMapping(appDetailSettings["CustomerId"].MsInternalName,
                $"{appDetailSettings["CustomerId"].DisplayName} (2nd)"),
            new ImportFieldMapping(appDetailSettings["AppVendor"].MsInternalName,
                $"{appDetailSettings["AppVendor"].DisplayName} (3rd)"),
            new ImportFieldMapping(appDetailSettings["AppName"].MsInternalName,
                $"{appDetailSettings["AppName"].DisplayName} (3rd)"),
            new ImportFieldMapping(appDetailSettings["AppVersion"].MsInternalName,
                $"{appDetailSettings["AppVersion"].DisplayName} (3rd)"),
            new ImportFieldMapping(appDetailSettings["LegacyId"].MsInternalName,
                $"{appDetailSettings["LegacyId"].DisplayName} (4th)")
        ];

        var userDetailSettings = projConfig.Core[(int)ModuleType.UserMigrations]
            .DetailFields.ToDictionary(x => x.MsInternalName, x => x);

        // Includes one entry, DomainAndSamAccount, that comes from no detail field, so its
        // internal name is fixed text rather than a settings value.
        UserImportMappings =
        [
            new ImportFieldMapping(userDetailSettings["MigrationId"].MsInternalName,
                $"{userDetailSettings["MigrationId"].DisplayName} (1st)"),
            new ImportFieldMapping(userDetailSettings["LegacyId"].MsInternalName,
                $"{userDetailSettings["LegacyId"].DisplayName} (2nd)"),
            new ImportFieldMapping(userDetailSettings["AdSid"].MsInternalName,
                $"{userDetailSettings["AdSid"].DisplayName} (3rd)"),
            new ImportFieldMapping(userDetailSettings["UserPrincipalName"].MsInternalName,
                $"{userDetailSettings["UserPrincipalName"].DisplayName} (4th)"),
            new ImportFieldMapping(userDetailSettings["EmployeeId"].MsInternalName,
                $"{userDetailSettings["EmployeeId"].DisplayName} (5th)"),
            new ImportFieldMapping(userDetailSettings["SamAccount"].MsInternalName,
                $"{userDetailSettings["SamAccount"].DisplayName} (6th)"),
            new ImportFieldMapping(userDetailSettings["Domain"].MsInternalName,
                $"{userDetailSettings["Domain"].DisplayName} (6th)"),
            new ImportFieldMapping("DomainAndSamAccount",
                $@"Domain\SamAccount (6th)"),
            new ImportFieldMapping(userDetailSettings["Email"].MsInternalName,
                $"{userDetailSettings["Email"].DisplayName} (7th)")
        ];

        var deviceDetailSettings = projConfig.Core[(int)ModuleType.Devices]
            .DetailFields.ToDictionary(x => x.MsInternalName, x => x);

        DeviceImportMappings =
        [
            new ImportFieldMapping(deviceDetailSettings["DeviceId"].MsInternalName,
                $"{deviceDetailSettings["DeviceId"].DisplayName} (1st)"),
            new ImportFieldMapping(deviceDetailSettings["AdSid"].MsInternalName,
                $"{deviceDetailSettings["AdSid"].DisplayName} (2nd)"),
            new ImportFieldMapping(deviceDetailSettings["SmBiosGuid"].MsInternalName,
                $"{deviceDetailSettings["SmBiosGuid"].DisplayName} (3rd)"),
            new ImportFieldMapping(deviceDetailSettings["Domain"].MsInternalName,
                $"{deviceDetailSettings["Domain"].DisplayName} (4th)"),
            new ImportFieldMapping(deviceDetailSettings["HostName"].MsInternalName,
                $"{deviceDetailSettings["HostName"].DisplayName} (4th)"),
            new ImportFieldMapping(deviceDetailSettings["LegacyId"].MsInternalName,
                $"{deviceDetailSettings["LegacyId"].DisplayName} (5th)")
        ];

        var mailDetailSettings = projConfig.Core[(int)ModuleType.Mailboxes]
            .DetailFields.ToDictionary(x => x.MsInternalName, x => x);

        MailImportMappings =
        [
            new ImportFieldMapping(mailDetailSettings["MailId"].MsInternalName,
                $"{mailDetailSettings["MailId"].DisplayName} (1st)"),
            new ImportFieldMapping(mailDetailSettings["AdSid"].MsInternalName,
                $"{mailDetailSettings["AdSid"].DisplayName} (2nd)"),
            new ImportFieldMapping(mailDetailSettings["MailName1"].MsInternalName,
                $"{mailDetailSettings["MailName1"].DisplayName} (3rd)"),
            new ImportFieldMapping(mailDetailSettings["MailName2"].MsInternalName,
                $"{mailDetailSettings["MailName2"].DisplayName} (3th)"),
            new ImportFieldMapping(mailDetailSettings["MailName3"].MsInternalName,
                $"{mailDetailSettings["MailName3"].DisplayName} (3th)"),
            new ImportFieldMapping(mailDetailSettings["LegacyId"].MsInternalName,
                $"{mailDetailSettings["LegacyId"].DisplayName} (4th)")
        ];

        var bespokeDetailSettings = projConfig.Core[(int)ModuleType.BespokeModule]
            .DetailFields.ToDictionary(x => x.MsInternalName, x => x);

        BespokeImportMappings =
        [
            new ImportFieldMapping(bespokeDetailSettings["BespokeId"].MsInternalName,
                $"{bespokeDetailSettings["BespokeId"].DisplayName} (1st)"),
            new ImportFieldMapping(bespokeDetailSettings["AdSid"].MsInternalName,
                $"{bespokeDetailSettings["AdSid"].DisplayName} (2nd)"),
            new ImportFieldMapping(bespokeDetailSettings["BespokeName1"].MsInternalName,
                $"{bespokeDetailSettings["BespokeName1"].DisplayName} (3rd)"),
            new ImportFieldMapping(bespokeDetailSettings["BespokeName2"].MsInternalName,
                $"{bespokeDetailSettings["BespokeName2"].DisplayName} (3th)"),
            new ImportFieldMapping(bespokeDetailSettings["BespokeName3"].MsInternalName,
                $"{bespokeDetailSettings["BespokeName3"].DisplayName} (3th)"),
            new ImportFieldMapping(bespokeDetailSettings["LegacyId"].MsInternalName,
                $"{bespokeDetailSettings["LegacyId"].DisplayName} (4th)")
        ];

        // These two mappings use fixed internal names and are not read from project settings.
        SpecialImportMappings =
        [
            new ImportFieldMapping("LinkId", "Link Id"),
            new ImportFieldMapping("LastUsedDate", "Last Used Date")
        ];

        try
        {
            // The filter is reassigned on every call, because ImportDataContract sets a different
            // one on the same dialog.
            _openFileDialog ??= new OpenFileDialog { RestoreDirectory = true };
            _openFileDialog.Filter = "Excel Worksheets (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";

            var result = _openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool. Both null and false count as a cancel.
            if (result == null || !result.Value) return false;

            FilePath = _openFileDialog.FileName;
            FileName = Path.GetFileName(_openFileDialog.FileName);

            // Assigning ActiveWorksheet runs its setter, which rebuilds ImportDescriptors for that
            // sheet with the current SkipFirstRow.
            ExcelImportHelper.PreviewExcelFile(FilePath, out var workSheets, out var activeWorksheet);
            WorkSheets = workSheets;
            ActiveWorksheet = activeWorksheet;
        }
        catch (IOException)
        {
            // An IOException, such as the file being open in another program, gets a specific
            // message instead of the raw exception.
            ConfirmWindow.ShowErrorMessage(
                "File in use",
                "The import file is in use, please close the file and try again.",
                "OK");
            return false;
        }
        catch (Exception e)
        {
            // Any other failure shows the full exception text.
            MessageBox.Show(e.ToString());
            return false;
        }

        return true;
    }

    public RelayCommand ExportDataContractCommand { get; private set; }

    /// <summary>
    /// Serialises the current settings as indented JSON into a text file chosen by the user.
    /// </summary>
    private void ExportDataContract()
    {
        try
        {
            // If no worksheet is loaded, ActiveWorksheet is null and this throws. The catch below
            // then reports it as a failed export.
            var contractData = BuildImportDataContract(ActiveWorksheet.Name);
            var json = JsonConvert.SerializeObject(contractData, Formatting.Indented);

            var saveFileDialog = new SaveFileDialog
            {
                Filter = @"Import Links Contract(*.txt)|*.txt|All(*.*)|*",
                FileName = @"Import Contract.txt"
            };

            // The file is written only when the dialog returns true; cancelling writes nothing.
            if (saveFileDialog.ShowDialog() == true) File.WriteAllText(saveFileDialog.FileName, json);
        }
        catch (Exception ex)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Failed to export Import Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
            return;
        }

        // Sent whenever no exception occurred, and that includes the case where the save dialog
        // was cancelled.
        WeakReferenceMessenger.Default.Send(new MsMessage("Import Contract exported successfully", MsMessageStatus.Success));
    }

    public RelayCommand ImportDataContractCommand { get; private set; }

    /// <summary>
    /// Reads a contract file and applies it to the current flags and column mappings without
    /// reloading the data file.
    /// </summary>
    private void ImportDataContract()
    {
        try
        {
            // Reuses the dialog from Init with a contract filter. Init sets its own filter again
            // the next time it runs.
            _openFileDialog ??= new OpenFileDialog { RestoreDirectory = true };
            _openFileDialog.Filter = @"Import Contract(*.txt)|*.txt|All(*.*)|*";

            if (_openFileDialog.ShowDialog() != true) return;

            var reader = File.ReadAllText(_openFileDialog.FileName);
            // Newtonsoft returns null for empty text or a literal null, and that case gets the
            // warning below. Malformed JSON throws instead, and the catch reports it.
            var contract = JsonConvert.DeserializeObject<ImportLinksContract>(reader);
            if (contract == null)
            {
                ConfirmWindow.ShowWarning("Invalid Links Import Contract", "Invalid Links Import Contract", "OK");
                return;
            }

            LoadImportDataContract(contract);
        }
        catch (Exception ex)
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("Failed to open Import Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
            return;
        }

        WeakReferenceMessenger.Default.Send(new MsMessage("Import Contract loaded successfully",MsMessageStatus.Success));
    }

    /// <summary>
    /// Applies a contract to the screen's state. Flags are copied directly, and column mappings are
    /// resolved against the mapping lists built by Init.
    /// </summary>
    private void LoadImportDataContract(ImportLinksContract contract)
    {
        // Overwrites the contract's stored row index with the current SkipFirstRow. Loading a
        // contract therefore never changes SkipFirstRow and never triggers a rebuild of the
        // descriptors.
        contract.StartDataRowIndex = SkipFirstRow ? 1 : 0;
        // All four action flags are cleared so that the switch sets exactly one of them. An
        // unrecognised action falls back to Create.
        CreateLinks = false;
        RejectLinks = false;
        DeletePartialLinks = false;
        DeleteWholeLinks = false;
        CreateIfNotFoundApps = contract.CreateIfNotFoundApps;
        CreateAppsInPending = contract.CreateAppsInPending;
        CreateIfNotFoundUsers = contract.CreateIfNotFoundUsers;
        CreateIfNotFoundDevices = contract.CreateIfNotFoundDevices;
        CreateIfNotFoundMail = contract.CreateIfNotFoundMail;
        CreateIfNotFoundBespoke = contract.CreateIfNotFoundBespoke;
        LinkTag = contract.LinkTag;

        switch (contract.ImportLinkAction)
        {
            case ImportLinkActions.Create:
                CreateLinks = true;
                break;
            case ImportLinkActions.Reject:
                RejectLinks = true;
                break;
            case ImportLinkActions.DeletePartial:
                DeletePartialLinks = true;
                break;
            case ImportLinkActions.DeleteWhole:
                DeleteWholeLinks = true;
                break;
            default:
                CreateLinks = true;
                break;
        }

        // Counts positions in ImportDescriptors rather than reading each descriptor's ColumnIndex.
        // Contract entries therefore line up with the right column only when the descriptors sit
        // in column order starting at 0.
        var columnIndex = 0;
        foreach (var importDescriptor in ImportDescriptors)
        {
            // Target names match mapping internal names case-insensitively. Unknown names are
            // skipped, and if several entries share a column, the last match wins. Columns with no
            // entry keep whatever mapping they already had.
            foreach (var fieldMatch in contract.AppLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var appsField = AppImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (appsField != null) importDescriptor.AppLinkField = appsField;
            }

            foreach (var fieldMatch in contract.UserLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var userField = UserImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (userField != null) importDescriptor.UserLinkField = userField;
            }

            foreach (var fieldMatch in contract.DeviceLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var deviceField = DeviceImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (deviceField != null) importDescriptor.DeviceLinkField = deviceField;
            }

            foreach (var fieldMatch in contract.MailboxLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var mailField = MailImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (mailField != null) importDescriptor.MailLinkField = mailField;
            }

            foreach (var fieldMatch in contract.BespokeLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var bespokeField = BespokeImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (bespokeField != null) importDescriptor.BespokeLinkField = bespokeField;
            }

            foreach (var fieldMatch in contract.SpecialLinkFields.Where(x => x.ColumnIndex == columnIndex).ToList())
            {
                var specialField = SpecialImportMappings.FirstOrDefault(x =>
                    x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                if (specialField != null) importDescriptor.SpecialLinkField = specialField;
            }

            columnIndex++;
        }
    }

    public RelayCommand ReloadImportFileCommand { get; private set; }

    /// <summary>
    /// Rereads the file at FilePath while keeping the worksheet selection and the column mappings
    /// where it can.
    /// </summary>
    private void ReloadImportFile()
    {
        try
        {
            // The current descriptors are handed to the helper as a Clone, and its returned list
            // replaces this local.
            var currentDescriptors = ImportDescriptors.Clone();

            currentDescriptors = ExcelImportHelper.ReloadExcelFile(FilePath,
                currentDescriptors,
                out var workSheets,
                out var activeWorksheet);
            // Keeps the sheet the user had selected when the reloaded file still has one with the
            // same name. For example, if "Links" was active and still exists, it stays active; if
            // not, the helper's choice is used.
            activeWorksheet = workSheets.FirstOrDefault(x => x.Name == ActiveWorksheet?.Name) ?? activeWorksheet;
            WorkSheets = workSheets;
            // This setter rebuilds ImportDescriptors from the sheet, which discards the mappings.
            // The loop below puts the reloaded descriptors back.
            ActiveWorksheet = activeWorksheet;

            // For each position in the rebuilt list, any reloaded descriptor with the same
            // ColumnIndex replaces it, and the last one wins if several match. Columns with no
            // match keep the freshly built descriptor. The check is a nested scan over both lists.
            for (var i = 0; i < ImportDescriptors.Count; i++)
            foreach (var rimportDescriptor in currentDescriptors)
                if (ImportDescriptors[i].ColumnIndex == rimportDescriptor.ColumnIndex)
                    ImportDescriptors[i] = rimportDescriptor;

            WeakReferenceMessenger.Default.Send(new MsMessage("Import File Reloaded", MsMessageStatus.Success));
        }
        catch (IOException)
        {
            ConfirmWindow.ShowErrorMessage(
                "File in use",
                "The import file is in use, please close the file and try again.",
                "OK");
        }
        catch (Exception e)
        {
            MessageBox.Show(e.ToString());
        }
    }

    public RelayCommand PreviewImportDataCommand { get; private set; }

    private void PreviewImportData()
    {
        // Passes true, so the API call runs as a preview; no confirmation is asked for here.
        _ = ImportTask(true).FireAndForgetAsync(IsBusy);
    }

    public RelayCommand ImportDataCommand { get; private set; }

    private void ImportData()
    {
        // Only the real import asks for confirmation. Declining returns before any task starts.
        if (!ConfirmWindow.ShowConfirm("Confirm Import",
                "Confirm Import, this will change data. You can use the 'Preview Import' to test your settings first.",
                "Import")) return;

        _ = ImportTask(false).FireAndForgetAsync(IsBusy);
    }

    /// <summary>
    /// Shared by preview and import. It builds the contract from the current state, calls the API
    /// and shows the resulting report.
    /// </summary>
    private async Task ImportTask(bool isPreview)
    {
        // Warns and stops when no file has been chosen or no named worksheet is active, before any
        // contract is built.
        if (string.IsNullOrWhiteSpace(FilePath) || ActiveWorksheet == null ||
            string.IsNullOrWhiteSpace(ActiveWorksheet.Name))
        {
            WeakReferenceMessenger.Default.Send(new MsMessage("No Import Excel file / worksheet selected", MsMessageStatus.Warning));
            return;
        }

        var contract = BuildImportDataContract(ActiveWorksheet.Name);
        // The isPreview flag goes straight to the API, which decides what a preview does.
        var results = await _api.Links.ImportFromFileAsync(FilePath, contract, isPreview);
        var report = results.GetImportReport(true);

        // Shows the report text in the input window with the LargeWindow and HideCancel options.
        // Any value the user enters is discarded.
        GetInputWindow.TryGetInput("Import Report", "", report, true, "", ["LargeWindow", "HideCancel"],
            out _);
    }

    /// <summary>
    /// Turns the screen's state into a contract; the same method feeds both the API call and the
    /// contract export.
    /// </summary>
    private ImportLinksContract BuildImportDataContract(string workSheetName)
    {
        var ilc = new ImportLinksContract();
        // Earlier flags take priority: if CreateLinks and RejectLinks were both true, Create would
        // be sent. If none is true, ImportLinkAction keeps the contract's default.
        if (CreateLinks) ilc.ImportLinkAction = ImportLinkActions.Create;
        else if (RejectLinks) ilc.ImportLinkAction = ImportLinkActions.Reject;
        else if (DeletePartialLinks) ilc.ImportLinkAction = ImportLinkActions.DeletePartial;
        else if (DeleteWholeLinks) ilc.ImportLinkAction = ImportLinkActions.DeleteWhole;

        // Any path not ending in "csv" is sent as Excel, and this includes .xls files.
        ilc.FileType = FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase)
            ? ImportLinksContract.FileTypes.Csv
            : ImportLinksContract.FileTypes.Excel;

        ilc.CreateIfNotFoundApps = CreateIfNotFoundApps;
        ilc.CreateAppsInPending = CreateAppsInPending;
        ilc.CreateIfNotFoundUsers = CreateIfNotFoundUsers;
        ilc.CreateIfNotFoundDevices = CreateIfNotFoundDevices;
        ilc.CreateIfNotFoundMail = CreateIfNotFoundMail;
        ilc.CreateIfNotFoundBespoke = CreateIfNotFoundBespoke;
        ilc.LinkTag = LinkTag;
        ilc.WorkSheetName = workSheetName;
        // A header row is skipped by starting at index 1. For example, SkipFirstRow = true gives
        // StartDataRowIndex 1, so data begins on the second row.
        ilc.StartDataRowIndex = SkipFirstRow ? 1 : 0;

        foreach (var importDescriptor in ImportDescriptors)
        {
            // Only descriptors with RowIndicatorStatus equal to 1 add fields. All others are left
            // out of the contract entirely.
            if (importDescriptor.RowIndicatorStatus != 1)
                continue;

            // One column can appear in several lists. For example, column 3 mapped to app AppName
            // and user Email adds ImportContractField(3, "AppName") and ImportContractField(3,
            // "Email") to the two lists.
            if (importDescriptor.AppLinkField != null)
                ilc.AppLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.AppLinkField.InternalName));

            if (importDescriptor.UserLinkField != null)
                ilc.UserLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.UserLinkField.InternalName));

            if (importDescriptor.DeviceLinkField != null)
                ilc.DeviceLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.DeviceLinkField.InternalName));

            if (importDescriptor.MailLinkField != null)
                ilc.MailboxLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.MailLinkField.InternalName));

            if (importDescriptor.BespokeLinkField != null)
                ilc.BespokeLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.BespokeLinkField.InternalName));

            if (importDescriptor.SpecialLinkField != null)
                ilc.SpecialLinkFields.Add(new ImportContractField(importDescriptor.ColumnIndex,
                    importDescriptor.SpecialLinkField.InternalName));
        }

        return ilc;
    }

    public string FileName
    {
        get => _fileName;
        set => SetProperty(ref _fileName, value);
    }

    public string FilePath
    {
        get => _filePath;
        set => SetProperty(ref _filePath, value);
    }

    public ObservableCollection<Worksheet> WorkSheets
    {
        get => _workSheets;
        set => SetProperty(ref _workSheets, value);
    }

    public Worksheet ActiveWorksheet
    {
        get => _activeWorksheet;
        set
        {
            SetProperty(ref _activeWorksheet, value);
            // Rebuilds the descriptors every time the property is assigned, even with the same
            // sheet, because SetProperty's result is not checked. Any column mappings in the old
            // collection are dropped.
            ImportDescriptors = ExcelImportHelper.PreviewExcelSheetHeaders(ActiveWorksheet, SkipFirstRow);
        }
    }

    public RelayCommand<ImportDescriptor> ToggleIgnoreRowCommand { get; private set; }

    private void ToggleIgnoreRow(ImportDescriptor importDescriptor)
    {
        // Expects a non-null descriptor as the command parameter; the flag is flipped in place on
        // that descriptor.
        importDescriptor.Ignore = !importDescriptor.Ignore;
    }

    public ObservableCollection<ImportDescriptor> ImportDescriptors
    {
        get => _importDescriptors;
        set => SetProperty(ref _importDescriptors, value);
    }

    public bool SkipFirstRow
    {
        get => _skipFirstRow;
        set
        {
            SetProperty(ref _skipFirstRow, value);
            // Rebuilds the descriptors from the active sheet using the value just stored. Toggling
            // this option therefore clears the column mappings, just as changing the sheet does.
            ImportDescriptors = ExcelImportHelper.PreviewExcelSheetHeaders(ActiveWorksheet, SkipFirstRow);
        }
    }

    public bool CreateLinks
    {
        get => _createLinks;
        set => SetProperty(ref _createLinks, value);
    }

    public bool RejectLinks
    {
        get => _rejectLinks;
        set => SetProperty(ref _rejectLinks, value);
    }

    public string LinkTag
    {
        get => _linkTag;
        set => SetProperty(ref _linkTag, value);
    }

    public bool DeleteWholeLinks
    {
        get => _deleteWholeLinks;
        set => SetProperty(ref _deleteWholeLinks, value);
    }

    public bool DeletePartialLinks
    {
        get => _deletePartialLinks;
        set => SetProperty(ref _deletePartialLinks, value);
    }

    public bool CreateIfNotFoundApps
    {
        get => _createIfNotFoundApps;
        set => SetProperty(ref _createIfNotFoundApps, value);
    }

    public bool CreateAppsInPending
    {
        get => _createAppsInPending;
        set => SetProperty(ref _createAppsInPending, value);
    }

    public bool CreateIfNotFoundUsers
    {
        get => _createIfNotFoundUsers;
        set => SetProperty(ref _createIfNotFoundUsers, value);
    }

    public bool CreateIfNotFoundDevices
    {
        get => _createIfNotFoundDevices;
        set => SetProperty(ref _createIfNotFoundDevices, value);
    }

    public bool CreateIfNotFoundMail
    {
        get => _createIfNotFoundMail;
        set => SetProperty(ref _createIfNotFoundMail, value);
    }

    public bool CreateIfNotFoundBespoke
    {
        get => _createIfNotFoundBespoke;
        set => SetProperty(ref _createIfNotFoundBespoke, value);
    }

    public ObservableCollection<ImportFieldMapping> AppImportMappings
    {
        get => _appImportMappings;
        set => SetProperty(ref _appImportMappings, value);
    }

    public ObservableCollection<ImportFieldMapping> UserImportMappings
    {
        get => _userImportMappings;
        set => SetProperty(ref _userImportMappings, value);
    }

    public ObservableCollection<ImportFieldMapping> DeviceImportMappings
    {
        get => _deviceImportMappings;
        set => SetProperty(ref _deviceImportMappings, value);
    }

    public ObservableCollection<ImportFieldMapping> MailImportMappings
    {
        get => _mailImportMappings;
        set => SetProperty(ref _mailImportMappings, value);
    }

    public ObservableCollection<ImportFieldMapping> BespokeImportMappings
    {
        get => _bespokeImportMappings;
        set => SetProperty(ref _bespokeImportMappings, value);
    }

    public ObservableCollection<ImportFieldMapping> SpecialImportMappings
    {
        get => _specialImportMappings;
        set => SetProperty(ref _specialImportMappings, value);
    }

    public bool ShowSampleDataColumns
    {
        get => _showSampleDataColumns;
        set => SetProperty(ref _showSampleDataColumns, value);
    }


    #region IDispose

    public void Dispose()
    {
    }

    #endregion
}
