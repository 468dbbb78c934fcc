/*
 * Page code-behind that binds the view model passed to its constructor and blocks the hardware
 * back button.
 */
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class GroupsView : BaseContentPage
{
    public GroupsView(GroupsViewModel groupsViewModel)
	{	
		BindingContext = groupsViewModel;
		InitializeComponent();
    }
    protected override bool OnBackButtonPressed()
    {
        // Returning true marks the press as handled, so the page is not popped.
        return true;
    }
}
