/*
 * SQLite row for the DayPhoto table, linking a user name and a date to a stored path.
 */
using System;
using SQLite;
namespace RenriRen.Shared.Models.Database;
[Table("DayPhoto")]
public class DayPhotoDbModel : BaseDbModel
{
    public string UserName { get; set; }
    public DateTime Date { get; set; }
    public string Path { get; set; }
}
