namespace tallenor
{
	// an increment of a data connection's billing: an amount of bytes (billing by data) or of seconds (by time)
	public class TalleNorIncrementDataTime
	{
		private long m_Amount = 0;
		private bool m_isByte = true;

		public TalleNorIncrementDataTime(long amount, bool isByte)
		{
			m_Amount = amount;
			m_isByte = isByte;
		}

		public long Amount
		{
			get
			{
				return m_Amount;
			}
		}

		public bool isByte
		{
			get
			{
				return m_isByte;
			}
		}

		/// <summary>
		/// Time is shown in the largest whole unit: 7200 gives 2 hr, 120 gives 2 min, 90 gives 90
		/// sec. 0 is divisible by 3600 and so shows as 0 hr.
		/// </summary>
		public override string ToString()
		{
			if(isByte)
			{
				return ValueFormatter.ByteFormat(Amount, true);
			}
			if(Amount % 3600 == 0)
			{
				return Amount / 3600 + " " + ResourcesUI.GetResourceString("FrmEditDataConnection.txtHr");
			}
			if(Amount % 60 == 0)
			{
				return Amount / 60 + " " + ResourcesUI.GetResourceString("FrmEditDataConnection.txtMin");
			}
			return Amount + " " + ResourcesUI.GetResourceString("FrmEditDataConnection.txtSec");
		}
	}
}
