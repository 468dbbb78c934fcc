/*
 * Signs the user in through a fixed chain. The first four characters of the account code pick the
 * school, which is checked. The user is then authenticated and the login information is fetched
 * with the new token. The token result, tenant and login information go to the local database, the
 * user configuration loads, and the dashboard opens. A password-reset answer stops the chain and
 * opens the change-password page instead.
 */
using System.Windows.Input;
using AbpFramework.Interfaces;
using AbpFramework.Models;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Infrastructure;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Services;
using RenriRen.Shared.Services.Interfaces;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

/// <summary>
/// Login screen state: finds the school from the account code, signs in on its server, keeps the
/// session and opens the dashboard.
/// </summary>
public class LoginViewModel : BasePageViewModel
{
    private readonly IAccessTokenManager AccessTokenManager;
    private readonly IAccountService AccountService;

    public LoginViewModel(IDependencyObj dependencyObj,
        IAccessTokenManager accessTokenManager,
        IAccountService accountService)
        : base(dependencyObj)
    {
        AccessTokenManager = accessTokenManager;
        AccountService = accountService;

        LoginUserCommand = new AsyncCommand(LoginUser);
        // Forgot password and the terms open in the system browser, outside the app, while
        // creating an account stays in the app on the registration page.
        ForgotYourPasswordCommand = new AsyncCommand(() => Browser.OpenAsync("https://www.school-portal.example/el/account/forgot-password"));
        CreateAccountCommand = new AsyncCommand(() => NavigationService.NavigateToAsync<RegisterView>());
        TermsAndPrivacyPolicyCommand = new AsyncCommand(() => Browser.OpenAsync("https://www.school-portal.example/el/static/privacy"));
    }

    private string _UserName;
    private string _Password;
    private bool _IsLoginButtonEnabled;

    public ICommand LoginUserCommand { get; private set; }

    public ICommand ForgotYourPasswordCommand { get; private set; }

    public ICommand CreateAccountCommand { get; private set; }

    public ICommand TermsAndPrivacyPolicyCommand { get; private set; }

    public string UserName
    {
        get { return _UserName; }
        set
        {
            SetProperty(ref _UserName, value);
            // Each change to either field recomputes the button, so it follows what is typed.
            SetLoginButtonEnabled();
        }
    }

    public string Password
    {
        get { return _Password; }
        set
        {
            SetProperty(ref _Password, value);
            SetLoginButtonEnabled();
        }
    }

    public bool IsLoginButtonEnabled
    {
        get { return _IsLoginButtonEnabled; }
        set { SetProperty(ref _IsLoginButtonEnabled, value); }
    }

    /// <summary>The view model is a singleton, so the password of an earlier visit is cleared.</summary>
    public override void OnNavigatedTo()
    {
        // Clearing goes through the setter, which turns the login button off; the account code
        // stays for the next try.
        Password = string.Empty;
        base.OnNavigatedTo();
    }

    /// <summary>Log in only with a nine-character account code and a password.</summary>
    private void SetLoginButtonEnabled()
    {
        // A null UserName makes the left side null, which never equals 9, so the button stays off;
        // e.g. "ABCD12345" with any non-empty password enables it, and "ABCD1234" does not.
        IsLoginButtonEnabled = UserName?.Length == 9 && !string.IsNullOrEmpty(Password);
    }

    private async Task LoginUser()
    {
        await SetBusyAsync(async () =>
        {
            // The first four characters of the account code name the school (the tenant).
            var tenancyName = UserName.Substring(0, 4);
            await CallWithCallBackAsync(
                () => AccountService.IsTenantAvailableByOrganizationalCode(new IsTenantAvailableInput { TenancyName = tenancyName }),
                async result =>
                {
                    // IsTenantAvailableExecuted runs with every availability result, an
                    // unavailable one too, before the early return stops the login.
                    await IsTenantAvailableExecuted(result, tenancyName);
                    if (result.State != TenantAvailabilityState.Available)
                        return;

                    // The cast gives access to ShouldResetPassword and AccessToken.
                    var authenticateResult = (AbpAuthenticateResultModel)await AccessTokenManager.LoginAsync(
                        new AbpAuthenticateModel { UserNameOrEmailAddress = UserName, Password = Password });

                    if (authenticateResult.ShouldResetPassword)
                    {
                        // Nothing is stored on this path: the session is dropped and the login
                        // answer travels in ChangePasswordParameter to the next page.
                        AccessTokenManager.Logout();
                        await NavigationService.NavigateToAsync<ChangePasswordView>(new ChangePasswordParameter(authenticateResult));
                        return;
                    }

                    // The login information is requested with the token just returned, before
                    // anything is stored.
                    var loginInfo = await AccountService.GetCurrentLoginInformations(authenticateResult.AccessToken);
                    ApplicationContext.SetLoginInfo(loginInfo);

                    // These three records are what LoadingViewModel restores on the next start.
                    await GenericDataDatabaseService.SaveAuthenticateResultAsync(authenticateResult);
                    await GenericDataDatabaseService.SaveTenantInfoAsync(ApplicationContext.CurrentTenant);
                    await GenericDataDatabaseService.SaveLoginInformationAsync(loginInfo);

                    // The configuration brings the texts and current language; the language is
                    // stored only when one is set.
                    await UserConfigurationManager.GetAsync();
                    if (ApplicationContext.CurrentLanguage != null)
                        await GenericDataDatabaseService.StoreLanguageInfoAsync(ApplicationContext.CurrentLanguage);

                    // The dashboard opens only after every save above has finished.
                    await NavigationService.NavigateToAsync<AppShell>();
                });
        });
    }
}
