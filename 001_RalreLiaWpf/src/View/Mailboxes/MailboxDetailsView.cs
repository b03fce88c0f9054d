using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Mailboxes;

/// <summary>
/// Details of one mailbox item, in a grid page tab or a window of its own.
/// </summary>
public class MailboxDetailsView : ModuleDetailsView
{
    public MailboxDetailsView() : this(true)
    {
    }

    /// <param name="showTitleBox">False in a grid page tab, whose header already names the item.</param>
    public MailboxDetailsView(bool showTitleBox) : base(ModuleType.Mailboxes, showTitleBox)
    {
    }
}
