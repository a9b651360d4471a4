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

		private void CreateMemoryBitmap()
		{
			if ((OffBmp == null) ||
				(OffBmp.Width != Width) ||
				(OffBmp.Height != Height)) 
			{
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
