using System;
using System.Collections.Generic;
using System.Linq;
using RalreLia.Shared.Enum;
using RalreLia.Shared.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace RalreLia.Shared.Extensions;

/// <summary>
/// Reads a details record as usual, then fills its FieldStatus with the state each property had
/// in the JSON: absent, set to null, or given a value. A partial update can then tell an omitted
/// field from one that was cleared. Writing is left to the default serializer.
/// </summary>
public class JsonFieldStatusConvertor : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType)
    {
        return typeof(IHasFieldStatus).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var json = JObject.Load(reader);
        var target = existingValue ?? Activator.CreateInstance(objectType);

        using (var jsonReader = json.CreateReader())
        {
            serializer.Populate(jsonReader, target);
        }

        var status = new Dictionary<string, FieldDeserializationStatus>();
        if (serializer.ContractResolver.ResolveContract(objectType) is JsonObjectContract contract)
        {
            foreach (var property in contract.Properties.Where(x => x.Writable && !x.Ignored))
            {
                var token = json.Properties()
                    .FirstOrDefault(x => string.Equals(x.Name, property.PropertyName, StringComparison.OrdinalIgnoreCase))?.Value;

                var fieldStatus = token == null
                    ? FieldDeserializationStatus.WasNotPresent
                    : token.Type == JTokenType.Null
                        ? FieldDeserializationStatus.WasSetToNull
                        : FieldDeserializationStatus.HasValue;

                status[property.UnderlyingName ?? property.PropertyName] = fieldStatus;
            }
        }

        ((IHasFieldStatus)target).FieldStatus = status;
        return target;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException("JsonFieldStatusConvertor only reads.");
    }
}
