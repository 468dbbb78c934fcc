using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesDetailsView : BaseContentPage
{
    public TeacherGradesDetailsView(TeacherGradesDetailsViewModel teacherGradesDetailsViewModel)
    {
        // Set before InitializeComponent so the XAML bindings, including the rows' GradeList and
        // NotesCommand lookups through listView, resolve against this view model.
        BindingContext = teacherGradesDetailsViewModel;
        InitializeComponent();
    }
}
