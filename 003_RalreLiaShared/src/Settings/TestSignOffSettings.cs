using System.Collections.Generic;
using RalreLia.Shared.Project.CustomForms;

namespace RalreLia.Shared.Settings
{
    /// <summary>
    /// The test sign-off forms: per module id the keys of its sign-off forms, and per key the form
    /// section and its title.
    /// </summary>
    public class TestSignOffSettings
    {
        public Dictionary<int, List<int>> TestSignOffsPerModule { get; set; } = new Dictionary<int, List<int>>();
        public Dictionary<int, CustomClientSection> SignOffCustomForms { get; set; } = new Dictionary<int, CustomClientSection>();
        public Dictionary<int, string> SignOffInfo { get; set; } = new Dictionary<int, string>();
    }
}
