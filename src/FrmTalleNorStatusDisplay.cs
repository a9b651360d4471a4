/*
 * Edits the status display settings: costs or remaining, whether a bar is shown, and the bar's
 * maximum total. FillValues loads the current AppSettings values on every InitializeContent, so
 * edits dropped by Cancel reappear as the stored values. OK writes the values back, stores them,
 * sets RefreshStatusDisplay and closes the form through the main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorStatusDisplay: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmStatusDisplay.Help"); }
		}

		private AutoSizeRadioButton rdoTypeCosts;
		private AutoSizeRadioButton rdoTypeRemaining;
		private AutoSizeCheckBox chkbxBar;
		private TalleNorTextBox tboBarMaxTotal;
		private AutoSizeLabel lblBarMaxTotalCurrency;

		private bool initDone = false;

		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.menuOK");
			menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.menuCancel");
			menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(menuItemOK);
			men.MenuItems.Add(menuItemCancel);
		}

		/// <summary>
		/// The controls are built once; the resize and the value refill run on every show.
		/// </summary>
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

		public FrmTalleNorStatusDisplay() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletPrefs;
			this.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.Head");
		}

		public FrmTalleNorStatusDisplay(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponentS()
		{
			this.rdoTypeCosts = new AutoSizeRadioButton();
			this.rdoTypeRemaining = new AutoSizeRadioButton();
			this.chkbxBar = new AutoSizeCheckBox();
			this.tboBarMaxTotal = new TalleNorTextBox();
			this.lblBarMaxTotalCurrency = new AutoSizeLabel();
			//
			// Add all components to pnlContent
			//
			pnlContent.Controls.Add(this.rdoTypeCosts);
			pnlContent.Controls.Add(this.rdoTypeRemaining);
			pnlContent.Controls.Add(this.chkbxBar);
			pnlContent.Controls.Add(this.tboBarMaxTotal);
			pnlContent.Controls.Add(this.lblBarMaxTotalCurrency);
			// 
			// rdoTypeCosts
			// 
			this.rdoTypeCosts.Location = new System.Drawing.Point(3, 6);
			this.rdoTypeCosts.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.rdoTypeCosts");
			// 
			// rdoTypeRemaining
			// 
			this.rdoTypeRemaining.Location = new System.Drawing.Point(3, 28);
			this.rdoTypeRemaining.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.rdoTypeRemaining");
			// 
			// chkbxBar
			// 
			this.chkbxBar.Location = new System.Drawing.Point(3, 56);
			this.chkbxBar.Text = ResourcesUI.GetResourceString("FrmStatusDisplay.chkbxBar");
			// 
			// tboBarMaxTotal
			// 
			this.tboBarMaxTotal.Location = new System.Drawing.Point(this.chkbxBar.Right + 1, 54);
			this.tboBarMaxTotal.Size = new System.Drawing.Size(48, 21);
			this.tboBarMaxTotal.Validator = new FloatValidator();
			// 
			// lblBarMaxTotalCurrency
			// 
			this.lblBarMaxTotalCurrency.Location = new System.Drawing.Point(this.tboBarMaxTotal.Right + 2, 57);
			this.lblBarMaxTotalCurrency.Size = new System.Drawing.Size(36, 18);
			this.lblBarMaxTotalCurrency.Text = AppSettings.CurrencySymbol;
		}

		private void FillValues()
		{
			// Only a type of 1 means "remaining"; 0 or any other value checks "costs".
			rdoTypeCosts.Checked = AppSettings.StatusDisplayType != 1;
			rdoTypeRemaining.Checked = AppSettings.StatusDisplayType == 1;
			// Any nonzero StatusDisplayBar value checks the box.
			chkbxBar.Checked = AppSettings.StatusDisplayBar != 0;
			tboBarMaxTotal.Text = "" + AppSettings.StatusDisplayBarMaxTotal;
		}

		private void StoreValues()
		{
			// Always written back as 0 or 1, whatever value was read.
			AppSettings.StatusDisplayType = rdoTypeRemaining.Checked ? 1 : 0;
			AppSettings.StatusDisplayBar = chkbxBar.Checked ? 1 : 0;
			AppSettings.StatusDisplayBarMaxTotal = ValueFormatter.ParseStringToFloat(tboBarMaxTotal.Text);
			AppSettings.StoreStatusDisplaySettings();
			// Set after the values are stored, so the flag marks the display for refresh with the
			// saved values.
			AppSettings.RefreshStatusDisplay = true;
		}

		private void CloseMe()
		{
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmStatusDisplay();
		}

		private void menuItemOK_Click(object sender, System.EventArgs e)
		{
			StoreValues();
			CloseMe();
		}

		private void menuItemCancel_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}
	}
}
