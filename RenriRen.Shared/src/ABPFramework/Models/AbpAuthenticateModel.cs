namespace AbpFramework.Models;

/// <summary>
/// The login body posted to api/TokenAuth/Authenticate.
/// </summary>
public class AbpAuthenticateModel
{
    public string UserNameOrEmailAddress { get; set; }

    public string Password { get; set; }
}

/// <summary>
/// The registration body: the account code and activation code are checked by CanRegister, and the
/// password is set later, on the create-password step, before the account is registered.
/// </summary>
public class AbpRegisterModel
{
    public string UserNameOrEmailAddress { get; set; }

    public string ActivationCode { get; set; }

    public string Password { get; set; }
}

/// <summary>
/// The new access token returned by api/TokenAuth/RefreshToken.
/// </summary>
public class RefreshTokenResult
{
    public string AccessToken { get; set; }
}
