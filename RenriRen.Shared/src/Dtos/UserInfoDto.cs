/*
 * Holds a user's course, class direction, and current academic period id and name.
 */
namespace RenriRen.Shared.Dtos;

public class UserInfoDto
{
    public string Course { get; set; }
    public string EducationClassDirection { get; set; }
    public int CurrentAcademicPeriodId { get; set; }
    public string? CurrentAcademicPeriodName { get; set; }
}
