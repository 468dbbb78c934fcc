/*
 * Account operations that hold the authenticate, result and register models as settable state.
 * They also check registration, look up a tenant by organizational code and fetch login
 * information with an access token.
 */
using System.Threading.Tasks;
using AbpFramework.Models;

namespace RenriRen.Shared.Services.Interfaces;

public interface IAccountService
{
    AbpAuthenticateModel AbpAuthenticateModel { get; set; }

    AbpAuthenticateResultModel AuthenticateResultModel { get; set; }
    
    AbpRegisterModel AbpRegisterModel { get; set; }

    Task<int> CanRegisterUserAsync(AbpRegisterModel abpRegisterModel);

    Task<IsTenantAvailableOutput> IsTenantAvailableByOrganizationalCode(IsTenantAvailableInput input);

    Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations(string accessToken);
}
