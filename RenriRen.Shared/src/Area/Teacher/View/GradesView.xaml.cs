using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class GradesView : BaseContentPage
{
    public GradesView(TeacherGradesViewModel teacherGradesViewModel)
    {
        // Set before InitializeComponent so the XAML bindings, including each row's tap command,
        // resolve against this view model.
        BindingContext = teacherGradesViewModel;
        InitializeComponent();
    }

    protected override bool OnBackButtonPressed()
    {
        // A tab root: the hardware back press is consumed.
        return true;
    }
}
