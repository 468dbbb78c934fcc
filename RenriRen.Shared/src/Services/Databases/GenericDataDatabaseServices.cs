/*
 * Stores a few app-wide objects as JSON strings in one key-value table of GenericDbModel rows,
 * with one fixed key per kind. Each kind follows the same pattern. A private lookup finds the
 * first row with its key, and a save reuses that row or creates one with the key. The save then
 * serializes with Newtonsoft.Json and inserts or updates by PK. A retrieve deserializes the value,
 * and a remove deletes the row if one is found.
 */
using RenriRen.Shared.Models.Database;
using Newtonsoft.Json;
using Microsoft.Maui.Storage;

namespace RenriRen.Shared.Services.Databases;

public class GenericDataDatabaseServices : GenericDatabaseServices, IGenericDataDatabaseService
{
    /// <summary>
    /// These keys identify the rows; renaming one orphans any row already saved under the old key.
    /// </summary>
    private const string AppAccount = "UserAccount";
    private const string AppTenantInformation = "TenantInformation";
    private const string AppLoginInformation = "LoginInformation";
    private const string AppLanguageInfo = "LanguageInfo";
    private const string XamarinMigration = "XamarinMigration";
    /// <summary>
    /// Loads the whole table and filters in memory, so every keyed lookup reads all rows; a null
    /// predicate returns every row.
    /// </summary>
    private async Task<List<GenericDbModel>> GetAsync(Func<GenericDbModel, bool> predicate = null)
    {
        Init();

        var list = await Database.Table<GenericDbModel>().ToListAsync();

        if (predicate != null)
        {
            list = list.Where(predicate).ToList();
        }
        return list;
    }

    /// <summary>
    /// PK 0 marks a row not yet stored, so it is inserted; any other PK updates the existing row.
    /// The same instance is returned.
    /// </summary>
    private async Task<GenericDbModel> SaveAsync(GenericDbModel item)
    {
        Init();

        if (item.PK != 0)
        {
            await Database.UpdateAsync(item);
        }
        else
        {
            await Database.InsertAsync(item);
        }

        return item;
    }

    private async Task DeleteAsync(GenericDbModel item)
    {
        Init();

        await Database.DeleteAsync(item);
    }

