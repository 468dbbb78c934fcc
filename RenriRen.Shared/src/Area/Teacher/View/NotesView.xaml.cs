/*
 * Popup page that takes its view model through the constructor and binds its XAML to it.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class NotesView : BasePopupPage
{
    public NotesView(NotesViewModel notesViewModel)
    {
        // The context is set before the XAML loads, so the bindings that InitializeComponent
        // creates already see the view model.
        BindingContext = notesViewModel;
        InitializeComponent();
    }
}
