/*
 * A WPF user control that edits an HTML or XML setting string in a Telerik syntax editor with XML
 * highlighting and folding. The SettingValue dependency property and the editor text are synced
 * both ways. When the property changes, the editor reloads only if its text differs. The
 * document-content-changed handler writes the full editor text back to SettingValue. A checkbox
 * handler switches the editor between two heights, and another handler opens the find dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.SyntaxEditor.Core;
using Telerik.Windows.SyntaxEditor.Core.Tagging;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
///     Interaction logic for HtmlSetting.xaml
/// </summary>
public partial class HtmlSetting : UserControl
{
    #region SettingValue Dependency Property

    /// <summary>
    /// Defaults to null; every change runs SettingValueChangedCallback, which pushes the new text
    /// into the editor.
    /// </summary>
    public static readonly DependencyProperty SettingValueProperty =
        DependencyProperty.Register(
            nameof(SettingValue),
            typeof(string),
            typeof(HtmlSetting),
            new PropertyMetadata(null, SettingValueChangedCallback));

    private static void SettingValueChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var userControl = (HtmlSetting)d;
        // Null is treated as empty text, so setting SettingValue to null clears the editor.
        var newContent = (string?)e.NewValue ?? "";

        var currentContent = userControl.Editor.Document.CurrentSnapshot.GetText();
        // This check breaks the loop between property and editor. An edit writes SettingValue,
        // which runs this callback with text equal to the editor's, so no reload happens. Without
        // the check, each keystroke would delete and reinsert the whole document.
        if (newContent != currentContent)
        {
            userControl.LoadContent(newContent);
        }
    }

    public string? SettingValue
    {
        get => (string?)GetValue(SettingValueProperty);
        set => SetValue(SettingValueProperty, value);
    }

    #endregion

    #region SettingLabel Dependency Property

    public static readonly DependencyProperty SettingLabelProperty =
        DependencyProperty.Register(
            nameof(SettingLabel),
            typeof(string),
            typeof(HtmlSetting),
            new PropertyMetadata(null));

    public string? SettingLabel
    {
        get => (string?)GetValue(SettingLabelProperty);
        set => SetValue(SettingLabelProperty, value);
    }

    #endregion

    #region SettingToolTip Dependency Property

    public static readonly DependencyProperty SettingToolTipProperty =
        DependencyProperty.Register(
            nameof(SettingToolTip),
            typeof(string),
            typeof(HtmlSetting),
            new PropertyMetadata(null));

    public string? SettingToolTip
    {
        get => (string?)GetValue(SettingToolTipProperty);
        set => SetValue(SettingToolTipProperty, value);
    }

    #endregion

    #region EnableLargeView Dependency Property

    /// <summary>
    /// Defaults to false, so the property starts unset until a binding or caller sets it.
    /// </summary>
    public static readonly DependencyProperty EnableLargeViewProperty =
        DependencyProperty.Register(
            nameof(EnableLargeView),
            typeof(bool),
            typeof(HtmlSetting),
            new PropertyMetadata(false));

    public bool EnableLargeView
    {
        get => (bool)GetValue(EnableLargeViewProperty);
        set => SetValue(EnableLargeViewProperty, value);
    }

    #endregion

    /// <summary>
    /// These fields hold the classification and folding taggers that SetXmlFolding registers with
    /// the editor.
    /// </summary>
    private TaggerBase<ClassificationTag>? currentLanguageTagger;
    private FoldingTaggerBase? foldingTagger;

    /// <summary>
    /// Reads the whole text of the document's current snapshot, with no trimming.
    /// </summary>
    public string GetContent()
    {
        var text = Editor.Document.CurrentSnapshot.GetText();
        return text;
    }

    /// <summary>
    /// Replaces the full document by deleting the snapshot's whole span and then inserting at
    /// offset 0.
    /// </summary>
    public void LoadContent(string content)
    {
        // Clear existing content
        Editor.Document.Delete(Editor.Document.CurrentSnapshot.Span);
        Editor.Document.Insert(0, content ?? "");
    }

    public HtmlSetting()
    {
        // InitializeComponent must run first, because Editor and the other named elements are
        // created from the XAML.
        InitializeComponent();
        Editor.TaggersRegistry.RegisterTagger(new XmlFoldingTagger(Editor));
        currentLanguageTagger = new XmlTagger(Editor);
        AddXmlFormatDefinitions();
        SetXmlFolding();
    }

    #region HTML/XML Syntax Setup

    private void Editor_OnDocumentContentChanged(object sender, Telerik.Windows.SyntaxEditor.Core.Text.TextContentChangedEventArgs e)
    {
        // Copies the complete text into SettingValue so bound data sees every edit. The changed
        // callback then finds equal text and skips reloading.
        var updatedFilterSql = GetContent();
        SettingValue = updatedFilterSql;
    }

    private void SetXmlFolding()
    {
        currentLanguageTagger = new XmlTagger(Editor);
        foldingTagger = new XmlFoldingTagger(Editor);
        // The folding tagger is registered before the XML classification tagger.
        Editor.TaggersRegistry.RegisterTagger(foldingTagger);
        if (currentLanguageTagger != null)
            Editor.TaggersRegistry.RegisterTagger(currentLanguageTagger);
    }

    private void AddXmlFormatDefinitions()
    {
        // Each AddLast pairs an XML classification type with its format definition from the
        // helper. This gives the XmlTagger's tags their colors.
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlAttribute, XmlSyntaxHighlightingHelper.XmlAttributeFormatDefinition);
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlElement, XmlSyntaxHighlightingHelper.XmlElementFormatDefinition);
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlContent, XmlSyntaxHighlightingHelper.XmlContentFormatDefinition);
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlString, XmlSyntaxHighlightingHelper.XmlStringFormatDefinition);
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlTag, XmlSyntaxHighlightingHelper.XmlTagFormatDefinition);
        Editor.TextFormatDefinitions.AddLast(XmlSyntaxHighlightingHelper.XmlComment, XmlSyntaxHighlightingHelper.XmlCommentFormatDefinition);
    }

    private void LargeView_CheckedChanged(object sender, RoutedEventArgs e)
    {
        // A checked box gives a height of 800. Unchecked or indeterminate (null) falls back to
        // false through GetValueOrDefault and gives 200.
        Editor.Height = LargeViewCheckBox.IsChecked.GetValueOrDefault() ? 800 : 200;
    }

    private void ShowFinder(object sender, EventArgs e)
    {
        // Opens the editor's find dialog with an empty search text.
        Editor.OpenFindDialog("");
    }

    #endregion
}
