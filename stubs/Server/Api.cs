// Stand-in for the school's server (not the real one): ABP's answer envelope, errors and input binding.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace RenriRen.Server;

/// <summary>An error answered in the envelope: 500 for business errors, 401 not signed in, 400, 403, 404.</summary>
public class ApiException(int status, string message, string details = null) : Exception(message)
{
    public int Status { get; } = status;
    public string Details { get; } = details;
}

public class Envelope
{
    public object Result { get; set; }
    public string TargetUrl { get; set; }
    public bool Success { get; set; }
    public ErrorInfo Error { get; set; }
    public bool UnAuthorizedRequest { get; set; }
    [JsonPropertyName("__abp")] public bool Abp { get; set; } = true;
}

public class ErrorInfo
{
    public int Code { get; set; }
    public string Message { get; set; }
    public string Details { get; set; }
    public object ValidationErrors { get; set; }
}

public static class Api
{
    /// <summary>camelCase out, any case in; dates without an offset both ways; Greek written as is.</summary>
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        Converters = { new PlainDateTimeConverter() },
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };

    public static IResult Ok(object result = null) => Results.Json(new Envelope { Result = result, Success = true }, Json);

    /// <summary>An answer without the envelope (GetStudentAbsence, GetUserNotifications).</summary>
    public static IResult Bare(object result) => Results.Json(result, Json);

    public static ApiException Fail(string message, string details = null) => new(500, message, details);

    public static Task WriteError(HttpContext ctx, ApiException e)
    {
        ctx.Response.StatusCode = e.Status;
        var envelope = new Envelope
        {
            Error = new ErrorInfo { Message = e.Message, Details = e.Details },
            UnAuthorizedRequest = e.Status == 401
        };
        return ctx.Response.WriteAsJsonAsync(envelope, Json);
    }

    /// <summary>The JSON body (any property case); an empty body gives a new T.</summary>
    public static async Task<T> Body<T>(HttpContext ctx) where T : new()
    {
        using var reader = new StreamReader(ctx.Request.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text)) return new T();
        try
        {
            return JsonSerializer.Deserialize<T>(text, Json) ?? new T();
        }
        catch (JsonException e)
        {
            throw new ApiException(400, "The request body is not valid", e.Message);
        }
    }

    /// <summary>The query string bound to T's properties by name, ignoring case.</summary>
    public static T Query<T>(HttpContext ctx) where T : new()
    {
        var input = new T();
        foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite))
        {
            var value = ctx.Request.Query[property.Name].ToString();
            if (value.Length == 0) continue;
            try
            {
                property.SetValue(input, Parse(value, property.PropertyType));
            }
            catch (Exception e) when (e is FormatException or OverflowException or ArgumentException)
            {
                throw new ApiException(400, $"The value of {property.Name} is not valid", value);
            }
        }
        return input;
    }

    static object Parse(string value, Type type)
    {
        type = Nullable.GetUnderlyingType(type) ?? type;
        if (type == typeof(string)) return value;
        if (type == typeof(Guid)) return Guid.Parse(value);
        if (type == typeof(DateTime)) return PlainDateTimeConverter.Parse(value);
        if (type.IsEnum) return Enum.Parse(type, value, true);
        return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Reads a date as written (its offset dropped, not converted) and writes it without an offset,
/// e.g. "2025-03-05T00:00:00".
/// </summary>
public class PlainDateTimeConverter : JsonConverter<DateTime>
{
    /// <summary>A '+' of an offset that came through a query string unencoded reads as a space.</summary>
    public static DateTime Parse(string value) =>
        DateTimeOffset.Parse(value.Contains('T') ? value.Replace(' ', '+') : value, CultureInfo.InvariantCulture).DateTime;

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        try
        {
            return Parse(reader.GetString());
        }
        catch (FormatException e)
        {
            throw new JsonException(e.Message);
        }
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        writer.WriteStringValue(value.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
}
