/*
 * Fetches the user configuration from the server and applies it across the app. It stores the
 * configuration in the application context, sets the culture and current language, and replaces
 * the localized text table when the "PelsaNia" source is present. GetIfNeedsAsync skips the fetch
 * once configuration and language are both set, while GetAsync always fetches and passes whether a
 * user is logged in. Services are looked up through ServiceHelper on each access.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ABPConnector.Interfaces;
using AbpFramework.Interfaces;
using AbpFramework.Models;
using RDC.Maui.Common;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models.Database;
using RenriRen.Shared.Services;

namespace RenriRen.Shared.Infrastructure;

public static class UserConfigurationManager
{
    /// <summary>
    /// The context and the token manager are resolved on each access, so an app built again in the
    /// same process (as the tests do) fills its own context, not the first one's.
    /// </summary>
    private static IApplicationContext AppContext => ServiceHelper.GetService<IApplicationContext>();
    
    private static IAccessTokenManager AccessTokenManager => ServiceHelper.GetService<IAccessTokenManager>();
    public static async Task GetIfNeedsAsync()
    {
        // Both values must be present; a context that has a configuration but no language still
        // triggers a full fetch.
        if (AppContext.Configuration != null && AppContext.CurrentLanguage != null)
        {
            return;
        }

        await GetAsync();
    }
    public static async Task GetAsync(Func<Task> successCallback = null)
    {
        var result = await ServiceHelper.GetService<UserConfigurationService>()
            .GetAsync(AccessTokenManager.IsUserLoggedIn)
            .ConfigureAwait(false);

        // The configuration must be stored first, because SetCurrentCulture reads the culture name
        // from AppContext.Configuration.
        AppContext.SetConfiguration(result);

        SetCurrentCulture();

        AppContext.SetCurrentLanguage(result.Localization.CurrentLanguage);
        
        // Texts are replaced only when the "PelsaNia" source is present; otherwise the earlier
        // LocalizeText.Resources stay.
        if (AppContext.Configuration.Localization.Values.ContainsKey("PelsaNia"))
        {
            // Each key/value pair under the "PelsaNia" entry becomes a LanguageDbModel, with Name
            // taken from the key and Value from the value.
            LocalizeText.Resources = AppContext.Configuration.Localization.Values.Where(w => w.Key == "PelsaNia")
                .FirstOrDefault().Value.Select(s => new LanguageDbModel() { Name = s.Key, Value = s.Value}).ToList();
        }
        
        WarnIfUserHasNoPermission();

        // The callback runs only after every earlier step has finished, and it never runs if one
        // of them throws.
        if (successCallback != null)
            await successCallback();
    }
    
    private static void WarnIfUserHasNoPermission()
    {
        if (!AccessTokenManager.IsUserLoggedIn)
        {
            return;
        }
        
        if (!(AppContext.Configuration.Auth.GrantedPermissions?.Any() ?? false))
        {
        }
    }

    private static void SetCurrentCulture()
    {
        var locale = ServiceHelper.GetService<ILocale>();

        var cultureInfo = GetUserCulture(locale);

        locale.SetLocale(cultureInfo);
    }

    private static System.Globalization.CultureInfo GetUserCulture(ILocale locale)
    {
        // A null culture name falls back to the device culture, and so does a name that
        // CultureInfo rejects, through the catch below.
        if (AppContext.Configuration.Localization.CurrentCulture.Name == null)
        {
            return locale.GetCurrentCultureInfo();
        }
        
        try
        {
            return new System.Globalization.CultureInfo(AppContext.Configuration.Localization.CurrentCulture.Name);
        }
        catch (System.Globalization.CultureNotFoundException)
        {
            return locale.GetCurrentCultureInfo();
        }
    }
}
