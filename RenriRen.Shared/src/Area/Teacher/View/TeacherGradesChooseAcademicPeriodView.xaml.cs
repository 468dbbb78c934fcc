/*
 * Page for choosing an academic period in teacher grades; its XAML bindings resolve against the
 * view model passed to the constructor.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesChooseAcademicPeriodView : BaseContentPage
{
    public TeacherGradesChooseAcademicPeriodView(TeacherGradesChooseAcademicPeriodViewModel teacherGradesChooseAcademicPeriodViewModel)
    {
        // Set before InitializeComponent so the XAML bindings find the view model as soon as the
        // page is built.
        BindingContext = teacherGradesChooseAcademicPeriodViewModel;
        InitializeComponent();
    }
}
