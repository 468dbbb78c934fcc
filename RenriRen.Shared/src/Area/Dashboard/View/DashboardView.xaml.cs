/*
 * Builds the dashboard page entirely in code and wires it to the DashboardViewModel passed to the
 * constructor. The constructor sets the BindingContext, InitializeComponent lays out a four-row
 * grid (header, profile, notification strip, and a bottom row shared by eight diary cards and the
 * children list, each shown by its own view-model flag), then OnViewModelAssigned hooks selection
 * handlers and sizes list items. The notification and child item templates build a fresh control
 * tree per item and bind their tap commands through the page's BindingContext, passing the item as
 * the parameter. Tapping the burger shows a dimming backdrop and asks the view model to open the
 * flyout menu, whose Closed event hides the backdrop again.
 */
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using NotificationModel = RenriRen.Shared.Models.Notifications.NotificationsListItem;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using RDC.Maui.Common;
using SfAvatarView = Syncfusion.Maui.Core.SfAvatarView;

namespace RenriRen.Shared.Area.Dashboard.View;

public partial class DashboardView : BaseContentPage
{
    /// <summary>
    /// Read back from BindingContext in OnViewModelAssigned; the burger and notification-close
    /// handlers call into it.
    /// </summary>
    private DashboardViewModel _viewModel;

    // The page has no XAML: InitializeComponent below builds it in code and sets these.
    private DashboardView dashboardPage;
    private Image burgerMenuItem;
    private Image infoMenuItem;
    private Label imageLabel;
    private Label teacherLabel;
    private Label studentLabel;
    private CollectionView notifications;
    private ScrollView scrollCards;
    private Syncfusion.Maui.ListView.SfListView childrenList;
    private FlyoutMenuView flyoutMenuView;
    /// <summary>
    /// Spans all four grid rows with ZIndex 2, so while visible it covers the notification strip
    /// (ZIndex 1) and every other row.
    /// </summary>
    private BoxView dimmingBackdrop;

    /// <summary>
    /// OnViewModelAssigned uses the controls, so it runs once InitializeComponent has built them.
    /// </summary>
    public DashboardView(DashboardViewModel dashboardViewModel)
    {
        // Must be set before OnViewModelAssigned, which casts it back; a null view model passed in
        // leaves _viewModel null.
        BindingContext = dashboardViewModel;
        InitializeComponent();
        OnViewModelAssigned();
    }

