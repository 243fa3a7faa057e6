/*
 * Builds year, month and day number lists from today's date when constructed, with the years
 * oldest first.
 */
using System;
using System.Collections.Generic;

namespace com.SoltaTra.Model
{
    public class Calendar
    {
        public List<int> Years;
        public List<int> Months;
        public List<int> Days;

        public Calendar()
        {
            DateTime today = DateTime.Today;
            Years = new List<int>(16);
            // Counts i down from 15 to 0, giving 16 years that end at the current year.
            for (int i = 15; i >= 0; i--)
            {
                Years.Add(today.Year - i);
            }

            Months = new List<int>(12);
            for (int i = 1; i <= 12; i++)
                Months.Add(i);

            // Days covers only today's month, e.g. 29 in a leap-year February, and is not rebuilt
            // for other months.
            int days=DateTime.DaysInMonth(today.Year,today.Month);
            Days = new List<int>(days);
            for (int i = 1; i <= days; i++)
                Days.Add(i);
        }
    }
}
