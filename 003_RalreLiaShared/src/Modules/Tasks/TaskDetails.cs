/*
 * Holds the editable details of one task, serialized through a custom JSON converter and passed
 * between import, validation and save steps. Most editable setters set HasUpdates when the
 * incoming value differs from the stored one. Each assignment to HasUpdates raises
 * PropertyChanged, so a listener learns the record has changed. Name and lookup fields such as
 * Process, Category, Priority and the display names are stored without flagging anything. Trim and
 * Tidy normalise text and null out dates outside the SqlDateTime range, RequiredFieldCheck records
 * a failure in the status fields, and GetLookup supplies lowercase match keys.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Common;
using RalreLia.Shared.Project.CustomForms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Reflection;

namespace RalreLia.Shared.Modules.Tasks;

/// <summary>
/// Newtonsoft serializes and deserializes this type through the named converter rather than through
/// default member handling.
/// </summary>
[Newtonsoft.Json.JsonConverter(typeof(JsonFieldStatusConvertor))]
public class TaskDetails : IModuleItemDetails, IHasItemName, IModuleBase, IModuleLockArchiveDelete, IId, IHasFieldStatus, IDetailHistory, ITrim, IImportModuleDetails, IHasUpdates, INotifyPropertyChanged
{
    private string _title;
    private string _itemName;
    private int _moduleId;
    private int _projectId;
    private int _taskId;
    private int? _legacyId;
    private string _subject;
    private string _description;
    private string _process;
    private string _subProcess;
    private string _processStatus;
    private DateTime _enteredProcessOn;
    private DateTime? _startDate;
    private DateTime? _dueDate;
    private DateTime? _actualCompleteDate;
    private DateTime? _forecastCompleteDate;
    private Guid? _assignedToId;
    private string _assignedTo;
    private string _assignedToDisplayName;
    private int? _categoryId;
    private string _category;
    private int? _priorityId;
    private string _priority;
    private int _processId;
    private int? _subProcessId;
    private int? _processStatusId;
    private bool _isLocked;
    private bool _isArchived;
    private bool _isDeleted;
    private string _randomKey;
    private DateTime _createdOn;
    private Guid? _createdById;
    private string _createdBy;
    private string _createdByDisplayName;
    private string _tagList;
    private string _tagIdList;
    private ObservableCollection<int> _tagIds;
    /// <summary>
    /// Keyed by string; this class only creates the empty dictionary and never reads it.
    /// </summary>
    private Dictionary<string, string> _historyToolTips;
    private Dictionary<string, List<DetailExtraInfo>> _extraInfo;
    private Dictionary<string, int> _tabHeaderCount;
    /// <summary>
    /// Maps a property name to its deserialization status; SetUpdateAllFields rebuilds it with one
    /// entry per public property.
    /// </summary>
    private Dictionary<string, FieldDeserializationStatus> _fieldStatus;
    /// <summary>
    /// Dirty flag set by changed-value setters and by edits to TagIds; nothing in this class ever
    /// sets it back to false.
    /// </summary>
    private bool _hasUpdates;
    private int _customDataId;

    public string Title
    {
        get => _title;
        set => _title = value;
    }

    public string ItemName
    {
        get => _itemName;
        set => _itemName = value;
    }

    public int ModuleId
    {
        get => _moduleId;
        set => _moduleId = value;
    }

    public int ProjectId
    {
        get => _projectId;
        set => _projectId = value;
    }

    public int TaskId
    {
        get => _taskId;
        set => _taskId = value;
    }

    /// <summary>
    /// The comparison runs before the assignment, so assigning the same value leaves HasUpdates
    /// alone. A change back does not clear it: 5 then 7 then 5 still leaves HasUpdates true.
    /// </summary>
    public int? LegacyId
    {
        get => _legacyId;
        set
        {
            if (_legacyId != value)
            {
                HasUpdates = true;
            }

            _legacyId = value;
        }
    }

    /// <summary>
    /// String comparison uses ordinal value equality, so a change in letter case alone counts as an
    /// update.
    /// </summary>
    public string Subject
    {
        get => _subject;
        set
        {
            if (_subject != value)
            {
                HasUpdates = true;
            }

            _subject = value;
        }
    }

    public string Description
    {
        get => _description;
        set
        {
            if (_description != value)
            {
                HasUpdates = true;
            }

            _description = value;
        }
    }

    /// <summary>
    /// A plain setter: changing the process name flags nothing, unlike ProcessId.
    /// </summary>
    public string Process
    {
        get => _process;
        set => _process = value;
    }

    public string SubProcess
    {
        get => _subProcess;
        set => _subProcess = value;
    }

    public string ProcessStatus
    {
        get => _processStatus;
        set => _processStatus = value;
    }

    public DateTime EnteredProcessOn
    {
        get => _enteredProcessOn;
        set => _enteredProcessOn = value;
    }

    public DateTime? StartDate
    {
        get => _startDate;
        set
        {
            if (_startDate != value)
            {
                HasUpdates = true;
            }

            _startDate = value;
        }
    }

    public DateTime? DueDate
    {
        get => _dueDate;
        set
        {
            if (_dueDate != value)
            {
                HasUpdates = true;
            }

            _dueDate = value;
        }
    }

    public DateTime? ActualCompleteDate
    {
        get => _actualCompleteDate;
        set
        {
            if (_actualCompleteDate != value)
            {
                HasUpdates = true;
            }

            _actualCompleteDate = value;
        }
    }

    public DateTime? ForecastCompleteDate
    {
        get => _forecastCompleteDate;
        set
        {
            if (_forecastCompleteDate != value)
            {
                HasUpdates = true;
            }

            _forecastCompleteDate = value;
        }
    }

    public Guid? AssignedToId
    {
        get => _assignedToId;
        set
        {
            if (_assignedToId != value)
            {
                HasUpdates = true;
            }

            _assignedToId = value;
        }
    }

    /// <summary>
    /// Unlike AssignedToDisplayName below, a change to this name sets HasUpdates.
    /// </summary>
    public string AssignedTo
    {
        get => _assignedTo;
        set
        {
            if (_assignedTo != value)
            {
                HasUpdates = true;
            }

            _assignedTo = value;
        }
    }

    public string AssignedToDisplayName
    {
        get => _assignedToDisplayName;
        set => _assignedToDisplayName = value;
    }

    public int? CategoryId
    {
        get => _categoryId;
        set
        {
            if (_categoryId != value)
            {
                HasUpdates = true;
            }

            _categoryId = value;
        }
    }

    public string Category
    {
        get => _category;
        set => _category = value;
    }

    public int? PriorityId
    {
        get => _priorityId;
        set
        {
            if (_priorityId != value)
            {
                HasUpdates = true;
            }

            _priorityId = value;
        }
    }

    public string Priority
    {
        get => _priority;
        set => _priority = value;
    }

    public int ProcessId
    {
        get => _processId;
        set
        {
            if (_processId != value)
            {
                HasUpdates = true;
            }

            _processId = value;
        }
    }

    public int? SubProcessId
    {
        get => _subProcessId;
        set
        {
            if (_subProcessId != value)
            {
                HasUpdates = true;
            }

            _subProcessId = value;
        }
    }

    /// <summary>
    /// Unlike ProcessId and SubProcessId, changing the status id does not set HasUpdates.
    /// </summary>
    public int? ProcessStatusId
    {
        get => _processStatusId;
        set => _processStatusId = value;
    }
    /// <summary>
    /// Lock, archive and delete changes all count as updates.
    /// </summary>
    public bool IsLocked
    {
        get => _isLocked;
        set
        {
            if (_isLocked != value)
            {
                HasUpdates = true;
            }

            _isLocked = value;
        }
    }

    public bool IsArchived
    {
        get => _isArchived;
        set
        {
            if (_isArchived != value)
            {
                HasUpdates = true;
            }

            _isArchived = value;
        }
    }

    public bool IsDeleted
    {
        get => _isDeleted;
        set
        {
            if (_isDeleted != value)
            {
                HasUpdates = true;
            }

            _isDeleted = value;
        }
    }

    public string RandomKey
    {
        get => _randomKey;
        set => _randomKey = value;
    }

    public DateTime CreatedOn
    {
        get => _createdOn;
        set => _createdOn = value;
    }

    public Guid? CreatedById
    {
        get => _createdById;
        set => _createdById = value;
    }

    public string CreatedBy
    {
        get => _createdBy;
        set => _createdBy = value;
    }

    public string CreatedByDisplayName
    {
        get => _createdByDisplayName;
        set => _createdByDisplayName = value;
    }

    public string TagList
    {
        get => _tagList;
        set
        {
            if (_tagList != value)
            {
                HasUpdates = true;
            }

            _tagList = value;
        }
    }

    public string TagIdList
    {
        get => _tagIdList;
        set
        {
            if (_tagIdList != value)
            {
                HasUpdates = true;
            }

            _tagIdList = value;
        }
    }

    /// <summary>
    /// Moves the change handler from the old collection to the new one, so later edits to the
    /// replaced collection no longer flag this record. Assigning a collection does not itself set
    /// HasUpdates; only later adds, removes or clears on it do. Assigning null just detaches the
    /// handler.
    /// </summary>
    public ObservableCollection<int> TagIds
    {
        get => _tagIds;
        set
        {
            if (TagIds != null)
            {
                TagIds.CollectionChanged -= TagIds_CollectionChanged;
            }

            _tagIds = value;

            if (TagIds != null)
            {
                TagIds.CollectionChanged += TagIds_CollectionChanged;
            }
        }
    }

    public Dictionary<string, string> HistoryToolTips
    {
        get => _historyToolTips;
        set => _historyToolTips = value;
    }

    public Dictionary<string, List<DetailExtraInfo>> ExtraInfo
    {
        get => _extraInfo;
        set => _extraInfo = value;
    }

    public Dictionary<string, int> TabHeaderCount
    {
        get => _tabHeaderCount;
        set => _tabHeaderCount = value;
    }

    public List<CustomFieldClientConfig> DetailViewCustomFields { get; set; }
    
    /// <summary>
    /// Builds a NewTask from this record and copies its ImportReference back here, so both objects
    /// carry the same reference afterwards.
    /// </summary>
    public NewTask GetNewItem()
    {
        var task = new NewTask(this);
        ImportReference = task.ImportReference;
        return task;
    }

    public Dictionary<string, FieldDeserializationStatus> FieldStatus
    {
        get => _fieldStatus;
        set => _fieldStatus = value;
    }

    /// <summary>
    /// Raises PropertyChanged with the name HasUpdates on every assignment, even when the value is
    /// unchanged, so every changed field setter notifies listeners.
    /// </summary>
    public bool HasUpdates
    {
        get => _hasUpdates;
        set
        {
            _hasUpdates = value;
            OnPropertyChanged();
        }
    }

    public int CustomDataId
    {
        get => _customDataId;
        set => _customDataId = value;
    }

    /// <summary>
    /// Starts the collections empty so callers can add to them without null checks; TabHeaderCount
    /// is left null.
    /// </summary>
    public TaskDetails()
    {
        FieldStatus = [];
        HistoryToolTips = [];
        ExtraInfo = [];
        DetailViewCustomFields = [];
        TagIds = [];
        TagIds.CollectionChanged += TagIds_CollectionChanged;
    }

    /// <summary>
    /// Any add, remove, replace or clear on TagIds marks the record as updated.
    /// </summary>
    private void TagIds_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        HasUpdates = true;
    }

    /// <summary>
    /// Dates below SqlDateTime.MinValue or above SqlDateTime.MaxValue become null. For example, a
    /// StartDate of DateTime.MinValue is below that range, so it is set to null, and HasUpdates is
    /// set because the setter sees a change.
    /// </summary>
    public void Trim()
    {
        Subject = Subject.TrimSafe();
        Description = Description.TrimSafe();

        if (StartDate.HasValue && (StartDate.Value < SqlDateTime.MinValue.Value || StartDate.Value > SqlDateTime.MaxValue.Value))
        {
            StartDate = null;
        }

        if (DueDate.HasValue && (DueDate.Value < SqlDateTime.MinValue.Value || DueDate.Value > SqlDateTime.MaxValue.Value))
        {
            DueDate = null;
        }

        if (ActualCompleteDate.HasValue && (ActualCompleteDate.Value < SqlDateTime.MinValue.Value || ActualCompleteDate.Value > SqlDateTime.MaxValue.Value))
        {
            ActualCompleteDate = null;
        }

        if (ForecastCompleteDate.HasValue && (ForecastCompleteDate.Value < SqlDateTime.MinValue.Value || ForecastCompleteDate.Value > SqlDateTime.MaxValue.Value))
        {
            ForecastCompleteDate = null;
        }
    }

    #region IModuleItemDetails

    /// <summary>
    /// Alias for TaskId, so setting either one changes both.
    /// </summary>
    public int Id
    {
        get => TaskId;
        set => TaskId = value;
    }

    /// <summary>
    /// StatusMsg, IsSuccess and IsNewCreated carry the outcome of an operation; RequiredFieldCheck
    /// writes them when it fails.
    /// </summary>
    private string _statusMsg;
    public string StatusMsg
    {
        get => _statusMsg;
        set => _statusMsg = value;
    }

    private bool _isSuccess;
    public bool IsSuccess
    {
        get => _isSuccess;
        set => _isSuccess = value;
    }

    private bool _isNewCreated;
    public bool IsNewCreated
    {
        get => _isNewCreated;
        set => _isNewCreated = value;
    }

    private bool _isDuplicate;
    public bool IsDuplicate
    {
        get => _isDuplicate;
        set => _isDuplicate = value;
    }

    private string _importReference;

    public string ImportReference
    {
        get => _importReference;
        set => _importReference = value;
    }

    /// <summary>
    /// The key is matched case-insensitively after ToLower, and the values come back lowercased. A
    /// null LegacyId gives "" because Nullable.ToString returns an empty string. An Id of 42 gives
    /// "42". Any key other than id, legacyid or subject throws ArgumentException.
    /// </summary>
    public string GetLookup(string key)
    {
        return key.ToLower() switch
        {
            "id" => (Id.ToString().ToLowerSafe() ?? ""),
            "legacyid" => (LegacyId.ToString().ToLowerSafe() ?? ""),
            "subject" => (Subject.ToLowerSafe() ?? ""),
            _ => throw new ArgumentException("Invalid Key: " + key)
        };
    }

    /// <summary>
    /// Subject goes through the TrimSafe overload that takes 256, while the other text fields use
    /// the plain overload. Process and SubProcess setters flag nothing, so tidying them never sets
    /// HasUpdates; a changed Subject or Description does.
    /// </summary>
    public void Tidy()
    {
        Subject = Subject.TrimSafe(256);
        Description = Description.TrimSafe();
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// Only a null or empty Subject fails. A whitespace-only Subject passes unless Trim or Tidy has
    /// already run on it. On failure the status fields are set and false is returned; on success
    /// they are left untouched.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (string.IsNullOrEmpty(Subject))
        {
            IsSuccess = false;
            IsNewCreated = false;
            StatusMsg = "Subject is required";
            return false;
        }

        return true;
    }

    /// <summary>
    /// Writes TaskId directly; TaskId has a plain setter, so this does not set HasUpdates.
    /// </summary>
    public void SetId(int id)
    {
        TaskId = id;
    }

    /// <summary>
    /// Replaces FieldStatus with a new map and then, through reflection, adds every public property
    /// of the runtime type as HasValue. That includes subclass properties and non-data ones such as
    /// HasUpdates and FieldStatus itself.
    /// </summary>
    public void SetUpdateAllFields()
    {
        FieldStatus = [];
        foreach (var prop in GetType().GetProperties())
        {
            FieldStatus.Add(prop.Name, FieldDeserializationStatus.HasValue);
        }
    }

    #endregion

    #region INotifyPropertyChanged

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills in the calling property's name, so HasUpdates raises the event
    /// without passing a string.
    /// </summary>
    protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
}
