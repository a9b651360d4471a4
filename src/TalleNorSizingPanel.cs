namespace tallenor
{
	using System;
	using System.Windows.Forms;

	// a framed panel that sizes its content to fill it inside the frame
	public class TalleNorSizingPanel : Panel
	{
		protected override void OnResize(EventArgs e)
		{
			foreach(Control c in Controls)
			{
				// A one-pixel margin on each side keeps the frame drawn in OnPaint visible around
				// every child.
				c.Bounds = new System.Drawing.Rectangle(1, 1, Width - 2, Height - 2);
			}
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			System.Drawing.Pen p = new System.Drawing.Pen(globals.ColorFrame);
			e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
			p.Dispose();
		}
	}
}
