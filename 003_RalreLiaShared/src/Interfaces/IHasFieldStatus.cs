/*
 * Maps field names to whether each was absent, null or valued on input.
 */
using System.Collections.Generic;
using RalreLia.Shared.Enum;

namespace RalreLia.Shared.Interfaces;

public interface IHasFieldStatus
{
	Dictionary<string, FieldDeserializationStatus> FieldStatus { get; set; }
}
