/*
 * Base page whose constructor hides both the navigation-page bar and the Shell bar, keeps iOS
 * content inside the safe area and hides the keyboard when the page is tapped. It forwards
 * navigation to its binding context: on arrival and departure it calls the matching hooks when
 * that context implements IBasePageViewModel. Shell query parameters reach the same view model
 * through ApplyQueryAttributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;
using NavigationPage = Microsoft.Maui.Controls.NavigationPage;
using ScrollView = Microsoft.Maui.Controls.ScrollView;
using RDC.Maui.Common;
using RDC.Maui.Common.BaseUI;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Interfaces;
using RenriRen.Shared.Area.Authentication.View;

namespace RenriRen.Shared.Infrastructure.BaseUI;

public class BaseContentPage : ContentPage, IQueryAttributable, RDC.Maui.Common.BaseUI.IView, ITransientAsSelf
{
    IParameters parameters = null;

    public BaseContentPage()
    {
        Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(this.On<iOS>(), true);

        NavigationPage.SetHasNavigationBar(this, false);
        Microsoft.Maui.Controls.Shell.SetNavBarIsVisible(this, false);
        HideSoftInputOnTapped = true;

        Loaded += BaseContentPageLoaded;

        Unloaded += BaseContentPageUnloaded;
    }

    private void CurrentNavigating(object sender, Microsoft.Maui.Controls.ShellNavigatingEventArgs e)
    {
    }

    private void BaseContentPageLoaded(object sender, EventArgs e)
    {               

    }

    private void BaseContentPageUnloaded(object sender, EventArgs e)
    {
        
    }    

    /// <summary>
    /// The safe-area insets become the whole page padding and replace any padding set earlier.
    /// </summary>
    protected virtual void OnSafeAreaChanged(global::Microsoft.Maui.Thickness safeArea)
    {
        Padding = safeArea;
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        // A scrolling page jumps back to the top on each arrival. The scroll task is not awaited,
        // so the view model hook below runs without waiting for it.
        if (Content is ScrollView sv)
            sv.ScrollToAsync(0, 0, false);

        var viewModel = BindingContext as IBasePageViewModel;
        viewModel?.OnNavigatedTo();
    }

    protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
    {
        base.OnNavigatedFrom(args);

        var viewModel = BindingContext as IBasePageViewModel;
        viewModel?.OnNavigatedFrom();
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Only the first entry's value is used, whatever its key. NavigationService sends it as
        // "Parameters". An empty query, or a value that is not IParameters, leaves parameters
        // null, and null is still passed on below.
        parameters = query.FirstOrDefault().Value as IParameters;
        // Parameter, which some view models read in OnNavigatedTo, follows each Shell navigation
        // too, as NavigationService sets it outside the Shell; a page first opened with parameters
        // does not read them again on a later visit.
        if (BindingContext is BasePageViewModel pageViewModel)
            pageViewModel.Parameter = parameters;
        var viewModel = BindingContext as IBasePageViewModel;
        viewModel?.OnApplyParameters(parameters);
    }
}
