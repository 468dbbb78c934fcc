namespace RenriRen.Shared.Dtos.Profile;

/// <summary>
/// The signed-in user's current password and the new one.
/// </summary>
public class ChangePasswordInput
{
    public string CurrentPassword { get; set; }
    public string NewPassword { get; set; }
}
