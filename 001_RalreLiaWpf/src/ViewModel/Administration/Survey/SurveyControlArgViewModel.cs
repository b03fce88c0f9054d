/*
 * Typed editors for the named arguments of a survey control, read from and written to text made of
 * "name:value" entries separated by ';'. The abstract base copies the name, label, help text, list
 * options and default text from a SurveyFieldControlArgs. The generic subclass parses that default
 * into Value and, when it is given serialized text, overwrites Value from the first entry with a
 * matching name. Setting Value also refreshes StringValue, and Serialize writes the entry back
 * out. The option-list subclass maps a value it reads onto one of the allowed options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Surveys;

namespace RalreLia.Wpf.ViewModel.Administration.Survey;

public abstract class SurveyControlArgViewModel : ObservableObject
{
    public SurveyFieldControlArgs.ShowAsTypes ShowAsType { get; set; }
    public string StringValue { get; set; }
    public string Name { get; }
    public string HelpText { get; }
    public string Label { get; }
    public List<string> ListOptions { get; protected set; }
    public Type Type { get; protected set; }

    /// <summary>
    /// "Name:Value"
    /// </summary>
    public abstract string Serialize();

    public abstract void Deserialize(string serialized);

    protected SurveyControlArgViewModel(SurveyFieldControlArgs arg)
    {
        Name = arg.ArgName;
        Label = arg.Label;
        HelpText = arg.HelpText;
        ListOptions = arg.ListOptions;
        StringValue = arg.DefaultValue;
    }

}
public class SurveyControlArgViewModel<T> : SurveyControlArgViewModel
{
    private T _value;

    public T Value
    {
        get => _value;
        set
        {
            SetProperty(ref _value, value);
            // StringValue follows every change to Value, so it holds text such as "True", "5" or
            // null rather than the raw text that was read.
            StringValue = value?.ToString();
        }
    }
    public SurveyControlArgViewModel(SurveyFieldControlArgs arg, SurveyFieldControlArgs.ShowAsTypes showAsType)
        : base(arg)
    {
        ShowAsType = showAsType;
        Type = typeof(T);
        // This runs before any serialized text is read, so an arg missing from that text keeps its
        // parsed default.
        Value = Parse(arg.DefaultValue);
    }

    public SurveyControlArgViewModel(
        SurveyFieldControlArgs arg,
        string serialized,
        SurveyFieldControlArgs.ShowAsTypes showAsType)
        : this(arg, showAsType)
    {
        ShowAsType = showAsType;
        Deserialize(serialized);
    }

    /// <summary>
    /// Blank or non-numeric text gives 0 for int but null for int?. A bool goes through the
    /// ToBoolean extension, and any other T, such as string, goes through Convert.ChangeType.
    /// </summary>
    protected virtual T Parse(string val)
    {
        if (typeof(T) == typeof(bool))
        {
            return (T)Convert.ChangeType(val.ToBoolean(), typeof(T));
        }

        if (typeof(T) == typeof(int))
        {
            if (string.IsNullOrWhiteSpace(val))
            {
                return default;
            }

            if (!int.TryParse(val, out var intVal))
            {
                return default;
            }

            return (T)Convert.ChangeType(intVal, typeof(T));
        }

        if (typeof(T) == typeof(int?))
        {
            if (string.IsNullOrWhiteSpace(val))
            {
                return default;
            }

            if (!int.TryParse(val, out var intVal))
            {
                return default;
            }

            return (T)(object)intVal;
        }

        return (T)Convert.ChangeType(val, typeof(T));
    }

    public override string Serialize()
    {
        // Only blank text is dropped, so a false bool or an int of 0 still writes an entry, while
        // a null string or a null int? writes nothing.
        if (string.IsNullOrWhiteSpace(Value?.ToString()))
        {
            return "";
        }

        return $"{Name}:{Value}";
    }

    public override void Deserialize(string serialized)
    {
        var items = serialized.Split(';', StringSplitOptions.RemoveEmptyEntries);

        foreach (var item in items)
        {
            var parts = item.Split(':', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                continue;
            }

            var argName = parts[0].TrimSafe().ToLowerSafe();
            var val = parts[1].TrimSafe();

            if (string.IsNullOrWhiteSpace(argName) || string.IsNullOrWhiteSpace(val))
            {
                continue;
            }

            // Only the first entry with this arg's name counts; later entries with the same name
            // are ignored.
            if (Name.Equals(argName, StringComparison.OrdinalIgnoreCase))
            {
                Value = Parse(val);
                return;
            }
        }
    }
}

public class OptionListControlArgViewModel : SurveyControlArgViewModel<string>
{
    public OptionListControlArgViewModel(SurveyFieldControlArgs arg)
        : base(arg, SurveyFieldControlArgs.ShowAsTypes.List)
    {
        ListOptions = arg.ListOptions;
    }

    public OptionListControlArgViewModel(SurveyFieldControlArgs arg, string serialized)
        : this(arg)
    {
        Deserialize(serialized);
    }

    public override string Serialize()
    {
        if (string.IsNullOrWhiteSpace(Value))
        {
            return "";
        }

        return $"{Name}:{Value}";
    }

    public sealed override void Deserialize(string serialized)
    {
        var items = serialized.Split(';', StringSplitOptions.RemoveEmptyEntries);

        foreach (var item in items)
        {
            // Unlike the base class, this splits on every colon, so only the text between the
            // first and second colon is taken as the value, and it is lowercased.
            var parts = item.Split(':', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2)
            {
                continue;
            }

            var argName = parts[0].TrimSafe().ToLowerSafe();
            var val = parts[1].TrimSafe().ToLowerSafe();

            if (string.IsNullOrWhiteSpace(argName) || string.IsNullOrWhiteSpace(val))
            {
                continue;
            }

            if (Name.Equals(argName, StringComparison.OrdinalIgnoreCase))
            {
                var value = Parse(val);
                // The lowercased text is mapped back to the option's own casing. For example,
                // "Mode:ALPHA" with options Alpha and Beta gives "Alpha". Text that matches no
                // option sets Value to null.
                Value = ListOptions.FirstOrDefault(x =>
                    x.Equals(value, StringComparison.OrdinalIgnoreCase));
                return;
            }
        }
    }
}
