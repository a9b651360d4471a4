using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace tallenor
{
	/// <summary>
	/// Turns stored values into the texts the screens show, and user input back into values, in the current culture.
	/// Money is an integer in currency units * 10^AppSettings.CurrencyDecimals; durations are seconds; data amounts
	/// are bytes. Dates are FILETIME longs of the wall-clock time, as the program makes them with ToFileTimeUtc() of a
	/// DateTime (TalleNorPeriod, the holiday form): they are read back with DateTime.FromFileTimeUtc, without a shift.
	/// </summary>
	public class ValueFormatter
	{
		public enum format_enum
		{
			FORMAT_EMPTY
		}

		#region culture

		public static char DecimalSeparator
		{
			// Only the first character of the separator is returned.
			get { return NumberFormatInfo.CurrentInfo.NumberDecimalSeparator[0]; }
		}

		public static string SystemTimeSeparator
		{
			get { return DateTimeFormatInfo.CurrentInfo.TimeSeparator; }
		}

		public static string SystemTimeFormatShort
		{
			get { return DateTimeFormatInfo.CurrentInfo.ShortTimePattern; }
		}

		#endregion

		#region user input (what cannot be read gives 0)

		public static ushort ParseStringToUshort(string s)
		{
			ushort v;
			// A failed parse leaves v at 0, so null, empty, negative or above 65535 all give 0.
			ushort.TryParse(s, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out v);
			return v;
		}

		public static uint ParseStringToUint(string s)
		{
			uint v;
			uint.TryParse(s, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out v);
			return v;
		}

		public static int ParseStringToInt(string s)
		{
			int v;
			int.TryParse(s, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out v);
			return v;
		}

		public static float ParseStringToFloat(string s)
		{
			// NumberStyles.Float takes no group separators: in en-US, "1,000.5" gives 0.
			float v;
			float.TryParse(s, NumberStyles.Float, NumberFormatInfo.CurrentInfo, out v);
			return v;
		}

		#endregion

		#region money

		/// <summary>
		/// a tariff value with all its decimals, for editing
		/// </summary>
		public static string CostFormatTariff(uint value)
		{
			// With CurrencyDecimalsFaktor 1000 and CurrencyDecimals 3, 12345 gives "12.345" in
			// en-US.
			return (value / (decimal)AppSettings.CurrencyDecimalsFaktor).ToString("F" + AppSettings.CurrencyDecimals, NumberFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// the value of an edited tariff text (inverse of CostFormatTariff)
		/// </summary>
		public static uint CostFormatTariffToValue(string s)
		{
			decimal v;
			// AllowDecimalPoint takes no sign, group separator or surrounding white space; such
			// text gives 0.
			decimal.TryParse(s, NumberStyles.AllowDecimalPoint, NumberFormatInfo.CurrentInfo, out v);
			// Rounds to whole stored units: with factor 1000, "1.2345" becomes 1234.5, then 1235.
			v = Math.Round(v * (decimal)AppSettings.CurrencyDecimalsFaktor, MidpointRounding.AwayFromZero);
			// A value above uint.MaxValue gives 0, the same as unreadable text.
			return v <= uint.MaxValue ? (uint)v : 0;
		}

		/// <summary>
		/// a cost with the display decimals
		/// </summary>
		public static string CostFormatDisplay(uint value)
		{
			return CostFormatDisplay(value, 0, null, format_enum.FORMAT_EMPTY);
		}

		/// <summary>
		/// a cost with the display decimals, after the currency symbol if one is given, right-aligned in width characters
		/// </summary>
		public static string CostFormatDisplay(long value, int width, string currencySymbol, format_enum format)
		{
			// Negative values keep their sign: with factor 1000 and two display decimals, -1500
			// gives "-1.50".
			string s = (value / (decimal)AppSettings.CurrencyDecimalsFaktor).ToString("F" + AppSettings.CurrencyDecimalsDisplay, NumberFormatInfo.CurrentInfo);
			if (currencySymbol != null)
				s = currencySymbol + " " + s;
			// A text longer than width is returned whole, never cut.
			return s.PadLeft(width);
		}

		public static string CostFormatMyBill(uint value)
		{
			return CostFormatDisplay(value);
		}

		#endregion

		#region amounts and durations

		/// <summary>
		/// bytes as B, KB or MB (1 KB = 1024 B), KB and MB with one decimal, none in the short form
		/// </summary>
		public static string ByteFormat(long bytes, bool shortFormat)
		{
			if (bytes < 1024)
				return bytes + " B";
			if (bytes < 1024 * 1024)
				return Truncated(bytes, 1024, shortFormat) + " KB";
			return Truncated(bytes, 1024 * 1024, shortFormat) + " MB";
		}

		private static string Truncated(long bytes, long unit, bool noDecimal)
		{
			if (noDecimal)
				return "" + bytes / unit;
			// Truncates to tenths rather than rounding: 2047 B gives 20470 / 1024 = 19, so "1.9"
			// KB.
			return (bytes * 10 / unit / 10m).ToString("F1", NumberFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// seconds as minutes and seconds (m:ss), however many minutes
		/// </summary>
		public static string DateFormatDurationAsMin(long seconds)
		{
			long s = Math.Abs(seconds);
			// Sign and magnitude are kept apart because % keeps the sign: -75 would otherwise give
			// -1 and -15, but here it gives "-1:15".
			return (seconds < 0 ? "-" : "") + s / 60 + SystemTimeSeparator + (s % 60).ToString("00");
		}

		/// <summary>
		/// seconds as h:mm:ss
		/// </summary>
		public static string DateFormatDurationLong(uint seconds)
		{
			// Hours do not wrap at 24: 90061 gives "25:01:01".
			return seconds / 3600 + SystemTimeSeparator + (seconds / 60 % 60).ToString("00") + SystemTimeSeparator + (seconds % 60).ToString("00");
		}

		/// <summary>
		/// seconds as m:ss, as h:mm:ss from one hour on
		/// </summary>
		public static string DateFormatDurationShortCullWhenPossible(ulong seconds)
		{
			// 3599 gives "59:59", 3600 gives "1:00:00".
			if (seconds < 3600)
				return seconds / 60 + SystemTimeSeparator + (seconds % 60).ToString("00");
			return DateFormatDurationLong((uint)seconds);
		}

		#endregion

		#region dates

		/// <summary>
		/// the time if the date is today, else day and month
		/// </summary>
		public static string asDateOrHour(long fileTime)
		{
			DateTime d = DateTime.FromFileTimeUtc(fileTime);
			// DateTime equality compares ticks only, so the UTC kind from FromFileTimeUtc does not
			// stop a match with the local date.
			if (d.Date == DateTime.Now.Date)
				return d.ToString(SystemTimeFormatShort);
			// Drops the year together with its separators: "M/d/yyyy" becomes "M/d", and
			// "yyyy-MM-dd" becomes "MM-dd".
			return d.ToString(Regex.Replace(DateTimeFormatInfo.CurrentInfo.ShortDatePattern, "[^dM]*y+[^dM]*", ""));
		}

		public static string asFullDate(long fileTime)
		{
			return DateTime.FromFileTimeUtc(fileTime).ToString("G");
		}

		/// <summary>
		/// the long date without the weekday
		/// </summary>
		public static string asMonthnameDayYear(long fileTime)
		{
			// Drops the weekday and everything up to the next d, M or y: "dddd, MMMM d, yyyy"
			// becomes "MMMM d, yyyy".
			return DateTime.FromFileTimeUtc(fileTime).ToString(Regex.Replace(DateTimeFormatInfo.CurrentInfo.LongDatePattern, "d{4}[^dMy]*", ""));
		}

		/// <summary>
		/// the short date with a two-digit year
		/// </summary>
		public static string asDayMonthYearShortShortDate(long fileTime)
		{
			return DateTime.FromFileTimeUtc(fileTime).ToString(DateTimeFormatInfo.CurrentInfo.ShortDatePattern.Replace("yyyy", "yy"));
		}

		public static string asMonthYearDate(int month, int year)
		{
			// Throws ArgumentOutOfRangeException for a month outside 1..12.
			return new DateTime(year, month, 1).ToString(DateTimeFormatInfo.CurrentInfo.YearMonthPattern.Replace("MMMM", "MMM"));
		}

		/// <summary>
		/// yyyyMMdd, for file names
		/// </summary>
		public static string asYearMonthDay(DateTime date)
		{
			// The invariant culture keeps the Gregorian calendar, so names sort by date whatever
			// the user's culture.
			return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
		}

		public static string MonthNameShort(int month)
		{
			return DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(month);
		}

		public static string MonthFullShort(int month)
		{
			return DateTimeFormatInfo.CurrentInfo.GetMonthName(month);
		}

		public static string DayNameFull(DayOfWeek day)
		{
			return DateTimeFormatInfo.CurrentInfo.GetDayName(day);
		}

		#endregion

		#region weekdays

		/// <summary>
		/// the stored weekday numbers (WEEKENDSTARTDAY, WEEKENDENDDAY) count as DayOfWeek: 0 = Sunday ... 6 = Saturday
		/// </summary>
		public static DayOfWeek TalleNorWeekDayToWeekDay(uint day)
		{
			// The cast checks nothing: 7 or more gives a DayOfWeek with no name.
			return (DayOfWeek)day;
		}

		public static uint WeekDayToTalleNorWeekDay(DayOfWeek day)
		{
			return (uint)day;
		}

		#endregion
	}
}
