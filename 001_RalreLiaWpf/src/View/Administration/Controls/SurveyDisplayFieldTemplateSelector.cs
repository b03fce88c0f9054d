using System.Windows;
using System.Windows.Controls;

namespace RalreLia.Wpf.View.Administration.Controls;

/// <summary>
/// Picks the template a survey layout field is drawn with; PortalForms also uses it for the drag
/// visual of a field moved within the layout.
/// </summary>
public class SurveyDisplayFieldTemplateSelector : DataTemplateSelector
{
    public DataTemplate? Template { get; set; }

    public override DataTemplate? SelectTemplate(object item, DependencyObject container)
    {
        return Template;
    }
}
