using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using RenriRen.Shared.Controls;
using RenriRen.Shared.Infrastructure.BaseUI;
using RenriRen.Shared.Localize;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesInsertNewGradeView : BaseContentPage
{
    private TeacherGradesInsertNewGradeView teacherGradesInsertNewGradePage;
    private SfListView listView;

    public TeacherGradesInsertNewGradeView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Builds the whole page in code; every binding path resolves against the page's
    /// BindingContext.
    /// </summary>
    private void InitializeComponent()
    {
        teacherGradesInsertNewGradePage = this;
        SetDynamicResource(BackgroundColorProperty, "FilterBackgroundColor");

        var rootGrid = new Grid
        {
            Margin = new Thickness(0, 0, 0, 0),
            RowSpacing = 0,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(new GridLength(70)),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };

        var navigationBar = new NavigationBar();
        Grid.SetRow(navigationBar, 0);
        navigationBar.SetBinding(NavigationBar.BackButtonCommandProperty, "BackButtonCommand");
        navigationBar.SetValue(NavigationBar.BackIconVisibilityProperty, "true");
        navigationBar.SetValue(NavigationBar.BurgerVisibilityProperty, "false");
        navigationBar.SetValue(NavigationBar.InfoIsVisibleProperty, "false");
        navigationBar.NavigationTitle = Translate("NewGradeEntry");
        rootGrid.Children.Add(navigationBar);

        var backgroundImage = new Image
        {
            HorizontalOptions = LayoutOptions.Start,
            VerticalOptions = LayoutOptions.End,
            ZIndex = 1
        };
        Grid.SetRow(backgroundImage, 1);
        Grid.SetRowSpan(backgroundImage, 5);
        backgroundImage.SetDynamicResource(Image.SourceProperty, "background_icon");
        rootGrid.Children.Add(backgroundImage);

        var headerLayout = new StackLayout
        {
            Padding = new Thickness(0, 13),
            Spacing = 1,
            ZIndex = 2
        };
        Grid.SetRow(headerLayout, 1);
        headerLayout.SetDynamicResource(BackgroundColorProperty, "DarkBlueColorToBlue");

        var courseSpan = new Span();
        courseSpan.SetBinding(Span.TextProperty, "CourseName");
        var lessonSpan = new Span();
        lessonSpan.SetBinding(Span.TextProperty, "LessonName");
        var titleLabel = new Label
        {
            Margin = new Thickness(20, 0),
            FontFamily = GetStaticResource<string>("BoldFontFamily"),
            FontSize = GetStaticResource<double>("LargeFontSize"),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation,
            MaxLines = 1,
            TextColor = GetStaticResource<Color>("WhiteColor"),
            FormattedText = new FormattedString
            {
                Spans =
                {
                    courseSpan,
                    new Span { Text = " | " },
                    lessonSpan
                }
            }
        };
        headerLayout.Children.Add(titleLabel);

        var evaluationLabel = new Label
        {
            FontFamily = GetStaticResource<string>("RegularFontFamily"),
            FontSize = 14,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Opacity = 0.5,
            TextColor = GetStaticResource<Color>("WhiteColor")
        };
        evaluationLabel.SetBinding(Label.TextProperty, "Evaluation");
        headerLayout.Children.Add(evaluationLabel);
        rootGrid.Children.Add(headerLayout);

        var evaluationDateTitleLabel = new Label
        {
            Margin = new Thickness(0, 30, 0, 0),
            FontFamily = GetStaticResource<string>("BoldFontFamily"),
            FontSize = GetStaticResource<double>("BaseFontSize"),
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = Translate("EvaluationDate"),
            TextColor = GetStaticResource<Color>("AppColor"),
            ZIndex = 2
        };
        Grid.SetRow(evaluationDateTitleLabel, 2);
        rootGrid.Children.Add(evaluationDateTitleLabel);

        var evaluationDateLabel = new Label
        {
            FontFamily = GetStaticResource<string>("RegularFontFamily"),
            FontSize = GetStaticResource<double>("BaseFontSize"),
            HorizontalOptions = LayoutOptions.Center
        };
        evaluationDateLabel.SetBinding(Label.TextProperty, new Binding("EvaluationDate", stringFormat: "{0:dd/MM/yyyy}"));
        evaluationDateLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");

        var openDiaryTap = new TapGestureRecognizer();
        openDiaryTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenDiaryCommand");
        var evaluationDateInput = new SfTextInputLayout
        {
            WidthRequest = 120,
            ZIndex = 2,
            HintLabelStyle = new LabelStyle
            {
                FontFamily = GetStaticResource<string>("RegularFontFamily"),
                FontSize = GetStaticResource<double>("BaseFontSize")
            },
            Content = evaluationDateLabel
        };
        Grid.SetRow(evaluationDateInput, 3);
        evaluationDateInput.GestureRecognizers.Add(openDiaryTap);
        rootGrid.Children.Add(evaluationDateInput);

        listView = new SfListView
        {
            Margin = new Thickness(13, 17, 13, 0),
            AutoFitMode = AutoFitMode.DynamicHeight,
            Background = Brush.Transparent,
            ItemSpacing = new Thickness(10),
            SelectionMode = Syncfusion.Maui.ListView.SelectionMode.Multiple,
            ZIndex = 2,
            ItemTemplate = new DataTemplate(CreateStudentGradeTemplate)
        };
        Grid.SetRow(listView, 4);
        listView.SetBinding(SfListView.ItemsSourceProperty, "StudentGrades");
        rootGrid.Children.Add(listView);

        var saveLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            Text = Translate("Save"),
            VerticalOptions = LayoutOptions.Center
        };
        saveLabel.SetDynamicResource(Label.TextColorProperty, "AppColorToWhite");
        var saveContent = new Grid();
        saveContent.Children.Add(saveLabel);

        var saveTap = new TapGestureRecognizer();
        saveTap.SetBinding(TapGestureRecognizer.CommandProperty, "SaveGradesCommand");
        var saveBorder = new Border
        {
            Margin = new Thickness(40, 0, 40, 20),
            HeightRequest = 50,
            Stroke = GetStaticResource<Brush>("SyncPrimaryColor"),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4, 4, 4, 4) },
            StrokeThickness = 2,
            VerticalOptions = LayoutOptions.End,
            ZIndex = 2,
            Content = saveContent
        };
        Grid.SetRow(saveBorder, 5);
        saveBorder.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
        saveBorder.GestureRecognizers.Add(saveTap);
        rootGrid.Children.Add(saveBorder);

        Content = new ScrollView { Content = rootGrid };
    }

    private static T GetStaticResource<T>(string key)
    {
        // Throws KeyNotFoundException when the key is missing and InvalidCastException when the
        // stored value isn't T, so every key read through here must exist in application
        // resources.
        return (T)Application.Current!.Resources[key];
    }

    private static string Translate(string key)
    {
        return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null!);
    }
}
