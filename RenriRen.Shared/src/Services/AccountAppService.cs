/*
 * Calls the server's Account endpoints. ResetPassword posts its input without authentication to
 * the endpoint built from the "Account" segment and the "ResetPassword" action, returning the
 * typed result.
 */
using AbpFramework;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Services.Interfaces;
using RenriRen.Shared.Dtos;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Services;

public class AccountAppService : AppServiceBase, IAccountAppService, ISingletonAsImplementedInterfaces
{
    const string serviceUrlSegment = "Account";
    private AbpApiClient ApiClient { get; set; }
	public AccountAppService(AbpApiClient apiClient)
	{
        ApiClient = apiClient;
	}

    /// <summary>
    /// Reset Password
    /// </summary>
    public async Task<ResetPasswordOutput> ResetPassword(ResetPasswordInput input)
    {
        return await ApiClient.PostAnonymousAsync<ResetPasswordOutput>(GetEndpoint(serviceUrlSegment, "ResetPassword", false), input);
    }
    
}
