using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Models;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

public partial class DiaryParentAndStudentView : BaseContentPage
{
	public DiaryParentAndStudentView(DiaryParentAndStudentViewModel vm)
	{
		// Builds the XAML list; must run before anything touches diaryPage.
		InitializeComponent();
	}
}
