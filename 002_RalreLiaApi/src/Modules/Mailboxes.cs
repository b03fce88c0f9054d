/*
 * Gives the Mailboxes module its filter, CRUD and link helpers on top of the shared ModuleBase
 * helpers. The CRUD helper receives the "Mailboxes" route name and everything shares one
 * ApiClient.
 */
using RalreLia.Api.Interfaces;
using RalreLia.Api.Modules.Shared;
using RalreLia.Api.Modules.Specific;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

public class Mailboxes : ModuleBase, IApiLinks
{
    private const string ApiModuleName = "Mailboxes";

    public Mailboxes(ApiClient apiClient)
        : base(ModuleType.Mailboxes, apiClient)
    {
        // ModuleType and ApiClient come from the base constructor, which has already run by this
        // point.
        Links = new Links(ModuleType, ApiClient);
        Filters = new MailboxFilters(ApiClient);
        Crud = new MailboxesCrud(ApiModuleName, ApiClient);
    }

    #region public properties

    public MailboxFilters Filters { get; set; }

    public MailboxesCrud Crud { get; set; }

    public Links Links { get; set; }

    #endregion

}
