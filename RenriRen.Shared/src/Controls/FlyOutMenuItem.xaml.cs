/*
 * A tappable bordered menu item. Its bindable Title property pushes each new value into the title
 * label declared in the XAML. A tap runs whatever command is bound to TappedCommand.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls;

namespace RenriRen.Shared.Controls
{
    public partial class FlyOutMenuItem : Border
	{
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(
            "Title",
            typeof(string),
            typeof(FlyOutMenuItem),
            propertyChanged: TitlePropertyChanged);

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        
        /// <summary>
        /// This static callback runs on every Title change. It casts the bindable object to this
        /// control and forwards the new value as a string, and a null value stays null.
        /// </summary>
        private static void TitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((FlyOutMenuItem)bindable).SetTitlePropertyChanged(newValue?.ToString());
        }

        private void SetTitlePropertyChanged(string newValue)
        {
            // The title label exists only after InitializeComponent has run in the constructor.
            title.Text = newValue;
        }

        public static readonly BindableProperty TappedCommandProperty =
            BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(FlyOutMenuItem));
        public ICommand TappedCommand
        {
            get => (ICommand)GetValue(TappedCommandProperty);
            set => SetValue(TappedCommandProperty, value);
        }

        public FlyOutMenuItem()
		{
			InitializeComponent();
		}

        private void MenuItem_Tapped(object sender, TappedEventArgs e)
        {
            // The command runs with a null parameter, and nothing happens when no command is
            // bound.
            TappedCommand?.Execute(null);
        }
    }
}
