/*
 * Describes one graded evaluation for a course lesson. It holds course, lesson, evaluation and
 * period ids, with their names, plus counts of students and evaluations. It also holds one list of
 * student grade items. The constructor creates that list empty, so items can be added at once.
 */
using System.Text.Json.Serialization;

namespace RenriRen.Shared.Dtos;

public class TeacherGradeDto
{
    public TeacherGradeDto()
    {
        StudentGrades = new List<StudentGradeItem>();
    }

    public string? Course { get; set; }
    public string? LessonName { get; set; }
    public DateTime? GradeDate { get; set; }
    public DateTime EvaluationDate { get; set; }
    public int TotalStudents { get; set; }
    public int TotalEvaluations { get; set; }
    public int CourseId { get; set; }
    public int LessonId { get; set; }
    /// <summary>
    /// Nullable, so a grade entry may have no evaluation, while the grade period id is always an
    /// int.
    /// </summary>
    public int? EvaluationId { get; set; }
    public string? Evaluation { get; set; }
    public string? EvalParameters { get; set; }
    public int AcademicPeriodId { get; set; }

    public int GradePeriodId { get; set; }
    public string? GradePeriod { get; set; }

    public int EvaluationTypeId { get; set; }

    public IList<StudentGradeItem> StudentGrades { get; set; }
}
