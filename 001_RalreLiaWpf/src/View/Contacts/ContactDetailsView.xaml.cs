/*
 * Builds a contact details form inside a grid from field settings. On the first data context
 * change it reads the project's contact detail fields, keeps those visible under both flags,
 * orders them by display order and lays them out. A preview path does the same from a given list,
 * after disabling the toolbar and clearing the grid. The layout packs fields left to right into
 * rows 12 units wide and starts a new row when a field does not fit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Model.Entity;
using RalreLia.Shared.Settings.ModuleParts;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Assets.MyExtensions;
using RalreLia.Wpf.ViewModel;

namespace RalreLia.Wpf.View.Contacts
{
    public partial class ContactDetailsView : UserControl
    {
        /// <summary>
        /// Set after the first build, so later data context changes leave the form as it is.
        /// </summary>
        private bool _configLoaded = false;

        public ContactDetailsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor allowing the TitleBox to be hidden if
        /// not relevant to the view context.
        /// </summary>
        /// <param name="showTitleBox">Whether the title box is shown.</param>
        public ContactDetailsView(bool showTitleBox)
        {
            InitializeComponent();

            TitleBox.Visibility = showTitleBox ? Visibility.Visible : Visibility.Hidden;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_configLoaded) return;

            IEnumerable<DetailsFieldSetting> detailsFields = Ioc.Default
                .GetService<MainViewModel>()
                .ProjectConfig
                .Contact.Core().DetailFields
                .Where(cfg => cfg.IsVisible && cfg.MsIsVisible)
                .OrderBy(cfg => cfg.DisplayOrder);

            BuildLayoutForm(detailsFields.ToList());
            _configLoaded = true;
        }

        public void PreviewLayoutForm(List<DetailsFieldSetting> previewDetailsFields)
        {
            // A preview only shows the layout, so the toolbar's actions are turned off.
            ToolBar.IsEnabled = false;

            IEnumerable<DetailsFieldSetting> detailsFields = previewDetailsFields
                .Where(cfg => cfg.IsVisible && cfg.MsIsVisible)
                .OrderBy(cfg => cfg.DisplayOrder);

            // The build only adds controls, so the controls from an earlier build are removed
            // first.
            DetailsGrid.Children.Clear();

            BuildLayoutForm(detailsFields.ToList());
        }

        private void BuildLayoutForm(List<DetailsFieldSetting> detailsFields)
        {
            NameScope.SetNameScope(DetailsGrid, new NameScope());
            FormBuilderHelper formBuilderHelper = new FormBuilderHelper(this, DetailsGrid, (int)RalreLia.Shared.Enum.ModuleType.Contacts, false);
            const int maxRowWidth = 12;

            // For example, fields of width 6, 4 and 4: the first two fit, leaving 2, so the third
            // moves to a new row at column 0.
            int rowRemainingWidth = maxRowWidth;
            int column = 0, row = 0;
            foreach (DetailsFieldSetting fieldCfg in detailsFields)
            {
                // Adds one row for the separator line and one below it, so the field lands two
                // rows down at column 0 with the full width free.
                if (fieldCfg.OnNewLine)
                {
                    row += 1;
                    DetailsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); // Line above

                    Border splitLine = formBuilderHelper.GetNewLine(row, maxRowWidth);
                    DetailsGrid.Children.Add(splitLine);
                    row += 1; // Line below
                    column = 0;
                    DetailsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) }); // Line below
                    rowRemainingWidth = maxRowWidth;
                }
                // A field wider than 12 still gets a row of its own. The remaining width then
                // drops below zero, which pushes the next field onto a new row.
                if (rowRemainingWidth < fieldCfg.Width) // new row if no space available on the current one
                {
                    row += 1;
                    column = 0;
                    DetailsGrid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
                    rowRemainingWidth = maxRowWidth;
                }

                Border frame = formBuilderHelper.GetControl(fieldCfg, column, row);
                DetailsGrid.Children.Add(frame);

                rowRemainingWidth -= fieldCfg.Width;
                column += fieldCfg.Width;
            }
        }
    }
}
