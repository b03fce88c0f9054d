/*
 * Edits the tabs (sections) of one custom form and the fields on each tab, using the project
 * custom-forms API. Setting CustomFormId loads the form, wraps each section for editing, and binds
 * the list to the tab control through a QueryableCollectionView. Save, Reload and Preview requests
 * arrive over the weak reference messenger and are ignored unless their Module matches this
 * control. Save and Preview also require a matching form id. Edits stay in memory until Save,
 * which validates, asks before deletions, sends all tabs to the API and reloads. Grid context-menu
 * actions set field flags, copy generated text, or call API operations that end with a reload.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Api;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.CustomForms;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.CustomForms;
using RalreLia.Wpf.Project.Messages;
using RalreLia.Wpf.ViewModel;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Interaction logic for CustomFormAdmin.xaml
    /// </summary>
    public partial class CustomFormAdmin : UserControl
    {
        /// <summary>
        /// Compared with the Module of each incoming command message, and cast to ModuleType when
        /// looking up form types.
        /// </summary>
        public static readonly DependencyProperty ModuleProperty = DependencyProperty.Register(
            nameof(Module), typeof(int),
            typeof(CustomFormAdmin), new PropertyMetadata(default(int)));

        /// <summary>
        /// Changing the value runs CustomFormIdPropertyCallback. The default of 0 never loads
        /// anything, because LoadCustomForm returns early for 0.
        /// </summary>
        public static readonly DependencyProperty CustomFormIdProperty = DependencyProperty.Register(
            nameof(CustomFormId), typeof(int),
            typeof(CustomFormAdmin), new PropertyMetadata(0, new PropertyChangedCallback(CustomFormIdPropertyCallback)));

        /// <summary>
        /// Holds the tab position selected before a reload, so the same position can be selected
        /// again once the tabs are rebuilt.
        /// </summary>
        private int _lastActiveIndex;

        /// <summary>
        /// Id of the form that is actually loaded. It is set only by LoadCustomForm with a nonzero
        /// id, and Save, Reload and message filtering use it rather than the dependency property.
        /// </summary>
        private int _customFormId;
        /// <summary>
        /// The editable tab list for the loaded form. It is null until the first load, which the
        /// null-forgiving uses elsewhere assume. Its order is the order in which tabs are sent on
        /// Save.
        /// </summary>
        private ObservableCollection<CustomClientSectionExt>? _formTabs;

        private Api.Projects.CustomForms Api { get; set; }
        /// <summary>
        /// View over _formTabs that is bound to the tab control and rebuilt on each load. Its
        /// SourceCollection yields every tab, including tabs flagged for deletion.
        /// </summary>
        private QueryableCollectionView? _sectionsCollectionView;

        /// <summary>
        /// Both windows are created on first use and reused afterwards.
        /// </summary>
        private CustomFormPreviewWindow? _preview = null;
        private ItemSelectorWindow? _moveToWin = null;

        public int Module
        {
            get { return (int)GetValue(ModuleProperty); }
            set { SetValue(ModuleProperty, value); }
        }

        public int CustomFormId
        {
            get { return (int)GetValue(CustomFormIdProperty); }
            set { SetValue(CustomFormIdProperty, value); }
        }

        /// <summary>
        /// Runs whenever CustomFormId changes to a different value. The new value is passed
        /// straight to the load.
        /// </summary>
        private static async void CustomFormIdPropertyCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (CustomFormAdmin)d;
            var cfId = (int)e.NewValue;
            await control.LoadCustomForm(cfId);
        }

        public CustomFormAdmin()
        {
            InitializeComponent();

            // In the designer, no API lookup or message registration happens.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            Api = Ioc.Default.GetService<MainViewModel>().Api.Project.CustomForms;

            // The recipient comes in as r, so the handlers do not capture this. Save is async and
            // is started through FireAndForgetSafeAsync because the handler itself is synchronous.
            WeakReferenceMessenger.Default.Register<CustomFormAdmin, CustomFormAdminCmds.Save>(this, (r, m) => { TaskUtilities.FireAndForgetSafeAsync(r.SaveCommand(m)); });
            WeakReferenceMessenger.Default.Register<CustomFormAdmin, CustomFormAdminCmds.Reload>(this, (r, m) => { r.LoadCommand(m); });
            WeakReferenceMessenger.Default.Register<CustomFormAdmin, CustomFormAdminCmds.Preview>(this, (r, m) => { r.PreviewCommand(m); });
        }

        /// <summary>
        /// Validates tab names before any data is sent. An empty name or a duplicate name stops the
        /// save with a message. Tabs flagged for deletion are checked here too.
        /// </summary>
        private async Task SaveCommand(CustomFormAdminCmds.Save cmd)
        {
            if ((int)cmd.Module != Module) return;
            if (_customFormId != cmd.CustomFormId) return;

            foreach (CustomClientSectionExt tab in _sectionsCollectionView!.SourceCollection)
            {
                if (string.IsNullOrEmpty(tab.SectionName))
                {
                    ConfirmWindow.ShowWarning("Empty Tab Name", "All Tabs must have a name, please fix before saving");
                    return;
                }

                if (DuplicateTabChecker(tab))
                {
                    ConfirmWindow.ShowErrorMessage("Duplicate Tab", "This save would create duplicate Tab name: '" + tab.SectionName + "'. NOT SAVED.",
                        "OK");
                    return;
                }
            }

            await SaveChanges();
        }

        /// <summary>
        /// Walks every tab once, checking field validation, detecting pending deletions and
        /// building the DTO list. It then confirms deletions, updates and reloads.
        /// </summary>
        private async Task SaveChanges()
        {
            BusyIndicator.IsBusy = true;

            var hasDeleteActions = false;
            var tabs = new List<CustomClientSection>();
            foreach (CustomClientSectionExt tab in _sectionsCollectionView!.SourceCollection)
            {
                // Fields flagged for deletion are excluded from the validation check, so an
                // invalid field can still be removed.
                if (tab.CustomFormFieldsExt.Any(x => x.HasErrors() && !x.DeleteThis == true))
                {
                    ConfirmWindow.ShowWarning("Validation Errors", "Please fix validation errors");
                    BusyIndicator.IsBusy = false;
                    return;
                }

                if (tab.CustomFormFieldsExt.Any(x => x.DeleteThis == true))
                {
                    hasDeleteActions = true;
                }

                if (tab.DeleteThis == true)
                {
                    hasDeleteActions = true;
                }

                // Every tab, whether flagged for deletion or not, is converted and sent.
                tabs.Add(tab.GetCustomSectionDto());
            }

            // A single confirmation covers all tab and field deletions. Declining it cancels the
            // whole save, not only the deletions.
            if (hasDeleteActions && !ConfirmWindow.ShowDelete("Delete Actions", "Confirm delete Tab / Field actions"))
            {
                BusyIndicator.IsBusy = false;
                return;
            }

            // The finally block clears the busy indicator even if the update or the reload throws.
            try
            {
                await Api.UpdateCustomFormAsync(tabs);
                await LoadCustomForm(_customFormId);
            }
            finally
            {
                BusyIndicator.IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads the current form without any module check.
        /// </summary>
        public void ReloadCommand()
        {
            TaskUtilities.FireAndForgetSafeAsync(LoadCustomForm(_customFormId));
        }

        /// <summary>
        /// Filters only by module, not by form id.
        /// </summary>
        public async void LoadCommand(CustomFormAdminCmds.Reload cmd)
        {
            if ((int)cmd.Module != Module) return;
            await LoadCustomForm(_customFormId);
        }

        /// <summary>
        /// Replaces all in-memory tabs with the server copy, so any unsaved edits are discarded.
        /// </summary>
        private async Task LoadCustomForm(int cfId)
        {
            if (DesignerProperties.GetIsInDesignMode(this)) { return; }
            if (cfId == 0) { return; }
            BusyIndicator.IsBusy = true;
            // Captured before ItemsSource is replaced, because rebinding resets the selection.
            _lastActiveIndex = TabControl.SelectedIndex;
            _customFormId = cfId;
            _formTabs = new ObservableCollection<CustomClientSectionExt>();

            //get form from api
            var cf = await Api.GetCustomFormByIdAsync(_customFormId);
            // Sections are shown in DisplayOrder sequence. For example, orders 20, 5, 10 become 5,
            // 10, 20.
            cf = cf.OrderBy(x=>x.DisplayOrder).ToList();

            // A form with no sections gets one tab named "New Tab", created with the current
            // count, which is 0.
            if (cf.Count == 0)
            {
                //new custom forms
                _formTabs.Add(new CustomClientSectionExt("New Tab", _customFormId, _formTabs.Count));
            }
            else
            {
                //turn dto into Ext type
                foreach (var s in cf)
                {
                    _formTabs.Add(new CustomClientSectionExt(s));
                }
            }

            _sectionsCollectionView = new QueryableCollectionView(_formTabs, typeof(CustomClientSectionExt));
            BusyIndicator.IsBusy = false;
            TabControl.ItemsSource = _sectionsCollectionView;
            // An index of -1 means no tab was selected, as on a first load. The first tab is then
            // chosen.
            if (_lastActiveIndex == -1 && _sectionsCollectionView.Count > 0)
            {
                _lastActiveIndex = 0;
            }

            TabControl.SelectedIndex = _lastActiveIndex;
        }

        /// <summary>
        /// Opens or reuses the preview window. The preview is built from the current in-memory
        /// tabs, not from saved data.
        /// </summary>
        private void PreviewCommand(CustomFormAdminCmds.Preview cmd)
        {
            if ((int)cmd.Module != Module) return;
            if (_customFormId != cmd.CustomFormId) return;

            if (_preview == null)
            {
                _preview = new CustomFormPreviewWindow();
            }

            _preview.Show();
            var tabsToPreview = new List<CustomClientSectionExt>();
            foreach (CustomClientSectionExt tab in _sectionsCollectionView!.SourceCollection)
            {
                // Pushes the grid edits on each tab down to its underlying fields, so the preview
                // shows unsaved changes.
                tab.UpdateUnderlyingFields();
                tabsToPreview.Add(tab);
            }

            // The name of the selected tab tells the preview which tab to open on.
            var activeTab = ((CustomClientSectionExt)TabControl.SelectedItem).SectionName;
            _preview.LoadPreview(new List<CustomClientSectionExt>(tabsToPreview), activeTab);
        }

        /// <summary>
        /// Counts matches across all tabs that are not flagged for deletion, including checkTab
        /// itself, so a count above 1 means another tab shares the name. Names are trimmed and
        /// compared with culture-aware case-insensitive matching. For example, "Main" and " main"
        /// give a count of 2.
        /// </summary>
        private bool DuplicateTabChecker(CustomClientSection checkTab)
        {
            int counter = 0;
            var checkTabName = checkTab.SectionName.Trim();
            foreach (CustomClientSectionExt tab in _formTabs!)
            {
                //is not a deleted tab - but exists in collection
                //count instances of tab
                if (!tab.DeleteThis && checkTabName.Equals(tab.SectionName.Trim(), StringComparison.CurrentCultureIgnoreCase))
                {
                    counter++;
                }
            }

            return counter > 1;
        }

        /// <summary>
        /// Adds a field whose DisplayOrder is 5 above the highest existing order, starting from 0.
        /// For example, orders 10, 20, 15 give 25, and an empty grid gives 5.
        /// </summary>
        private void AddField_OnClick(object sender, EventArgs e)
        {
            var btn = sender as FontAwesomeIconButton;
            if (btn != null)
            {
                var cv = btn.CommandParameter as QueryableCollectionView;
                if (cv is not null)
                {
                    int o = 0;
                    try
                    {
                        // Negative orders never raise o, because o starts at 0. If enumeration
                        // throws, for example on an item of another type, the maximum found so far
                        // is kept.
                        foreach (CustomFieldReadExt x in cv.SourceCollection)
                        {
                            if (x.DisplayOrder >= o)
                            {
                                o = x.DisplayOrder;
                            }
                        }
                    }
                    catch { }

                    o += 5;

                    cv.AddNewItem(new CustomFieldReadExt()
                    {
                        DisplayOrder = o
                    });
                }
            }
        }

        /// <summary>
        /// Adds a trimmed, non-blank tab at the end and selects it. Duplicate names are not checked
        /// until Save.
        /// </summary>
        private void AddTab_OnClick(object sender, EventArgs eventArgs)
        {
            if (!GetInputWindow.TryGetInput("New Custom Form Tab", "New Custom Form Tab", false, "", "New Tab Name", false, out string? tabName))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(tabName))
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("Custom Form Tab Name can not be blank", MsMessageStatus.Error));
                return;
            }

            var tab = new CustomClientSectionExt(tabName.TrimSafe(), _customFormId, _formTabs!.Count);
            _formTabs!.Add(tab);
            var index = _formTabs.IndexOf(tab);
            TabControl.SelectedIndex = index;
        }

        /// <summary>
        /// Only flags the selected tab. It stays in the collection and is removed when the next
        /// Save is confirmed.
        /// </summary>
        private void RemoveTab_OnClick(object sender, EventArgs eventArgs)
        {
            var activeForm = TabControl.SelectedItem as CustomClientSectionExt;
            if (activeForm == null) return;
            if (!ConfirmWindow.ShowWarning("Remove Tab", "Flag '" + activeForm.SectionName + "' to be removed on next Save")) return;
            activeForm.DeleteThis = true;
            // Refresh makes the view re-evaluate the tabs after the flag change.
            _sectionsCollectionView!.Refresh();
        }

        /// <summary>
        /// Moves the selected tab one place earlier by removing it and reinserting it. For example,
        /// index 2 becomes 1, while a tab at 0 is reinserted at 0.
        /// </summary>
        private void TabUp_OnClick(object sender, EventArgs eventArgs)
        {
            var tab = TabControl.SelectedItem as CustomClientSectionExt;
            if (tab == null) return;

            var index = _formTabs!.IndexOf(tab);
            if (index > 0)
            {
                index--;
            }

            _formTabs.Remove(tab);
            _formTabs.Insert(index, tab);
            // Selecting the new index keeps the moved tab selected after the remove and insert.
            TabControl.SelectedIndex = index;
        }

        /// <summary>
        /// Mirror of TabUp. The last tab is reinserted where it was.
        /// </summary>
        private void TabDown_OnClick(object sender, EventArgs eventArgs)
        {
            var tab = TabControl.SelectedItem as CustomClientSectionExt;
            if (tab == null) return;

            int index = _formTabs!.IndexOf(tab);
            if (index < _formTabs.Count - 1)
            {
                index++;
            }

            _formTabs.Remove(tab);
            _formTabs.Insert(index, tab);
            TabControl.SelectedIndex = index;
        }

        /// <summary>
        /// Offers forms of the same module, other than the tab's current form, whose TabName is one
        /// of four fixed values. The choice sets the tab's move flag and new form id before saving.
        /// </summary>
        private void TabMoveForm_OnClick(object sender, EventArgs eventArgs)
        {
            if (TabControl.SelectedItem is not CustomClientSectionExt selectedTab)
            {
                return;
            }

            var cfs = RalreLia.Shared.Project.CustomForms.CustomFormTypes.GetCustomFormsByModule((ModuleType)Module)
                .Where(x => x.Id != selectedTab.CustomFormId)
                .Where(x => x.TabName.Equals("Discovery") || x.TabName.Equals("CustomTab1") ||
                            x.TabName.Equals("CustomTab2") || x.TabName.Equals("HiddenTab")).ToList();
            _moveToWin ??= new ItemSelectorWindow();
            _moveToWin.SetupDialog("Select Form", "Select Form to move Tab to",
                cfs, "Label", false,
                confirmButtonText: "Move To", largeWindow: false);
            var result = _moveToWin.ShowDialog();
            if (result != true)
            {
                return;
            }

            var selectedCustomForm = _moveToWin.SelectedItem<CustomFormType>();
            if (selectedCustomForm is null)
            {
                return;
            }

            selectedTab.MoveParentForm = true;
            // If the save below stops on a validation check, the tab keeps these changed values in
            // memory until the next reload.
            selectedTab.CustomFormId = selectedCustomForm.Id;

            // This saves the whole form, so every pending edit on the form is saved together with
            // the move, after the same tab name checks as Save.
            TaskUtilities.FireAndForgetSafeAsync(SaveCommand(new CustomFormAdminCmds.Save((ModuleType)Module, _customFormId)));
        }

        /// <summary>
        /// Commits any pending cell edit when the mouse leaves, so the value reaches the item
        /// before Save or Preview reads it.
        /// </summary>
        private void GridView_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ((RadGridView)sender).CommitEdit();
        }

        private void CustomFormGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            ((RadGridView)sender).ScrollToSelectedItem();
        }

        /// <summary>
        /// Applies a context-menu command to the selected rows of the grid the menu was opened on.
        /// That grid is reached through the popup's PlacementTarget.
        /// </summary>
        private void CtxMenu_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            var menu = (RadContextMenu)sender;
            var menuItem = (RadMenuItem)e.OriginalSource;

            var command = menuItem!.CommandParameter.ToString();
            var items = ((RadGridView)((Popup)menu.Parent).PlacementTarget).SelectedItems;
            var text = "";

            // Matching ignores the case of CommandParameter. An unknown command does nothing.
            switch (command.ToLower())
            {
                // Each true/false pair sets one flag on every selected field, in memory only,
                // until Save.
                case "isvisible-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).IsVisible = true;
                    break;

                case "isvisible-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).IsVisible = false;
                    break;

                case "isreadonly-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).IsReadOnly = true;
                    break;

                case "isreadonly-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).IsReadOnly = false;
                    break;

                case "retainhistory-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).RetainHistory = true;
                    break;

                case "retainhistory-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).RetainHistory = false;
                    break;

                case "disablehistory-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).DisableHistory = true;
                    break;

                case "disablehistory-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).DisableHistory = false;
                    break;

                case "onnewline-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).OnNewLine = true;
                    break;

                case "onnewline-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).OnNewLine = false;
                    break;

                case "addfilter-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).AddFilter = true;
                    break;

                case "addfilter-false":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).AddFilter = false;
                    break;

                // The four html cases differ in two switches: a whole table or only rows, and
                // field names or label placeholders. Like the other copy and API actions, they
                // refuse to run while fields have unsaved updates.
                case "html-full-text":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    text = GetHtmlTemplateText(items, true, true);
                    Clipboard.SetText(text.TrimSafe());
                    WeakReferenceMessenger.Default.Send(new MsMessage("Html copied to clipboard", MsMessageStatus.Success));
                    break;

                case "html-full-ids":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    text = GetHtmlTemplateText(items, true, false);
                    Clipboard.SetText(text.TrimSafe());
                    WeakReferenceMessenger.Default.Send(new MsMessage("Html copied to clipboard", MsMessageStatus.Success));
                    break;

                case "html-rows-text":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    text = GetHtmlTemplateText(items, false, true);
                    Clipboard.SetText(text.TrimSafe());
                    WeakReferenceMessenger.Default.Send(new MsMessage("Html copied to clipboard", MsMessageStatus.Success));
                    break;

                case "html-rows-ids":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    text = GetHtmlTemplateText(items, false, false);
                    Clipboard.SetText(text.TrimSafe());
                    WeakReferenceMessenger.Default.Send(new MsMessage("Html copied to clipboard", MsMessageStatus.Success));
                    break;

                case "move-fields-to":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    // The target section id is entered as a number from 0 to int.MaxValue, with 0
                    // as the default. After the API call the form is reloaded.
                    var ids = items.Cast<CustomFieldReadExt>().Select(item => item.FieldId).ToList();
                    if (GetInputWindow.TryGetInputInt("Section Id",
                            "Enter Section Id to Move Fields to", 0, int.MaxValue, 0, out int newSectionId))
                    {
                        TaskUtilities.FireAndForgetSafeAsync(MoveCustomFormFieldsToTask(ids, newSectionId));
                    }

                    break;

                case "copy-fields-to":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    var copyIds = items.Cast<CustomFieldReadExt>().Select(item => item.FieldId).ToList();
                    if (GetInputWindow.TryGetInputInt("Section Id",
                            "Enter Section Id to Copy Fields to", 0, int.MaxValue, 0, out int copyToSectionId))
                    {
                        TaskUtilities.FireAndForgetSafeAsync(CopyCustomFormFieldsToTask(copyIds, copyToSectionId));
                    }

                    break;

                case "copy-path":

                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    // Each line becomes Code\SectionName\FieldName. For example, field "Phone" on
                    // tab "Main" gives the form code, then \Main\Phone. Fields whose section is
                    // not among the loaded tabs are skipped.
                    if (!RalreLia.Shared.Project.CustomForms.CustomFormTypes.TryGetCustomFormType(CustomFormId, out CustomFormType customFormType))
                    {
                        return;
                    }

                    foreach (var o in items)
                    {
                        var item = (CustomFieldReadExt)o;
                        var section = _formTabs!.FirstOrDefault(x => x.SectionId == item.SectionId);
                        if (section != null)
                        {
                            text += $"{customFormType.Code}\\{section.SectionName}\\{item.FieldName}\r\n";
                        }
                    }

                    Clipboard.SetText(text.TrimSafe());
                    // The count reported is the number of selected items, including any that were
                    // skipped above.
                    WeakReferenceMessenger.Default.Send(new MsMessage($"{items.Count} paths copied to clipboard", MsMessageStatus.Success));
                    break;

                case "copy-id":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    // One id per line. TrimSafe drops the final line break.
                    foreach (CustomFieldReadExt o in items)
                    {
                        text += $"{o.FieldId}\r\n";
                    }

                    Clipboard.SetText(text.TrimSafe());
                    WeakReferenceMessenger.Default.Send(new MsMessage($"{items.Count} ids copied to clipboard", MsMessageStatus.Success));
                    break;

                case "delete-history":
                    if (HasUnsavedChanges())
                    {
                        return;
                    }

                    if (!ConfirmWindow.ShowConfirm("Delete Field History?", "Delete Field History?", "Delete"))
                    {
                        return;
                    }

                    var ids2 = items.Cast<CustomFieldReadExt>().Select(item => item.FieldId).ToList();
                    TaskUtilities.FireAndForgetSafeAsync(DeleteCustomFormFieldsHistoryTask(ids2));
                    break;

                // Only flags the fields. They are removed when the next Save is confirmed.
                case "delete-true":
                    foreach (var o in items)
                        ((CustomFieldReadExt)o).DeleteThis = true;
                    break;
            }
        }

        /// <summary>
        /// Sends whatever the API returns as a message, then reloads so the grid shows the copied
        /// fields.
        /// </summary>
        private async Task CopyCustomFormFieldsToTask(List<int> ids, int sectionId)
        {
            BusyIndicator.IsBusy = true;
            var results = await Api.CopyCustomFormFieldsToAsync(ids, sectionId);
            WeakReferenceMessenger.Default.Send(results);
            await LoadCustomForm(_customFormId);
            BusyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Same flow as the copy task, but calls the move endpoint.
        /// </summary>
        private async Task MoveCustomFormFieldsToTask(List<int> ids, int sectionId)
        {
            BusyIndicator.IsBusy = true;
            var results = await Api.MoveCustomFormFieldsToAsync(ids, sectionId);
            WeakReferenceMessenger.Default.Send(results);
            await LoadCustomForm(_customFormId);
            BusyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Deletes history for the given fields, reports success, then reloads.
        /// </summary>
        private async Task DeleteCustomFormFieldsHistoryTask(List<int> ids)
        {
            BusyIndicator.IsBusy = true;
            await Api.DeleteCustomFormFieldsHistoryAsync(ids);
            WeakReferenceMessenger.Default.Send(new MsMessage("Field History deleted", MsMessageStatus.Success));
            await LoadCustomForm(_customFormId);
            BusyIndicator.IsBusy = false;
        }

        /// <summary>
        /// Only the field-level HasUpdates flag is checked. Tab renames, reordering and tab delete
        /// flags do not count. The message can be suppressed with showUiWarning set to false.
        /// </summary>
        private bool HasUnsavedChanges(bool showUiWarning = true)
        {
            bool hasUnsaved = false;
            foreach (CustomClientSectionExt tab in _formTabs!)
            {
                foreach (CustomFieldReadExt field in tab.CustomFormFieldsExt!)
                {
                    if (field.HasUpdates)
                    {
                        hasUnsaved = true;
                    }
                }
            }

            if (hasUnsaved && showUiWarning)
            {
                WeakReferenceMessenger.Default.Send(new MsMessage("There are unsaved changes, please save this form before using this option.", MsMessageStatus.Error));
            }

            return hasUnsaved;
        }

        /// <summary>
        /// Builds one table row per selected field. For example, with labelAsText false, field 7 in
        /// module M gives "&lt;td&gt;[M-CF-Label-7]&lt;/td&gt;&lt;td&gt;[M-CF-7]&lt;/td&gt;". With
        /// labelAsText true, the field name is used as the label instead. If the form type is not
        /// found, the result is an empty string.
        /// </summary>
        public string GetHtmlTemplateText(ObservableCollection<object> items, bool fullHtmlTable, bool labelAsText)
        {
            if (!RalreLia.Shared.Project.CustomForms.CustomFormTypes.TryGetCustomFormType(CustomFormId, out CustomFormType customFormType))
            {
                return "";
            }

            var lines = new List<string>();
            foreach (CustomFieldReadExt item in items)
            {
                var label = labelAsText ? item.FieldName ?? "" : $"[{customFormType.Module}-CF-Label-{item.FieldId}]";
                var value = $"[{customFormType.Module}-CF-{item.FieldId}]";
                lines.Add($"<td>{label}</td><td>{value}</td>");
            }

            var text = "";
            foreach (var line in lines)
            {
                // Each row is written as a tab, then "<tr>", a line break, two tabs, the cells,
                // "</tr>" and a line break.
                text = text + "\t<tr>\r\n" +
                       "\t\t" + line + "</tr>\r\n";
            }

            if (fullHtmlTable)
            {
                // Only the full-table mode adds the surrounding table tags.
                text = "<table>\r\n" + text + "\r\n</table>";
            }

            return text;
        }

        /// <summary>
        /// Focusing a row's options box selects that row in its enclosing grid, so the
        /// selection-based menu actions apply to it. Any exception, such as when there is no
        /// enclosing grid, is ignored.
        /// </summary>
        private void Options_OnGotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                var tb = sender as RadWatermarkTextBox;
                if (tb != null)
                {
                    var slot = tb.DataContext as CustomFieldReadExt;
                    if (slot != null)
                    {
                        var grid = tb.GetVisualParent<RadGridView>();
                        grid.SelectedItem = slot;
                    }
                }
            }
            catch
            {
            }
        }
    }
}
