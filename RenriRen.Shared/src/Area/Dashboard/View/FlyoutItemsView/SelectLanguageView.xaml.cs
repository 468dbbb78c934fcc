/*
 * Offers the app's languages, binding the received view model before InitializeComponent builds
 * the page.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class SelectLanguageView : BaseContentPage
{
    public SelectLanguageView(SelectLanguageViewModel selectLanguageViewModel)
    {
        BindingContext = selectLanguageViewModel;
        InitializeComponent();
    }
}
