// Writes a byte array as a JSON array of numbers (not the default base64 text) and reads it back.
using Newtonsoft.Json;

namespace Veltenex.Mobile.Core.Extensions;

public class ByteArrayConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType == typeof(byte[]);

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteStartArray();
        foreach (var b in (byte[])value)
        {
            writer.WriteValue(b);
        }
        writer.WriteEndArray();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        return reader.TokenType == JsonToken.Null ? null : serializer.Deserialize<List<byte>>(reader).ToArray();
    }
}
