using System.Threading.Tasks;
using AbpFramework.Models;
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases;


/// <summary>
/// Local store for session data: auth result, tenant, login info, language and the XamarinMigration
/// record. RemoveAll clears the account, tenant, login and language data, while each Remove method
/// clears one kind of data.
/// </summary>
public interface IGenericDataDatabaseService
{
    /// <summary>
    /// Clears the account, tenant, login and language data; the XamarinMigration record stays.
    /// </summary>
    /// <returns>Async Task</returns>
    Task RemoveAll();
    /// <summary>
    /// Retrieve the authentication results from the database.
    /// </summary>
    /// <returns>Authenticate Result object</returns>
    Task<AbpAuthenticateResultModel> RetrieveAuthenticateResult();

    /// <summary>
    /// Saves the authentication result to the database.
    /// </summary>
    Task SaveAuthenticateResultAsync(AbpAuthenticateResultModel account);

    Task RemoveAccount();

    Task SaveTenantInfoAsync(TenantInformation tenantInfo);

    Task<TenantInformation> GetStoreTenantInfoAsync();

    Task RemoveTenantInfo();

    Task SaveLoginInformationAsync(GetCurrentLoginInformationsOutput loginInformation);

    Task<GetCurrentLoginInformationsOutput> GetLoginInformationAsync();

    Task RemoveLoginInformationAsync();

    Task SaveLanguageInfoAsync(LanguageInfo languageInfo);

    Task<LanguageInfo> RetrieveLanguageInfo();

    Task StoreLanguageInfoAsync(LanguageInfo languageInfo);

    Task RemoveLanguageInfoAsync();

    Task<XamarinMigration> RetrieveXamarinMigration();

    Task SaveXamarinMigrationAsync(XamarinMigration xamarinMigration);
}
