using System;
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
public class ContactDetails : ContactsList, IHasItemName, IHasFieldStatus, ITrim, IImportModuleDetails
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

    #region Methods

    public void Trim()
    {
        FirstName = FirstName.TrimSafe();
        LastName = LastName.TrimSafe();
        Email = Email.TrimSafe();
        PhoneWork = PhoneWork.TrimSafe();
    }

    #endregion

    #region Interfaces

    public string StatusMsg { get; set; }
    public bool IsSuccess { get; set; }
    public bool IsNewCreated { get; set; }
    public bool IsDuplicate { get; set; }
    public string ImportReference { get; set; }

    /// <summary>
    /// Keys are case-insensitive. Only "id" and "legacyid" are accepted, as for a new contact.
    /// </summary>
    public string GetLookup(string key)
    {
        return key.ToLower() switch
        {
            "id" => (ContactId.ToString()).ToLowerSafe() ?? "",
            "legacyid" => (LegacyId.ToString()).ToLowerSafe() ?? "",
            _ => throw new ArgumentException($"Invalid Key: {key}"),
        };
    }

    public void Tidy()
    {
        FirstName = FirstName.TrimSafe(256);
        LastName = LastName.TrimSafe(256);
        Email = Email.TrimSafe(256);
        PhoneWork = PhoneWork.TrimSafe(256);
        Process = Process.TrimSafe();
        SubProcess = SubProcess.TrimSafe();
    }

    /// <summary>
    /// A first or last name is required.
    /// </summary>
    public bool RequiredFieldCheck()
    {
        if (!string.IsNullOrEmpty(FirstName) || !string.IsNullOrEmpty(LastName)) return true;
        IsSuccess = false;
        IsNewCreated = false;
        StatusMsg = $"{nameof(FirstName)} or {nameof(LastName)} is required";
        return false;
    }

    public void SetId(int id)
    {
        ContactId = id;
        Id = id;
    }

    #endregion
}
