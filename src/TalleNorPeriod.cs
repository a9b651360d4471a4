/*
 * Names a billing period by year and month, where a negative year stands for all records. Start
 * and ByDate move month borders to AppSettings.BillingDate, and Name and DateDescription build
 * display text from them. Compare orders periods by year*12+month, reversed when the instance was
 * built with SortOrder.DESC.
 */
namespace tallenor
{
	using System;
	using System.Collections;

	public class TalleNorPeriod : IComparer
	{
		private int m_Year;
		private int m_Month;

		private bool m_ShortDescription = true;

		public enum SortOrder
		{
			ASC = 1,
			DESC = -1
		}

		/// <summary>
		/// Multiplier applied to every Compare result: 1 keeps ascending order, -1 reverses it.
		/// </summary>
		private int sortOrder = (int)SortOrder.ASC;

		// Constructor

		public TalleNorPeriod()
		{
		}

		public TalleNorPeriod(int Year, int Month)
				: this()
		{
			this.Year = Year;
			this.Month = Month;
		}

		/// <summary>
		/// Sets only the sort order; Year and Month stay 0, for use as a comparer.
		/// </summary>
		public TalleNorPeriod(SortOrder sortOrder)
		{
			this.sortOrder = (int)sortOrder;
		}

		public string Name
		{
			get
			{

				string s = "";

				if (this.Year < 0)
				{
					s = ResourcesUI.GetResourceString("TalleNorPeriod.All");
				}
				else
				{


					TalleNorPeriod now = ByDate(DateTime.Now);


					// Matching ByDate(DateTime.Now) marks the period holding today as current.
					if (this.Year == now.Year && this.Month == now.Month)
					{
						string cur = ResourcesUI.GetResourceString("TalleNorPeriod.Current");
						if (ShortDescription)
							s = cur;
						else
							s = cur + " (" + DateDescription + ")";
					}
					else
					{
						if (ShortDescription)
							s = ValueFormatter.asMonthYearDate(Month, Year);
						else
							s = ValueFormatter.MonthNameShort(Month) + " (" + DateDescription + ")";
					}

				}


				return s;
			}
		}

		public string DateDescription
		{
			get
			{
				string s = "";

				DateTime start = new DateTime();
				DateTime end = new DateTime();

				try
				{
					start = Start;

					// The end is one month after start, less one day, at 23:59:59: a start of 15
					// March ends 14 April 23:59:59.
					end = start.AddMonths(1);
					end = end.AddDays(-1);
					end = end.AddHours(23);
					end = end.AddMinutes(59);
					end = end.AddSeconds(59);
				}
				catch
				{
				}

				s += ValueFormatter.asDayMonthYearShortShortDate(start.ToFileTimeUtc());
				s += " - ";
				s += ValueFormatter.asDayMonthYearShortShortDate(end.ToFileTimeUtc());

				return s;
			}
		}


		// the period's first day: with billing day 1 the first of the month named, else the billing day of the month before
		public DateTime Start
		{
			get
			{
				int billingDay = AppSettings.BillingDate;

				// With billing day 15 the period named March starts 15 February; a billing day the
				// named month lacks, e.g. 31 for April, makes the DateTime constructor throw.
				DateTime start = new DateTime(this.Year, this.Month, billingDay, 0, 0, 0);

				if (billingDay != 1)
					start = start.AddMonths(-1);

				return start;
			}
		}

		// the period that holds the date: from the billing day on, the one named after the next month
		public static TalleNorPeriod ByDate(DateTime date)
		{
			int billingDay = AppSettings.BillingDate;

			// With billing day 15, 20 March belongs to the April period and 10 March to March,
			// matching the starts computed by Start.
			if (billingDay != 1 && date.Day >= billingDay)
				date = date.AddMonths(1); // switch to next month

			return new TalleNorPeriod(date.Year, date.Month);
		}

		public override string ToString()
		{
			return Name;
		}

		public int Year
		{
			get
			{
				return m_Year;
			}
			set
			{
				m_Year = value;
			}
		}
		public int Month
		{
			get
			{
				return m_Month;
			}
			set
			{
				m_Month = value;
			}
		}

		public void AddMonths(int months)
		{
			// Day 1 keeps any month shift valid: month 12 plus 1 gives month 1 of the next year.
			DateTime dt = new DateTime(Year, Month, 1, 0, 0, 0);
			dt = dt.AddMonths(months);

			Year = dt.Year;
			Month = dt.Month;
		}

		public bool ShortDescription
		{
			get
			{
				return m_ShortDescription;
			}
			set
			{
				m_ShortDescription = value;
			}
		}

		#region IComparer Member

		public int Compare(object obj1, object obj2)
		{
			TalleNorPeriod item1;
			TalleNorPeriod item2;

			item1 = (TalleNorPeriod)obj1;
			item2 = (TalleNorPeriod)obj2;

			// Gives one increasing key, so December of year Y (Y*12+12) sorts before January of
			// Y+1 (Y*12+13).
			int l1 = item1.Year * 12 + item1.Month;
			int l2 = item2.Year * 12 + item2.Month;

			return l1.CompareTo(l2) * sortOrder;
	
		}

		#endregion
	}
}
