/*
 * Gives each derived SQLite table an auto-incrementing integer primary key, PK.
 */
using SQLite;
namespace RenriRen.Shared.Models.Database;
public class BaseDbModel
{
    [PrimaryKey, AutoIncrement]
    public int PK { get; set; }
}
