using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

/// <summary>
/// One grade of a student: the lesson and evaluation, the grade against its scale maximum, the
/// teacher's photo or initials, and the teacher's comment.
/// </summary>
public partial class GradesDetailsParentAndStudentView : BaseContentPage
{
    public GradesDetailsParentAndStudentView(GradesDetailsParentAndStudentViewModel gradesDetailsParentAndStudentViewModel)
    {
        // Set before InitializeComponent so the XAML bindings resolve against the view model on
        // first load.
        BindingContext = gradesDetailsParentAndStudentViewModel;
        InitializeComponent();
    }
}
