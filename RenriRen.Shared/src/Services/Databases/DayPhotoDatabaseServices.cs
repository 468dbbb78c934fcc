/*
 * Reads, saves and deletes per-user day photos in the local SQLite database, querying by user
 * name, date and file path. Every method opens the connection through Init first.
 */
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases
{
    public class DayPhotoDatabaseServices : GenericDatabaseServices, IDayPhotoDatabaseServices
    {
        public async Task<int> DeleteDayPhotoAsync(DayPhotoDbModel dayPhoto)
        {
            Init();

            return await Database.DeleteAsync(dayPhoto);
        }

        public async Task<List<DayPhotoDbModel>> GetAllPhotosAsync(string username, DateTime date)
        {
            Init();

            return await Database.Table<DayPhotoDbModel>().Where(x => x.UserName == username && x.Date == date).ToListAsync();
        }

        public async Task<DayPhotoDbModel> GetPhotoAsync(string username, DateTime date, string filePath)
        {
            Init();

            // Null when no photo has that user, date and path.
            return await Database.Table<DayPhotoDbModel>().Where(x => x.UserName == username && x.Date == date && x.Path == filePath).FirstOrDefaultAsync();
        }

        public async Task<int> SaveDayPhotoAsync(DayPhotoDbModel dayPhoto)
        {
            Init();

            // A PK of 0 marks a photo not yet stored, so it is inserted; any other PK updates the
            // existing row.
            if (dayPhoto.PK == 0)
            {
                return await Database.InsertAsync(dayPhoto);
            }

            return await Database.UpdateAsync(dayPhoto);
        }
    }
}
