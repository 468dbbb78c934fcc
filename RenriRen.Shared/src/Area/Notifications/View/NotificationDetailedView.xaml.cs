/*
 * Page that shows a notification in detail, with its XAML bindings resolving against the view
 * model passed to its constructor.
 */
using RenriRen.Shared.Area.Notifications.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Notifications.View;

public partial class NotificationDetailedView : BaseContentPage
{
    public NotificationDetailedView(NotificationDetailedViewModel notificationDetailedViewModel)
    {
        // The context is set before InitializeComponent, so bindings built from the XAML find it
        // at once.
        BindingContext = notificationDetailedViewModel;
        InitializeComponent();
    }
}
