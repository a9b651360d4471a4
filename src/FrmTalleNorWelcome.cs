/*
 * A dialog-style form with one text label and an OK menu item, whose help text is empty. The label
 * is built once and on each resize stretched to the content width; the label's own AutoHeight sets
 * its height. OK calls AppSettings.SetFirstStart and then asks the main form to close this form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
	/// <summary>
	/// Welcome screen of the first start (shown when the ad launcher is not available).
	/// </summary>
	public class FrmTalleNorWelcome : TalleNorSubForm
	{
		private System.Windows.Forms.MenuItem menuItemOK;
		public FrmTalleNorWelcome()
		{
			isDialogStyle = true;
			doClose = true;

			Text = ResourcesUI.GetResourceString("FrmWelcome.Head");
		}
		public FrmTalleNorWelcome(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		//------------------------------------------------------------------------
		public override string HelpText
		{get{ return "";}}
		//------------------------------------------------------------------------

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmWelcome.menuOK");
			menuItemOK.Click += new EventHandler(menuItemOK_Click);

			men.MenuItems.Add(menuItemOK);
		}

		//------------------------------------------------------------------------
		private bool initDone = false;
		//------------------------------------------------------------------------
		private int lastContWidth = 0;
		private int lastContHeight = 0;
		//------------------------------------------------------------------------
		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;
				InitializeComponentS();

				pnlContent.CollectControls();

				doResize();
			}
			doResize();
		}
		//------------------------------------------------------------------------
		private AutoSizeLabel lblText;
		private void InitializeComponentS()
		{
			lblText = new AutoSizeLabel();
			// Setting Parent adds the label to pnlContent's controls, which has to happen before
			// CollectControls runs in InitializeContent.
			lblText.Parent = this.pnlContent;
			lblText.AutoHeight = true;
			lblText.Bounds = new Rectangle(0,5,220,16);
			lblText.Text = ResourcesUI.GetResourceString("FrmWelcome.lblText");
		}
		//------------------------------------------------------------------------
		private void doResize()
		{
			// Only the width is adapted; the size is stored after layout, so repeated calls with
			// the same size do nothing.
			if ((pnlContent != null) && (lblText != null))
			{
				int ContWidth = pnlContent.InnerWidth;
				int ContHeight = pnlContent.InnerHeight;
				if ((ContWidth != lastContWidth) || (ContHeight != lastContHeight))
				{
					lblText.Width = ContWidth;
					pnlContent.doResize();
					lastContWidth = ContWidth;
					lastContHeight = ContHeight;
				}
			}
		}
		//------------------------------------------------------------------------
		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}
		//------------------------------------------------------------------------
		private void CloseMe()
		{
			// Reached only from the OK item, and it runs before the main form is asked to close
			// the form.
			AppSettings.SetFirstStart();
			FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
			pf.closeFrmWelcome();
		}
		//------------------------------------------------------------------------
		private void menuItemOK_Click(object sender, EventArgs e)
		{
			CloseMe();
		}
	}
}
