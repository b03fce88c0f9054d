/*
 * Gives a module a settable Crud object typed by its details and new-item types.
 */
using RalreLia.Api.Modules.Shared;

namespace RalreLia.Api.Interfaces
{
    public interface IApiModule<TDetails, TView, TNewItem>
    {
        Crud<TDetails, TNewItem> Crud { get; set; }
    }
}
