/*
 * Holds the helpers that every module shares, each bound to one module type and one ApiClient.
 * Derived modules call the protected constructor with their own module type, and they add
 * module-specific helpers afterwards.
 */
using RalreLia.Api.Modules.Shared;
using RalreLia.Shared.Enum;

namespace RalreLia.Api.Modules;

public class ModuleBase
{
    public ModuleType ModuleType { get; set; }

    public Blueprints Blueprints { get; set; }
    public History History { get; set; }
    public Surveys Surveys { get; set; }
    public Notes Notes { get; set; }
    public Shared.Defects Defects { get; set; }
    public Shared.Contacts Contacts { get; set; }
    /// <summary>
    /// Shared.Tasks is qualified because, inside this namespace, a bare Tasks resolves to the Tasks
    /// module class.
    /// </summary>
    public Shared.Tasks Tasks { get; set; }
    public CustomForms CustomForms { get; set; }
    public Attachments Attachments { get; set; }
    public Update Update { get; set; }
    public Actions Actions { get; set; }
    public Misc Misc { get; set; }
    public Dependencies Dependencies { get; set; }
    public TestSignOffs TestSignOffs { get; set; }

    public ApiClient ApiClient { get; }

    /// <summary>
    /// ApiClient and ModuleType are assigned first because each helper below receives them.
    /// ModuleType is an enum and is passed by value, so setting the ModuleType property later does
    /// not change the helpers that were already built.
    /// </summary>
    protected ModuleBase(ModuleType moduleType, ApiClient apiClient)
    {
        ApiClient = apiClient;
        ModuleType = moduleType;
        Blueprints = new Blueprints(ModuleType, ApiClient);
        History = new History(ModuleType, ApiClient);
        Surveys = new Surveys(ModuleType, ApiClient);
        Notes = new Notes(ModuleType, ApiClient);
        CustomForms = new CustomForms(ModuleType, ApiClient);
        Attachments = new Attachments(ModuleType, ApiClient);
        Defects = new Shared.Defects(ModuleType, ApiClient);
        Contacts = new Shared.Contacts(ModuleType, ApiClient);
        Tasks = new Shared.Tasks(ModuleType, ApiClient);
        Update = new Update(ModuleType, ApiClient);
        Actions = new Actions(ModuleType, ApiClient);
        Misc = new Misc(ModuleType, ApiClient);
        Dependencies = new Dependencies(ModuleType, ApiClient);
        TestSignOffs = new TestSignOffs(ModuleType, ApiClient);
    }
}
