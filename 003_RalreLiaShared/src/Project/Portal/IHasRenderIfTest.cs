/*
 * Exposes a read-only test string that decides whether an element renders.
 */
namespace RalreLia.Shared.Project.Portal;

public interface IHasRenderIfTest
{
    string RenderIfTest { get; }
}
