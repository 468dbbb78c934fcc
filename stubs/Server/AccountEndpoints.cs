// Stand-in for the school's server (not the real one): token, account, session, configuration and profile endpoints.
using System.Globalization;

namespace RenriRen.Server;

public static class AccountEndpoints
{
    class AccountInput
    {
        public string UserNameOrEmailAddress { get; set; }
        public string Password { get; set; }
        public string ActivationCode { get; set; }
    }

    class TenantInput { public string TenancyName { get; set; } }

    class ResetPasswordInput
    {
        public long UserId { get; set; }
        public string ResetCode { get; set; }
        public string Password { get; set; }
    }

    class ChangePasswordInput
    {
        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
    }

    class LanguageInput { public string LanguageName { get; set; } }

    class PictureInput { public string FileToken { get; set; } }

    record AuthenticateResult(string AccessToken, string EncryptedAccessToken, int ExpireInSeconds, string RefreshToken,
        int RefreshTokenExpireInSeconds, long UserId, bool ShouldResetPassword, string PasswordResetCode);

    record Language(string Name, string DisplayName, string Culture, string CultureDisplayName, string Icon);

    static readonly Language[] Languages =
    [
        new("el", "Ελληνικά", "el-GR", "Ελληνικά (Ελλάδα)", "famfamfam-flags gr"),
        new("en", "English", "en-GB", "English (United Kingdom)", "famfamfam-flags gb")
    ];

