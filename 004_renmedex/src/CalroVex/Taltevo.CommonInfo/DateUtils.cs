/*
 * Extension and static helpers for date arithmetic: day and month boundaries, an April-to-March
 * financial year, business-day stepping, month-code strings and lenient text parsing. Most methods
 * stand alone, but IsWithinRange relies on EndOfTheDay and GetMonthDiff relies on StartOfTheMonth.
 * Boundary helpers rebuild their values from date parts, so results have DateTimeKind.Unspecified.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Utilities
{
    public static class DateUtils
    {
		private const int SUBSCRIPTION_DISPATCH_DAY = 10;

		public static bool IsContainedIn(this DateTime date, DateTime left, DateTime right)
		{
			return date >= left && date <= right;
		}
		
		/// <summary>
		/// Stretches 'to' to the last day of its month, then counts days inclusively. For example,
		/// the start of April to any day of the following March gives 365 or 366. A time of day on
		/// 'from' makes the count fractional, so the equality check fails.
		/// </summary>
		public static bool IsPeriodAnnual(DateTime from, DateTime to)
		{
			to = new DateTime(to.Year, to.Month, DateTime.DaysInMonth(to.Year, to.Month));
			double diff = (to - from).TotalDays + 1;
			return (diff == 365 || diff == 366);
		}
		
		public static DateTime StartOfTheDay(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, date.Day);
		}
		
		public static DateTime EndOfTheDay(this DateTime date)
		{
			var d = new DateTime(date.Year, date.Month, date.Day, 0, 0, 0);
			d = d.AddDays(1);
			return d.AddSeconds(-1);
		}
		
		public static DateTime StartOfTheMonth(this DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1, 0, 0, 0);
		}
		
		public static DateTime EndOfTheMonth(this DateTime date)
		{
			int monthDays = DateTime.DaysInMonth(date.Year, date.Month);
			return new DateTime(date.Year, date.Month, monthDays);
		}

		/// <summary>
		/// Treats a month as a 30-day block and floors the result. For example, 59 days gives 1,
		/// and a negative span floors downward, so -1 day gives -1.
		/// </summary>
		public static int DiffMonths(DateTime date1, DateTime date2)
		{
			double days = (date2 - date1).TotalDays;
			int months = (int)Math.Floor(days / 30);
			return months;
		}
		
		public static string MySqlFormat(this DateTime date)
		{
			return date.Year.ToString("0000") + "-" + date.Month.ToString("00") + "-" + date.Day.ToString("00");
		}

		/// <summary>
		/// AddMonths only picks the next UTC month; the day then becomes SUBSCRIPTION_DISPATCH_DAY,
		/// at midnight.
		/// </summary>
		public static DateTime NextSubscriptionDispatchDate()
		{
			var nextMonthDate = DateTime.UtcNow.AddMonths(1);
			return new DateTime(nextMonthDate.Year, nextMonthDate.Month, SUBSCRIPTION_DISPATCH_DAY);
		}

		public static DateTime NextSubscriptionDispatchMonth()
		{
			var nextMonthDate = System.DateTime.UtcNow.AddMonths(1);
			return new DateTime(nextMonthDate.Year, nextMonthDate.Month, 1);
		}
		
		/// <summary>
		/// Counts calendar months inclusively from the earlier month to the later one, in either
		/// argument order. The same month gives 1, and two adjacent months give 2.
		/// </summary>
		public static int GetMonthDiff(this DateTime fromMonth, DateTime toMonth)
		{
			int months = 0;
			var startMonth = fromMonth < toMonth ? fromMonth.StartOfTheMonth() : toMonth.StartOfTheMonth();
			var endMonth = fromMonth < toMonth ? toMonth.StartOfTheMonth() : fromMonth.StartOfTheMonth();
			while (startMonth <= endMonth)
			{
				months++;
				startMonth = startMonth.AddMonths(1);
			}

			return Math.Abs(months);
		}

		/// <summary>
		/// Works in the current culture's calendar, with weeks starting on Sunday and week 1
		/// starting on the first day of the year.
		/// </summary>
		public static int GetWeekNumber(this DateTime dt)
		{
			var cult = System.Globalization.DateTimeFormatInfo.CurrentInfo;
			var cal = cult.Calendar;
			return cal.GetWeekOfYear(dt, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
		}

		public static int GetStockYear(this DateTime dt)
		{
			return dt.Year;
		}

		/// <summary>
		/// January to March belong to the previous year's financial year. For example, month 2 of
		/// year Y gives Y-1, and month 4 gives Y.
		/// </summary>
		public static short GetFinancialYear(this DateTime dt)
		{
			return (short)(dt.Month < 4 ? dt.Year - 1 : dt.Year);
		}

		public static DateTime GetFinancialYearStart(this DateTime dt)
		{
			return new DateTime((short)(dt.Month < 4 ? dt.Year - 1 : dt.Year), 4, 1);
		}

		public static DateTime GetFinancialYearEnd(this DateTime dt)
		{
			return new DateTime((short)(dt.Month < 4 ? dt.Year - 1 : dt.Year) + 1, 3, 31);
		}

		/// <summary>
		/// Never returns false. It throws ArgumentException if either date lies outside the range
		/// from the start of April of fyear to 23:59:59 on the last day of March of the following
		/// year.
		/// </summary>
		public static bool ValidateFinancialYear(this short fyear, DateTime fromDate, DateTime toDate)
		{
			var start = new DateTime((int)fyear, 4, 1);
			var end = new DateTime((int)fyear + 1, 3, 31, 23, 59, 59);
			if (!(start <= fromDate && fromDate <= end)) {
				throw new ArgumentException(string.Format("Invalid from-date for FYear - {0}!", fyear));
			}
			if (!(start <= toDate && toDate <= end)) {
				throw new ArgumentException(string.Format("Invalid to-date for FYear - {0}!", fyear));
			}

			return true;
		}
		
		/// <summary>
		/// Lists the months from startMonth up to dt's month in financial order. For example, month
		/// 6 gives 4, 5, 6, and month 2 gives 4 to 12 followed by 1, 2. The counts assume a start
		/// of 4, so another startMonth shifts the first range without changing its length.
		/// </summary>
		public static IEnumerable<int> GetFinanceMonths(this DateTime dt, int startMonth = 4)
		{
			return dt.Month >= 4 ? System.Linq.Enumerable.Range(startMonth, dt.Month - 3) :
			System.Linq.Enumerable.Concat(System.Linq.Enumerable.Range(startMonth, 9), System.Linq.Enumerable.Range(1, dt.Month));
		}
		
		public static IEnumerable<int> GetFinanceMonths(this int month, int startMonth = 4)
		{
			return month >= 4 ? System.Linq.Enumerable.Range(startMonth, month - 3) :
			System.Linq.Enumerable.Concat(System.Linq.Enumerable.Range(startMonth, 9), System.Linq.Enumerable.Range(1, month));
		}

		public static string GetStockMonth(this DateTime dt)
		{
			return "M" + (dt.Month).ToString("00");
		}

		public static string GetBlockedStockMonth(this DateTime dt)
		{
			return "B" + (dt.Month).ToString("00");
		}
		
		/// <summary>
		/// TimeSpan.Days truncates toward zero, so 36 hours gives 1, and a lowerDt later than
		/// higherDt gives a negative result.
		/// </summary>
		public static int DateDiff(this DateTime higherDt, DateTime lowerDt)
		{
			return (int) ((higherDt - lowerDt).Days);
		}

		/// <summary>
		/// Steps one day at a time in the direction of the sign, counting only days that are
		/// neither Sunday nor a listed holiday; for example, Saturday plus 1 lands on Monday. Zero
		/// returns date unchanged, and the time of day is kept. Holidays are matched against
		/// addDate.Date, so holiday entries must carry midnight times to match.
		/// </summary>
		public static DateTime AddBusinessDays(this DateTime date, int workingDays, IEnumerable<DateTime> holidays = null)
		{
			var weekEnd = new[] { DayOfWeek.Sunday };

			if (holidays == null) holidays = new DateTime[0];
			
			var direction = (workingDays >= 0) ? 1 : -1;
			var addDate = date;

			while (workingDays != 0)
			{
				addDate = addDate.AddDays(direction);

				if (weekEnd.Contains(addDate.DayOfWeek) || holidays.Contains(addDate.Date))
				{
					continue;
				}
				workingDays -= direction;
			}

			return addDate;
		}

		/// <summary>
		/// Matches only the date part against the fixed array below; the time of day is ignored.
		/// </summary>
		public static bool IsHoliday(this DateTime date)
		{
			var workingDays = new[] {
				new DateTime(2010, 12, 27),
				new DateTime(2010, 12, 28),
				new DateTime(2011, 01, 03),
				new DateTime(2011, 01, 12),
				new DateTime(2011, 01, 13),
			};

			return workingDays.Contains(date.Date);
		}
		
		/// <summary>
		/// Null or empty input gives null. Input that splits into exactly four tokens on space,
		/// dash, slash or comma drops the first token and passes the rest to culture-dependent
		/// DateTime.Parse; a weekday name before day, month and year is one such case. Otherwise
		/// the five exact formats are tried in order, after slashes are turned into dashes. As a
		/// last resort the original string must match M/d/yyyy hh:mm:ss tt in en-US, or
		/// FormatException is thrown.
		/// </summary>
		public static DateTime? ParseDate(this string date)
		{
			if (string.IsNullOrEmpty(date)) { return null; }
			
			const string invariantDateFormat = "yyyyMMdd";		// "20100904"
			const string britishEnglishFormat = "dd-MM-yyyy";	// "04-09-2010"
			
			string[] dPair = date.Split(new[] { ' ', '-', '/', ',' }, StringSplitOptions.RemoveEmptyEntries);
			if (dPair.Count() == 4)
			{
				var text = string.Format("{0} {1} {2}", dPair[1], dPair[2], dPair[3]);
				return DateTime.Parse(text);
			}
			else
			{
				var acceptableFormats = new[] { invariantDateFormat, britishEnglishFormat,
					"d-MM-yyyy", "dd-M-yyyy", "d-M-yyyy"};

				var parsed = false;
				DateTime result = DateTime.Now;
				var dt = date.Replace('/', '-');
				foreach (var format in acceptableFormats)
				{
					parsed = DateTime.TryParseExact(dt, format, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result);

					if (parsed)
					{
						break;
					}
				}

				if (parsed) { return result; }
				
				CultureInfo provider = new CultureInfo("en-US", true);
				string[] formats = { "M/d/yyyy hh:mm:ss tt" };
				result = DateTime.ParseExact(date, formats, provider, DateTimeStyles.AllowWhiteSpaces);
				return result;
			}			
		}
		
		public static bool IsBetween(this DateTime date, DateTime startDate, DateTime endDate)
		{
			return date >= startDate && date <= endDate;
		}

		/// <summary>
		/// Unlike IsBetween, this widens the range to whole days: from midnight of startDate
		/// through 23:59:59 of endDate.
		/// </summary>
		public static bool IsWithinRange(this DateTime date, DateTime startDate, DateTime endDate)
		{
			return date >= startDate.Date && date <= endDate.EndOfTheDay();
		}		
    }
}
