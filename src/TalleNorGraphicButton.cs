/*
 * Draws a control entirely from supplied images, choosing on each paint between a disabled, a down
 * and an up image based on the enabled state, focus and a pressed flag. Mouse down takes focus,
 * sets the pressed flag and invalidates; mouse up clears the flag and invalidates, so OnPaint
 * picks the matching image. Focus changes repaint as well, and the Enter key raises Click. The
 * public do methods let code simulate a left press, release or click while the control is enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	/// <summary>
	/// A button that allows different graphics for the different button states.
	/// The down graphic is shown while the button is pressed or focused.
	/// </summary>
	public class TalleNorGraphicButton : Control
	{
		#region Members
		protected Image m_ImageUp = null;
		protected Image m_ImageDown = null;
		protected Image m_ImageSelected = null;
		protected Image m_ImageDisabled = null;

		protected Boolean m_selected = false;
		/// <summary>
		/// Set by mouse down or BtnState and cleared by mouse up; OnPaint reads it to choose the
		/// down image.
		/// </summary>
		protected Boolean m_bMousePressed = false;

		#endregion
		#region Properties
		public TalleNorGraphicButton()
			: base()
		{
		}

		/// <summary>
		/// Setting this repaints at once through Refresh, so code can show the button pressed or
		/// released without a mouse event.
		/// </summary>
		public Boolean BtnState
		{
			get
			{
				return m_bMousePressed;
			}
			set
			{
				m_bMousePressed = value;
				Refresh();
			}
		}

		public Image ImageUp
		{
			get
			{
				return m_ImageUp;
			}
			set
			{
				m_ImageUp = value;
				// The control takes the up image's pixel size, so every image is drawn at 0,0
				// within that same area.
				Size = new Size(m_ImageUp.Width, m_ImageUp.Height);
			}

		}

		public Image ImageDown
		{
			get
			{
				return m_ImageDown;
			}
			set
			{
				m_ImageDown = value;
			}
		}

		public Image ImageSelected
		{
			get
			{
				return m_ImageSelected;
			}
			set
			{
				m_ImageSelected = value;
			}
		}
		public Image ImageDisabled
		{
			get
			{
				return m_ImageDisabled;
			}
			set
			{
				m_ImageDisabled = value;
			}
		}
		#endregion
		#region Overrides
		public void doMouseDown()
		{
			if (this.Enabled)
			{
				// Simulated events report a single left click at point 0,0.
				OnMouseDown(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0));
			}
		}
		public void doClick()
		{
			if (this.Enabled)
			{
				OnClick(EventArgs.Empty);
			}
		}
		public void doMouseUp()
		{
			if (this.Enabled)
			{
				OnMouseUp(new MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 0, 0, 0));
			}
		}
		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			base.OnLostFocus(e);
		}
		protected override void OnClick(EventArgs e)
		{
			try
			{
				if (this.Enabled)
				{
					base.OnClick(e);
				}
			}
			catch
			{
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			try
			{
				if (this.Enabled)
				{
					// Enter acts as a click, and other keys go to the base handler.
					if (e.KeyCode == Keys.Enter)
					{
						OnClick(EventArgs.Empty);
					}
					else
						base.OnKeyDown(e);
				}
			}
			catch
			{
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				if (this.Enabled)
				{
					// Taking focus here means the down image stays shown after release until focus
					// moves elsewhere.
					this.Focus();
					m_bMousePressed = true;
					Invalidate();
					base.OnMouseDown(e);
				}
			}
			catch
			{
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				if (this.Enabled)
				{
					m_bMousePressed = false;
					Invalidate();
					base.OnMouseUp(e);
				}
			}
			catch
			{
			}
		}


		/// <summary>
		/// Nothing is erased, so the images alone cover the client area.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Background is overdrawn with button graphics
		}

		protected override void OnPaint(PaintEventArgs e)
		{

			// A disabled control with no disabled image falls through to the focus, pressed and up
			// checks.
			if (!this.Enabled && ImageDisabled != null)
				e.Graphics.DrawImage(m_ImageDisabled, 0, 0);
			else if (this.Focused)
			{
				if (ImageDown != null)
					e.Graphics.DrawImage(m_ImageDown, 0, 0);
			}
			else
				if (m_bMousePressed)
				{
					if (ImageDown != null)
						e.Graphics.DrawImage(m_ImageDown, 0, 0);
				}
				else if (ImageUp != null)
					e.Graphics.DrawImage(m_ImageUp, 0, 0);
		}
		#endregion Overrides
	}
}
