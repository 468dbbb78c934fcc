/*
 * Shows a page listing absences, with each row drawn by an item template built in code rather than
 * in XAML. The constructor takes the injected view model as binding context, loads the XAML and
 * then replaces the list's item template. Each row is a four-column grid of bordered labels bound
 * to properties of the absence item. The back button is swallowed, and FindResource resolves fonts
 * and brushes from page resources first, then application resources.
 */
using RenriRen.Shared.Area.ParentAndStudent.ViewModel;
using RenriRen.Shared.Infrastructure.BaseUI;

namespace RenriRen.Shared.Area.ParentAndStudent.View;

public partial class AbsencesView : BaseContentPage
{
  /// <summary>
  /// The view model is set before InitializeComponent so the XAML bindings resolve against it when
  /// they are created; the template is assigned after it, because absencesList only exists once the
  /// XAML is loaded.
  /// </summary>
  public AbsencesView(AbsencesViewModel absencesViewModel)
  {
    BindingContext = absencesViewModel;

    InitializeComponent();
    absencesList.ItemTemplate = CreateAbsenceItemTemplate();
  }

  protected override bool OnBackButtonPressed()
  {
    // Returning true marks the press as handled, so the hardware back button does not pop this
    // page.
    return true;
  }

    private DataTemplate CreateAbsenceItemTemplate()
    {
        // The factory runs for each row the list creates, so every row gets its own controls.
        return new DataTemplate(() =>
        {
            // Star widths split the row 1.1 : 1 : 2 : 0.7 (total 4.8); at 480 units wide that
            // gives 110, 100, 200 and 70.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(1.1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40) }
                }
            };
            grid.SetDynamicResource(VisualElement.BackgroundProperty, "WhiteToDark");

            var dateLabel = new Label
            {
                FontSize = (double)FindResource("SmallFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            dateLabel.SetBinding(Label.TextProperty, "AbsenceDateString");
            dateLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");

            var dateBorder = new Border
            {
                Margin = new Thickness(0, 0, -2, 0),
                Stroke = (Brush)FindResource("StrokeColor"),
                Content = dateLabel
            };
            Grid.SetColumn(dateBorder, 0);
            grid.Children.Add(dateBorder);

            var timeLabel = new Label
            {
                Margin = new Thickness(0, 0, 1, 0),
                FontSize = (double)FindResource("SmallFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            timeLabel.SetBinding(Label.TextProperty, "AbsenceTime");
            timeLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");

            var timeBorder = new Border
            {
                Margin = new Thickness(0, 0, -2, 0),
                Stroke = (Brush)FindResource("StrokeColor"),
                Content = timeLabel
            };
            Grid.SetColumn(timeBorder, 1);
            grid.Children.Add(timeBorder);

            var lessonLabel = new Label
            {
                FontSize = (double)FindResource("SmallFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            lessonLabel.SetBinding(Label.TextProperty, "LessonName");
            lessonLabel.SetDynamicResource(Label.TextColorProperty, "DarkBlueColor");

            var lessonBorder = new Border
            {
                Margin = new Thickness(0, 0, -2, 0),
                Stroke = (Brush)FindResource("StrokeColor"),
                Content = lessonLabel
            };
            Grid.SetColumn(lessonBorder, 2);
            grid.Children.Add(lessonBorder);

            var typeLabel = new Label
            {
                FontSize = (double)FindResource("SmallFontSize"),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End,
                VerticalOptions = LayoutOptions.Center
            };
            typeLabel.SetBinding(Label.TextProperty, "AbsenceTypeFirstLetter");
            // Unlike the other labels, this colour comes from each item, so the type letter can
            // differ in colour from row to row.
            typeLabel.SetBinding(Label.TextColorProperty, "AbsenceTypeColor");

            // There is no negative margin here because no cell lies to the right of this one.
            var typeBorder = new Border
            {
                Stroke = (Brush)FindResource("StrokeColor"),
                Content = typeLabel
            };
            Grid.SetColumn(typeBorder, 3);
            grid.Children.Add(typeBorder);

            return grid;
        });
    }

    private object FindResource(string key)
    {
        // After a failed lookup, value is null, so if the application has no such key or
        // Application.Current is null, null is returned.
        if (Resources.TryGetValue(key, out var value))
            return value;

        Application.Current?.Resources.TryGetValue(key, out value);
        return value;
    }
}
