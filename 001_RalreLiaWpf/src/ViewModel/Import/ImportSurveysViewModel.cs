/*
 * Drives a spreadsheet import into a module's surveys or test sign-offs. Init records the module
 * and mode, takes the survey list from project config, builds the fixed field mappings and asks
 * for a .csv/.xls/.xlsx file; that file's worksheet headers become ImportDescriptors. The user
 * maps each column to a survey field and, for test sign-offs, to a custom form field; these fields
 * are fetched from the server whenever the selected survey or the label mode changes. Mappings can
 * be saved to and reloaded from a JSON contract file. ImportTask sends the file and the built
 * contract to the module's API as a preview or a real import, then shows the returned report.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Win32;
using Newtonsoft.Json;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Utility;
using RalreLia.Api;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Import;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Settings;
using RalreLia.Shared.Utilities;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Interfaces;


namespace RalreLia.Wpf.ViewModel.Import
{
    public class ImportSurveysViewModel : ObservableObject, IAlertUI, IDisposable
    {

        /// <summary>
        /// Survey reads the module's SurveyList. TestSignOff reads TestSignOffList, adds the
        /// sign-off mappings and fetches custom form fields for the selected survey.
        /// </summary>
        public enum ImportMode
        {
            Survey,
            TestSignOff
        }

        public ProjectSettings ProjectConfig { get; }

        public ObservableIsBusy IsBusy { get; set; }

        /// <summary>
        /// Init sets this before it assigns SurveyList, so the SelectedSurvey setter already knows
        /// whether to fetch custom form fields.
        /// </summary>
        private ImportMode _importMode;

        /// <summary>
        /// Stays Invalid until Init runs. It then serves as the module key for the test type lookup
        /// and for the import endpoint.
        /// </summary>
        private ModuleType _targetModule = ModuleType.Invalid;

        private readonly Api.Api _api;

        /// <summary>
        /// Created once and shared by Init and ImportDataContract. Each of them resets Filter
        /// before showing the dialog, because the other leaves its own filter behind.
        /// </summary>
        private OpenFileDialog _openFileDialog;

        private string _fileName;
        private string _filePath;

        private ObservableCollection<Worksheet> _workSheets;
        private Worksheet _activeWorksheet;

        private ObservableCollection<ImportDescriptor> _importDescriptors;

        private bool _skipFirstRow;

        private List<SurveySharedConfig> _surveyList;

        private SurveySharedConfig _selectedSurvey;

        private bool _isTestSignOffSurvey;

        private bool _customFieldLabelMode;


        private ObservableCollection<ImportFieldMapping> _surveyImportMappings;

        private ObservableCollection<ImportFieldMapping> _customFieldImportMappings;

        private bool _showSampleDataColumns;

        /// <summary>
        /// Both Api and ProjectConfig are read from MainViewModel, so it must be registered in
        /// Ioc.Default before construction. Init must run afterwards to load a file.
        /// </summary>
        public ImportSurveysViewModel()
        {
            IsBusy = new ObservableIsBusy();

            ImportDescriptors = new ObservableCollection<ImportDescriptor>();

            WireCommands();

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
        /// Returns true only after a file has been opened and previewed. It returns false when the
        /// module is missing from config, the survey list is empty, the dialog is cancelled or an
        /// exception is thrown. Survey mode ends with 11 mappings and TestSignOff mode with 22; the
        /// two legacy ids always come last.
        /// </summary>
        public bool Init(ModuleType module, ImportMode mode)
        {
            _targetModule = module;
            _importMode = mode;

            var config = Ioc.Default.GetService<MainViewModel>().ProjectConfig;

            if (!config.Core.ContainsKey((int)module))
            {
                this.AlertUI("Unsupported Module", MsMessageStatus.Error);
                return false;
            }

            // Assigning SurveyList selects its first entry. In TestSignOff mode that selection
            // starts the custom field fetch for it.
            SurveyList = _importMode == ImportMode.Survey ? config.Core[(int)module].SurveyList : config.Core[(int)module].TestSignOffList;

            IsTestSignOffSurvey = _importMode == ImportMode.TestSignOff;

            if (!SurveyList.Any())
            {
                if (_importMode == ImportMode.Survey)
                {
                    this.AlertUI("No Surveys available to import into", MsMessageStatus.Error);
                }
                if (_importMode == ImportMode.TestSignOff)
                {
                    this.AlertUI("No Test Sign-Offs available to import into", MsMessageStatus.Error);
                }
                return false;
            }

            SurveyImportMappings = new ObservableCollection<ImportFieldMapping>
            {
                new("InstanceId", "Instance Id"),
                new("ContactId", "Contact Id"),
                new("Comments", "Comments"),
                new("CompletedBy", "Completed By"),
                new("CompleteResult", "Result"),
                new("CompleteDate", "Complete Date"),
                new("FailReason", "Fail Reason"),
                new("IsLocked", "Is Locked"),
                new("IsLockedDate", "Locked Date"),
            };

            if (mode == ImportMode.TestSignOff)
            {
                SurveyImportMappings.Add(new ImportFieldMapping("TestResultId", "Test Result Id"));
                SurveyImportMappings.Add(new ImportFieldMapping("IsGlobalSignOff", "Global Sign-Off"));
                SurveyImportMappings.Add(new ImportFieldMapping("NotesToTester", "Notes To Tester"));
                SurveyImportMappings.Add(new ImportFieldMapping("TestWindowStart", "Test Window Start"));
                SurveyImportMappings.Add(new ImportFieldMapping("TestWindowEnd", "Test Window End"));
                SurveyImportMappings.Add(new ImportFieldMapping("ManualDeviceName", "Device Name"));
                SurveyImportMappings.Add(new ImportFieldMapping("ModuleDeviceId", "Device Id"));
                SurveyImportMappings.Add(new ImportFieldMapping("AttachRdp", "Attach RDP to Email"));
                SurveyImportMappings.Add(new ImportFieldMapping("IsArchived", "Is Archived"));
                SurveyImportMappings.Add(new ImportFieldMapping("CreatedOn", "Created Date"));
                SurveyImportMappings.Add(new ImportFieldMapping("CreatedBy", "Created By"));
            }

            SurveyImportMappings.Add(new ImportFieldMapping("LegacyInstanceId", "Legacy Instance Id"));
            SurveyImportMappings.Add(new ImportFieldMapping("LegacyContactId", "Legacy Contact Id"));

            try
            {
                // The mappings are already built by this point, so they stay in place even if the
                // dialog is cancelled.
                _openFileDialog ??= new OpenFileDialog
                {
                    RestoreDirectory = true
                };

                _openFileDialog.Filter = "Excel Worksheets (*.csv;*.xls;*.xlsx)|*.csv;*.xls;*.xlsx";
                if (!_openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    return false;
                }

                FilePath = _openFileDialog.FileName;
                FileName = Path.GetFileName(_openFileDialog.FileName);

                // The helper returns every sheet plus one active sheet. Assigning ActiveWorksheet
                // then rebuilds ImportDescriptors from that sheet's headers.
                ExcelImportHelper.PreviewExcelFile(FilePath, out var workSheets, out var worksheet);

                WorkSheets = workSheets;
                ActiveWorksheet = worksheet;
            }
            catch (IOException)
            {
                // An IOException is reported as the file being in use. Any other exception shows
                // its full text.
                ConfirmWindow.ShowErrorMessage("File in use", "The import file is in use, please close the file and try again.");
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the test type config for the selected survey, from the server
        /// </summary>
        /// <param name="surveyId"></param>
        /// <returns></returns>
        private async Task GetTestTypeConfigTask(int surveyId)
        {
            // Two calls run in sequence: the test type config supplies CustomFormSectionId, which
            // picks the section whose fields become the mappings.
            var testType = await _api.Project.Surveys.GetTestTypeConfigAsync((int)_targetModule, surveyId);

            var section = await _api.Project.CustomForms.GetSectionByIdAsync(testType.CustomFormSectionId);

            // Hidden fields are dropped and the rest are kept in DisplayOrder, so the mapping list
            // follows the form's field order.
            var formFields = section.CustomFormFields.Where(x => x.IsVisible).OrderBy(x => x.DisplayOrder).ToList();

            // The collection is created once and afterwards cleared and refilled, so bindings keep
            // the same instance.
            CustomFieldImportMappings ??= new ObservableCollection<ImportFieldMapping>();

            CustomFieldImportMappings.Clear();
            foreach (var field in formFields)
            {
                // InternalName is the field id as text, and that is what contracts store. Only the
                // label depends on CustomFieldLabelMode: a field with LegacyId 42 shows as
                // LegacyId 42 instead of its FieldName.
                CustomFieldImportMappings.Add(new ImportFieldMapping(field.FieldId.ToString(), CustomFieldLabelMode ? $"LegacyId {field.LegacyId}" : field.FieldName, field.ToolTip));
            }
        }

        #region Export / Import Mapping

        public RelayCommand ExportDataContractCommand { get; private set; }

        private void ExportDataContract()
        {
            try
            {
                // Built from the current column mappings and the worksheet name. FileType is set
                // only in ImportTask, so the exported contract leaves it unset.
                var contract = BuildImportDataContract(ActiveWorksheet.Name);

                // Written as indented JSON, the same shape that ImportDataContract deserializes
                // back.
                var data = JsonConvert.SerializeObject(contract, Formatting.Indented);

                var saveFileDialog = new SaveFileDialog { Filter = "Import Links Contract(*.txt)|*.txt|All(*.*)|*" };

                if (saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    File.WriteAllText(saveFileDialog.FileName, data);
                }
            }
            catch (Exception ex)
            {
                // Failures go to the messenger with a short text and the full exception as detail.
                WeakReferenceMessenger.Default.Send(new MsMessage("Failed to export Import Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
                return;
            }

            WeakReferenceMessenger.Default.Send(new MsMessage("Import Contract exported successfully", MsMessageStatus.Success));
        }

        public RelayCommand ImportDataContractCommand { get; private set; }

        private void ImportDataContract()
        {
            try
            {
                _openFileDialog ??= new OpenFileDialog
                {
                    RestoreDirectory = true
                };

                _openFileDialog.Filter = "Import Contract(*.txt)|*.txt|All(*.*)|*";
                if (!_openFileDialog.ShowDialog().GetValueOrDefault())
                {
                    return;
                }

                var data = File.ReadAllText(_openFileDialog.FileName);

                // A null result triggers a warning and nothing is applied. Malformed JSON throws
                // and is reported through the messenger.
                var contract = JsonConvert.DeserializeObject<ImportSurveysContract>(data);

                if (contract == null)
                {
                    ConfirmWindow.ShowWarning("Invalid Survey Import Contract", "Invalid Survey Import Contract", "OK", "", false);
                    return;
                }

                LoadImportDataContract(contract);
            }
            catch (Exception ex)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Failed to open Import Contract, check notifications for full error.", ex.ToString(), MsMessageStatus.Error));
            }
        }

        /// <summary>
        /// Applies a saved contract only when it matches the selected survey on both the sign-off
        /// flag and SurveyId. Contract fields are matched to descriptors by position in
        /// ImportDescriptors, not by the descriptor's ColumnIndex: the third descriptor takes the
        /// entries with ColumnIndex 2. Target names compare case-insensitively. An unknown name
        /// leaves the current mapping, and when several entries point at one column the last match
        /// wins.
        /// </summary>
        private void LoadImportDataContract(ImportSurveysContract contract)
        {
            if (SelectedSurvey == null)
            {
                this.AlertUI("No Survey available to import into", MsMessageStatus.Error);
                return;
            }

            if (contract.IsTestSignOffSurvey != SelectedSurvey.IsTestingExtSurvey)
            {
                this.AlertUI("Contract is not for this Survey / Test Sign-Off", MsMessageStatus.Warning);
                return;
            }

            if (contract.SurveyId != SelectedSurvey.SurveyId)
            {
                this.AlertUI("Contract is not for this Survey / Test Sign-Off", MsMessageStatus.Warning);
                return;
            }

            contract.StartDataRowIndex = SkipFirstRow ? 1 : 0;

            var columnIndex = 0;
            foreach (var item in ImportDescriptors)
            {
                foreach (var fieldMatch in contract.SurveyFields.Where(x => x.ColumnIndex == columnIndex).ToList())
                {
                    var mapping = SurveyImportMappings.FirstOrDefault(x => x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (mapping != null)
                    {
                        item.SurveyField = mapping;
                    }
                }
                // CustomFieldImportMappings is filled only by GetTestTypeConfigTask, so it holds
                // the fields of the last survey fetched.
                foreach (var fieldMatch in contract.SurveyCustomFormFields.Where(x => x.ColumnIndex == columnIndex).ToList())
                {
                    var mapping = CustomFieldImportMappings.FirstOrDefault(x => x.InternalName.Equals(fieldMatch.TargetField, StringComparison.InvariantCultureIgnoreCase));
                    if (mapping != null)
                    {
                        item.SurveyCustomFormField = mapping;
                    }
                }
                columnIndex++;
            }

            this.AlertUI("Import Contract loaded successfully");
        }

        #endregion


        public RelayCommand ReloadImportFileCommand { get; private set; }

        /// <summary>
        /// Rereads the file at FilePath and tries to keep the column mappings the user has set.
        /// </summary>
        private void ReloadImportFile()
        {
            try
            {
                // Taken first, because assigning ActiveWorksheet below replaces ImportDescriptors
                // with freshly previewed headers.
                var currentDescriptors = ImportDescriptors.Clone();

                // The helper receives the current descriptors and returns descriptors along with
                // the reloaded sheets.
                currentDescriptors = ExcelImportHelper.ReloadExcelFile(FilePath, currentDescriptors, out var workSheets, out var worksheet);

                // Keeps the sheet with the same name if it still exists, otherwise falls back to
                // the helper's sheet. With Data active and sheets Data and Summary reloaded, Data
                // stays active.
                worksheet = workSheets.FirstOrDefault(x => x.Name == ActiveWorksheet?.Name) ?? worksheet;
                WorkSheets = workSheets;
                ActiveWorksheet = worksheet;

                // Each freshly previewed descriptor is replaced by the helper's descriptor with
                // the same ColumnIndex; if several match, the last one wins. Fresh columns without
                // a match keep their preview descriptor, and helper descriptors with no matching
                // column are not placed.
                for (var i = 0; i < ImportDescriptors.Count; i++)
                {
                    foreach (var item in currentDescriptors.Where(item => ImportDescriptors[i].ColumnIndex == item.ColumnIndex))
                    {
                        ImportDescriptors[i] = item;
                    }
                }
                this.AlertUI("Import File Reloaded");
            }
            catch (IOException)
            {
                ConfirmWindow.ShowErrorMessage("File in use", "The import file is in use, please close the file and try again.");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        public RelayCommand PreviewImportDataCommand { get; private set; }

        private void PreviewImportData()
        {
            // Preview goes through the same ImportTask path as a real import, with no
            // confirmation; only the flag passed to the server differs.
            TaskUtilities.FireAndForgetAsync(ImportTask(true), IsBusy);
        }

        public RelayCommand ImportDataCommand { get; private set; }

        private void ImportData()
        {
            // Only the real import asks for confirmation. Cancelling returns before any call is
            // made.
            if (!ConfirmWindow.ShowConfirm("Confirm Import", "Confirm Import, this will change data. You can use the 'Preview Import' to test your settings first.",
                    "Import"))
            {
                return;
            }

            TaskUtilities.FireAndForgetAsync(ImportTask(false), IsBusy);
        }

        private async Task ImportTask(bool isPreview)
        {
            // Stops with a warning until a file and a named worksheet are loaded, which happens
            // only after Init has succeeded.
            if (string.IsNullOrWhiteSpace(FilePath) || ActiveWorksheet == null || string.IsNullOrWhiteSpace(ActiveWorksheet.Name))
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("No Import Excel file / worksheet selected", MsMessageStatus.Warning));
                return;
            }

            var contract = BuildImportDataContract(ActiveWorksheet.Name);

            // The type is chosen from the path's ending, ignoring case: report.CSV gives Csv,
            // while report.xlsx and report.xls give Excel.
            contract.FileType = FilePath.EndsWith("csv", StringComparison.OrdinalIgnoreCase)
                ? ImportSurveysContract.FileTypes.Csv
                : ImportSurveysContract.FileTypes.Excel;

            // The module's endpoint receives the local file path, the contract and the preview
            // flag. A report comes back for both preview and real runs.
            var response = await _api.ServiceLocator.Base(_targetModule).Update.ImportSurveysFromFileAsync(FilePath, contract, isPreview);

            var report = response.GetReport(true);

            // Shows the report through the input window with the LargeWindow and HideCancel
            // options; the returned value is discarded.
            GetInputWindow.TryGetInput("Import Report", "", report, true, "", ["LargeWindow", "HideCancel"], out var _);
        }

        /// <summary>
        /// Builds the contract from the current state. StartDataRowIndex is 1 when SkipFirstRow is
        /// set and 0 otherwise, and SurveyId keeps its default when no survey is selected.
        /// </summary>
        private ImportSurveysContract BuildImportDataContract(string workSheetName)
        {
            var contract = new ImportSurveysContract
            {
                WorkSheetName = workSheetName,
                StartDataRowIndex = SkipFirstRow ? 1 : 0,
                IsTestSignOffSurvey = IsTestSignOffSurvey
            };

            if (SelectedSurvey != null)
            {
                contract.SurveyId = SelectedSurvey.SurveyId;
            }

            foreach (var item in ImportDescriptors)
            {
                // Only columns whose status is 1 (Accepted) go into the contract. A column can supply
                // both a survey field and a custom form field.
                if (item.RowIndicatorStatus != 1)
                {
                    continue;
                }

                if (item.SurveyField != null)
                {
                    contract.SurveyFields.Add(new ImportContractField(item.ColumnIndex, item.SurveyField.InternalName));
                }
                if (item.SurveyCustomFormField != null)
                {
                    contract.SurveyCustomFormFields.Add(new ImportContractField(item.ColumnIndex, item.SurveyCustomFormField.InternalName));
                }
            }

            return contract;

        }

        #region Properties

        /// <summary>
        /// file name, excluding path
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        /// <summary>
        /// file name, full path
        /// </summary>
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
                
                // Every sheet change, including the one made during a reload, rebuilds
                // ImportDescriptors from that sheet's headers, so mappings made on the previous
                // sheet are replaced.
                ImportDescriptors = ExcelImportHelper.PreviewExcelSheetHeaders(ActiveWorksheet, SkipFirstRow);
            }
        }

        public RelayCommand<ImportDescriptor> ToggleIgnoreRowCommand { get; private set; }

        private void ToggleIgnoreRow(ImportDescriptor importDescriptor)
        {
            // Flips Ignore on the given descriptor in place, without replacing it in the
            // collection.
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
                // Toggling the first-row option also rebuilds the descriptors, so the current
                // column mappings are replaced as well.
                ImportDescriptors = ExcelImportHelper.PreviewExcelSheetHeaders(ActiveWorksheet, SkipFirstRow);
            }
        }

        public List<SurveySharedConfig> SurveyList
        {
            get => _surveyList;
            set
            {
                SetProperty(ref _surveyList, value);
                // Assigning a non-empty list selects its first survey, which runs the
                // SelectedSurvey setter and its fetch rule.
                if (SurveyList.Any())
                {
                    SelectedSurvey = SurveyList[0];
                }
            }
        }

        public SurveySharedConfig SelectedSurvey
        {
            get => _selectedSurvey;
            set
            {
                SetProperty(ref _selectedSurvey, value);
                // Only test sign-offs fetch custom form fields. In Survey mode,
                // CustomFieldImportMappings is left as it was.
                if (_importMode == ImportMode.TestSignOff && SelectedSurvey != null)
                {
                    TaskUtilities.FireAndForgetAsync(GetTestTypeConfigTask(SelectedSurvey.SurveyId), IsBusy);
                }
            }
        }

        public bool IsTestSignOffSurvey
        {
            get => _isTestSignOffSurvey;
            set => SetProperty(ref _isTestSignOffSurvey, value);
        }

        public bool CustomFieldLabelMode
        {
            get => _customFieldLabelMode;
            set
            {
                SetProperty(ref _customFieldLabelMode, value);

                // Refetches because the label format is applied while the mappings are built.
                // InternalName stays the field id, so saved contracts still match after the
                // switch.
                if (_importMode == ImportMode.TestSignOff && SelectedSurvey != null)
                {
                    TaskUtilities.FireAndForgetAsync(GetTestTypeConfigTask(SelectedSurvey.SurveyId), IsBusy);
                }
            }
        }

        public ObservableCollection<ImportFieldMapping> SurveyImportMappings
        {
            get => _surveyImportMappings;
            set => SetProperty(ref _surveyImportMappings, value);
        }

        public ObservableCollection<ImportFieldMapping> CustomFieldImportMappings
        {
            get => _customFieldImportMappings;
            set => SetProperty(ref _customFieldImportMappings, value);
        }

        public bool ShowSampleDataColumns
        {
            get => _showSampleDataColumns;
            set => SetProperty(ref _showSampleDataColumns, value);
        }
        #endregion

        public void Dispose()
        {

        }
    }
}
