/*
 * Provides the settings form for the after-call display. One main checkbox turns its three
 * dependent controls on or off: the countdown, its seconds and the last-call info.
 * InitializeContent builds the controls once and refills them from AppSettings each time the form
 * is shown, so unsaved edits are dropped. OK writes all four values back and stores them, while
 * Cancel only closes; both close through the main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorAfterCallDisplay: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmAfterCallDisplay.Help"); }
		}

		private AutoSizeCheckBox chkbxAcdAppearance;
		private AutoSizeCheckBox chkbxAcdCountDown;
		private TalleNorTextBox tboAcdCountDownSeconds;
		private AutoSizeLabel lblAcdCountDownSeconds;
		private AutoSizeCheckBox chkbxAcdLastCallInfo;

		/// <summary>
		/// This is true while FillValues sets the controls, so the checkbox handler does not react
		/// to the values being loaded.
		/// </summary>
		private bool vbp = false;
		private bool initDone = false;

		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.menuOK");
			menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.menuCancel");
			menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(menuItemOK);
			men.MenuItems.Add(menuItemCancel);
		}

		public override void InitializeContent()
		{
			// Controls are created and collected only once; later calls only resize and reload the
			// values.
			if (! initDone)
			{
				initDone = true;
				InitializeComponentS();
				pnlContent.CollectControls();
			}
			pnlContent.doResize();
			FillValues();
		}

		public FrmTalleNorAfterCallDisplay() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletPrefs;
			this.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.Head");
		}

		/// <summary>
		/// The parent must be a FrmTalleNorMain, because CloseMe casts it to call back for closing.
		/// </summary>
		public FrmTalleNorAfterCallDisplay(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponentS()
		{
			this.chkbxAcdAppearance = new AutoSizeCheckBox();
			this.chkbxAcdCountDown = new AutoSizeCheckBox();
			this.tboAcdCountDownSeconds = new TalleNorTextBox();
			this.lblAcdCountDownSeconds = new AutoSizeLabel();
			this.chkbxAcdLastCallInfo = new AutoSizeCheckBox();
			//
			// Add all components to pnlContent
			//
			pnlContent.Controls.Add(this.chkbxAcdAppearance);
			pnlContent.Controls.Add(this.chkbxAcdCountDown);
			pnlContent.Controls.Add(this.tboAcdCountDownSeconds);
			pnlContent.Controls.Add(this.lblAcdCountDownSeconds);
			pnlContent.Controls.Add(this.chkbxAcdLastCallInfo);
			// 
			// chkbxAcdAppearance
			// 
			this.chkbxAcdAppearance.Location = new System.Drawing.Point(3, 6);
			this.chkbxAcdAppearance.ForeColor = globals.ColorAllTypo;
			this.chkbxAcdAppearance.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.chkbxAcdAppearance");
			this.chkbxAcdAppearance.CheckStateChanged += new System.EventHandler(this.chkbxAcdAppearance_CheckStateChanged);
			// 
			// chkbxAcdCountDown
			// 
			this.chkbxAcdCountDown.Location = new System.Drawing.Point(10, 32);
			this.chkbxAcdCountDown.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.chkbxAcdCountDown");
			// 
			// tboAcdCountDownSeconds
			// 
			this.tboAcdCountDownSeconds.Location = new System.Drawing.Point(this.chkbxAcdCountDown.Right + 1, 30);
			this.tboAcdCountDownSeconds.Size = new System.Drawing.Size(28, 21);
			this.tboAcdCountDownSeconds.Validator = new UintValidator();
			// 
			// lblAcdCountDownSeconds
			// 
			this.lblAcdCountDownSeconds.Location = new System.Drawing.Point(this.tboAcdCountDownSeconds.Right + 2, 33);
			this.lblAcdCountDownSeconds.Size = new System.Drawing.Size(60, 18);
			this.lblAcdCountDownSeconds.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.lblAcdCountDownSeconds");
			// 
			// chkbxAcdLastCallInfo
			// 
			this.chkbxAcdLastCallInfo.Location = new System.Drawing.Point(10, 56);
			this.chkbxAcdLastCallInfo.Text = ResourcesUI.GetResourceString("FrmAfterCallDisplay.chkbxAcdLastCallInfo");
		}

		private void enableControls(bool enabled)
		{
			this.chkbxAcdCountDown.Enabled = enabled;
			this.tboAcdCountDownSeconds.Enabled = enabled;
			this.lblAcdCountDownSeconds.Enabled = enabled;
			this.chkbxAcdLastCallInfo.Enabled = enabled;
		}

		private void FillValues()
		{
			vbp = true;
			// Any nonzero stored value counts as on; StoreValues writes back 1 or 0.
			chkbxAcdAppearance.Checked = AppSettings.AcdAppearance != 0;
			// This is called directly because vbp mutes the CheckStateChanged handler here.
			enableControls(chkbxAcdAppearance.Checked);
			chkbxAcdCountDown.Checked = AppSettings.AcdCountDown;
			tboAcdCountDownSeconds.Text = "" + AppSettings.AcdCountDownSeconds;
			chkbxAcdLastCallInfo.Checked = AppSettings.AcdLastCallInfo != 0;
			vbp = false;
		}

		private void StoreValues()
		{
			AppSettings.AcdAppearance = chkbxAcdAppearance.Checked ? 1 : 0;
			AppSettings.AcdCountDown = chkbxAcdCountDown.Checked;
			AppSettings.AcdCountDownSeconds = ValueFormatter.ParseStringToInt(tboAcdCountDownSeconds.Text);
			AppSettings.AcdLastCallInfo = chkbxAcdLastCallInfo.Checked ? 1 : 0;
			// The settings are saved once, after all four values are set.
			AppSettings.StoreAcdSettings();
		}

		private void CloseMe()
		{
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmAfterCallDisplay();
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

		private void chkbxAcdAppearance_CheckStateChanged(object sender, EventArgs e)
		{
			// Changes are ignored while values are loaded; otherwise each toggle enables or
			// disables the dependent controls at once.
			if (!vbp) {
				enableControls(chkbxAcdAppearance.Checked);
			}
		}
	}
}
