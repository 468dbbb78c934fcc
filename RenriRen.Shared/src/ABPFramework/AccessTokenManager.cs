/*
 * Keeps the signed-in session as one in-memory authenticate result and calls the server's token
 * endpoints. LoginAsync posts credentials, stores the returned result and stamps access- and
 * refresh-token expiry times from the durations in Constants. RefreshTokenAsync swaps in a new
 * access token using the stored refresh token, and Logout drops the result. The logged-in and
 * expiry properties read only that stored result, so they report logged out and expired until a
 * login succeeds. Each call builds its own HttpClient, and the login and register calls add a
 * tenant id header when a tenant is selected; an envelope without success becomes a
 * UserFriendlyException.
 */
using System.Net.Http.Headers;
using System.Security;
using AbpFramework;
using AbpFramework.Models;
using AbpFramework.Interfaces;
using RenriRen.Shared;
using RenriRen.Shared.Infrastructure;
using Newtonsoft.Json;
using RDC.Maui.Common.BootStrap;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.ABPFramework;

public class AccessTokenManager : IAccessTokenManager, ISingletonAsImplementedInterfaces
{
    /// <summary>
    /// These paths are resolved relative to the client's BaseAddress; with no leading slash they
    /// keep the base path, as long as Constants.BaseUrl ends with a slash.
    /// </summary>
    private const string LoginUrlSegment = "api/TokenAuth/Authenticate";
    private const string RefreshTokenUrlSegment = "api/TokenAuth/RefreshToken";
    private const string CanRegisterUrlSegment = "api/TokenAuth/CanRegister";
    private const string RegisterUrlSegment = "api/TokenAuth/Register";
    private readonly IApplicationContext _applicationContext;
    private readonly IMultiTenancyConfig _multiTenancyConfig;

    /// <summary>
    /// Only RefreshTokenAsync sets this; LoginAsync leaves it unchanged.
    /// </summary>
    public DateTime AccessTokenRetrieveTime { get; set; }

    public RenriRen.Shared.Services.AbpAuthenticateResultModel AuthenticateResult { get; set; }

    /// <summary>
    /// Expiry is not checked here, so a stored but expired access token still counts as logged in.
    /// </summary>
    public bool IsUserLoggedIn => AuthenticateResult?.AccessToken != null;

    /// <summary>
    /// Compared with local DateTime.Now because both expire dates are stamped from DateTime.Now in
    /// this class; a null result counts as expired.
    /// </summary>
    public bool IsRefreshTokenExpired => AuthenticateResult == null || DateTime.Now >= AuthenticateResult.RefreshTokenExpireDate;

    public bool IsAccessTokenExpired => AuthenticateResult == null || DateTime.Now >= AuthenticateResult.AccessTokenExpireDate;
    
    /// <summary>
    /// The interface exposes the result as object, so the setter casts. Assigning any other type
    /// through the interface throws InvalidCastException, while assigning null clears the session.
    /// </summary>
    object IAccessTokenManager.AuthenticateResult { 
        get => AuthenticateResult; 
        set => AuthenticateResult = (RenriRen.Shared.Services.AbpAuthenticateResultModel)value; 
    }

    public AccessTokenManager(IApplicationContext applicationContext, IMultiTenancyConfig multiTenancyConfig)
    {
        _applicationContext = applicationContext;
        _multiTenancyConfig = multiTenancyConfig;
    }

    /// <summary>
    /// Expiry is not checked. A caller that needs a valid token checks IsAccessTokenExpired and
    /// calls RefreshTokenAsync first.
    /// </summary>
    public string GetAccessToken()
    {
        if (AuthenticateResult == null)
        {
            throw new ApplicationException("You have to authenticate first!");
        }

        return AuthenticateResult.AccessToken;
    }

