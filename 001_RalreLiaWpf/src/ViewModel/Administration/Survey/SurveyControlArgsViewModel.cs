/*
 * Holds the editable set of arguments for one survey special control and converts it to and from
 * ';'-separated text. The constructor first reads the text and creates one typed arg view model
 * for each known name it mentions. It then rebuilds Args in the order of the possible args and
 * adds default-valued view models for any the text left out, so Args ends with exactly one entry
 * per possible arg. GetArgViewModel chooses the typed class from each arg's ShowAs, and Serialize
 * joins the entries back into text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project.Surveys;
using Telerik.Windows.Diagrams.Core;

namespace RalreLia.Wpf.ViewModel.Administration.Survey;

public class SurveyControlArgsViewModel : ObservableObject
{
    /// <summary>
    /// Keyed by arg name, ignoring case. The only thing ever read from it is whether it is empty,
    /// which Deserialize checks.
    /// </summary>
    private readonly Dictionary<string, Type> _argTypes;
    /// <summary>
    /// Picks the typed view model from ShowAs; Number and the survey and script pickers use int?, and an unknown
    /// ShowAs yields null.
    /// </summary>
    public SurveyControlArgViewModel GetArgViewModel(SurveyFieldControlArgs arg, string serialized)
    {
        // DmrPicker uses plain int, so blank or non-numeric text reads as 0 there, while the int?
        // pickers read it as null. List gets the subclass that matches values to its options.
        return arg.ShowAs switch
        {
            SurveyFieldControlArgs.ShowAsTypes.Bool => new SurveyControlArgViewModel<bool>(arg, serialized, arg.ShowAs),

            SurveyFieldControlArgs.ShowAsTypes.DmrPicker => new SurveyControlArgViewModel<int>(arg, serialized, arg.ShowAs),
            SurveyFieldControlArgs.ShowAsTypes.Text => new SurveyControlArgViewModel<string>(arg, serialized, arg.ShowAs),
            SurveyFieldControlArgs.ShowAsTypes.TextBlock => new SurveyControlArgViewModel<string>(arg, serialized, arg.ShowAs),
            SurveyFieldControlArgs.ShowAsTypes.List => new OptionListControlArgViewModel(arg, serialized),
            SurveyFieldControlArgs.ShowAsTypes.Number => new SurveyControlArgViewModel<int?>(arg, serialized, arg.ShowAs),
            SurveyFieldControlArgs.ShowAsTypes.SurveyPicker => new SurveyControlArgViewModel<int?>(arg, serialized, arg.ShowAs),
            SurveyFieldControlArgs.ShowAsTypes.ScriptButtonPicker => new SurveyControlArgViewModel<int?>(arg, serialized, arg.ShowAs),
            _ => null
        };
    }
    public ObservableCollection<SurveyControlArgViewModel> Args { get; } = new();
    public SurveyControlArgsViewModel(string serialized, List<SurveyFieldControlArgs> possibleArgs)
    {
        // Construction stops with an exception in two cases: ToDictionary throws on two names that
        // differ only in case, and GetPropertyType throws on any ShowAs it does not list.
        _argTypes = possibleArgs.ToDictionary(a => a.ArgName, a => GetPropertyType(a.ShowAs),StringComparer.InvariantCultureIgnoreCase);

        Deserialize(serialized, possibleArgs);

        // At this point Args holds only the args named in the text, in the order the text names
        // them.
        var missindSelectedArgs = possibleArgs.Where(a => !Args.Any(arg => arg.Name.Equals(a.ArgName))).ToList();

        // Args is replaced and refilled in possibleArgs order. For example, text
        // "Auth:Y;ShowHide:N" with possible args ShowHide then Auth yields ShowHide, Auth.
        var oldArgs = Args.Clone();
        Args = new ObservableCollection<SurveyControlArgViewModel>();
        foreach (var arg in possibleArgs)
        {
            if (oldArgs.Any(x => x.Name.Equals(arg.ArgName, StringComparison.OrdinalIgnoreCase)))
            {
                Args.Add(oldArgs.First(x => x.Name.Equals(arg.ArgName, StringComparison.OrdinalIgnoreCase)));
            }
            if (missindSelectedArgs.Any(x => x.ArgName.Equals(arg.ArgName, StringComparison.OrdinalIgnoreCase)))
            {
                var selArg = missindSelectedArgs.First(x => x.ArgName.Equals(arg.ArgName, StringComparison.OrdinalIgnoreCase));
                // Passing empty text leaves the new view model at its parsed default value.
                Args.Add(GetArgViewModel(selArg, ""));
            }
        }
    }

    /// <summary>
    /// Returns the list as a flat string separated by ';'
    /// </summary>
    /// <returns>ShowHideCheckBox:Auth:Y; ShowHideCheckBox:ShowHide: Y;</returns>
    public string Serialize()
    {
        // An arg whose Serialize returns blank is left out, so when the text is read back that arg
        // gets its default again through the constructor.
        var serialized = "";
        foreach (var arg in Args)
        {
            var serializedArg = arg.Serialize();
            if (!string.IsNullOrWhiteSpace(serializedArg))
            {
                serialized += serializedArg + ";\r\n";
            }
        }

        return serialized.TrimSafe();
    }
    /// <summary>
    /// Deserializes the string into the Args list.
    /// </summary>
    /// <param name="serialized">"ShowHideCheckBox:Auth:Y; ShowHideCheckBox:ShowHide: Y;"</param>
    /// <param name="possibleArgs"></param>
    public void Deserialize(string serialized, List<SurveyFieldControlArgs> possibleArgs)
    {
        // Nothing is read when the text has no colon or there are no possible args, and Args is
        // left as it was. Entries are appended and never cleared, so calling this twice adds more.
        if (string.IsNullOrWhiteSpace(serialized) ||
            !serialized.Contains(":") ||
            !_argTypes.Any())
        {
            return;
        }

        var serializedArgs = serialized.Split(';', StringSplitOptions.RemoveEmptyEntries);
        var addedValues = new HashSet<string>();

        // build from args
        foreach (var serializedArg in serializedArgs)
        {
            var nameVal = serializedArg.Split(':', StringSplitOptions.RemoveEmptyEntries);
            if (nameVal.Length < 2)
            {
                continue;
            }
            var argName = nameVal[0].TrimSafe().ToLowerSafe();
            var stringValue = nameVal[1].TrimSafe().ToLowerSafe();
            if (string.IsNullOrWhiteSpace(argName) || string.IsNullOrWhiteSpace(stringValue))
            {
                continue;
            }
            var arg = possibleArgs.FirstOrDefault(x => x.ArgName.Equals(argName, StringComparison.OrdinalIgnoreCase));

            if (arg == null)
            {
                // An unknown arg name is skipped, and the entries after it are still read.
                continue;
            }

            // The set keeps a single view model per arg even when the text names it twice. Each
            // view model is given the whole text and picks out its own first entry.
            if (addedValues.Add(arg.ArgName))
            {
                var argVM = GetArgViewModel(arg, serialized);
                Args.Add(argVM);
            }

        }

    }

    private static Type GetPropertyType(SurveyFieldControlArgs.ShowAsTypes shownType)
    {
        return shownType switch
        {
            SurveyFieldControlArgs.ShowAsTypes.Text => typeof(string),
            SurveyFieldControlArgs.ShowAsTypes.Bool => typeof(bool),
            SurveyFieldControlArgs.ShowAsTypes.DmrPicker => typeof(int),
            SurveyFieldControlArgs.ShowAsTypes.Number => typeof(int),
            SurveyFieldControlArgs.ShowAsTypes.List => typeof(List<string>),
            SurveyFieldControlArgs.ShowAsTypes.TextBlock => typeof(string),
            SurveyFieldControlArgs.ShowAsTypes.SurveyPicker => typeof(int),
            SurveyFieldControlArgs.ShowAsTypes.ScriptButtonPicker => typeof(int),
            _ => throw new ArgumentException("shownType")
        };
    }

    /// <summary>
    /// Collapsed when there are no args, such as for a special control with no argument list.
    /// </summary>
    public Visibility ShowAdvControlArgs => Args is { Count: > 0 } ? Visibility.Visible : Visibility.Collapsed;
}
