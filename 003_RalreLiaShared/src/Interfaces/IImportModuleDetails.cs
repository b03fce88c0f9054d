/*
 * Contract for an imported item's outcome: success, new and duplicate flags, a reference and
 * message, plus id assignment, tidying, lookups and required-field checks.
 */
namespace RalreLia.Shared.Interfaces
{
    public interface IImportModuleDetails
    {
        bool IsSuccess { get; set; }
        bool IsNewCreated { get; set; }
        bool IsDuplicate { get; set; }
        string ImportReference { get; set; }
        string StatusMsg { get; set; }

        void SetId(int id);
        void Tidy();

        string GetLookup(string key);
        bool RequiredFieldCheck();
    }
}
