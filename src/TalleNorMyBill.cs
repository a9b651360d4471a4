/*
 * Draws a six-row bill table for one billing period: a header, voice, SMS and data usage rows, the
 * actual total and the estimated total. SetValues copies the period's figures into private fields
 * and invalidates the control. OnPaint then draws everything into an off-screen bitmap the size of
 * the control and copies that bitmap to the screen in one DrawImage call. The bitmap and its
 * Graphics are rebuilt only when the size changes. They are released in Dispose, together with the
 * brushes and pen made in the constructor, and resize repaints are ignored until the first paint
 * has happened.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class TalleNorMyBill : System.Windows.Forms.Control
	{
		/// <summary>
		/// The brushes and pen are created once from globals colors in the constructor and disposed
		/// in Dispose, so they live as long as the control.
		/// </summary>
		private Brush m_brBkg;
		private Brush m_brTextNormal;
		private Pen m_pLines;
		#region Resize Member
		/// <summary>
		/// Set to true by the first OnPaint; until then OnResize does not invalidate, so sizing the
		/// control before it is first shown triggers no repaint.
		/// </summary>
		protected bool normalResize = false;
		#endregion

		// DOUBLE BUFFERING
		private Bitmap OffBmp = null;
		/// <summary>
		/// Off-screen surface: each paint draws here first and then blits the result to the screen,
		/// which together with the empty OnPaintBackground gives flicker-free output.
		/// </summary>
		private Graphics OffGraphics = null;


		// MyBill
		private uint QuantityVoice = 0;
		/// <summary>
		/// Voice, SMS and data each keep five values: count, total, remaining, cost and included
		/// allowance. The included value decides whether the remaining column shows a number or a
		/// dash.
		/// </summary>
		private long TotalVoice = 0;
		private long RemainingVoice = 0;
		private uint CostVoice = 0;

		private long IncludedVoice = 0;

		private uint QuantitySMS = 0;
		private long TotalSMS = 0;
		private long RemainingSMS = 0;
		private uint CostSMS = 0;

		private long IncludedSMS = 0;

		private uint QuantityData = 0;
		private long TotalData = 0;
		private long RemainingData = 0;
		private uint CostData = 0;

		private long IncludedData = 0;

		/// <summary>
		/// The actual and estimated bill totals, shown in the last two rows.
		/// </summary>
		private uint TotalActual = 0;
		private uint TotalEstimated = 0;

		// Public
		public uint fTotalMin
		{
			get
			{
				// Narrows the stored long to uint with an unchecked cast, so only values within
				// the uint range come back unchanged; the other long-backed getters below work the
				// same way.
				return (uint)TotalVoice;
			}
		}

		public uint fRemainingMin
		{
			get
			{
				return (uint)RemainingVoice;
			}
		}
		public uint fRemainingSMS
		{
			get
			{
				return (uint)RemainingSMS;
			}
		}
		public uint fRemainingData
		{
			get
			{
				return (uint)RemainingData;
			}
		}
		public uint fTotalBill
		{
			get
			{
				return TotalActual;
			}
		}
		public uint fEstimatedBill
		{
			get
			{
				return TotalEstimated;
			}
		}
		public uint fIncludedMin
		{
			get
			{
				return (uint)IncludedVoice;
			}
		}
		public uint fIncludedSMS
		{
			get
			{
				return (uint)IncludedSMS;
			}
		}
		public uint fIncludedData
		{
			get
			{
				return (uint)IncludedData;
			}
		}

		// the values of a billing period
		public void SetValues(PeriodRecord period)
		{
			// Fields are copied one by one from the period's display values; nothing is drawn
			// here.
			QuantityVoice = period.quantityVoice;
			TotalVoice = period.displayTotalVoice;
			RemainingVoice = period.displayRemVoice;
			CostVoice = period.costVoice;
			IncludedVoice = period.displayIncVoice;
			QuantitySMS = period.quantitySms;
			TotalSMS = period.displayTotalSms;
			RemainingSMS = period.displayRemSms;
			CostSMS = period.costSms;
			IncludedSMS = period.displayIncSms;
			QuantityData = period.quantityData;
			TotalData = period.displayTotalData;
			RemainingData = period.displayRemData;
			CostData = period.costData;
			IncludedData = period.displayIncData;
			TotalActual = period.costTotal;
			TotalEstimated = period.costEstimated;
			// Invalidate only schedules a repaint, so several SetValues calls in a row lead to one
			// OnPaint that uses the latest values.
			Invalidate();
		}

		// Constructor
		public TalleNorMyBill()
		{
			// The brushes and pen must exist before any paint, so they are created here.
			createColors();
		}

		protected override void Dispose(bool disposing)
		{
			// The pen and brushes are released first, then the off-screen Graphics before the
			// Bitmap it draws into.
			deleteColors();
			if (OffGraphics != null) OffGraphics.Dispose();
			if (OffBmp != null) OffBmp.Dispose();

			base.Dispose(disposing);
		}

		private void createColors()
		{
			m_brBkg = new SolidBrush(globals.ColorTabSecondRow);
			m_brTextNormal = new SolidBrush(globals.ColorAllTypo);
			m_pLines = new Pen(globals.ColorTabLines);
		}
		private void deleteColors()
		{
			m_pLines.Dispose();
			m_brTextNormal.Dispose();
			m_brBkg.Dispose();
		}

		private void doResize()
		{
			Invalidate();
		}


		protected override void OnResize(System.EventArgs e)
		{
			if (normalResize)
				doResize();
		}

		/// <summary>
		/// Left empty because OnPaint covers the whole control from the off-screen bitmap; erasing
		/// first would make the control flicker.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}


		protected override void OnPaint(PaintEventArgs e)
		{
			if (!normalResize)
			{
				normalResize = true;
			}

			// Must come before any drawing: it makes sure OffGraphics exists and matches the
			// current size.
			CreateMemoryBitmap();
			
			// The height is split into six equal rows and the width into five equal columns, with
			// a 4-pixel gap before each column. For example, Width 240 gives colWidth (240 - 20) /
			// 5 = 44, and Height 120 gives rowHeight 20. Integer division drops remainders, so any
			// leftover pixels stay at the right and bottom.
			int rowHeight = this.Height / 6;
			int colSpace = 4;
			int colWidth = (this.Width - (5 * colSpace)) / 5;

			int col1Width = colWidth;
			int col2Width = colWidth;
			int col3Width = colWidth;
			int col4Width = colWidth;
			int col5Width = colWidth;

			SizeF ptSize;
			Font fontB = this.Font;
			// The fonts made here are disposed at the end of OnPaint; the control's own Font is
			// only read.
			Font fontBold = new Font(fontB.Name, fontB.Size, FontStyle.Bold);
			// The height of "Gg" includes both ascenders and descenders, so (rowHeight -
			// textHeight) / 2 centres the text vertically in a row. For example, rowHeight 20 and
			// text height 14 give an offset of 3. Bold and regular text are measured separately
			// because their heights can differ.
			ptSize = OffGraphics.MeasureString("Gg", fontBold);
			int yTextTopBlo = (int)((rowHeight - ptSize.Height) / 2);

			Font fontN = new Font(fontB.Name, fontB.Size, FontStyle.Regular );
			ptSize = OffGraphics.MeasureString("Gg", fontN);
			int yTextTopNor = (int)((rowHeight - ptSize.Height) / 2);

			// Draws the border and then fills one pixel inside it, which also clears the previous
			// frame from the reused bitmap.
			OffGraphics.DrawRectangle(m_pLines, 0, 0, this.Width - 1, this.Height - 1);
			OffGraphics.FillRectangle(m_brBkg, 1, 1, this.Width - 2, this.Height - 2);

			// columns left
			int col1Left = colSpace;
			// Each column starts one gap after the previous column ends. With colWidth 44 the left
			// edges are 4, 52, 100, 148 and 196, so column 5 ends exactly at 240.
			int col2Left = col1Left + col1Width + colSpace;
			int col3Left = col2Left + col2Width + colSpace;
			int col4Left = col3Left + col3Width + colSpace;
			int col5Left = col4Left + col4Width + colSpace;

			// table borders
			int lineTop = 0;
			int tableWidth = this.Width;

			// text top
			int rowTop = 0;

			string cf = AppSettings.CurrencySymbol;
			// The header row uses the bold vertical offset; the usage rows use the regular one.
			rowTop += (lineTop + yTextTopBlo);
			// header
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.ColType"), fontBold, m_brTextNormal, col1Width, col1Left, rowTop);
			DrawStringCenterAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.ColQuantity"), fontBold, m_brTextNormal, col2Width, col2Left, rowTop);
			DrawStringCenterAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.ColTotal"), fontBold, m_brTextNormal, col3Width, col3Left, rowTop);
			DrawStringCenterAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.ColRemaining"), fontBold, m_brTextNormal, col4Width, col4Left, rowTop);
			DrawStringRightAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.ColCost"), fontBold, m_brTextNormal, col1Width, col5Left, rowTop);

			lineTop += rowHeight;
			// A separator line follows the header; the voice, SMS and data rows have no lines
			// between them.
			OffGraphics.DrawLine(m_pLines, 0, lineTop, tableWidth, lineTop);
			rowTop = lineTop + yTextTopNor;

			// voice
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.RowVoice"), fontN, m_brTextNormal, col1Width, col1Left, rowTop);
			DrawStringCenterAlign(OffGraphics, "" + QuantityVoice, fontN, m_brTextNormal, col2Width, col2Left, rowTop);
			DrawStringCenterAlign(OffGraphics, ValueFormatter.DateFormatDurationAsMin(TotalVoice), fontN, m_brTextNormal, col3Width, col3Left, rowTop);
			string deltaVoice;
			// A dash replaces the remaining value when the plan includes no voice allowance (zero
			// or less). The voice total and remaining values are both formatted as minutes.
			if (IncludedVoice > 0)
			{
				deltaVoice = ValueFormatter.DateFormatDurationAsMin(RemainingVoice);

			}
			else
				deltaVoice = "-";

			DrawStringCenterAlign(OffGraphics, deltaVoice, fontN, m_brTextNormal, col4Width, col4Left, rowTop);
			DrawStringRightAlign(OffGraphics, ValueFormatter.CostFormatMyBill(CostVoice) + " " + cf, fontN, m_brTextNormal, col5Width, col5Left, rowTop);

			lineTop += rowHeight;
			rowTop = lineTop + yTextTopNor;


			// sms
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.RowSMS"), fontN, m_brTextNormal, col1Width, col1Left, rowTop);
			DrawStringCenterAlign(OffGraphics, "" + QuantitySMS, fontN, m_brTextNormal, col2Width, col2Left, rowTop);
			// SMS values are plain counts, turned into text by string concatenation.
			DrawStringCenterAlign(OffGraphics, "" + TotalSMS, fontN, m_brTextNormal, col3Width, col3Left, rowTop);

			string deltaSMS;
			if (IncludedSMS > 0)
			{
				deltaSMS = "" + RemainingSMS;
			}
			else
				deltaSMS = "-";

			DrawStringCenterAlign(OffGraphics, deltaSMS, fontN, m_brTextNormal, col4Width, col4Left, rowTop);
			DrawStringRightAlign(OffGraphics, ValueFormatter.CostFormatMyBill(CostSMS) + " " + cf, fontN, m_brTextNormal, col5Width, col5Left, rowTop);

			lineTop += rowHeight;
			rowTop = lineTop + yTextTopNor;

			// 	data
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.RowData"), fontN, m_brTextNormal, col1Width, col1Left, rowTop);
			DrawStringCenterAlign(OffGraphics, "" + QuantityData, fontN, m_brTextNormal, col2Width, col2Left, rowTop);
			// Data volumes go through ByteFormat for both the total and the remaining value.
			DrawStringCenterAlign(OffGraphics, ValueFormatter.ByteFormat(TotalData,false), fontN, m_brTextNormal, col3Width, col3Left, rowTop);
			string deltaData;
			if (IncludedData > 0)
			{
				deltaData = ValueFormatter.ByteFormat(RemainingData, false);
			}
			else
				deltaData = "-";
			DrawStringCenterAlign(OffGraphics, deltaData, fontN, m_brTextNormal, col4Width, col4Left, rowTop);
			DrawStringRightAlign(OffGraphics, ValueFormatter.CostFormatMyBill(CostData) + " " + cf, fontN, m_brTextNormal, col5Width, col5Left, rowTop);

			lineTop += rowHeight;
			// Lines above each total row separate the totals from the usage rows and from each
			// other.
			OffGraphics.DrawLine(m_pLines, 0, lineTop, tableWidth, lineTop);
			rowTop = lineTop + yTextTopBlo;

			// totals
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.RowTotal"), fontBold, m_brTextNormal, col1Width, col1Left, rowTop);
			// The total rows fill only the label column and the cost column.
			DrawStringRightAlign(OffGraphics, ValueFormatter.CostFormatDisplay(TotalActual) + " " + cf, fontBold, m_brTextNormal, col5Width, col5Left, rowTop);

			lineTop += rowHeight;
			OffGraphics.DrawLine(m_pLines, 0, lineTop, tableWidth, lineTop);
			rowTop = lineTop + yTextTopBlo;

			// estimated totals
			DrawStringLeftAlign(OffGraphics, ResourcesUI.GetResourceString("TalleNorMyBill.RowTotalEst"), fontBold, m_brTextNormal, col1Width, col1Left, rowTop);
			DrawStringRightAlign(OffGraphics, ValueFormatter.CostFormatDisplay(TotalEstimated) + " " + cf, fontBold, m_brTextNormal, col5Width, col5Left, rowTop);


			// The finished frame reaches the screen only here, in a single copy.
			e.Graphics.DrawImage(OffBmp, 0, 0);
			fontBold.Dispose();
			fontN.Dispose();

		}


		private void CreateMemoryBitmap()
		{
			// Rebuilt on the first paint and whenever Width or Height has changed; otherwise the
			// same bitmap is reused. A zero width or height makes the Bitmap constructor throw.
			if (this.OffBmp == null || this.OffBmp.Width != this.Width || this.OffBmp.Height != this.Height)
			{
				if (this.OffGraphics != null) this.OffGraphics.Dispose();
				if (this.OffBmp != null) this.OffBmp.Dispose();
				this.OffBmp = new Bitmap(this.Width, this.Height);
				this.OffGraphics = Graphics.FromImage(OffBmp);
			}
		}

		/// <summary>
		/// Left-aligned text starts at xl, and nothing limits it to the column width.
		/// </summary>
		private void DrawStringLeftAlign(Graphics g, string text,
										 Font ft, Brush br, int w, int xl, int y)
		{
			g.DrawString(text, ft, br, xl, y);
		}

		/// <summary>
		/// Measures the text and places it so that it ends at the column's right edge, one pixel
		/// further right. For example, xl 196, w 44 and text 30 wide give x0 210, and the text is
		/// drawn at 211.
		/// </summary>
		private void DrawStringRightAlign(Graphics g, string text,
										  Font ft, Brush br, int w, int xl, int y)
		{
			SizeF tSize = g.MeasureString(text, ft);
			int x0 = xl + w - (int)tSize.Width;
			g.DrawString(text, ft, br, x0 + 1, y);
		}

		/// <summary>
		/// Centres the text by offsetting it by half the spare width. For example, xl 52, w 44 and
		/// text 20 wide give 52 + 12 = 64. Text wider than the column gets a negative offset and
		/// spills out on both sides.
		/// </summary>
		private void DrawStringCenterAlign(Graphics g, string text,
										   Font ft, Brush br, int w, int xl, int y)
		{
			SizeF tSize = g.MeasureString(text, ft);
			int x0 = xl + (int)((w - tSize.Width) / 2.0F);
			g.DrawString(text, ft, br, x0, y);
		}
	}
}
