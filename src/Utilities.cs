/*
 * Static helpers for the calendar code: detecting design mode, comparing a day/month/year triple
 * against an optional boxed date, and mapping weekdays to numbers starting at 1.
 */
using System;
using System.Reflection;

namespace Valsatia.Forms
{
    class Utilities
    {
        public Utilities()
        { }

        internal static bool IsDesignMode()
        {
            // A missing entry assembly is taken here to mean the code runs under a designer rather
            // than an application.
            return Assembly.GetEntryAssembly() == null;
        }

		/// <summary>
		/// Compares year first, then month, then day. A null bound counts as not less, and an
		/// object that is not a DateTime fails the cast.
		/// </summary>
		internal static bool IsLessThanDate(int year, int month, int day, object dt)
		{
			if(dt == null)
				return false;

			DateTime dt1 = (DateTime)dt;

			if(year < dt1.Year)
				return true;
			if(year == dt1.Year && month < dt1.Month)
				return true;
			if(year == dt1.Year && month == dt1.Month && day < dt1.Day)
				return true;
			return false;
		}

		internal static bool IsGreaterThanDate(int year, int month, int day, object dt)
		{
			if(dt == null)
				return false;

			DateTime dt1 = (DateTime)dt;

			if(year > dt1.Year)
				return true;
			if(year == dt1.Year && month > dt1.Month)
				return true;
			if(year == dt1.Year && month == dt1.Month && day > dt1.Day)
				return true;
			return false;
		}

        internal static int DayOfWeekToNumber(DayOfWeek value)
        {
            switch (value)
            {
                case DayOfWeek.Sunday: return 1;
                case DayOfWeek.Monday: return 2;
                case DayOfWeek.Tuesday: return 3;
                case DayOfWeek.Wednesday: return 4;
                case DayOfWeek.Thursday: return 5;
                case DayOfWeek.Friday: return 6;
                // Sunday maps to 1 and Saturday to 7, and any other value also lands here.
                default: return 7;                          // Saturday
            }
        }
    }
}
