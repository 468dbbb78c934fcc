/*
 * Reads the current session's saved data. Each public method fetches a JSON string from
 * LegacySecureStorage under a DataStorageKey and deserializes it with Json.NET into a persistence
 * model. Except for language info, that model is then mapped with TinyMapper to the API model
 * callers use. Missing, empty or unreadable entries, storage failures and parse errors all come
 * back as null. Only reading is done here.
 */
using RenriRen.Shared.MigrationModels;
using MigrationHelpers;
using Newtonsoft.Json;
using Nelibur.ObjectMapper;
using AbpFramework.Models;
using RenriRen.Shared.Services;
using RDC.Maui.Common.BootStrap;


namespace RenriRen.Shared;

public class DataStorageManager : ISingletonAsImplementedInterfaces, IDataStorageManager
{
    /// <summary>
    /// A null or empty stored string returns defaultValue without parsing. Deserialization errors
    /// are left to Retrieve.
    /// </summary>
    async Task<T> RetrieveObject<T>(string key, T defaultValue = default)
    {
        var serializedObject = await Get(key)
            .ConfigureAwait(false);
        if (string.IsNullOrEmpty(serializedObject))
        {
            return defaultValue;
        }

        return JsonConvert.DeserializeObject<T>(serializedObject);
    }
    /// <summary>
    /// Storage exceptions are caught and leave the empty string, so RetrieveObject treats a failed
    /// read like a missing key.
    /// </summary>
    async Task<string> Get(string key)
    {
        var value = "";
        try
        {
            value = await LegacySecureStorage.GetAsync(key).ConfigureAwait(false);
        }
        catch (Exception e)
        {
        }

        return value;
    }

    /// <summary>
    /// Any exception from reading or parsing yields defaultValue; for example, corrupt JSON under a
    /// key gives null for these reference types.
    /// </summary>
    async Task<T> Retrieve<T>(string key, T defaultValue = default)
    {
        try
        {
            return await RetrieveObject(key, defaultValue)
                .ConfigureAwait(false);
        }
        catch (Exception e)
        {
            return defaultValue;
        }
    }

    #region Custom Methods

    /// <summary>
    /// Retrieve the current user's authenticate info (such as token) from the secure storage.
    /// </summary>
    public async Task<AbpAuthenticateResultModel> RetrieveAuthenticateResult()
    {
        var authenticateResult = await Retrieve<AuthenticateResultPersistanceModel>(DataStorageKey.CurrentSession_TokenInfo)
            .ConfigureAwait(false);

        // Null means no stored session and is returned as is, without mapping.
        if (authenticateResult == null)
            return null;

        return TinyMapper.Map<AbpAuthenticateResultModel>(authenticateResult);
    }

    /// <summary>
    /// Retrieve the information of current tenant from the secure storage.
    /// </summary>
    public async Task<TenantInformation> RetrieveTenantInfo()
    {
        var tenantInfo = await Retrieve<TenantInformationPersistanceModel>(DataStorageKey.CurrentSession_TenantInfo)
            .ConfigureAwait(false);

        if (tenantInfo == null)
            return null;

        return TinyMapper.Map<TenantInformation>(tenantInfo);
    }

    /// <summary>
    /// Retrieve the information of current login user from the secure storage.
    /// </summary>
    public async Task<GetCurrentLoginInformationsOutput> RetrieveLoginInfo()
    {
        var session = await Retrieve<CurrentLoginInformationPersistanceModel>(DataStorageKey.CurrentSession_LoginInfo)
            .ConfigureAwait(false);

        if (session == null)
            return null;

        return TinyMapper.Map<GetCurrentLoginInformationsOutput>(session);
    }

    /// <summary>
    /// The stored object already has the returned type, so no mapping step is needed.
    /// </summary>
    public async Task<LanguageInfo> RetrieveLanguageInfo()
    {
        return await Retrieve<LanguageInfo>(DataStorageKey.CurrentSession_LanguageInfo)
            .ConfigureAwait(false);
    }
    #endregion
}
