namespace RenriRen.Shared.Dtos.Profile;

/// <summary>
/// Makes the picture uploaded under FileToken the user's profile picture.
/// </summary>
public class UpdateProfilePictureInput
{
    public string FileToken { get; set; }
}
