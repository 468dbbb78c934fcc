/*
 * Builds a button-like control: a fixed-size rounded border holding a grid with one centered
 * label, with its colors and fonts read from application resources when it is constructed. Taps go
 * through a tap gesture recognizer attached to the border. LabelText and TappedCommand are
 * bindable properties whose change callbacks copy each new value into the private label and
 * recognizer. Both of these are created in the constructor, so the callbacks find them already in
 * place.
 */
using System.Windows.Input;
using Microsoft.Maui.Controls.Shapes;
using RDC.Maui.Common.Extensions;

namespace RenriRen.Shared.Controls
{
    public class CustomButton : Border
    {
        private Label buttonLabel;
        private TapGestureRecognizer tapGestureRecognizer;

        public CustomButton()
        {
            // This runs before any null-forgiving access, so a missing Application.Current fails
            // here first.
            BackgroundColor = Application.Current.Resources.TryGetColor("AppColor");
            HeightRequest = 50;
            WidthRequest = 280;
            StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(4, 4, 4, 4)
            };
            Padding = new Thickness(0);

            // Created before any bindable property can change, because
            // SetTapCommandPropertyChanged writes straight to this field.
            tapGestureRecognizer = new TapGestureRecognizer();
            GestureRecognizers.Add(tapGestureRecognizer);

            var gridLayout = new Microsoft.Maui.Controls.Grid();


            // The label is centered inside the grid, and auto-scaling is off, so FontSize stays
            // exactly the ButtonFontSize resource value.
            buttonLabel = new Label
            {
                FontAutoScalingEnabled = false,
                FontSize = Application.Current!.Resources.TryGetValue<double>("ButtonFontSize"),
                FontFamily = Application.Current!.Resources.TryGetValue<string>("RegularFontFamily"),
                TextColor = Application.Current!.Resources.TryGetColor("WhiteColor"),
                VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center,
                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center
            };

            gridLayout.Children.Add(buttonLabel);

            Content = gridLayout;
        }

        /// <summary>
        /// TwoWay is only the default mode. The control itself never writes LabelText, so nothing
        /// flows back to the source from here.
        /// </summary>
        public static readonly Microsoft.Maui.Controls.BindableProperty LabelTextProperty =
            Microsoft.Maui.Controls.BindableProperty.Create(
              propertyName: "LabelText",
              returnType: typeof(string),
              declaringType: typeof(CustomButton),
              defaultValue: default(string),
              defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay,
              propertyChanged: LabelPropertyChanged);

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        static void LabelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customBtn = ((CustomButton)bindable);
            // A null value yields null label text rather than an exception, because of the
            // null-conditional ToString.
            customBtn.SetLabelPropertyChanged(newValue?.ToString());
        }

        void SetLabelPropertyChanged(string newValue)
        {
            buttonLabel.Text = newValue;
        }

        public static readonly Microsoft.Maui.Controls.BindableProperty TappedCommandProperty =
           Microsoft.Maui.Controls.BindableProperty.Create(
             propertyName: "TappedCommand",
             returnType: typeof(ICommand),
             declaringType: typeof(CustomButton),
             defaultValue: default(ICommand),
             defaultBindingMode: Microsoft.Maui.Controls.BindingMode.TwoWay,
             propertyChanged: TapCommandPropertyChanged);

        public ICommand TappedCommand
        {
            get { return (ICommand)GetValue(TappedCommandProperty); }
            set { SetValue(TappedCommandProperty, value); }
        }

        static void TapCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var customBtn = ((CustomButton)bindable);
            customBtn.SetTapCommandPropertyChanged(newValue);
        }

        void SetTapCommandPropertyChanged(object newValue)
        {
            // A null value casts to null and clears the recognizer's command, so taps then do
            // nothing.
            tapGestureRecognizer.Command = (ICommand)newValue;
        }
    }
}
