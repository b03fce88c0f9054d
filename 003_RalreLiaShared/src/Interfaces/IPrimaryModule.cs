/*
 * A read-only Id plus get and set methods for custom data, process and sub-process ids.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IPrimaryModule
    {
        public int Id { get; }

        public int GetCustomDataId();
        void SetCustomDataId(int id);
        /// <summary>
        /// The process getter returns a nullable value, yet SetProcessId takes a plain int; only
        /// SetSubProcessId accepts null.
        /// </summary>
        public int? GetProcessId();
        public int? GetSubProcessId();
        public void SetProcessId(int pId);
        public void SetSubProcessId(int? spId);
    }
}
