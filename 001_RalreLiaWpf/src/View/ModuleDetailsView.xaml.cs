using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows.Controls;

namespace RalreLia.Wpf.View;

/// <summary>
/// The details screen of one item of a module, shared by the module details views: a title and
/// the module's tabs, shown and ordered by the module's tab settings. The data context is the
/// module's details view model.
/// </summary>
public partial class ModuleDetailsView : DetailsViewBase
{
    /// <summary>
    /// Builds the tabs for the module. Tabs only some modules have are passed in extraTabs.
    /// The title box is shown only where no tab header already names the item.
    /// </summary>
    protected ModuleDetailsView(ModuleType module, bool showTitleBox, IEnumerable<RadTabItem> extraTabs = null) : base(module)
    {
        InitializeComponent();
        TitleBox.Visibility = showTitleBox ? Visibility.Visible : Visibility.Collapsed;

        foreach (RadTabItem tab in extraTabs ?? [])
        {
            ModuleTabControl.Items.Add(tab);
        }

        foreach (RadTabItem tab in ModuleTabControl.Items)
        {
            // Headers show the configured tab name with its count, e.g. "Links (3)".
            if (BindingOperations.GetBindingBase(tab, HeaderedContentControl.HeaderProperty) == null)
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding($"TabDictionary[{tab.Name.Substring(3)}].String"));

            // A custom form tab shows the module's form of that name.
            if (tab.Content == null && CustomFormTypes.TryCompleteFormName(module, tab.Name, out string formName))
            {
                tab.Content = new Grid { Children = { NewCustomFormTab(formName) } };
            }
        }

        // The test sign-off commands act on the rows selected here.
        TestSignOffsGridView.SelectionChanged += (_, _) => (DataContext as ITestingGrid)?.TestingGridSelectionChanged(TestSignOffsGridView.SelectedItems);

        var moduleConfig = Ioc.Default.GetService<MainViewModel>().ProjectConfig.Core[(int)module];
        BuildModuleTabs(ModuleTabControl, moduleConfig.Tabs.ToList());
    }

    private CustomFormTabView NewCustomFormTab(string formName)
    {
        var formView = new CustomFormTabView { CustomFormName = formName };
        formView.SetBinding(DataContextProperty, new Binding($"DataContext.CustomForms[{formName}].CustomForm") { Source = this });
        formView.SetBinding(CustomFormTabView.SaveCommandProperty, new Binding("DataContext.SaveCustomFormCommand") { Source = this });
        formView.SetBinding(CustomFormTabView.ReloadCommandProperty, new Binding("DataContext.ReloadCustomFormCommand") { Source = this });
        formView.SetBinding(CustomFormTabView.IsBusyProperty, new Binding($"DataContext.IsBusy[{formName}].IsBusy") { Source = this });
        return formView;
    }
}
