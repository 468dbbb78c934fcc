/*
 * Adds a read-only string form of the inherited LessonDate, built from its plain ToString on every
 * read.
 */
using RenriRen.Shared.Dtos;

namespace RenriRen.Shared.Models.Courses;
public class TeacherDiariesListItem : TeacherDashboardDiaryDto
{
    public string LessonDateStr
    {
        get { return this.LessonDate.ToString(); }
    }
}
