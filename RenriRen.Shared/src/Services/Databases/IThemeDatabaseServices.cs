/*
 * Saves, reads and deletes a theme record for each username in local storage.
 */
using System.Threading.Tasks;
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Services.Databases;

public interface IThemeDatabaseServices
{
    Task<int> SaveThemeAsync(ThemeDbModel theme);
    Task<ThemeDbModel> GetThemeAsync(string username);
    Task<int> DeleteThemeAsync(ThemeDbModel theme);
}
