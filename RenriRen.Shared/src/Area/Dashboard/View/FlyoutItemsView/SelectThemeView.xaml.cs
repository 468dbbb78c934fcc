/*
 * Offers the app's themes, with the injected view model set as binding context before the XAML
 * loads.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class SelectThemeView : BaseContentPage
{
    public SelectThemeView(SelectThemeViewModel selectThemeViewModel)
    {
        BindingContext = selectThemeViewModel;
        InitializeComponent();
    }
}
