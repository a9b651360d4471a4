/*
 * Asks the user what to do when the SIM card's operator codes are not in the list of locations.
 * One choice adds the codes to an existing location picked from a combo box, which is preselected
 * with the home location or else the first location. The other choice creates a new location. On
 * OK, the first choice updates the database and a registry command value and re-enables
 * new-network handling. The second switches to the active profile and opens the location setup
 * wizard. Both paths then close this screen through the main form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Threading;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	public class FrmTalleNorNewNetworkDetected : TalleNorSubForm
	{

		public override string HelpText
		{
			get
			{
				// Empty help text makes hasHelp in the base class return false.
				return "";
			}
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);	// clear menus
			menuItemOK = new MenuItem();
			menuItemOK.Text = "OK";
			menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
			men.MenuItems.Add(menuItemOK);
		}

		bool vbp = false;
		bool initDone = false;
		int lastContWidth = 0;
		int lastContHeight = 0;

		public FrmTalleNorNewNetworkDetected() : base()
		{
			this.isDialogStyle = true;
			this.doClose = true;
			this.Text = "New Network detected";
		}

		public FrmTalleNorNewNetworkDetected(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		public override void InitializeContent()
		{
			// Controls are created once; later calls only lay out again and reset the choices to
			// their defaults.
			if(!this.initDone)
			{
				this.initDone=true;
				InitializeComponentS();
				this.pnlContent.CollectControls();
				this.doResize();
			}
			this.doResize();
			this.FillValues();
		}

		private AutoSizeLabel lblText;
		private System.Windows.Forms.RadioButton rdoExisting;
		private System.Windows.Forms.ComboBox cbobxExisting;
		private System.Windows.Forms.RadioButton rdoNew;
		private System.Windows.Forms.Panel pnlRadios;
		private MenuItem menuItemOK;

		#region Initialize Components
		private void InitializeComponentS()
		{
			this.lblText = new AutoSizeLabel();
			this.pnlRadios = new System.Windows.Forms.Panel();
			this.cbobxExisting = new System.Windows.Forms.ComboBox();
			this.rdoExisting = new System.Windows.Forms.RadioButton();
			this.rdoNew = new System.Windows.Forms.RadioButton();
			this.pnlContent.Controls.Add(this.pnlRadios);
			this.pnlContent.Controls.Add(this.lblText);
			//
			//lblText
			//
			this.lblText.AutoHeight = true;
			this.lblText.Bounds = new System.Drawing.Rectangle(0,5,220,57);
			// The operator codes are read when the controls are built, so later calls to
			// InitializeContent keep the text from the first display.
			this.lblText.Text = "Your current operator's MCC-MNC [" + AppSettings.SimCardMCC +"-"+AppSettings.SimCardMNC+"] is not in the list. Add it to existing location or create a new location?";
			//
			//pnlRadios
			//
			this.pnlRadios.Controls.Add(this.rdoNew);
			this.pnlRadios.Controls.Add(this.cbobxExisting);
			this.pnlRadios.Controls.Add(this.rdoExisting);
			this.pnlRadios.Location = new System.Drawing.Point(0, 70);
			this.pnlRadios.Size = new System.Drawing.Size(220, 56);
			//
			//cbobxExisting
			//
			this.cbobxExisting.Location = new System.Drawing.Point(109, 2);
			this.cbobxExisting.Size = new System.Drawing.Size(109, 22);
			//
			//rdoExisting
			//
			this.rdoExisting.Location = new System.Drawing.Point(0, 2);
			this.rdoExisting.Size = new System.Drawing.Size(112, 18);
			this.rdoExisting.Text = "Add to existing";
			//
			//rdoNew
			//
			this.rdoNew.Location = new System.Drawing.Point(0, 29);
			this.rdoNew.Size = new System.Drawing.Size(91, 18);
			this.rdoNew.Text = "Create New";
		}
		#endregion

		#region Fill, Get Values
		private void FillValues()
		{
			// local variables
			vbp=true;	// set var before paint to TRUE
			// Every FillValues call resets the choice to the existing-location option, whatever
			// was picked before.
			this.rdoExisting.Checked=true;	// >>> default
			TalleNorLocationLI.FillLocationComboBox(this.cbobxExisting, AppSettings.ActiveProfileID);
			uint dfltLocationID = AppSettings.HomeLocationID(AppSettings.ActiveProfileID);
			// The ID is unsigned, so this test only catches 0, which is treated as no home
			// location.
			if(dfltLocationID<=0) dfltLocationID = AppSettings.FirstLocationID(AppSettings.ActiveProfileID);
			this.setCbobxLocation(dfltLocationID);
			vbp=false;	// set var before paint to FALSE
		}

		private void setCbobxLocation(uint LocationID)
		{
			vbp=true;
			// An empty list leaves the selection untouched.
			if(this.cbobxExisting.Items.Count>0)
			{
				int indeks=0;
				// Linear search for the matching ID. If nothing matches, indeks ends at
				// Items.Count and becomes -1, which leaves the combo box with no selection.
				for(; indeks<this.cbobxExisting.Items.Count; indeks++)
				{
					TalleNorLocationLI item = (TalleNorLocationLI)this.cbobxExisting.Items[indeks];
					if(item.LocationID==LocationID) break;
				}
				if(indeks>=this.cbobxExisting.Items.Count || indeks<0) indeks=-1;
				this.cbobxExisting.SelectedIndex=indeks;
			}
			vbp=false;
		}
		#endregion

		#region Resize, Move, Paint
		private void doResize()
		{
			if(this.pnlContent!=null && this.lblText!=null)
			{
				int pnlContentInnerWidth = this.pnlContent.InnerWidth;
				int pnlContentInnerHeight = this.pnlContent.InnerHeight;
				if(pnlContentInnerWidth != this.lastContWidth || pnlContentInnerHeight != this.lastContHeight)
				{
					// resize control depending on parent width
					if(this.pnlContent.Height>pnlContentInnerHeight) this.lblText.Width = pnlContentInnerWidth-2;
					else this.lblText.Width = pnlContentInnerWidth; 
					int top = this.lblText.Bottom + 12;
					this.pnlRadios.Width = this.lblText.Width;
					this.pnlRadios.Top = top;
					// The combo box fills the rest of the radio panel to the right of its left
					// edge, e.g. a 220 px panel and left 109 give a width of 111.
					this.cbobxExisting.Width = this.pnlRadios.Width - this.cbobxExisting.Left;
					this.pnlContent.doResize();
					this.lastContWidth = pnlContentInnerWidth;
					this.lastContHeight = pnlContentInnerHeight;
				}
			}
		}
		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}
		#endregion

		#region Menu
		private void CloseMe()
		{
			FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
			MainForm.closeFrmNewNetworkDetected();
		}

		private void menuItemOK_Click(object sender, EventArgs e)
		{
			if(this.rdoExisting.Checked)
			{
				// DoEvents lets the wait cursor appear before the database and registry work
				// starts.
				Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
				TalleNorLocationLI l = (TalleNorLocationLI)this.cbobxExisting.SelectedItem;
				// With no selected item, loc is 0 and nothing is added; the profile is marked
				// dirty only when the add reports success.
				uint loc = (l != null) ? l.LocationID : 0;
				if(loc>0 && DbConn.AddDefMccMncToLocation(AppSettings.ActiveProfileID, loc)) AppSettings.ActiveProfileDirtyFlag=true;
				RegistryState nRegKey = new RegistryState("HKEY_CURRENT_USER\\Software\\Ralvato\\CymeLin", "AcdCommand", true);
				int rCom = (int)nRegKey.CurrentValue;
				// Only the bit with value 2 is cleared, and the other bits keep their state. The
				// value is written back only when that bit was set.
				if((rCom&2)==2)
				{
					nRegKey.CurrentValue=rCom & (~2);
                    Thread.Sleep(0);
				}
				nRegKey.Dispose();
				AppSettings.MainForm.inEventNewNetwork = false;	// allow new events (never mind where)
				Cursor.Current = Cursors.Default;
                Application.DoEvents();
			}
			else
			{
				// Records the current profile ID before switching to the active profile and
				// opening the wizard.
				AppSettings.LocationSwBackToProfileID = AppSettings.CurrentProfileID;
				AppSettings.SwitchToProfile(AppSettings.ActiveProfileID);
				FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
				MainForm.openFrmLocationSetupWizard();
			}
			// Runs for both choices; in the new-location case it runs after the wizard has been
			// opened.
			this.CloseMe();
		}
		#endregion
	}
}
