using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Authentication.View;

public partial class CreatePasswordView : BaseContentPage
{
	public  CreatePasswordView(CreatePasswordViewModel createPasswordViewModel)
	{
		BindingContext = createPasswordViewModel;
		InitializeComponent();
        // passwordRulesPanel holds the rules and shares row 1 with the icon, so hiding it at
        // start shows the icon until an entry takes focus.
        passwordRulesPanel.IsVisible = false;
    }

    /// <summary>
    /// Both password entries use these handlers, so the panel shows while either one has focus.
    /// </summary>
    private void PasswordEntry_Focused(object sender, FocusEventArgs e)
    {
        passwordRulesPanel.IsVisible = true;
    }

    private void PasswordEntry_Unfocused(object sender, FocusEventArgs e)
    {
        passwordRulesPanel.IsVisible = false;
    }
}
