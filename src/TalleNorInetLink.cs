/*
 * A button that paints its Text in the link color and calls OpenLink on a click, after the usual
 * Click handlers. Subclasses such as the e-mail link replace only OpenLink.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	// a web address shown as a link; a click opens it in the browser
	public class TalleNorInetLink : TalleNorButton
	{
		private string m_InetAdress = "";
		private ContentAlignment m_TextAlign = ContentAlignment.TopLeft;

		public string InetAdress
		{
			set
			{
				m_InetAdress = value;
			}
			get
			{
				return m_InetAdress;
			}
		}

		public ContentAlignment TextAlign
		{
			set
			{
				m_TextAlign = value;
				Invalidate();
			}
			get
			{
				return m_TextAlign;
			}
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			OpenLink();
		}

		protected virtual void OpenLink()
		{
			// The address itself is handed to TalleNorProcess as the thing to run, with no
			// arguments.
			TalleNorProcess.Execute(m_InetAdress, "", true);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(globals.ColorBackground);

			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			// ContentAlignment uses one bit per position, so 0x222 hits any Center and 0x444 any
			// Right; e.g. MiddleRight 0x40 gives Far. Left keeps Near, and the vertical part is
			// ignored.
			int align = (int)m_TextAlign;
			if((align & 0x222) != 0)		// ...Center
				sf.Alignment = StringAlignment.Center;
			else if((align & 0x444) != 0)	// ...Right
				sf.Alignment = StringAlignment.Far;
			Brush brFont = new SolidBrush(Enabled ? globals.ColorHyperLinkText : globals.ColorButtonTextDisabled);
			g.DrawString(Text, Font, brFont, new RectangleF(0, 0, Width, Height), sf);
			brFont.Dispose();
			sf.Dispose();
		}
	}
}