    public async Task<int?> CanRegisterAsync(AbpRegisterModel abpRegisterModel)
    {
        using (var client = CreateApiClient())
        {
            if (_applicationContext.CurrentTenant != null)
            {
                // The header name comes from IMultiTenancyConfig.TenantIdResolveKey and its value
                // is the tenant id as text.
                client.DefaultRequestHeaders.Add(_multiTenancyConfig.TenantIdResolveKey, _applicationContext.CurrentTenant.TenantId.ToString());
            }

            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new UtcToLocalTimeConverter());

            var content = new StringContent(JsonConvert.SerializeObject(abpRegisterModel), System.Text.Encoding.UTF8, "application/json");
            var response = await client.PostAsync(Uri.EscapeUriString(CanRegisterUrlSegment), content).ConfigureAwait(false);
            var responseAsString = await response.Content.ReadAsStringAsync();
            // The HTTP status code is not checked; the outcome is taken only from the envelope's
            // Success flag.
            var ajaxResponse = JsonConvert.DeserializeObject<AjaxResponse<int>>(responseAsString, settings);
            if (!ajaxResponse.Success)
            {
                // When the envelope carries no Error, the exception is built with a null message.
                throw new UserFriendlyException(ajaxResponse.Error?.Message);
            }
            return ajaxResponse.Result;
        }
    }
    
    /// <summary>
    /// Registers the account with the password chosen on the create-password step; an error
    /// answer throws with the server's message.
    /// </summary>
    public async Task RegisterAsync(AbpRegisterModel abpRegisterModel)
    {
        using (var client = CreateApiClient())
        {
            if (_applicationContext.CurrentTenant != null)
            {
                client.DefaultRequestHeaders.Add(_multiTenancyConfig.TenantIdResolveKey, _applicationContext.CurrentTenant.TenantId.ToString());
            }

            var content = new StringContent(JsonConvert.SerializeObject(abpRegisterModel), System.Text.Encoding.UTF8, "application/json");
            var response = await client.PostAsync(Uri.EscapeUriString(RegisterUrlSegment), content).ConfigureAwait(false);
            var responseAsString = await response.Content.ReadAsStringAsync();
            // Nothing is returned, so completing without an exception is the only sign of success.
            var ajaxResponse = JsonConvert.DeserializeObject<AjaxResponse<object>>(responseAsString);
            if (!ajaxResponse.Success)
            {
                throw new UserFriendlyException(ajaxResponse.Error?.Message);
            }
        }
    }

    public async Task<string> RefreshTokenAsync()
    {
        // A refresh needs a prior login that returned a non-blank refresh token.
        if (AuthenticateResult == null || string.IsNullOrWhiteSpace(AuthenticateResult.RefreshToken))
        {
            throw new ApplicationException("No refresh token!");
        }
        using (var client = CreateApiClient())
        {
            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new UtcToLocalTimeConverter());

            // Only the fixed path goes through EscapeUriString; the token is appended as a query
            // parameter as it stands.
            var url = Uri.EscapeUriString(RefreshTokenUrlSegment) + $"?refreshToken={AuthenticateResult.RefreshToken}";
            var response = await client.PostAsync(url, null).ConfigureAwait(false);
            var responseAsString = await response.Content.ReadAsStringAsync();
            var ajaxResponse = JsonConvert.DeserializeObject<AjaxResponse<RefreshTokenResult>>(
                    responseAsString, settings);
            
            if (!ajaxResponse.Success)
            {
                // A failed refresh drops the whole session, so IsUserLoggedIn becomes false and
                // only a new login restores it.
                AuthenticateResult = null;
                throw new UserFriendlyException(ajaxResponse.Error.Message + ": " + ajaxResponse.Error.Details);
            }

            // Only the access token and its expiry are replaced. The refresh token and its expiry
            // stay as LoginAsync set them, so IsRefreshTokenExpired still counts from the login
            // time.
            AuthenticateResult.AccessToken = ajaxResponse.Result.AccessToken;
            // The expiry is computed on the client clock when the reply arrives, not read from the
            // server.
            AuthenticateResult.AccessTokenExpireDate = DateTime.Now.Add(Constants.AccessTokenExpiration);
            AccessTokenRetrieveTime = DateTime.Now;

            return ajaxResponse.Result.AccessToken;
        }
    }

    public void Logout()
    {
        // This only clears memory; no server call is made and no stored copy is touched here.
        AuthenticateResult = null;
    }

    private void EnsureUserNameAndPasswordProvided()
    {
    }

    private static HttpClient CreateApiClient()
    {
        // A new client per call is disposed by the caller's using block; every request goes
        // through BaseHttpHandler with JSON Accept and a fixed User-Agent.
        return new HttpClient(new BaseHttpHandler())
        {
            BaseAddress = new Uri(Constants.BaseUrl),
            DefaultRequestHeaders = { { "Accept", "application/json" }, { "User-Agent", "AbpApiClient" } }
        };
    }

    public async Task<object> LoginAsync(AbpAuthenticateModel authenticateModel)
    {
        EnsureUserNameAndPasswordProvided();

        using (var client = CreateApiClient())
        {
            if (_applicationContext.CurrentTenant != null)
            {
                 client.DefaultRequestHeaders.Add(_multiTenancyConfig.TenantIdResolveKey, _applicationContext.CurrentTenant.TenantId.ToString());
            }

            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new UtcToLocalTimeConverter());

            var content = new StringContent(JsonConvert.SerializeObject(authenticateModel), System.Text.Encoding.UTF8, "application/json");
            var response = await client.PostAsync(Uri.EscapeUriString(LoginUrlSegment), content).ConfigureAwait(false);
            var responseAsString = await response.Content.ReadAsStringAsync();
            var ajaxResponse = JsonConvert.DeserializeObject<AjaxResponse<RenriRen.Shared.Services.AbpAuthenticateResultModel>>(responseAsString, settings);

            //if error = false (success), store the info: otherwise throw exception
            if (ajaxResponse.Success == false || ajaxResponse.Result == null)
            {
                AuthenticateResult = null;
                throw new UserFriendlyException(ajaxResponse.Error.Message + ": " + ajaxResponse.Error.Details);
            }

            // The deserialized instance itself becomes the session; the expiry stamps are written
            // into it, and that same object is returned typed as object.
            AuthenticateResult = ajaxResponse.Result;
            AuthenticateResult.RefreshTokenExpireDate = DateTime.Now.Add(Constants.RefreshTokenExpiration);
            AuthenticateResult.AccessTokenExpireDate = DateTime.Now.Add(Constants.AccessTokenExpiration);

            return AuthenticateResult;
        }
    }
}
