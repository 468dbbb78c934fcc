/*
 * SQLite row for the LessonStarted table, holding a started flag with a teacher's lesson date,
 * name, classroom, start time and course.
 */
using System;
using SQLite;
namespace RenriRen.Shared.Models.Database;

[Table("LessonStarted")]
public class LessonStartedDbModel : BaseDbModel
{
    public bool HasLessonStarted { get; set; }
    public DateTime Date { get; set; }
    public int TeacherId { get; set; }
    public string LessonName { get; set; }
    public string ClassRoom { get; set; }
    public string LessonStart { get; set; }
    public string Course { get; set; }
}
