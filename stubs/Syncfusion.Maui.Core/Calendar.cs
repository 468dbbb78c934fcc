// Stand-in for the Syncfusion.Maui.Calendar package (not served here): only the members this app calls.
using System.Collections.ObjectModel;
using System.Globalization;

namespace Syncfusion.Maui.Calendar;

/// <summary>
/// Only Month exists in this stub and View is never read; Syncfusion's CalendarView also offers
/// year, decade and century views.
/// </summary>
public enum CalendarView
{
    Month,
}

/// <summary>
/// SelectionMode is stored but never read here: SelectDate always selects one date, as with Single.
/// </summary>
public enum CalendarSelectionMode
{
    Single,
}

public class CalendarTextStyle
{
    public Color TextColor { get; set; }
}

public class CalendarMonthView
{
    public Brush TodayBackground { get; set; }

    public CalendarTextStyle SelectionTextStyle { get; set; }

    /// <summary>The template of a day cell; its item (binding context) is a <see cref="CalendarCellDetails"/>.</summary>
    public DataTemplate CellTemplate { get; set; }
}

/// <summary>One day cell of the month shown.</summary>
public class CalendarCellDetails
{
    public DateTime Date { get; internal init; }

    /// <summary>True for days of the months before and after the one shown.</summary>
    public bool IsTrailingOrLeadingDate { get; internal init; }
}

public class CalendarSelectionChangedEventArgs : EventArgs
{
    /// <summary>The date now selected (a DateTime), or null.</summary>
    public object NewValue { get; internal init; }
}

public class CalendarViewChangedEventArgs : EventArgs
{
    /// <summary>The days of the cells now shown, first to last.</summary>
    public ReadOnlyCollection<DateTime> NewVisibleDates { get; internal init; }
}

/// <summary>
/// A month calendar. Its Content is a header row (‹, the month, ›: tapping the arrows calls
/// <see cref="Backward"/> and <see cref="Forward"/>) and six weeks of day cells, each made from
/// MonthView.CellTemplate with a <see cref="CalendarCellDetails"/> as its binding context; tapping a
/// cell calls <see cref="SelectDate"/>. SelectionChanged follows SelectedDate; ViewChanged follows
/// a change of the month shown.
/// </summary>
public class SfCalendar : ContentView
{
    const int Weeks = 6;

    public static readonly BindableProperty ViewProperty =
        BindableProperty.Create(nameof(View), typeof(CalendarView), typeof(SfCalendar), CalendarView.Month);

    public static readonly BindableProperty SelectionModeProperty =
        BindableProperty.Create(nameof(SelectionMode), typeof(CalendarSelectionMode), typeof(SfCalendar), CalendarSelectionMode.Single);

    /// <summary>
    /// This stub stores ShowActionButtons and ShowTodayButton, but BuildCells never reads them, so
    /// no action or Today buttons appear, unlike Syncfusion's SfCalendar, which shows them when
    /// these are true.
    /// </summary>
    public static readonly BindableProperty ShowActionButtonsProperty =
        BindableProperty.Create(nameof(ShowActionButtons), typeof(bool), typeof(SfCalendar), false);

    public static readonly BindableProperty ShowTodayButtonProperty =
        BindableProperty.Create(nameof(ShowTodayButton), typeof(bool), typeof(SfCalendar), false);

    /// <summary>
    /// SelectionBackground, and MonthView's TodayBackground and SelectionTextStyle, are kept but
    /// never drawn here, since each cell comes only from CellTemplate or a plain day label;
    /// Syncfusion's calendar paints the selected and today cells with them.
    /// </summary>
    public static readonly BindableProperty SelectionBackgroundProperty =
        BindableProperty.Create(nameof(SelectionBackground), typeof(Brush), typeof(SfCalendar));

    public static readonly BindableProperty MonthViewProperty =
        BindableProperty.Create(nameof(MonthView), typeof(CalendarMonthView), typeof(SfCalendar),
            propertyChanged: (b, o, n) => ((SfCalendar)b).BuildCells());

    public static readonly BindableProperty SelectedDateProperty =
        BindableProperty.Create(nameof(SelectedDate), typeof(DateTime?), typeof(SfCalendar),
            propertyChanged: (b, o, n) => ((SfCalendar)b).OnSelectedDateChanged((DateTime?)n));

    public static readonly BindableProperty DisplayDateProperty =
        BindableProperty.Create(nameof(DisplayDate), typeof(DateTime), typeof(SfCalendar), DateTime.Today,
            propertyChanged: (b, o, n) => ((SfCalendar)b).OnDisplayDateChanged((DateTime)o, (DateTime)n));

    public event EventHandler<CalendarSelectionChangedEventArgs> SelectionChanged;

    public event EventHandler<CalendarViewChangedEventArgs> ViewChanged;

    public SfCalendar()
    {
        BuildCells();
    }

