/*
 * Shows the school's privacy policy, read from the stored login information on each visit.
 */
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// The school's privacy policy (HTML), from the signed-in user's tenant.
/// </summary>
public class PrivacyPolicyViewModel : BasePageViewModel
{
    private string _PrivacyPolicy;
    public string PrivacyPolicy { get => _PrivacyPolicy; set => SetProperty(ref _PrivacyPolicy, value); }

    public PrivacyPolicyViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // A missing login or tenant leaves the policy null.
        PrivacyPolicy = ApplicationContext.LoginInfo?.Tenant?.PrivacyPolicy;
    }
}
