using System.Net;
using AbpFramework;
using AbpFramework.Interfaces;
using AbpFramework.Models;
using Flurl;
using Flurl.Http;
using Newtonsoft.Json;
using RDC.Maui.Common;
using RDC.Maui.Common.BootStrap;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Infrastructure;

/// <summary>
/// Calls the school's server at Constants.BaseUrl with the signed-in user's token (refreshed when it
/// has expired) and the tenant's header, and unwraps ABP's {result, success, error} envelope.
/// </summary>
public class AbpApiClient : ISingletonAsSelf
{
    private readonly IAccessTokenManager _accessTokenManager;
    private readonly IApplicationContext _applicationContext;
    private readonly IMultiTenancyConfig _multiTenancyConfig;

    public AbpApiClient(IAccessTokenManager accessTokenManager, IApplicationContext applicationContext, IMultiTenancyConfig multiTenancyConfig)
    {
        _accessTokenManager = accessTokenManager;
        _applicationContext = applicationContext;
        _multiTenancyConfig = multiTenancyConfig;
    }

    public Task<T> GetAsync<T>(string endpoint, object query = null) => GetAsync<T>(endpoint, query, true);

    /// <summary>wrapped: whether the answer comes in ABP's envelope.</summary>
    public Task<T> GetAsync<T>(string endpoint, object query, bool wrapped)
    {
        return SendAuthorizedAsync<T>(CreateRequest(endpoint, query), request => request.GetAsync(), wrapped);
    }

    /// <summary>Sends the given bearer token; none when it is null.</summary>
    public Task<T> GetAsync<T>(string endpoint, object query, string accessToken)
    {
        var request = CreateRequest(endpoint, query);
        if (accessToken != null)
            request.WithOAuthBearerToken(accessToken);
        return SendAsync<T>(() => request.GetAsync(), true);
    }

    public Task PostAsync(string endpoint, object body) => PostAsync<object>(endpoint, body);

    public Task<T> PostAsync<T>(string endpoint, object body)
    {
        return SendAuthorizedAsync<T>(CreateRequest(endpoint), request => request.PostAsync(JsonContent(body)));
    }

    /// <summary>Posts a multipart form (a file upload) as it is.</summary>
    public Task PostFormAsync(string endpoint, HttpContent form)
    {
        return SendAuthorizedAsync<object>(CreateRequest(endpoint), request => request.PostAsync(form));
    }

    public Task<T> PostAnonymousAsync<T>(string endpoint, object body)
    {
        return SendAsync<T>(() => CreateRequest(endpoint).PostAsync(JsonContent(body)), true);
    }

    public Task<T> PutAsync<T>(string endpoint, object body = null)
    {
        return SendAuthorizedAsync<T>(CreateRequest(endpoint), request => request.PutAsync(JsonContent(body)));
    }

    /// <summary>
    /// Sends with the user's access token; when the server no longer takes it (401) the token is
    /// refreshed once and the call sent again.
    /// </summary>
    private async Task<T> SendAuthorizedAsync<T>(IFlurlRequest request, Func<IFlurlRequest, Task<IFlurlResponse>> send, bool wrapped = true)
    {
        var accessToken = await GetAccessTokenAsync();
        try
        {
            return await SendAsync<T>(() => send(request.WithOAuthBearerToken(accessToken)), wrapped);
        }
        catch (HttpExceptionHandler ex) when (ex.StatusCode == HttpStatusCode.Unauthorized)
        {
            accessToken = await RefreshAccessTokenAsync();
            return await SendAsync<T>(() => send(request.WithOAuthBearerToken(accessToken)), wrapped);
        }
    }

    private IFlurlRequest CreateRequest(string endpoint, object query = null)
    {
        var request = new Url(Constants.BaseUrl).AppendPathSegment(endpoint).SetQueryParams(query).WithHeader("Accept", "application/json");
        if (_applicationContext.CurrentTenant != null)
            request.WithHeader(_multiTenancyConfig.TenantIdResolveKey, _applicationContext.CurrentTenant.TenantId);
        return request;
    }

    private async Task<string> GetAccessTokenAsync()
    {
        if (_accessTokenManager.IsRefreshTokenExpired)
            throw new RefreshTokenExpiredException();
        if (_accessTokenManager.IsAccessTokenExpired)
            return await RefreshAccessTokenAsync();
        return _accessTokenManager.GetAccessToken();
    }

    /// <summary>A refresh that the server refuses ends the session: the user has to sign in again.</summary>
    private async Task<string> RefreshAccessTokenAsync()
    {
        try
        {
            return await _accessTokenManager.RefreshTokenAsync();
        }
        catch (Exception ex) when (ex is UserFriendlyException or ApplicationException)
        {
            throw new RefreshTokenExpiredException(ex.Message);
        }
    }

    private static HttpContent JsonContent(object body)
    {
        return new StringContent(JsonConvert.SerializeObject(body), System.Text.Encoding.UTF8, "application/json");
    }

    private static async Task<T> SendAsync<T>(Func<Task<IFlurlResponse>> send, bool wrapped)
    {
        string answer;
        try
        {
            var response = await send();
            answer = await response.GetStringAsync();
        }
        catch (FlurlHttpException ex) when (ex.StatusCode == null)
        {
            // No answer came (no connection, a time-out): the shown message says which call failed and why.
            var error = new AbpInternalServerError { error = new AbpInternalServerErrorInfo { message = ex.Message } };
            throw new HttpExceptionHandler(0, JsonConvert.SerializeObject(error));
        }
        catch (FlurlHttpException ex)
        {
            throw new HttpExceptionHandler((HttpStatusCode)ex.StatusCode.Value, await ex.GetResponseStringAsync());
        }

        if (!wrapped)
            return JsonConvert.DeserializeObject<T>(answer);

        var ajaxResponse = JsonConvert.DeserializeObject<AjaxResponse<T>>(answer);
        if (!ajaxResponse.Success)
            throw new UserFriendlyException(ajaxResponse.Error?.Message);
        return ajaxResponse.Result;
    }
}

public class AppServiceBase
{
    /// <summary>An application service's method, or with appService false a plain API controller's.</summary>
    protected string GetEndpoint(string serviceSegment, string method, bool appService = true)
    {
        return appService ? $"api/services/app/{serviceSegment}/{method}" : $"api/{serviceSegment}/{method}";
    }
}

public class UserConfigurationService : ISingletonAsSelf
{
    private readonly AbpApiClient _apiClient;

    public UserConfigurationService(AbpApiClient apiClient)
    {
        _apiClient = apiClient;
    }

    /// <summary>The configuration and texts of the current language; before sign-in the anonymous one.</summary>
    public Task<AbpUserConfigurationDto> GetAsync(bool isUserLoggedIn)
    {
        const string endpoint = "AbpUserConfiguration/GetAll";
        return isUserLoggedIn ? _apiClient.GetAsync<AbpUserConfigurationDto>(endpoint) : _apiClient.GetAsync<AbpUserConfigurationDto>(endpoint, null, (string)null);
    }
}

/// <summary>The handler of the token calls' own HTTP clients.</summary>
public class BaseHttpHandler : HttpClientHandler
{
}
