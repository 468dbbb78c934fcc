/*
 * Defines the shapes used to create, list and filter student grades. The create shape carries
 * every foreign id a grade needs: student, periods, course, lesson, teacher and tenant. The list
 * shape instead carries display text such as lesson, evaluation, teacher and period names. A
 * filters shape returns the choices a student can pick from, and a separate input sends the chosen
 * ids back. That input's ToString writes only the ids that are set.
 */
using AbpFramework.Models;

namespace RenriRen.Shared.Dtos;

/// <summary>
/// Inherits an id of type int?, so the id may be null, for example before the grade has one.
/// </summary>
public class StudentGradeCreateDto : EntityDto<int?>
{
    public DateTime EvaluationDate { get; set; }
    public DateTime? GradeDate { get; set; }
    public int Effort { get; set; }
    /// <summary>
    /// The grade is kept as text, so its format is not checked here.
    /// </summary>
    public string GradeValue { get; set; }
    public string? Notes { get; set; }
    public int StudentId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int GradePeriodId { get; set; }
    public int CourseId { get; set; }
    /// <summary>
    /// Unlike the other ids, the evaluation id is nullable and may be left unset.
    /// </summary>
    public int? EvaluationId { get; set; }
    public int LessonId { get; set; }
    public int TeacherId { get; set; }
    public int TenantId { get; set; }
}

public class StudentGradeDto
{
    public string? LessonName { get; set; }
    public string? EvaluationName { get; set; }
    public int? EvaluationTypeMax { get; set; }
    public string GradeValue { get; set; }
    public DateTime EvaluationDate { get; set; }
    public DateTime? GradeDate { get; set; }
    
    public string? TeacherFirstName { get; set; }
    public string? TeacherLastName { get; set; }
    public Guid? TeacherPictureId { get; set; }
    public string? GradeNotes { get; set; }
    public string? AcademicPeriodName { get; set; }
    public string? GradePeriodName { get; set; }

    public int EvaluationTypeId { get; set; }
}

public class StudentGradeFiltersDto
{
    /// <summary>
    /// Each choice is a string key paired with an int value; the academic period is one pair, and
    /// the other fields are lists of pairs.
    /// </summary>
    public KeyValuePair<string, int> AcademicPeriod { get; set; }
    public IList<KeyValuePair<string, int>> GradePeriods { get; set; }
    public IList<KeyValuePair<string, int>> Lessons { get; set; }
    public IList<KeyValuePair<string, int>> Evaluations { get; set; }
}

public class StudentGradeFiltersInput
{
    public int StudentId { get; set; }
}

public class StudentGradeInput
{
    public int StudentId { get; set; }
    public int AcademicPeriodId { get; set; }
    public int GradePeriodId { get; set; }
    public int EvaluationId { get; set; }
    public int LessonId { get; set; }

    /// <summary>
    /// Appends each id only when it is above zero, so zero and negative values are left out.
    /// StudentId 5 with LessonId 7 gives "StudentId: 5 LessonId: 7". If StudentId is 0 and
    /// AcademicPeriodId is 3, the result is " AcademicPeriodId: 3", with a leading space. If every
    /// id is 0, the result is an empty string.
    /// </summary>
    public override string ToString()
    {
        var result = string.Empty;

        if (StudentId > 0)
        {
            result = $"StudentId: {StudentId}";
        }

        if (AcademicPeriodId > 0)
        {
            result = $"{result} AcademicPeriodId: {AcademicPeriodId}";
        }

        if (GradePeriodId > 0)
        {
            result = $"{result} GradePeriodId: {GradePeriodId}";
        }

        if (EvaluationId > 0)
        {
            result = $"{result} EvaluationId: {EvaluationId}";
        }

        if (LessonId > 0)
        {
            result = $"{result} LessonId: {LessonId}";
        }

        return result;
    }
}
