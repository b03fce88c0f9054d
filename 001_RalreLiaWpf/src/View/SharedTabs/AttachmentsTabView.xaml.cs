using System.Windows.Controls;

namespace RalreLia.Wpf.View.SharedTabs;

/// <summary>
/// The attachments of the item in a details screen, with add, reload, download and remove.
/// </summary>
public partial class AttachmentsTabView : UserControl
{
    public AttachmentsTabView()
    {
        InitializeComponent();
    }
}
