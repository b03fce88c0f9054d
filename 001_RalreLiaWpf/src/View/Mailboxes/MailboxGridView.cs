using CommunityToolkit.Mvvm.DependencyInjection;
using RalreLia.Shared.Enum;
using RalreLia.Wpf.ViewModel.Mailboxes;

namespace RalreLia.Wpf.View.Mailboxes;

/// <summary>
/// The mailboxes grid page that the main menu opens.
/// </summary>
public class MailboxGridView : ModuleGridView
{
    public MailboxGridView() : base(ModuleType.Mailboxes, Ioc.Default.GetService<MailboxGridViewModel>(), new MailboxDetailsView(false))
    {
    }
}
