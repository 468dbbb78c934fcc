/*
 * Shell view model with no members of its own; its constructor only passes the dependency object
 * to BasePageViewModel.
 */
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.ViewModel;

public class AppShellViewModel : BasePageViewModel
{
    public AppShellViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
    }
}
