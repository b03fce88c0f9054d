/*
 * Grid view model for MailMigrationsList rows under ModuleType.Mailboxes. It creates a
 * MailboxDetailsViewModel to serve as its details pane.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Wpf.ViewModel.BaseViewModel;

namespace RalreLia.Wpf.ViewModel.Mailboxes;

public class MailboxGridViewModel : GridObservableObject<MailMigrationsList, MailboxDetailsViewModel>
{
    public MailboxGridViewModel() : base(ModuleType.Mailboxes)
    {
        // In the designer the constructor stops here, so no commands are wired and
        // DetailsViewModel is not assigned.
        if (Extensions.DesignMode.IsInDesignMode)
            return;
        WireCommands();
        DetailsViewModel = new MailboxDetailsViewModel();
    }

    private void WireCommands()
    {
    }
}
