/*
 * Popup page that shows student absence data from an injected view model over a dimmed backdrop.
 */
using RenriRen.Shared.Area.Courses.ViewModel;

namespace RenriRen.Shared.Area.Courses.View;

public partial class StudentAbsenceView : Mopups.Pages.PopupPage, RDC.Maui.Common.BootStrap.ITransientAsSelf
{
    public StudentAbsenceView(StudentAbsenceViewModel studentAbsenceViewModel)
    {
        // Set before InitializeComponent so XAML bindings resolve against the view model as they
        // are created.
        BindingContext = studentAbsenceViewModel;
        InitializeComponent();

        // Alpha 0.4 leaves the page beneath partly visible.
        BackgroundColor = Color.FromArgb("#262626").WithAlpha(0.4f);
    }
}
