namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	// holds a sub form's content; content taller than the container scrolls with a vertical scroll bar
	public class TalleNorScrollableContainer : Panel
	{
		private Panel pnlInner;
		private VScrollBar vsbScroll;
		private bool m_Scrolling = false;

		public TalleNorScrollableContainer()
		{
			pnlInner = new Panel();
			vsbScroll = new VScrollBar();
			pnlInner.Parent = this;
			vsbScroll.Parent = this;
			vsbScroll.Visible = false;
			vsbScroll.SmallChange = 16;
			vsbScroll.ValueChanged += new EventHandler(vsbScroll_ValueChanged);
		}

		// width and height left to the content
		public int InnerWidth
		{
			get
			{
				return m_Scrolling ? Width - vsbScroll.Width : Width;
			}
		}

		public int InnerHeight
		{
			get
			{
				return Height;
			}
		}

		// moves the controls the sub form put into the container onto the inner panel that scrolls
		public void CollectControls()
		{
			// The controls are copied to an array first, because reparenting a control removes it
			// from Controls while the loop is still running.
			Control[] ctrls = new Control[Controls.Count];
			Controls.CopyTo(ctrls, 0);
			foreach(Control c in ctrls)
			{
				if(c != pnlInner && c != vsbScroll)
					c.Parent = pnlInner;
			}
		}

		public void doResize()
		{
			int contentHeight = 0;
			foreach(Control c in pnlInner.Controls)
			{
				if(c.Bottom > contentHeight)
					contentHeight = c.Bottom;
			}
			bool wasScrolling = m_Scrolling;
			// The container scrolls only when the lowest control ends below the visible height;
			// content exactly as tall as the container fits without scrolling.
			m_Scrolling = contentHeight > Height;
			vsbScroll.Bounds = new Rectangle(Width - vsbScroll.Width, 0, vsbScroll.Width, Height);
			vsbScroll.LargeChange = Math.Max(Height, 1);
			// Maximum is the last content pixel, and LargeChange is the visible height, so Value
			// runs from 0 to contentHeight - Height. For example, 500 and 200 give 0 to 300.
			vsbScroll.Maximum = Math.Max(contentHeight - 1, 0);
			if(!m_Scrolling)
				vsbScroll.Value = 0;
			vsbScroll.Visible = m_Scrolling;
			// The inner panel is at least as tall as the container and is shifted up by the scroll
			// offset.
			pnlInner.Bounds = new Rectangle(0, -vsbScroll.Value, InnerWidth, Math.Max(contentHeight, Height));
			// the scroll bar narrowed the content: the sub form lays it out again
			if(m_Scrolling && !wasScrolling)
				OnSizeChanged(EventArgs.Empty);
		}

		private void vsbScroll_ValueChanged(object sender, EventArgs e)
		{
			pnlInner.Top = -vsbScroll.Value;
		}
	}
}
