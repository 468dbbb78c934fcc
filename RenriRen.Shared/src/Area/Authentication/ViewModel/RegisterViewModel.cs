/*
 * Drives a registration screen where the user enters a user name and an activation code and ticks
 * a terms box. Each of those three setters recomputes whether Next is enabled. Next uses the first
 * four characters of the user name as a tenancy name and asks the account service whether that
 * school tenant is available. For an available tenant it asks whether the user may register, moves
 * to password creation on success, and stores the tenant info. Arriving on the page clears both
 * text inputs.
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
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

public class RegisterViewModel : BasePageViewModel
{
    #region [INTERFACE]

    private readonly IAccessTokenManager AccessTokenManager;
    private readonly IAccountService AccountService;

    #endregion

    public RegisterViewModel(IDependencyObj dependencyObj,
        IAccessTokenManager accessTokenManager,
        IAccountService accountService)
        : base(dependencyObj)
    {
        NextStepCommand = new AsyncCommand(NextStep);
        TapAcceptTermsCommand = new AsyncCommand(TapAcceptTerms);

        AccessTokenManager = accessTokenManager;
        AccountService = accountService;
    }

    #region [FIELDS]

    private bool _IsNextButtonEnabled;
    private string _UserName;
    private string _ActivationCode;
    private bool _IsChecked;

    #endregion

    #region [PROPERTIES]

    public ICommand NextStepCommand { get; private set; }

    public ICommand GotoTermsOfUseCommand { get; private set; }

    public ICommand TapAcceptTermsCommand { get; private set; }

    public bool IsNextButtonEnabled
    {
        get { return _IsNextButtonEnabled; }
        set { SetProperty(ref _IsNextButtonEnabled, value); }
    }

    public string UserName
    {
        get { return _UserName; }
        set
        {
            SetProperty(ref _UserName, value);
            SetNextButtonEnabled();
        }
    }

    public string ActivationCode
    {
        get { return _ActivationCode; }
        set
        {
            SetProperty(ref _ActivationCode, value);
            SetNextButtonEnabled();
        }
    }

    public bool IsChecked
    {
        get { return _IsChecked; }
        set
        {
            SetProperty(ref _IsChecked, value);
            SetNextButtonEnabled();
        }
    }

    #endregion

    /// <summary>
    /// Both text inputs are cleared on each visit, which also drives the enable check back to
    /// false; IsChecked keeps its value.
    /// </summary>
    public override void OnNavigatedTo()
    {
        IsNextButtonEnabled = false;
        UserName = string.Empty;
        ActivationCode = string.Empty;

        base.OnNavigatedTo();
    }

    #region [METHODS]

    private void SetNextButtonEnabled()
    {
        // This guard comes before the Length checks below, so a null or empty input gives false
        // without reading Length.
        if (string.IsNullOrEmpty(UserName) || string.IsNullOrEmpty(ActivationCode))
        {
            IsNextButtonEnabled = false;
            return;
        }

        // The user name must be exactly 9 characters, the code exactly 4, and the box ticked.
        // "ABCD12345" with "1234" and the box ticked gives true; an 8-character name gives false.
        IsNextButtonEnabled = UserName.Length == 9 && ActivationCode.Length == 4 && IsChecked;
    }

    private async Task TapAcceptTerms()
    {
        // Opens the terms page in the system browser and leaves this page's state unchanged.
        await Browser.OpenAsync("https://www.school-portal.example/el/static/privacy");
    }

    #endregion

    #region [COMMAND METHODS]

    private async Task NextStep()
    {
        await this.SetBusyAsync(async () =>
        {
            // The tenancy name is the first four characters of the user name, so "ABCD12345" gives
            // "ABCD".
            var tenancyName = UserName.Substring(0, 4);
            await this.CallWithCallBackAsync(
                async () => { return await AccountService.IsTenantAvailableByOrganizationalCode(new IsTenantAvailableInput() { TenancyName = tenancyName }); },
                async (result) =>
             {
                 // This is awaited before the check below, so the check sees the tenant that this
                 // call sets.
                 await IsTenantAvailableExecuted(result, tenancyName).ConfigureAwait(false);

                 // Only an Available school goes on, with the tenant it has just set (one from an
                 // earlier attempt stays current otherwise). A TenantId of zero or less counts as
                 // no tenant, so nothing below runs.
                 if (result.State == TenantAvailabilityState.Available && ApplicationContext.CurrentTenant != null && ApplicationContext.CurrentTenant.TenantId > 0)
                 {
                     var abpRegisterModel = new AbpRegisterModel
                     {
                         UserNameOrEmailAddress = UserName,
                         ActivationCode = ActivationCode
                     };

                     var registerResult = await AccountService.CanRegisterUserAsync(abpRegisterModel);
                     // Only a result of zero moves on to password creation. Any other value keeps
                     // the user on this page.
                     if (registerResult == 0)
                     {
                         await NavigationService.NavigateToAsync<CreatePasswordView>(new RegisterParameter(abpRegisterModel)).ConfigureAwait(false);
                     }

                     // Runs for every available tenant, whether or not registration was allowed.
                     await GenericDataDatabaseService.SaveTenantInfoAsync(ApplicationContext.CurrentTenant);
                 }
             });
        });
    }

    #endregion
}
