/*
 * SQLite row for the Theme table, storing one user's theme as a string.
 */
using SQLite;
namespace RenriRen.Shared.Models.Database;
[Table("Theme")]
public class ThemeDbModel : BaseDbModel
{
    public string UserName { get; set; }
    public string ThemeString { get; set; }
}
