using System.Windows.Input;
using AbpFramework.Interfaces;
using AbpFramework.Models;
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Helpers;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

/// <summary>
/// The last registration step: the new user chooses a password that meets every rule, and the
/// account checked by RegisterView is registered with it; then the user logs in.
/// </summary>
public class CreatePasswordViewModel : BasePageViewModel
{
    private readonly IAccessTokenManager AccessTokenManager;

    AbpRegisterModel abpRegisterModel;

    private string _Password;
    private string _ConfirmPassword;
    private bool _IsCreatePasswordEnabled;
    private Color _StateColor;

    public ICommand CreatePasswordCommand { get; private set; }
    public string Password { get => _Password; set => SetProperty(ref _Password, value, onChanged: (o, n) => SetPasswordValidations()); }
    public string ConfirmPassword { get => _ConfirmPassword; set => SetProperty(ref _ConfirmPassword, value, onChanged: (o, n) => SetPasswordValidations()); }
    public bool IsCreatePasswordEnabled { get => _IsCreatePasswordEnabled; set => SetProperty(ref _IsCreatePasswordEnabled, value); }
    public Color StateColor { get => _StateColor; set => SetProperty(ref _StateColor, value); }
    public ObservableRangeCollection<PasswordValidation> PasswordValidations { get; } = new();

    public CreatePasswordViewModel(IDependencyObj dependencyObj, IAccessTokenManager accessTokenManager) : base(dependencyObj)
    {
        AccessTokenManager = accessTokenManager;
        CreatePasswordCommand = new AsyncCommand(CreatePassword);
        PasswordValidations.AddRange(PasswordValidationHelper.GetPasswordValidations());
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);
        if (parameters is RegisterParameter registerParameter)
            abpRegisterModel = registerParameter.abpRegisterModel;
    }

    /// <summary>
    /// The view model is a singleton, so the entries of an earlier visit are cleared. Outside the
    /// Shell the register step's model arrives as Parameter, as ChangePasswordViewModel reads it.
    /// </summary>
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        if (Parameter is RegisterParameter registerParameter)
            abpRegisterModel = registerParameter.abpRegisterModel;
        Password = string.Empty;
        ConfirmPassword = string.Empty;
        Validation();
    }

    async Task CreatePassword()
    {
        if (!Validation() || abpRegisterModel == null)
            return;

        abpRegisterModel.Password = Password;
        await SetBusyAsync(async () =>
        {
            await CallWithCallBackAsync(
                () => AccessTokenManager.RegisterAsync(abpRegisterModel),
                async () =>
                {
                    ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("YourPasswordHasChangedSuccessfully"), "OK");
                    await NavigationService.NavigateToAsync<LoginView>();
                }).ConfigureAwait(false);
        });
    }

    /// <summary>
    /// The password must meet every rule and equal its confirmation; the create button and the
    /// rules' title colour follow.
    /// </summary>
    bool Validation()
    {
        var result = PasswordValidationHelper.IsValidPassword(Password) && Password == ConfirmPassword;
        IsCreatePasswordEnabled = result;
        StateColor = Color.FromArgb(result ? "#A2D22C" : "#E86262");
        return result;
    }

    void SetPasswordValidations()
    {
        var items = PasswordValidationHelper.UpdateHelpBorder(Password, PasswordValidations.ToList());
        foreach (var item in PasswordValidations)
        {
            var updated = items.First(w => w.Type == item.Type);
            item.Icon = updated.Icon;
            item.Color = updated.Color;
        }
        Validation();
    }
}
