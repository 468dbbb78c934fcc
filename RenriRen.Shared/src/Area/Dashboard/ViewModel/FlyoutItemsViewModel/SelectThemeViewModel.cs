using System.Windows.Input;
using MvvmHelpers.Commands;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models.Database;
using RenriRen.Shared.Services.Databases;
using RenriRen.Shared.Styles;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// Light or dark theme: the choice is saved for the signed-in user and applied at once.
/// </summary>
public class SelectThemeViewModel : BasePageViewModel
{
    private readonly IThemeDatabaseServices ThemeDatabaseServices;

    public ICommand SelectBaseThemeCommand { get; private set; }
    public ICommand SelectDarkThemeCommand { get; private set; }

    public SelectThemeViewModel(IDependencyObj dependencyObj, IThemeDatabaseServices themeDatabaseServices) : base(dependencyObj)
    {
        ThemeDatabaseServices = themeDatabaseServices;
        SelectBaseThemeCommand = new AsyncCommand(() => SelectTheme(Themes.BaseTheme));
        SelectDarkThemeCommand = new AsyncCommand(() => SelectTheme(Themes.DarkTheme));
    }

    /// <summary>
    /// The user's saved row is updated, so the theme read at the next start is this one.
    /// </summary>
    private async Task SelectTheme(Themes theme)
    {
        var userName = ApplicationContext.LoginInfo.User.UserName;
        var themeDbModel = await ThemeDatabaseServices.GetThemeAsync(userName) ?? new ThemeDbModel { UserName = userName };
        themeDbModel.ThemeString = theme.ToString();
        await ThemeDatabaseServices.SaveThemeAsync(themeDbModel);
        LoadTheme(theme);
    }
}
