/*
 * Plain property containers with no behaviour. CurrentLoginInformationPersistanceModel groups a
 * user, a tenant and an application record, each defined as a separate class below.
 * TenantInformationPersistanceModel stands on its own. Nothing here validates or links the values:
 * whoever fills these objects decides their content, and reference properties that are never set
 * stay null.
 */
using AbpFramework.Models;

namespace RenriRen.Shared.MigrationModels;

public class CurrentLoginInformationPersistanceModel
{
    public UserLoginInfoPersistanceModel User { get; set; }

    public TenantLoginInfoPersistanceModel Tenant { get; set; }

    public ApplicationInfoPersistanceModel Application { get; set; }
}
public class UserLoginInfoPersistanceModel : EntityDto<long>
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
    /// <summary>
    /// TeacherId, StudentId and ParentId are non-nullable longs, so an id that was never set reads
    /// as 0 rather than null; CurrentAcademicPeriodId likewise defaults to 0.
    /// </summary>
    public long TeacherId { get; set; }
    public long StudentId { get; set; }
    public long ParentId { get; set; }


}
public class TenantLoginInfoPersistanceModel : EntityDto
{
    public string TenancyName { get; set; }

    public string Name { get; set; }
    /// <summary>
    /// Nullable, so a tenant without a logo keeps null here.
    /// </summary>
    public Guid? LogoId { get; set; }

    public string LogoFileType { get; set; }

    public string Phone { get; set; }

    public string Email { get; set; }

    public string Address { get; set; }

    public string URL { get; set; }

    public string Terms { get; set; }

    public string PrivacyPolicy { get; set; }
}

public class ApplicationInfoPersistanceModel
{
    public string Version { get; set; }

    public DateTime ReleaseDate { get; set; }
}

public class TenantInformationPersistanceModel
{
    public string TenancyName { get; set; }

    public string OrganizationName { get; set; }

    public int TenantId { get; set; }
}
