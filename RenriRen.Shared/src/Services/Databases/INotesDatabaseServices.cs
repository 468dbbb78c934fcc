/*
 * Local day notes, found by student flag, user id and date, and optionally narrowed further by
 * lesson start.
 */
using RenriRen.Shared.Models.Database;
using System;
using System.Threading.Tasks;

namespace RenriRen.Shared.Services.Databases;
public interface INotesDatabaseServices
{
    Task<DayNoteDbModel> GetNoteAsync(bool forStudent, string userId, DateTime date, string lessonStart = null);
    Task<int> SaveNoteAsync(DayNoteDbModel note);
    Task<int> DeleteNoteAsync(DayNoteDbModel dayNote);
}
