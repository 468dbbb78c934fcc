/*
 * Saves a lesson-started record and finds it again by date, diary and teacher id.
 */
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;
using System;
using System.Threading.Tasks;

namespace RenriRen.Shared.Services.Databases;
public interface ILessonsDatabaseService
{
    Task<int> SaveLessonStarted(LessonStartedDbModel lessonStarted);
    Task<LessonStartedDbModel> GetLessonStarted(DateTime date, DiaryModel teacherDiaryModel, int teacherId);
}
