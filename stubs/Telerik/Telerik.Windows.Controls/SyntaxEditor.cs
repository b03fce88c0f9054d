// Stand-in for Telerik UI for WPF, written from this program's calls: RadSyntaxEditor as a
// multi-line TextBox whose text is held by a TextDocument; taggers and format definitions are
// taken but the stand-in draws plain text.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.SyntaxEditor.Core.Editor;
using Telerik.Windows.SyntaxEditor.Core.Tagging;
using Telerik.Windows.SyntaxEditor.Core.Text;

namespace Telerik.Windows.SyntaxEditor.Core.Text
{
    /// <summary>A range of characters.</summary>
    public readonly struct Span
    {
        public Span(int start, int length)
        {
            Start = start;
            Length = length;
        }

        public int Start { get; }

        public int Length { get; }

        public int End => Start + Length;
    }

    /// <summary>The text of a document at one moment.</summary>
    public class TextSnapshot
    {
        private readonly string _text;

        internal TextSnapshot(string text)
        {
            _text = text ?? string.Empty;
        }

        public Span Span => new(0, _text.Length);

        public string GetText() => _text;

        public string GetText(Span span) => _text.Substring(span.Start, span.Length);
    }

    public class TextContentChangedEventArgs : EventArgs
    {
        public TextContentChangedEventArgs(TextSnapshot afterChangeSnapshot)
        {
            AfterChangeSnapshot = afterChangeSnapshot;
        }

        public TextSnapshot AfterChangeSnapshot { get; }
    }

    /// <summary>The text an editor shows; edits raise TextContentChanged.</summary>
    public class TextDocument
    {
        private string _text;

        public TextDocument()
            : this(string.Empty)
        {
        }

        public TextDocument(string text)
        {
            _text = text ?? string.Empty;
        }

        public TextSnapshot CurrentSnapshot => new(_text);

        public event EventHandler<TextContentChangedEventArgs> TextContentChanged;

        public void Insert(int position, string text) => Replace(new Span(position, 0), text);

        public void Delete(Span span) => Replace(span, string.Empty);

        /// <summary>Replaces the span's text; TextContentChanged is raised only when the text changes.</summary>
        public void Replace(Span span, string text)
        {
            var changed = _text.Remove(span.Start, span.Length).Insert(span.Start, text ?? string.Empty);
            if (changed != _text)
            {
                _text = changed;
                TextContentChanged?.Invoke(this, new TextContentChangedEventArgs(CurrentSnapshot));
            }
        }

        internal void SetText(string text) => Replace(new Span(0, _text.Length), text);
    }
}

namespace Telerik.Windows.SyntaxEditor.Core.Editor
{
    /// <summary>An editor of a TextDocument.</summary>
    public interface ITextDocumentEditor
    {
        TextDocument Document { get; }
    }
}

namespace Telerik.Windows.SyntaxEditor.Core.Tagging
{
    public interface ITag
    {
    }

    /// <summary>Marks text as of a classification (keyword, comment...).</summary>
    public class ClassificationTag : ITag
    {
        public ClassificationTag(ClassificationType classificationType)
        {
            ClassificationType = classificationType;
        }

        public ClassificationType ClassificationType { get; }
    }

    /// <summary>Marks a region of text that can be folded.</summary>
    public class FoldingRegionTag : ITag
    {
    }

