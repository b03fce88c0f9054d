using RalreLia.Wpf.Assets.Controls;
using System;
using System.Windows;
using Telerik.Windows.Controls.SyntaxEditor;
using Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers;
using Telerik.Windows.SyntaxEditor.Core.Tagging;

namespace RalreLia.Wpf.View.Administration.Controls
{
    /// <summary>
    /// Popup for managing a script file.
    /// </summary>
    public partial class RegistryPowerShellScriptsEditorPopup : ProjectWindowBase
    {
        /// <summary>
        /// Creates a new popup.
        /// </summary>
        public RegistryPowerShellScriptsEditorPopup()
        {
            this.InitializeComponent();

            // Classification tags drive the syntax colouring of the script text.
            this.Editor.TaggersRegistry.RegisterTagger<ClassificationTag>(new CSharpTagger(this.Editor));
        }

        /// <summary>
        /// Gets the content of the popup.
        /// </summary>
        public string GetContent()
        {
            return this.Editor.Document.CurrentSnapshot.GetText();
        }

        /// <summary>
        /// Loads the given content into the popup.
        /// </summary>
        public void LoadContent(string content)
        {
            this.DialogResult = false;

            // Deletes the full snapshot span first, so the editor always holds exactly the given
            // text; null content leaves the editor empty.
            this.Editor.Document.Delete(this.Editor.Document.CurrentSnapshot.Span);
            this.Editor.Document.Insert(0, content ?? "");
        }

        /// <summary>
        /// Confirms the popup.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            // Only this path sets the result to true, which callers read as confirmation.
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Cancels the popup.
        /// </summary>
        private void Cancel_Click(object sender, EventArgs e)
        {
            // Closes without setting a true result, so the caller sees the dialog as cancelled.
            this.Close();
        }


    }
}