    /// <summary>
    /// Rows are 60 high for the header, 115 for the profile, Auto for the notification strip, and
    /// Star for the last row, which the diary cards and the children list both occupy; the whole
    /// grid sits inside a vertical ScrollView.
    /// </summary>
    private void InitializeComponent()
    {
        dashboardPage = this;
        this.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");

        var mainGrid = new Grid
        {
            Margin = new Thickness(0),
            RowSpacing = 4,
            RowDefinitions =
            {
                new RowDefinition(new GridLength(60)),
                new RowDefinition(new GridLength(115)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        var pageScroll = new ScrollView();

        // Header: menu, logo and info
        var headerGrid = new Grid { Margin = new Thickness(0, 5, 0, 0) };
        Grid.SetRow(headerGrid, 0);

        burgerMenuItem = new Image
        {
            Margin = new Thickness(20, 0, 0, 0),
            HeightRequest = 30,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("burger_icon"),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 30
        };
        Grid.SetColumn(burgerMenuItem, 0);
        var burgerTap = new TapGestureRecognizer();
        burgerTap.Tapped += OnBurgerClicked;
        burgerMenuItem.GestureRecognizers.Add(burgerTap);
        headerGrid.Children.Add(burgerMenuItem);

        var logoImage = new Image
        {
            Margin = new Thickness(0),
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            MaximumHeightRequest = 50
        };
        Grid.SetColumn(logoImage, 1);
        logoImage.SetBinding(Image.SourceProperty, "Logo");
        logoImage.VerticalOptions = LayoutOptions.Center;
        headerGrid.Children.Add(logoImage);

        infoMenuItem = new Image
        {
            Margin = new Thickness(0, 0, 15, 0),
            HorizontalOptions = LayoutOptions.End,
            Source = ImageSource.FromFile("blue_info_icon"),
            VerticalOptions = LayoutOptions.Center
        };
        Grid.SetColumn(infoMenuItem, 2);
        var infoTap = new TapGestureRecognizer();
        infoTap.SetBinding(TapGestureRecognizer.CommandProperty, "GotoAboutCommand");
        infoMenuItem.GestureRecognizers.Add(infoTap);
        headerGrid.Children.Add(infoMenuItem);

        mainGrid.Children.Add(headerGrid);

        // Profile: photo, name, hours, class and group
        var profileGrid = new Grid
        {
            Margin = new Thickness(0),
            BackgroundColor = (Color)FindStaticResource("LightGrayColor"),
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(110)),
                new ColumnDefinition(GridLength.Star)
            }
        };
        Grid.SetRow(profileGrid, 1);

        var photoClipGrid = new Grid
        {
            Margin = new Thickness(18, 11, 0, 0),
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.Center,
            Clip = new Microsoft.Maui.Controls.Shapes.EllipseGeometry
            {
                Center = new Point(45, 39),
                RadiusX = 39,
                RadiusY = 39
            }
        };

        var photoGrid = new Grid();
        var photoTap = new TapGestureRecognizer();
        photoTap.SetBinding(TapGestureRecognizer.CommandProperty, "ChangeProfilePhotoCommand");
        photoGrid.GestureRecognizers.Add(photoTap);

        var avatar = new Syncfusion.Maui.Core.SfAvatarView
        {
            AvatarColorMode = Syncfusion.Maui.Core.AvatarColorMode.LightBackground,
            ContentType = Syncfusion.Maui.Core.ContentType.Custom,
            CornerRadius = new CornerRadius(50),
            HeightRequest = 78,
            HorizontalOptions = LayoutOptions.Center
        };
        avatar.SetBinding(Syncfusion.Maui.Core.SfAvatarView.ImageSourceProperty, "Photo");
        avatar.InitialsType = Syncfusion.Maui.Core.InitialsType.DoubleCharacter;
        avatar.Stroke = Brush.Transparent;
        avatar.VerticalOptions = LayoutOptions.Center;
        avatar.WidthRequest = 90;
        photoGrid.Children.Add(avatar);

        imageLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 18),
            CharacterSpacing = -1.5,
            FontFamily = "RobotoBold",
            FontSize = 35,
            HorizontalOptions = LayoutOptions.Center
        };
        imageLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowNameFirstLetters");
        imageLabel.SetBinding(Label.TextProperty, "NameFirstLetters");
        imageLabel.TextColor = (Color)FindStaticResource("WhiteColor");
        imageLabel.VerticalOptions = LayoutOptions.Center;
        photoGrid.Children.Add(imageLabel);

        var editLabel = new Label
        {
            Margin = new Thickness(0),
            FontFamily = "RobotoBold",
            FontSize = 11,
            HorizontalOptions = LayoutOptions.Center,
            Text = "EDIT",
            TextColor = Colors.White,
            VerticalOptions = LayoutOptions.Center
        };
        var editBorder = new Border
        {
            BackgroundColor = Color.FromArgb("#7F000000"),
            HeightRequest = 25,
            Stroke = Brush.Transparent,
            StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
            {
                CornerRadius = new CornerRadius(0, 0, 50, 50)
            },
            VerticalOptions = LayoutOptions.End,
            WidthRequest = 80,
            Content = editLabel
        };
        photoGrid.Children.Add(editBorder);

        photoClipGrid.Children.Add(photoGrid);
        profileGrid.Children.Add(photoClipGrid);

        var infoGrid = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        Grid.SetColumn(infoGrid, 1);

        var darkBlue = (Color)FindStaticResource("StaticDarkBlueColor");

        var userNameLabel = new Label
        {
            Margin = new Thickness(17, 35, 0, 0),
            FontAttributes = FontAttributes.Bold,
            FontSize = 17
        };
        userNameLabel.SetBinding(Label.TextProperty, "UserName");
        userNameLabel.TextColor = darkBlue;
        infoGrid.Children.Add(userNameLabel);

