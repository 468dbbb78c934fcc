/*
 * Moves between views in one of two ways. Once a Shell is current it uses Shell routes; before
 * that it swaps or pushes pages on the application's main page. Every navigate overload ends in
 * InternalNavigateToAsync, which picks the branch on the main thread. The page path resolves the
 * view from the service container and sets its view model's Parameter directly. The Shell path
 * passes parameters under the "Parameters" query key, which BaseContentPage.ApplyQueryAttributes
 * reads. Popups use the injected popup stack separately.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Pages;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RDC.Maui.Common;
using RDC.Maui.Common.BaseUI;
using IView = RDC.Maui.Common.BaseUI.IView;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Interfaces;
using RenriRen.Shared.Area.Authentication.View;
using RenriRen.Shared.Area.ParentAndStudent.View;
using RenriRen.Shared.Area.Teacher.View;

namespace RenriRen.Shared.Infrastructure;

public class NavigationService : INavigationService, ISingletonAsImplementedInterfaces
{
    IPopupNavigation PopupNavigation { get; set; }

    public NavigationService(IPopupNavigation popupNavigation)
    {
        PopupNavigation = popupNavigation;
    }

    protected Microsoft.Maui.Controls.Application CurrentApplication => Microsoft.Maui.Controls.Application.Current;

    public async Task InitializeAsync()
    {
        // Startup begins at LoadingView and goes through the same branching as any other view.
        await InternalNavigateToAsync(typeof(LoadingView)).ConfigureAwait(false);
    }

    public Task NavigateToAsync<TView>() where TView : IView
    {
        return InternalNavigateToAsync(typeof(TView));
    }

    public Task NavigateToAsync<TView>(IParameters parameter) where TView : IView
    {
        return InternalNavigateToAsync(typeof(TView), parameter);
    }

    public Task NavigateToAsync(System.Type viewType)
    {
        return InternalNavigateToAsync(viewType);
    }

    public Task NavigateToAsync(System.Type viewType, IParameters parameter)
    {
        return InternalNavigateToAsync(viewType, parameter);
    }

    /// <summary>
    /// The parameter defaults to null, so the parameterless overloads arrive here with no
    /// parameters.
    /// </summary>
    protected virtual async Task InternalNavigateToAsync(System.Type viewType, IParameters parameter = null)
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            // Asking for AppShell while a Shell already exists goes to the dashboard tabs as an
            // absolute route and does not replace the main page. A login page that an ended
            // session pushed into the current tab is popped first, so that tab opens at its root.
            if (Microsoft.Maui.Controls.Shell.Current != null && viewType == typeof(AppShell))
            {
                await Microsoft.Maui.Controls.Shell.Current.Navigation.PopToRootAsync();
                await Microsoft.Maui.Controls.Shell.Current.GoToAsync("///DashboardTabView")
                .ConfigureAwait(false);
            }
            else if (Microsoft.Maui.Controls.Shell.Current == null)
            {
                await InternalNavigateToPageAsync(viewType, parameter);
            }
            else
            {
                string route = string.Empty;
                // This is a substring match on the current location. For a location ending in
                // "/XView" and view XView, the route becomes "//DashboardTabView/XView".
                if (Microsoft.Maui.Controls.Shell.Current.CurrentState.Location.OriginalString.Contains(viewType.Name))
                {
                    route = "//DashboardTabView/" + viewType.Name;
                }
                else
                {                    
                    // Four views are reached as absolute tab routes. Any other view is pushed
                    // relative to the current location, so "//DashboardTabView" becomes
                    // "//DashboardTabView/XView".
                    if (viewType == typeof(Area.ParentAndStudent.View.DiaryParentAndStudentView))                    
                        route = "///DiaryParentAndStudentTabView";
                    else if (viewType == typeof(Area.ParentAndStudent.View.GradesParentAndStudentView))
                        route = "///GradesParentAndStudentTabView";
                    else if (viewType == typeof(Area.ParentAndStudent.View.AbsencesView))
                        route = "///AbsencesTabView";
                    else if (viewType == typeof(Area.Teacher.View.DiaryView))
                        route = "///DiaryTabView";
                    else
                        route = Microsoft.Maui.Controls.Shell.Current.CurrentState.Location.OriginalString + "/" + viewType.Name;
                }                

                // The parameter may be null and is still sent under the "Parameters" key.
                await Microsoft.Maui.Controls.Shell.Current.GoToAsync(route, true, new Dictionary<string, object> { { "Parameters", parameter } });
            }
        });
    }

    protected virtual async Task InternalNavigateToPageAsync(System.Type viewType, IParameters parameter)
    {
        // The page is resolved from the container, so whether it is a new instance depends on its
        // registration.
        var page = CreateAndBindPage(viewType, parameter);

        // There are four cases. An AppShell becomes the main page outright. Any other page
        // replaces a Shell main page inside a new navigation page. Otherwise the page is pushed
        // onto the current navigation page, or it starts a new one if the main page is something
        // else.
        if (page is AppShell)
        {
            CurrentApplication.MainPage = page;
        }
        else if (CurrentApplication.MainPage is AppShell)
        {
            CurrentApplication.MainPage = new TransparentNavigationPage(page);
        }
        else
        {
            var navigationPage = CurrentApplication.MainPage as TransparentNavigationPage;
            if (navigationPage != null)                
            {
                // The push is skipped when this same instance is already on the stack, so a
                // repeated request does not add it twice.
                if (!navigationPage.Navigation.NavigationStack.Contains(page))
                {
                    await navigationPage.Navigation.PushAsync(page);
                }
            }
            else                
            {
                CurrentApplication.MainPage = new TransparentNavigationPage(page);
                // Only in this branch, and only on iOS, is the view model's OnNavigatedTo called
                // directly after the main page is replaced.
                if (Device.RuntimePlatform == Device.iOS && (page.BindingContext != null))
                {
                    (page.BindingContext as BasePageViewModel).OnNavigatedTo();
                }
            }
        }
    }

    protected Page CreateAndBindPage(System.Type viewType, IParameters parameter)
    {

        Page page = null;

        try
        {

            // Parameter is set right after resolving and before the page is shown, so a view model
            // can read it in OnNavigatedTo.
            page = ServiceHelper.GetService(viewType) as Page;
            (page?.BindingContext as BasePageViewModel).Parameter = parameter;
        }
        catch (System.Exception)
        {
            throw;
        }
        return page;
    }

    public async Task NavigateBackAsync()
    {
        // With a Shell, ".." goes back one level. Without one, the current navigation page pops,
        // and nothing happens when the main page is not a navigation page.
        if (Microsoft.Maui.Controls.Shell.Current != null)
        {
            await MainThreadHelper.ExecuteOnMainThread(async () =>
            {
                await Microsoft.Maui.Controls.Shell.Current.GoToAsync("..").ConfigureAwait(false);
            }).ConfigureAwait(false);
        }
        else
        {
            await MainThreadHelper.ExecuteOnMainThread(async () =>
            {
                var navigationPage = CurrentApplication.MainPage as TransparentNavigationPage;
                if (navigationPage != null)
                {
                    await navigationPage.Navigation.PopAsync();
                }
            }).ConfigureAwait(false);
        }
    }

    public async Task<object> NavigateToPopupAsync<TView>(IParameters parameter = null)
    {
        // Parameters are applied before the push and OnNavigatedTo is called after it completes,
        // on the caller's thread, here unless the page is a BasePopupPage, which calls it itself
        // when it appears.
        // The popup's result is never awaited, so this always returns null.
        var page = ServiceHelper.GetService(typeof(TView)) as PopupPage;

        var viewModel = page.BindingContext as IBasePageViewModel;

        viewModel?.OnApplyParameters(parameter);
        await PopupNavigation.PushAsync(page);

        if (page is not BasePopupPage)
            viewModel?.OnNavigatedTo();

        return null;
    }    

    public async Task ClosePopUpAsync()
    {
        // Popping only when the stack is non-empty means a call with no popup open does nothing.
        if (PopupNavigation.PopupStack.Count() > 0)
            await PopupNavigation.PopAsync();
    }

    public Task NavigateBackToAsync<TView>(IParameters parameter = null) where TView : IView
    {
        return NavigateBackToAsync(typeof(TView), parameter);
    }

    async Task NavigateBackToAsync(System.Type viewType, IParameters parameter = null)
    {
        var viewName = viewType.Name;

        // The route is absolute and named after the view type, so this needs a current Shell and a
        // route registered under that name.
        await Microsoft.Maui.Controls.Shell.Current.GoToAsync($"///{viewName}", true, new Dictionary<string, object> { { "Parameters", parameter } }).ConfigureAwait(false);
    }
}
