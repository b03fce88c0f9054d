/*
 * Extends the import details with a read-only Id, an optional legacy id, process names and an
 * untyped Properties object.
 */
using System.ComponentModel.DataAnnotations;

namespace RalreLia.Shared.Interfaces
{
    public interface INewModuleItem : IImportModuleDetails
    {

        int Id { get; }
        int? LegacyId { get; set; }
        string Process { get; set; }
        string SubProcess { get; set; }
        object Properties { get; set; }

    }
}