        teacherLabel = new Label
        {
            Margin = new Thickness(17, 0, 0, 0),
            FontSize = 12
        };
        Grid.SetRow(teacherLabel, 1);
        teacherLabel.SetBinding(VisualElement.IsVisibleProperty, "TeacherHoursIsVisible");
        teacherLabel.TextColor = darkBlue;

        var regularFont = (string)FindStaticResource("RegularFontFamily");
        var totalHoursSpan = new Span
        {
            FontFamily = regularFont,
            Text = new TranslateExtension { Text = "TotalTeachingHours" }.ProvideValue(null)
        };
        var spaceSpan = new Span { FontFamily = regularFont, Text = " " };
        var monthHoursSpan = new Span { FontFamily = regularFont };
        monthHoursSpan.SetBinding(Span.TextProperty, "MonthTeachingHours");
        var separatorSpan = new Span { FontFamily = regularFont, Text = ": " };
        var teachingHoursSpan = new Span { FontFamily = (string)FindStaticResource("BoldFontFamily") };
        teachingHoursSpan.SetBinding(Span.TextProperty, "TeachingHours");
        teacherLabel.FormattedText = new FormattedString
        {
            Spans = { totalHoursSpan, spaceSpan, monthHoursSpan, separatorSpan, teachingHoursSpan }
        };
        infoGrid.Children.Add(teacherLabel);

        var classBorder = new Border();
        Grid.SetRow(classBorder, 1);
        classBorder.SetBinding(VisualElement.IsVisibleProperty, "ClassAndGroupIsVisible");
        classBorder.Stroke = Brush.Transparent;

