using Mopups.Pages;
using Mopups.Services;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Area.Dashboard.View;

/// <summary>
/// The burger menu, shown over the current page. The NavigationBar pushes a new one on each tap;
/// the dashboard pushes this one instance, kept by the container.
/// </summary>
public partial class FlyoutMenuView : PopupPage, ISingletonAsSelf
{
    /// <summary>Raised when the popup leaves the screen.</summary>
    public event EventHandler Closed;

    public FlyoutMenuView(FlyoutMenuViewModel flyoutMenuViewModel)
    {
        BindingContext = flyoutMenuViewModel;
        InitializeComponent();
    }

    /// <summary>Pops this popup when it is the one on top.</summary>
    public void ClosePopup()
    {
        if (MopupService.Instance.PopupStack.LastOrDefault() == this)
            _ = MopupService.Instance.PopAsync();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        Closed?.Invoke(this, EventArgs.Empty);
    }

    private void OnCloseTapped(object sender, TappedEventArgs e)
    {
        ClosePopup();
    }
}
