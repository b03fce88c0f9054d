using System.Collections.Generic;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Extensions;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Contacts;

/// <summary>
/// A contact as the contact details view shows and saves it: the grid row plus the item
/// members every module record has. Field-level presence is tracked in FieldStatus.
/// </summary>
[JsonConverter(typeof(JsonFieldStatusConvertor))]
public class ContactDetails : ContactsList, IHasItemName, IHasFieldStatus
{
    #region Properties

    public int ProjectId { get; set; }
    public int ModuleId { get; set; }
    public int? LegacyId { get; set; }
    public string Title { get; set; }
    public string ItemName { get; set; }
    public string Process { get; set; }
    public string SubProcess { get; set; }
    public int ProcessId { get; set; }
    public int? SubProcessId { get; set; }
    public int? ProcessStatusId { get; set; }
    public string ProcessStatus { get; set; }
    public int CustomDataId { get; set; }
    public string RandomKey { get; set; }
    public bool IsLocked { get; set; }
    public bool IsArchived { get; set; }
    public bool IsDeleted { get; set; }
    public bool HasUpdates { get; set; }
    public string ImportReference { get; set; }

    public Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }

    public ContactDetails()
    {
        FieldStatus = new Dictionary<string, FieldDeserializationStatus>();
    }

    /// <summary>
    /// The new item gets a fresh reference and this record keeps the same one, so an import result
    /// can be matched back to its source row.
    /// </summary>
    public NewContact GetNewItem()
    {
        var newItem = new NewContact(this);
        ImportReference = newItem.ImportReference;
        return newItem;
    }

    #endregion
}
