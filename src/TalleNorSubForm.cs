/*
 * Abstract base control for the sub-screens shown inside a TalleNorForm. Subclasses fill a
 * scrollable content panel, pnlContent, in InitializeContent. The base paints a frame around it in
 * one of two styles. The normal style shows an optional bullet, a truncated title, a header line
 * and an O button that opens the main form's quick menu. The dialog style shows a centered title.
 * OnResize is ignored until the first OnPaint has run doResize. After that, every resize
 * repositions the O button and fits pnlContent to the content area and to the screen space the
 * soft input panel leaves free.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;
using System.Drawing;
using System.Resources;
using System.Text;

namespace tallenor
{
	public abstract partial class TalleNorSubForm : System.Windows.Forms.Control
	{
		public bool m_isDialogStyle = false;
		public bool doClose = false;
		public bool withTopOffset = false;
		public bool showRalvato = true;
		protected Image m_Bullet;
		public Rectangle ContentArea;
		protected bool normalResize = false;
		private TalleNorForm m_ParentForm;
		public TalleNorScrollableContainer pnlContent;
		public TalleNorGraphicButton btnO;
		// PocketPC
		protected InputPanel SIP;
		private bool m_showBtnO = false;

		// colors and pens
		private System.Drawing.Brush m_brAllTypo;
		private System.Drawing.Pen m_pHeaderLine;
		private System.Drawing.Brush m_brDialogText;

		public abstract string HelpText
		{
			get;
		}

		public bool hasHelp
		{
			get
			{
				// A null HelpText also counts as help, since only the empty string is compared.
				return HelpText != "";
			}
		}

		//Clean up any resources being used.
		protected override void Dispose( bool disposing )
		{
			// Disposes the drawing objects, the input panel, the content panel and the O button
			// before the base control.
			this.deleteColors();
			this.SIP.Dispose();
			this.pnlContent.Dispose();
			this.btnO.Dispose();
			base.Dispose( disposing );
		}
		/// <summary>
		/// Inherited forms can override this method to define their own menu
		/// </summary>
		/// <param name="men"></param>
		public virtual void SetMenu(MainMenu men)
		{
			// Clears items left by the previous screen; overrides call this first and then add
			// their own.
			men.MenuItems.Clear();
		}
		/// <summary>
		/// Inherited forms can override this method to set their language depending settings
		/// </summary>
		public virtual void SetLanguage()
		{

		}

		public abstract void InitializeContent();

		public void CalculatePnlContentSize()
		{
			// calculate height of pnlContent
			Rectangle visibleInSip = this.RectangleToClient(this.SIP.VisibleDesktop);
			int sipHeight = visibleInSip.Bottom - this.pnlContent.Top;
			if(sipHeight > this.ContentArea.Height) sipHeight = this.ContentArea.Height;
			this.pnlContent.Height = sipHeight;
			this.pnlContent.Width = this.ContentArea.Width;
			this.pnlContent.doResize();
		}

		private void SIP_EnabledChanged(object sender, EventArgs e)
		{
			CalculatePnlContentSize();
		}

		// colors and pens ===============================================================================================
		private void createColors()
		{
			m_brAllTypo = new System.Drawing.SolidBrush(globals.ColorAllTypo);
			m_pHeaderLine = new System.Drawing.Pen(globals.ColorHeaderLine);
			m_brDialogText = new System.Drawing.SolidBrush(Color.FromArgb(255,255,255));
		}
		private void deleteColors()
		{
			m_brDialogText.Dispose();
			m_pHeaderLine.Dispose();
			m_brAllTypo.Dispose();
		}

		// Initialization and components ================================================================================
		private void InitializeComponentS()
		{
			this.pnlContent = new TalleNorScrollableContainer();
			this.btnO = new TalleNorGraphicButton();
			this.btnO.Parent = this;
			this.pnlContent.Parent = this;
			this.pnlContent.Visible = false;
			this.pnlContent.BackColor = globals.ColorBackground;
			this.pnlContent.SizeChanged += new EventHandler(pnlContent_SizeChanged);
			// Button "O" for Menu
			Bitmap bm = globals.BmpO;
			this.btnO.Enabled = false;
			this.btnO.Visible = false;
			this.btnO.ImageDisabled = null;
			this.btnO.ImageDown = bm;
			this.btnO.ImageSelected = null;
			this.btnO.ImageUp = bm;
			// Places the O button at the top right, inset by the border width plus 5 px; doResize
			// recomputes the same position from the current width.
			this.btnO.Bounds=new Rectangle(this.Width-(globals.SubformBorderWidth+bm.Width+5), globals.SubformBorderWidth+5, bm.Width, bm.Height);
			this.btnO.Click += new System.EventHandler(this.btnO_Click);
			this.Font=new Font("Tahoma", 11, FontStyle.Bold);
		}

		// Properties ====================================================================================================
		public TalleNorForm ParentForm
		{
			get
			{
				return this.m_ParentForm;
			}
			set
			{
				this.m_ParentForm = value;
				// A non-null parent form also becomes this control's Parent, which places the
				// screen on that form.
				if(this.m_ParentForm!=null) this.Parent = this.m_ParentForm;
			}
		}
		public override string Text
		{
			get
			{
				// avoid trouble with OH_LANG_SYSTEM_DEFAULT and older PPC-Controls
				string ret = "";
				try
				{
					ret = base.Text;
				}
				catch {;}
				return ret;
			}
			set
			{
				// avoid trouble with OH_LANG_SYSTEM_DEFAULT and older PPC-Controls
				try
				{
					base.Text = value;
					this.Invalidate(new Rectangle(0, 0, this.Width, 30));
				}
				catch {;}
			}
		}
		public Image Bullet
		{
			get
			{
				return m_Bullet;
			}
			set
			{
				m_Bullet = value;
			}
		}
		public bool isDialogStyle
		{
			get
			{
				return m_isDialogStyle;
			}
			set
			{
				// pnlContent must already exist here. Dialog style starts the panel at y 23 and
				// normal style at y 32; both leave 8 px at the sides and bottom. A 240 x 300
				// control gives a 224 px wide panel that is 269 or 260 high.
				m_isDialogStyle = value;
				if(m_isDialogStyle)
				{
					this.pnlContent.Bounds = new Rectangle(8, 23, this.Width-16, this.Height-31);
				}
				else
				{
					this.pnlContent.Bounds = new Rectangle(8, 32, this.Width-16, this.Height-40);
				}
			}
		}

		public bool showBtnO
		{
			get
			{
				return m_showBtnO;
			}
			set
			{
				this.m_showBtnO = value;
			}
		}

		// Events =========================================================================================================
		protected virtual void OnPnlContentResize(EventArgs e)
		{
		}

		private void pnlContent_SizeChanged(object sender, EventArgs e)
		{
			// Size changes are forwarded only while the screen is visible, so hidden screens skip
			// the subclass relayout.
			if(this.Visible) this.OnPnlContentResize(e);
		}

		// methods ========================================================================================================
		public void RecalculateSize()
		{
			this.doResize();
		}

		private void doResize()
		{
			globals.PaintBackgroundBmp(m_isDialogStyle, this.Width, this.Height);
			// The O button is shown only when it is requested and the normal style is active;
			// dialog style always hides it.
			if(m_showBtnO) 
			{
				if(!m_isDialogStyle)
				{
					this.btnO.Left = this.Width -(globals.SubformBorderWidth+this.btnO.Width+5);
					this.btnO.Top = globals.SubformBorderWidth+5;
					this.btnO.Visible = true;
				}
				else
				{
					this.btnO.Visible = false;
				}
			}
			else
			{
				this.btnO.Visible = false;
			}
			CalcContentArea();
			// The panel is moved to the content area before its height is computed, because
			// CalculatePnlContentSize measures from the panel's top.
			if(this.pnlContent != null)
			{
				this.pnlContent.Location = this.ContentArea.Location;
				this.CalculatePnlContentSize();
			}
		}

		/// <summary>
		/// On resize control
		/// </summary>
		/// <param name="e">STandard EventArgs</param>
		protected override void OnResize(EventArgs e)
		{
			if(this.normalResize) doResize();
		}

		/// <summary>
		/// On background painting (no effect because of double buffering)
		/// </summary>
		/// <param name="e">Paint Event</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// no call to base, to avoid flickering
		}

		/// <summary>
		/// On paint control
		/// </summary>
		/// <param name="e">Paint Event</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			// The first paint performs the initial layout and enables OnResize for later size
			// changes.
			if(!this.normalResize)
			{
				this.doResize();
				this.normalResize=true;
			}

			if(!m_isDialogStyle)
			{
				e.Graphics.DrawImage(globals.SubformNormalOffBmp, 0, 0);
				int left = globals.SubformBorderWidth;
				int top = globals.SubformBorderWidth;
				int textwZone;
				if(Bullet!=null)
				{
					//-- Paint Bullet
					e.Graphics.DrawImage(this.Bullet, left+6, top+8);
					// The title may use the width between the bullet and the O button's left edge,
					// even when the button is hidden.
					textwZone = this.btnO.Left - (this.Bullet.Width+left+10);
					string dtext = this.getFittingText(e.Graphics, this.Font, this.Text, textwZone);
					// Paint Title
					e.Graphics.DrawString(dtext, this.Font, m_brAllTypo, this.Bullet.Width+4+(left+6), top+8);
				}
				else
				{
					textwZone = this.btnO.Left - (left+8);
					string dtext = this.getFittingText(e.Graphics, this.Font, this.Text, textwZone);
					// Paint Title
					e.Graphics.DrawString(dtext, this.Font, m_brAllTypo, left+8, top+8);
				}
				// Paint Header Line
				e.Graphics.DrawLine(this.m_pHeaderLine, left+5, top+28, this.Width-(left+6), top+28);
			}
			else
			{
				e.Graphics.DrawImage(globals.SubformDialogOffBmp, 0, 0);
				// Paint Title
				int textwZone = this.Width;
				string dtext = this.getFittingText(e.Graphics, this.Font, this.Text, textwZone);
				SizeF textSize= e.Graphics.MeasureString(dtext, this.Font);
				// Centers the title in the dialog title bar, e.g. width 240 and text 100 px wide
				// give left 70.
				int left = (int)((this.Width - textSize.Width)/2);
				int top = (int)((globals.SubformDialogTitleHeight - textSize.Height)/2);
				e.Graphics.DrawString(dtext, this.Font, this.m_brDialogText, left, top+1);
			}
		}

		/// <summary>
		/// Set text to max width of zone w
		/// </summary>
		/// <param name="g">Graphics</param>
		/// <param name="f">Font</param>
		/// <param name="text">Text</param>
		/// <param name="w">Zonewidth</param>
		/// <returns>Possible truncated text</returns>
		public string getFittingText(Graphics g, Font f, string text, int w)
		{
			StringBuilder ret = new StringBuilder();
			SizeF s = g.MeasureString(text, f);
			int tw = (int)s.Width;
			// When the text is too wide, characters are added one at a time while the prefix still
			// fits in the width left after the ellipsis. Then "..." is appended, so a w narrower
			// than the ellipsis normally yields just "...". Each step measures the whole prefix
			// again.
			if(tw>w)
			{
				string ells = "...";
				s = g.MeasureString(ells, f);
				tw = w - (int)s.Width;
				for (int i=0; i<text.Length;i++)
				{
					char c = text[i];
					s = g.MeasureString(ret.ToString() + c.ToString(), f);
					if((int)s.Width>tw) break;
					ret.Append(c);
				}
				ret.Append(ells);
			}
			else
			{
				ret.Append(text);
			}
			return ret.ToString();
		}

		private void btnO_Click(object sender, EventArgs e)
		{
			FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
			MainForm.showQuickMenu();
		}

		public virtual void send_OnActivated()
		{
		}

		/// <summary>
		/// Lets the hosting form pass key events into this control's protected key handlers.
		/// </summary>
		public void send_OnKeyUp(KeyEventArgs e)
		{
			this.OnKeyUp(e);
		}

	    protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);
		}

		public virtual void send_OnKeyDown(KeyEventArgs e)
		{
			this.OnKeyDown(e);
		}

	    protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus (e);
		}
	}
}
