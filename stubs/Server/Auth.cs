// Stand-in for the school's server (not the real one): tokens, the tenant and the signed-in user, password rules.
using System.Security.Cryptography;
using System.Text;

namespace RenriRen.Server;

public static class Auth
{
    public const string TenantHeader = "Abp.TenantId";
    public const char Access = 'a';
    public const char Refresh = 'r';

    public static int Lifetime(School school, char kind) => kind == Access
        ? school.Settings.AccessTokenSeconds ?? 24 * 3600
        : school.Settings.RefreshTokenSeconds ?? 365 * 24 * 3600;

    /// <summary>
    /// A self-contained token "kind.userId.tenantId.expiry.signature" (HMAC-SHA256, hex), so tokens
    /// survive a restart and need no URL encoding.
    /// </summary>
    public static string Issue(School school, User user, char kind)
    {
        var expiry = DateTimeOffset.UtcNow.AddSeconds(Lifetime(school, kind)).ToUnixTimeSeconds();
        var payload = $"{kind}.{user.Id}.{user.TenantId}.{expiry}";
        return $"{payload}.{Sign(school, payload)}";
    }

    /// <summary>The active user the token names, or null when the token is not valid, of another kind or expired.</summary>
    public static User Read(School school, string token, char kind)
    {
        var parts = token?.Split('.');
        if (parts is not { Length: 5 } || parts[0] != kind.ToString()) return null;
        var payload = string.Join('.', parts[..4]);
        if (!CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(Sign(school, payload)), Encoding.ASCII.GetBytes(parts[4])))
            return null;
        if (!long.TryParse(parts[1], out var userId) || !int.TryParse(parts[2], out var tenantId) || !long.TryParse(parts[3], out var expiry))
            return null;
        if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= expiry) return null;
        var user = school.User(userId);
        return user is { IsActive: true } && user.TenantId == tenantId && school.Tenant(tenantId)?.IsActive == true ? user : null;
    }

    static string Sign(School school, string payload) =>
        Convert.ToHexString(HMACSHA256.HashData(Encoding.UTF8.GetBytes(school.Settings.TokenKey ?? ""), Encoding.UTF8.GetBytes(payload))).ToLowerInvariant();

    /// <summary>The user of the bearer token, or null.</summary>
    public static User CurrentUser(HttpContext ctx, School school)
    {
        var header = ctx.Request.Headers.Authorization.ToString();
        return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? Read(school, header[7..].Trim(), Access) : null;
    }

    public static User RequireUser(HttpContext ctx, School school) =>
        CurrentUser(ctx, school) ?? throw new ApiException(401, "Current user did not login to the application!");

    /// <summary>The caller's teacher, which teacherId must name; else 403.</summary>
    public static Teacher OwnTeacher(HttpContext ctx, School school, int teacherId)
    {
        var teacher = school.TeacherOf(RequireUser(ctx, school));
        if (teacher == null || teacher.Id != teacherId) throw new ApiException(403, "You can only see and change your own teacher data");
        return teacher;
    }

    /// <summary>The student, when the caller is that student or one of their parents; else 403.</summary>
    public static Student ReadableStudent(HttpContext ctx, School school, int studentId)
    {
        var user = RequireUser(ctx, school);
        var student = school.Students.FirstOrDefault(s => s.Id == studentId && s.TenantId == user.TenantId);
        var parent = school.ParentOf(user);
        var allowed = student != null && (student.UserId == user.Id
            || parent != null && school.ParentStudents.Any(l => l.ParentId == parent.Id && l.StudentId == student.Id));
        return allowed ? student : throw new ApiException(403, "You can only see your own or your children's data");
    }

    /// <summary>The tenant from the Abp.TenantId header, else the bearer token, else the first 4 characters of the user name.</summary>
    public static Tenant Tenant(HttpContext ctx, School school, string userName = null)
    {
        if (int.TryParse(ctx.Request.Headers[TenantHeader].ToString(), out var id)) return school.Tenant(id);
        var user = CurrentUser(ctx, school);
        if (user != null) return school.Tenant(user.TenantId);
        return userName?.Length >= 4 ? school.TenantByName(userName[..4]) : null;
    }

    /// <summary>The user of that name or e-mail in the tenant resolved for it, or null.</summary>
    public static User FindUser(HttpContext ctx, School school, string userNameOrEmail)
    {
        var tenant = Tenant(ctx, school, userNameOrEmail);
        return tenant == null || string.IsNullOrEmpty(userNameOrEmail) ? null : school.UserByName(tenant.Id, userNameOrEmail);
    }

    public static string NewCode() => Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();

    /// <summary>The app's rules (PasswordValidationType): lower, upper, digit, symbol, at least 7 characters.</summary>
    public static void CheckPassword(string password)
    {
        password ??= "";
        var missing = new List<string>();
        if (!password.Any(char.IsLower)) missing.Add("a lowercase letter");
        if (!password.Any(char.IsUpper)) missing.Add("an uppercase letter");
        if (!password.Any(char.IsDigit)) missing.Add("a number");
        if (!password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c))) missing.Add("a symbol");
        if (password.Length < 7) missing.Add("at least 7 characters");
        if (missing.Count > 0)
            throw Api.Fail("The password does not meet the rules", "The password needs " + string.Join(", ", missing) + ".");
    }

    /// <summary>0 may register, 1 unknown user or wrong activation code, 2 already registered.</summary>
    public static int RegisterState(School school, User user, string activationCode)
    {
        if (user == null || school.Tenant(user.TenantId)?.IsActive != true || user.ActivationCode != activationCode) return 1;
        return user.Password != null ? 2 : 0;
    }
}
