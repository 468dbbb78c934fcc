/*
 * Local store of day photos keyed by username and date. A single lookup also matches the file
 * path, and save and delete return an int.
 */
using RenriRen.Shared.Models.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenriRen.Shared.Services.Databases;
public interface IDayPhotoDatabaseServices
{
    Task<int> SaveDayPhotoAsync(DayPhotoDbModel dayPhoto);
    Task<List<DayPhotoDbModel>> GetAllPhotosAsync(string username, DateTime date);
    Task<DayPhotoDbModel> GetPhotoAsync(string username, DateTime date, string filePath);
    Task<int> DeleteDayPhotoAsync(DayPhotoDbModel dayPhoto);
}
