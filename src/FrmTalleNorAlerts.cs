/*
 * Edits the alert settings held in AppSettings: a master on/off switch, three individual alerts,
 * and the limit each alert uses. InitializeContent builds the controls once, then on every call
 * lays them out again and reloads the stored values, so any unsaved edits are replaced. FillValues
 * decodes the AlertsActive bit mask into the checkboxes. StoreValues encodes the mask back and
 * persists everything through AppSettings.StoreAlertSettings. Both menu items end by asking the
 * main form to close this one, and the vbp flag stops the master checkbox handler from reacting
 * while FillValues loads values.
 */
using System;
using System.Drawing;
using System.Resources;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Status;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorAlerts: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmAlerts.Help"); }
		}

		private AutoSizeCheckBox chkbxAlertsActive;
		private AutoSizeCheckBox chkbxAlertMinutes;
		private TalleNorTextBox tboMinutesIncl;
		private AutoSizeLabel lblMinutesIncl;
		private AutoSizeCheckBox chkbxAlertMonthlyBill;
		private TalleNorTextBox tboMonthlyBill;
		private AutoSizeLabel lblMonthlyBillCurrency;
		private TalleNorMultilineCheckBox chkbxAlertMonthlyEstimated;
		private TalleNorTextBox tboMonthlyEstimated;
		private AutoSizeLabel lblMonthlyEstimatedCurrency;


		/// <summary>
		/// True while FillValues writes into the controls, so chkbxAlertsActive_CheckStateChanged
		/// ignores the changes this causes; FillValues applies the enabled state itself.
		/// </summary>
		private bool vbp = false;
		/// <summary>
		/// Set on the first InitializeContent call so the controls are created and added to
		/// pnlContent only once per form instance.
		/// </summary>
		private bool initDone = false;

		/// <summary>
		/// Panel inner size at the last layout pass; doResize skips its work while the size still
		/// matches these values.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		/// <summary>
		/// Adds OK, which saves and closes, and Cancel, which closes without saving, after the
		/// items the base form adds.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmAlerts.menuOK");
			menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmAlerts.menuCancel");
			menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(menuItemOK);
			men.MenuItems.Add(menuItemCancel);
		}

		/// <summary>
		/// The one-time block must run before FillValues, because FillValues relies on controls
		/// that InitializeComponentS creates. The second doResize does nothing unless the panel
		/// size changed since the first, because doResize compares against the cached size.
		/// </summary>
		public override void InitializeContent()
		{
			if (! initDone)
			{
				initDone = true;
				InitializeComponentS();
				setControlColors();
				pnlContent.CollectControls();
				doResize();
			}
			doResize();
			FillValues();
		}
		public FrmTalleNorAlerts() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletPrefs;
			this.Text = ResourcesUI.GetResourceString("FrmAlerts.Head");
		}
		

		public FrmTalleNorAlerts(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the controls and adds them to pnlContent before positioning them; doResize later
		/// moves the text boxes and labels next to their checkboxes. The amount boxes get a
		/// FloatValidator and the minutes box a UintValidator.
		/// </summary>
		private void InitializeComponentS()
		{
			this.lblMonthlyEstimatedCurrency = new AutoSizeLabel();
			this.tboMonthlyEstimated = new TalleNorTextBox();
			this.chkbxAlertMonthlyEstimated = new TalleNorMultilineCheckBox();
			this.lblMonthlyBillCurrency = new AutoSizeLabel();
			this.tboMonthlyBill = new TalleNorTextBox();
			this.chkbxAlertMonthlyBill = new AutoSizeCheckBox();
			this.lblMinutesIncl = new AutoSizeLabel();
			this.tboMinutesIncl = new TalleNorTextBox();
			this.chkbxAlertMinutes = new AutoSizeCheckBox();
			this.chkbxAlertsActive = new AutoSizeCheckBox();
			//
			// Add all components to pnlContent
			//
			pnlContent.Controls.Add(this.lblMonthlyEstimatedCurrency);
			pnlContent.Controls.Add(this.tboMonthlyEstimated);
			pnlContent.Controls.Add(this.chkbxAlertMonthlyEstimated);
			pnlContent.Controls.Add(this.lblMonthlyBillCurrency);
			pnlContent.Controls.Add(this.tboMonthlyBill);
			pnlContent.Controls.Add(this.chkbxAlertMonthlyBill);
			pnlContent.Controls.Add(this.lblMinutesIncl);
			pnlContent.Controls.Add(this.tboMinutesIncl);
			pnlContent.Controls.Add(this.chkbxAlertMinutes);
			pnlContent.Controls.Add(this.chkbxAlertsActive);
			// 
			// lblMonthlyEstimatedCurrency
			// 
			this.lblMonthlyEstimatedCurrency.Location = new System.Drawing.Point(126, 84);
			this.lblMonthlyEstimatedCurrency.Size = new System.Drawing.Size(36, 18);
			// The currency symbol is read only here, when the controls are built; FillValues does
			// not refresh it.
			this.lblMonthlyEstimatedCurrency.Text = AppSettings.CurrencySymbol;
			// 
			// tboMonthlyEstimated
			// 
			this.tboMonthlyEstimated.Location = new System.Drawing.Point(100, 81);
			this.tboMonthlyEstimated.Size = new System.Drawing.Size(48, 21);
			this.tboMonthlyEstimated.Validator = new FloatValidator();
			// 
			// chkbxAlertMonthlyEstimated
			// 
			this.chkbxAlertMonthlyEstimated.Location = new System.Drawing.Point(10, 73);
			this.chkbxAlertMonthlyEstimated.Size = new System.Drawing.Size(140, 38);
			this.chkbxAlertMonthlyEstimated.Text = ResourcesUI.GetResourceString("FrmAlerts.chkbxAlertMonthlyEstimated");
			// 
			// lblMonthlyBillCurrency
			// 
			this.lblMonthlyBillCurrency.Location = new System.Drawing.Point(126, 55);
			this.lblMonthlyBillCurrency.Size = new System.Drawing.Size(36, 18);
			this.lblMonthlyBillCurrency.Text = AppSettings.CurrencySymbol;
			// 
			// tboMonthlyBill
			// 
			this.tboMonthlyBill.Location = new System.Drawing.Point(100, 52);
			this.tboMonthlyBill.Size = new System.Drawing.Size(48, 21);
			this.tboMonthlyBill.Validator = new FloatValidator();
			// 
			// chkbxAlertMonthlyBill
			// 
			this.chkbxAlertMonthlyBill.Location = new System.Drawing.Point(10, 54);
			this.chkbxAlertMonthlyBill.Size = new System.Drawing.Size(63, 22);
			this.chkbxAlertMonthlyBill.Text = ResourcesUI.GetResourceString("FrmAlerts.chkbxAlertMonthlyBill");
			// 
			// lblMinutesIncl
			// 
			this.lblMinutesIncl.Location = new System.Drawing.Point(126, 33);
			this.lblMinutesIncl.Size = new System.Drawing.Size(36, 18);
			this.lblMinutesIncl.Text = ResourcesUI.GetResourceString("FrmAlerts.lblMinutesIncl");
			// 
			// tboMinutesIncl
			// 
			this.tboMinutesIncl.Location = new System.Drawing.Point(100, 30);
			this.tboMinutesIncl.Size = new System.Drawing.Size(28, 21);
			this.tboMinutesIncl.Validator = new UintValidator();
			// 
			// chkbxAlertMinutes
			// 
			this.chkbxAlertMinutes.Location = new System.Drawing.Point(10, 32);
			this.chkbxAlertMinutes.Size = new System.Drawing.Size(63, 22);
			this.chkbxAlertMinutes.Text = ResourcesUI.GetResourceString("FrmAlerts.chkbxAlertMinutes");
			// 
			// chkbxAlertsActive
			// 
			this.chkbxAlertsActive.Location = new System.Drawing.Point(3, 6);
			this.chkbxAlertsActive.Size = new System.Drawing.Size(128, 22);
			this.chkbxAlertsActive.Text = ResourcesUI.GetResourceString("FrmAlerts.chkbxAlertsActive");
			// Only the master checkbox has a handler; the other checkboxes change nothing until
			// StoreValues reads them.
			this.chkbxAlertsActive.CheckStateChanged += new System.EventHandler(this.chkbxAlertsActive_CheckStateChanged);

		}

		/// <summary>
		/// Toggles everything except the master checkbox, so the individual alerts and limits can
		/// be edited only while the master switch is on.
		/// </summary>
		private void enableControls(bool enabled)
		{
			this.chkbxAlertMinutes.Enabled = enabled;
			this.tboMinutesIncl.Enabled = enabled;
			this.lblMinutesIncl.Enabled = enabled;
			this.chkbxAlertMonthlyBill.Enabled = enabled;
			this.tboMonthlyBill.Enabled = enabled;
			this.lblMonthlyBillCurrency.Enabled = enabled;
			this.chkbxAlertMonthlyEstimated.Enabled = enabled;
			this.tboMonthlyEstimated.Enabled = enabled;
			this.lblMonthlyEstimatedCurrency.Enabled = enabled;
		}
		/// <summary>
		/// Bits of AlertsActive: 1 is the master switch, 2 the minutes alert, 4 the monthly bill
		/// alert and 8 the estimated monthly alert. For example, a stored 5 (1 + 4) checks the
		/// master and bill boxes and clears the other two. Each bit is tested on its own, so the
		/// sub-alerts keep their stored state even when bit 1 is off.
		/// </summary>
		private void FillValues()
		{
			vbp = true;
			int a = AppSettings.AlertsActive;
			if ((a & 1) == 1) {
				chkbxAlertsActive.Checked = true;
			} else {
				chkbxAlertsActive.Checked = false;
			}
			// Applied here explicitly because vbp suppresses the handler that would otherwise
			// react to the Checked change above.
			enableControls(chkbxAlertsActive.Checked);

			if ((a & 2) == 2) {
				chkbxAlertMinutes.Checked = true;
			} else {
				chkbxAlertMinutes.Checked = false;
			}

			if ((a & 4) == 4) {
				chkbxAlertMonthlyBill.Checked = true;
			} else {
				chkbxAlertMonthlyBill.Checked = false;
			}

			if ((a & 8) == 8) {
				chkbxAlertMonthlyEstimated.Checked = true;
			} else {
				chkbxAlertMonthlyEstimated.Checked = false;
			}

			tboMinutesIncl.Text = "" + AppSettings.AlertMinutes;
			tboMonthlyBill.Text = "" + AppSettings.AlertMonthlyBill;
			tboMonthlyEstimated.Text = "" + AppSettings.AlertMonthlyEstimated;
			vbp = false;
		}
		/// <summary>
		/// Rebuilds the mask from zero, so only bits 1, 2, 4 and 8 survive a save. For example,
		/// checking the master and estimated boxes yields 1 + 8 = 9. All four settings are assigned
		/// before StoreAlertSettings persists them.
		/// </summary>
		private void StoreValues()
		{
			int newvalue = 0;
			if (chkbxAlertsActive.Checked) {
				newvalue += 1;
			}
			if (chkbxAlertMinutes.Checked) {
				newvalue += 2;
			}
			if (chkbxAlertMonthlyBill.Checked) {
				newvalue += 4;
			}
			if (chkbxAlertMonthlyEstimated.Checked) {
				newvalue += 8;
			}
			AppSettings.AlertsActive = newvalue;
			AppSettings.AlertMinutes = ValueFormatter.ParseStringToInt(tboMinutesIncl.Text);
			AppSettings.AlertMonthlyBill = ValueFormatter.ParseStringToFloat(tboMonthlyBill.Text);
			AppSettings.AlertMonthlyEstimated = ValueFormatter.ParseStringToFloat(tboMonthlyEstimated.Text);
			AppSettings.StoreAlertSettings();
		}

		private void setControlColors()
		{
			chkbxAlertsActive.ForeColor = globals.ColorAllTypo;
			chkbxAlertMinutes.ForeColor = globals.ColorAllTypo;
		}

		/// <summary>
		/// Works only once the controls exist, with chkbxAlertsActive as the marker, and only when
		/// the panel's inner size differs from the cached one. A panel that first reports 0 by 0 is
		/// therefore not laid out until its size changes. For example, a checkbox at Left 10 with
		/// Width 63 puts the minutes box at 10 + 63 - 1 = 72, and with that box's width of 28 the
		/// label lands at 72 + 28 + 1 = 101.
		/// </summary>
		private void doResize()
		{
			if ((this.pnlContent != null) && (this.chkbxAlertsActive != null)) {
				int w = this.pnlContent.InnerWidth;
				int h = this.pnlContent.InnerHeight;
				
				if ((w != lastContWidth) || (h != lastContHeight)){
					// adjust width and position of Textboxes and Labels 
					// to fit their contents
					tboMinutesIncl.Left = this.chkbxAlertMinutes.Left + this.chkbxAlertMinutes.Width -1 ;
					this.lblMinutesIncl.Left = tboMinutesIncl.Left + tboMinutesIncl.Width + 1;

					tboMonthlyBill.Left = this.chkbxAlertMonthlyBill.Left + this.chkbxAlertMonthlyBill.Width - 1;
					this.lblMonthlyBillCurrency.Left = tboMonthlyBill.Left + tboMonthlyBill.Width + 1;

					tboMonthlyEstimated.Left = this.chkbxAlertMonthlyEstimated.Left + this.chkbxAlertMonthlyEstimated.Width + 1;
					lblMonthlyEstimatedCurrency.Left = tboMonthlyEstimated.Left + tboMonthlyEstimated.Width + 1;

					// The panel's own layout runs after its children are moved; the size is then
					// cached so repeated events with the same size are skipped.
					this.pnlContent.doResize();
					lastContWidth = w;
					lastContHeight = h;
				}
			}
		}
		//******************************************************
		//
		// Event Handlers
		//
		//******************************************************
			
		protected override void OnPnlContentResize(System.EventArgs e)
		{
			doResize();
		}

		/// <summary>
		/// Closing is handled by the main form; the cast throws InvalidCastException if ParentForm
		/// is not an FrmTalleNorMain.
		/// </summary>
		private void CloseMe()
		{
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmAlerts();
		}

		private void menuItemOK_Click(object sender, System.EventArgs e)
		{
			StoreValues();
			CloseMe();
		}

		/// <summary>
		/// Leaves AppSettings untouched; the controls are refilled from the stored values the next
		/// time InitializeContent runs.
		/// </summary>
		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}

		/// <summary>
		/// Ignored while vbp is set; for user clicks, the dependent controls follow the master
		/// checkbox immediately.
		/// </summary>
		private void chkbxAlertsActive_CheckStateChanged(object sender, EventArgs e)
		{
			if (!vbp) {
				enableControls(chkbxAlertsActive.Checked);
			}
		}

	}
}
