using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.EmailBuilder.EmailElementStyles;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;
using WrapperContent = RalreLia.Shared.Project.EmailBuilder.EmailWidgets.WrapperContent;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

/// <summary>
/// ViewModel that represents a table's Cell.  Cells form the child of a Table's row.
///
/// When initialised each cell will be given a blank content which is represented by the Widget.Type Empty.
/// </summary>
public class TableCellViewModel : ElementViewModelBase<TableCell>
{
    /// <summary>
    /// Initializes the Cell with a blank Widget Content
    /// </summary>
    public TableCellViewModel()
    {
        CellStyle = new CellStyleViewModel();
    }
    
    #region Bindable Properties

    /// <summary>
    /// Starts as an empty widget, so Content is not null before Load runs or content is assigned.
    /// </summary>
    private WidgetViewModelBase _content = new EmptyWidgetViewModel();
    /// <summary>
    /// Holds the Content Widget for this cell.
    /// </summary>
    public WidgetViewModelBase Content
    {
        get => _content;
        set => SetProperty(ref _content, value);
    }

    private bool _isSelected;
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }

    public CellStyleViewModel CellStyle { get; set; }

    #endregion

    /// <summary>
    /// Loads all of the properties in the style and the content
    /// </summary>
    /// <param name="style">The style to be loaded</param>
    /// <param name="cellContent">The content to be loaded</param>
    public void Load(TableCellStyle style, EmailWidget cellContent)
    {
        // Loads values into the existing style objects instead of replacing them, so bindings to
        // CellStyle stay attached.
        CellStyle.Padding.Load(style.Padding);
        CellStyle.BackgroundColor.Load(style.BackgroundColor);

        // Any widget type that is not listed here, including null, becomes an empty widget rather
        // than failing.
        Content = cellContent switch
        {
            Spacer spacer => new SpacerWidgetViewModel(spacer),
            Divider divider => new DividerWidgetViewModel(divider),
            Title title => new TitleWidgetViewModel(title),
            Paragraph paragraph => new ParagraphWidgetViewModel(paragraph),
            Button button => new ButtonWidgetViewModel(button),
            Image image => new ImageWidgetViewModel(image),
            WrapperContent wrapperContent => new WrapperContentWidgetViewModel(wrapperContent),
            _ => new EmptyWidgetViewModel(),
        };
    }

    /// <summary>
    /// Returns the Model version of this WidgetViewModel
    /// </summary>
    public virtual TableCell GetModel() =>
        new()
        {
            Style = CellStyle.GetModel(),
            Content = Content.GetModel()
        };
}
