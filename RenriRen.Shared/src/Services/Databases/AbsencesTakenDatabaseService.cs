/*
 * Stores and looks up records of absences taken for a lesson in the local SQLite database, opening
 * the connection through Init before each call.
 */
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases
{
    public class AbsencesTakenDatabaseService : GenericDatabaseServices, IAbsencesTakenDatabaseService
    {
        public async Task<int> SaveAbsencesAsync(TakenAbsencesDbModel takenAbsences)
        {
            Init();

            return await Database.InsertAsync(takenAbsences);
        }

        public async Task<TakenAbsencesDbModel> GetTakenAbsencesAsync(DateTime date, DiaryModel teacherDiaryModel, int teacherId)
        {
            Init();

            // A row matches only when all six fields are equal, with Date compared to the exact
            // stored ticks; null comes back when no row fits.
            return await Database.Table<TakenAbsencesDbModel>()
                .Where(x => x.LessonName == teacherDiaryModel.LessonName && x.Date == date &&
                            x.LessonStart == teacherDiaryModel.LessonStart && x.TeacherId == teacherId &&
                            x.ClassRoom == teacherDiaryModel.ClassRoom && x.Course == teacherDiaryModel.Course)
                .FirstOrDefaultAsync();
        }
    }    
}
