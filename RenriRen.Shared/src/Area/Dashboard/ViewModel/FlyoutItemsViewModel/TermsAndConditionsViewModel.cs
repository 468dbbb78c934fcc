using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// The school's terms and conditions (HTML), from the signed-in user's tenant.
/// </summary>
public class TermsAndConditionsViewModel : BasePageViewModel
{
    private string _Terms;
    public string Terms { get => _Terms; set => SetProperty(ref _Terms, value); }

    public TermsAndConditionsViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
    }

    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        Terms = ApplicationContext.LoginInfo?.Tenant?.Terms;
    }
}
