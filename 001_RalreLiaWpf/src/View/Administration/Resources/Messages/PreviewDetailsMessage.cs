using RalreLia.Shared.Enum;

namespace RalreLia.Wpf.View.Administration.Resources.Messages;

/// <summary>
/// Asks the details admin page of the module to show its details preview.
/// </summary>
public class PreviewDetailsMessage
{
    public ModuleType Module { get; }

    public PreviewDetailsMessage(ModuleType module)
    {
        Module = module;
    }
}
