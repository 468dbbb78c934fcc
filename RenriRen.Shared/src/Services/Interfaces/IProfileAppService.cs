using System.Net.Http;
using RenriRen.Shared.Dtos.Profile;

namespace RenriRen.Shared.Services.Interfaces;

/// <summary>
/// The signed-in user's profile: password, language and pictures. GetProfilePictureById fetches any
/// stored picture or file by its id.
/// </summary>
public interface IProfileAppService
{
    Task ChangePassword(ChangePasswordInput input);

    Task ChangeLanguage(ChangeUserLanguageDto input);

    Task<GetProfilePictureOutput> GetProfilePictureById(Guid profilePictureId);

    Task UploadProfilePicture(MultipartFormDataContent form);

    Task UpdateProfilePicture(UpdateProfilePictureInput input);
}
