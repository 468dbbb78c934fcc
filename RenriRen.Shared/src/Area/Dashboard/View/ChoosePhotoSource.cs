/*
 * Builds a popup page that offers two choices, picking from the gallery or taking a photo, each
 * wired to a command the caller supplies. The constructor lays out a 300 by 200 bordered card
 * holding a grid with three rows: a localized title, the gallery button and the camera button. The
 * page backdrop is a see-through version of a resource color, and tapping it closes the popup.
 */
using CommunityToolkit.Maui.Core.Primitives;
using Microsoft.Maui.Controls;
using MvvmHelpers.Commands;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using Mopups.Pages;
using Mopups.Services;
using Syncfusion.Maui.Core;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows.Input;
using RDC.Maui.Common.Extensions;


namespace RenriRen.Shared.Area.Dashboard.View;

public class ChoosePhotoSource : PopupPage
{

    public ChoosePhotoSource(ICommand pickFromGalleryCommand, ICommand takePhotoCommand)
    {

        // Application.Current is dereferenced with the null-forgiving operator, so this page is
        // meant to be built only while the app is running.
        var bgColor = Application.Current!.Resources.TryGetColor("StaticLightGrayColor");

        // Keeps the resource color's red, green and blue but sets alpha to 0.7, so the page
        // underneath shows through, dimmed.
        BackgroundColor = new Color(bgColor.Red, bgColor.Green, bgColor.Blue, 0.7f);
        CloseWhenBackgroundIsClicked = true;

        var label = new Label
        {

            Text = LocalizeText.GetLocalize("ChangeProfilePicture"),
            FontFamily = FontsLoader.RobotoRegular,
            VerticalOptions = LayoutOptions.Start,
            VerticalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(20, 20, 20, 5)
        };

        // Row indexes 0, 1 and 2 match the three rows defined on the grid below. A child with no
        // row set would land in row 0 on top of the label.
        Grid.SetRow(label, 0);
        var pickFromGalleryBtn = new CustomButton
        {
            LabelText = LocalizeText.GetLocalize("PickFromGallery"),
            TappedCommand = pickFromGalleryCommand,                       
            Margin = new Thickness(20, 10, 20, 10),
        };
        
        Grid.SetRow(pickFromGalleryBtn, 1);
        var cameraBtn = new CustomButton
        {
            LabelText = LocalizeText.GetLocalize("TakePhoto"),
            TappedCommand = takePhotoCommand,
            Margin = new Thickness(20, 0, 20, 10),
          
        };

        Grid.SetRow(cameraBtn, 2);

        // All three rows are Star, so they share the card's 200 height equally, roughly a third
        // each.
        var grid = new Grid()
        { 
            HorizontalOptions = LayoutOptions.Fill, 
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection { new RowDefinition() { Height = GridLength.Star }, new RowDefinition() { Height = GridLength.Star }, new RowDefinition() { Height = GridLength.Star } } };
        grid.Children.Add(label);
        grid.Children.Add(pickFromGalleryBtn);
        grid.Children.Add(cameraBtn);

        var card = new Border()
        {
            WidthRequest = 300,
            HeightRequest = 200,
            BackgroundColor = Application.Current.Resources.TryGetColor("WhiteColor"),
            Content = grid
        };


        Content = card;
    }


}
