/*
 * Shows a popup listing students, one row each with a photo avatar, initials on top of it and the
 * name, and returns the chosen student as the popup result. The constructor reads colors, fonts
 * and a font size from the application resources once, and the row template captures them. It then
 * puts the list inside a fixed-size rounded border. Callers supply the students through
 * SetChildrens, and choosing a row closes the popup with that item.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Shapes;
using MvvmHelpers;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Extensions;
using RenriRen.Shared.Models.Users;

namespace RenriRen.Shared.Controls;

public class StudentsCustomComboBoxPopupList : Popup, ITransientAsSelf
{
	bool IsOnLoad;

	SfListView? childrenList;
	public StudentsCustomComboBoxPopupList()
	{
		{
			IsOnLoad = true;
			CanBeDismissedByTappingOutsideOfPopup = true;

			// Resolved once here; every row built by the template reuses these captured values.
			var GrayColorToBlue = Application.Current.Resources.TryGetColor("GrayColorToBlue");
			var TransparentColor = Application.Current.Resources.TryGetColor("TransparentColor");
			var WhiteColor = Application.Current.Resources.TryGetColor("WhiteColor");
			var DarkBlueColor = Application.Current.Resources.TryGetColor("DarkBlueColor");

			string BoldFontFamily = string.Empty;
			// If a key is missing, the empty or zero value set just above stays in use.
			if (Application.Current.Resources.TryGetValue("BoldFontFamily", out var boldFontFamily))
			{
				BoldFontFamily = boldFontFamily.ToString();
			}
			string RegularFontFamily = string.Empty;
			if (Application.Current.Resources.TryGetValue("RegularFontFamily", out var regularFontFamily))
			{
				RegularFontFamily = regularFontFamily.ToString();
			}

			double LargeFontSize = 0;
			if (Application.Current.Resources.TryGetValue("LargeFontSize", out var largeFontSize))
			{
				// The cast throws if the resource holds anything other than a boxed double.
				LargeFontSize = (double)largeFontSize;
			}

			// Single selection with a transparent highlight, since a pick closes the popup right
			// away.
			childrenList = new SfListView
			{
				AutoFitMode = AutoFitMode.Height,
				ItemSpacing = 2,
				SelectionBackground = TransparentColor,
				SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Single,
				ItemTemplate = new DataTemplate(() =>
				{
					var grid = new Grid
					{
						ColumnSpacing = 13,
						Padding = new Thickness(13, 0),
						ColumnDefinitions =
						{
							new ColumnDefinition{Width = GridLength.Auto},
							new ColumnDefinition{Width = GridLength.Star},
						},
					};

					var avatar = new SfAvatarView()
					{
						Margin = new Thickness(0),
						AvatarColorMode = AvatarColorMode.DarkBackground,
						ContentType = ContentType.AvatarCharacter,
						CornerRadius = 50,
						HeightRequest = 50,
						WidthRequest = 50,
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						InitialsType = InitialsType.DoubleCharacter,
					};
					avatar.SetBinding(SfAvatarView.ImageSourceProperty, nameof(ParentStudentModel.Photo));
					Grid.SetColumn(avatar, 0);
					grid.Children.Add(avatar);

					// Shares column 0 with the avatar and is added after it, so the initials are
					// drawn over the avatar.
					var initialsLabel = new Label()
					{
						Margin = new Thickness(0),
						FontSize = 24,
						HorizontalOptions = LayoutOptions.Center,
						VerticalOptions = LayoutOptions.Center,
						TextColor = WhiteColor,
						FontFamily = BoldFontFamily,
					};
					initialsLabel.SetBinding(Label.TextProperty, nameof(ParentStudentModel.NameFirstLetters));
					Grid.SetColumn(initialsLabel, 0);
					grid.Children.Add(initialsLabel);

					var nameLabel = new Label()
					{
						Margin = new Thickness(0),
						FontSize = LargeFontSize,
						HorizontalOptions = LayoutOptions.Start,
						VerticalOptions = LayoutOptions.Center,
						HorizontalTextAlignment = TextAlignment.Start,
						TextColor = DarkBlueColor,
						FontFamily = RegularFontFamily,
					};
					nameLabel.SetBinding(Label.TextProperty, nameof(ParentStudentModel.Name));
					Grid.SetColumn(nameLabel, 1);
					grid.Children.Add(nameLabel);

					return grid;
				})

			}; childrenList.SelectionChanged += ChildrenList_SelectionChanged;
			Content = new Border
			{
				WidthRequest = 350,
				HeightRequest = 300,
				Stroke = GrayColorToBlue,
				StrokeShape = new RoundRectangle
				{
					CornerRadius = new CornerRadius(4)
				},
				StrokeThickness = 2,
				Content = childrenList

			};


			IsOnLoad = false;
		}
	}

	private void ChildrenList_SelectionChanged(object? sender, ItemSelectionChangedEventArgs e)
	{
		// The first newly selected item becomes the popup result. If nothing was added, the result
		// is null despite the null-forgiving operator.
		Close(e.AddedItems.FirstOrDefault()!);
	}

	public async Task SetChildrens(ObservableRangeCollection<ParentStudentModel> Childrens)
	{
		// The list shows this collection directly, so later changes to it appear in the popup.
		childrenList.ItemsSource = Childrens;
	}
}
