/*
 * Shows a modal confirmation popup with a message and two buttons, and reports the user's choice
 * through a TaskCompletionSource that the caller creates and passes in. The constructor builds the
 * whole visual tree in code: a dimmed page background, then a fixed-size rounded card whose three
 * auto-height rows hold an icon, the message and a two-column button row. "No" sets the result to
 * false and "Yes" sets it to true, so a caller can await the task for the answer.
 */
using Microsoft.Maui.Controls.Shapes;
using Mopups.Pages;
using RenriRen.Shared.Localize;
using RDC.Maui.Common.Extensions;

namespace RenriRen.Shared.Controls;

public class ConfirmPopup : PopupPage
{
    Label ConfirmMessage;
    /// <summary>
    /// Shared with the caller: the first button tap sets this task's result.
    /// </summary>
    TaskCompletionSource<bool> ResultTask;

    /// <summary>
    /// The caller keeps its own reference to resultTask and awaits it; this class only completes
    /// it, through the two tap handlers.
    /// </summary>
    public ConfirmPopup(string message, TaskCompletionSource<bool> resultTask)
    {
        ResultTask = resultTask;

        var c = Color.FromHex("#262626");
        // Reuses the RGB channels of the parsed hex color with alpha 0.7, so the page behind shows
        // through dimmed.
        BackgroundColor = new Color(c.Red, c.Green, c.Blue, 0.7f);
        // Tapping the dimmed area does not dismiss the page, so the only ways to complete the task
        // here are the two buttons.
        CloseWhenBackgroundIsClicked = false;

        var close = new Image
        {
            Source = "cancel",
            HeightRequest = 36,
            WidthRequest = 36,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Margin = new Thickness(0, 49, 0, 0)
        };

        Grid.SetRow(close, 0);

        ConfirmMessage = new Label
        {
            FontFamily = Application.Current.Resources.TryGetValue<string>("RegularFontFamily"),
            FontSize = 16,
            Text = message,
            HorizontalTextAlignment = TextAlignment.Center,
            TextColor = Application.Current.Resources.TryGetColor("DarkBlueColor"),
            Margin = new Thickness(34, 28, 34, 0),
        };

        Grid.SetRow(ConfirmMessage, 1);

        var cancelTap = new TapGestureRecognizer();
        cancelTap.Tapped += (sender, args) => 
        {
            // SetResult on an already completed source throws, so a second tap after a result is
            // set is ignored instead.
            if (ResultTask.Task.Status != TaskStatus.RanToCompletion)
            {
                ResultTask.SetResult(false);
            }
        };
        var Cancel = new Border()
        {
            HeightRequest=35,
            StrokeShape = new RoundRectangle
            {
                CornerRadius = 18,
            },
            Stroke = Application.Current.Resources.TryGetColor("DarkBlueColor"),
            BackgroundColor = Application.Current.Resources.TryGetColor("WhiteColor"),
            GestureRecognizers = { cancelTap },
            Content = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Application.Current.Resources.TryGetColor("DarkBlueColor"),
                Text = "No".GetLocalize()
            },
        };
        Grid.SetColumn(Cancel, 0);

        var approveTap = new TapGestureRecognizer();

        approveTap.Tapped += (sender, args) => 
        {
            // Same guard as the "No" handler, so the first answer given stays the result.
            if (ResultTask.Task.Status != TaskStatus.RanToCompletion)
            {
                ResultTask.SetResult(true);
            }
        };

        var Approve = new Border()
        {
            HeightRequest=35,
            StrokeShape = new RoundRectangle
            {
                CornerRadius = 18,
            },
            Stroke = Application.Current.Resources.TryGetColor("DarkBlueColor"),
            BackgroundColor = Application.Current.Resources.TryGetColor("DarkBlueColor"),
            GestureRecognizers = { approveTap },
            Content = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                TextColor = Application.Current.Resources.TryGetColor("WhiteColor"),
                Text = "Yes".GetLocalize()
            },
        };
        Grid.SetColumn(Approve, 1);

        // Two star-width columns split the row equally, with "No" in column 0 and "Yes" in column
        // 1.
        var Buttons = new Grid
        {
            Margin = new Thickness(80, 42, 80, 42),
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new ColumnDefinition{Width = GridLength.Star},
                new ColumnDefinition{Width = GridLength.Star}
            },
        };
        Grid.SetRow(Buttons, 2);

        Buttons.Children.Add(Cancel);
        Buttons.Children.Add(Approve);

        // The card has a fixed 357 by 278 size and is centered on the page, while its inner rows
        // size to their content.
        var popup = new Border
        {
            BackgroundColor = Application.Current.Resources.TryGetColor("BackgroundColor"),
            WidthRequest = 357,
            HeightRequest = 278,
            StrokeShape = new RoundRectangle
            {
                CornerRadius = 16,
            },
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Content = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = GridLength.Auto},
                    new RowDefinition{Height = GridLength.Auto},
                },
                Children =
                {
                    close,
                    ConfirmMessage,
                    Buttons
                }
            }
        };

        // The finished card becomes the page content; tap handlers are already attached, so taps
        // work as soon as the page is shown.
        Content = popup;
    }
}
