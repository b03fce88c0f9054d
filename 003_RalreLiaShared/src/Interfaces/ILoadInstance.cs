/*
 * A single method taking an instance id; what loading does is left to implementers.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface ILoadInstance
    {
        void GetInstance(int newInstanceId);
    }
}
