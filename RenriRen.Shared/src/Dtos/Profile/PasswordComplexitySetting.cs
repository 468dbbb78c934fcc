namespace RenriRen.Shared.Dtos.Profile;

/// <summary>
/// The rules a new password must meet.
/// </summary>
public class PasswordComplexitySetting
{
    public bool RequireDigit { get; set; }
    public bool RequireLowercase { get; set; }
    public bool RequireNonAlphanumeric { get; set; }
    public bool RequireUppercase { get; set; }
    public int RequiredLength { get; set; }
}
