/*
 * Lists the school's announcements, setting the received view model as binding context before
 * InitializeComponent runs.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class NewsAndAnnouncementsView : BaseContentPage
{
    public NewsAndAnnouncementsView(NewsAndAnnouncementsViewModel newsAndAnnouncementsViewModel)
    {
        BindingContext = newsAndAnnouncementsViewModel;
        InitializeComponent();
    }
}
