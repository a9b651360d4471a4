using System;
using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
	public class AutoSizeLabel : Label
	{
		private bool m_AutoHeight = false;

		public AutoSizeLabel()
		{
			this.Font=new Font("Tahoma", 9, FontStyle.Regular);
		}

		// the label grows or shrinks its height to the text wrapped at its width
		public bool AutoHeight
		{
			set
			{
				m_AutoHeight=value;
				calculateHeight();
			}
			get
			{
				return m_AutoHeight;
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			calculateHeight();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			calculateHeight();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			calculateHeight();
		}

		private void calculateHeight()
		{
			int height=this.Height;
			if (m_AutoHeight)
			{
				Graphics g=this.CreateGraphics();
				SizeF sizeF=g.MeasureString(this.Text, this.Font, this.Width);
				g.Dispose();
				height=(int)sizeF.Height+2;
			}
			else if (height<this.Font.Height)
			{
				// at least one line high: Mono leaves out a line the label cannot hold
				height=this.Font.Height;
			}
			if (this.Height!=height)
				this.Height=height;
		}
	}
}
