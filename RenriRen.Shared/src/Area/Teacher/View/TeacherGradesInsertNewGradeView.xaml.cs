/*
 * Builds the page where a teacher enters grades for a list of students, with each row built in
 * code rather than XAML. The constructor attaches the supplied view model as binding context,
 * loads the XAML, then replaces the list's item template with one from CreateStudentGradeTemplate.
 * Each row binds to its own student item for name, grade value, visibility flags and icon. The
 * grade choices and the notes command come from the page view model, reached through the list
 * view.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;
using Syncfusion.Maui.Core;

namespace RenriRen.Shared.Area.Teacher.View;

public partial class TeacherGradesInsertNewGradeView : BaseContentPage
{
    public TeacherGradesInsertNewGradeView(TeacherGradesInsertNewGradeViewModel teacherGradesInsertNewGradeViewModel)
    {
        BindingContext = teacherGradesInsertNewGradeViewModel;
        InitializeComponent();
        // This must run after InitializeComponent, because listView is only assigned there. The
        // list view itself is passed in so that row bindings can use it as a source to reach
        // members of the page view model.
        listView.ItemTemplate = CreateStudentGradeTemplate(listView);
    }

    /// <summary>
    /// Reads a resource once, when a row is built, so later changes to it are not picked up, unlike
    /// SetDynamicResource. The casts at each call site fail if the key holds a value of another
    /// type.
    /// </summary>
    private static object GetResource(string key) => Application.Current.Resources[key];

    private static DataTemplate CreateStudentGradeTemplate(object listView)
    {
        // The factory lambda runs once for each row it creates, so every row gets its own controls
        // and none are shared.
        return new DataTemplate(() =>
        {
            var rowGrid = new Grid();
            // Column 0 is the name and takes the remaining width. Column 1 holds the grade input,
            // column 2 holds nothing and so collapses under Auto, and column 3 holds the notes
            // icon.
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));

            var firstNameSpan = new Span();
            firstNameSpan.SetBinding(Span.TextProperty, "StudentFirstName");
            var lastNameSpan = new Span();
            lastNameSpan.SetBinding(Span.TextProperty, "StudentLastName");
            var nameText = new FormattedString();
            nameText.Spans.Add(firstNameSpan);
            // A literal space between the two bound spans, so a row reads as "First Last".
            nameText.Spans.Add(new Span { Text = " " });
            nameText.Spans.Add(lastNameSpan);

            var nameLabel = new Label
            {
                Margin = new Thickness(0, 2, 0, 0),
                FontFamily = (string)GetResource("RegularFontFamily"),
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                FormattedText = nameText
            };
            nameLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
            rowGrid.Children.Add(nameLabel);

            var gradeEntry = new Entry
            {
                Margin = new Thickness(0, 0, 0, -5),
                FontFamily = (string)GetResource("RegularFontFamily"),
                FontSize = 20,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // Two-way, so typed text is written back to the row item. The picker below binds the
            // same property, so whichever input is visible edits the same value.
            gradeEntry.SetBinding(Entry.TextProperty, "CurrentGradeValue", BindingMode.TwoWay);
            gradeEntry.SetDynamicResource(Entry.TextColorProperty, "DarkBlueColor");

            var entryGrid = new Grid();
            entryGrid.Children.Add(gradeEntry);

            var gradeBorder = new Border
            {
                Margin = new Thickness(0, 0, 0, 0),
                HeightRequest = 40,
                Stroke = (Color)GetResource("AppColor"),
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(5, 5, 5, 5) },
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 70,
                Content = entryGrid
            };
            // IsGrade and IsList choose between the free-text entry and the picker. Both sit in
            // column 1, so they overlap if both flags are true.
            gradeBorder.SetBinding(VisualElement.IsVisibleProperty, "IsGrade");

            var gradeGrid = new Grid();
            Grid.SetColumn(gradeGrid, 1);
            gradeGrid.Children.Add(gradeBorder);
            rowGrid.Children.Add(gradeGrid);

            var gradePicker = new Picker
            {
                BackgroundColor = Colors.Transparent,
                FontFamily = (string)GetResource("RegularFontFamily"),
                HorizontalTextAlignment = TextAlignment.Center,
                TitleColor = Colors.Transparent
            };
            // A row's BindingContext is its student item, so the grade list is taken from the list
            // view's BindingContext, the page view model, and shared by all rows.
            gradePicker.SetBinding(Picker.ItemsSourceProperty, new Binding("BindingContext.GradeList", source: listView));
            gradePicker.SetBinding(Picker.SelectedItemProperty, "CurrentGradeValue", BindingMode.TwoWay);
            gradePicker.SetDynamicResource(Picker.TextColorProperty, "DarkBlueColor");

            var gradeInputLayout = new SfTextInputLayout
            {
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 70,
                HintLabelStyle = new LabelStyle
                {
                    FontFamily = (string)GetResource("RegularFontFamily"),
                    FontSize = (double)GetResource("BaseFontSize")
                },
                Content = gradePicker
            };
            Grid.SetColumn(gradeInputLayout, 1);
            gradeInputLayout.SetBinding(VisualElement.IsVisibleProperty, "IsList");
            rowGrid.Children.Add(gradeInputLayout);

            var notesTap = new TapGestureRecognizer();
            notesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NotesCommand", source: listView));
            // The "." path passes the row's own student item to NotesCommand on the page view
            // model.
            notesTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var tintBehavior = new IconTintColorBehavior();
            ((IDynamicResourceHandler)tintBehavior).SetDynamicResource(IconTintColorBehavior.TintColorProperty, "DarkBlueColor");

            var commentImage = new Image
            {
                BackgroundColor = Colors.Transparent,
                HeightRequest = 22,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 20
            };
            commentImage.SetBinding(Image.SourceProperty, "CommentIcon", BindingMode.TwoWay);
            commentImage.Behaviors.Add(tintBehavior);

            var notesFrame = new Frame
            {
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(10, 0, 0, 0),
                BackgroundColor = Colors.Transparent,
                HasShadow = false,
                VerticalOptions = LayoutOptions.Center,
                Content = commentImage
            };
            Grid.SetColumn(notesFrame, 3);
            notesFrame.GestureRecognizers.Add(notesTap);
            rowGrid.Children.Add(notesFrame);

            return rowGrid;
        });
    }
}
