/*
 * Draws a flat, framed push button with centered text and tracks whether it is pressed, which also
 * picks the fill colour. Mouse input, the Enter key and the public do* methods all go through
 * OnMouseDown, OnMouseUp and OnClick. These update bMousePressed and repaint, and the Toogle and
 * ToogleAndHold flags change how a press is kept. Brushes and the pen are built from globals
 * colours in the constructor and released in Dispose; derived classes paint with the same
 * protected brushes.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class TalleNorButton : System.Windows.Forms.Control
	{
		protected Brush m_brText;
		protected Brush m_brTextDisabled;
		protected Brush m_brButtonFillDown;
		protected Brush m_brButtonFillNormal;
		protected Brush m_brButtonFocusedDown;
		protected Brush m_brButtonFocusedNormal;
		protected Brush m_brButtonDisabled;
		protected Pen m_pButtonFrame;

		/// <summary>
		/// True while the button is drawn pressed. Mouse handling and BtnState set it, and any
		/// change of Enabled clears it.
		/// </summary>
		protected bool bMousePressed = false;
		protected bool bToogle = false;
		protected bool bToogleAndHold = false;

		public TalleNorButton()
		{
			createColors();
		}

		protected override void Dispose(bool disposing) 
		{
			deleteColors();
			
			base.Dispose(disposing);
		}

		private void createColors()
		{
			m_brText = new SolidBrush(globals.ColorButtonText);
			m_brTextDisabled = new SolidBrush(globals.ColorButtonTextDisabled);
			m_brButtonFillDown = new SolidBrush(globals.ColorButtonFillDown);
			m_brButtonFillNormal = new SolidBrush(globals.ColorButtonFillNormal);
			m_brButtonFocusedDown = new SolidBrush(globals.ColorButtonFillDown);
			m_brButtonFocusedNormal = new SolidBrush(globals.ColorButtonFillNormal);
			m_brButtonDisabled = new SolidBrush(globals.ColorButtonFillNormal);
			m_pButtonFrame = new Pen(globals.ColorButtonFrame);
		}

		private void deleteColors()
		{
			m_pButtonFrame.Dispose();
			m_brButtonDisabled.Dispose();
			m_brButtonFocusedNormal.Dispose();
			m_brButtonFocusedDown.Dispose();
			m_brButtonFillNormal.Dispose();
			m_brButtonFillDown.Dispose();
			m_brTextDisabled.Dispose();
			m_brText.Dispose();
		}

		/// <summary>
		/// Changes the pressed look from code and repaints at once, without raising mouse events.
		/// </summary>
		public bool BtnState
		{
			set
			{
				bMousePressed = value;
				Refresh();
			}
			get
			{
				return bMousePressed;
			}
		}

		public bool Toogle
		{
			set
			{
				bToogle = value;
			}
			get
			{
				return bToogle;
			}
		}

		public bool ToogleAndHold
		{
			set
			{
				bToogleAndHold = value;
			}
			get
			{
				return bToogleAndHold;
			}
		}

		/// <summary>
		/// Simulates a left-button press at 0,0 so code can drive the button like the mouse. It
		/// does nothing while disabled, and doClick and doMouseUp behave the same way.
		/// </summary>
		public void doMouseDown()
		{
			if(Enabled)
			{
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			}
		}

		public void doClick()
		{
			if(Enabled)
			{
				OnClick(EventArgs.Empty);
			}
		}

		public void doMouseUp()
		{
			if(Enabled)
			{
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
			}
		}

		// This method is called when the control gets the focus
		protected override void OnGotFocus(EventArgs e)
		{
			Refresh();
			base.OnGotFocus (e);
		}

		// This method is called when the control has lost the focus
		protected override void OnLostFocus(EventArgs e)
		{
			Refresh();
			base.OnLostFocus (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			try
			{
				if(Enabled)
				{
					// Enter acts as a click and is marked handled. Exceptions from click handlers
					// are swallowed by the catch below, and while disabled not even KeyDown is
					// raised.
					if(e.KeyCode == Keys.Enter)
					{
						OnClick(EventArgs.Empty);
						e.Handled = true;
					}
					base.OnKeyDown(e);
				}
			}
			catch
			{}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			try
			{
				if(Enabled)
				{
					bool StateBefore = bMousePressed;
					// If both flags are set, ToogleAndHold wins because it is tested first. Plain
					// and hold buttons always go to pressed, while a Toogle button flips, so two
					// presses return it to normal.
					if(!Toogle && !ToogleAndHold)
					{
						bMousePressed = true;
					}
					else if(ToogleAndHold)
					{
						bMousePressed = true;
					}
					else if(Toogle)
					{
						bMousePressed = !bMousePressed;
					}
					if(bMousePressed)
					{
						Focus();
					}
					// MouseDown is raised only when the pressed state actually changes, so
					// pressing an already held button raises nothing.
					if(StateBefore != bMousePressed)
					{
						Invalidate();
						base.OnMouseDown(e);
					}
				}
				else
				{
					base.OnMouseDown(e);
				}
			}
			catch
			{}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			try
			{
				if(Enabled)
				{
					// Only a plain button springs back on release; Toogle and ToogleAndHold
					// buttons keep their state and raise no MouseUp.
					if(!Toogle && !ToogleAndHold)
					{
						bMousePressed = false;
						Invalidate();
						base.OnMouseUp(e);
					}
				}
				else
				{
					base.OnMouseUp(e);
				}
			}
			catch
			{}
		}

		protected override void OnEnabledChanged(EventArgs e) 
		{
			// Apart from BtnState, this is the only way a ToogleAndHold button gets released.
			bMousePressed = false;
			Invalidate();
			base.OnEnabledChanged (e);
		}

		/// <summary>
		/// Left empty because OnPaint covers the whole control, so the erase step is skipped.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
		
			Brush brFill;
			Brush brFont;
			if(Enabled)
			{
				brFont = m_brText;
				if(bMousePressed)
				{
					if(Focused)
					{
						brFill = m_brButtonFocusedDown;
					}
					else
					{
						brFill = m_brButtonFillDown;
					}
				}
				else
				{
					if(Focused)
					{
						brFill = m_brButtonFocusedNormal;
					}
					else
					{
						brFill = m_brButtonFillNormal;
					}
				}
			}
			else
			{
				brFont = m_brTextDisabled;
				brFill = m_brButtonDisabled;
			}

			// The frame takes the outer pixel ring and the fill the inside: an 80×24 button gets a
			// frame to 79,23 and a 78×22 fill from 1,1.
			g.DrawRectangle(m_pButtonFrame, 0, 0, Width - 1, Height - 1);
			g.FillRectangle(brFill, 1, 1, Width - 2, Height - 2);

			SizeF szText = g.MeasureString(Text, Font);
			// Centered by measured size, so width 80 and a text width of 40 give x = 20.
			int xText = (int)((Width - szText.Width)/2);
			int yText = (int)((Height - szText.Height)/2);
			g.DrawString(Text, Font, brFont, xText, yText);
		}
	}
}
