/*
 * Base for SQLite table models, giving each row an auto-incremented integer primary key.
 */
using SQLite;

namespace RenriRen.Shared.Infrastructure.Database
{
    public class BaseDbModel
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
    }
}
