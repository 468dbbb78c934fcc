/*
 * Shows the school's privacy policy, with the injected view model bound before the XAML loads.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class PrivacyPolicyView : BaseContentPage
{
    public PrivacyPolicyView(PrivacyPolicyViewModel privacyPolicyViewModel)
    {
        BindingContext = privacyPolicyViewModel;
        InitializeComponent();
    }
}
