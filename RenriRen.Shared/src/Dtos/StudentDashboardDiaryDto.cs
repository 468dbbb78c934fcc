namespace RenriRen.Shared.Dtos;

/// <summary>
/// The student's dashboard entries grouped under one lesson date.
/// </summary>
public class StudentDashboardDiaryDto
{
    public DateTime LessonDate { get; set; }
    public IList<StudentDiaryItem> Diaries { get; set; }
}
