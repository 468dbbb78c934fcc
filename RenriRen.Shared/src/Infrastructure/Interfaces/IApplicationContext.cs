/*
 * Holds the app's current session state: tenant, server configuration, login information, language
 * and organization logo. The setters fill each part separately, while Load sets tenant, login
 * information and language in one call.
 */
using AbpFramework.Models;
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Infrastructure.Interfaces;

public interface IApplicationContext
{
    /// <summary>
    /// When this is non-null, AccessTokenManager sends its TenantId in the header named by
    /// TenantIdResolveKey on login and register calls.
    /// </summary>
    TenantInformation CurrentTenant { get; }

    /// <summary>
    /// UserConfigurationManager sets this through SetConfiguration and then reads its localization
    /// culture and texts.
    /// </summary>
    AbpUserConfigurationDto Configuration { get;}

    GetCurrentLoginInformationsOutput LoginInfo { get; }

    LanguageInfo CurrentLanguage { get; set; }

    /// <summary>
    /// Get Organization Logo Dto
    /// </summary>
    GetOrganizationPictureOutput Logo { get; set; }
    
    void SetConfiguration(AbpUserConfigurationDto configuration);
    
    void SetLoginInfo(GetCurrentLoginInformationsOutput loginInfo);
    void SetAsTenant(string tenancyName, int tenantId, string organizationName);
    void SetCurrentLanguage(LanguageInfo currentLanguage);

    void Load(TenantInformation currentTenant, GetCurrentLoginInformationsOutput loginInfo, LanguageInfo languageInfo);
    
    /// <summary>
    /// Gets the user type.
    /// </summary>
    /// <returns>The user type.</returns>
    UserType GetUserType();

    string GetUserName();

    string GetNameFirstLetters();
}
