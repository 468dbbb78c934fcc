/*
 * Holds the app-wide session state: tenant, server configuration, login information, current
 * language and logo. Values arrive one at a time through the Set methods or together through Load.
 * The helper methods derive the user's type, full name and initials from LoginInfo and return
 * defaults when it or its user is null.
 */
using AbpFramework.Models;
using RDC.Maui.Common.BootStrap;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Infrastructure;

public class ApplicationContext : IApplicationContext, ISingletonAsImplementedInterfaces
{
    public TenantInformation CurrentTenant { get; private set; }

    public AbpUserConfigurationDto Configuration { get; private set; }

    public GetCurrentLoginInformationsOutput LoginInfo { get; private set; }

    public LanguageInfo CurrentLanguage { get; set; }

    public GetOrganizationPictureOutput Logo { get; set; }

    public void SetConfiguration(AbpUserConfigurationDto configuration) => Configuration = configuration;

    public void SetLoginInfo(GetCurrentLoginInformationsOutput loginInfo) => LoginInfo = loginInfo;

    public void SetAsTenant(string tenancyName, int tenantId, string organizationName)
    {
        CurrentTenant = new TenantInformation { TenancyName = tenancyName, TenantId = tenantId, OrganizationName = organizationName };
    }

    public void SetCurrentLanguage(LanguageInfo currentLanguage) => CurrentLanguage = currentLanguage;

    /// <summary>
    /// Replaces tenant, login info and language together; unlike SetAsTenant it takes an already
    /// built TenantInformation.
    /// </summary>
    public void Load(TenantInformation currentTenant, GetCurrentLoginInformationsOutput loginInfo, LanguageInfo languageInfo)
    {
        CurrentTenant = currentTenant;
        LoginInfo = loginInfo;
        CurrentLanguage = languageInfo;
    }

    /// <summary>From the signed-in user's role; 0 (no type) before sign-in.</summary>
    public UserType GetUserType()
    {
        // Role is matched case-insensitively against the UserType names; a null or unknown role
        // gives default.
        return Enum.TryParse<UserType>(LoginInfo?.User?.Role, true, out var userType) ? userType : default;
    }

    /// <summary>
    /// Missing parts become empty and Trim drops the leftover space, so no user gives an empty
    /// string.
    /// </summary>
    public string GetUserName() => $"{LoginInfo?.User?.Name} {LoginInfo?.User?.Surname}".Trim();

    public string GetNameFirstLetters()
    {
        // Takes the first letter of each non-empty part, upper-cased: Name "ab" and Surname "cd"
        // give "AC"; only a name gives one letter.
        return string.Concat(new[] { LoginInfo?.User?.Name, LoginInfo?.User?.Surname }
            .Where(part => !string.IsNullOrEmpty(part)).Select(part => part.Substring(0, 1))).ToUpper();
    }
}
