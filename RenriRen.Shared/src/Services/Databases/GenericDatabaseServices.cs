/*
 * Base class that gives each database service one lazily opened SQLite connection, created on the
 * first Init call and reused after that.
 */
using SQLite;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Models.Database;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Services.Databases
{
    public class GenericDatabaseServices : ISingletonAsImplementedInterfaces
    {
        protected SQLiteAsyncConnection Database;

        protected void Init()
        {
            // Later calls return here, so the open and the table creation run once per instance.
            if (Database != null)
            {
                return;
            }
            
            // The final true stores DateTime values as ticks, which the derived services' date
            // equality queries compare against.
            Database = new SQLiteAsyncConnection(Constants.DatabasePath,
                        SQLiteOpenFlags.ReadWrite
                        | SQLiteOpenFlags.Create
                        | SQLiteOpenFlags.SharedCache,
                        true);

            // The tables are created where the connection opens, so no query meets a missing table.
            Database.GetConnection().CreateTables(CreateFlags.None, typeof(GenericDbModel), typeof(ThemeDbModel),
                typeof(DayNoteDbModel), typeof(DayPhotoDbModel), typeof(LessonStartedDbModel), typeof(TakenAbsencesDbModel));
        }
    }
}
