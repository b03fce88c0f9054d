using System.Windows;
using System.Windows.Media;
using Telerik.Windows.Controls.SyntaxEditor.UI;
using Telerik.Windows.SyntaxEditor.Core.Tagging;

namespace RalreLia.Wpf.View.Administration.DictionaryControls;

/// <summary>
///     The kinds of XML text a syntax editor colours, and how each is drawn.
/// </summary>
public static class XmlSyntaxHighlightingHelper
{
    /// <summary>
    /// Each classification has a format definition of matching name below. A tagger marks spans
    /// with the classification, and the matching definition sets how they are drawn.
    /// </summary>
    public static readonly ClassificationType XmlAttribute = new("XmlAttribute");
    public static readonly ClassificationType XmlElement = new("XmlElement");
    public static readonly ClassificationType XmlContent = new("XmlContent");
    public static readonly ClassificationType XmlString = new("XmlString");
    public static readonly ClassificationType XmlTag = new("XmlTag");
    public static readonly ClassificationType XmlComment = new("XmlComment");

    public static TextFormatDefinition XmlAttributeFormatDefinition { get; } = new(Brushes.Red);
    public static TextFormatDefinition XmlElementFormatDefinition { get; } = new(new SolidColorBrush(Color.FromRgb(0xA3, 0x15, 0x15)));
    public static TextFormatDefinition XmlContentFormatDefinition { get; } = new(Brushes.Black);
    public static TextFormatDefinition XmlStringFormatDefinition { get; } = new(Brushes.Blue);
    /// <summary>
    /// Strings and tags share the same blue, so only their classifications tell them apart.
    /// </summary>
    public static TextFormatDefinition XmlTagFormatDefinition { get; } = new(Brushes.Blue);
    /// <summary>
    /// Comments alone are italic. The two nulls leave the other settings at their defaults.
    /// </summary>
    public static TextFormatDefinition XmlCommentFormatDefinition { get; } = new(Brushes.Green, null, null, FontStyles.Italic);
}
