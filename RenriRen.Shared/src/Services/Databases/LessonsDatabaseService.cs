/*
 * Reads and writes records of started lessons, matched on a DiaryModel's lesson fields plus a
 * teacher id and a date.
 */
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;
namespace RenriRen.Shared.Services.Databases;
public class LessonsDatabaseService : GenericDatabaseServices, ILessonsDatabaseService
{
    public async Task<LessonStartedDbModel> GetLessonStarted(DateTime date, DiaryModel teacherDiaryModel, int teacherId)
    {
        Init();

        return await Database.Table<LessonStartedDbModel>().Where(x => x.LessonName == teacherDiaryModel.LessonName 
        && x.Date == date && x.LessonStart == teacherDiaryModel.LessonStart 
        && x.TeacherId == teacherId 
        && x.ClassRoom == teacherDiaryModel.ClassRoom 
        && x.Course == teacherDiaryModel.Course).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Always inserts and never updates, so saving the same lesson twice adds a second row, and
    /// GetLessonStarted returns only the first match.
    /// </summary>
    public async Task<int> SaveLessonStarted(LessonStartedDbModel lessonStarted)
    {
        Init();
        return await Database.InsertAsync(lessonStarted);
    }
}
