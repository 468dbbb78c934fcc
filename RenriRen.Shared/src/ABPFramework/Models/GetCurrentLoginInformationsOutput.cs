namespace AbpFramework.Models;

/// <summary>
/// The signed-in user, their school and the application version. Same property names as
/// MigrationModels.CurrentLoginInformationPersistanceModel, so the stored copy maps onto it.
/// </summary>
public class GetCurrentLoginInformationsOutput
{
    public UserLoginInfoDto User { get; set; }

    public TenantLoginInfoDto Tenant { get; set; }

    public ApplicationInfoDto Application { get; set; }
}

/// <summary>
/// Role is "teacher", "student" or "parent"; only the id of that role is set, the others are null.
/// </summary>
public class UserLoginInfoDto : EntityDto<long>
{
    public string Name { get; set; }

    public string Surname { get; set; }

    public string UserName { get; set; }

    public string EmailAddress { get; set; }

    public string ProfilePictureId { get; set; }

    public string Course { get; set; }

    public string EducationClassDirection { get; set; }

    public string Role { get; set; }

    public int CurrentAcademicPeriodId { get; set; }

    public string CurrentAcademicPeriodName { get; set; }

    public string TeacherTotalHoursCurrentMonth { get; set; }

    public int? TeacherId { get; set; }

    public int? StudentId { get; set; }

    public int? ParentId { get; set; }
}

/// <summary>
/// The school's details shown in the menu pages (contact, terms, privacy policy) and its logo id.
/// </summary>
public class TenantLoginInfoDto : EntityDto
{
    public string TenancyName { get; set; }

    public string Name { get; set; }

    public Guid? LogoId { get; set; }

    public string LogoFileType { get; set; }

    public string Phone { get; set; }

    public string Email { get; set; }

    public string Address { get; set; }

    public string URL { get; set; }

    public string Terms { get; set; }

    public string PrivacyPolicy { get; set; }
}

public class ApplicationInfoDto
{
    public string Version { get; set; }

    public DateTime ReleaseDate { get; set; }
}

public class UpdateUserSignInTokenOutput
{
    public string SignInToken { get; set; }

    public string EncodedUserId { get; set; }

    public string EncodedTenantId { get; set; }
}
