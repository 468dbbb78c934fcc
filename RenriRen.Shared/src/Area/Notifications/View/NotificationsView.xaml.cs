/*
 * Notifications page code-behind that binds the given view model and, on a delete tap, animates
 * the button before running its bound command.
 */
using RenriRen.Shared.Area.Notifications.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using Microsoft.Maui.Controls.Shapes;
using Syncfusion.Maui.Buttons;


namespace RenriRen.Shared.Area.Notifications.View;

public partial class NotificationsView : BaseContentPage
{
	public NotificationsView(NotificationsViewModel notificationsViewModel)
	{
		BindingContext = notificationsViewModel;

		InitializeComponent();
	}

    private async void OnDeleteButtonClicked(object sender, EventArgs e)
    {
        if (sender is SfButton button)
        {
        
            // Shrinks to 80% and then back, 100 ms each; the command waits until both finish.
            await button.ScaleTo(0.8, 100); 
            await button.ScaleTo(1, 100);

            // A null or disabled command skips execution, but the animation still plays.
            if (button.Command?.CanExecute(button.CommandParameter) == true)
            {
                button.Command.Execute(button.CommandParameter);
            }
        }
    }
}
