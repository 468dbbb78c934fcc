using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Localize;

/// <summary>
/// The texts of the current language, as the server's configuration gives them; a key without a
/// text shows as itself.
/// </summary>
public static class LocalizeText
{
    public static List<LanguageDbModel> Resources { get; set; } = new();

    public static string GetLocalize(this string key, params object[] args)
    {
        var text = Resources?.FirstOrDefault(r => r.Name == key)?.Value ?? key;
        return args?.Length > 0 ? string.Format(text, args) : text;
    }

    public static string GetFromResources(string key) => GetLocalize(key);
}
