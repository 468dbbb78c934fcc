/*
 * Page code-behind that binds its XAML to the view model passed to the constructor.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class TermsAndConditionsView : BaseContentPage
{
    public TermsAndConditionsView(TermsAndConditionsViewModel termsAndConditionsViewModel)
    {
        // Set before InitializeComponent so the XAML bindings find the view model when they are
        // created.
        BindingContext = termsAndConditionsViewModel;
        InitializeComponent();
    }
}
