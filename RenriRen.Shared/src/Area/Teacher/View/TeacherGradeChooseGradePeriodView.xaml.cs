/*
 * Page for choosing a grade period on the teacher side, which takes its view model through the
 * constructor and binds to it.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradeChooseGradePeriodView : BaseContentPage
{
    public TeacherGradeChooseGradePeriodView(TeacherGradeChooseGradePeriodViewModel teacherGradeChooseGradePeriodViewModel)
    {
        // Set before InitializeComponent so XAML bindings find the view model as soon as they are
        // created.
        BindingContext = teacherGradeChooseGradePeriodViewModel;
        InitializeComponent();
    }
}
