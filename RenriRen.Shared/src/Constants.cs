using Microsoft.Maui.Storage;

namespace RenriRen.Shared;

public static class Constants
{
    /// <summary>The school's server; every relative API address is resolved against it.</summary>
    public static string BaseUrl { get; set; } = "http://127.0.0.1:5080/";

    public static TimeSpan AccessTokenExpiration { get; } = TimeSpan.FromDays(1);

    public static TimeSpan RefreshTokenExpiration { get; } = TimeSpan.FromDays(365);

    public static string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "RenriRen.db3");

    /// <summary>Points the app at the server the school's answer names.</summary>
    public static void ChangeBaseUrl(string url)
    {
        if (!string.IsNullOrWhiteSpace(url))
            BaseUrl = url.EndsWith("/") ? url : url + "/";
    }
}
