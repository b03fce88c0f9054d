/*
 * Exposes a read-only Links object for types that carry links.
 */
using RalreLia.Api.Modules.Shared;

namespace RalreLia.Api.Interfaces
{
    public interface IApiLinks
    {
        Links Links { get; }
    }
}
