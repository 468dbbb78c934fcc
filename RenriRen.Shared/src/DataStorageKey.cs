/*
 * String keys under which DataStorageManager reads the session's token, login, tenant and language
 * data.
 */
namespace RenriRen.Shared;

public class DataStorageKey
{
    public const string CurrentSession_TokenInfo = "CurrentSession.TokenInfo";
    public const string CurrentSession_LoginInfo = "CurrentSession.LoginInfo";
    public const string CurrentSession_TenantInfo = "CurrentSession.TenantInfo";
    public const string CurrentSession_LanguageInfo = "CurrentSession.LanguageInfo";
}
