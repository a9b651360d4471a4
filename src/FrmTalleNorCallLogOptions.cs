/*
 * Provides an options form with a single checkbox for hiding zero-second calls in the call log.
 * Its controls are built once and refilled from AppSettings each time the form is shown. OK stores
 * the setting and flags the call log for a refresh, while Cancel only closes; both close through
 * the main form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorCallLogOptions: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmCallLogOptions.Help"); }
		}

		private AutoSizeCheckBox chkbxHideZeroSecondCalls;

		private bool initDone = false;

		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmCallLogOptions.menuOK");
			menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmCallLogOptions.menuCancel");
			menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(menuItemOK);
			men.MenuItems.Add(menuItemCancel);
		}

		public override void InitializeContent()
		{
			// Controls are created only once; later calls only resize and reload the value,
			// dropping unsaved changes.
			if (! initDone)
			{
				initDone = true;
				InitializeComponentS();
				pnlContent.CollectControls();
			}
			pnlContent.doResize();
			FillValues();
		}

		public FrmTalleNorCallLogOptions() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletPrefs;
			this.Text = ResourcesUI.GetResourceString("FrmCallLogOptions.Head");
		}

		public FrmTalleNorCallLogOptions(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponentS()
		{
			this.chkbxHideZeroSecondCalls = new AutoSizeCheckBox();
			pnlContent.Controls.Add(this.chkbxHideZeroSecondCalls);
			// 
			// chkbxHideZeroSecondCalls
			// 
			this.chkbxHideZeroSecondCalls.Location = new System.Drawing.Point(3, 6);
			this.chkbxHideZeroSecondCalls.ForeColor = globals.ColorAllTypo;
			this.chkbxHideZeroSecondCalls.Text = ResourcesUI.GetResourceString("FrmCallLogOptions.chkbxHideZeroSecondCalls");
		}

		private void FillValues()
		{
			chkbxHideZeroSecondCalls.Checked = AppSettings.HideZeroSecondCalls;
		}

		private void StoreValues()
		{
			AppSettings.HideZeroSecondCalls = chkbxHideZeroSecondCalls.Checked;
			AppSettings.StoreCallLogOptions();
			// The flag is set after storing, so the call log is marked for refresh with the new
			// setting already saved.
			AppSettings.RefreshCallLog = true;
		}

		private void CloseMe()
		{
			// The parent passed to the constructor must be a FrmTalleNorMain, or this cast throws.
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmCallLogOptons();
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
