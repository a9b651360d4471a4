/*
 * Recalculates the stored billing periods of the current profile, either for one chosen period or
 * for all of them, and can import the phone log into the call log first. The period list holds an
 * "All" entry at index 0, followed by the periods from globals.addAllPeriodItems. Calculation runs
 * period by period through DbConn.calculatePeriod, and the form closes afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorRecalculate: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmRecalculate.Help"); }
		}

		private AutoSizeLabel lblState;
		private AutoSizeLabel lblPeriod;
		private System.Windows.Forms.ComboBox cbobxPeriod;
		private AutoSizeCheckBox chkbxImport;

		private bool initDone = false;

		private MenuItem menuItemRecalculate;
		private MenuItem menuItemCancel;

		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemRecalculate = new MenuItem();
			menuItemRecalculate.Text = ResourcesUI.GetResourceString("FrmRecalculate.menuRecalculate");
			menuItemRecalculate.Click += new System.EventHandler(this.menuItemRecalculate_Click);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmRecalculate.menuCancel");
			menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(menuItemRecalculate);
			men.MenuItems.Add(menuItemCancel);
		}

		public override void InitializeContent()
		{
			if (! initDone)
			{
				initDone = true;
				InitializeComponentS();
				pnlContent.CollectControls();
			}
			pnlContent.doResize();
			FillValues();
		}

		public FrmTalleNorRecalculate() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletPrefs;
			this.Text = ResourcesUI.GetResourceString("FrmRecalculate.Head");
		}

		public FrmTalleNorRecalculate(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponentS()
		{
			this.lblState = new AutoSizeLabel();
			this.lblPeriod = new AutoSizeLabel();
			this.cbobxPeriod = new System.Windows.Forms.ComboBox();
			this.chkbxImport = new AutoSizeCheckBox();
			//
			// Add all components to pnlContent
			//
			pnlContent.Controls.Add(this.lblState);
			pnlContent.Controls.Add(this.lblPeriod);
			pnlContent.Controls.Add(this.cbobxPeriod);
			pnlContent.Controls.Add(this.chkbxImport);
			// 
			// lblState
			// 
			this.lblState.AutoHeight = true;
			this.lblState.Bounds = new System.Drawing.Rectangle(3, 6, 215, 36);
			// 
			// lblPeriod
			// 
			this.lblPeriod.Location = new System.Drawing.Point(3, 51);
			this.lblPeriod.Size = new System.Drawing.Size(60, 18);
			this.lblPeriod.Text = ResourcesUI.GetResourceString("FrmRecalculate.lblPeriod");
			// 
			// cbobxPeriod
			// 
			this.cbobxPeriod.Bounds = new System.Drawing.Rectangle(66, 48, 120, 18);
			// 
			// chkbxImport
			// 
			this.chkbxImport.Location = new System.Drawing.Point(3, 76);
			this.chkbxImport.Text = ResourcesUI.GetResourceString("FrmRecalculate.chkbxImport");
		}

		// the periods as the call log lists them, "All" first and chosen
		private void FillPeriods()
		{
			cbobxPeriod.Items.Clear();
			// Year and month -1 mark "All"; Periods treats any negative year as matching every
			// period.
			cbobxPeriod.Items.Add(new TalleNorPeriod(-1,-1));
			globals.addAllPeriodItems(ref cbobxPeriod,true);
			cbobxPeriod.SelectedIndex = 0;
		}

		private void FillValues()
		{
			// Shows one text for a dirty profile and another text otherwise.
			if (AppSettings.CurrentProfileDirtyFlag)
				lblState.Text = ResourcesUI.GetResourceString("FrmRecalculate.txtDirty");
			else
				lblState.Text = ResourcesUI.GetResourceString("FrmRecalculate.txtCalculated");
			FillPeriods();
		}

		// the chosen period, or all of them, the oldest first
		private System.Collections.ArrayList Periods(TalleNorPeriod per)
		{
			System.Collections.ArrayList periods = new System.Collections.ArrayList();
			// The loop walks down to index 1, skipping the "All" entry; with items All, A, B, C
			// the result is C, B, A.
			for (int i = cbobxPeriod.Items.Count - 1; i > 0; i--)
			{
				TalleNorPeriod p = (TalleNorPeriod)cbobxPeriod.Items[i];
				if (per.Year < 0 || (p.Year == per.Year && p.Month == per.Month))
					periods.Add(p);
			}
			return periods;
		}

		// imports the phone log of the months of the chosen periods (the month before too with a billing day
		// other than 1), then calculates them, the oldest first (the rollover of a period goes into the next)
		private void Recalculate()
		{
			TalleNorPeriod per = (TalleNorPeriod)cbobxPeriod.SelectedItem;
			if (chkbxImport.Checked)
			{
				foreach (TalleNorPeriod p in Periods(per))
				{
					// For a period of month 3 with billing day 15, i runs -1 then 0 and imports
					// months 2 and 3. For month 1, AddMonths(-1) gives month 12 of the year
					// before.
					for (int i = (AppSettings.BillingDate != 1) ? -1 : 0; i <= 0; i++)
					{
						DateTime month = new DateTime(p.Year, p.Month, 1).AddMonths(i);
						DbConn.tallenor_importPhoneLogIntoCallLog(AppSettings.CurrentProfileID, AppSettings.ImsiMCC, AppSettings.ImsiMNC, true, month.Month, month.Year);
					}
				}
				// The list is rebuilt because the import can add periods. per was read before the
				// rebuild, so the second Periods call still applies the same choice to the new
				// list.
				FillPeriods();
			}
			// Each call calculates and stores one period and sets the refresh flags again.
			foreach (TalleNorPeriod p in Periods(per))
				DbConn.calculatePeriod(p);
		}

		private void CloseMe()
		{
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmRecalculate();
		}

		private void menuItemRecalculate_Click(object sender, System.EventArgs e)
		{
			// Recalculation runs to the end before the form closes.
			Recalculate();
			CloseMe();
		}

		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}
	}
}
