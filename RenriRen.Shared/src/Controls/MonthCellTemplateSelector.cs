/*
 * Picks a template for each cell of a Syncfusion month calendar view. Dates from the neighbouring
 * months get a label in the transparent colour, which hides their numbers. Dates of the shown
 * month get a dark label, and when the date appears in EventsOnDayHelper.MonthEvents that label is
 * wrapped in a round grey border. The event check happens at selection time, so the list must be
 * filled before the cells are templated. Each call builds a new DataTemplate.
 */
using System.Linq;
using Syncfusion.Maui.Calendar;
using RDC.Maui.Common.Extensions;

namespace RenriRen.Shared.Controls
{
    public class MonthCellTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            CalendarCellDetails calendarCellDetails = item as CalendarCellDetails;

            if (calendarCellDetails.IsTrailingOrLeadingDate)
                return GetLeadingTrailingDateTemplate();
            else
            {
                var eventsOnDay = false;
                // A null or empty list skips the lookup, and the day stays unmarked.
                if (EventsOnDayHelper.MonthEvents != null && EventsOnDayHelper.MonthEvents.Any())
                {
                    // The lookup uses only the cell's date part with exact equality, so a stored
                    // value carrying a time such as 09:30 never matches any cell.
                    eventsOnDay = EventsOnDayHelper.MonthEvents.Contains(calendarCellDetails.Date.Date);
                }
                return GetNormalDateTemplate(eventsOnDay);
            }
        }

        /// <summary>
        /// The factory captures dayWithEvents, so every view built from one template carries the
        /// same marking.
        /// </summary>
        private DataTemplate GetNormalDateTemplate(bool dayWithEvents)
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star },
                    }
                };

                var dateTextColor = Application.Current.Resources.TryGetColor("StaticDarkBlueColor");
                var borderColor = Application.Current.Resources.TryGetColor("DarkGrayColor");

                var cellLabel = new Label
                {
                    TextColor = dateTextColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                };

                // The label shows the day number taken from the Date of the cell's binding
                // context.
                cellLabel.SetBinding(Label.TextProperty, new Binding("Date.Day"));

                Grid.SetRow(cellLabel, 0);
                grid.Children.Add(cellLabel);

                if(dayWithEvents)
                {
                    // A day with events gets a 35 by 35 border whose corner radius of 50 makes it
                    // round, giving a grey disc behind the number.
                    return new Border
                    {
                        Background = borderColor,

                        StrokeShape = new Microsoft.Maui.Controls.Shapes.RoundRectangle
                        {
                            CornerRadius = 50,
                        },

                        WidthRequest = 35,

                        HeightRequest = 35,

                        Content = grid,
                    };
                }

                return grid;
            });
        }

        private DataTemplate GetLeadingTrailingDateTemplate()
        {
            return new DataTemplate(() =>
            {
                // The transparent text colour hides the day numbers outside the shown month while
                // the cells still take their space.
                var textColor = Application.Current.Resources.TryGetColor("TransparentColor");

                var cellLabel = new Label
                {
                    TextColor = textColor,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                };
                cellLabel.SetBinding(Label.TextProperty, new Binding("Date.Day"));
                Grid.SetRow(cellLabel, 0);

                // The grid has a fixed 2-unit row first, then a star row that takes the remaining
                // height.
                return new Grid
                {
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength(2, GridUnitType.Absolute) },
                        new RowDefinition { Height = GridLength.Star }
                    },
                    Children = { cellLabel }
                };
            });
        }
    }
}
