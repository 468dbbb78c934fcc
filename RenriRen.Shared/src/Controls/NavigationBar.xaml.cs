/*
 * A Grid-based navigation bar exposes bindable properties that drive its named child elements: a
 * title label and burger, info and back items. Each property's static change callback casts the
 * bindable object back to the bar and passes the new value to an instance method that updates the
 * matching element. The visibility properties are strings and take effect only when the value
 * parses as a boolean; any other value leaves the element as it was. Tapping the burger opens a
 * flyout menu popup, and tapping back runs whichever command is bound, if one is set.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using Mopups.Services;
using RenriRen.Shared.Area.Dashboard.View;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RDC.Maui.Common;
using System;
using System.Windows.Input;

namespace RenriRen.Shared.Controls;

public partial class NavigationBar : Grid
{
    /// <summary>
    /// The default is null and the default binding mode is two-way; the callback runs whenever the
    /// stored value changes.
    /// </summary>
    public static readonly BindableProperty NavigationTitleProperty =
    BindableProperty.Create(nameof(NavigationTitle),
                            returnType: typeof(string),
                            declaringType: typeof(NavigationBar),
                            defaultValue: null,
                            defaultBindingMode: BindingMode.TwoWay,
                            propertyChanged: LabelPropertyChanged);

    public string NavigationTitle
    {
        get => (string)GetValue(NavigationTitleProperty);
        set => SetValue(NavigationTitleProperty, value);
    }

    private static void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var navigationBar = (NavigationBar)bindable;
        // A null new value becomes null text rather than throwing, so clearing the property
        // empties the label.
        navigationBar.SetLabelPropertyChanged(newValue?.ToString());
    }

    private void SetLabelPropertyChanged(string newValue)
    {
        navigationTitle.Text = newValue;
        // The colour is reassigned to white on every title change, not only once.
        navigationTitle.TextColor = Color.FromHex("#FFFFFF");
    }

    /// <summary>
    /// The property is typed as string, so bound values are converted to text and parsed in the
    /// setter below rather than being bound directly to IsVisible.
    /// </summary>
    public static readonly BindableProperty BurgerVisibilityProperty =
    BindableProperty.Create(nameof(BurgerVisibility),
                            returnType: typeof(string),
                            declaringType: typeof(NavigationBar),
                            defaultValue: null,
                            defaultBindingMode: BindingMode.TwoWay,
                            propertyChanged: BurgerVisibilityPropertyChanged);

    public string BurgerVisibility
    {
        get => (string)GetValue(BurgerVisibilityProperty);
        set => SetValue(BurgerVisibilityProperty, value);
    }

    private static void BurgerVisibilityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var navigationBar = (NavigationBar)bindable;
        navigationBar.SetBurgerVisibilityPropertyChanged(newValue);
    }

    void SetBurgerVisibilityPropertyChanged(object newValue)
    {
        // Boolean.TryParse ignores case, so "True" shows the item and "false" hides it, while
        // "yes", an empty string or null fail to parse and leave the item's visibility untouched.
        if (Boolean.TryParse(newValue?.ToString(), out Boolean visibleValue))
        {
            burgerMenuItem.IsVisible = visibleValue;
        }
    }

    public static readonly BindableProperty InfoIsVisibleProperty =
    BindableProperty.Create(nameof(InfoIsVisible),
                            returnType: typeof(string),
                            declaringType: typeof(NavigationBar),
                            defaultValue: null,
                            defaultBindingMode: BindingMode.TwoWay,
                            propertyChanged: InfoIsVisiblePropertyChanged);

    public string InfoIsVisible
    {
        get => (string)GetValue(InfoIsVisibleProperty);
        set => SetValue(InfoIsVisibleProperty, value);
    }

    private static void InfoIsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var navigationBar = (NavigationBar)bindable;
        navigationBar.SetInfoIsVisiblePropertyChanged(newValue);
    }

    void SetInfoIsVisiblePropertyChanged(object newValue)
    {
        if (Boolean.TryParse(newValue?.ToString(), out Boolean visibleValue))
        {
            infoMenuItem.IsVisible = visibleValue;
        }
    }

    void OnBurgerClicked(object sender, EventArgs e)
    {
        // The view model is resolved again on each tap. The push is not awaited, so the handler
        // returns before the popup finishes appearing.
        var viewModel = ServiceHelper.GetService<FlyoutMenuViewModel>();        
        MopupService.Instance.PushAsync(new FlyoutMenuView(viewModel));
    }

    /// <summary>
    /// There is no change callback because the command is read only when the back icon is tapped.
    /// </summary>
    public static readonly BindableProperty BackButtonCommandProperty =
    BindableProperty.Create(nameof(BackButtonCommand),
                            returnType: typeof(ICommand),
                            declaringType: typeof(NavigationBar),
                            defaultValue: null,
                            defaultBindingMode: BindingMode.TwoWay,
                            propertyChanged: null);

    public ICommand BackButtonCommand
    {
        get => (ICommand)GetValue(BackButtonCommandProperty);
        set => SetValue(BackButtonCommandProperty, value);
    }

    void OnBackIconClicked(object sender, EventArgs e)
    {
        // With no bound command, tapping back does nothing. CanExecute is not checked before
        // Execute is called with a null parameter.
        if(BackButtonCommand != null)
            BackButtonCommand.Execute(null);
    }

    public static readonly BindableProperty BackIconVisibilityProperty =
    BindableProperty.Create(nameof(BackIconVisibility),
                            returnType: typeof(string),
                            declaringType: typeof(NavigationBar),
                            defaultValue: null,
                            defaultBindingMode: BindingMode.TwoWay,
                            propertyChanged: BackIconVisibilityPropertyChanged);

    public string BackIconVisibility
    {
        get => (string)GetValue(BackIconVisibilityProperty);
        set => SetValue(BackIconVisibilityProperty, value);
    }

    private static void BackIconVisibilityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var navigationBar = (NavigationBar)bindable;
        navigationBar.SetBackIconVisibilityPropertyChanged(newValue);
    }

    void SetBackIconVisibilityPropertyChanged(object newValue)
    {
        // This uses the same parse rule as the other visibility setters: only text that parses as
        // a boolean changes backMenuItem.
        if (Boolean.TryParse(newValue?.ToString(), out Boolean visibleValue))
        {
            backMenuItem.IsVisible = visibleValue;
        }
    }

    /// <summary>
    /// InitializeComponent creates the named elements that the property setters write to.
    /// </summary>
    public NavigationBar()
	{
        InitializeComponent();

    }
}
