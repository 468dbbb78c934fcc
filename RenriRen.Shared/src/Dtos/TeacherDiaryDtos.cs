/*
 * Defines a teacher's view of one lesson diary, with its id, lesson fields, notes, a video string,
 * a PDF id and a list of student absences. The constructor creates an empty absences list, so
 * absences can be added at once. An input selects a diary by teacher and date.
 */
using AbpFramework.Models;

namespace RenriRen.Shared.Dtos;

public class TeacherDiaryDto
{
    public TeacherDiaryDto()
    {
        Absences = new List<StudentAbsenceItem>();
    }

    /// <summary>
    /// An id the teacher side keeps, unlike the student diary record.
    /// </summary>
    public int DiaryId { get; set; }
    public string LessonName { get; set; }
    public string LessonType { get; set; }
    public DiaryState LessonState { get; set; }
    public string LessonStart { get; set; }
    public string LessonEnd { get; set; }
    public string? ClassRoom { get; set; }

    public string? LiveParameters { get; set; }
    public bool HasLive { get; set; }

    public DateTime DiaryDate { get; set; }
    public string? Course { get; set; }

    public string? LessonNotes { get; set; }
    public string? LessonVideo { get; set; }

    public Guid? LessonPdfId { get; set; }

    public IList<StudentAbsenceItem> Absences { get; set; }
}

public class TeacherDiaryInput
{
    public int TeacherId { get; set; }
    public DateTime Date { get; set; }
}
