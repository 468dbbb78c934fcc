/*
 * Shows the school's contact details, bound to the injected view model before the XAML is built.
 */
using RenriRen.Shared.Area.Dashboard.ViewModel.FlyoutItemsViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Dashboard.View.FlyoutItemsView;

public partial class ContactView : BaseContentPage
{
    public ContactView(ContactViewModel contactViewModel)
    {
        BindingContext = contactViewModel;
        InitializeComponent();
    }
}
