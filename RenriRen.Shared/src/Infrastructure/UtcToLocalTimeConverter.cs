using System;
using Newtonsoft.Json;

namespace RenriRen.Shared.Infrastructure;

/// <summary>
/// Converts timestamps to local time when reading JSON and back to UTC when writing it.
/// </summary>
public class UtcToLocalTimeConverter : JsonConverter<DateTime>
{
    public override DateTime ReadJson(JsonReader reader, Type objectType, DateTime existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        // A JSON null keeps the target's existing value.
        if (reader.Value is null)
            return existingValue;

        // A value the reader has already read as a date keeps its milliseconds and kind: a UTC or
        // unspecified one is shifted to local time, a local one is left as it is.
        if (reader.Value is DateTime date)
            return date.ToLocalTime();

        // Other text is parsed with the current culture; a value without an offset has unspecified
        // kind, which ToLocalTime takes as UTC.
        if (DateTime.TryParse(reader.Value.ToString(), out DateTime utcDate))
        {
            return utcDate.ToLocalTime();
        }
        else
        {
            throw new JsonSerializationException("Failed to convert DateTime value from UTC to local time");
        }
    }

    public override void WriteJson(JsonWriter writer, DateTime value, JsonSerializer serializer)
    {
        writer.WriteValue(value.ToUniversalTime());
    }
}
