using AbpFramework.Interfaces;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

/// <summary>
/// The splash screen: restores the saved session and the texts, then opens the dashboard when the
/// session can still be refreshed, else the login page.
/// </summary>
public class LoadingViewModel : BasePageViewModel
{
    private readonly IAccessTokenManager AccessTokenManager;

    public LoadingViewModel(IDependencyObj dependencyObj, IAccessTokenManager accessTokenManager)
        : base(dependencyObj)
    {
        AccessTokenManager = accessTokenManager;
    }

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();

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
}
