/*
 * A popup date picker built around a single-selection Syncfusion month calendar inside a rounded
 * white border. SetSelectedDate sets the starting date, optionally with a callback that returns
 * the dates with events for a month and year, and those dates go into the shared
 * EventsOnDayHelper.MonthEvents. Whenever the visible range changes, the month filling most of the
 * view becomes CurrentMonth, and with a callback its events are reloaded and the month view
 * rebuilt. Tapping a day in CurrentMonth closes the popup with that date as its result.
 */
using System.Threading.Tasks;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using RDC.Maui.Common.BootStrap;
using RDC.Maui.Common.Extensions;
using Syncfusion.Maui.Calendar;

namespace RenriRen.Shared.Controls;

public class CalendarPicker : Popup, ITransientAsSelf
{
    /// <summary>
    /// True while the constructor or SetSelectedDate is setting up the calendar, so selection
    /// events raised during setup do not close the popup.
    /// </summary>
    private bool IsOnLoad;
    /// <summary>
    /// Takes month then year and returns the dates with events; when it is null, no events are
    /// loaded.
    /// </summary>
    public Func<int, int, Task<List<DateTime>>> MonthChange;
    private int CurrentMonth;
    private SfCalendar sfCalendar;

    public CalendarPicker()
    {
        IsOnLoad = true;
        CanBeDismissedByTappingOutsideOfPopup = true;

        var AppColor = Application.Current.Resources.TryGetColor("AppColor");
        var StaticDarkBlueColor = Application.Current.Resources.TryGetColor("StaticDarkBlueColor");
        var TransparentColor = Application.Current.Resources.TryGetColor("TransparentColor");
        var TransparentAppColor = AppColor.WithAlpha(0.5f);
        var WhiteColor = Application.Current.Resources.TryGetColor("WhiteColor");

        Color = TransparentColor;

        sfCalendar = new SfCalendar
        {
            Background = WhiteColor,
            Margin = 5,
            View = CalendarView.Month,
            SelectionMode = CalendarSelectionMode.Single,
            ShowActionButtons = false,
            ShowTodayButton = false,
            SelectionBackground = TransparentAppColor,
            MonthView = new CalendarMonthView()
            {
                TodayBackground = AppColor,
                SelectionTextStyle = new CalendarTextStyle() { TextColor = StaticDarkBlueColor },
                CellTemplate = new MonthCellTemplateSelector(),
            }
        };

        var grid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection {
                new RowDefinition {  Height = GridLength.Star } },
            ColumnDefinitions = new ColumnDefinitionCollection { new ColumnDefinition { Width = GridLength.Star } }
        };

        Grid.SetRow(sfCalendar, 0);
        Grid.SetColumn(sfCalendar, 0);
        grid.Children.Add(sfCalendar);
        
        sfCalendar.SelectionChanged += SfCalendar_SelectionChanged;
        sfCalendar.ViewChanged += SfCalendar_ViewChanged;

        Content = new Border
        {
            BackgroundColor = WhiteColor,
            WidthRequest = 300,
            HeightRequest = 300,
            Stroke = TransparentColor,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
            Content = grid,

        };

        IsOnLoad = false;
    }

    private void SfCalendar_SelectionChanged(object sender, CalendarSelectionChangedEventArgs e)
    {
        if (IsOnLoad)
        {
            return;
        }

        if (e.NewValue == null)
        {
            return;
        }

        var date = (DateTime)e.NewValue;
        
        // Days from the neighbouring months shown at the edges are not accepted: the selection is
        // cleared instead, and the popup stays open.
        if (CurrentMonth == date.Month)
        {
            // Close hands the date back as the popup result.
            Close(date);
        }
        else
        {
            sfCalendar.SelectedDate = null;
        }
    }

    private async void SfCalendar_ViewChanged(object sender, CalendarViewChangedEventArgs e)
    {
        var currentMonth = 0;
        var currentYear = 0;
        var currentMonthDateCount = 0;
        // A month view also shows days from neighbouring months, so the month with the most
        // visible days is taken as the one shown. For example, 2 days of one month, 30 of the next
        // and 10 of the one after give the middle month. Because the comparison is strict, a tie
        // keeps the group met first.
        foreach (var monthDates in e.NewVisibleDates.GroupBy(g=> g.Month).ToList())
        {
            if (currentMonthDateCount < monthDates.Count())
            {
                currentMonthDateCount = monthDates.Count();
                currentMonth = monthDates.First().Month;
                currentYear = monthDates.First().Year;
            }
        }

        System.Console.WriteLine($"CurrentMonth: {currentMonth}");
        System.Console.WriteLine($"currentYear: {currentYear}");

        this.CurrentMonth = currentMonth;

        // Without MonthChange (the evaluation date) only the month is followed, so its days can be picked.
        if (MonthChange is null)
        {
            return;
        }

        // The month now shown gets its own days with events; a new month view draws its cells again with them.
        EventsOnDayHelper.MonthEvents = await MonthChange(currentMonth, currentYear);
        var monthView = sfCalendar.MonthView;
        sfCalendar.MonthView = new CalendarMonthView() { TodayBackground = monthView.TodayBackground, SelectionTextStyle = monthView.SelectionTextStyle, CellTemplate = monthView.CellTemplate };
    }

    public async Task SetSelectedDate(DateTime date, Func<int, int, Task<List<DateTime>>> monthChange = null)
    {
        IsOnLoad = true;

        MonthChange = monthChange;

        if (MonthChange != null)
        {
            // Events for the date's month are loaded before the date is shown, so the first drawn
            // month already has them.
            EventsOnDayHelper.MonthEvents = await MonthChange.Invoke(date.Month, date.Year);
        }

        sfCalendar.SelectedDate = date;
        sfCalendar.DisplayDate = date;

        // Set here from the date, so taps in this month are accepted as soon as the popup opens.
        CurrentMonth = date.Month;

        IsOnLoad = false;
    }
}
