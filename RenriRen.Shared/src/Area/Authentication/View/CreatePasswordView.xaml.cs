using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Authentication.View;

public partial class CreatePasswordView : BaseContentPage
{
	public  CreatePasswordView(CreatePasswordViewModel createPasswordViewModel)
	{
		BindingContext = createPasswordViewModel;
		InitializeComponent();
        // grid holds the rules panel and shares row 1 with the icon, so hiding it at start shows
        // the icon until an entry takes focus.
        grid.IsVisible = false;
    }

    /// <summary>
    /// Both password entries use these handlers, so the panel shows while either one has focus.
    /// </summary>
    private void Entry_Focused(object sender, FocusEventArgs e)
    {
        grid.IsVisible = true;
    }

    private void Entry_Unfocused(object sender, FocusEventArgs e)
    {
        grid.IsVisible = false;
    }
}
