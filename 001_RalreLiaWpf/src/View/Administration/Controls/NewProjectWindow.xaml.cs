using RalreLia.Shared.Project.Configuration;
using RalreLia.Wpf.Assets.Controls;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Asks for the name of a new project and which of this project's configuration to copy into it.
/// </summary>
public partial class NewProjectWindow : ProjectWindowBase
{
    public NewProjectWindow()
    {
        InitializeComponent();
        DialogResult = false;
    }

    /// <summary>
    /// Internal and NoConfig win over the individual boxes, which are read only for a custom copy.
    /// The name comes back trimmed.
    /// </summary>
    public NewProjectOptions GetOptions(out string projectName)
    {
        projectName = ProjectName.Text.Trim();
        if (InternalConfig.IsChecked == true)
            return new NewProjectOptions(NewProjectOptions.ConfigType.Internal);
        if (NoConfig.IsChecked == true)
            return new NewProjectOptions(NewProjectOptions.ConfigType.NoConfig);

        return new NewProjectOptions(NewProjectOptions.ConfigType.Custom)
        {
            BasicConfig = BasicConfig.IsChecked == true,
            Processes = Processes.IsChecked == true,
            MenuItems = MenuItems.IsChecked == true,
            CustomForms = CustomForms.IsChecked == true,
            Surveys = Surveys.IsChecked == true,
            Roles = Roles.IsChecked == true
        };
    }

    private void Create_Click(object sender, EventArgs e)
    {
        // A blank or whitespace-only name keeps the window open with a message. A name with text
        // around spaces passes here and is trimmed in GetOptions.
        if (string.IsNullOrWhiteSpace(ProjectName.Text))
        {
            StatusMsg.Text = "Project Name can not be blank";
            return;
        }

        DialogResult = true;
        Close();
    }

    private void Cancel_Click(object sender, EventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
