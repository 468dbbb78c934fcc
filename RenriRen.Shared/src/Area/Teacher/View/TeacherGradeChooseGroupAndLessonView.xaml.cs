/*
 * Page whose constructor takes its view model, sets it as the binding context and then builds the
 * XAML-defined layout.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradeChooseGroupAndLessonView : BaseContentPage
{
	public TeacherGradeChooseGroupAndLessonView(TeacherGradeChooseGroupAndLessonViewModel teacherGradeChooseGroupAndLessonViewModel)
	{
		// Set before InitializeComponent so bindings declared in the XAML find this view model as
		// soon as they are created.
		BindingContext = teacherGradeChooseGroupAndLessonViewModel;
		InitializeComponent();
	}
}
