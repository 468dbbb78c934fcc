/*
 * Holds one shared, mutable list of event dates that the month cell selector reads.
 */
using System;
using System.Collections.Generic;

namespace RenriRen.Shared.Controls
{
    public static class EventsOnDayHelper
    {
        public static List<DateTime> MonthEvents = new List<DateTime>();
    }
}
