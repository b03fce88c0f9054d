/*
 * Edits the text parts of a deploy-unit module config in eight syntax editors: five email
 * templates, a submit script, custom JavaScript and custom CSS. Binding a new config empties every
 * editor and then loads that config's texts into them, while later typing flows back into the
 * config through the shared change handler. A flag set by the property callback and read by that
 * handler keeps the emptying step from being written back. Grid edits are committed when the
 * pointer leaves a grid, and finished cell edits trigger slot validation.
 */
using RalreLia.Shared.Modules.DeploymentUnits;
using RalreLia.Wpf.ViewModel.ScriptEditor;
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace RalreLia.Wpf.View.Administration.Controls;

public partial class DeployUnitModuleSubConfig : UserControl
{
    public DeployUnitModuleConfig DeployUnitModuleConfig
    {
        get => (DeployUnitModuleConfig)GetValue(DeployUnitModuleConfigProperty);
        set => SetValue(DeployUnitModuleConfigProperty, value);
    }


    /// <summary>
    /// Registered with a change callback, so that binding any new config, or null, reloads all
    /// eight editors.
    /// </summary>
    public static readonly DependencyProperty DeployUnitModuleConfigProperty =
        DependencyProperty.Register(nameof(DeployUnitModuleConfig), typeof(DeployUnitModuleConfig),
            typeof(DeployUnitModuleSubConfig), new PropertyMetadata(default(DeployUnitModuleConfig),
                DeployUnitModuleConfigChangedCallback));

    /// <summary>
    /// Set only for the span of the deletions in the change callback; nothing else writes it.
    /// </summary>
    private bool _clearingEditors;

    private static void DeployUnitModuleConfigChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (DeployUnitModuleSubConfig)d;
        // WPF runs this callback after the new value is stored, so the property already returns
        // the new config here; without the flag, a change event raised by these deletions would
        // overwrite the new config's texts with empty strings.
        control._clearingEditors = true;
        // Deleting the full span of the current snapshot empties the editor, whatever it held
        // before.
        control.RequestEmailEditor.Document.Delete(control.RequestEmailEditor.Document.CurrentSnapshot.Span);
        control.ReminderEmailEditor.Document.Delete(control.ReminderEmailEditor.Document.CurrentSnapshot.Span);
        control.CompleteEmailEditor.Document.Delete(control.CompleteEmailEditor.Document.CurrentSnapshot.Span);
        control.UpdateEmailEditor.Document.Delete(control.UpdateEmailEditor.Document.CurrentSnapshot.Span);
        control.CancelEmailEditor.Document.Delete(control.CancelEmailEditor.Document.CurrentSnapshot.Span);
        control.OnSubmitScriptEditor.Document.Delete(control.OnSubmitScriptEditor.Document.CurrentSnapshot.Span);
        control.CustomJsEditor.Document.Delete(control.CustomJsEditor.Document.CurrentSnapshot.Span);
        control.CustomCssEditor.Document.Delete(control.CustomCssEditor.Document.CurrentSnapshot.Span);
        control._clearingEditors = false;

        // Emptying happens before this check, so binding null leaves all eight editors blank.
        if (e.NewValue is not DeployUnitModuleConfig config)
        {
            return;
        }

        // A null text loads as an empty editor; the flag is already false, so any change events
        // from these inserts are not suppressed.
        control.RequestEmailEditor.Document.Insert(0, config.RequestEmailContent ?? "");
        control.ReminderEmailEditor.Document.Insert(0, config.ReminderEmailContent ?? "");
        control.CompleteEmailEditor.Document.Insert(0, config.CompleteEmailContent ?? "");
        control.UpdateEmailEditor.Document.Insert(0, config.UpdateEmailContent ?? "");
        control.CancelEmailEditor.Document.Insert(0, config.CancelEmailContent ?? "");
        control.OnSubmitScriptEditor.Document.Insert(0, config.OnSubmitScriptContent ?? "");
        control.CustomJsEditor.Document.Insert(0, config.CustomJs ?? "");
        control.CustomCssEditor.Document.Insert(0, config.CustomCss ?? "");
    }

    /// <summary>
    /// Writes the whole document text back to the bound config after every change except the
    /// clearing done when a config is bound, so the config always mirrors the editor.
    /// </summary>
    private void DocumentContentChanged(object sender, TextContentChangedEventArgs e)
    {
        if (sender is not RadSyntaxEditor radSyntaxEditor)
            return;

        if (DeployUnitModuleConfig == null || _clearingEditors) return;

        // Editors are told apart by their element name; a sender whose name matches no case
        // changes nothing in the config.
        switch (radSyntaxEditor.Name)
        {
            case "RequestEmailEditor" : DeployUnitModuleConfig.RequestEmailContent  = e.AfterChangeSnapshot.GetText();
                break;
            case nameof(ReminderEmailEditor) : DeployUnitModuleConfig.ReminderEmailContent  = e.AfterChangeSnapshot.GetText();
                break;
            case "CompleteEmailEditor" : DeployUnitModuleConfig.CompleteEmailContent  = e.AfterChangeSnapshot.GetText();
                break;
            case "UpdateEmailEditor" : DeployUnitModuleConfig.UpdateEmailContent  = e.AfterChangeSnapshot.GetText();
                break;
            case "CancelEmailEditor" : DeployUnitModuleConfig.CancelEmailContent  = e.AfterChangeSnapshot.GetText();
                break;
            case "OnSubmitScriptEditor" : DeployUnitModuleConfig.OnSubmitScriptContent  = e.AfterChangeSnapshot.GetText();
                break;
            case "CustomJsEditor" : DeployUnitModuleConfig.CustomJs  = e.AfterChangeSnapshot.GetText();
                break;
            case "CustomCssEditor" : DeployUnitModuleConfig.CustomCss  = e.AfterChangeSnapshot.GetText();  break;
        }
    }

    public DeployUnitModuleSubConfig()
    {
        InitializeComponent();

        // Each editor gets a tagger for colouring: XML for the five email templates, C# for the
        // submit script, and the JavaScript tagger for both the custom JavaScript and custom CSS
        // editors.
        RequestEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new XmlTagger(RequestEmailEditor));
        ReminderEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new XmlTagger(ReminderEmailEditor));
        CompleteEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new XmlTagger(CompleteEmailEditor));
        UpdateEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new XmlTagger(UpdateEmailEditor));
        CancelEmailEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new XmlTagger(CancelEmailEditor));
        OnSubmitScriptEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new CSharpTagger(OnSubmitScriptEditor));
        CustomJsEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new JavaScriptTagger(CustomJsEditor));
        CustomCssEditor.TaggersRegistry.RegisterTagger<ClassificationTag>(new JavaScriptTagger(CustomCssEditor));
    }

    /// <summary>
    /// Commits any open cell edit when the pointer leaves the grid, so the value is written to its
    /// item instead of staying pending.
    /// </summary>
    private void GridView_OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
        ((GridViewDataControl)sender).CommitEdit();
    }

    private void DeployUnitGlobalSlotConfig_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
    {
        // Re-checks the slot settings after each finished cell edit; nothing happens while no
        // config is bound.
        DeployUnitModuleConfig?.ValidateSlotConfig();
    }
}
