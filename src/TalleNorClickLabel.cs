/*
 * A text label with an optional bullet image that keeps the button's press, focus and click
 * handling from TalleNorButton. It paints only a bullet and coloured text on a plain background.
 * Its width follows its content: changing Text, Font or ShowBullet remeasures the text and resizes
 * the control.
 */
namespace tallenor
{
	using System.Drawing;
	using System.Windows.Forms;

	public class TalleNorClickLabel : TalleNorButton
	{
		private Brush m_brBkg;

		private bool m_ShowBullet = true;

		private int	lastWidth = 0;
		private int lastHeight = 0;
		private bool lastEnabled = true;
		private bool lastFocused = false;
		private bool lastMousePressed = false;
		private bool lastShowBullet = false;

		private Bitmap OffBmp = null;
		private Graphics OffGraphics = null;

		/// <summary>
		/// The base constructor has already built the button brushes. This call adds only the
		/// background brush, because the private createColors here does not replace the base one.
		/// </summary>
		public TalleNorClickLabel():base()
		{
			createColors();

			Font = new Font("Tahoma", 9, FontStyle.Bold);
			calculateWidth();
		}

		protected override void Dispose(bool disposing) 
		{
			deleteColors();

			base.Dispose(disposing);
		}

		private void createColors()
		{
			m_brBkg = new SolidBrush(globals.ColorBackground);
		}

		private void deleteColors()
		{
			m_brBkg.Dispose();
		}

		public bool ShowBullet 
		{ 
			set
			{ 
				m_ShowBullet = value;
				calculateWidth();
			}
			get
			{
				return m_ShowBullet;
			}
		}

		public override Font Font 
		{ 
			set
			{ 
				base.Font = value;
				calculateWidth();
			} 
			get
			{ 
				return base.Font;
			} 
		}

		public override string Text 
		{ 
			set
			{ 
				base.Text = value;
				calculateWidth();
			} 
			get
			{ 
				return base.Text;
			} 
		}

		/// <summary>
		/// Width is the measured text plus, with a bullet, the bullet width and a 3-pixel gap. A
		/// 10-pixel bullet and 50.7-pixel text give 50 + 13 = 63. Height is left unchanged.
		/// </summary>
		private void calculateWidth()
		{
			int imgWidth = 0;
			if(ShowBullet)
			{
				imgWidth = globals.ListBullet.Width + 3;
			}
			Graphics _g = CreateGraphics();
			SizeF szLabel = _g.MeasureString(this.Text, this.Font);
			_g.Dispose();
			int width = (int) szLabel.Width + imgWidth;
			if(base.Width != width)
			{
				base.Width = width;
			}
			Invalidate();
		}

		private void doPaint(Graphics gg)
		{
			// Backround malen
			gg.FillRectangle(m_brBkg, 0, 0, Width, Height);

			// Font Farbe wählen
			Brush brFont;
			if(Enabled) 
			{
				// Pressed or focused text takes the button's pressed fill colour, which is how the
				// label shows it is selected.
				if(bMousePressed || Focused)
				{
					brFont = m_brButtonFillDown;
				}
				else
				{
					brFont = m_brText;
				}
			}
			else
			{
				brFont = m_brTextDisabled;
			}

			// Bullet malen
			int xText = 0; int yText = 0;
			if(ShowBullet)
			{
				yText = (Height - globals.ListBullet.Height) / 2;
				gg.DrawImage(globals.ListBullet, xText, yText);
				// Text starts after the bullet and the same 3-pixel gap that calculateWidth
				// reserved.
				xText = globals.ListBullet.Width + 3;
			}

			// Text malen
			SizeF szLabel = gg.MeasureString(this.Text, this.Font);
			yText = (int) ((Height - szLabel.Height)/2);
			gg.DrawString(this.Text, this.Font, brFont, xText, yText);

			// Werte für später merken
			lastWidth = Width;
			lastHeight = Height;
			lastEnabled = Enabled;
			lastFocused = Focused;
			lastMousePressed = bMousePressed;
			lastShowBullet = ShowBullet;
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			doPaint(e.Graphics);
		}
	}
}
