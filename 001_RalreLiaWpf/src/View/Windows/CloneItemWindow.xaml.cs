/*
 * Builds a modal dialog that lists which parts of an item can be copied into a clone, then returns
 * the ticked choices. The constructor fills CloneItemOptions, first with fixed entries chosen by
 * module type, then with one entry per visible tab that is not in _dontCloneTabs. Init must run
 * before the Clone button is used, because it creates the CloneNewItem that the click handler
 * writes Options into. Clone sets DialogResult to true and Cancel sets it to false, so the caller
 * can tell them apart.
 */
namespace RalreLia.Wpf.View.Windows
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using RalreLia.Shared.Enum;
    using RalreLia.Shared.Project.Common;
    using RalreLia.Shared.Settings;
    using RalreLia.Wpf.Assets.Controls;

    /// <summary>
    /// Interaction logic for CloneItemWindow.xaml
    /// </summary>
    public partial class CloneItemWindow : ProjectWindowBase
    {
        public CloneNewItem CloneNewItem { get; set; }

        public List<CloneItemOption> CloneItemOptions { get; set; }

        /// <summary>
        /// Internal tab names whose options start out checked. Dependencies is listed here but is
        /// handled separately, so this entry is not consulted.
        /// </summary>
        private readonly HashSet<string> _autoCheck = new HashSet<string> { "Discovery", "Defects", "Tasks", "Contacts", "Dependencies" };

        /// <summary>
        /// Internal tab names that never get an option, even when the tab is visible.
        /// </summary>
        private readonly HashSet<string> _dontCloneTabs = new HashSet<string>
                                                          {
                                                              "Details",
                                                              "ServicePlans",
                                                              "Surveys",
                                                              "TestSignOffs",
                                                              "History",
                                                              "Schedule",
                                                              "RelatedModule1",
                                                              "RelatedModule2",
                                                              "RelatedModule3",
                                                              "RelatedModule4",
                                                              "LinksTab1",
                                                              "LinksTab2",
                                                              "LinksTab3",
                                                              "LinksTab4",
                                                          };

        public CloneItemWindow(ProjectSettings projectConfig, ModuleType moduleType)
        {
            // The list is created before the XAML is loaded, so it already exists when
            // InitializeComponent runs.
            this.CloneItemOptions = new List<CloneItemOption>();

            this.InitializeComponent();

            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Core is indexed by the enum's integer value, so the header shows that module's
            // singular name.
            this.Header = "Clone " + projectConfig.Core[(int)moduleType].ModuleSettings.SingularName;

            // Notes is offered for every module type and starts checked.
            this.CloneItemOptions.Add(new CloneItemOption("Notes", "Details_Notes", true));

            if (moduleType.IsCoreSixModule())
            {
                this.CloneItemOptions.Add(new CloneItemOption("Blueprints", "Details_Blueprints", true));
            }

            if (moduleType.IsCoreFiveModule())
            {
                this.CloneItemOptions.Add(new CloneItemOption("Links (User-App-Device etc)", "Details_Links", true));
            }

            if (moduleType == ModuleType.Defects)
            {
                this.CloneItemOptions.Add(new CloneItemOption("Parent Items (Users, Apps, Devices etc)", "Defect_Parent", true));
            }

            // Example: a visible tab with display name "Contacts" and internal name "Contacts"
            // becomes the checked option "Contacts [Contacts]". A visible "History" tab is
            // skipped, and so is any hidden tab.
            foreach (var item in projectConfig.Core[(int)moduleType].TabDictionary)
            {
                if (item.Value.IsVisible && !this._dontCloneTabs.Contains(item.Value.MsInternalName))
                {
                    // Dependencies becomes two options with their own keys, and both start
                    // checked.
                    if (item.Value.MsInternalName == "Dependencies")
                    {
                        this.CloneItemOptions.Add(new CloneItemOption("Dependent On (Add previous dependents to clone)", "Dependency_On", true));
                        this.CloneItemOptions.Add(new CloneItemOption("Dependent Of (Add clone to previous dependents)", "Dependency_Of", true));
                    }
                    else
                    {
                        var displayName = item.Value.DisplayName + " [" + item.Value.MsInternalName + "]";

                        // The Defects and Tasks labels drop the bracketed internal name and say
                        // that only open entries are cloned.
                        if (item.Value.MsInternalName == "Defects")
                        {
                            displayName = item.Value.DisplayName + " - Only Open";
                        }

                        if (item.Value.MsInternalName == "Tasks")
                        {
                            displayName = item.Value.DisplayName + " - Only Open";
                        }

                        // Other tabs start checked only if their internal name is in _autoCheck.
                        var check = this._autoCheck.Contains(item.Value.MsInternalName);

                        this.CloneItemOptions.Add(new CloneItemOption(displayName, item.Value.MsInternalName, check));
                    }
                }
            }
        }

        public void Init(string title, int instanceId)
        {
            this.CloneNewItem = new CloneNewItem { InstanceId = instanceId };
            this.ItemTitle.Text = title;

            // Starting at false means the dialog reads as cancelled unless Clone is pressed.
            this.DialogResult = false;
        }

        private void Clone_OnButtonClick(object sender, System.EventArgs e)
        {
            // Only the checked options are kept, in the order they were added in the constructor.
            this.CloneNewItem.Options = this.CloneItemOptions.Where(x => x.IsChecked).ToList();

            this.DialogResult = true;
            this.Close();
        }

        private void Cancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
