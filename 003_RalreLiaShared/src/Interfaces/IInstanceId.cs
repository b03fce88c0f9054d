
/*
 * Exposes one settable integer InstanceId for any type that carries it.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IInstanceId
    {
        int InstanceId { get; set; }
    }
}
