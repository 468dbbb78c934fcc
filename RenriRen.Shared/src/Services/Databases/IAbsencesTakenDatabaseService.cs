/*
 * Local store of taken absences, looked up by date, diary and teacher id; saving returns an int.
 */
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Database;
using System;
using System.Threading.Tasks;

namespace RenriRen.Shared.Services.Databases;

public interface IAbsencesTakenDatabaseService
{
    Task<int> SaveAbsencesAsync(TakenAbsencesDbModel takenAbsences);
    Task<TakenAbsencesDbModel> GetTakenAbsencesAsync(DateTime date, DiaryModel teacherDiaryModel, int teacherId);
}
