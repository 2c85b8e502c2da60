// Stand-in for glTF2Loader.Shared.ArrayConverter: reads a JSON number array (or a single number) into a typed array.
using Newtonsoft.Json;

namespace glTF2Loader.Shared;

public class ArrayConverter : JsonConverter
{
    public override bool CanConvert(Type objectType) => objectType.IsArray;

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return null;
        }

        var elementType = objectType.GetElementType()!;
        var values = new List<object?>();
        if (reader.TokenType == JsonToken.StartArray)
        {
            while (reader.Read() && reader.TokenType != JsonToken.EndArray)
            {
                values.Add(serializer.Deserialize(reader, elementType));
            }
        }
        else
        {
            values.Add(serializer.Deserialize(reader, elementType));
        }

        var array = Array.CreateInstance(elementType, values.Count);
        for (int i = 0; i < values.Count; i++)
        {
            array.SetValue(values[i], i);
        }

        return array;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        writer.WriteStartArray();
        foreach (var item in (Array)value!)
        {
            serializer.Serialize(writer, item);
        }

        writer.WriteEndArray();
    }
}