    public CalendarView View
    {
        get => (CalendarView)GetValue(ViewProperty);
        set => SetValue(ViewProperty, value);
    }

    public CalendarSelectionMode SelectionMode
    {
        get => (CalendarSelectionMode)GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    public bool ShowActionButtons
    {
        get => (bool)GetValue(ShowActionButtonsProperty);
        set => SetValue(ShowActionButtonsProperty, value);
    }

    public bool ShowTodayButton
    {
        get => (bool)GetValue(ShowTodayButtonProperty);
        set => SetValue(ShowTodayButtonProperty, value);
    }

    public Brush SelectionBackground
    {
        get => (Brush)GetValue(SelectionBackgroundProperty);
        set => SetValue(SelectionBackgroundProperty, value);
    }

    public CalendarMonthView MonthView
    {
        get => (CalendarMonthView)GetValue(MonthViewProperty);
        set => SetValue(MonthViewProperty, value);
    }

    public DateTime? SelectedDate
    {
        get => (DateTime?)GetValue(SelectedDateProperty);
        set => SetValue(SelectedDateProperty, value);
    }

    /// <summary>A day of the month shown.</summary>
    public DateTime DisplayDate
    {
        get => (DateTime)GetValue(DisplayDateProperty);
        set => SetValue(DisplayDateProperty, value);
    }

    /// <summary>What a tap on a day cell does: selects the date. Selecting the date already selected raises SelectionChanged again.</summary>
    public void SelectDate(DateTime date)
    {
        if (SelectedDate == date.Date)
        {
            SelectionChanged?.Invoke(this, new CalendarSelectionChangedEventArgs { NewValue = date.Date });
            return;
        }
        SelectedDate = date.Date;
    }

    /// <summary>Shows the next month.</summary>
    public void Forward() => DisplayDate = FirstOfMonth(DisplayDate).AddMonths(1);

    /// <summary>Shows the previous month.</summary>
    public void Backward() => DisplayDate = FirstOfMonth(DisplayDate).AddMonths(-1);

    void OnSelectedDateChanged(DateTime? date)
    {
        BuildCells();
        SelectionChanged?.Invoke(this, new CalendarSelectionChangedEventArgs { NewValue = date });
    }

    void OnDisplayDateChanged(DateTime oldDate, DateTime newDate)
    {
        BuildCells();
        if (FirstOfMonth(oldDate) != FirstOfMonth(newDate))
        {
            ViewChanged?.Invoke(this, new CalendarViewChangedEventArgs { NewVisibleDates = VisibleDates().AsReadOnly() });
        }
    }

    static DateTime FirstOfMonth(DateTime date) => new(date.Year, date.Month, 1);

    List<DateTime> VisibleDates()
    {
        var first = FirstOfMonth(DisplayDate);
        var firstDayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
        var start = first.AddDays(-(((int)first.DayOfWeek - (int)firstDayOfWeek + 7) % 7));
        return Enumerable.Range(0, Weeks * 7).Select(i => start.AddDays(i)).ToList();
    }

    void BuildCells()
    {
        var grid = new Grid();
        for (var column = 0; column < 7; column++)
        {
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        }
        for (var row = 0; row <= Weeks; row++)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = row == 0 ? GridLength.Auto : GridLength.Star });
        }

        AddHeader(grid, "‹", 0, 1, Backward);
        AddHeader(grid, FirstOfMonth(DisplayDate).ToString("MMMM yyyy", CultureInfo.CurrentCulture), 1, 5, null);
        AddHeader(grid, "›", 6, 1, Forward);

        var month = DisplayDate.Month;
        var dates = VisibleDates();
        for (var i = 0; i < dates.Count; i++)
        {
            var details = new CalendarCellDetails { Date = dates[i], IsTrailingOrLeadingDate = dates[i].Month != month };
            var cell = CreateCell(details);
            if (cell is null)
            {
                continue;
            }
            cell.BindingContext = details;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (_, _) => SelectDate(details.Date);
            cell.GestureRecognizers.Add(tap);
            Grid.SetRow(cell, 1 + i / 7);
            Grid.SetColumn(cell, i % 7);
            grid.Children.Add(cell);
        }

        Content = grid;
    }

    View CreateCell(CalendarCellDetails details)
    {
        var template = MonthView?.CellTemplate;
        if (template is DataTemplateSelector selector)
        {
            template = selector.SelectTemplate(details, this);
        }
        if (template is null)
        {
            var label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, "Date.Day");
            return label;
        }
        return template.CreateContent() as View;
    }

    static void AddHeader(Grid grid, string text, int column, int span, Action tapped)
    {
        var label = new Label { Text = text, HorizontalTextAlignment = TextAlignment.Center };
        if (tapped is not null)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (_, _) => tapped();
            label.GestureRecognizers.Add(tap);
        }
        Grid.SetColumn(label, column);
        Grid.SetColumnSpan(label, span);
        grid.Children.Add(label);
    }
}
