/*
 * Defines the teacher dashboard diary shapes: one date with its list of lesson items, and the
 * input that selects them by teacher and academic period. The constructor creates an empty Diaries
 * list.
 */
using System.Text.Json.Serialization;

namespace RenriRen.Shared.Dtos;

public class TeacherDashboardDiaryDto
{
    public TeacherDashboardDiaryDto()
    {
        Diaries = new List<TeacherDiaryItem>();
    }

    public DateTime LessonDate { get; set; }

    public IList<TeacherDiaryItem> Diaries { get; set; }


    /// <summary>
    /// Writes the date in its default string form followed by the number of items. Three diaries
    /// give the date, a space, then "3". This throws if Diaries has been set to null.
    /// </summary>
    public override string ToString()
    {
        return $"{LessonDate.ToString()} {Diaries.Count()}";
    }
}

public class TeacherDiaryItem
{
    public string LessonName { get; set; }
    public string LessonType { get; set; }
    public DiaryState LessonState { get; set; }
    public string LessonStart { get; set; }
    public string LessonEnd { get; set; }
    public string? ClassRoom { get; set; }
    public string? Course { get; set; }

    public string? LiveParameters { get; set; }
    public bool HasLive { get; set; }
}

public class TeacherDashboardDiaryInput
{
    public int TeacherId { get; set; }
    public int AcademicPeriodId { get; set; }
}
