using AbpFramework.Interfaces;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models.Database;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

/// <summary>
/// The splash screen: takes over the session of the app's earlier Xamarin version once, restores
/// the saved session and the texts, then opens the dashboard when the
/// session can still be refreshed, else the login page.
/// </summary>
public class LoadingViewModel : BasePageViewModel
{
    private readonly IAccessTokenManager AccessTokenManager;
    private readonly IDataStorageManager DataStorageManager;

    public LoadingViewModel(IDependencyObj dependencyObj, IAccessTokenManager accessTokenManager, IDataStorageManager dataStorageManager)
        : base(dependencyObj)
    {
        AccessTokenManager = accessTokenManager;
        DataStorageManager = dataStorageManager;
    }

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        if (!(await GenericDataDatabaseService.RetrieveXamarinMigration()).HasMigrate)
            await MigrateXamarinSessionAsync();

        AccessTokenManager.AuthenticateResult = await GenericDataDatabaseService.RetrieveAuthenticateResult();
        ApplicationContext.Load(await GenericDataDatabaseService.GetStoreTenantInfoAsync(),
            await GenericDataDatabaseService.GetLoginInformationAsync(),
            await GenericDataDatabaseService.RetrieveLanguageInfo());

        // The texts come with the configuration; without the server the keys stand in for them.
        await CallWithCallBackAsync(() => UserConfigurationManager.GetAsync());

        if (AccessTokenManager.IsUserLoggedIn && !AccessTokenManager.IsRefreshTokenExpired)
            await NavigationService.NavigateToAsync<AppShell>();
        else
            await NavigationService.NavigateToAsync<LoginView>();
    }

    private async Task MigrateXamarinSessionAsync()
    {
        var authenticateResult = await DataStorageManager.RetrieveAuthenticateResult();
        if (authenticateResult != null)
        {
            await GenericDataDatabaseService.SaveAuthenticateResultAsync(authenticateResult);
            await GenericDataDatabaseService.SaveTenantInfoAsync(await DataStorageManager.RetrieveTenantInfo());
            await GenericDataDatabaseService.SaveLoginInformationAsync(await DataStorageManager.RetrieveLoginInfo());
            await GenericDataDatabaseService.StoreLanguageInfoAsync(await DataStorageManager.RetrieveLanguageInfo());
        }

        await GenericDataDatabaseService.SaveXamarinMigrationAsync(new XamarinMigration { HasMigrate = true });
    }
}
