/*
 * Exposes a MailboxDetails record through DetailsViewModelBase, tagged with ModuleType.Mailboxes.
 * One constructor loads a record by id through GetInstance, and the other leaves the record
 * unloaded.
 */
using RalreLia.Shared.Enum;
using RalreLia.Shared.Modules.Mailboxes;
using RalreLia.Wpf.Interfaces;
using RalreLia.Wpf.ViewModel.BaseViewModel;

namespace RalreLia.Wpf.ViewModel.Mailboxes;

public class MailboxDetailsViewModel : DetailsViewModelBase<MailboxDetails>, IInFocusTabChanged
{
    #region Constructors

    /// <summary>
    /// Commands are wired first, then the record for instanceId is loaded through the base class.
    /// </summary>
    public MailboxDetailsViewModel(int instanceId) : base(ModuleType.Mailboxes)
    {
        WireCommands();
        GetInstance(instanceId);
    }

    /// <summary>
    /// Builds the view model with no record loaded. MailboxGridViewModel uses this constructor for
    /// its details pane.
    /// </summary>
    public MailboxDetailsViewModel() : base(ModuleType.Mailboxes)
    {
        WireCommands();
    }

    #endregion

    #region Implementation

    public void InFocusTabChanged()
    {
    }

    #endregion

    #region  Methods

    private void WireCommands()
    {
    }

    #endregion
}
