/*
 * SQLite row for the TakenAbsences table, identifying a lesson by name, date, start time, teacher,
 * classroom and course.
 */
using SQLite;

namespace RenriRen.Shared.Models.Database;

[Table("TakenAbsences")]
public class TakenAbsencesDbModel : BaseDbModel
{
	public string LessonName { get; set; }
	public DateTime Date { get; set; }
	public string LessonStart { get; set; }
	public int TeacherId { get; set; }
	public string ClassRoom { get; set; }
	public string Course { get; set; }

}