    /// <summary>A named kind of text, such as an XML attribute.</summary>
    public class ClassificationType
    {
        public ClassificationType(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>Finds tags of one kind in a document.</summary>
    public interface ITagger<T>
        where T : ITag
    {
    }

    /// <summary>The taggers of an editor; the stand-in draws plain text, so it keeps none.</summary>
    public class TaggersRegistry
    {
        /// <summary>
        /// The tagger is dropped here, unlike Telerik's RadSyntaxEditor, where a registered
        /// tagger's tags drive the colouring or folding of the document's text.
        /// </summary>
        public void RegisterTagger<T>(ITagger<T> tagger)
            where T : ITag
        {
        }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.UI
{
    /// <summary>How text of a classification is drawn.</summary>
    public class TextFormatDefinition
    {
        public TextFormatDefinition(Brush foreground)
        {
            Foreground = foreground;
        }

        public TextFormatDefinition(Brush foreground, Brush background, FontWeight? fontWeight, FontStyle? fontStyle)
            : this(foreground)
        {
            Background = background;
            FontWeight = fontWeight;
            FontStyle = fontStyle;
        }

        public Brush Foreground { get; }

        public Brush Background { get; }

        public FontWeight? FontWeight { get; }

        public FontStyle? FontStyle { get; }
    }

    /// <summary>The formats of an editor's classifications; the stand-in draws plain text, so it keeps none.</summary>
    public class TextFormatDefinitionCollection
    {
        /// <summary>
        /// Both arguments are ignored in this stub, whereas in Telerik the definition sets how text
        /// tagged with that classification type is drawn.
        /// </summary>
        public void AddLast(ClassificationType classificationType, TextFormatDefinition formatDefinition)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A code editor: a monospaced multi-line text box whose text lives in Document. Typing and
    /// document edits both raise DocumentContentChanged.
    /// </summary>
    public class RadSyntaxEditor : TextBox, ITextDocumentEditor
    {
        private TextDocument _document;
        private bool _syncing;

        public RadSyntaxEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            TextWrapping = TextWrapping.NoWrap;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            FontFamily = new FontFamily("Consolas, Courier New");
            Document = new TextDocument();
        }

        public TextDocument Document
        {
            get => _document;
            set
            {
                if (_document != null)
                {
                    _document.TextContentChanged -= OnDocumentChanged;
                }

                _document = value ?? new TextDocument();
                _document.TextContentChanged += OnDocumentChanged;
                ShowDocument();
            }
        }

        public TaggersRegistry TaggersRegistry { get; } = new();

        public TextFormatDefinitionCollection TextFormatDefinitions { get; } = new();

        public event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;

        /// <summary>Opens a small find window; each Find selects the next match after the caret.</summary>
        public void OpenFindDialog(string searchText)
        {
            var box = new TextBox { Text = searchText ?? string.Empty, MinWidth = 220, Margin = new Thickness(4) };
            var find = new Button { Content = "Find Next", IsDefault = true, Margin = new Thickness(4), Padding = new Thickness(8, 2, 8, 2) };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(box);
            panel.Children.Add(find);
            var window = new Window
            {
                Title = "Find",
                Content = panel,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.ToolWindow,
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            find.Click += (s, e) => FindNext(box.Text);
            window.Show();
            box.Focus();
        }

        private void FindNext(string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return;
            }

            var start = SelectionStart + SelectionLength;
            var index = Text.IndexOf(searchText, Math.Min(start, Text.Length), StringComparison.CurrentCultureIgnoreCase);
            if (index < 0)
            {
                index = Text.IndexOf(searchText, StringComparison.CurrentCultureIgnoreCase);
            }

            if (index >= 0)
            {
                Select(index, searchText.Length);
                Focus();
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (!_syncing)
            {
                _document.SetText(Text);
            }
        }

        private void OnDocumentChanged(object sender, TextContentChangedEventArgs e)
        {
            ShowDocument();
            DocumentContentChanged?.Invoke(this, e);
        }

        private void ShowDocument()
        {
            var text = _document.CurrentSnapshot.GetText();
            if (Text == text)
            {
                return;
            }

            _syncing = true;
            Text = text;
            _syncing = false;
        }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.Taggers
{
    /// <summary>Base of taggers working on an editor's document.</summary>
    public abstract class TaggerBase<T> : ITagger<T>
        where T : ITag
    {
        protected TaggerBase(ITextDocumentEditor editor)
        {
            Editor = editor;
        }

        public ITextDocumentEditor Editor { get; }
    }

    public abstract class FoldingTaggerBase : TaggerBase<FoldingRegionTag>
    {
        protected FoldingTaggerBase(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }

    public class XmlTagger : Tagging.Taggers.WordTaggerBase
    {
        public XmlTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }

    public class JavaScriptTagger : Tagging.Taggers.WordTaggerBase
    {
        public JavaScriptTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }

    public class XmlFoldingTagger : FoldingTaggerBase
    {
        public XmlFoldingTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }
}

namespace Telerik.Windows.Controls.SyntaxEditor.Tagging.Taggers
{
    /// <summary>Base of taggers that classify words of a language.</summary>
    public abstract class WordTaggerBase : Telerik.Windows.Controls.SyntaxEditor.Taggers.TaggerBase<ClassificationTag>
    {
        protected WordTaggerBase(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }

    public class CSharpTagger : WordTaggerBase
    {
        public CSharpTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }

    public class CSharpFoldingTagger : Telerik.Windows.Controls.SyntaxEditor.Taggers.FoldingTaggerBase
    {
        public CSharpFoldingTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }
    }
}
