/*
 * Holds a date and time as separate UInt16 fields and converts them to and from a DateTime or a
 * count of seconds since midnight.
 */
using System;

namespace tallenor
{
	public class SystemTime
	{
		public UInt16 Year;
		public UInt16 Month;
		public UInt16 DayOfWeek;
		public UInt16 Day;
		public UInt16 Hour;
		public UInt16 Minute;
		public UInt16 Second;
		public UInt16 Millisecond;

		/// <summary>
		/// DayOfWeek is neither read nor set here; an invalid combination such as Month 0 makes the
		/// getter's DateTime constructor throw.
		/// </summary>
		public DateTime Value
		{
			get
			{
				return new DateTime(this.Year, this.Month, this.Day, this.Hour, this.Minute, this.Second, this.Millisecond);
			}
			set
			{
				this.Year			= (UInt16)value.Year;
				this.Month			= (UInt16)value.Month;
				this.Day			= (UInt16)value.Day;
				this.Hour			= (UInt16)value.Hour;
				this.Minute			= (UInt16)value.Minute;
				this.Second			= (UInt16)value.Second;
				this.Millisecond	= (UInt16)value.Millisecond;
			}
		}

		/// <summary>
		/// Uses only the time fields: 1:02:05 gives 3725. The setter splits 3725 back into 1 h, 2
		/// min and 5 s, zeroes Millisecond and leaves the date fields as they are.
		/// </summary>
		public UInt32 TimeInSeconds
		{
			get
			{
				return (UInt32) Hour * 3600 + (UInt32) Minute * 60 + Second;
			}
			set
			{
				UInt32 timeRemaining = value;

				UInt32 hours = timeRemaining / 3600;
				timeRemaining = timeRemaining - hours * 3600;

				UInt32 minutes = timeRemaining / 60;
				timeRemaining = timeRemaining - minutes * 60;

				UInt32 seconds = timeRemaining;

				this.Hour = (UInt16) hours;
				this.Minute = (UInt16) minutes;
				this.Second = (UInt16) seconds;
				this.Millisecond = 0;
			}
		}

	}
}
