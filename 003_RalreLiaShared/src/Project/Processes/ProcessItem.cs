/*
 * Holds one editable process entry and its sub-processes. Assigning any tracked property raises
 * PropertyChanged and sets HasUpdates to true. Module and ModuleId are plain properties that do
 * neither. ShallowCopy builds a copy with the flag cleared and only the visible sub-processes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;

namespace RalreLia.Shared.Project.Processes;

public class ProcessItem : IHasUpdates, INotifyPropertyChanged
{
    private string _processName;
    private int _displayOrder;
    private bool _isVisible;
    private int _statusId;
    private string _colorHex;
    private int _processId;
    private List<SubProcessItem> _subProcesses;

    public string Module { get; set; }
    public int ModuleId { get; set; }

    [Required] public string ProcessName
    {
        get => _processName;
        set
        {
            _processName = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    public int ProcessId
    {
        get => _processId;
        set
        {
            _processId = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    public int DisplayOrder
    {
        get => _displayOrder;
        set
        {
            _displayOrder = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            _isVisible = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    public int StatusId
    {
        get => _statusId;
        set
        {
            _statusId = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    public string ColorHex
    {
        get => _colorHex;
        set
        {
            _colorHex = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Only replacing the whole list marks updates; adding to or removing from the existing list
    /// raises no notification and leaves HasUpdates unchanged.
    /// </summary>
    public List<SubProcessItem> SubProcesses
    {
        get => _subProcesses;
        set
        {
            _subProcesses = value;
            HasUpdates = true;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Defaults go through the setters, so a new item already has HasUpdates true and has raised
    /// PropertyChanged once for each default.
    /// </summary>
    public ProcessItem()
    {
        SubProcesses = [];
        IsVisible = true;
        StatusId = (int)ProcessStatus.InProgress;
        ProcessName = "[Process]";
        DisplayOrder = 2;
    }

    public ProcessItem ShallowCopy()
    {
        // The initializer runs each setter in order, and each one sets HasUpdates to true again,
        // so HasUpdates = false must stay the last assignment or the copy would start out marked
        // as changed.
        ProcessItem c = new()
        {
            ProcessName = ProcessName,
            Module = Module,
            ModuleId = ModuleId,
            ProcessId = ProcessId,
            DisplayOrder = DisplayOrder,
            IsVisible = IsVisible,
            StatusId = StatusId,
            ColorHex = ColorHex,
            HasUpdates = false
        };

        // Items are added to the constructor's empty list without using the setter, so the flag
        // stays false. With three sub-processes and one hidden, the copy holds two.
        foreach (SubProcessItem i in SubProcesses.Where(x => x.IsVisible)) c.SubProcesses.Add(i.ShallowCopy());

        return c;
    }

    public bool HasUpdates { get; set; }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// CallerMemberName fills propertyName with the name of the calling property's setter.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
