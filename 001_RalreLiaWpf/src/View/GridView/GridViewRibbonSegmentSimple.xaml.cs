/*
 * Configures a Telerik ribbon group's search and menu items for one module type whenever the
 * `ModuleTypeId` dependency property changes. The change callback renames or hides the search-by
 * items, shows `LinkTags` according to `ModuleTypeHelper`, and either hides the blueprint menu or
 * wires it to the module. The wiring adds a visibility binding to a shared style and gives a
 * shared template a module-specific visual tree. Nothing happens until a value different from the
 * current one is set.
 */
using RalreLia.Shared.Enum;
using RalreLia.Wpf.Assets.Helper;
using RalreLia.Wpf.Assets.ValueConverters;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RalreLia.Wpf.View.GridView
{
    public partial class GridViewRibbonSegmentSimple: RadRibbonGroup
    {
        /// <summary>
        /// Registered with default 0 and a change callback. WPF runs the callback only when the
        /// value actually changes, so a control left at 0 keeps the headers and visibility declared
        /// in its XAML.
        /// </summary>
        public static readonly DependencyProperty ModuleTypeIdProperty =
         DependencyProperty.Register(nameof(ModuleTypeId), typeof(int), typeof(GridViewRibbonSegmentSimple),
             new PropertyMetadata(0, ModuleTypeIdChangedCallback));

        public int ModuleTypeId
        {
            get => (int)GetValue(ModuleTypeIdProperty);
            set => SetValue(ModuleTypeIdProperty, value);
        }

        public GridViewRibbonSegmentSimple()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The cast of `d` holds because the property is registered with this class as owner.
        /// `e.NewValue` is the boxed int just set.
        /// </summary>
        private static void ModuleTypeIdChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridViewRibbonSegments = (GridViewRibbonSegmentSimple)d;
            var moduleTypeId = (int)e.NewValue;

            // The int is cast straight to `ModuleType`. Any id that matches none of the listed
            // members reaches the default branch.
            switch ((ModuleType)moduleTypeId)
            {
                case ModuleType.Applications:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By App Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Custom Id";
                    break;
                // Only this case reveals a fourth search item. `Devices` reveals just the third,
                // and every other case leaves both as declared in XAML.
                case ModuleType.UserMigrations:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By Migration Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Sam Account";
                    gridViewRibbonSegments.SearchDatabaseByName2.Header = "By UPN / Email";
                    gridViewRibbonSegments.SearchDatabaseByName2.Visibility = Visibility.Visible;
                    gridViewRibbonSegments.SearchDatabaseByName3.Header = "Employee ID";
                    gridViewRibbonSegments.SearchDatabaseByName3.Visibility = Visibility.Visible;
                    break;
                case ModuleType.Devices:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By Device Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Hostname";
                    gridViewRibbonSegments.SearchDatabaseByName2.Header = "By Email";
                    gridViewRibbonSegments.SearchDatabaseByName2.Visibility = Visibility.Visible;
                    break;
                case ModuleType.Mailboxes:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By Mail Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Mailbox Name";
                    break;
                case ModuleType.BespokeModule:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By Bespoke Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Bespoke Name";
                    break;
                case ModuleType.DeploymentUnits:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By DeployUnit Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Header = "By Deployment Unit Name";
                    break;
                // Defects search by id only, so the name search and the `DefectsAndTasks` item are
                // hidden.
                case ModuleType.Defects:
                    gridViewRibbonSegments.SearchDatabaseById.Header = "By Defect Id";
                    gridViewRibbonSegments.SearchDatabaseByName.Visibility = Visibility.Collapsed;
                    gridViewRibbonSegments.DefectsAndTasks.Visibility = Visibility.Collapsed;
                    break;
                // For an unrecognised module both search items are collapsed rather than given
                // headers.
                default:
                    gridViewRibbonSegments.SearchDatabaseById.Visibility = Visibility.Collapsed;
                    gridViewRibbonSegments.SearchDatabaseByName.Visibility = Visibility.Collapsed;
                    break;
            }

            // Set for every id, independent of the switch above.
            gridViewRibbonSegments.LinkTags.Visibility = ModuleTypeHelper.IsCoreFiveModule(moduleTypeId) ? Visibility.Visible : Visibility.Collapsed;

            if (moduleTypeId == (int)ModuleType.Defects)
            {
                gridViewRibbonSegments.BlueprintMenuItem.Visibility = Visibility.Collapsed;
            }
            else
            {
                // For id 4 the binding path becomes "IsVisible[4]", an indexer resolved against
                // the data context of the elements using the style. The converter turns the bool
                // into a `Visibility`.
                var setter = new Setter(VisibilityProperty, new Binding($"{nameof(IsVisible)}[{moduleTypeId}]") { Converter = new BoolToVisibilityConverter() });
                var style = (Style)gridViewRibbonSegments.TryFindResource("BlueprintMenuStyle");
                // The null-conditional skips adding the setter when no style with that key is
                // found.
                style?.Setters.Add(setter);

                var template = (HierarchicalDataTemplate)gridViewRibbonSegments.TryFindResource("BlueprintMenuTemplate");
                // Replaces the template's visual tree with the one `UIHelper` builds for this
                // module id.
                template.VisualTree = UIHelper.GetBlueprintMenuTemplate(moduleTypeId);
            }
        }
    }
}
