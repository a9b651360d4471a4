/*
 * Holds a date and time as six separate integers, each read and written through its own Get/Set
 * pair. It also defines TallenorDateTimeType, the six-field struct the call log hands to the
 * database layer as a start point. GetDateTimeType packs the current fields into that struct.
 */
using System.Xml.Serialization;

namespace tallenor
{
	/// <summary>
	/// Zusammenfassung für TallenorDateTime.
	/// </summary>
	public class TallenorDateTime
	{
		#region constants
		// time constants
		public int firstYear=1970;
		/// <summary>
		/// Counts the years from firstYear through lastYear inclusive: 2097 - 1970 + 1 = 128.
		/// </summary>
		public int numberOfYears=128;
		public int lastYear=2097;
		// recurrent time bases
		public int secondsInSeconds=1;
		public int minutesInSeconds=60;
		public int hoursInMinutes=60;
		public int hoursInSeconds=3600;//60*60;
		public int hoursPerDay=24;
		public int daysInSeconds=86400;//60*60*24;
		public int daysInWeek=7;
		public int daysInYear=365;
		public int daysInLeapYear=366;
		public int daysInFourYears=1461; // 365*4+1
		public int monthsInYear=12;

		// days before each month
		public static readonly int[] daysInPrevMonths=new int[]{0,31,59,90,120,151,181,212,243,273,304,334};
        
            // Datatype which incorporates all information stored in one DB entry
        public struct TallenorDateTimeType
        {
            /// <summary>
            /// ReadDatabaseTable sets year to -1 and leaves every other field 0 for the period of
            /// all records.
            /// </summary>
            public int year;
            public int month;
            public int day;
            public int hour;
            public int minute;
            public int second;
        }
        public struct TallenorDateType
        {
            private int year;
            private int month;
            private int day;
        }
        public struct TallenorTimeType
        {
            private int hour;
            private int minute;
            private int second;
        }
		/// <summary>
		/// Scratch copy refilled on each GetDateTimeType call.
		/// </summary>
		private TallenorDateTimeType cdtt;
		// type holding the complete dt without
		// any wanted day/month specs
		public TallenorDateType date;
		private long seconds;
		private int timezone;

		/// <summary>
		/// Set only through the setters below, which store any value without range checks, so
		/// SetMonth(13) keeps 13.
		/// </summary>
		private int year;
		private int month;
		private int day;
		private int hour;
		private int minute;
		private int second;
		private void DatetimeToSeconds()
		{
		}
		private void SecondsToDatetime()
		{
		}

		public static int DaysInMonth(int month, int year)
		{
			return 1;
		}
		#endregion
		#region complex mutators
		public virtual void Externalize()
		{
		}

		public virtual void Internalize()
		{
		}
		#endregion
		#region simple mutators
		public virtual void SetNow()
		{
		}
		#endregion
		#region primitive accessors
		public long GetDatetime()
		{
			return 1;
		}
		public void SetDatetime(long seconds)
		{
		}

		public int GetTimezone()
		{
			return 1;
		}
		public void SetTimezone(int tz)
		{
		}

		public TallenorDateTimeType GetDateTimeType()
		{
			cdtt.day=day;
			cdtt.month=month;
			cdtt.year=year;
			cdtt.hour=hour;
			cdtt.minute=minute;
			cdtt.second=second;
			// Being a struct, the result is returned as a copy; changing it alters neither cdtt
			// nor the fields.
			return cdtt;
		}

		// operations on date
		public TallenorDateType GetDate()
		{
			// Returns a copy of the public date field, since TallenorDateType is a struct.
			return date;
		}
		public void SetDate(TallenorDateType date)
		{
		}
		
		// operations on time
		public void GetTime()
		{
		}
		public void SetTime(TallenorTimeType time)
		{
		}
		#endregion
		#region individual accessors
		// year
		public int GetYear()
		{
			return year;
		}

		public void SetYear(int y)
		{
			year=y;
		}

		// month
		public int GetMonth()
		{
			return month;
		}

		public void SetMonth(int m)
		{
			month=m;
		}

		// day
		public int GetDay()
		{
			return day;
		}

		public void SetDay(int d)
		{
			day=d;
		}

		// hour
		public int GetHour()
		{
			return hour;
		}

		public void SetHour(int h)
		{
			hour=h;
		}

		// minute
		public int GetMinute()
		{
			return minute;
		}

		public void SetMinute(int m)
		{
			minute=m;
		}

		// second
		public int GetSecond()
		{
			return second;
		}

		public void SetSecond(int s)
		{
			second=s;
		}
		#endregion
	}
}
