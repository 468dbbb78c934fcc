namespace RenriRen.Shared.MigrationModels;

/// <summary>
/// The stored sign-in result; same property names as Services.AbpAuthenticateResultModel, so it
/// maps onto it by name.
/// </summary>
public class AuthenticateResultPersistanceModel
{
    public string AccessToken { get; set; }

    public string RefreshToken { get; set; }

    public DateTime AccessTokenExpireDate { get; set; }

    public DateTime RefreshTokenExpireDate { get; set; }

    public long UserId { get; set; }

    public bool ShouldResetPassword { get; set; }

    public string PasswordResetCode { get; set; }
}
