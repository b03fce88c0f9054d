/*
 * Edits one survey configuration. Six syntax editors mirror its email templates, submit script,
 * custom JavaScript and CSS, and a drag-and-drop layout shows its display fields. Setting the
 * config, directly or through DataContext, empties the editors, refills them from the config and
 * rebuilds two collection views: one over the config's own fields, and one over wrapper view
 * models, sorted by DisplayOrder, that back the layout. Editor edits flow back through a single
 * text-changed handler, which a flag silences while the editors are reset. OnDrop reorders or
 * appends wrappers, adjusts their Wrap flags, then writes order and line breaks back to the
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.ViewModel.Administration;
using RalreLia.Wpf.ViewModel.Administration.Survey;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class PortalForms : UserControl
{
  /// <summary>
  /// Registered under the name SurveySharedConfig, matching the CLR property. Every change of
  /// value, including to null, runs SurveyChangedCallback.
  /// </summary>
  public static readonly DependencyProperty SurveyConfigProperty =
    DependencyProperty.Register(
      nameof(SurveySharedConfig),
      typeof(SurveySharedConfig),
      typeof(PortalForms),
      new
        PropertyMetadata(
          null,
          new PropertyChangedCallback(SurveyChangedCallback)
        )
    );

  private static void SurveyChangedCallback(DependencyObject d,
    DependencyPropertyChangedEventArgs e)
  {
    var surveyAdministrationView = (PortalForms)d;

    // Raised before the deletes. Inside this callback SurveySharedConfig already returns the new
    // value, so without the flag each delete would store empty text into the incoming config
    // before its content is loaded.
    surveyAdministrationView._clearingEditors = true;
    surveyAdministrationView.RequestEmailEditor.Document
      .Delete(surveyAdministrationView.RequestEmailEditor.Document
        .CurrentSnapshot
        .Span);
    surveyAdministrationView.ReminderEmailEditor.Document
      .Delete(surveyAdministrationView.ReminderEmailEditor.Document
        .CurrentSnapshot
        .Span);
    surveyAdministrationView.CompleteEmailEditor.Document
      .Delete(surveyAdministrationView.CompleteEmailEditor.Document
        .CurrentSnapshot
        .Span);

    surveyAdministrationView.OnSubmitScriptEditor.Document
      .Delete(surveyAdministrationView.OnSubmitScriptEditor.Document
        .CurrentSnapshot
        .Span);
    surveyAdministrationView.CustomJsEditor.Document
      .Delete(surveyAdministrationView.CustomJsEditor.Document.CurrentSnapshot
        .Span);
    surveyAdministrationView.CustomCssEditor.Document
      .Delete(surveyAdministrationView.CustomCssEditor.Document.CurrentSnapshot
        .Span);
    // Lowered before the inserts, so the text inserted below passes through DocumentContentChanged
    // and is stored back into the config.
    surveyAdministrationView._clearingEditors = false;

    // With no config, the layout's wrapper list is emptied and the field view dropped. The editors
    // stay empty from the deletes above.
    if (e.NewValue is not SurveySharedConfig surveyConfig)
    {
      // Clears the list in place, so a view still bound to DragDropDisplayFields shows no items
      // after the Refresh below.
      if (surveyAdministrationView.DragDropDisplayFields?.SourceCollection is IList<SurveyFieldTemplateViewModel> list)
        list.Clear();

      surveyAdministrationView.DisplayFields = null!;

      surveyAdministrationView.DragDropDisplayFields?.Refresh();
      return;
    }

    surveyAdministrationView.RequestEmailEditor.Document
      .Insert(0,
        surveyConfig.RequestEmailContent ?? string.Empty);
    surveyAdministrationView.ReminderEmailEditor.Document
      .Insert(0,
        surveyConfig.ReminderEmailContent ?? string.Empty);
    surveyAdministrationView.CompleteEmailEditor.Document
      .Insert(0,
        surveyConfig.CompleteEmailContent ?? string.Empty);

    surveyAdministrationView.OnSubmitScriptEditor.Document
      .Insert(0,
        surveyConfig.OnSubmitScriptContent ?? string.Empty);
    surveyAdministrationView.CustomJsEditor.Document
      .Insert(0,
        surveyConfig.CustomJs ?? string.Empty);
    surveyAdministrationView.CustomCssEditor.Document
      .Insert(0,
        surveyConfig.CustomCss ?? string.Empty);

    // This sorted copy only feeds the wrappers. DisplayFields below wraps the config's own
    // collection, not this list.
    var displayFields = surveyAdministrationView.SurveySharedConfig.DisplayFields
      .OrderBy(f => f.DisplayOrder)
      .ToList();
    surveyAdministrationView.DisplayFields =
      CollectionViewSource.GetDefaultView(surveyAdministrationView
        .SurveySharedConfig
        .DisplayFields);

    // Prepare the drag and drop templates
    var fieldViewModels = displayFields.Select(f =>
        new SurveyFieldTemplateViewModel(f))
      .ToList();

    // Every wrapper gets the whole list as its ParentCollection. That same list object then backs
    // DragDropDisplayFields, so later additions to it are seen by every wrapper.
    fieldViewModels.ForEach(f => f.ParentCollection = fieldViewModels);

    surveyAdministrationView.DragDropDisplayFields =
      CollectionViewSource.GetDefaultView(fieldViewModels);
  }

  /// <summary>
  /// True only while SurveyChangedCallback deletes editor text; DocumentContentChanged checks it.
  /// </summary>
  private bool _clearingEditors;

  public SurveySharedConfig SurveySharedConfig
  {
    get => (SurveySharedConfig)GetValue(SurveyConfigProperty);
    set => SetValue(SurveyConfigProperty, value);
  }

  /// <summary>
  /// One handler serves all six editors and picks the target property by x:Name. Renaming an editor
  /// in the XAML without renaming its case stops that text reaching the config. Edits made while no
  /// config is set, and the clearing done when a config is set, are dropped.
  /// </summary>
  private void DocumentContentChanged(object sender, TextContentChangedEventArgs e)
  {
    if (sender is not RadSyntaxEditor { Name: { } name } ||
        SurveySharedConfig is null || _clearingEditors) return;

    switch (name)
    {
      case nameof(RequestEmailEditor):
        SurveySharedConfig.RequestEmailContent = e.AfterChangeSnapshot.GetText();
        break;
      case nameof(ReminderEmailEditor):
        SurveySharedConfig.ReminderEmailContent = e.AfterChangeSnapshot.GetText();
        break;
      case nameof(CompleteEmailEditor):
        SurveySharedConfig.CompleteEmailContent = e.AfterChangeSnapshot.GetText();
        break;

      case nameof(OnSubmitScriptEditor):
        SurveySharedConfig.OnSubmitScriptContent =
          e.AfterChangeSnapshot.GetText();
        break;
      case nameof(CustomJsEditor):
        SurveySharedConfig.CustomJs = e.AfterChangeSnapshot.GetText();
        break;
      case nameof(CustomCssEditor):
        SurveySharedConfig.CustomCss = e.AfterChangeSnapshot.GetText();
        break;
    }
  }

  /// <summary>
  /// FieldTemplates is filled before InitializeComponent. It is get-only and raises no change
  /// notice, so XAML bindings must find it already populated.
  /// </summary>
  public PortalForms()
  {
    // The palette holds one template per FieldType. A drag from it carries a fresh wrapper, so
    // these three instances stay in place.
    FieldTemplates =
      new ObservableCollection<SurveyFieldTemplateViewModel>
      {
        new(FieldType.DisplayField),
        new(FieldType.CustomFormField),
        new(FieldType.SpecialControl)
      };

    InitializeComponent();

    // Add drag event handlers
    DragDropManager.AddDragInitializeHandler(DisplayFieldItems,
      OnDragInitialize);
    DragDropManager.AddDragInitializeHandler(FieldTemplateView,
      OnDragInitialize);
    DragDropManager.AddGiveFeedbackHandler(DisplayFieldItems,
      OnGiveFeedback);
    DragDropManager.AddGiveFeedbackHandler(FieldTemplateView,
      OnGiveFeedback);
    DragDropManager.AddDropHandler(DisplayFieldItems,
      OnDrop);
    DragDropManager.AddDropHandler(FieldTemplateView,
      OnDrop);

    // Configure Tagger
    RequestEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new XmlTagger(RequestEmailEditor));
    ReminderEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new XmlTagger(ReminderEmailEditor));
    CompleteEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new XmlTagger(CompleteEmailEditor));

    OnSubmitScriptEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new CSharpTagger(OnSubmitScriptEditor));
    CustomJsEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new JavaScriptTagger(CustomJsEditor));
    CustomCssEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(
      new JavaScriptTagger(CustomCssEditor));
  }

  /// <summary>
  /// Commits any pending cell edit when the pointer leaves the grid, so the edit reaches the bound
  /// item without leaving the row.
  /// </summary>
  private void GridView_MouseLeave(object sender, MouseEventArgs e)
  {
    ((RadGridView)sender).CommitEdit();
  }

  /// <summary>
  /// Flags an edited row that implements IHasUpdates, so its change is tracked as pending.
  /// </summary>
  private void GridView_RowEditEnded(object sender, GridViewRowEditEndedEventArgs e)
  {
    if (e.NewData is IHasUpdates editedItem)
      editedItem.HasUpdates = true;
  }

  public ObservableCollection<SurveyFieldTemplateViewModel> FieldTemplates { get; }

  /// <summary>
  /// Cancels drags that start inside a combobox holding mouse capture or on a scrollbar, so those
  /// controls keep working. Otherwise it builds a payload under the key "DragData": a layout drag
  /// carries the existing wrapper, and a palette drag carries a new wrapper of the same FieldType.
  /// </summary>
  private void OnDragInitialize(object sender, DragInitializeEventArgs args)
  {
    var combobox =
      (args.OriginalSource as DependencyObject)?.GetChild<
        RadComboBox>();

    if (combobox is not null && combobox.IsMouseCaptureWithin)
    {
      args.Cancel = true;
      return;
    }

    var result =
      VisualTreeHelper.HitTest(args.Source as Visual, args.RelativeStartPoint);

    // A miss, or a hit inside a ScrollBar, cancels the drag, so pulling a scroll thumb scrolls
    // instead.
    if (result is null ||
        result.VisualHit.GetVisualParent<ScrollBar>() is not null)
    {
      args.Cancel = true;
      return;
    }

    args.AllowedEffects = DragDropEffects.Copy |
                          DragDropEffects.Move |
                          DragDropEffects.Scroll;

    var payload = DragDropPayloadManager.GeneratePayload(null);

    var dataItem = (args.OriginalSource as FrameworkElement)?.DataContext as
      SurveyFieldTemplateViewModel;

    // The copy keeps only the FieldType. Its ParentCollection is the list behind
    // DisplayFieldItems, so it belongs to the layout once dropped.
    var dragItem = new SurveyFieldTemplateViewModel(dataItem!.FieldType);
    dragItem.ParentCollection = (DisplayFieldItems.ItemsSource as ICollectionView)?.SourceCollection as IList<SurveyFieldTemplateViewModel>;

    // Keeps the drag visual anchored where the pointer grabbed the item.
    args.DragVisualOffset = args.RelativeStartPoint;

    if (sender == DisplayFieldItems)
    {
      // A layout drag shows the item through its own selected template and its container's Tag, so
      // the visual looks like the row. If the selector resource is absent, no visual is set.
      if (Resources["SurveyDisplayFieldTemplateSelector"] is
          DataTemplateSelector selector)
      {
        dataItem = (args.OriginalSource as FrameworkElement)?.DataContext as SurveyFieldTemplateViewModel;

        if (DisplayFieldItems.ItemContainerGenerator.ContainerFromItem(dataItem) is not FrameworkElement container)
          throw new NullReferenceException();

        var content = new ContentControl
        {
          Tag = container.Tag,
          ContentTemplate = selector.SelectTemplate(dataItem, null),
          Content = dataItem
        };

        args.DragVisual = content;
      }
    }
    else
    {
      args.DragVisual =
        new ContentControl
        {
          Content = dragItem,
          ContentTemplate =
            Resources["DisplayFieldTemplatesTemplate"] as DataTemplate
        };
    }

    // A layout drag moves the existing wrapper. A palette drag hands over the copy and leaves the
    // palette entry untouched.
    payload.SetData("DragData", sender == DisplayFieldItems ? dataItem : dragItem);

    args.Data = payload;
  }

  /// <summary>
  /// Forces an arrow cursor for the whole drag and marks the event handled, replacing the default
  /// effect cursors.
  /// </summary>
  private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs args)
  {
    args.SetCursor(Cursors.Arrow);
    args.Handled = true;
  }

  /// <summary>
  /// Finds the data item under the drop point and the list behind the target control, using the
  /// source collection when ItemsSource is a view. It then handles three cases: the hit item is not
  /// in the list, the hit item is in the list, or nothing was hit or the list is empty.
  /// </summary>
  private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs args)
  {
    var isNew = false;

    var data =
      (args.Data as DataObject)?.GetData("DragData") as
        SurveyFieldTemplateViewModel;

    if (sender is not ItemsControl itemsControl)
      return;

    IList? itemsList = null;
    ICollectionView? collView = null;

    var point = args.GetPosition(itemsControl);

    var hitTestResult = VisualTreeHelper.HitTest(itemsControl, point);

    if (hitTestResult is null)
      return;

    var target = (hitTestResult.VisualHit as FrameworkElement)?.DataContext;

    if (itemsControl.ItemsSource is ICollectionView)
    {
      collView = itemsControl.ItemsSource as ICollectionView;
      itemsList = collView!.SourceCollection as IList;
    }
    else
      itemsList = itemsControl.ItemsSource as IList;

    if (itemsList is null)
      return;

    if (target is not null &&
        itemsList.Count > 0)
    {
      var index = itemsList.IndexOf(target);

      if (index < 0)
      {
        // Insert: Move from end
        if (itemsList.Contains(data!))
        {
          // Remove the wrap from the current position.
          // Move a wrapping element to the index of a non-wrapping element will mimic existing layout.
          index = itemsList.IndexOf(data!);

          // The item before the dragged one inherits the OnNewLine of the item after it, so the
          // break survives the gap. Example: in A, B, C with C on a new line, moving B to the end
          // sets A.Wrap true, so C still starts a line after A.
          if (index > 0)
          {
            var itm = itemsList.OfType<SurveyFieldTemplateViewModel>()
              .ElementAtOrDefault(index - 1);
            var next = itemsList.OfType<SurveyFieldTemplateViewModel>()
              .ElementAtOrDefault(index + 1);

            itm.Wrap = next?.Field?.OnNewLine ?? false;
          }

          ((IList)itemsList).Remove(data!);
        }

        // The current last item's Wrap takes the dragged field's OnNewLine, so the appended field
        // keeps its own line break.
        var last =
          itemsList.OfType<SurveyFieldTemplateViewModel>()
            .LastOrDefault();

        if (last is not null && last != data)
          last.Wrap = data?.Field?.OnNewLine ?? false;

        // Append
        itemsList.Add(data!);
        isNew = true;
      }
      else
      {
        // Dropping an item onto itself changes nothing.
        if (data == target)
          return;

        // Move In: Insert
        // Only the layout already holds the dragged instance. Removing it first prevents it
        // appearing twice.
        if (itemsControl == DisplayFieldItems)
        {
          ((IList)itemsList).Remove(data);
        }

        ((IList)itemsList).Insert(index, data);

        var itm =
          itemsList.OfType<SurveyFieldTemplateViewModel>()
            .ElementAtOrDefault(index - 1);
        var next =
          itemsList.OfType<SurveyFieldTemplateViewModel>()
            .ElementAtOrDefault(index + 1);

        // The item before the dragged one wraps if the dragged field starts a line. The dragged
        // wrapper then wraps if the field after it does.
        if (itm is not null)
          itm.Wrap = data.Field.OnNewLine;
        data.Wrap = next?.Field?.OnNewLine ?? false;
        isNew = true;
      }
    }
    else
    {
      // Append
      var last =
        itemsList.OfType<SurveyFieldTemplateViewModel>()
          .LastOrDefault();
      if (last is not null)
        last.Wrap = data?.Field?.OnNewLine ?? false;

      itemsList.Add(data!);
      isNew = true;
    }

    // What the layout shows is what is saved: a field dragged in from the palette joins the
    // survey's fields, each field's place gives its DisplayOrder (in AddField_OnClick's steps of 5),
    // and a field starts a new line where the one before it wraps. Walked from the end, since a
    // changed OnNewLine resets the Wraps beside it from the OnNewLines already set.
    if (sender == DisplayFieldItems && data is not null && SurveySharedConfig is { } survey)
    {
      // The Contains check keeps a moved field from being added twice, so only palette copies join
      // the config.
      if (!survey.DisplayFields.Contains(data.Field))
        survey.DisplayFields.Add(data.Field);

      var fields = itemsList.OfType<SurveyFieldTemplateViewModel>().ToList();
      for (var i = fields.Count - 1; i >= 0; i--)
      {
        // Three layout items get DisplayOrder 5, 10 and 15. The first field's OnNewLine is never
        // changed here.
        fields[i].Field.DisplayOrder = (i + 1) * 5;
        if (i > 0)
          fields[i].Field.OnNewLine = fields[i - 1].Wrap;
      }
    }

    // Refresh the sources
    collView?.Refresh();
    // The config's fields may have changed order or membership, so their view is refreshed as
    // well.
    DisplayFields?.Refresh();

    if (isNew && sender == DisplayFieldItems)
      DisplayFieldItems.SelectedItem = data;

    data?.RefreshDisplayFieldPositions();

    // Handled, so no outer element processes the same drop.
    args.Handled = true;
  }

  /// <summary>
  /// Holds the default view over the config's DisplayFields. It is set only in
  /// SurveyChangedCallback and refreshed after any change to the fields.
  /// </summary>
  public static readonly DependencyProperty DisplayFieldsProperty =
    DependencyProperty.Register(
      nameof(DisplayFields),
      typeof(ICollectionView),
      typeof(PortalForms)
    );

  public ICollectionView DisplayFields
  {
    get => (ICollectionView)GetValue(DisplayFieldsProperty);
    set => SetValue(DisplayFieldsProperty, value);
  }

  /// <summary>
  /// Matches the row to its layout wrapper by Field reference. When no wrapper matches, the result
  /// is null, and the SelectedSurveyField callback then leaves the config's selection alone.
  /// </summary>
  private void SurveyFieldsGridView_OnSelectionChanged(object sender,
    SelectionChangeEventArgs e)
  {
    ((RadGridView)sender).ScrollToSelectedItem();
    // The details panel shows the layout's view of the row picked.
    SelectedSurveyField = (DragDropDisplayFields?.SourceCollection as IList<SurveyFieldTemplateViewModel>)?
      .FirstOrDefault(f => f.Field == ((RadGridView)sender).SelectedItem);
  }

  /// <summary>
  /// The new order is 5 more than the highest DisplayOrder, or 5 when none reaches 5. Example: with
  /// orders 5, 10 and 20, newOrder becomes 10, then 15, then 25.
  /// </summary>
  private void AddField_OnClick(object sender, EventArgs e)
  {
    if (SurveySharedConfig is null) return;

    var newOrder = 5;

    foreach (var f in SurveySharedConfig.DisplayFields)
    {
      if (f.DisplayOrder >= newOrder)
        newOrder = f.DisplayOrder + 5;
    }

    var newDisplayField =
      new SurveyDisplayField { DisplayOrder = newOrder, };

    // The field goes into the config and, as a wrapper sharing the layout list, into the drag-drop
    // list, so both views show it. Without DragDropDisplayFields, only the config receives it.
    SurveySharedConfig.DisplayFields.Add(newDisplayField);

    DisplayFields?.Refresh();

    if (DragDropDisplayFields?.SourceCollection is IList<SurveyFieldTemplateViewModel> list)
    {
      list.Add(
        new SurveyFieldTemplateViewModel(newDisplayField)
        {
          ParentCollection = list
        });
    }

    DragDropDisplayFields?.Refresh();
  }

  /// <summary>
  /// A view over the wrapper list. Other methods reach that list by casting its SourceCollection to
  /// IList&lt;SurveyFieldTemplateViewModel&gt;.
  /// </summary>
  public static readonly DependencyProperty DragDropDisplayFieldsProperty =
    DependencyProperty.Register(
      nameof(DragDropDisplayFields),
      typeof(ICollectionView),
      typeof(PortalForms)
    );

  public ICollectionView DragDropDisplayFields
  {
    get => (ICollectionView)GetValue(DragDropDisplayFieldsProperty);
    set => SetValue(DragDropDisplayFieldsProperty, value);
  }

  private void UserControl_DataContextChanged(object sender,
    DependencyPropertyChangedEventArgs e)
  {
    // Accepts either a config or an AdministrationViewModel; a null DataContext clears the config,
    // so the editors are emptied before the next survey arrives. Any other DataContext leaves the
    // current config in place.
    if (DataContext is SurveySharedConfig surveyConfig)
      SurveySharedConfig = surveyConfig;
    else if (DataContext is AdministrationViewModel admin)
      SurveySharedConfig = admin.SurveyConfig;
    else if (DataContext == null)
      SurveySharedConfig = null;
  }


  private void ComboBox_MouseMove(object sender, MouseEventArgs e)
  {
    // Disable drag and drop on the combobox when mouse is draged over it
    if (e.LeftButton == MouseButtonState.Pressed)
      DragDropManager.SetAllowCapturedDrag(DisplayFieldItems, false);
  }

  /// <summary>
  /// Re-enables captured dragging on every press, undoing ComboBox_MouseMove. It also selects the
  /// pressed item, so one press both selects and can start a drag.
  /// </summary>
  private void ListViewItem_PreviewMouseLeftButtonDown(object sender,
    MouseButtonEventArgs e)
  {
    DragDropManager.SetAllowCapturedDrag(DisplayFieldItems, true);

    if (sender is ListViewItem { IsSelected: false } listItem)
      listItem.IsSelected = true;
  }

  /// <summary>
  /// The callback ignores null, so clearing the selection leaves the config's SelectedDisplayField
  /// as it was.
  /// </summary>
  public static readonly DependencyProperty SelectedSurveyFieldProperty =
    DependencyProperty.Register(nameof(SelectedSurveyField),
      typeof(SurveyFieldTemplateViewModel),
      typeof(PortalForms),
      new PropertyMetadata(null,
        (d, e) =>
        {
          if (d is not PortalForms view) return;

          if (e.NewValue is not SurveyFieldTemplateViewModel vm) return;

          // When selection is changed from the Display Fields tab, update sync.
          view.SurveySharedConfig.SelectedDisplayField = vm.Field;
        }));

  public SurveyFieldTemplateViewModel SelectedSurveyField
  {
    get => (SurveyFieldTemplateViewModel)GetValue(SelectedSurveyFieldProperty);
    set => SetValue(SelectedSurveyFieldProperty, value);
  }
}
