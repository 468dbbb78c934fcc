/*
 * View model for a single notification's detail page. It receives the notification through
 * navigation parameters and, once the page is shown, reports that notification to the server as
 * read. OnApplyParameters stores the item in the bindable Notification property. OnNavigatedTo
 * then sends an update for the logged-in user marking it read and not deleted, with no success
 * callback.
 */
using ABPConnector;
using RenriRen.Shared.Dtos;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Infrastructure.Interfaces;
using RenriRen.Shared.Models;
using RenriRen.Shared.Models.Notifications;
using RenriRen.Shared.Services.Interfaces;
using RDC.Maui.Common.Interfaces;

namespace RenriRen.Shared.Area.Notifications.ViewModel
{
    public class NotificationDetailedViewModel : BasePageViewModel
    {
        #region Properties
        private readonly IMobileAppService MobileAppService;
        private NotificationsListItem _notification;
        public NotificationsListItem Notification
        {
            get => _notification;
            set => SetProperty(ref _notification, value);
        }
        #endregion
        #region Constructor


        public NotificationDetailedViewModel(IDependencyObj dependencyObj, IMobileAppService mobileAppService) : base(dependencyObj)
        {
            MobileAppService = mobileAppService;
        }
        #endregion
        public override void OnApplyParameters(IParameters parameters)
        {
            base.OnApplyParameters(parameters);

            if (parameters is not null)
            {
                // The parameters must be a NotificationsParameter. The item it carries becomes the
                // bound Notification that OnNavigatedTo reads next.
                Notification = (parameters as NotificationsParameter)!.notificationsModel;
            }
        }

        public override async void OnNavigatedTo()
        {
            base.OnNavigatedTo();

            // Depends on OnApplyParameters having set Notification first; if no parameters came
            // in, Notification is null and this throws.
            var setNotification = new SetNotificationInput() { UserId = ApplicationContext.LoginInfo.User.Id, NotificationId = Notification.notificationsDto.Id, IsDeleted = false, IsRead = true };

            // IsDeleted is false here, so opening a notification never removes it from the list.
            // The call only changes its read flag.
            await base.CallWithCallBackAsync(() => MobileAppService.SetUserNotifications(setNotification)).ConfigureAwait(false);

        }
    }
}
