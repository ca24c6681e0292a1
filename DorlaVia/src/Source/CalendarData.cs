/*
 * Pairs a date string with the list of shifts for that day.
 */
using System.Collections.Generic;

namespace DorlaVia.Source
{
    public class CalendarData
    {
        public string Date { get; set; }
        public List<Shift> Shift { get; set; }
    }
}
