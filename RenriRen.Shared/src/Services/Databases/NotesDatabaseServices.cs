/*
 * Loads, saves and deletes day notes in the database, calling Init before each access.
 */
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases;

public class NotesDatabaseServices : GenericDatabaseServices, INotesDatabaseServices
{
    /// <summary>
    /// For students, the match ignores lessonStart, so the first note for that user and date is
    /// returned whatever the lesson. Otherwise the lesson start must match too. No match yields
    /// null.
    /// </summary>
    public async Task<DayNoteDbModel> GetNoteAsync(bool forStudent, string userId, DateTime date, string lessonStart)
    {
        Init();

        if (forStudent)
        {
            return await Database.Table<DayNoteDbModel>().Where(x => x.UserID == userId && x.Date == date).FirstOrDefaultAsync();
        }

        return await Database.Table<DayNoteDbModel>().Where(x => x.UserID == userId && x.Date == date && x.LessonStart == lessonStart).FirstOrDefaultAsync();
    }

    public async Task<int> SaveNoteAsync(DayNoteDbModel note)
    {
        Init();

        if (note.PK == 0)
        {
            return await Database.InsertAsync(note);
        }
        else
        {
            return await Database.UpdateAsync(note);
        }
    }

    public async Task<int> DeleteNoteAsync(DayNoteDbModel dayNote)
    {
        Init();
        return await Database.DeleteAsync(dayNote);
    }
}
