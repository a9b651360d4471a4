/*
 * Builds a small pop-up menu of eight clickable labels for moving between the main form's screens,
 * plus two invisible click areas over a close mark drawn in its top-right corner. The constructor
 * creates the colors, the labels and the close areas, then fixes the menu's bounds from the widest
 * label. Each paint enables the help label according to the main form's active subform, places and
 * shows the close areas, and draws the background, border and corner images. Every click handler
 * calls hideQuickMenu(true) on the parent cast to FrmTalleNorMain, and most of them also open and
 * switch to a matching screen.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class TalleNorQuickMenu : System.Windows.Forms.Control
	{
		/// <summary>
		/// The border pen and fill brush are created in the constructor and disposed in Dispose.
		/// </summary>
		private Pen m_pBorder;
		private Brush m_brInner;

		public TalleNorQuickMenu()
		{
			// Colors come first, then labels, then sizing; CalculateSize reads the label widths
			// and positions, so it must run after InitializeComponentS.
			createColors();

			InitializeComponentS();
			CalculateSize();

		}

		protected override void Dispose(bool disposing)
		{
			// Only the pen and brush are released here; the labels and close areas sit in Controls
			// and are left to base.Dispose.
			deleteColors();

			base.Dispose(disposing);
		}

		private void createColors()
		{
			m_pBorder = new Pen(globals.ColorRalvatoBlue);
			m_brInner = new SolidBrush(globals.ColorBackground);
		}

		private void deleteColors()
		{
			m_brInner.Dispose();
			m_pBorder.Dispose();
		}

	


		/// <summary>
		/// Eight menu entries, stacked at x = 4 inside the menu.
		/// </summary>
		private TalleNorClickLabel clklblHome;
		private TalleNorClickLabel clklblCallLog;
		private TalleNorClickLabel clklblMyBill;
		private TalleNorClickLabel clklblRatePlan;
		private TalleNorClickLabel clklblPrefs;
		private TalleNorClickLabel clklblSetup;
		private TalleNorClickLabel clklblShare;
		private TalleNorClickLabel clklblHelp;

		/// <summary>
		/// Two invisible controls that together cover the close mark: CloseArea1 over most of the
		/// BmpO image and CloseArea2 over a strip at its right edge. Both route to CloseArea_Click.
		/// </summary>
		private InvisibleArea CloseArea1;
		private InvisibleArea CloseArea2;

		private TalleNorForm m_ParentForm;

		/// <summary>
		/// Holds the owning form. It must be a FrmTalleNorMain by paint and click time, because
		/// those paths cast it without a check.
		/// </summary>
		public TalleNorForm ParentForm
		{
			get
			{
				return m_ParentForm;
			}
			set
			{
				// Assigning a non-null form also makes it the Parent, which places the menu on
				// that form. Assigning null clears the field but leaves Parent as it was.
				m_ParentForm = value;
				if (this.m_ParentForm != null)
					Parent = this.m_ParentForm;
			}
		}

		private void InitializeComponentS()
		{
			this.clklblHome = new TalleNorClickLabel();
			this.clklblCallLog = new TalleNorClickLabel();
			this.clklblMyBill = new TalleNorClickLabel();
			this.clklblRatePlan = new TalleNorClickLabel();
			this.clklblPrefs = new TalleNorClickLabel();
			this.clklblSetup = new TalleNorClickLabel();
			this.clklblShare = new TalleNorClickLabel();
			this.clklblHelp = new TalleNorClickLabel();

			this.CloseArea1 = new InvisibleArea();
			this.CloseArea2 = new InvisibleArea();



			// Each label gets the same setup: bold Tahoma 9, a fixed size and location, text from
			// resources and a Click handler. Sizes are fixed here rather than measured from the
			// localized text.
			this.clklblHome.BackColor = System.Drawing.SystemColors.Control;
			this.clklblHome.BtnState = false;
			this.clklblHome.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			// Entries are spaced 16 pixels apart from y = 22 to 102. Extra 4-pixel gaps sit above
			// Call Log and above Help, which are at y 2 and 122.
			this.clklblHome.Location = new System.Drawing.Point(4, 2);
			this.clklblHome.ShowBullet = false;
			this.clklblHome.Size = new Size(44, 16);
			this.clklblHome.Text = ResourcesUI.GetResourceString("QuickMenu.clklblHome");
			this.clklblHome.Toogle = false;
			this.clklblHome.ToogleAndHold = false;
			this.clklblHome.Click += new System.EventHandler(this.lblHome_Click);


			this.clklblCallLog.BackColor = System.Drawing.SystemColors.Control;
			this.clklblCallLog.BtnState = false;
			this.clklblCallLog.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblCallLog.Location = new System.Drawing.Point(4, 22);
			this.clklblCallLog.ShowBullet = false;
			this.clklblCallLog.Size = new Size(56, 16);
			this.clklblCallLog.Text = ResourcesUI.GetResourceString("QuickMenu.clklblCallLog");
			this.clklblCallLog.Toogle = false;
			this.clklblCallLog.ToogleAndHold = false;
			this.clklblCallLog.Click += new System.EventHandler(this.lblCallLog_Click);


			this.clklblMyBill.BackColor = System.Drawing.SystemColors.Control;
			this.clklblMyBill.BtnState = false;
			this.clklblMyBill.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblMyBill.Location = new System.Drawing.Point(4, 38);
			this.clklblMyBill.ShowBullet = false;
			this.clklblMyBill.Size = new Size(49, 16);
			this.clklblMyBill.Text = ResourcesUI.GetResourceString("QuickMenu.clklblMyBill");
			this.clklblMyBill.Toogle = false;
			this.clklblMyBill.ToogleAndHold = false;
			this.clklblMyBill.Click += new System.EventHandler(this.lblMyBill_Click);


			this.clklblRatePlan.BackColor = System.Drawing.SystemColors.Control;
			this.clklblRatePlan.BtnState = false;
			this.clklblRatePlan.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblRatePlan.Location = new System.Drawing.Point(4, 54);
			this.clklblRatePlan.ShowBullet = false;
			this.clklblRatePlan.Size = new Size(68, 16);
			this.clklblRatePlan.Text = ResourcesUI.GetResourceString("QuickMenu.clklblRatePlan");
			this.clklblRatePlan.Toogle = false;
			this.clklblRatePlan.ToogleAndHold = false;
			this.clklblRatePlan.Click += new System.EventHandler(this.lblRatePlan_Click);


			this.clklblPrefs.BackColor = System.Drawing.SystemColors.Control;
			this.clklblPrefs.BtnState = false;
			this.clklblPrefs.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblPrefs.Location = new System.Drawing.Point(4, 70);
			this.clklblPrefs.ShowBullet = false;
			this.clklblPrefs.Size = new Size(61, 16);
			this.clklblPrefs.Text = ResourcesUI.GetResourceString("QuickMenu.clklblPrefs");
			this.clklblPrefs.Toogle = false;
			this.clklblPrefs.ToogleAndHold = false;
			this.clklblPrefs.Click += new System.EventHandler(this.lblPrefs_Click);


			this.clklblSetup.BackColor = System.Drawing.SystemColors.Control;
			this.clklblSetup.BtnState = false;
			this.clklblSetup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblSetup.Location = new System.Drawing.Point(4, 86);
			this.clklblSetup.ShowBullet = false;
			this.clklblSetup.Size = new Size(53, 16);
			this.clklblSetup.Text = ResourcesUI.GetResourceString("QuickMenu.clklblSetup");
			this.clklblSetup.Toogle = false;
			this.clklblSetup.ToogleAndHold = false;
			this.clklblSetup.Click += new System.EventHandler(this.lblSetup_Click);

			this.clklblShare.BackColor = System.Drawing.SystemColors.Control;
			this.clklblShare.BtnState = false;
			this.clklblShare.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblShare.Location = new System.Drawing.Point(4, 102);
			this.clklblShare.ShowBullet = false;
			this.clklblShare.Size = new Size(45, 16);
			this.clklblShare.Text = ResourcesUI.GetResourceString("QuickMenu.clklblShare");
			this.clklblShare.Toogle = false;
			this.clklblShare.ToogleAndHold = false;
			this.clklblShare.Click += new System.EventHandler(this.lblShare_Click);


			this.clklblHelp.BackColor = System.Drawing.SystemColors.Control;
			this.clklblHelp.BtnState = false;
			this.clklblHelp.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.clklblHelp.Location = new System.Drawing.Point(4, 122);
			this.clklblHelp.ShowBullet = false;
			this.clklblHelp.Size = new Size(37, 16);
			this.clklblHelp.Text = ResourcesUI.GetResourceString("QuickMenu.clklblHelp");
			this.clklblHelp.Toogle = false;
			this.clklblHelp.ToogleAndHold = false;
			this.clklblHelp.Click += new System.EventHandler(this.lblHelp_Click);



			// The close areas start empty and hidden; OnPaint gives them their real bounds and
			// shows them.
			this.CloseArea1.Location = new Point(0, 0);
			this.CloseArea1.Size = new Size(0, 0);
			this.CloseArea1.Visible = false;
			this.CloseArea1.Click += new System.EventHandler(this.CloseArea_Click);

			this.CloseArea2.Location = new Point(0, 0);
			this.CloseArea2.Size = new Size(0, 0);
			this.CloseArea2.Visible = false;
			this.CloseArea2.Click += new System.EventHandler(this.CloseArea_Click);



			// Added before the labels, so they sit in front of the labels in the z-order wherever
			// they overlap.
			Controls.Add(this.CloseArea1);
			Controls.Add(this.CloseArea2);


			Controls.Add(this.clklblHome);
			Controls.Add(this.clklblCallLog);
			Controls.Add(this.clklblMyBill);
			Controls.Add(this.clklblRatePlan);
			Controls.Add(this.clklblPrefs);
			Controls.Add(this.clklblSetup);
			Controls.Add(this.clklblShare);
			Controls.Add(this.clklblHelp);

		}

		/// <summary>
		/// The width is the widest label plus its left margin and 8 pixels. It must be at least
		/// wide enough for the Home label, an 8-pixel gap, the BmpO image and 3 more pixels. For
		/// example, a widest label of 68 gives 68 + 4 + 8 = 80, while a 30-pixel BmpO gives minW 4
		/// + 44 + 8 + 30 + 3 = 89, so 89 wins.
		/// </summary>
		private void CalculateSize()
		{
			int maxW = 0;

			if (clklblHome.Width > maxW)
				maxW = clklblHome.Width;
			if (clklblCallLog.Width > maxW)
				maxW = clklblCallLog.Width;
			if (clklblMyBill.Width > maxW)
				maxW = clklblMyBill.Width;
			if (clklblRatePlan.Width > maxW)
				maxW = clklblRatePlan.Width;
			if (clklblPrefs.Width > maxW)
				maxW = clklblPrefs.Width;
			if (clklblSetup.Width > maxW)
				maxW = clklblSetup.Width;
			if (clklblShare.Width > maxW)
				maxW = clklblShare.Width;
			if (clklblHelp.Width > maxW)
				maxW = clklblHelp.Width;

			maxW = maxW + clklblHome.Left + 8;

			int minW = clklblHome.Left + clklblHome.Width + 8 + globals.BmpO.Width + 3;

			if (maxW < minW)
				maxW = minW;

			// The position and height are fixed; a height of 141 leaves room below the Help label,
			// which ends at 138.
			this.Bounds = new Rectangle(155, 5, maxW, 141);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// Casts the parent without a check; ActiveSubForm is read on every paint and must not
			// be null here.
			FrmTalleNorMain fc = (FrmTalleNorMain)ParentForm;

			TalleNorSubForm ss = fc.ActiveSubForm;

			// Help is enabled only when the active subform offers it. This state is refreshed on
			// each paint, not when the subform changes.
			if (ss.hasHelp)
			{
				clklblHelp.Enabled = true;
			}
			else
			{
				clklblHelp.Enabled = false;
			}



			Graphics g = e.Graphics;

			// (not hidden while painting: under Mono hiding a child repaints the menu at once, without end)

			CloseArea1.Left = this.Width - globals.BmpO.Width - 3;
			CloseArea1.Top = 3;
			CloseArea1.Width = globals.BmpO.Width - 4;
			CloseArea1.Height = globals.BmpO.Height;

			CloseArea2.Left = this.Width - 7;
			CloseArea2.Top = 7;
			CloseArea2.Width = 4;
			CloseArea2.Height = globals.BmpO.Height - 4;


			// The fill covers the whole control; the border is then drawn one pixel inside the
			// right and bottom edges.
			g.FillRectangle(m_brInner, 0, 0, this.Width, this.Height);
			g.DrawRectangle(m_pBorder, 0, 0, this.Width - 1, this.Height - 1);

			// Bitmaps
			g.DrawImage(globals.BkgCornerUR, this.Width - (globals.BkgCornerUR.Width - 2), -2);
			g.DrawImage(globals.BmpO, this.Width - globals.BmpO.Width - 3, 3);

			g.DrawLine(m_pBorder, this.Width - 10, 0, this.Width - 1, 9);
			g.DrawLine(m_pBorder, this.Width - 9, 0, this.Width - 1, 8);

			// The close areas are shown only at the end of painting, after their bounds are set.
			CloseArea2.Visible = true;
			CloseArea1.Visible = true;
		}

		/// <summary>
		/// Both close areas end up here: the menu is hidden and no screen changes.
		/// </summary>
		private void CloseArea_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
		}

		/// <summary>
		/// Home hides the menu and closes every subform instead of opening one.
		/// </summary>
		private void lblHome_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.closeAllSubForms();
		}

		/// <summary>
		/// Pattern shared by the screen entries below: hide the menu, open the matching form, then
		/// switch to it, in the same order for all six.
		/// </summary>
		private void lblCallLog_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmCallLog();
			f.switchToCallLog();
		}

		private void lblMyBill_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmMyBill();
			f.switchToMyBill();
		}

		private void lblRatePlan_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmRatePlan();
			f.switchToRatePlan();
		}

		private void lblPrefs_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmPrefs();
			f.switchToPrefs();
		}

		private void lblSetup_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmSetup();
			f.switchToSetup();
		}

		private void lblShare_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			f.hideQuickMenu(true);
			f.openFrmShare();
			f.switchToShare();
		}



		/// <summary>
		/// hasHelp is checked again at click time, because the label's Enabled state was only set
		/// at the last paint.
		/// </summary>
		private void lblHelp_Click(object sender, System.EventArgs e)
		{
			FrmTalleNorMain f = (FrmTalleNorMain)ParentForm;
			TalleNorSubForm ss = f.ActiveSubForm;
			if (ss.hasHelp)
			{
				// The active subform is stored in refFrmActiveHelp before the menu is hidden and
				// the help form is opened.
				f.refFrmActiveHelp = f.ActiveSubForm;
				f.hideQuickMenu(true);
				f.openFrmHelp();
			}
			else
			{
				// Without help, the click only closes the menu.
				f.hideQuickMenu(true);
			}
		}
	}
}
