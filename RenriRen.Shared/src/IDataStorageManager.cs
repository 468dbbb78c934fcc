/*
 * Reads the persisted session pieces asynchronously: authenticate result, tenant, login
 * information and language.
 */
using System.Threading.Tasks;
using AbpFramework.Models;
using RenriRen.Shared.Services;

namespace RenriRen.Shared;

public interface IDataStorageManager
{
    Task<Services.AbpAuthenticateResultModel> RetrieveAuthenticateResult();
    
    Task<TenantInformation> RetrieveTenantInfo();
    
    Task<GetCurrentLoginInformationsOutput> RetrieveLoginInfo();

    Task<LanguageInfo> RetrieveLanguageInfo();
}
