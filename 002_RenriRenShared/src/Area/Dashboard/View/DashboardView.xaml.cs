using Microsoft.Maui.Controls.Xaml;
using RenriRen.Shared.Area.Dashboard.Model;
using RenriRen.Shared.Area.Dashboard.ViewModel;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;

namespace RenriRen.Shared.Area.Dashboard.View;

public partial class DashboardView : BaseContentPage
{
    private DashboardViewModel _viewModel;

    /// <summary>
    /// The base constructor runs before InitializeComponent, so controls used by
    /// OnViewModelAssigned exist only after line 20; call it again here once they are built.
    /// </summary>
    public DashboardView(string deviceId) : base(new DashboardViewModel(), deviceId)
    {
        InitializeComponent();
        OnViewModelAssigned();
    }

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
        imageLabel.SetBinding(VisualElement.IsVisibleProperty, "HideNameFirstLetters");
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
            Text = (string)((IMarkupExtension)new TranslateExtension { Text = "TotalTeachingHours" }).ProvideValue(null)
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

        childCard = new Syncfusion.Maui.ListView.SfListView
        {
            Margin = new Thickness(0),
            AutoFitMode = Syncfusion.Maui.ListView.AutoFitMode.DynamicHeight,
            ItemSpacing = new Thickness(0, 6, 0, 0)
        };
        childCard.SetBinding(Syncfusion.Maui.ListView.SfListView.ItemsSourceProperty, "Children");
        childCard.PropertyChanged += childCard_PropertyChanged;
        childCard.SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple;
        var childTemplate = new ChildItemTemplate { root = this };
        childCard.ItemTemplate = new DataTemplate(childTemplate.LoadDataTemplate);
        childrenGrid.Children.Add(childCard);
        mainGrid.Children.Add(childrenGrid);

        pageScroll.Content = mainGrid;
        Content = pageScroll;
    }

    private static DashboardCardViewItem CreateDiaryCard(string modelPrefix)
    {
        var card = new DashboardCardViewItem();
        // Binding paths are built from the prefix, e.g. "DashboardCardItemModelAdd1Day" becomes
        // "DashboardCardItemModelAdd1DayDiaries".
        card.SetBinding(DashboardCardViewItem.DiariesProperty, modelPrefix + "Diaries");
        card.SetBinding(DashboardCardViewItem.GotoDiaryDateCommandProperty, "GotoDiaryDateCommand");
        card.SetBinding(DashboardCardViewItem.GotoDiaryDetailedCommandProperty, "GotoDiaryDetailedCommand");
        card.SetBinding(VisualElement.IsVisibleProperty, modelPrefix + "Visible");
        card.SetBinding(DashboardCardViewItem.LessonDateProperty, modelPrefix + "LessonDate");
        card.WidthRequest = 300;
        return card;
    }

    private static object FindStaticResource(string key)
    {
        // A missing key leaves value null, and casting null to Color at the call sites throws.
        Application.Current.Resources.TryGetValue(key, out var value);
        return value;
    }

    protected internal override void OnViewModelAssigned()
    {
        base.OnViewModelAssigned();
        _viewModel = (DashboardViewModel)ViewModel;

        //Blur Beat Block Hidden
        UtilityPopupView.IsVisible = false;

        notifications.SelectionChanged += Notifications_SelectionChanged;
        childCard.SelectionChanged += ChildCard_SelectionChanged;
        // Width is read before layout, so it may still be unset (-1) here; after layout a 400-wide
        // page gives 180 per item.
        childCard.ItemSize = this.Width/2-20;

    }

    private async void Notifications_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Clearing the selection lets the same notification be tapped again; this re-raises
        // SelectionChanged with nothing selected.
        notifications.SelectedItem = null;
    }

    private async void ChildCard_SelectionChanged(object sender, Syncfusion.Maui.ListView.SelectionChangedEventArgs e)
    {
        childCard.SelectedItems = null;
    }



    private void OnNotificationCloseTapped(object sender, TappedEventArgs e)
    {
        //If the user selects a notification, it is rendered readed.
        this._viewModel.NotificationClosedAction(e.Parameter as NotificationModel);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        // Only close the popup if it is on the Mopups stack, so leaving the page never closes one
        // that is not open.
        if (Mopups.Services.MopupService.Instance.PopupStack.Contains(UtilityPopupView))
            UtilityPopupView.ClosePopup();
    }
    private void UtilityPopupView_Closed(object sender, EventArgs e)
    {
        utilityPopupIsClosed();
    }

    /// <summary>
    /// Inactive background post-filter operations
    /// </summary>
    public void utilityPopupIsClosed()
    {
        utilityBlurBeatBlock.IsVisible = false;
        utilityBlurBeatBlock.InputTransparent = false;
    }


    private async void OnBurgerClicked(object sender, EventArgs e)
    {
        //First, blur the background.
        await _viewModel.UtilityFiltering();
    }

}
