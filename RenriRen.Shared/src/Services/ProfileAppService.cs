/*
 * Each method turns one profile call into a request through the injected AbpApiClient, at the
 * endpoint that GetEndpoint builds from "Profile" and the action name. It hands back the client's
 * task, so callers await the request and see any failure it raises.
 */
using System.Net.Http;
using RenriRen.Shared.Dtos.Profile;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Services;

/// <summary>
/// Client for the Profile endpoints of the API.
/// </summary>
public class ProfileAppService : AppServiceBase, IProfileAppService, ISingletonAsImplementedInterfaces
{
    const string serviceUrlSegment = "Profile";
    private AbpApiClient ApiClient { get; set; }

    public ProfileAppService(AbpApiClient apiClient)
    {
        ApiClient = apiClient;
    }

    public Task ChangePassword(ChangePasswordInput input)
    {
        return ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "ChangePassword"), input);
    }

    public Task ChangeLanguage(ChangeUserLanguageDto input)
    {
        return ApiClient.PostAsync(GetEndpoint(serviceUrlSegment, "ChangeLanguage"), input);
    }

    public Task<GetProfilePictureOutput> GetProfilePictureById(Guid profilePictureId)
    {
        return ApiClient.GetAsync<GetProfilePictureOutput>(GetEndpoint(serviceUrlSegment, "GetProfilePictureById"), new { profilePictureId });
    }

    /// <summary>
    /// The form goes to the Profile controller as it is (parts file, FileToken and FileName).
    /// </summary>
    public Task UploadProfilePicture(MultipartFormDataContent form)
    {
        // Unlike the other calls, this one passes false as GetEndpoint's third argument, and the
        // multipart form goes unchanged to PostFormAsync.
        return ApiClient.PostFormAsync(GetEndpoint(serviceUrlSegment, "UploadProfilePicture", false), form);
    }

    public Task UpdateProfilePicture(UpdateProfilePictureInput input)
    {
        // PutAsync's object result is not read; only the finished Task reaches the caller.
        return ApiClient.PutAsync<object>(GetEndpoint(serviceUrlSegment, "UpdateProfilePicture"), input);
    }
}
