/*
 * Saves, loads and deletes per-user theme rows; each method calls Init before using Database.
 */
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases;

public class ThemeDatabaseServices : GenericDatabaseServices, IThemeDatabaseServices
{
    /// <summary>
    /// PK 0 means the row is not yet stored, so it is inserted; otherwise the existing row is
    /// updated.
    /// </summary>
    public async Task<int> SaveThemeAsync(ThemeDbModel theme)
    {
        Init();

        if (theme.PK == 0)
        {
            return await Database.InsertAsync(theme);
        }
        else
        {
            return await Database.UpdateAsync(theme);
        }
    }

    /// <summary>
    /// Returns the first theme row for that username, or null if there is none.
    /// </summary>
    public async Task<ThemeDbModel> GetThemeAsync(string username)
    {
        Init();

        return await Database.Table<ThemeDbModel>().Where(x => x.UserName == username).FirstOrDefaultAsync();
    }

    public async Task<int> DeleteThemeAsync(ThemeDbModel theme)
    {
        Init();
        return await Database.DeleteAsync(theme);
    }
}
