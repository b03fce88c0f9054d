using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.Project.Messages;

/// <summary>
/// Messages from the administration toolbar to the open custom form editor (CustomFormAdmin).
/// Each names the module and the custom form it is meant for.
/// </summary>
public static class CustomFormAdminCmds
{
    public class Save
    {
        public ModuleType Module { get; }
        public int CustomFormId { get; }

        public Save(ModuleType module, int customFormId)
        {
            Module = module;
            CustomFormId = customFormId;
        }
    }

    public class Reload
    {
        public ModuleType Module { get; }
        public int CustomFormId { get; }

        public Reload(ModuleType module, int customFormId)
        {
            Module = module;
            CustomFormId = customFormId;
        }
    }

    public class Preview
    {
        public ModuleType Module { get; }
        public int CustomFormId { get; }

        public Preview(ModuleType module, int customFormId)
        {
            Module = module;
            CustomFormId = customFormId;
        }
    }
}