    /// <summary>
    /// Clears the account, tenant, login and language rows in sequence; the migration row is not
    /// removed here.
    /// </summary>
    public async Task RemoveAll()
    {
        await RemoveAccount().ConfigureAwait(false);
        await RemoveTenantInfo().ConfigureAwait(false);
        await RemoveLoginInformationAsync().ConfigureAwait(false);
        await RemoveLanguageInfoAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Unlike the other lookups, this one swallows any exception and returns null, so a failed read
    /// looks the same as no stored account.
    /// </summary>
    private async Task<GenericDbModel> GetAccountDbModelAsync()
    {
        try
        {
            var items = await GetAsync(w => w.Key == AppAccount).ConfigureAwait(false);
            if (items == null)
            {
                return null;
            }
            return items.FirstOrDefault();
        }
        catch (Exception)
        {
            return null;
        }
    }


    /// <summary>
    /// Returns null when no row exists or its value is null or empty; otherwise it deserializes the
    /// stored JSON.
    /// </summary>
    public async Task<AbpAuthenticateResultModel> RetrieveAuthenticateResult()
    {
        var dbModel = await GetAccountDbModelAsync().ConfigureAwait(false);
        AbpAuthenticateResultModel authenticateResult = null;
        if (dbModel != null && !string.IsNullOrEmpty(dbModel.Value))
        {
            // Errors from malformed JSON are not caught here and reach the caller.
            authenticateResult = JsonConvert.DeserializeObject<AbpAuthenticateResultModel>(dbModel.Value);
        }

        return authenticateResult;
    }

    /// <summary>
    /// Looking the row up first keeps one row per key, so a later save overwrites it rather than
    /// adding another. If several rows share the key, only the first is updated.
    /// </summary>
    public async Task SaveAuthenticateResultAsync(AbpAuthenticateResultModel account)
    {
        var genericDbModel = await GetAccountDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = AppAccount
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(account);

        await SaveAsync(genericDbModel);
    }

    /// <summary>
    /// Does nothing when no account row is stored.
    /// </summary>
    public async Task RemoveAccount()
    {
        GenericDbModel accountDbModel = await GetAccountDbModelAsync().ConfigureAwait(false);
        if (accountDbModel != null)
            await DeleteAsync(accountDbModel).ConfigureAwait(false);
    }


    /// <summary>
    /// No try/catch here, so a database error propagates to the caller.
    /// </summary>
    private async Task<GenericDbModel> GetTenantInfoDbModelAsync()
    {
        var items = await GetAsync(w => w.Key == AppTenantInformation).ConfigureAwait(false);
        if (items == null)
        {
            return null;
        }
        return items.FirstOrDefault();
    }


    public async Task<AbpFramework.Models.TenantInformation> GetStoreTenantInfoAsync()
    {

        var dbModel = await GetTenantInfoDbModelAsync().ConfigureAwait(false);
        AbpFramework.Models.TenantInformation tenantInfoModel = null;
        if (dbModel != null && !string.IsNullOrEmpty(dbModel.Value))
        {
            tenantInfoModel = JsonConvert.DeserializeObject<AbpFramework.Models.TenantInformation>(dbModel.Value);
        }

        return tenantInfoModel;
    }

    /// <summary>
    /// Passing null still writes a row whose value is the JSON text null; retrieving it then yields
    /// null.
    /// </summary>
    public async Task SaveTenantInfoAsync(AbpFramework.Models.TenantInformation tenantInfo)
    {
        var genericDbModel = await GetTenantInfoDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = AppTenantInformation
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(tenantInfo);

        await SaveAsync(genericDbModel);
    }

    /// <summary>
    /// Leaves the account and login rows untouched; RemoveAll clears them together.
    /// </summary>
    public async Task RemoveTenantInfo()
    {
        GenericDbModel tenantInfoDbModel = await GetTenantInfoDbModelAsync().ConfigureAwait(false);
        if (tenantInfoDbModel != null)
            await DeleteAsync(tenantInfoDbModel).ConfigureAwait(false);
    }


    private async Task<GenericDbModel> GetLoginInformationDbModelAsync()
    {
        var items = await GetAsync(w => w.Key == AppLoginInformation).ConfigureAwait(false);
        if (items == null)
        {
            return null;
        }
        return items.FirstOrDefault();
    }


    /// <summary>
    /// Stores the whole login information output as one JSON value under the LoginInformation key.
    /// </summary>
    public async Task SaveLoginInformationAsync(AbpFramework.Models.GetCurrentLoginInformationsOutput loginInformation)
    {
        var genericDbModel = await GetLoginInformationDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = AppLoginInformation
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(loginInformation);

        await SaveAsync(genericDbModel);
    }

    public async Task<AbpFramework.Models.GetCurrentLoginInformationsOutput> GetLoginInformationAsync()
    {
        var dbModel = await GetLoginInformationDbModelAsync().ConfigureAwait(false);
        AbpFramework.Models.GetCurrentLoginInformationsOutput loginInformationModel = null;
        if (dbModel != null && !string.IsNullOrEmpty(dbModel.Value))
        {
            loginInformationModel = JsonConvert.DeserializeObject<AbpFramework.Models.GetCurrentLoginInformationsOutput>(dbModel.Value);
        }

        return loginInformationModel;
    }

    public async Task RemoveLoginInformationAsync()
    {
        GenericDbModel loginInformationDbModel = await GetLoginInformationDbModelAsync().ConfigureAwait(false);
        if (loginInformationDbModel != null)
            await DeleteAsync(loginInformationDbModel).ConfigureAwait(false);
    }

    private async Task<GenericDbModel> GetLanguageInfoDbModelAsync()
    {
        var items = await GetAsync(w => w.Key == AppLanguageInfo).ConfigureAwait(false);
        if (items == null)
        {
            return null;
        }
        return items.FirstOrDefault();
    }


    public async Task SaveLanguageInfoAsync(AbpFramework.Models.LanguageInfo languageInfo)
    {
        var genericDbModel = await GetLanguageInfoDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = AppLanguageInfo
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(languageInfo);

        await SaveAsync(genericDbModel);
    }

    public async Task<AbpFramework.Models.LanguageInfo> RetrieveLanguageInfo()
    {
        var dbModel = await GetLanguageInfoDbModelAsync().ConfigureAwait(false);
        AbpFramework.Models.LanguageInfo languageInfoModel = null;
        if (dbModel != null && !string.IsNullOrEmpty(dbModel.Value))
        {
            languageInfoModel = JsonConvert.DeserializeObject<AbpFramework.Models.LanguageInfo>(dbModel.Value);
        }

        return languageInfoModel;
    }

    public async Task RemoveLanguageInfoAsync()
    {
        GenericDbModel languageInfoDbModel = await GetLanguageInfoDbModelAsync().ConfigureAwait(false);
        if (languageInfoDbModel != null)
            await DeleteAsync(languageInfoDbModel).ConfigureAwait(false);
    }
    /// <summary>
    /// Writes exactly as SaveLanguageInfoAsync does, to the same LanguageInfo row, so either call
    /// replaces the stored language.
    /// </summary>
    public async Task StoreLanguageInfoAsync(AbpFramework.Models.LanguageInfo languageInfo)
    {
        var genericDbModel = await GetLanguageInfoDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = AppLanguageInfo
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(languageInfo);

        await SaveAsync(genericDbModel);
    }

    private async Task<GenericDbModel> GetXamarinMigrationDbModelAsync()
    {
        var items = await GetAsync(w => w.Key == XamarinMigration).ConfigureAwait(false);
        if (items == null)
        {
            return null;
        }
        return items.FirstOrDefault();
    }
    /// <summary>
    /// Never returns null when nothing is stored: a missing or empty row yields a new object with
    /// HasMigrate false, so callers see the migration as not yet done.
    /// </summary>
    public async Task<XamarinMigration> RetrieveXamarinMigration()
    {
        var dbModel = await GetXamarinMigrationDbModelAsync().ConfigureAwait(false);
        XamarinMigration xamarinMigrationModel = new XamarinMigration { HasMigrate = false };
        if (dbModel != null && !string.IsNullOrEmpty(dbModel.Value))
        {
            xamarinMigrationModel = JsonConvert.DeserializeObject<XamarinMigration>(dbModel.Value);
        }

        return xamarinMigrationModel;
    }

    /// <summary>
    /// Creates or overwrites the single migration row that RetrieveXamarinMigration reads.
    /// </summary>
    public async Task SaveXamarinMigrationAsync(XamarinMigration xamarinMigration)
    {
        var genericDbModel = await GetXamarinMigrationDbModelAsync().ConfigureAwait(false);

        if (genericDbModel == null)
        {
            genericDbModel = new GenericDbModel
            {
                Key = XamarinMigration
            };
        }
        genericDbModel.Value = JsonConvert.SerializeObject(xamarinMigration);

        await SaveAsync(genericDbModel);
    }
}
