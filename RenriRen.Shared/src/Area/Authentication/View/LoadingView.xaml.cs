/*
 * XAML page whose bindings resolve against the view model passed into its constructor.
 */
using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Authentication.View;

public partial class LoadingView : BaseContentPage
{
    public LoadingView(LoadingViewModel loadingViewModel)
    {
        // Assigned before InitializeComponent, so XAML bindings resolve against this view model
        // when first applied.
        BindingContext = loadingViewModel;
        InitializeComponent();
    }
}
