/*
 * Builds the diary page in code rather than XAML: a navigation bar, then a row holding both a
 * student picker and the day-notes and day-photos buttons, each with its visibility bound to the
 * view model, then a bordered panel with the day, month, description and a list of lesson cards.
 * Text and commands come from the view model set as BindingContext, through named paths. Values
 * read with FindResource are fixed when the page is built, while those set with SetDynamicResource
 * follow later theme changes. InitializeComponent must set diaryPage before the list builds any
 * row, because each row binds its commands through it.
 */
using System.Runtime.CompilerServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Syncfusion.Maui.Cards;
using Syncfusion.Maui.ListView;
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using RenriRen.Shared.Models;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DiaryParentAndStudentView : BaseContentPage
{
	/// <summary>
	/// Holds this page. Row templates use it as their binding source to reach the page's view
	/// model.
	/// </summary>
	private DiaryParentAndStudentView diaryPage;

	/// <summary>
	/// No BindingContext is set here, so the named bindings resolve only once a context is assigned
	/// later.
	/// </summary>
	public DiaryParentAndStudentView()
	{
		InitializeComponent();
	}

	public DiaryParentAndStudentView(DiaryParentAndStudentViewModel vm)
	{
		// Set before the page is built so its bindings resolve against the view model, and so
		// the page lifecycle reaches it.
		BindingContext = vm;
		// Builds the page and its list; must run before anything touches diaryPage.
		InitializeComponent();
	}

	/// <summary>
	/// The page is named "diaryPage" in its name scope before any child is built.
	/// </summary>
	private void InitializeComponent()
	{
		INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);
		nameScope.RegisterName("diaryPage", this);
		if (StyleId == null)
		{
			StyleId = "diaryPage";
		}
		diaryPage = this;

		SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");

		var rootGrid = new Grid
		{
			Margin = new Thickness(0, 0, 0, 70)
		};
		rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		rootGrid.RowDefinitions.Add(new RowDefinition(new GridLength(75)));
		rootGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		rootGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
		rootGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

		var navigationBar = new NavigationBar();
		Grid.SetColumnSpan(navigationBar, 2);
		navigationBar.SetValue(NavigationBar.BackIconVisibilityProperty, "false");
		navigationBar.SetValue(NavigationBar.BurgerVisibilityProperty, "false");
		navigationBar.SetValue(NavigationBar.InfoIsVisibleProperty, "false");
		navigationBar.NavigationTitle = Translate("Diary");
		rootGrid.Children.Add(navigationBar);

		var studentsComboBox = new StudentsCustomComboBox();
		Grid.SetRow(studentsComboBox, 1);
		Grid.SetColumnSpan(studentsComboBox, 2);
		studentsComboBox.SetBinding(StudentsCustomComboBox.ChildrensProperty, "Children");
		studentsComboBox.SetBinding(VisualElement.IsVisibleProperty, "StudentSelectionVisible");
		studentsComboBox.SetBinding(StudentsCustomComboBox.SelectedChildrenProperty, "SelectedChildren");
		rootGrid.Children.Add(studentsComboBox);

		var buttonsGrid = new Grid
		{
			Margin = new Thickness(13, 15, 13, 0),
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(GridLength.Star),
				new ColumnDefinition(GridLength.Star)),
			ColumnSpacing = 9,
			HeightRequest = 52
		};
		Grid.SetRow(buttonsGrid, 1);
		Grid.SetColumnSpan(buttonsGrid, 2);
		buttonsGrid.SetBinding(VisualElement.IsVisibleProperty, "ShowStudentButtons");

		var dayNotesBorder = new Border
		{
			HeightRequest = 46,
			HorizontalOptions = LayoutOptions.Fill,
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) },
			StrokeThickness = 2,
			VerticalOptions = LayoutOptions.Center
		};
		dayNotesBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayColorToBlue");
		var dayNotesTap = new TapGestureRecognizer();
		dayNotesTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenDayNotesCommand");
		dayNotesBorder.GestureRecognizers.Add(dayNotesTap);

		var dayNotesStack = new HorizontalStackLayout
		{
			Margin = new Thickness(10, 0, 0, 0),
			Spacing = 9
		};
		var dayNotesImage = new Image
		{
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center
		};
		dayNotesImage.SetDynamicResource(Image.SourceProperty, "notes_icon");
		dayNotesStack.Children.Add(dayNotesImage);

		var dayNotesLabel = new Label
		{
			FontFamily = (string)FindResource("BoldFontFamily"),
			FontSize = 12,
			HorizontalOptions = LayoutOptions.Start,
			Text = Translate("DayNotes"),
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(dayNotesLabel, 1);
		dayNotesLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
		dayNotesStack.Children.Add(dayNotesLabel);
		dayNotesBorder.Content = dayNotesStack;
		buttonsGrid.Children.Add(dayNotesBorder);

		var dayPhotosBorder = new Border
		{
			HeightRequest = 46,
			HorizontalOptions = LayoutOptions.Fill,
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) },
			StrokeThickness = 2,
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(dayPhotosBorder, 1);
		dayPhotosBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "GrayColorToBlue");
		var dayPhotosTap = new TapGestureRecognizer();
		dayPhotosTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenDayPhotosCommand");
		dayPhotosBorder.GestureRecognizers.Add(dayPhotosTap);

		var dayPhotosGrid = new Grid
		{
			ColumnDefinitions = new ColumnDefinitionCollection(
				new ColumnDefinition(new GridLength(0.3, GridUnitType.Star)),
				new ColumnDefinition(GridLength.Star)),
			ColumnSpacing = 4
		};
		var dayPhotosImage = new Image
		{
			Margin = new Thickness(10, 0, 0, 0),
			HeightRequest = 20,
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.Center
		};
		dayPhotosImage.SetDynamicResource(Image.SourceProperty, "photos_icon");
		dayPhotosGrid.Children.Add(dayPhotosImage);

		var dayPhotosLabel = new Label
		{
			FontFamily = (string)FindResource("BoldFontFamily"),
			FontSize = 12,
			HorizontalOptions = LayoutOptions.Start,
			HorizontalTextAlignment = TextAlignment.Center,
			Text = Translate("DayPhotos"),
			VerticalOptions = LayoutOptions.Center
		};
		Grid.SetColumn(dayPhotosLabel, 1);
		dayPhotosLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
		dayPhotosGrid.Children.Add(dayPhotosLabel);
		dayPhotosBorder.Content = dayPhotosGrid;
		buttonsGrid.Children.Add(dayPhotosBorder);
		rootGrid.Children.Add(buttonsGrid);

		var backgroundImage = new Image
		{
			HorizontalOptions = LayoutOptions.Start,
			VerticalOptions = LayoutOptions.End
		};
		Grid.SetRow(backgroundImage, 3);
		backgroundImage.SetDynamicResource(Image.SourceProperty, "background_icon");
		rootGrid.Children.Add(backgroundImage);

		var outerBorder = new Border
		{
			Margin = new Thickness(13, 14),
			Stroke = (Brush)FindResource("DarkBlueColorToBlue"),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6, 6, 6, 6) },
			StrokeThickness = 2
		};
		Grid.SetRow(outerBorder, 3);
		Grid.SetColumnSpan(outerBorder, 2);

		var innerBorder = new Border
		{
			Margin = new Thickness(2.5),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(6, 6, 6, 6) }
		};
		innerBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "WhiteColorToGray");
		innerBorder.SetDynamicResource(Border.StrokeProperty, "DarkBlueColorToBlue");

		var diaryGrid = new Grid
		{
			Margin = new Thickness(2.5),
			ColumnSpacing = 4,
			RowSpacing = 0
		};
		diaryGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		diaryGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		diaryGrid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(68)));
		diaryGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));

		var dayBorder = new Border
		{
			BackgroundColor = (Color)FindResource("StaticDarkBlueColor"),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) },
			StrokeThickness = 2
		};
		dayBorder.SetDynamicResource(Border.StrokeProperty, "DarkBlueColorToBlue");

		var dayLabel = new Label
		{
			FontFamily = (string)FindResource("RegularFontFamily"),
			FontSize = 40,
			HorizontalOptions = LayoutOptions.Center,
			HorizontalTextAlignment = TextAlignment.Center,
			TextColor = (Color)FindResource("WhiteColor"),
			VerticalOptions = LayoutOptions.Center
		};
		dayLabel.SetBinding(Label.TextProperty, new Binding("Date", stringFormat: "{0:dd}"));
		dayBorder.Content = dayLabel;
		diaryGrid.Children.Add(dayBorder);

		var headerBorder = new Border
		{
			Padding = new Thickness(10, 0),
			BackgroundColor = (Color)FindResource("StaticDarkBlueColor"),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) },
			StrokeThickness = 2
		};
		Grid.SetColumn(headerBorder, 1);
		headerBorder.SetDynamicResource(Border.StrokeProperty, "DarkBlueColorToBlue");

		var headerGrid = new Grid
		{
			RowSpacing = 4
		};
		headerGrid.RowDefinitions.Add(new RowDefinition(new GridLength(32)));
		headerGrid.RowDefinitions.Add(new RowDefinition(new GridLength(36)));

		var monthAndYearLabel = new Label
		{
			FontFamily = (string)FindResource("BoldFontFamily"),
			FontSize = 17,
			HorizontalOptions = LayoutOptions.Start,
			TextColor = (Color)FindResource("WhiteColor"),
			VerticalOptions = LayoutOptions.End
		};
		monthAndYearLabel.SetBinding(Label.TextProperty, "MonthAndYear");
		headerGrid.Children.Add(monthAndYearLabel);

		var dayDescriptionLabel = new Label
		{
			FontFamily = (string)FindResource("RegularFontFamily"),
			FontSize = (double)FindResource("BaseFontSize"),
			HorizontalOptions = LayoutOptions.Start,
			Opacity = 0.5,
			TextColor = (Color)FindResource("WhiteColor"),
			VerticalOptions = LayoutOptions.Start
		};
		Grid.SetRow(dayDescriptionLabel, 1);
		dayDescriptionLabel.SetBinding(Label.TextProperty, "DayDescription");
		headerGrid.Children.Add(dayDescriptionLabel);

		var openDiaryButton = new ImageButton
		{
			BackgroundColor = Colors.Transparent,
			HorizontalOptions = LayoutOptions.End,
			Source = ImageSource.FromFile("new_diary_icon.png")
		};
		Grid.SetRowSpan(openDiaryButton, 2);
		openDiaryButton.SetBinding(ImageButton.CommandProperty, "OpenDiaryCommand");
		headerGrid.Children.Add(openDiaryButton);
		headerBorder.Content = headerGrid;
		diaryGrid.Children.Add(headerBorder);

		var classInfoListView = new SfListView
		{
			AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight,
			FooterSize = 0,
			ItemSpacing = new Thickness(0, 4, 0, 0),
			SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple,
			ItemTemplate = new DataTemplate(LoadClassInfoItemTemplate)
		};
		Grid.SetRow(classInfoListView, 1);
		Grid.SetColumnSpan(classInfoListView, 2);
		classInfoListView.SetBinding(SfListView.ItemsSourceProperty, "ClassInfo");
		diaryGrid.Children.Add(classInfoListView);

		innerBorder.Content = diaryGrid;
		outerBorder.Content = innerBorder;
		rootGrid.Children.Add(outerBorder);

		Content = rootGrid;
	}

	/// <summary>
	/// One diary card per lesson. The card's commands come from the page's view model, reached
	/// through diaryPage because the card's own BindingContext is its DiaryModel.
	/// </summary>
	private object LoadClassInfoItemTemplate()
	{
		var diaryListItem = new DiaryListItem
		{
			VerticalOptions = LayoutOptions.Start
		};
		// Each path starts at diaryPage, so these commands follow the page's BindingContext rather
		// than the row's item.
		diaryListItem.SetBinding(DiaryListItem.GotoLiveCommandProperty, new Binding("BindingContext.GotoLiveCommand", source: diaryPage));
		diaryListItem.SetBinding(DiaryListItem.OpenGuidesForStudentsCommandProperty, new Binding("BindingContext.OpenGuidesForStudentsCommand", source: diaryPage));
		diaryListItem.SetBinding(DiaryListItem.OpenPdfCommandProperty, new Binding("BindingContext.OpenPdfCommand", source: diaryPage));
		diaryListItem.SetBinding(DiaryListItem.OpenVideoCommandProperty, new Binding("BindingContext.OpenVideoCommand", source: diaryPage));
		// The "." path gives the card the row's own item as its BindingContext.
		diaryListItem.SetBinding(BindableObject.BindingContextProperty, ".");
		return diaryListItem;
	}

	private static string Translate(string key)
	{
		// The service provider is null, so the extension must not need one.
		return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
	}

	private static object FindResource(string key)
	{
		// A missing key leaves value null, and the unboxing cast for "BaseFontSize" would then
		// throw, so every key read here must exist in application resources.
		Application.Current.Resources.TryGetValue(key, out object value);
		// For a missing Color or string key, the null passes through those reference casts and
		// leaves the property unset instead of throwing.
		return value;
	}
}
