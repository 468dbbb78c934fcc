/*
 * Drives a page where the user sets a new password, either by changing it with the current one or
 * by resetting it with a code carried in from authentication. Each edit to the new password or its
 * confirmation refreshes the per-rule validation items and re-runs the overall check, which sets
 * the enabled flag, the error flag and the state color. The change command checks again and then
 * calls one of two services, depending on whether an authentication result was passed in. On
 * success it shows an alert and navigates back.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Dtos.Profile;
using RenriRen.Shared.Helpers;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;
using RenriRen.Shared.Services;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Maui.Graphics;

namespace RenriRen.Shared.Area.Authentication.ViewModel;

public class ChangePasswordViewModel : BasePageViewModel
{
    /// <summary>
    /// Set from a ChangePasswordParameter. When null, the flow is an ordinary change using the old
    /// password; otherwise it is a reset using this model's user id and reset code.
    /// </summary>
    AbpAuthenticateResultModel authenticateResultModel;

    private readonly IProfileAppService ProfileAppService;
    private readonly IAccountAppService AccountAppService;

    #region Properties

    private string _OldPassword;
    private string _NewPassword;
    private string _NewPasswordConfirm;
    private bool _IsCreatePasswordEnabled;
    private bool _HasErrorPassWordValidation;
    private Color _StateColor;
    private ObservableRangeCollection<PasswordValidation> _PasswordValidations;

    public ICommand ChangePasswordCommand { get; private set; }
    public string OldPassword { get => _OldPassword; set => SetProperty(ref _OldPassword, value); }
    /// <summary>
    /// Setting either password field runs SetPasswordValidations, which does its work
    /// synchronously, so discarding its completed task loses nothing.
    /// </summary>
    public string NewPassword { get => _NewPassword; set => SetProperty(ref _NewPassword, value, onChanged: (o, n) => { _ = SetPasswordValidations(); }); }
    public string NewPasswordConfirm { get => _NewPasswordConfirm; set => SetProperty(ref _NewPasswordConfirm, value, onChanged: (o, n) => { _ = SetPasswordValidations(); }); }
    public bool IsCreatePasswordEnabled { get => _IsCreatePasswordEnabled; set => SetProperty(ref _IsCreatePasswordEnabled, value); }
    public bool HasErrorPassWordValidation { get => _HasErrorPassWordValidation; set => SetProperty(ref _HasErrorPassWordValidation, value); }
    public ObservableRangeCollection<PasswordValidation> PasswordValidations { get => _PasswordValidations; set => SetProperty(ref _PasswordValidations, value); }
    public Color StateColor { get => _StateColor; set => SetProperty(ref _StateColor, value); }


    #endregion
    public ChangePasswordViewModel(IDependencyObj dependencyObj, IProfileAppService profileAppService, IAccountAppService accountAppService) : base(dependencyObj)
    {
        ProfileAppService = profileAppService;
        AccountAppService = accountAppService;

        ChangePasswordCommand = new AsyncCommand(ChangePassword);
        // Seeded once with the helper's rule list. SetPasswordValidations later updates these same
        // items in place instead of replacing them.
        PasswordValidations = new ObservableRangeCollection<PasswordValidation>();
        foreach (var item in PasswordValidationHelper.GetPasswordValidations())
        {
            PasswordValidations.Add(item);
        }
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        // Cleared first so that a missing parameter, or one of another type, leaves the page in
        // plain change mode instead of keeping an earlier reset context.
        authenticateResultModel = null;

        base.OnApplyParameters(parameters);
        if (parameters == null) return;
        if (!(parameters is ChangePasswordParameter)) return;
        var changePasswordParameter = (ChangePasswordParameter)parameters;
        this.authenticateResultModel = changePasswordParameter.authenticateResultModel;

    }
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // The page starts in the error color, and Validation switches it to the success color once
        // every check passes.
        StateColor = Color.FromArgb("#E86262");
        // Reads the inherited Parameter again so the reset context is also picked up on
        // navigation. Unlike OnApplyParameters, it keeps the field as it is when no matching
        // parameter is present.
        if (Parameter == null) return;
        if (!(Parameter is ChangePasswordParameter)) return;
        var changePasswordParameter = (ChangePasswordParameter)Parameter;
        this.authenticateResultModel = changePasswordParameter.authenticateResultModel;

    }

    async Task ChangePassword()
    {
        // When validation fails nothing is sent; Validation has already updated the flags and the
        // color for the page.
        if (Validation())
            await SetBusyAsync(async () =>
            {
                await CallWithCallBackAsync(
                    async () =>
                    {
                        await ChangePasswordMethod().ConfigureAwait(false);
                    },
                    async () =>
                    {
                        // Runs only as the success callback, after ChangePasswordMethod has
                        // completed.
                        ShowAlert(LocalizeText.GetLocalize("AppName"), LocalizeText.GetLocalize("YourPasswordHasChangedSuccessfully"), "OK");
                        await NavigationService.NavigateBackAsync();
                    }).ConfigureAwait(false);
            });
    }

    async Task ChangePasswordMethod()
    {
        // A null result means a normal change with the current password; a reset sends no old
        // password at all.
        if (authenticateResultModel == null)
        {
            await ProfileAppService.ChangePassword(new ChangePasswordInput()
            {
                CurrentPassword = OldPassword,
                NewPassword = NewPassword
            }).ConfigureAwait(false);
        }
        else
        {
            await AccountAppService.ResetPassword(new ResetPasswordInput()
            {
                UserId = authenticateResultModel.UserId,
                ResetCode = authenticateResultModel.PasswordResetCode,
                Password = NewPassword,
            });
        }
    }

    bool Validation()
    {
        bool result = true;

        if (string.IsNullOrEmpty(NewPassword))
            result = false;

        if (!PasswordValidationHelper.IsValidPassword(NewPassword))
            result = false;

        if (string.IsNullOrEmpty(NewPasswordConfirm))
            result = false;

        // A mismatch turns an otherwise passing result false, and an earlier failure stays false
        // either way. For example, "Abc123!" against "Abc123" gives false, the error color and a
        // disabled button.
        result = result && NewPassword == NewPasswordConfirm;

        IsCreatePasswordEnabled = result;
        HasErrorPassWordValidation = !result;

        if (result)
            StateColor = Color.FromArgb("#A2D22C");
        else
            StateColor = Color.FromArgb("#E86262");

        return result;
    }


    Task SetPasswordValidations()
    {

        // The helper receives a copy of the list. Only Icon and Color are then copied back onto
        // the existing item with the same Type, so bound items keep their identity.
        var updatedItems = PasswordValidationHelper.UpdateHelpBorder(NewPassword, PasswordValidations.ToList());

        for (int i = 0; i < PasswordValidations.Count; i++)
        {
            var updatedItem = updatedItems.FirstOrDefault(w => w.Type == PasswordValidations[i].Type);
            PasswordValidations[i].Icon = updatedItem.Icon;
            PasswordValidations[i].Color = updatedItem.Color;
        }
        // Re-runs the overall check after each edit, so the enabled state and color follow typing
        // live.
        Validation();
        return Task.CompletedTask;
    }
}
