/*
 * Observable row for one password validation line: its type, icon, text and color each pass
 * through the base SetProperty with their own backing field when assigned, so views bound to the
 * row can follow the rule's changing state.
 */
#nullable disable

using RDC.Maui.Common.BaseUI;

namespace RenriRen.Shared.Models;
public class PasswordValidation : BaseNotifyPropertyChanged
{
	private PasswordValidationType _Type;
	public PasswordValidationType Type
	{
		get { return _Type; }
		set { SetProperty(ref _Type, value); }
	}

	private string _Icon;
	public string Icon
	{
		get { return _Icon; }
		set { SetProperty(ref _Icon, value); }
	}

	private string _Text;
	public string Text
	{
		get { return _Text; }
		set { SetProperty(ref _Text, value); }
	}

	private Microsoft.Maui.Graphics.Color _Color;
	public Microsoft.Maui.Graphics.Color Color
	{
		get { return _Color; }
		set { SetProperty(ref _Color, value); }
	}
}
