using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class GroupStudentsView : BaseContentPage
{
    public GroupStudentsView(GroupStudentsViewModel groupStudentsViewModel)
    {
        // Set before InitializeComponent so the XAML bindings, including each row's tap command,
        // resolve against this view model.
        BindingContext = groupStudentsViewModel;
        InitializeComponent();
    }
}