    public static void Map(WebApplication app, School school)
    {
        app.MapPost("api/TokenAuth/Authenticate", async (HttpContext ctx) =>
        {
            var input = await Api.Body<AccountInput>(ctx);
            var user = Auth.FindUser(ctx, school, input.UserNameOrEmailAddress);
            if (user is { Password: null }) throw Api.Fail("Login failed!", "The user is not registered yet");
            if (user == null || user.Password != input.Password) throw Api.Fail("Login failed!", "Invalid user name or password");
            if (!user.IsActive || school.Tenant(user.TenantId)?.IsActive != true) throw Api.Fail("Login failed!", "The user or the school is not active");
            if (user.ShouldChangePassword)
            {
                user.PasswordResetCode = Auth.NewCode();
                return Api.Ok(new AuthenticateResult(null, null, 0, null, 0, user.Id, true, user.PasswordResetCode));
            }
            var access = Auth.Issue(school, user, Auth.Access);
            return Api.Ok(new AuthenticateResult(access, access, Auth.Lifetime(school, Auth.Access),
                Auth.Issue(school, user, Auth.Refresh), Auth.Lifetime(school, Auth.Refresh), user.Id, false, null));
        });

        app.MapPost("api/TokenAuth/RefreshToken", (HttpContext ctx) =>
        {
            var user = Auth.Read(school, ctx.Request.Query["refreshToken"].ToString(), Auth.Refresh)
                ?? throw new ApiException(401, "Refresh token is not valid!", "The refresh token is not valid or has expired");
            var access = Auth.Issue(school, user, Auth.Access);
            return Api.Ok(new { accessToken = access, encryptedAccessToken = access, expireInSeconds = Auth.Lifetime(school, Auth.Access) });
        });

        app.MapPost("api/TokenAuth/CanRegister", async (HttpContext ctx) =>
        {
            var input = await Api.Body<AccountInput>(ctx);
            return Api.Ok(Auth.RegisterState(school, Auth.FindUser(ctx, school, input.UserNameOrEmailAddress), input.ActivationCode));
        });

        app.MapPost("api/TokenAuth/Register", async (HttpContext ctx) =>
        {
            var input = await Api.Body<AccountInput>(ctx);
            var user = Auth.FindUser(ctx, school, input.UserNameOrEmailAddress);
            switch (Auth.RegisterState(school, user, input.ActivationCode))
            {
                case 1: throw Api.Fail("Registration failed!", "Invalid account code or activation code");
                case 2: throw Api.Fail("Registration failed!", "The user is already registered");
            }
            Auth.CheckPassword(input.Password);
            user.Password = input.Password;
            return Api.Ok();
        });

        app.MapPost("api/services/app/Account/IsTenantAvailableByOrganizationalCode", async (HttpContext ctx) =>
        {
            var input = await Api.Body<TenantInput>(ctx);
            var tenant = school.TenantByName(input.TenancyName);
            if (tenant == null) return Api.Ok(new { state = 3, tenantId = (int?)null, serverRootAddress = (string)null, organizationName = (string)null });
            if (!tenant.IsActive) return Api.Ok(new { state = 2, tenantId = (int?)null, serverRootAddress = (string)null, organizationName = tenant.Name });
            var root = $"{ctx.Request.Scheme}://{ctx.Request.Host}{ctx.Request.PathBase}/";
            return Api.Ok(new { state = 1, tenantId = (int?)tenant.Id, serverRootAddress = root, organizationName = tenant.Name });
        });

        var resetPassword = async (HttpContext ctx) =>
        {
            var input = await Api.Body<ResetPasswordInput>(ctx);
            var user = school.User(input.UserId);
            if (user == null || string.IsNullOrEmpty(user.PasswordResetCode) || user.PasswordResetCode != input.ResetCode)
                throw Api.Fail("Password reset failed!", "The reset code is not valid");
            Auth.CheckPassword(input.Password);
            user.Password = input.Password;
            user.ShouldChangePassword = false;
            user.PasswordResetCode = null;
            return Api.Ok(new { canLogin = true, userName = user.UserName });
        };
        app.MapPost("api/Account/ResetPassword", resetPassword);
        app.MapPost("api/services/app/Account/ResetPassword", resetPassword);

        app.MapGet("api/services/app/Session/GetCurrentLoginInformations", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var tenant = school.Tenant(user.TenantId);
            var period = school.CurrentPeriod(tenant.Id);
            var teacher = school.TeacherOf(user);
            var student = school.StudentOf(user);
            var courses = student != null && period != null ? school.CoursesOf(student, period.Id).ToList() : [];
            var hours = teacher == null ? null
                : (period == null ? 0 : school.TeacherHoursThisMonth(teacher.Id, period.Id)).ToString(CultureInfo.InvariantCulture);
            var logo = tenant.LogoId is Guid logoId ? school.Binary(logoId, tenant.Id) : null;
            return Api.Ok(new
            {
                user = new
                {
                    id = user.Id,
                    name = user.Name,
                    surname = user.Surname,
                    userName = user.UserName,
                    emailAddress = user.EmailAddress,
                    profilePictureId = user.ProfilePictureId?.ToString(),
                    course = courses.Count > 0 ? string.Join(", ", courses.Select(c => c.Name)) : null,
                    educationClassDirection = courses.FirstOrDefault()?.EducationClassDirection,
                    role = user.Role,
                    currentAcademicPeriodId = period?.Id ?? 0,
                    currentAcademicPeriodName = period?.Name,
                    teacherTotalHoursCurrentMonth = hours,
                    teacherId = teacher?.Id,
                    studentId = student?.Id,
                    parentId = school.ParentOf(user)?.Id
                },
                tenant = new
                {
                    id = tenant.Id,
                    tenancyName = tenant.TenancyName,
                    name = tenant.Name,
                    logoId = tenant.LogoId,
                    logoFileType = logo?.ContentType,
                    phone = tenant.Phone,
                    email = tenant.Email,
                    address = tenant.Address,
                    url = tenant.Url,
                    terms = tenant.Terms,
                    privacyPolicy = tenant.PrivacyPolicy
                },
                application = new { version = school.Application.Version, releaseDate = school.Application.ReleaseDate }
            });
        });

        app.MapGet("AbpUserConfiguration/GetAll", (HttpContext ctx) =>
        {
            var user = Auth.CurrentUser(ctx, school);
            var tenant = user != null ? school.Tenant(user.TenantId) : Auth.Tenant(ctx, school);
            var current = ChooseLanguage(ctx, user, tenant);
            var languages = Languages.Select(l => new
            {
                name = l.Name,
                displayName = l.DisplayName,
                icon = l.Icon,
                isDefault = l.Name == (tenant?.DefaultLanguage ?? "el"),
                isDisabled = false,
                isRightToLeft = false
            }).ToList();
            return Api.Ok(new
            {
                localization = new
                {
                    currentCulture = new { name = current.Culture, displayName = current.CultureDisplayName },
                    currentLanguage = languages.First(l => l.name == current.Name),
                    languages,
                    values = new Dictionary<string, Dictionary<string, string>>
                    {
                        ["PelsaNia"] = school.Texts.GetValueOrDefault(current.Name) ?? new()
                    }
                },
                auth = new { allPermissions = new { }, grantedPermissions = new { } }
            });
        });

