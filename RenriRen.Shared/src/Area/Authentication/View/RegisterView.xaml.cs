/*
 * Registration page that takes its view model through its constructor and binds its XAML to it.
 */
using RenriRen.Shared.Area.Authentication.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.Authentication.View;
public partial class RegisterView :
    BaseContentPage
{
    public RegisterView(RegisterViewModel registerViewModel)
    {
        BindingContext = registerViewModel;
        InitializeComponent();
    }
}