        studentLabel = new Label
        {
            Margin = new Thickness(17, 0, 0, 0),
            FontFamily = regularFont,
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Start,
            TextColor = darkBlue,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(studentLabel, 1);
        var classSpan = new Span { FontFamily = regularFont };
        classSpan.SetBinding(Span.TextProperty, "ClassLabel");
        var dashSpan = new Span { Text = " - " };
        var groupSpan = new Span { FontFamily = regularFont };
        groupSpan.SetBinding(Span.TextProperty, "GroupLabel");
        studentLabel.FormattedText = new FormattedString
        {
            Spans = { classSpan, dashSpan, groupSpan }
        };
        classBorder.Content = studentLabel;
        infoGrid.Children.Add(classBorder);

        profileGrid.Children.Add(infoGrid);
        mainGrid.Children.Add(profileGrid);

        // Notifications strip
        notifications = new CollectionView
        {
            HeightRequest = 45,
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never
        };
        Grid.SetRow(notifications, 2);
        notifications.SetBinding(VisualElement.IsVisibleProperty, "HasNotifications", BindingMode.TwoWay);
        notifications.SetBinding(ItemsView.ItemsSourceProperty, "Notifications");
        notifications.SelectionMode = SelectionMode.None;
        notifications.VerticalOptions = LayoutOptions.Center;
        notifications.ZIndex = 1;
        notifications.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        var notificationTemplate = new NotificationItemTemplate { root = this };
        notifications.ItemTemplate = new DataTemplate(notificationTemplate.LoadDataTemplate);
        mainGrid.Children.Add(notifications);

        // Diary cards for today and the next seven days
        var cardsGrid = new Grid
        {
            Margin = new Thickness(7, 0, 7, 70),
            RowDefinitions = { new RowDefinition(GridLength.Star) }
        };
        Grid.SetRow(cardsGrid, 3);

        scrollCards = new ScrollView();
        scrollCards.SetBinding(VisualElement.IsVisibleProperty, "CardViewIsVisible");
        scrollCards.Orientation = ScrollOrientation.Horizontal;
        scrollCards.VerticalOptions = LayoutOptions.Fill;

        var cardsStack = new HorizontalStackLayout
        {
            Spacing = 3,
            VerticalOptions = LayoutOptions.Fill
        };
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelToday"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd1Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd2Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd3Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd4Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd5Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd6Day"));
        cardsStack.Children.Add(CreateDiaryCard("DashboardCardItemModelAdd7Day"));
        scrollCards.Content = cardsStack;
        cardsGrid.Children.Add(scrollCards);
        mainGrid.Children.Add(cardsGrid);

        // Children list
        var childrenGrid = new Grid();
        Grid.SetRow(childrenGrid, 3);
        childrenGrid.SetBinding(VisualElement.IsVisibleProperty, "IsChildrenListVisible");

        childrenList = new Syncfusion.Maui.ListView.SfListView
        {
            Margin = new Thickness(0),
            AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight,
            ItemSpacing = new Thickness(0, 6, 0, 0)
        };
        childrenList.SetBinding(Syncfusion.Maui.ListView.SfListView.ItemsSourceProperty, "Children");
        childrenList.PropertyChanged += ChildrenList_PropertyChanged;
        childrenList.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple;
        var childTemplate = new ChildItemTemplate { root = this };
        childrenList.ItemTemplate = new DataTemplate(childTemplate.LoadDataTemplate);
        childrenGrid.Children.Add(childrenList);
        mainGrid.Children.Add(childrenGrid);

        // The burger's menu popup, and the shade over the page while it is open.
        dimmingBackdrop = new BoxView { Color = Colors.Black, Opacity = 0.3, ZIndex = 2 };
        Grid.SetRowSpan(dimmingBackdrop, 4);
        mainGrid.Children.Add(dimmingBackdrop);
        flyoutMenuView = ServiceHelper.GetService<FlyoutMenuView>();
        flyoutMenuView.Closed += FlyoutMenuView_Closed;

        pageScroll.Content = mainGrid;
        Content = pageScroll;
    }

    /// <summary>
    /// Each card binds three view-model properties named from the prefix:
    /// "DashboardCardItemModelAdd3Day" gives DashboardCardItemModelAdd3DayDiaries,
    /// DashboardCardItemModelAdd3DayVisible and DashboardCardItemModelAdd3DayLessonDate. The two
    /// navigation commands are the same for all eight cards.
    /// </summary>
    private static DashboardCardViewItem CreateDiaryCard(string modelPrefix)
    {
        var card = new DashboardCardViewItem();
        card.SetBinding(DashboardCardViewItem.DiariesProperty, modelPrefix + "Diaries");
        card.SetBinding(DashboardCardViewItem.GotoDiaryDateCommandProperty, "GotoDiaryDateCommand");
        card.SetBinding(DashboardCardViewItem.GotoDiaryDetailedCommandProperty, "GotoDiaryDetailedCommand");
        card.SetBinding(VisualElement.IsVisibleProperty, modelPrefix + "Visible");
        card.SetBinding(DashboardCardViewItem.LessonDateProperty, modelPrefix + "LessonDate");
        // Eight cards of 300 each plus 3 spacing are wider than a phone screen, which is why they
        // sit in a horizontal ScrollView.
        card.WidthRequest = 300;
        return card;
    }

    /// <summary>
    /// Looks only in the application's resources; a missing key yields null, which the callers'
    /// casts to Color or string pass through as null.
    /// </summary>
    private static object FindStaticResource(string key)
    {
        Application.Current.Resources.TryGetValue(key, out var value);
        return value;
    }

    /// <summary>
    /// Runs after InitializeComponent, so every control field it touches is already built.
    /// </summary>
    private void OnViewModelAssigned()
    {
        // Throws InvalidCastException if the BindingContext is not a DashboardViewModel.
        _viewModel = (DashboardViewModel)BindingContext;

        // The backdrop starts hidden.
        dimmingBackdrop.IsVisible = false;

        notifications.SelectionChanged += Notifications_SelectionChanged;
        childrenList.SelectionChanged += ChildrenList_SelectionChanged;
        // Width is read before layout, so it may still be unset (-1) here;
        // ChildrenList_PropertyChanged sets it again once layout has given the list its width (a
        // 400-wide page gives 180 per item).
        childrenList.ItemSize = this.Width/2-20;

    }

    private void ChildrenList_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The list raises this for its own Width, by which time the page has been laid out; the
        // Width > 0 guard skips the unset -1 so ItemSize never goes negative (a 360-wide page
        // gives 160).
        if (e.PropertyName == nameof(Width) && this.Width > 0)
            childrenList.ItemSize = this.Width/2-20;
    }

    private async void Notifications_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The strip's SelectionMode is None and taps go through each item's gesture recognizer, so
        // any selection is dropped at once and no item stays highlighted.
        notifications.SelectedItem = null;
    }

    private async void ChildrenList_SelectionChanged(object sender, Syncfusion.Maui.ListView.SelectionChangedEventArgs e)
    {
        // The list allows multiple selection, but the cards act through their buttons, so each
        // selection is cleared at once and no child stays marked.
        childrenList.SelectedItems.Clear();
    }



    /// <summary>
    /// e.Parameter comes from the close tap's "." binding, that is, the notification item; anything
    /// else becomes null through the as cast and is passed on as null.
    /// </summary>
    private void OnNotificationCloseTapped(object sender, TappedEventArgs e)
    {
        // Closing a notification on the strip marks it as read.
        this._viewModel.NotificationClosedAction(e.Parameter as NotificationModel);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Only closes the popup if Mopups still has it on its stack, so leaving the page while the
        // menu is open does not leave it showing over the next page.
        if (Mopups.Services.MopupService.Instance.PopupStack.Contains(flyoutMenuView))
            flyoutMenuView.ClosePopup();
    }
    private void FlyoutMenuView_Closed(object sender, EventArgs e)
    {
        // Raised by the flyout service instance subscribed to in InitializeComponent.
        OnFlyoutMenuClosed();
    }

    /// <summary>
    /// Hides the backdrop once the menu popup has closed.
    /// </summary>
    public void OnFlyoutMenuClosed()
    {
        dimmingBackdrop.IsVisible = false;
        // Restores hit testing, so the backdrop blocks taps again the next time it is shown.
        dimmingBackdrop.InputTransparent = false;
    }


    private async void OnBurgerClicked(object sender, EventArgs e)
    {
        // First, dim the page behind the menu.
        dimmingBackdrop.IsVisible = true;
        // The backdrop stays visible after this await; only the menu's Closed event, through
        // OnFlyoutMenuClosed, hides it.
        await _viewModel.OpenFlyoutMenu();
    }

    /// <summary>
    /// Builds one child card: an outer bordered, shadowed Border around an inner Border whose grid
    /// has two equal rows, the child's avatar, name, class and course on top and three navigation
    /// buttons below. Item bindings resolve against the child item; button commands resolve against
    /// the page's view model.
    /// </summary>
    private object LoadDataTemplate()
    {
        var card = new Border();
        card.Margin = new Thickness(14, 0, 14, 0);
        card.SetDynamicResource(VisualElement.BackgroundProperty, "WhiteToDark");
        card.HeightRequest = 151d;
        card.Stroke = FindTemplateBrush("StrokeColor");
        card.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        card.StrokeThickness = 1;
        // A black shadow at 10% opacity offset 15 downward.
        card.Shadow = new Shadow { Brush = Brush.Black, Opacity = 0.1f, Offset = new Microsoft.Maui.Graphics.Point(0d, 15d) };

        var innerCard = new Border();
        innerCard.Margin = new Thickness(4);
        innerCard.SetDynamicResource(VisualElement.BackgroundProperty, "WhiteToDark");
        innerCard.Stroke = FindTemplateBrush("SeparatorLineColor");
        innerCard.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        innerCard.StrokeThickness = 2;
        innerCard.ZIndex = 1;

        var cardGrid = new Grid();
        // Two equal Star rows split the card's 151 height between the header and the button strip.
        cardGrid.RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star));

        var headerGrid = new Grid();

        var avatar = new SfAvatarView();
        avatar.Margin = new Thickness(11, 11, 0, 0);
        avatar.AvatarColorMode = Syncfusion.Maui.Core.AvatarColorMode.DarkBackground;
        avatar.ContentType = Syncfusion.Maui.Core.ContentType.AvatarCharacter;
        avatar.CornerRadius = new CornerRadius(50);
        avatar.HeightRequest = 50d;
        avatar.HorizontalOptions = LayoutOptions.Start;
        avatar.SetBinding(SfAvatarView.ImageSourceProperty, new Binding("Photo"));
        avatar.InitialsType = Syncfusion.Maui.Core.InitialsType.DoubleCharacter;
        avatar.Stroke = Brush.Transparent;
        avatar.VerticalOptions = LayoutOptions.Start;
        avatar.WidthRequest = 50d;
        headerGrid.Children.Add(avatar);

        var initialsLabel = new Label();
        // The initials label overlays the avatar in the same cell, drawn after it so it sits on
        // top.
        Grid.SetRowSpan(initialsLabel, 2);
        initialsLabel.Margin = new Thickness(18, 2, 0, 0);
        initialsLabel.FontFamily = (string)FindTemplateResource("BoldFontFamily");
        initialsLabel.FontSize = 25d;
        initialsLabel.HorizontalOptions = LayoutOptions.Start;
        initialsLabel.SetBinding(Label.TextProperty, new Binding("NameFirstLetters"));
        initialsLabel.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("WhiteColor");
        initialsLabel.VerticalOptions = LayoutOptions.Center;
        headerGrid.Children.Add(initialsLabel);

        var studentNameLabel = new Label();
        studentNameLabel.Margin = new Thickness(70, 15, 0, 0);
        studentNameLabel.FontFamily = (string)FindTemplateResource("RegularFontFamily");
        // Unboxing to double throws if LargeFontSize is missing, since a missing key returns null
        // here.
        studentNameLabel.FontSize = (double)FindTemplateResource("LargeFontSize");
        studentNameLabel.HorizontalOptions = LayoutOptions.Start;
        studentNameLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
        studentNameLabel.VerticalOptions = LayoutOptions.Start;
        var firstNameSpan = new Span();
        firstNameSpan.SetBinding(Span.TextProperty, new Binding("StudentFirstName"));
        var lastNameSpan = new Span();
        lastNameSpan.SetBinding(Span.TextProperty, new Binding("StudentLastName"));
        var studentName = new FormattedString();
        studentName.Spans.Add(firstNameSpan);
        studentName.Spans.Add(new Span { Text = " " });
        studentName.Spans.Add(lastNameSpan);
        studentNameLabel.FormattedText = studentName;
        headerGrid.Children.Add(studentNameLabel);

        var educationClassLabel = new Label();
        Grid.SetRow(educationClassLabel, 1);
        Grid.SetColumnSpan(educationClassLabel, 3);
        educationClassLabel.Margin = new Thickness(70, 42, 0, 0);
        educationClassLabel.FontSize = 13d;
        educationClassLabel.HorizontalOptions = LayoutOptions.Start;
        educationClassLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
        educationClassLabel.VerticalOptions = LayoutOptions.Start;
        var educationClassSpan = new Span { FontFamily = (string)FindTemplateResource("RegularFontFamily") };
        educationClassSpan.SetBinding(Span.TextProperty, new Binding("EducationClass"));
        var separatorSpan = new Span { FontFamily = (string)FindTemplateResource("RegularFontFamily"), Text = " | " };
        var courseSpan = new Span { FontFamily = (string)FindTemplateResource("BoldFontFamily") };
        courseSpan.SetBinding(Span.TextProperty, new Binding("Course"));
        var educationClass = new FormattedString();
        educationClass.Spans.Add(educationClassSpan);
        educationClass.Spans.Add(separatorSpan);
        educationClass.Spans.Add(courseSpan);
        educationClassLabel.FormattedText = educationClass;
        headerGrid.Children.Add(educationClassLabel);

        cardGrid.Children.Add(headerGrid);

        var buttonsGrid = new Grid();
        Grid.SetRow(buttonsGrid, 1);
        buttonsGrid.Margin = new Thickness(5, 0, 5, 10);
        // Weights 1 : 1.1 : 1 make the middle button slightly wider; in a row 290 wide, two 4-unit
        // gaps leave 282, giving about 91, 100 and 91.
        buttonsGrid.ColumnDefinitions = new ColumnDefinitionCollection(
            new ColumnDefinition(GridLength.Star),
            new ColumnDefinition(new GridLength(1.1, GridUnitType.Star)),
            new ColumnDefinition(GridLength.Star));
        buttonsGrid.ColumnSpacing = 4d;
        buttonsGrid.HeightRequest = 42d;
        buttonsGrid.VerticalOptions = LayoutOptions.End;

        var studentDiaryBtn = new Border();
        Grid.SetColumn(studentDiaryBtn, 0);
        studentDiaryBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.05490196f, 0.11764706f, 0.1882353f, 1f);
        studentDiaryBtn.SetDynamicResource(Border.StrokeProperty, "DarkBlueColorToBlue");
        studentDiaryBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        studentDiaryBtn.StrokeThickness = 2;
        // The path starts at BindingContext because the tap's source is the page, not the child
        // item.
        studentDiaryBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentDiaryCommand"));
        studentDiaryBtn.Content = CreateTemplateButtonContent(0.4, "diary_small_icon.png", "Calendar");
        buttonsGrid.Children.Add(studentDiaryBtn);

        var studentGradesBtn = new Border();
        Grid.SetColumn(studentGradesBtn, 1);
        studentGradesBtn.Margin = new Thickness(0, 0, 0, 0);
        studentGradesBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.09803922f, 0.5058824f, 1f, 1f);
        studentGradesBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        studentGradesBtn.StrokeThickness = 2;
        studentGradesBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentGradesCommand"));
        studentGradesBtn.Content = CreateTemplateButtonContent(0.4, "grades_small_icon.png", "Grades");
        buttonsGrid.Children.Add(studentGradesBtn);

        var studentAbsencesBtn = new Border();
        Grid.SetColumn(studentAbsencesBtn, 2);
        studentAbsencesBtn.BackgroundColor = new Microsoft.Maui.Graphics.Color(0.9098039f, 0.38431373f, 0.38431373f, 1f);
        studentAbsencesBtn.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
        studentAbsencesBtn.StrokeThickness = 2;
        studentAbsencesBtn.GestureRecognizers.Add(CreateTemplateTap("BindingContext.GotoStudentAbsencesCommand"));
        // Weight 0.5 against the label's 1 gives the icon a third of the width; the 0.4 used by
        // the other two buttons gives it about 29%.
        studentAbsencesBtn.Content = CreateTemplateButtonContent(0.5, "absences_small_icon.png", "Absences");
        buttonsGrid.Children.Add(studentAbsencesBtn);

        cardGrid.Children.Add(buttonsGrid);

        innerCard.Content = cardGrid;
        card.Content = innerCard;
        return card;
    }

    /// <summary>
    /// Command binds through the page's BindingContext; the parameter "." is the item the card is
    /// bound to, so the view model learns which child was tapped.
    /// </summary>
    private TapGestureRecognizer CreateTemplateTap(string commandPath)
    {
        var tap = new TapGestureRecognizer();
        tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
        tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
        return tap;
    }

    /// <summary>
    /// The icon column's Star weight is iconColumnWidth against 1 for the label column, with 3
    /// units between them.
    /// </summary>
    private Grid CreateTemplateButtonContent(double iconColumnWidth, string iconFile, string textKey)
    {
        var grid = new Grid();
        grid.ColumnDefinitions = new ColumnDefinitionCollection(
            new ColumnDefinition(new GridLength(iconColumnWidth, GridUnitType.Star)),
            new ColumnDefinition(GridLength.Star));
        grid.ColumnSpacing = 3d;

        var icon = new Image();
        icon.HorizontalOptions = LayoutOptions.Center;
        icon.Source = ImageSource.FromFile(iconFile);
        icon.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(icon);

        var label = new Label();
        Grid.SetColumn(label, 1);
        label.FontFamily = "RobotoBold";
        label.FontSize = 11d;
        // The translation is looked up once, when the card is built, and stored as plain text.
        label.Text = new TranslateExtension { Text = textKey }.ProvideValue(null);
        label.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("WhiteColor");
        label.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(label);

        return grid;
    }

    /// <summary>
    /// Checks the page's own Resources first, then the application's, and returns null when neither
    /// holds the key.
    /// </summary>
    private object FindTemplateResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }

    private Brush FindTemplateBrush(string key)
    {
        var value = FindTemplateResource(key);
        if (value is Microsoft.Maui.Graphics.Color color)
            return new SolidColorBrush(color);
        // A Color value is wrapped in a SolidColorBrush above; null passes through as null, and
        // any other non-Brush type throws InvalidCastException.
        return (Brush)value;
    }
    /// <summary>
    /// Builds the parent's child card; the card itself is LoadDataTemplate above.
    /// </summary>
    private sealed class ChildItemTemplate
    {
        internal DashboardView root;

        /// <summary>
        /// Each call builds a new card tree, so every realised list item gets its own controls.
        /// </summary>
        internal object LoadDataTemplate() => root.LoadDataTemplate();
    }

    private sealed partial class NotificationItemTemplate {
        internal DashboardView root;

        /// <summary>
        /// Builds one notification chip: an orange rounded Border holding an icon, a thin
        /// separator, the title and an X. Tapping the chip runs the page view model's detail
        /// command with the item; tapping the X calls the page's close handler.
        /// </summary>
        internal object LoadDataTemplate() {
            var border = new Border();
            var templateScope = new NameScope();
            // Gives each chip its own name scope, separate from the page's.
            NameScope.SetNameScope(border, templateScope);
            border.Margin = new Thickness(5);
            border.Padding = new Thickness(0, 0);
            border.BackgroundColor = new Color(1f, 0.59607846f, 0.28235295f, 1f);
            border.HorizontalOptions = LayoutOptions.FillAndExpand;
            border.Stroke = Brush.Transparent;
            border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) };
            border.VerticalOptions = LayoutOptions.FillAndExpand;

            var tapGesture = new TapGestureRecognizer();
            // The binding source is the page (dashboardPage), so the command comes
            // from the page's BindingContext rather than from the notification item the card
            // is bound to.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.GotoNotificationDetailedCommand", source: root));
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            border.GestureRecognizers.Add(tapGesture);

            // Columns are 25 for the icon, 2 for the 1-wide separator, then Auto for the title and
            // Auto for the X, so the chip's width follows the title text.
            var grid = new Grid {
                Margin = new Thickness(0, 0, 8, 0),
                Padding = new Thickness(0),
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(new GridLength(25)),
                    new ColumnDefinition(new GridLength(2)),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)),
            };

            var icon = new Image {
                Margin = new Thickness(3, 0, 3, 0),
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("notification_icon.png"),
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(icon, 0);
            grid.Children.Add(icon);

            var separator = new BoxView {
                HeightRequest = 27,
                Opacity = 0.3,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 1,
            };
            Grid.SetColumn(separator, 1);
            separator.Color = (Color)FindResource("WhiteColor");
            grid.Children.Add(separator);

            var titleLabel = new Label {
                Margin = new Thickness(5, 0, 5, 0),
            };
            Grid.SetColumn(titleLabel, 2);
            titleLabel.FontFamily = (string)FindResource("RegularFontFamily");
            titleLabel.FontSize = 14;
            titleLabel.LineBreakMode = LineBreakMode.TailTruncation;
            // One line with tail truncation keeps every chip within the strip's 45 height however
            // long the title is.
            titleLabel.MaxLines = 1;
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            titleLabel.TextColor = (Color)FindResource("WhiteColor");
            titleLabel.VerticalOptions = LayoutOptions.Center;
            grid.Children.Add(titleLabel);

            // Dismisses the notification: OnNotificationCloseTapped gets the item as its parameter.
            var closeLabel = new Label {
                Margin = new Thickness(5, 0, 3, 0),
                FontSize = 14,
                Text = "X",
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(closeLabel, 3);
            closeLabel.TextColor = (Color)FindResource("WhiteColor");
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // Handled by an event rather than a command, so the page's handler receives the item
            // as e.Parameter from the binding above.
            closeTap.Tapped += root.OnNotificationCloseTapped;
            closeLabel.GestureRecognizers.Add(closeTap);
            grid.Children.Add(closeLabel);

            border.Content = grid;
            return border;
        }

        /// <summary>
        /// Resources on the page are checked before the application's; a missing key
        /// throws rather than returning null.
        /// </summary>
        private object FindResource(string key) {
            // The array holds only the page, so the loop makes at most one lookup before falling
            // back to the application's resources.
            foreach (object parent in new object[] { root }) {
                if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
                    return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                return appValue;
            // Unlike FindTemplateResource on the page, a key found in neither place stops the chip
            // from being built at all.
            throw new KeyNotFoundException($"StaticResource not found for key {key}");
        }
    }
}