        app.MapGet("api/services/app/Profile/GetProfilePictureById", (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var query = ctx.Request.Query;
            var raw = query["profilePictureId"].FirstOrDefault() ?? query["id"].FirstOrDefault();
            var picture = Guid.TryParse(raw, out var id) ? school.Binary(id, user.TenantId) : null;
            return Api.Ok(new { profilePicture = picture == null ? "" : Convert.ToBase64String(picture.Bytes) });
        });

        app.MapPost("api/Profile/UploadProfilePicture", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            if (!ctx.Request.HasFormContentType) throw new ApiException(400, "The picture must be sent as a form");
            var form = await ctx.Request.ReadFormAsync();
            var file = form.Files["file"] ?? form.Files.FirstOrDefault();
            if (!Guid.TryParse(form["FileToken"], out var token) || file == null)
                throw new ApiException(400, "The form needs a file and a FileToken guid");
            using var bytes = new MemoryStream();
            await file.CopyToAsync(bytes);
            school.BinaryObjects.RemoveAll(b => b.Id == token);
            var fileName = form["FileName"].FirstOrDefault() ?? file.FileName;
            school.BinaryObjects.Add(new BinaryObject
            {
                Id = token, TenantId = user.TenantId, ContentType = file.ContentType, FileName = fileName, Bytes = bytes.ToArray()
            });
            return Api.Ok(new { fileToken = token, fileName, fileType = file.ContentType });
        });

        app.MapPut("api/services/app/Profile/UpdateProfilePicture", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = await Api.Body<PictureInput>(ctx);
            if (!Guid.TryParse(input.FileToken, out var token) || school.Binary(token, user.TenantId) == null)
                throw Api.Fail("The uploaded picture was not found", $"No file was uploaded with the token {input.FileToken}");
            user.ProfilePictureId = token;
            foreach (var person in school.PersonsOf(user)) person.PictureId = token;
            return Api.Ok();
        });

        app.MapPost("api/services/app/Profile/ChangePassword", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = await Api.Body<ChangePasswordInput>(ctx);
            if (user.Password != input.CurrentPassword) throw Api.Fail("Your current password is wrong");
            Auth.CheckPassword(input.NewPassword);
            user.Password = input.NewPassword;
            return Api.Ok();
        });

        app.MapPost("api/services/app/Profile/ChangeLanguage", async (HttpContext ctx) =>
        {
            var user = Auth.RequireUser(ctx, school);
            var input = await Api.Body<LanguageInput>(ctx);
            var language = Languages.FirstOrDefault(l => string.Equals(l.Name, input.LanguageName, StringComparison.OrdinalIgnoreCase))
                ?? throw Api.Fail("Unknown language", $"There is no language {input.LanguageName}");
            user.Language = language.Name;
            return Api.Ok();
        });
    }

    /// <summary>The user's language, else the .AspNetCore.Culture header (uic, then c), else Accept-Language, else the tenant's.</summary>
    static Language ChooseLanguage(HttpContext ctx, User user, Tenant tenant)
    {
        var wanted = new List<string> { user?.Language };
        var culture = ctx.Request.Headers[".AspNetCore.Culture"].ToString().Split('|').Select(p => p.Split('=')).Where(kv => kv.Length == 2);
        wanted.AddRange(culture.OrderByDescending(kv => kv[0].Trim() == "uic").Select(kv => kv[1]));
        wanted.AddRange(ctx.Request.GetTypedHeaders().AcceptLanguage.OrderByDescending(l => l.Quality ?? 1).Select(l => l.Value.Value));
        wanted.Add(tenant?.DefaultLanguage);
        return wanted.Select(w => Languages.FirstOrDefault(l => l.Name == w?.Split('-')[0].Trim().ToLowerInvariant()))
            .FirstOrDefault(l => l != null) ?? Languages[0];
    }
}
