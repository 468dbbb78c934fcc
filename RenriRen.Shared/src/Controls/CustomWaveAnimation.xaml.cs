/*
 * Code-behind that only loads the XAML-defined content through InitializeComponent.
 */
namespace RenriRen.Shared.Controls;

public partial class CustomWaveAnimation : ContentView
{
	public CustomWaveAnimation()
	{
		InitializeComponent();
	}
}
