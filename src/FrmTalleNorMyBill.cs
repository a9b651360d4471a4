/*
 * Shows the bill of a chosen billing period: a period combo box above a bill view. The stored
 * period values are read when a period is chosen, and when the form is activated after new calls
 * or a rate change; readPeriod recalculates them if the profile is dirty. vbp keeps the selection
 * handler idle while the list is refilled, and a cached content size skips relayout when nothing
 * has changed.
 */
namespace tallenor
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	public class FrmTalleNorMyBill : TalleNorSubForm
	{
		private bool vbp = false;
		private bool initDone = false;
		/// <summary>
		/// These hold the inner size of pnlContent at the last layout; starting at 0 forces the
		/// first layout.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private System.Windows.Forms.ComboBox cbobxPeriod;
		private TalleNorMyBill myBill;

		private System.Windows.Forms.MenuItem menuItemDone;

		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmMyBill.Help");
			}
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);

			menuItemDone = new System.Windows.Forms.MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmMyBill.menuDone");
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

			men.MenuItems.Add(menuItemDone);
		}

		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;
				InitializeComponentS();
				pnlContent.CollectControls();
				doResize();
			}
			// On the first show, this second call finds the size it just cached and does nothing.
			doResize();
			SetComboBoxPeriod(0);
			readMyBill();
			Focus();
		}

		public FrmTalleNorMyBill() : base()
		{
			doClose = true;
			Text = ResourcesUI.GetResourceString("FrmMyBill.Head");
		}

		public FrmTalleNorMyBill(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponentS()
		{
			this.cbobxPeriod = new System.Windows.Forms.ComboBox();
			this.myBill = new TalleNorMyBill();
			this.cbobxPeriod.Parent = this.pnlContent;
			this.myBill.Parent = this.pnlContent;
			// 
			// cbobxPeriod
			// 
			this.cbobxPeriod.Bounds = new Rectangle(0,2,120,18);
			this.cbobxPeriod.SelectedIndexChanged += new System.EventHandler(this.cbobxPeriod_SelectedIndexChanged);
			// 
			// myBill
			// 
			this.myBill.Font = new Font("Tahoma", 8, FontStyle.Regular);
			this.myBill.Bounds = new Rectangle(0,28,224,108);
		}

		// the periods as the call log lists them, the first (the current one) chosen
		private void SetComboBoxPeriod(int idxPeriod)
		{
			vbp = true;
			cbobxPeriod.Items.Clear();
			globals.addAllPeriodItems(ref cbobxPeriod,true);
			// An index taken from a list that has since shrunk is clamped to the last item; for
			// example, index 5 with 3 items selects index 2. An empty list gives -1, meaning no
			// selection.
			if (idxPeriod>=cbobxPeriod.Items.Count)
			{
				idxPeriod=cbobxPeriod.Items.Count-1;
			}
			cbobxPeriod.SelectedIndex = idxPeriod;
			vbp = false;
		}

		private void readMyBill()
		{
			TalleNorPeriod per = (TalleNorPeriod)cbobxPeriod.SelectedItem;
			if (per!=null)
			{
				// whenDirty is true, so a dirty profile is recalculated before the bill is shown.
				myBill.SetValues(DbConn.readPeriod(per, true));
			}
			// The flag is cleared even when no period is selected, so activation does not retry
			// until it is set again.
			AppSettings.RefreshMyBill = false;
		}

		private void doResize()
		{
			if (pnlContent!=null && myBill!=null)
			{
				int contWidth  = pnlContent.InnerWidth;
				int contHeight = pnlContent.InnerHeight;

				if (contWidth!=lastContWidth || contHeight!=lastContHeight)
				{
					myBill.Width = contWidth;
					pnlContent.doResize();

					lastContWidth  = contWidth;
					lastContHeight = contHeight;
				}
			}
		}

		protected override void OnPnlContentResize(System.EventArgs e)
		{
			doResize();
		}

		private void cbobxPeriod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				Focus();
				readMyBill();
			}
		}

		private void CloseMe()
		{
			FrmTalleNorMain hs = (FrmTalleNorMain)ParentForm;
			hs.closeFrmMyBill();
		}

		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}

		// new calls, or a change of the rate plan: read (and calculate) again
		public override void send_OnActivated()
		{
			if (AppSettings.RefreshMyBill || AppSettings.CurrentProfileDirtyFlag)
			{
				// The current selection is kept across the refill, subject to the clamp above.
				SetComboBoxPeriod(cbobxPeriod.SelectedIndex);
				readMyBill();
			}
		}
	}
}
