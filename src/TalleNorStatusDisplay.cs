namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	// the status display of the main screen: profile, location and the values of the current billing period
	// (StatusDisplayType 0: the bill and its estimate, 1: the included minutes and SMS left), with a bar of the
	// bill up to StatusDisplayBarMaxTotal where StatusDisplayBar is set; its Text holds the two lines it shows.
	// It never takes the focus
	public class TalleNorStatusDisplay : Control
	{
		private float m_Bar = -1;

		public TalleNorStatusDisplay()
		{
			SetStyle(ControlStyles.Selectable, false);
			TabStop = false;
			Font = new Font("Tahoma", 8, FontStyle.Regular);
		}

		// reads the stored values (the period calculated when there are none), then paints them
		public override void Refresh()
		{
			TalleNorPeriod per = TalleNorPeriod.ByDate(DateTime.Now);
			PeriodRecord pr = DbConn.readPeriod(per, false);
			string cf = " " + AppSettings.CurrencySymbol;

			string line1 = AppSettings.CurrentProfileName + " - " + AppSettings.CurrentLocatioName + "\n";
			if (AppSettings.StatusDisplayType == 1)
				Text = line1 + String.Format(ResourcesUI.GetResourceString("TalleNorStatusDisplay.Remaining"), per.Name,
										ValueFormatter.DateFormatDurationAsMin(pr.displayRemVoice), pr.displayRemSms);
			else
				Text = line1 + String.Format(ResourcesUI.GetResourceString("TalleNorStatusDisplay.Costs"), per.Name,
										ValueFormatter.CostFormatDisplay(pr.costTotal) + cf, ValueFormatter.CostFormatDisplay(pr.costEstimated) + cf);
			m_Bar = -1;
			// The total is divided by CurrencyDecimalsFaktor and then by the limit, and the result
			// is capped at 1 so the fill never passes the frame. -1 hides the bar.
			if (AppSettings.StatusDisplayBar != 0 && AppSettings.StatusDisplayBarMaxTotal > 0)
				m_Bar = Math.Min(1, pr.costTotal / AppSettings.CurrencyDecimalsFaktor / AppSettings.StatusDisplayBarMaxTotal);
			base.Refresh();
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			Brush brBkg = new SolidBrush(globals.ColorTabSecondRow);
			Brush brText = new SolidBrush(globals.ColorAllTypo);
			Brush brBar = new SolidBrush(globals.ColorBarData);
			Pen pLines = new Pen(globals.ColorTabLines);
			Font fontBold = new Font(Font.Name, Font.Size, FontStyle.Bold);

			g.Clear(globals.ColorBackground);
			g.FillRectangle(brBkg, 0, 0, Width, Height);
			g.DrawImage(globals.StatusCornerUL, 0, 0);
			g.DrawImage(globals.StatusCornerUR, Width - globals.StatusCornerUR.Width, 0);
			g.DrawImage(globals.StatusCornerLL, 0, Height - globals.StatusCornerLL.Height);
			g.DrawImage(globals.StatusCornerLR, Width - globals.StatusCornerLR.Width, Height - globals.StatusCornerLR.Height);
			// The first line is drawn bold and the last in the normal font, each in its own
			// 14-pixel row. A Text without '\n' shows the same line twice.
			string[] lines = Text.Split('\n');
			g.DrawString(lines[0], fontBold, brText, new RectangleF(4, 2, Width - 8, 14));
			g.DrawString(lines[lines.Length - 1], Font, brText, new RectangleF(4, 16, Width - 8, 14));
			if (m_Bar >= 0)
			{
				// The fill scales the width Width - 9 by the fraction, and a frame of the full
				// width is drawn over it.
				g.FillRectangle(brBar, 4, Height - 8, (Width - 9) * m_Bar, 5);
				g.DrawRectangle(pLines, 4, Height - 8, Width - 9, 5);
			}

			fontBold.Dispose();
			pLines.Dispose();
			brBar.Dispose();
			brText.Dispose();
			brBkg.Dispose();
		}
	}
}
