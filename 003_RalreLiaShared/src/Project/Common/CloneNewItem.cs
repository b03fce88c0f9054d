/*
 * Collects the options chosen for cloning an item of one instance, where each option pairs a label
 * with its clone data string.
 */
using System.Collections.Generic;

namespace RalreLia.Shared.Project.Common;

public class CloneNewItem
{
    public int InstanceId { get; set; }
    public List<CloneItemOption> Options;

    public CloneNewItem() 
    {
        Options = new List<CloneItemOption>();
    }

    /// <summary>
    /// Unchecked options are dropped, so every option added here has IsChecked true, and an
    /// unchecked call leaves Options unchanged.
    /// </summary>
    public void AddOption(string label, string dataKey, bool isChecked)
    {
        if(!isChecked) return;

        Options.Add(new CloneItemOption(label, dataKey, isChecked));
    }
}

public class CloneItemOption
{
    public string Label { get; set; }
    public bool IsChecked { get; set; }
    public string CloneData { get; set; }

    public CloneItemOption() { }
    public CloneItemOption(string label, string data, bool isChecked)
    {
        Label = label;
        CloneData = data;
        IsChecked = isChecked;
    }
}
