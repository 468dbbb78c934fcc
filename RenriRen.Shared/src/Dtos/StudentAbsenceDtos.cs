using AbpFramework.Models;

namespace RenriRen.Shared.Dtos;

/// <summary>
/// One student of a lesson in the teacher's absence list; AbsenceId is the stored absence, null
/// when none has been recorded yet.
/// </summary>
public class StudentAbsenceItem
{
    public int StudentId { get; set; }
    public int? AbsenceId { get; set; }
    public bool HasAbsence { get; set; }
    public string StudentFullName { get; set; }
}

/// <summary>
/// A null Id creates the absence row; an existing Id edits it.
/// </summary>
public class StudentAbsenceCreateDto : EntityDto<int?>
{
    public int DiaryId { get; set; }
    public int StudentId { get; set; }
    public int? AbsencesTypeId { get; set; }
    public bool HasAbsence { get; set; }
    public int TenantId { get; set; }
}

/// <summary>
/// One absence of a student. The "Absense" spelling is the server's field name.
/// </summary>
public class StudentAbsenceDto
{
    public DateTime AbsenseDate { get; set; }
    public DateTime AbsenseTimeFrom { get; set; }
    public DateTime AbsenseTimeTo { get; set; }
    public string AbsenceType { get; set; }
    public decimal? AbsenceHours { get; set; }
    public string LessonName { get; set; }
}

/// <summary>
/// Any id left at zero counts as not set (all lessons, all absence types).
/// </summary>
public class StudentAbsenceInput
{
    public int StudentId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int LessonId { get; set; }
    public int AbsenceTypeId { get; set; }
}

/// <summary>
/// The filter lists for one academic period; each pair maps a display name to its id.
/// </summary>
public class StudentAbsenceFiltersDto
{
    public KeyValuePair<string, int> AcademicPeriod { get; set; }
    public IList<KeyValuePair<string, int>> Lessons { get; set; }
    public IList<KeyValuePair<string, int>> AbsenceTypes { get; set; }
}

public class StudentAbsenceFiltersInput
{
    public int StudentId { get; set; }
}
