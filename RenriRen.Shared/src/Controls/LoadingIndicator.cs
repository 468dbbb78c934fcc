/*
 * A popup page that shows a spinner above a message, inside a small rounded dark card over a
 * translucent grey backdrop. The constructor builds all of the layout, and colours come from
 * application resources by key. Neither tapping the backdrop nor pressing the back button closes
 * the page, so it closes only when other code removes it.
 */
using CommunityToolkit.Maui.Converters;
using Mopups.Pages;
using RDC.Maui.Common.Extensions;

namespace RenriRen.Shared.Controls
{
    public class LoadingIndicator : PopupPage
    {
        /// <summary>
        /// This field keeps the message label reachable after construction, and only the
        /// constructor assigns it.
        /// </summary>
        private Label loadingLabel;

        public LoadingIndicator(string loadingMessage = "Loading")
        {
            Color newPopupBackgroundColor = Color.FromHex("#52595D");
            // The hex colour is rebuilt with alpha 0.7 so that the page underneath stays partly
            // visible through the backdrop.
            BackgroundColor = new Color(newPopupBackgroundColor.Red, newPopupBackgroundColor.Green, newPopupBackgroundColor.Blue, 0.7f);
            // Turning this off keeps a tap outside the card from dismissing the indicator while
            // work is still running.
            CloseWhenBackgroundIsClicked = false;

            var indicator = new ActivityIndicator
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsRunning = true,
                Color = Application.Current.Resources.TryGetColor("AppColor"),
            };

            // The spinner goes in row 0 and the label in row 1 of the card's grid, and both rows
            // size to their content.
            Grid.SetRow(indicator, 0);

            loadingLabel = new Label
            {
                Margin = new Thickness(0, 5, 0, 0),
                TextColor = Application.Current.Resources.TryGetColor("WhiteColor"),
                Text = loadingMessage,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };

            Grid.SetRow(loadingLabel, 1);

            // The card has a fixed size of 85 by 85, so a longer message wraps word by word within
            // that width.
            var borderScreen = new Border()
            {
                Opacity = 0.9,

                StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                {
                    CornerRadius = new Microsoft.Maui.CornerRadius(10),
                },

                BackgroundColor = Application.Current.Resources.TryGetColor("StaticDarkBlueColor"),

                WidthRequest = 85,

                HeightRequest = 85,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,

                Content = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                    },
                    Children =
                    {
                        indicator,
                        loadingLabel,
                    },
                }
            };

            Content = borderScreen;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the popup stays open.
            return true;
        }
    }
}
