/*
 * One parameterless Trim method; what gets trimmed is up to each implementer.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface ITrim
    {
        void Trim();
    }
}
