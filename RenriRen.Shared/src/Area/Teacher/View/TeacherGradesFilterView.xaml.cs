using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesFilterView : BaseContentPage
{
    public TeacherGradesFilterView(TeacherGradesFilterViewModel teacherGradesFilterViewModel)
    {
        // Set before InitializeComponent so the pickers' bindings resolve against this view model.
        BindingContext = teacherGradesFilterViewModel;
        InitializeComponent();
    }
}
