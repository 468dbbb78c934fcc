/*
 * View model for the notifications list. It loads the user's notifications from the server, shows
 * them newest first, and lets the user open, delete or refresh them. Both OnNavigatedTo and the
 * refresh command call LoadData, which refills the bound Notifications collection on the main
 * thread. Tapping an item opens the detail page with that item as a parameter. Deleting one sends
 * a delete update and takes it out of the list.
 */
using MvvmHelpers;
using MvvmHelpers.Commands;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Infrastructure.Threading;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Notifications;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common;
using System.Windows.Input;

namespace RenriRen.Shared.Area.Notifications.ViewModel;

public class NotificationsViewModel : BasePageViewModel
{
    private readonly IMobileAppService MobileAppService;
    public ICommand TappedCommand { get; private set; }
    public ICommand DeleteCommand { get; private set; }
    public ICommand RefreshCommand { get; private set; }

    private ObservableRangeCollection<NotificationsListItem> _Notifications;

    public ObservableRangeCollection<NotificationsListItem> Notifications
    {
        get => _Notifications;
        set => SetProperty(ref _Notifications, value);
    }

    private bool _IsRefreshing;
    public bool IsRefreshing
    {
        get => _IsRefreshing;
        set => SetProperty(ref _IsRefreshing, value);
    }
    public NotificationsViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
    {
        MobileAppService = mobileAppService;
        // The collection is created once here. LoadData clears and refills this same instance, so
        // the UI stays bound to it.
        this.Notifications = new ObservableRangeCollection<NotificationsListItem>();
        TappedCommand = new AsyncCommand<object>(Tapped);
        DeleteCommand = new AsyncCommand<object>(Delete);
        RefreshCommand = new AsyncCommand(Refresh);
    }

    private async Task Refresh()
    {
        // IsRefreshing drives the refresh indicator. It is cleared only after LoadData's awaited
        // call returns.
        IsRefreshing = true;
        await LoadData().ConfigureAwait(false);
        IsRefreshing = false;
    }

    private async Task Delete(object notification)
    {
        if (notification is not null)
        {
            var notificationsListItem = (NotificationsListItem)notification;

            // IsRead is copied unchanged from the item, so the update only sets the deleted flag.
            var setNotification = new SetNotificationInput() { UserId = ApplicationContext.LoginInfo.User.Id, NotificationId = notificationsListItem.notificationsDto.Id, IsDeleted = true, IsRead = notificationsListItem.notificationsDto.IsRead };

            // The item leaves the list only in the success callback, so a failed server call
            // leaves it visible. The collection is bound to the UI, so Remove runs on the main thread.
            await base.CallWithCallBackAsync(() => MobileAppService.SetUserNotifications(setNotification), () => MainThreadHelper.ExecuteOnMainThread(() =>
            {
                this.Notifications.Remove(notificationsListItem);
                return Task.CompletedTask;
            })).ConfigureAwait(false);
        }
    }

    private async Task Tapped(object notification)
    {
        if (notification is not null)
        {
            // The command parameter must be a NotificationsListItem. A null parameter does
            // nothing.
            var item = (NotificationsListItem)notification;

            await base.NavigationService.NavigateToAsync<View.NotificationDetailedView>(new NotificationsParameter(item)).ConfigureAwait(false);

        }

    }
    public override void OnNavigatedTo()
    {
        base.OnNavigatedTo();

        // The load is handed to AsyncRunner instead of being awaited, so this synchronous override
        // returns before any data arrives.
        AsyncRunner.Run(LoadData());
    }

    private async Task LoadData()
    {
        await base.CallWithCallBackAsync(() => MobileAppService.GetUserNotifications(ApplicationContext.LoginInfo.User.Id), async results =>
        {
            await MainThreadHelper.ExecuteOnMainThread(() =>
            {
                // Clearing before adding stops a refresh or a second visit from duplicating items.
                lock (Notifications)
                {
                    Notifications.Clear();
                    // Items are sorted by date, newest first. For example, notifications dated the
                    // 3rd, 1st and 5th show as 5th, 3rd, 1st.
                    foreach (var notification in results.Items.OrderByDescending(notification => notification.NotificationDate).ToList())
                    {
                        // Each item is added one at a time, wrapped in a NotificationsListItem, so
                        // the bound list gets one change per notification.
                        Notifications.Add(new NotificationsListItem(notification));

                    }
                    return Task.CompletedTask;
                }
            }).ConfigureAwait(false);
        }).ConfigureAwait(false);

    }
}
