/*
 * Holds the single announcement the detail page shows, taken from the navigation parameter that
 * the list page passes.
 */
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// One announcement: date, title and body (HTML).
/// </summary>
public class AnnouncementDetailViewModel : BasePageViewModel
{
    private AnnouncementsModel _Announcement;
    public AnnouncementsModel Announcement { get => _Announcement; set => SetProperty(ref _Announcement, value); }

    public AnnouncementDetailViewModel(IDependencyObj dependencyObj) : base(dependencyObj)
    {
    }

    public override void OnApplyParameters(IParameters parameters)
    {
        base.OnApplyParameters(parameters);
        // Any other parameter type leaves Announcement as it was, so the page keeps the one opened
        // last.
        if (parameters is AnnouncementParameter announcementParameter)
            Announcement = announcementParameter.announcementsModel;
    }
}
