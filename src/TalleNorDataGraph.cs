/*
 * Draws a stacked bar chart of the log records in a TalleNorDataTable's current view, one bar for
 * each day of the billing period chosen by Year and Month. Each paint counts records per day and
 * kind and scales the bars to the busiest day. It draws into an off-screen bitmap, which is then
 * copied to the screen in one step. Resizes are ignored until the first paint has run.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class TalleNorDataGraph : Control
	{
		private Brush m_brBkg;
		private Brush m_brTextNormal;
		private Brush m_brBarIn;
		private Brush m_brBarOut;
		private Brush m_brBarMiss;
		private Brush m_brBarAll;
		private Brush m_brBarData;
		private Pen	  m_pLines;

		protected bool normalResize = false;

		private Bitmap OffBmp = null;
		private Graphics OffGraphics = null;

		private TalleNorDataTable m_CurrentDataTable = null;
		public TalleNorDataTable CurrentDataTable
		{
			set
			{
				m_CurrentDataTable = value;
			}
			get
			{
				return m_CurrentDataTable;
			}
		}

		/// <summary>
		/// Counts rows in DefaultView, so any filter on the view also limits the graph; it is 0
		/// when no table is set.
		/// </summary>
		public int RowCount
		{
			get
			{
				if(m_CurrentDataTable != null)
				{
					return m_CurrentDataTable.DefaultView.Count;
				}
				return 0;
			}
		}

		private int m_BillingDate = 1;
		public int BillingDate
		{
			set
			{
				m_BillingDate = value;
			}
			get
			{
				return m_BillingDate;
			}
		}

		private int m_Year = 2006;
		public int Year
		{
			set
			{
				m_Year = value;
			}
			get
			{
				return m_Year;
			}
		}

		private int m_Month = 6;
		public int Month
		{
			set
			{
				m_Month = value;
			}
			get
			{
				return m_Month;
			}
		}
		
		public TalleNorDataGraph() : base()
		{
			createColors();
		}

		protected override void Dispose(bool disposing) 
		{
			deleteColors();
			if(OffGraphics != null) OffGraphics.Dispose();
			if(OffBmp != null) OffBmp.Dispose();
			
			base.Dispose(disposing);
		}

		private void createColors()
		{
			m_brBkg = new SolidBrush(globals.ColorTabSecondRow);
			m_brTextNormal = new SolidBrush(globals.ColorAllTypo);
			m_brBarIn = new SolidBrush(globals.ColorBarIn);
			m_brBarOut = new SolidBrush(globals.ColorBarOut);
			m_brBarMiss = new SolidBrush(globals.ColorAllTypo);
			m_brBarAll = new SolidBrush(globals.ColorBarAll);
			m_brBarData = new SolidBrush(globals.ColorBarData);
			m_pLines = new Pen(globals.ColorAllTypo);
		}

		private void deleteColors()
		{
			m_pLines.Dispose();
			m_brBarData.Dispose();
			m_brBarAll.Dispose();
			m_brBarMiss.Dispose();
			m_brBarOut.Dispose();
			m_brBarIn.Dispose();
			m_brTextNormal.Dispose();
			m_brBkg.Dispose();
		}

		private void doResize()
		{
			Invalidate();
		}

		protected override void OnResize(EventArgs e)
		{
			if(normalResize)
			{
				doResize();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		// one bar a day of the billing period: the records of the table's view, stacked by kind
		protected override void OnPaint(PaintEventArgs e)
		{
			if(!normalResize)
			{
				doResize();
				normalResize = true;
			}
			CreateMemoryBitmap();
			OffGraphics.FillRectangle(m_brBkg, 0, 0, Width, Height);

			// the billing period shown (of the "All" period: the current one)
			DateTime start = ((Year < 0) ? TalleNorPeriod.ByDate(DateTime.Now) : new TalleNorPeriod(Year, Month)).Start;
			// The period length comes from its start, so a start of 15 June gives 15 July minus 15
			// June, which is 30 days.
			int days = (start.AddMonths(1) - start).Days;

			// count the records of each day and kind (in, out, missed, data)
			int[,] count = new int[days, 4];
			// Starts at 1 so the scaling never divides by zero on an empty period, and ends as the
			// highest stacked total of any day.
			int max = 1;
			for(int i = 0; i < RowCount; i++)
			{
				System.Data.DataRowView drv = m_CurrentDataTable.DefaultView[i];
				// DATETIME holds a UTC file time. Records before the start or after the last day
				// are skipped.
				int day = (DateTime.FromFileTimeUtc((long)drv["DATETIME"]) - start).Days;
				if(day < 0 || day >= days)
					continue;
				int kind;
				// Data records count as data even if missed. Otherwise a missed record counts as
				// missed whatever its direction, and anything not incoming counts as outgoing.
				if((uint)drv["TYPE"] == (uint)LogRecordType.logRecordData)
					kind = 3;
				else if((bool)drv["MISSED"])
					kind = 2;
				else if((uint)drv["DIRECTION"] == (uint)LogDirectionType.directionIn)
					kind = 0;
				else
					kind = 1;
				count[day, kind]++;
				max = Math.Max(max, count[day, 0] + count[day, 1] + count[day, 2] + count[day, 3]);
			}

			Font ft = new Font("Tahoma", 7, FontStyle.Regular);
			int left = 18;
			int bottom = Height - 14;
			// An 18-pixel left margin holds the maximum label, and 14 pixels at the bottom hold
			// the day numbers. With Width 240 and 30 days each bar gets 220 / 30 ≈ 7.33 pixels, so
			// bar 3 starts at 18 + 22 = 40.
			float barWidth = (float)(Width - left - 2) / days;
			Brush[] brKind = new Brush[] { m_brBarIn, m_brBarOut, m_brBarMiss, m_brBarData };
			for(int d = 0; d < days; d++)
			{
				int x = left + (int)(d * barWidth);
				int y = bottom;
				for(int k = 0; k < 4; k++)
				{
					// Segments stack upward in the order in, out, missed, data, each scaled
					// against max by integer division. With Height 126 the room is 112 − 12 = 100,
					// so 2 records out of a max of 8 give 25 pixels.
					int h = count[d, k] * (bottom - 12) / max;
					y -= h;
					OffGraphics.FillRectangle(brKind[k], x, y, Math.Max(1, (int)barWidth - 1), h);
				}
				// Every seventh day, starting with the first, gets its day-of-month number under
				// the bar.
				if(d % 7 == 0)
					DrawStringLeftAlign(OffGraphics, "" + start.AddDays(d).Day, ft, m_brTextNormal, (int)barWidth, x, bottom + 1);
			}
			OffGraphics.DrawLine(m_pLines, left - 1, 4, left - 1, bottom);
			OffGraphics.DrawLine(m_pLines, left - 1, bottom, Width - 1, bottom);
			// The maximum count is right-aligned in the 15 pixels left of the axis.
			DrawStringRightAlign(OffGraphics, "" + max, ft, m_brTextNormal, left - 3, 0, 2);
			ft.Dispose();

			e.Graphics.DrawImage(OffBmp, 0, 0);
		}

		private void CreateMemoryBitmap()
		{
			// Rebuilt only when the control size differs from the bitmap; the old bitmap and its
			// Graphics are released first.
			if ((OffBmp == null) ||
				(OffBmp.Width != Width) ||
				(OffBmp.Height != Height)) 
			{
				if(OffGraphics != null) OffGraphics.Dispose();
				if(OffBmp != null) OffBmp.Dispose();
				OffBmp = new Bitmap(Width, Height);
				OffGraphics = Graphics.FromImage(OffBmp);
			}
		}

		private void DrawStringLeftAlign(Graphics g, String text, Font ft, Brush br, int w, int xl, int y)
		{		
			g.DrawString(text, ft, br, xl, y);
		}

		private void DrawStringRightAlign(Graphics g, String text, Font ft, Brush br, int w, int xl, int y)
		{
			SizeF m = g.MeasureString(text, ft);
			int x = xl + w - (int)(m.Width);
			g.DrawString(text, ft, br, (x)+1, y);
		}

		private void DrawStringCenterAlign(Graphics g, String text, Font ft, Brush br, int w, int xl, int y)
		{
			SizeF m = g.MeasureString(text, ft);
			int x = xl + (int)((w-m.Width)/2);
			g.DrawString(text, ft, br, x, y);
		}
	}
}
