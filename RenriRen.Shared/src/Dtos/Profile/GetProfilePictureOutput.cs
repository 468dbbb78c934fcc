/*
 * Output that holds one profile picture string, given through its only constructor.
 */
namespace RenriRen.Shared.Dtos.Profile;


public class GetProfilePictureOutput
{
    public string ProfilePicture { get; set; }

    public GetProfilePictureOutput(string profilePicture)
    {
        ProfilePicture = profilePicture;
    }
}
