/*
 * Wraps an email page around a single master table. The default constructor centres that table
 * through Init, and the model constructor rebuilds it from a stored Page. ApplyDefaultTemplate
 * appends five starter rows of widgets. GetModel turns the current table back into a serializable
 * Page.
 */
using RalreLia.Shared.Project.EmailBuilder.EmailElements;
using RalreLia.Shared.Project.EmailBuilder.EmailWidgets;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.ElementStyles;
using RalreLia.Wpf.Project.EmailBuilder.ViewModels.Widgets;

namespace RalreLia.Wpf.Project.EmailBuilder.ViewModels.EmailTable;

/// <summary>
/// ViewModel that represents the page for an Email.
/// This page contains a one Cell Table that represents the 'Masterpage' of the Email.
/// The MasterTable can be customised to look like the users requirements.
/// Adding in the Page element opens up the possibility for Emails to use 'headers' in the future. 
/// </summary>
public class EmailPageViewModel : ElementViewModelBase<Page>
{
    /// <summary>
    /// Created by the initializer so that Init, called from the default constructor, always has a
    /// table to style. The model constructor may still reassign it because a get-only auto-property
    /// is writable inside constructors.
    /// </summary>
    public EmailMasterTableViewModel MasterTable { get; } = new();

    public EmailPageViewModel()
    {
        Init();
    }
    
    /// <summary>
    /// Chains to this() first, so Init centres the initially created table before MasterTable is
    /// replaced by one built from model.MasterTable.
    /// </summary>
    public EmailPageViewModel(Page model): this()
    {
        MasterTable = new EmailMasterTableViewModel(model.MasterTable);
    }
    
    /// <summary>
    /// Add a box with title, paragraph, button, divider and name inside it.
    /// </summary>
    internal void ApplyDefaultTemplate()
    {
        // rowIndex points at the row just appended, which assumes the table starts empty. If rows
        // already exist, Rows[rowIndex] would address an older row instead.
        var rowIndex = 0;
        
        // Two-cell row: the arguments 4 and 2 are doubled to widths 8 and 4, which already sum to
        // the row total of 12. The title sits in the wider left cell.
        MasterTable.Table.Rows.Add(TableRowViewModel.NewTableRowViewModel(4, 2));
        // The factory returns the widget base type, so the lines below cast to reach type-specific
        // members such as Text and Style.
        MasterTable.Table.Rows[rowIndex].Cells[0].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Title);
        ((TitleWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Text = "RalreLia";
        ((TitleWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontFamily = Shared.Project.EmailBuilder.Enums.FontFamilies.Arial;
        ((TitleWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontWeight = Shared.Project.EmailBuilder.Enums.FontWeights.Regular;
        // The second cell of the first row takes an image widget.
        MasterTable.Table.Rows[rowIndex].Cells[1].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Image);
        ((ImageWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[1].Content).ImgUrl = "https://www.emailbuilder.example/wp-content/uploads/2021/11/Logo.png";
        rowIndex++;
        
        // With one visible cell, the row's width balancing gives that cell the full 12.
        MasterTable.Table.Rows.Add(TableRowViewModel.NewTableRowViewModel(1));
        MasterTable.Table.Rows[rowIndex].Cells[0].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Paragraph);
        rowIndex++;
        
        MasterTable.Table.Rows.Add(TableRowViewModel.NewTableRowViewModel(1));
        // The button gets its text, fill colour, font colour and a width value of 60.
        MasterTable.Table.Rows[rowIndex].Cells[0].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Button);
        ((ButtonWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).ButtonText = "Example Action";
        ((ButtonWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.ButtonColor.ColorHex = "#218838";
        ((ButtonWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontColor.ColorHex = "#FFFFFFFF";
        ((ButtonWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.ButtonWidth.IntValue = 60;
        rowIndex++;

        MasterTable.Table.Rows.Add(TableRowViewModel.NewTableRowViewModel(1));
        // Padding here goes on the divider widget's own style.
        MasterTable.Table.Rows[rowIndex].Cells[0].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Divider);
        ((DividerWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.Padding.SetUniform(2);
        rowIndex++;
        
        MasterTable.Table.Rows.Add(TableRowViewModel.NewTableRowViewModel(1));
        MasterTable.Table.Rows[rowIndex].Cells[0].Content = WidgetFactory.NewWidgetViewModel(WidgetFactory.WidgetTypes.Paragraph);
        // This padding is set on the cell style rather than on the widget, unlike the divider
        // above.
        MasterTable.Table.Rows[rowIndex].Cells[0].CellStyle.Padding.SetUniform(2);
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Text =
            $"RalreLia® - 1 Sample Road, Exampletown, AB1 2CD" +
            $"\r\nPowered by RalreLia";
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.TextAlign = System.Windows.TextAlignment.Center;
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontFamily = Shared.Project.EmailBuilder.Enums.FontFamilies.Arial;
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontWeight = Shared.Project.EmailBuilder.Enums.FontWeights.Regular;
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontSize.IntValue = 12;
        ((ParagraphWidgetViewModel)MasterTable.Table.Rows[rowIndex].Cells[0].Content).Style.FontStyle.FontColor.ColorHex = "#999999";
    }
    
    /// <summary>
    /// Initialize the table with the following parameters:
    ///   .Table.Style
    /// </summary>
    private void Init()
    {
        // Centres the master table horizontally. Rows added later inherit this placement from the
        // table style.
        MasterTable.Table.Style.HorizontalAlignment.Alignment = Shared.Project.EmailBuilder.Enums.HorizontalAlignments.Center;
    }

    /// <summary>
    /// Returns the Model (serializable class) that has been constructed from the ViewModel.
    /// </summary>
    public virtual Page GetModel() =>
        new()
        {
            MasterTable = MasterTable.GetModel()
        };
}
