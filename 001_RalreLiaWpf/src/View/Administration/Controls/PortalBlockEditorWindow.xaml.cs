/*
 * Hosts a dialog for editing one portal block in a syntax editor, backed by the API client passed
 * to the constructor. Init writes the help text, picks a syntax tagger from the block type and
 * starts an asynchronous load that either creates a new block or fetches an existing one, then
 * copies its content into the editor. Save checks the label, copies the editor text back into the
 * block, stores it through the API, records the returned id and closes with DialogResult true.
 * Delete asks for confirmation, calls the API, broadcasts the response through the messenger and
 * also closes with true.
 */
using RalreLia.Api;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using RalreLia.Shared;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Project;
using RalreLia.Shared.Project.Portal;
using RalreLia.Wpf;
using RalreLia.Wpf.Assets.Controls;
using RalreLia.Wpf.Extensions;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.SyntaxEditor.Taggers;
using Telerik.Windows.SyntaxEditor.Core;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace RalreLia.Wpf.View.Administration.Controls
{
    public partial class PortalBlockEditorWindow : ProjectWindowBase, INotifyPropertyChanged
    {
        #region Vars and Setup
        private PortalBlock _block;
        /// <summary>
        /// Raises PropertyChanged only when the new value differs by Equals, so bindings refresh
        /// once per real change.
        /// </summary>
        public PortalBlock Block { get => _block; set { if (Equals(value, _block)) return; _block = value; OnPropertyChanged(); } }
        private readonly Api.Api _api;
        public PortalBlockEditorWindow(Api.Api api)
        {
            InitializeComponent();
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            DialogResult = false;
            _api = api;
        }

        /// <summary>
        /// The load is started without awaiting, so Init returns before Block is set and before the
        /// editor holds the block's content.
        /// </summary>
        public void Init(int? blockId, PortalBlockTypes blockType, string helpArea)
        {
            DialogResult = false;

            EditorHelpArea.Text = ""; // clear out
            EditorHelpArea.Text = helpArea;

            // JavaScript blocks get syntax coloring, and every other type, CSS included, gets
            // XML-style folding regions.
            if (blockType == PortalBlockTypes.Js) Editor.TaggersRegistry.RegisterTagger<ClassificationTag>(new JavaScriptTagger(Editor));
            else Editor.TaggersRegistry.RegisterTagger<FoldingRegionTag>(new XmlFoldingTagger((ITextDocumentEditor)this.Editor));

            GetBlock(blockId, blockType).FireAndForgetSafeAsync();
        }

        private bool _showMarkdownOption = true;
        public bool ShowMarkdownOption { get => _showMarkdownOption; set { if (value == _showMarkdownOption) return; _showMarkdownOption = value; OnPropertyChanged(); } }

        /// <summary>
        /// A null or zero id means a new block of the given type, and a fetch that returns null
        /// also falls back to a new block, so Block is never null once this finishes.
        /// </summary>
        private async Task GetBlock(int? blockId, PortalBlockTypes blockType)
        {
            ShowMarkdownOption = true;

            // CSS and JavaScript blocks hide the markdown option. Every other type shows it.
            if (blockType is PortalBlockTypes.Css or PortalBlockTypes.Js)
                ShowMarkdownOption = false;


            // New Block
            if (blockId is null or 0)
            {
                Block = new PortalBlock(blockType);
            }
            else
            {
                var block = await _api.Project.Portal.GetPortalBlockAsync(blockId.Value);
                Block = block ?? new PortalBlock(blockType);
            }
            SetContent(Block.ContentBlock);


        }

        /// <summary>
        /// After a save this returns the id from the server response, which lets the caller read a
        /// new block's id once the dialog closes.
        /// </summary>
        public int GetBlockId()
        {
            return Block.BlockId;
        }
        #endregion

        #region Save/Delete/Cancel
        /// <summary>
        /// A blank or whitespace-only label stops the save, shows the message in StatusMsg and
        /// leaves the window open.
        /// </summary>
        private void Save_Click(object sender, EventArgs e)
        {
            StatusMsg.Text = "";
            if (string.IsNullOrWhiteSpace(Block.Label))
            {
                StatusMsg.Text = "Label can not be blank";
                return;
            }

            Save().FireAndForgetSafeAsync();
        }

        private async Task Save()
        {
            // The editor keeps its own document, so its trimmed text must be copied into the block
            // before it is sent.
            Block.ContentBlock = GetContent();
            var response = await _api.Project.Portal.SavePortalBlockAsync(Block);
            // Set for new and existing blocks alike, replacing the zero id of a new block with the
            // one the server assigned.
            Block.BlockId = response.InstanceId; // always
            DialogResult = true;
            Close();
        }


        private void Delete_Click(object sender, EventArgs e)
        {
            var response = ConfirmWindow.ShowDelete("Confirm Delete '" + Block.Label + "'", "Confirm Delete '" + Block.Label + "'. Note this will remove the Block from all Wrappers that use it.", "Delete");
            if (response == false) return;

            Delete().FireAndForgetSafeAsync();
        }

        private async Task Delete()
        {
            var response = await _api.Project.Portal.DeletePortalBlockAsync(Block.BlockId);
            // Any recipient registered on the default messenger for this response type is notified
            // of the delete.
            WeakReferenceMessenger.Default.Send(response);
            DialogResult = true;
            Close();
        }

        private void Cancel_Click(object? sender, EventArgs e)
        {
            DialogResult = false;
            Close();
        }
        #endregion

        #region Editor Content
        /// <summary>
        /// Reads the text of the document's current snapshot and trims it through TrimSafe.
        /// </summary>
        public string GetContent()
        {
            return Editor.Document.CurrentSnapshot.GetText().TrimSafe();
        }

        /// <summary>
        /// Replaces the whole document instead of editing the existing one.
        /// </summary>
        public void SetContent(string content)
        {
            Editor.Document = new TextDocument(content);
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion



    }
}
