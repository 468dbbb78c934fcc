/*
 * Messenger message whose value is the newly chosen theme.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace RenriRen.Shared.Styles;

public class SetTheme : ValueChangedMessage<Themes>
{
	public SetTheme(Themes Theme): base(Theme)
    {

    }
}
