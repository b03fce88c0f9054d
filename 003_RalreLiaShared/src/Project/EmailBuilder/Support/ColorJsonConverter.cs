/*
 * Maps Color to and from JSON strings through one shared ColorConverter, so text written here is
 * parsed back by Read.
 */
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RalreLia.Shared.Project.EmailBuilder.Support;

public sealed class ColorJsonConverter : JsonConverter<Color>
{
    private static readonly ColorConverter _converter = new();

    public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null reaches the converter as an empty string.
        return (Color)_converter.ConvertFromString(reader.GetString() ?? "")!;
    }

    public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(_converter.ConvertToString(value));
    }
}
