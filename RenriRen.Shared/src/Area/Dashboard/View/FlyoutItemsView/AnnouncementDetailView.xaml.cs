/*
 * Shows one announcement, binding the page to the view model it receives before
 * InitializeComponent builds the XAML layout.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class AnnouncementDetailView : BaseContentPage
{
    public AnnouncementDetailView(AnnouncementDetailViewModel announcementDetailViewModel)
    {
        BindingContext = announcementDetailViewModel;
        InitializeComponent();
    }
}
