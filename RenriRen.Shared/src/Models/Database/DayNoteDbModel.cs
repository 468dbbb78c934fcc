/*
 * SQLite row for the DayNote table: a user's note text for a date and a lesson start.
 */
using System;
using SQLite;
namespace RenriRen.Shared.Models.Database;
[Table("DayNote")]
public class DayNoteDbModel : BaseDbModel
{
    public string UserID { get; set; }
    public DateTime Date { get; set; }
    public string Note { get; set; }
    public string LessonStart { get; set; }
}
