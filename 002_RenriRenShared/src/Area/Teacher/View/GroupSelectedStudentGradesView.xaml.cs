using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;

namespace RenriRen.Shared.Area.Teacher.View
{
    public partial class GroupSelectedStudentGradesView : BaseContentPage
    {
    }
}
