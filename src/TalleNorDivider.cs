using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	// simple line in any color
	public class TalleNorDivider : Control
	{
		private Brush m_brBackground;

		public TalleNorDivider()
		{
			// initialize stuff
			BackColor=globals.ColorTabLines;
			//
			createColors();
		}

		protected override void Dispose(bool disposing)
		{
			deleteColors();
			base.Dispose (disposing);
		}

		private void createColors()
		{
			// create gdi objects (freeing the ones before)
			deleteColors();
			m_brBackground=new SolidBrush(BackColor);
		}

		private void deleteColors()
		{
			// free gdi objects
			if (m_brBackground != null) m_brBackground.Dispose();
		}

		public override System.Drawing.Color BackColor
		{
			get
			{
				return base.BackColor;
			}
			set
			{
				// The constructor's BackColor assignment already builds a brush through this
				// setter, and createColors in the constructor replaces it.
				base.BackColor = value;
				// reconstruct Brush objects
				deleteColors();
				createColors();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// simple fill is enough
			Graphics g=e.Graphics;
			// The whole control is filled here, which is why OnPaintBackground draws nothing.
			g.FillRectangle(m_brBackground,0,0,Width,Height);
		}
	}
}
