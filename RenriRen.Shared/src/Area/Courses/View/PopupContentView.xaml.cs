/*
 * Shows a popup page whose XAML bindings resolve against the constructor-supplied view model.
 */
using Mopups.Pages;
using RenriRen.Shared.Area.Courses.ViewModel;
using RDC.Maui.Common.BootStrap;

namespace RenriRen.Shared.Area.Courses.View;

public partial class PopupContentView : PopupPage, ITransientAsSelf
{
    public PopupContentView(PopupContentViewModel popupContentViewModel)
    {
        // Set before InitializeComponent so bindings built while loading XAML already find this
        // context.
        BindingContext = popupContentViewModel;
        InitializeComponent();
    }
}
