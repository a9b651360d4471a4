/*
 * Shows the installed version, an explanation text and a link that opens AppSettings.UpdateLink.
 * The controls are built once, on the first InitializeContent. After that, doResize stretches all
 * three to the content width whenever the size changes and places the link 8 pixels below the text
 * label, whose height can grow with AutoHeight. The only menu item, Done, asks the main form to
 * close the form.
 */
using System;
using System.Windows.Forms;

namespace tallenor
{
	/// <summary>
	/// Update CymeLin: shows the installed version; the link opens the update page (AppSettings.UpdateLink) in the browser.
	/// </summary>
	public class FrmTalleNorUpdate : TalleNorSubForm
	{
		private bool initDone = false;
		private int lastContWidth = 0;
		private int lastContHeight = 0;
		private AutoSizeLabel lblVersion;
		private AutoSizeLabel lblText;
		private TalleNorInetLink ilnkUpdate;
		private MenuItem menuItemDone;

		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmUpdate.Help");
			}
		}

		public FrmTalleNorUpdate(TalleNorForm parent)
		{
			doClose = true;
			Bullet = globals.BulletSetup;
			Text = ResourcesUI.GetResourceString("FrmUpdate.Head");
			ParentForm = parent;
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);

			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmUpdate.menuDone");
			menuItemDone.Click += new EventHandler(menuItemDone_Click);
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
			doResize();
		}

		private void InitializeComponentS()
		{
			lblVersion = new AutoSizeLabel();
			lblText = new AutoSizeLabel();
			ilnkUpdate = new TalleNorInetLink();
			pnlContent.Controls.Add(ilnkUpdate);
			pnlContent.Controls.Add(lblText);
			pnlContent.Controls.Add(lblVersion);

			lblVersion.Bounds = new System.Drawing.Rectangle(0, 5, 220, 16);
			lblVersion.Text = ResourcesUI.GetResourceString("FrmUpdate.lblVersion") + " " + AppSettings.VersionString;

			lblText.AutoHeight = true;
			lblText.Bounds = new System.Drawing.Rectangle(0, 30, 220, 16);
			lblText.Text = ResourcesUI.GetResourceString("FrmUpdate.lblText");

			ilnkUpdate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline);
			ilnkUpdate.InetAdress = AppSettings.UpdateLink;
			ilnkUpdate.Bounds = new System.Drawing.Rectangle(0, 60, 220, 18);
			ilnkUpdate.Text = ResourcesUI.GetResourceString("FrmUpdate.ilnkUpdate");
		}

		/// <summary>
		/// Does nothing before the controls exist or while the inner size stays the same; it stores
		/// the new size only after laying out.
		/// </summary>
		private void doResize()
		{
			if (pnlContent != null && lblText != null)
			{
				int w = pnlContent.InnerWidth;
				int h = pnlContent.InnerHeight;
				if (w != lastContWidth || h != lastContHeight)
				{
					lblVersion.Width = w;
					lblText.Width = w;
					ilnkUpdate.Width = w;
					// Follows lblText.Bottom, so it has to come after the label's width is set,
					// because with AutoHeight that width can change the label's height.
					ilnkUpdate.Top = lblText.Bottom + 8;
					pnlContent.doResize();
					lastContWidth = w;
					lastContHeight = h;
				}
			}
		}

		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}

		private void CloseMe()
		{
			FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
			main.closeFrmUpdate();
		}

		private void menuItemDone_Click(object sender, EventArgs e)
		{
			CloseMe();
		}
	}
}
