/*
 * Session token contract. AuthenticateResult and LoginAsync's result are typed object, and
 * AccessTokenManager casts them to its own AbpAuthenticateResultModel type.
 */
using AbpFramework.Models;
using System;
using System.Threading.Tasks;

namespace AbpFramework.Interfaces;

public interface IAccessTokenManager
{
    string GetAccessToken();

    Task<object> LoginAsync(AbpAuthenticateModel authenticateModel);

    Task<string> RefreshTokenAsync();

    void Logout();

    bool IsUserLoggedIn { get; }

    bool IsRefreshTokenExpired { get; }

    bool IsAccessTokenExpired { get; }

    object AuthenticateResult { get; set; }

    DateTime AccessTokenRetrieveTime { get; set; }
    
    Task<int?> CanRegisterAsync(AbpRegisterModel abpRegisterModel);

    Task RegisterAsync(AbpRegisterModel abpRegisterModel);
}
