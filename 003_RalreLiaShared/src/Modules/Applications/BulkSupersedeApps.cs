using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;

namespace RalreLia.Shared.Modules.Applications;

/// <summary>
/// Asks for every application in FromAppIds to be superseded by the one in ToAppId; a null ToAppId
/// leaves the target unset.
/// </summary>
public class BulkSupersedeApps
{
    /// <summary>
    /// List to supersede these applications TO another application
    /// </summary>
    public HashSet<int> FromAppIds { get; set; }

    /// <summary>
    /// Application to supersede TO
    /// </summary>
    public int? ToAppId { get; set; }

    public BulkSupersedeApps()
    {
        FromAppIds = new HashSet<int>();
    }

    public BulkSupersedeApps(int? toAppId)
    {
        ToAppId = toAppId;
        FromAppIds = new HashSet<int>();
    }

    public BulkSupersedeApps(List<int> ids, int? toAppId)
    {
        // Duplicate ids in the list collapse to one entry, and a null list throws here.
        FromAppIds = new HashSet<int>(ids.Distinct());
        ToAppId = toAppId;
    }
}
