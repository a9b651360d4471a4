namespace tallenor
{
	using System;
	using System.Windows.Forms;

	// the date/time picker; Format takes the picker's format numbers (2 short date, 8 custom: the time with CustomFormat)
	public class NativeDateTimePicker : DateTimePicker
	{
		public new uint Format
		{
			set
			{
				base.Format = (DateTimePickerFormat)value;
			}
		}

		public void Create()
		{
			CreateControl();
		}

		// the wall-clock date and time as shown, of no zone (ToFileTimeUtc keeps it unshifted)
		public new DateTime Value
		{
			get
			{
				return DateTime.SpecifyKind(base.Value, DateTimeKind.Unspecified);
			}
			set
			{
				base.Value = value;
			}
		}

		// the time as seconds after midnight
		public uint TimeInSeconds
		{
			get
			{
				// Fractions of a second are dropped, so 13:05:30.7 gives 47130.
				return (uint)base.Value.TimeOfDay.TotalSeconds;
			}
			set
			{
				// Counts from midnight of the shown date; 86400 or more rolls into a later day.
				base.Value = base.Value.Date.AddSeconds(value);
			}
		}
	}
}
