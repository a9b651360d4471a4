using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	/// <summary>
	/// Base of the main window: the 240 pixel wide Pocket PC screen the forms are drawn for,
	/// the ad strip at its top (TopOffset) and the Ralvato logo that opens "About".
	/// </summary>
	public class TalleNorForm : Form
	{
		private const int AdStripHeight = 37;

		protected bool normalResize = false;
		private bool m_showAds = false;
		private TalleNorGraphicButton btnRalvato;

		public TalleNorForm()
		{
			// Ralvato logo
			this.btnRalvato = new TalleNorGraphicButton();
			this.btnRalvato.ImageUp = globals.BmpRalvato;
			this.btnRalvato.ImageDown = globals.BmpRalvato;
			this.btnRalvato.Visible = false;
			this.btnRalvato.TabStop = false;
			this.btnRalvato.Parent = this;
			this.btnRalvato.Click += new EventHandler(this.btnRalvato_Click);
			this.BackColor = globals.ColorBackground;
			this.ClientSize = new Size(240, 320);
		}

		// As on the device, the window's size is its client area (title and menu bar lie outside it)
		public new int Width
		{
			get { return this.ClientSize.Width; }
		}

		public new int Height
		{
			get { return this.ClientSize.Height; }
		}

		public int TopOffset
		{
			get { return m_showAds ? AdStripHeight : 0; }
		}

		// Area of the main screen's content, between the ad strip and the Ralvato logo
		public Rectangle ContentArea
		{
			get { return new Rectangle(8, TopOffset + 30, this.Width - 16, this.Height - TopOffset - 64); }
		}

		public bool showRalvato
		{
			set { this.btnRalvato.Visible = value; }
		}

		public bool showAds
		{
			set { m_showAds = value; }
		}

		public virtual void SetMenu(MainMenu men)
		{
			men.MenuItems.Clear();
			// the main screen's empty soft key: under Mono a menu bar without items at the start never shows
			men.MenuItems.Add(new MenuItem());
		}

		protected virtual void btnRalvato_Click(object sender, EventArgs e)
		{
		}

		// As on the device, the arrow keys reach KeyDown (WinForms would move the focus with them): in a sub form that of
		// the focused control; on the main screen that of the window, as Mono focuses its first control (the ad strip)
		protected override bool ProcessDialogKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			if ((key == Keys.Left) || (key == Keys.Right) || (key == Keys.Up) || (key == Keys.Down))
			{
				Control c = this.ActiveControl;
				while ((c != null) && !(c is TalleNorSubForm))
					c = c.Parent;
				if (c == null)
					this.OnKeyDown(new KeyEventArgs(keyData));
				return (c == null);
			}
			return base.ProcessDialogKey(keyData);
		}

		protected override void OnResize(EventArgs e)
		{
			this.btnRalvato.Location = new Point(this.Width - (this.btnRalvato.Width + 8), this.Height - 27);
			base.OnResize(e);
		}
	}
}
