/*
 * Exposes one command per menu entry. Every entry except log out shares the generic
 * CloseAndNavigateAsync, which takes the target page as a type argument, so adding an entry means
 * one view type and one constructor line. All commands are created once in the constructor.
 */
using System.Windows.Input;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel;

/// <summary>
/// The burger menu: each entry closes the menu popup, then opens its page; log out signs the user
/// out.
/// </summary>
public class FlyoutMenuViewModel : BasePageViewModel
{
    public ICommand NewsAndAnnouncementsCommand { get; private set; }
    public ICommand TermsAndConditionsCommand { get; private set; }
    public ICommand PrivacyPolicyCommand { get; private set; }
    public ICommand ContactCommand { get; private set; }
    public ICommand ChangePasswordCommand { get; private set; }
    public ICommand SelectLanguageCommand { get; private set; }
    public ICommand SelectThemeCommand { get; private set; }
    public ICommand LogOutCommand { get; private set; }

    public FlyoutMenuViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
        NewsAndAnnouncementsCommand = new AsyncCommand(CloseAndNavigateAsync<NewsAndAnnouncementsView>);
        TermsAndConditionsCommand = new AsyncCommand(CloseAndNavigateAsync<TermsAndConditionsView>);
        PrivacyPolicyCommand = new AsyncCommand(CloseAndNavigateAsync<PrivacyPolicyView>);
        ContactCommand = new AsyncCommand(CloseAndNavigateAsync<ContactView>);
        ChangePasswordCommand = new AsyncCommand(CloseAndNavigateAsync<ChangePasswordView>);
        SelectLanguageCommand = new AsyncCommand(CloseAndNavigateAsync<SelectLanguageView>);
        SelectThemeCommand = new AsyncCommand(CloseAndNavigateAsync<SelectThemeView>);
        // Log out keeps the same order as the other entries: the popup is closed and awaited
        // before LogOut runs.
        LogOutCommand = new AsyncCommand(async () =>
        {
            await ClosePopupAsync();
            await LogOut();
        });
    }

    /// <summary>
    /// TView must implement IView so the navigation service can open it by type; awaiting
    /// ClosePopupAsync first means the page is pushed only once the popup is gone.
    /// </summary>
    async Task CloseAndNavigateAsync<TView>() where TView : RDC.Maui.Common.BaseUI.IView
    {
        await ClosePopupAsync();
        await NavigationService.NavigateToAsync<TView>();
    }
}
