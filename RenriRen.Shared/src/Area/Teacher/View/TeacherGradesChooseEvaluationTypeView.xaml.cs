/*
 * Page whose constructor receives its view model and makes it the binding source for the page's
 * markup.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesChooseEvaluationTypeView : BaseContentPage
{
	public TeacherGradesChooseEvaluationTypeView(TeacherGradesChooseEvaluationTypeViewModel teacherGradesChooseEvaluationTypeViewModel)
	{
        // Assigned before InitializeComponent, so bindings created while the markup loads already
        // find this view model.
        BindingContext = teacherGradesChooseEvaluationTypeViewModel;

        InitializeComponent();
	}
}
