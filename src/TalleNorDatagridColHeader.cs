/*
 * Draws one grid column header: the background, a sort arrow at the right edge when SortOrder is 1
 * or 2, and the title in the remaining width, centred vertically. The two brushes follow
 * BackColor: its setter disposes them and creates new ones, and Dispose frees them. Setting
 * SortOrder repaints the header.
 */
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	// column header of TalleNorDataGrid: title and, when sorted, the sort arrow (1 = ascending, 2 = descending)
	public class TalleNorDatagridColHeader : Control
	{
		private Brush m_brBackground;
		private Brush m_brText;

		private int m_CellWidth = 0;
		private int m_ColIdx = -1;
		private bool m_SortEnabled = true;
		private int m_SortOrder = 0;

		public TalleNorDatagridColHeader()
		{
			Font = new Font("Tahoma", 8, FontStyle.Bold);
			createColors();
		}

		protected override void Dispose(bool disposing)
		{
			deleteColors();
			base.Dispose (disposing);
		}

		private void createColors()
		{
			m_brBackground = new SolidBrush(BackColor);
			m_brText = new SolidBrush(globals.ColorTabNormalText);
		}

		private void deleteColors()
		{
			m_brText.Dispose();
			m_brBackground.Dispose();
		}

		public override Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				base.BackColor = value;
				// The old brushes are disposed before new ones are made from the new color.
				deleteColors();
				createColors();
			}
		}

		public int CellWidth
		{
			get { return m_CellWidth; }
			set { m_CellWidth = value; }
		}

		public int ColIdx
		{
			get { return m_ColIdx; }
			set { m_ColIdx = value; }
		}

		public bool SortEnabled
		{
			get { return m_SortEnabled; }
			set { m_SortEnabled = value; }
		}

		public int SortOrder
		{
			get { return m_SortOrder; }
			set
			{
				m_SortOrder = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Left empty because OnPaint fills the whole control itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.FillRectangle(m_brBackground, 0, 0, Width, Height);

			Bitmap arrow = null;
			if (m_SortOrder == (int)SortDirection.ascending)
				arrow = globals.SortArrowUp;
			else if (m_SortOrder == (int)SortDirection.descending)
				arrow = globals.SortArrowDown;

			// With a width of 100 and an arrow 9 pixels wide, the title gets 100 − 2 − 11 = 87
			// pixels.
			int textWidth = Width - 2;
			if (arrow != null)
			{
				textWidth -= arrow.Width + 2;
				g.DrawImage(arrow, Width - arrow.Width - 2, (Height - arrow.Height) / 2);
			}
			SizeF size = g.MeasureString(Text, Font);
			g.DrawString(Text, Font, m_brText, new RectangleF(2, (Height - size.Height) / 2, textWidth, size.Height));
		}
	}
}
