namespace RenriRen.Shared.Dtos;

/// <summary>
/// Sets a new password with the reset code the login returned.
/// </summary>
public class ResetPasswordInput
{
    public long UserId { get; set; }
    public string ResetCode { get; set; }
    public string Password { get; set; }
}

public class ResetPasswordOutput
{
    public bool CanLogin { get; set; }
    public string UserName { get; set; }
}
