/*
 * Wraps account and session requests to the server. Tenant lookup, login information and the
 * sign-in token update go through the shared AbpApiClient, while the register check goes to the
 * access-token manager. Both collaborators arrive through the constructor and are stored once.
 */
using AbpFramework.Interfaces;
using AbpFramework.Models;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Services;

public class AccountService : IAccountService, ISingletonAsImplementedInterfaces
{
    private AbpApiClient ApiClient { get; set; }
    private readonly IAccessTokenManager AccessTokenManager;
    /// <summary>
    /// These are settable model holders that no method here reads or writes.
    /// </summary>
    public AbpAuthenticateResultModel AuthenticateResultModel { get; set; }

    public AbpRegisterModel AbpRegisterModel { get; set; }

    public AbpAuthenticateModel AbpAuthenticateModel { get; set; }

    public AccountService(
        AbpApiClient apiClient,
        IAccessTokenManager accessTokenManager)
    { 
        ApiClient = apiClient;
        AccessTokenManager = accessTokenManager;
    }

    public async Task<IsTenantAvailableOutput> IsTenantAvailableByOrganizationalCode(IsTenantAvailableInput input)
    {
        return await ApiClient.PostAnonymousAsync<IsTenantAvailableOutput>("api/services/app/Account/IsTenantAvailableByOrganizationalCode", input);
    }

    public async Task<int> CanRegisterUserAsync(AbpRegisterModel abpRegisterModel)
    {
        var result = await AccessTokenManager.CanRegisterAsync(abpRegisterModel).ConfigureAwait(false);
        // A null answer from the token manager becomes 1, and any other value passes through
        // unchanged.
        return result ?? 1;
    }

    public async Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations(string accessToken)
    {
        // Sends the caller's token explicitly as the third argument, with null as the query input.
        return await ApiClient.GetAsync<GetCurrentLoginInformationsOutput>("api/services/app/Session/GetCurrentLoginInformations", null, accessToken);
    }

    public async Task<UpdateUserSignInTokenOutput> UpdateUserSignInToken()
    {
        // A PUT with no body and no token argument.
        return await ApiClient.PutAsync<UpdateUserSignInTokenOutput>("api/services/app/Session/UpdateUserSignInToken");
    }
}
