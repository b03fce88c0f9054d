/*
 * A WPF control that edits a test type configuration through eight syntax editors: five email
 * templates with XML highlighting, an on-submit script with C# highlighting, and custom JS and
 * CSS, both with the JavaScript tagger. Setting TestTypeConfig empties every editor while
 * _clearingEditors is raised, then loads the new config's texts. DocumentContentChanged writes
 * each later edit back into the bound config, choosing the target property by the editor's Name.
 * Grid handlers commit edits, mark edited rows as updated, and append display fields whose order
 * stays above every existing one.
 */
using System;
using RalreLia.Shared.Interfaces;
using RalreLia.Shared.Project.Surveys;
using RalreLia.Shared.Project.Testing;
using RalreLia.Wpf.Extensions;
using RalreLia.Wpf.Project.CustomForms;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class TestTypeAdmin : UserControl
{
    /// <summary>
    /// Runs on each change of TestTypeConfig. All editors are emptied first, so text from the
    /// previous config never remains; each text is then inserted at offset 0 of the now-empty
    /// document.
    /// </summary>
    private static void TestTypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TestTypeAdmin uc)
            return;
        
        // DocumentContentChanged skips while this is true. Inside the callback the property
        // already returns the new config, so writing the deletions back would set, for example,
        // its RequestEmailContent to empty before it is read below.
        uc._clearingEditors = true;
        uc.RequestEmailEditor.Document.Delete(uc.RequestEmailEditor.Document.CurrentSnapshot.Span);
        uc.ReminderEmailEditor.Document.Delete(uc.ReminderEmailEditor.Document.CurrentSnapshot.Span);
        uc.CompleteEmailEditor.Document.Delete(uc.CompleteEmailEditor.Document.CurrentSnapshot.Span);
        uc.UpdateEmailEditor.Document.Delete(uc.UpdateEmailEditor.Document.CurrentSnapshot.Span);
        uc.CancelEmailEditor.Document.Delete(uc.CancelEmailEditor.Document.CurrentSnapshot.Span);
        
        uc.OnSubmitScriptEditor.Document.Delete(uc.OnSubmitScriptEditor.Document.CurrentSnapshot.Span);
        uc.CustomJsEditor.Document.Delete(uc.CustomJsEditor.Document.CurrentSnapshot.Span);
        uc.CustomCssEditor.Document.Delete(uc.CustomCssEditor.Document.CurrentSnapshot.Span);
        uc._clearingEditors = false;
        
        // When the new value is null or not a TestTypeConfig, the editors stay empty. A null text
        // field loads as an empty editor.
        if(e.NewValue is not TestTypeConfig tt)
            return;

        uc.RequestEmailEditor.Document.Insert(0, tt.RequestEmailContent ?? "");
        uc.ReminderEmailEditor.Document.Insert(0, tt.ReminderEmailContent ?? "");
        uc.CompleteEmailEditor.Document.Insert(0, tt.CompleteEmailContent ?? "");
        uc.UpdateEmailEditor.Document.Insert(0, tt.UpdateEmailContent ?? "");
        uc.CancelEmailEditor.Document.Insert(0, tt.CancelEmailContent ?? "");
        
        uc.OnSubmitScriptEditor.Document.Insert(0, tt.OnSubmitScriptContent ?? "");
        uc.CustomJsEditor.Document.Insert(0, tt.CustomJs ?? "");
        uc.CustomCssEditor.Document.Insert(0, tt.CustomCss ?? "");
    }
    
    public TestTypeConfig TestTypeConfig
    {
        get => (TestTypeConfig)GetValue(TestTypeConfigProperty);
        set => SetValue(TestTypeConfigProperty, value);
    }
    public static readonly DependencyProperty TestTypeConfigProperty =
        DependencyProperty.Register(nameof(TestTypeConfig), typeof(TestTypeConfig), typeof(TestTypeAdmin), new PropertyMetadata(null, TestTypeChangedCallback));

    /// <summary>
    /// True only while the change callback empties the editors.
    /// </summary>
    private bool _clearingEditors;

    /// <summary>
    /// Copies an editor's full text after each change into the config property matching its Name.
    /// Names must equal these strings exactly; any other editor is ignored. Nothing is written when
    /// no config is bound.
    /// </summary>
    private void DocumentContentChanged(object? sender, TextContentChangedEventArgs e)
    {
        if (sender is not RadSyntaxEditor editor)
            return;
        
        if (TestTypeConfig is null || _clearingEditors)
            return;

        switch (editor.Name)
        {
            case "RequestEmailEditor":
                TestTypeConfig.RequestEmailContent = e.AfterChangeSnapshot.GetText();
                break;
            case "ReminderEmailEditor":
                TestTypeConfig.ReminderEmailContent = e.AfterChangeSnapshot.GetText();
                break;
            case "CompleteEmailEditor":
                TestTypeConfig.CompleteEmailContent = e.AfterChangeSnapshot.GetText();
                break;
            case "UpdateEmailEditor":
                TestTypeConfig.UpdateEmailContent = e.AfterChangeSnapshot.GetText();
                break;
            case "CancelEmailEditor":
                TestTypeConfig.CancelEmailContent = e.AfterChangeSnapshot.GetText();
                break;
            case "OnSubmitScriptEditor":
                TestTypeConfig.OnSubmitScriptContent = e.AfterChangeSnapshot.GetText();
                break;
            case "CustomJsEditor":
                TestTypeConfig.CustomJs = e.AfterChangeSnapshot.GetText();
                break;
            case "CustomCssEditor":
                TestTypeConfig.CustomCss = e.AfterChangeSnapshot.GetText();
                break;
        }
    }

    public TestTypeAdmin()
    {
        InitializeComponent();
        // The email templates get XML highlighting. The on-submit script gets C# highlighting, and
        // both custom JS and custom CSS use the JavaScript tagger.
        this.RequestEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new XmlTagger((ITextDocumentEditor) this.RequestEmailEditor));
        this.ReminderEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new XmlTagger((ITextDocumentEditor) this.ReminderEmailEditor));
        this.CompleteEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new XmlTagger((ITextDocumentEditor) this.CompleteEmailEditor));
        this.UpdateEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new XmlTagger((ITextDocumentEditor) this.UpdateEmailEditor));
        this.CancelEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new XmlTagger((ITextDocumentEditor) this.CancelEmailEditor));
        
        
        this.OnSubmitScriptEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new CSharpTagger(this.OnSubmitScriptEditor));
        this.CustomJsEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new JavaScriptTagger(this.CustomJsEditor));
        this.CustomCssEditor.TaggersRegistry.RegisterTagger<ClassificationTag>((ITagger<ClassificationTag>) new JavaScriptTagger(this.CustomCssEditor));
    }

    /// <summary>
    /// Commits any pending cell edit when the pointer leaves the grid, so typed values reach the
    /// bound item without the row losing focus.
    /// </summary>
    private void GridView_MouseLeave(object sender, MouseEventArgs e)
    {
        ((RadGridView)sender).CommitEdit();
    }

    /// <summary>
    /// Only the row just edited is flagged, and only if its item implements IHasUpdates.
    /// </summary>
    private void GridView_RowEditEnded(object? sender, GridViewRowEditEndedEventArgs e)
    {
        if (e.NewData is IHasUpdates hasUpdates)
            hasUpdates.HasUpdates = true;
    }
    
    private void SurveyFieldsGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
    {
        ((RadGridView)sender).ScrollToSelectedItem();
    }

    /// <summary>
    /// Works on DataContext, not on the TestTypeConfig property, and does nothing unless
    /// DataContext is a TestTypeConfig.
    /// </summary>
    private void AddField_OnClick(object sender, EventArgs e)
    {
        if(DataContext is not TestTypeConfig sc)
            return;

        // Because next only grows and is raised past every order at or above it, the result always
        // exceeds every existing order. For example, orders 5, 10 and 12 give 10, then 15, and 12
        // leaves it at 15. An empty list gives 5.
        var next = 5;
        foreach (var f in sc.DisplayFields)
        {
            if (f.DisplayOrder >= next)
                next = f.DisplayOrder + 5;
        }
        sc.DisplayFields.Add(new SurveyDisplayField { DisplayOrder = next });
        // The list raises no change of its own, so the grid's view over it is refreshed.
        CollectionViewSource.GetDefaultView(sc.DisplayFields).Refresh();
    }
    
    /// <summary>
    /// Focusing an options box selects the grid row whose CustomFieldReadExt owns it, so the
    /// selection follows the cell being typed in. Any exception from the lookup is discarded, and
    /// focus proceeds.
    /// </summary>
    private void Options_OnGotFocus(object sender, RoutedEventArgs e)
    {
        try
        {
            var ex = sender as RadWatermarkTextBox;
            if(ex?.DataContext is CustomFieldReadExt pr)
                ex.GetVisualParent<RadGridView>().SelectedItem = pr;
        }
        catch { }
    }
}
