/*
 * Fetches the school's announcements on each visit and shows them newest first. The list is
 * replaced on the main thread, since the page binds to it. A tap passes the chosen item in an
 * AnnouncementParameter to the detail page, which reads it back in OnApplyParameters.
 */
using System.Windows.Input;
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Users;
using RenriRen.Shared.Services.Interfaces;

namespace RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;

/// <summary>
/// The school's announcements, newest first; a tap opens one.
/// </summary>
public class NewsAndAnnouncementsViewModel : BasePageViewModel
{
    private readonly IMobileAppService MobileAppService;

    public ObservableRangeCollection<AnnouncementsModel> Announcements { get; } = new();

    public ICommand GotoAnnouncementDetailCommand { get; private set; }

    public NewsAndAnnouncementsViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        MobileAppService = mobileAppService;
        GotoAnnouncementDetailCommand = new AsyncCommand<object>(GotoAnnouncementDetail);
    }

    public override async void OnNavigatedTo()
    {
        base.OnNavigatedTo();
        // The list is fetched again on every visit, so new announcements appear without
        // restarting.
        await SetBusyAsync(() => CallWithCallBackAsync(
            () => MobileAppService.GetAnnouncements(),
            result => MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // ReplaceRange swaps the whole list in one step; e.g. items dated 3 March, 9 March
                // and 1 March show as 9, 3, 1 March.
                Announcements.ReplaceRange(result.Items.OrderByDescending(o => o.CreatedDate).Select(s => new AnnouncementsModel(s)));
                return Task.CompletedTask;
            })));
    }

    private async Task GotoAnnouncementDetail(object announcement)
    {
        // A tapped value that is not an AnnouncementsModel opens nothing.
        if (announcement is AnnouncementsModel announcementsModel)
            await NavigationService.NavigateToAsync<AnnouncementDetailView>(new AnnouncementParameter(announcementsModel));
    }
}
