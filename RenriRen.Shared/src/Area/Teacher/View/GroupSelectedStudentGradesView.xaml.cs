using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using RenriRen.Shared.Area.Teacher.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;
using Syncfusion.Maui.Core;
using Syncfusion.Maui.ListView;

namespace RenriRen.Shared.Area.Teacher.View
{
    public partial class GroupSelectedStudentGradesView : BaseContentPage
    {
        public GroupSelectedStudentGradesView(GroupSelectedStudentGradesViewModel groupSelectedStudentGradesViewModel)
        {
            // Set before InitializeComponent so the XAML bindings resolve against this view model.
            BindingContext = groupSelectedStudentGradesViewModel;
            InitializeComponent();
            // The remark overlay shows only after a comment icon is tapped.
            remarkOverlay.IsVisible = false;
            listView.ItemTemplate = new DataTemplate(() => new GradeRowTemplate { root = this, pageScope = NameScope.GetNameScope(this) as NameScope }.LoadDataTemplate());
        }

        // A row's comment icon: shows the remark overlay (the bound OpenTextCommand sets Notes).
        private void OnCommentIconTapped(object sender, TappedEventArgs e)
        {
            remarkOverlay.IsVisible = true;
        }

        // The overlay's OK: hides it again.
        private void OnRemarkOkTapped(object sender, TappedEventArgs e)
        {
            remarkOverlay.IsVisible = false;
        }

        private sealed partial class GradeRowTemplate
        {
            // Set by the page when it builds each row: the page (for its handler and resources)
            // and its name scope, where "listView" is found.
            internal GroupSelectedStudentGradesView root;
            internal INameScope pageScope;

            internal object LoadDataTemplate()
            {
                var gradeColor = new Color(0.18039216f, 0.72156864f, 0.93333334f, 1f);

                var border = new Border
                {
                    Padding = new Thickness(10),
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(4) },
                    StrokeThickness = 2
                };
                // Each row instance gets its own name scope, so names inside one row don't clash with
                // other rows.
                NameScope.SetNameScope(border, new NameScope());
                // Dynamic resources follow later changes to the resource, such as a theme switch.
                // Values read through FindStaticResource are fixed when the row is built.
                border.SetDynamicResource(VisualElement.BackgroundColorProperty, "BackgroundColor");
                border.SetDynamicResource(Border.StrokeProperty, "BorderColor");

                var grid = new Grid
                {
                    ColumnSpacing = 15,
                    RowSpacing = 2
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var dateLabel = new Label
                {
                    FontFamily = (string)FindStaticResource("RegularFontFamily"),
                    FontSize = 12,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = (Color)FindStaticResource("AppColor"),
                    VerticalOptions = LayoutOptions.Center
                };
                // The date spans both rows in column 0, while the evaluation and the period stack in
                // the star column between it and the grade.
                Grid.SetRowSpan(dateLabel, 2);
                // Day and month are zero-padded and the year has four digits.
                dateLabel.SetBinding(Label.TextProperty, new Binding("EvaluationDate", stringFormat: "{0:dd.MM.yyyy}"));
                grid.Children.Add(dateLabel);

                // Tail truncation keeps a long evaluation on one line, ending in an ellipsis.
                var evaluationLabel = new Label
                {
                    FontFamily = (string)FindStaticResource("RegularFontFamily"),
                    HorizontalOptions = LayoutOptions.Start,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                Grid.SetColumn(evaluationLabel, 1);
                evaluationLabel.SetBinding(Label.TextProperty, new Binding("Evaluation"));
                evaluationLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
                grid.Children.Add(evaluationLabel);

                var periodLabel = new Label
                {
                    FontFamily = (string)FindStaticResource("RegularFontFamily"),
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetRow(periodLabel, 1);
                Grid.SetColumn(periodLabel, 1);
                periodLabel.SetBinding(Label.TextProperty, new Binding("GradePeriod"));
                periodLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");
                grid.Children.Add(periodLabel);

                var gradeWithMaxLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = gradeColor,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRowSpan(gradeWithMaxLabel, 2);
                Grid.SetColumn(gradeWithMaxLabel, 2);
                // If HasMaxValue and HasNotMaxValue are both true, the two grade labels overlap; if
                // both are false, no grade is shown.
                gradeWithMaxLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasMaxValue"));

                var formattedText = new FormattedString();

                var gradeSpan = new Span
                {
                    FontFamily = (string)FindStaticResource("BoldFontFamily"),
                    FontSize = 32
                };
                gradeSpan.SetBinding(Span.TextProperty, new Binding("GradeValue"));
                formattedText.Spans.Add(gradeSpan);

                var separatorSpan = new Span
                {
                    FontFamily = (string)FindStaticResource("RegularFontFamily"),
                    Text = "/"
                };
                formattedText.Spans.Add(separatorSpan);

                var maxSpan = new Span
                {
                    FontFamily = (string)FindStaticResource("RegularFontFamily"),
                    FontSize = 12
                };
                maxSpan.SetBinding(Span.TextProperty, new Binding("MaxEvaluation"));
                formattedText.Spans.Add(maxSpan);

                // The spans render as grade, slash and maximum, so 8 with a maximum of 10 shows
                // "8/10", with the grade large and the maximum small.
                gradeWithMaxLabel.FormattedText = formattedText;
                grid.Children.Add(gradeWithMaxLabel);

                var gradeLabel = new Label
                {
                    FontFamily = (string)FindStaticResource("BoldFontFamily"),
                    FontSize = 25,
                    TextColor = gradeColor,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRowSpan(gradeLabel, 2);
                Grid.SetColumn(gradeLabel, 2);
                gradeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasNotMaxValue"));
                gradeLabel.SetBinding(Label.TextProperty, new Binding("GradeValue"));
                grid.Children.Add(gradeLabel);

                var commentFrame = new Frame
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Colors.Transparent,
                    HasShadow = false
                };
                // Column 2 stacks three views in one cell, and only the visibility bindings keep them
                // apart. The comment frame is added last, so it draws on top and takes the taps.
                Grid.SetRowSpan(commentFrame, 2);
                Grid.SetColumn(commentFrame, 2);
                commentFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsComment"));

                var tapGesture = new TapGestureRecognizer();
                // Rows get the list item as their BindingContext, so the command comes from the list
                // view's own BindingContext, and the tapped item is passed as the parameter. If the
                // page scope does not hold "listView", FindReference returns null and the command
                // stays unbound.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenTextCommand", source: FindReference("listView")));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // A tap runs both the bound command and this handler.
                tapGesture.Tapped += root.OnCommentIconTapped;
                commentFrame.GestureRecognizers.Add(tapGesture);

                var commentImage = new Image
                {
                    BackgroundColor = Colors.Transparent,
                    HorizontalOptions = LayoutOptions.Center,
                    Source = ImageSource.FromFile("comment_icon.png"),
                    VerticalOptions = LayoutOptions.Center
                };
                commentFrame.Content = commentImage;
                grid.Children.Add(commentFrame);

                border.Content = grid;
                return border;
            }

            private object FindStaticResource(string key)
            {
                // Page resources win over application resources with the same key. A key found in
                // neither makes the application dictionary's indexer throw.
                if (root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }

            private object FindReference(string name)
            {
                // A null page scope is skipped by the null-conditional call.
                return pageScope?.FindByName(name);
            }
        }
    }
}
