namespace AbpFramework.Models;

/// <summary>
/// The per-user configuration: culture, languages and localized texts, and granted permissions.
/// </summary>
public class AbpUserConfigurationDto
{
    public AbpUserLocalizationConfigDto Localization { get; set; }

    public AbpUserAuthConfigDto Auth { get; set; }
}

/// <summary>
/// Values holds the texts per localization source, e.g. Values["PelsaNia"]["AppName"].
/// </summary>
public class AbpUserLocalizationConfigDto
{
    public AbpUserCurrentCultureConfigDto CurrentCulture { get; set; }

    public LanguageInfo CurrentLanguage { get; set; }

    public List<LanguageInfo> Languages { get; set; }

    public Dictionary<string, Dictionary<string, string>> Values { get; set; }
}

/// <summary>
/// Name is a .NET culture name such as "el-GR" or "en".
/// </summary>
public class AbpUserCurrentCultureConfigDto
{
    public string Name { get; set; }

    public string DisplayName { get; set; }
}

public class AbpUserAuthConfigDto
{
    public Dictionary<string, string> GrantedPermissions { get; set; }
}

/// <summary>
/// A language the app offers; Name is its code ("el", "en").
/// </summary>
public class LanguageInfo
{
    public string Name { get; set; }

    public string DisplayName { get; set; }

    public string Icon { get; set; }

    public bool IsDefault { get; set; }
}
