namespace RenriRen.Shared.Services;

/// <summary>
/// The login result. The expiry dates are set on the device after login; the whole object is saved
/// as JSON and read back, so every property has a setter. When ShouldResetPassword is true the user
/// must set a new password with PasswordResetCode before going on.
/// </summary>
public class AbpAuthenticateResultModel
{
    public string AccessToken { get; set; }

    public string RefreshToken { get; set; }

    public DateTime AccessTokenExpireDate { get; set; }

    public DateTime RefreshTokenExpireDate { get; set; }

    public long UserId { get; set; }

    public bool ShouldResetPassword { get; set; }

    public string PasswordResetCode { get; set; }
}
