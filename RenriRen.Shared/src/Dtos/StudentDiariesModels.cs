/*
 * Defines the student diary shapes. A compact item lists lessons, with an input that selects it by
 * student and academic period. A fuller record lists one lesson on a given date, with an input
 * that selects it by student and date. The full record repeats the item's lesson fields and adds
 * notes, a video string, a PDF id, the diary date and the teacher's names. Lesson start and end
 * times are strings rather than DateTime values, so their format is set by whoever fills them.
 */
using AbpFramework.Models;

namespace RenriRen.Shared.Dtos;

public class StudentDiaryItem
{
    public string LessonName { get; set; }
    public string? LessonType { get; set; }
    public DiaryState LessonState { get; set; }
    public string LessonStart { get; set; }
    public string LessonEnd { get; set; }
    public string? ClassRoom { get; set; }
    public string? Course { get; set; }

    public string? LiveParameters { get; set; }
    public bool HasLive { get; set; }

    /// <summary>
    /// Joins the lesson name and the enum member name with a space. A null LessonName gives a
    /// leading space before the state name.
    /// </summary>
    public override string ToString()
    {
        return $"{LessonName} {LessonState.ToString()}";
    }
}

public class StudentDashboardDiaryInput
{
    public int StudentId { get; set; }
    public int AcademicPeriodId { get; set; }
}

public class StudentDiaryDto
{
    public string LessonName { get; set; }
    public string? LessonType { get; set; }
    public DiaryState LessonState { get; set; }
    public string LessonStart { get; set; }
    public string LessonEnd { get; set; }
    public string? ClassRoom { get; set; }
    public string? LiveParameters { get; set; }
    public bool HasLive { get; set; }

    public string? LessonNotes { get; set; }
    public string? LessonVideo { get; set; }

    /// <summary>
    /// Holds only an id that refers to the PDF, not the file's contents.
    /// </summary>
    public Guid? LessonPdfId { get; set; }

    public DateTime DiaryDate { get; set; }
    public string? Course { get; set; }
    public string? TeacherFirstName { get; set; }
    public string? TeacherLastName { get; set; }
}

public class StudentDiaryInput
{
    public int StudentId { get; set; }
    public DateTime Date { get; set; }
}
