using AbpFramework.Interfaces;

namespace AbpFramework;

/// <summary>
/// An error whose message is meant for the user; the screens show it as it is.
/// </summary>
public class UserFriendlyException : Exception, IHasErrorCode
{
    public int Code { get; set; }

    public UserFriendlyException(string message)
        : base(message)
    {
    }

    public UserFriendlyException(int code, string message)
        : base(message)
    {
        Code = code;
    }
}

/// <summary>
/// The refresh token has expired, so the user has to sign in again.
/// </summary>
public class RefreshTokenExpiredException : Exception
{
    public RefreshTokenExpiredException()
        : base("The refresh token has expired.")
    {
    }

    public RefreshTokenExpiredException(string message)
        : base(message)
    {
    }
}
