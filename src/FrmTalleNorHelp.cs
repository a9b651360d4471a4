/*
 * Shows the help text of whichever form the main form holds as refFrmActiveHelp, in a single
 * auto-height label inside the content panel. The text is read once, when InitializeContent first
 * builds the label; later calls only resize the label to the panel's inner width. Done asks the
 * parent main form to close this form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	/// <summary>
	/// Summary description for FrmTalleNorHelp.
	/// </summary>
	public class FrmTalleNorHelp : TalleNorSubForm
	{
		private System.Windows.Forms.MenuItem menuItemDone;
		public FrmTalleNorHelp()
		{
			isDialogStyle = true;
			doClose = true;

			Text = ResourcesUI.GetResourceString("FrmHelp.Head");
		}
		public FrmTalleNorHelp(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		//------------------------------------------------------------------------
		public override string HelpText
		{get{ return ResourcesUI.GetResourceString("FrmHelp.Help");}}
		//------------------------------------------------------------------------
		//------------------------------------------------------------------------

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmHelp.menuDone");
			menuItemDone.Click += new EventHandler(menuItemDone_Click);

			men.MenuItems.Add(menuItemDone);
		}

		//------------------------------------------------------------------------
		private bool vbp = false;
		//------------------------------------------------------------------------
		private bool initDone = false;
		//------------------------------------------------------------------------
		private int lastContWidth = 0;
		private int lastContHeight = 0;
		//------------------------------------------------------------------------
		public override void InitializeContent()
		{
			// The label is built only on the first call; every later call just re-runs doResize.
			if (!initDone)
					{
						initDone = true;
						InitializeComponentS();
					
						// Collect Items to the pnlContent to participate on Down-Resize
						pnlContent.CollectControls();
				
						doResize();
					}
					doResize();
				}
		//------------------------------------------------------------------------
		//------------------------------------------------------------------------
		private AutoSizeLabel lblHelpText;
		private void InitializeComponentS()
		{
			lblHelpText = new AutoSizeLabel();
			// The label is placed directly in pnlContent and grows in height to fit the text,
			// starting from a height of 16.
			lblHelpText.Parent = this.pnlContent;
			lblHelpText.AutoHeight = true;
			lblHelpText.Bounds = new Rectangle(0,0,220,16);
			// The parent must be a FrmTalleNorMain, and the text is copied only at build time, so
			// this label does not pick up later changes to the active form's help text.
			FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
			lblHelpText.Text = pf.refFrmActiveHelp.HelpText;
		}
		//------------------------------------------------------------------------
		private void doResize()
		{
			if ((pnlContent != null) && (lblHelpText != null))
			{
				int ContWidth = pnlContent.InnerWidth;
				int ContHeight = pnlContent.InnerHeight;
				if ((ContWidth != lastContWidth) || (ContHeight != lastContHeight))
				{
					// When pnlContent.Height is greater than its inner height, the label is made 2
					// px narrower than the inner width, e.g. 220 gives 218. Otherwise it takes the
					// full inner width.
					if (pnlContent.Height > ContHeight)
					{
						lblHelpText.Width = ContWidth - 2;
					}
					else
					{
						lblHelpText.Width = ContWidth;
					}
					// The panel's own resize runs after the label width is set, and the sizes are
					// stored so the next call with the same size skips this work.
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

		//------------------------------------------------------------------------
		private void CloseMe()
		{
				FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
				pf.closeFrmHelp();
		}
		//------------------------------------------------------------------------
		private void menuItemDone_Click(object sender, EventArgs e)
		{
			CloseMe();
		}

	}
}
