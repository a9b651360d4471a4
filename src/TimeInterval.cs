/*
 * Shows a start and an end time picker side by side, both set up alike in the culture's short time
 * pattern, and hands them out as Start and End.
 */
namespace tallenor
{
	using System.Windows.Forms;

	// a time range: the time it starts and the time it ends, side by side
	public class TimeInterval : Control
	{
		private NativeDateTimePicker m_Start = new NativeDateTimePicker();
		private NativeDateTimePicker m_End = new NativeDateTimePicker();

		public TimeInterval()
		{
			foreach(NativeDateTimePicker dtp in new NativeDateTimePicker[] { m_Start, m_End })
			{
				dtp.ShowUpDown = true;
				dtp.Format = 8u;
				dtp.CustomFormat = ValueFormatter.SystemTimeFormatShort;
				dtp.Size = new System.Drawing.Size(70, 22);
				Controls.Add(dtp);
			}
			// Each picker is 70 wide, so End at 77 leaves a 7-pixel gap and the control's width is
			// 77 + 70 = 147.
			m_End.Left = 77;
			Size = new System.Drawing.Size(147, 22);
		}

		public NativeDateTimePicker Start
		{
			get
			{
				return m_Start;
			}
		}

		public NativeDateTimePicker End
		{
			get
			{
				return m_End;
			}
		}
	}
}
