/*
 * Login page whose XAML bindings resolve against the view model passed to its constructor.
 */
using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Authentication.View;

public partial class LoginView : BaseContentPage
{
	public LoginView(LoginViewModel loginViewModel)
	{
        // Set before InitializeComponent so bindings created while loading the XAML already find
        // the view model.
        base.BindingContext = loginViewModel;
        InitializeComponent();
	}
}
