/*
 * Lets the user pick an existing profile or location from a combo box, or type a name for a new
 * one, and then switch to it. One class serves both kinds: the SetupType given to the protected
 * constructor chooses the texts, the combo contents and the store path. OK runs StoreProfile or
 * StoreLocation and then closes the form through the main form; Cancel only closes it. When the
 * main form is in a new-SIM-card or new-network event, storing also ties the choice to that event
 * and clears the event's flag and its bit in the AcdCommand registry value.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	/// <summary>
	/// Base of the profile and the location setup wizard: choose an existing profile (location) or create a new
	/// one by name, and switch to it. Opened for a new SIM card (network), the SIM's IMSI (the current network)
	/// goes with it. The location wizard ends in the profile AppSettings.LocationSwBackToProfileID.
	/// </summary>
	public class FrmTalleNorSetupWizard : TalleNorSubForm
	{
		public enum SetupType { Profile, Location }

		private SetupType m_Type;
		private bool initDone = false;
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private AutoSizeLabel lblText;
		private RadioButton rdoExisting;
		private ComboBox cbobxExisting;
		private RadioButton rdoNew;
		private TalleNorTextBox tboNew;
		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		/// <summary>
		/// Protected, so only derived classes can create the wizard.
		/// </summary>
		protected FrmTalleNorSetupWizard(TalleNorForm parent, SetupType type)
		{
			m_Type = type;
			doClose = true;
			Bullet = globals.BulletSetup;
			Text = (type == SetupType.Profile) ? ResourcesUI.GetResourceString("FrmSetupWizard.HeadProfile") : ResourcesUI.GetResourceString("FrmSetupWizard.HeadLocation");
			ParentForm = parent;
		}

		public override string HelpText
		{
			get
			{
				return (m_Type == SetupType.Profile) ? ResourcesUI.GetResourceString("FrmSetupWizard.HelpProfile") : ResourcesUI.GetResourceString("FrmSetupWizard.HelpLocation");
			}
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);

			menuItemOK = new MenuItem();
			menuItemOK.Text = ResourcesUI.GetResourceString("FrmSetupWizard.menuOK");
			menuItemOK.Click += new EventHandler(menuItemOK_Click);
			men.MenuItems.Add(menuItemOK);

			menuItemCancel = new MenuItem();
			menuItemCancel.Text = ResourcesUI.GetResourceString("FrmSetupWizard.menuCancel");
			menuItemCancel.Click += new EventHandler(menuItemCancel_Click);
			men.MenuItems.Add(menuItemCancel);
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
			FillValues();
		}

		/// <summary>
		/// Both radio buttons share pnlContent as their container, so checking one unchecks the
		/// other.
		/// </summary>
		private void InitializeComponentS()
		{
			lblText = new AutoSizeLabel();
			rdoExisting = new RadioButton();
			cbobxExisting = new ComboBox();
			rdoNew = new RadioButton();
			tboNew = new TalleNorTextBox();
			pnlContent.Controls.Add(tboNew);
			pnlContent.Controls.Add(rdoNew);
			pnlContent.Controls.Add(cbobxExisting);
			pnlContent.Controls.Add(rdoExisting);
			pnlContent.Controls.Add(lblText);

			lblText.AutoHeight = true;
			lblText.Bounds = new System.Drawing.Rectangle(0, 5, 220, 16);
			lblText.Text = (m_Type == SetupType.Profile) ? ResourcesUI.GetResourceString("FrmSetupWizard.lblTextProfile") : ResourcesUI.GetResourceString("FrmSetupWizard.lblTextLocation");

			rdoExisting.Bounds = new System.Drawing.Rectangle(0, 33, 220, 18);
			rdoExisting.Text = ResourcesUI.GetResourceString("FrmSetupWizard.rdoExisting");
			cbobxExisting.Bounds = new System.Drawing.Rectangle(16, 53, 204, 22);

			rdoNew.Bounds = new System.Drawing.Rectangle(0, 81, 220, 18);
			rdoNew.Text = ResourcesUI.GetResourceString("FrmSetupWizard.rdoNew");
			tboNew.Bounds = new System.Drawing.Rectangle(16, 101, 204, 21);
		}

		/// <summary>
		/// Stacks the controls from top to bottom under the label, whose height can grow with
		/// AutoHeight. Each Top reads the Bottom of the control above it, so the order of these
		/// lines matters. The combo box and text box keep the 16-pixel indent: with w = 220 they
		/// are 204 wide.
		/// </summary>
		private void doResize()
		{
			if (pnlContent != null && lblText != null)
			{
				int w = pnlContent.InnerWidth;
				int h = pnlContent.InnerHeight;
				if (w != lastContWidth || h != lastContHeight)
				{
					lblText.Width = w;
					rdoExisting.Top = lblText.Bottom + 12;
					cbobxExisting.Top = rdoExisting.Bottom + 2;
					rdoNew.Top = cbobxExisting.Bottom + 6;
					tboNew.Top = rdoNew.Bottom + 2;
					rdoExisting.Width = rdoNew.Width = w;
					cbobxExisting.Width = tboNew.Width = w - tboNew.Left;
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

		/// <summary>
		/// Each call resets the form to "existing" and selects the combo entry whose ID matches the
		/// current profile or location. If no entry matches, the index stays as the fill left it.
		/// </summary>
		private void FillValues()
		{
			rdoExisting.Checked = true;
			uint ID;
			if (m_Type == SetupType.Profile)
			{
				TalleNorProfileLI.FillProfileComboBox(cbobxExisting);
				tboNew.Text = ResourcesUI.GetResourceString("FrmSetupWizard.txtNewProfile");
				ID = AppSettings.CurrentProfileID;
			}
			else
			{
				TalleNorLocationLI.FillLocationComboBox(cbobxExisting, AppSettings.CurrentProfileID);
				tboNew.Text = ResourcesUI.GetResourceString("FrmSetupWizard.txtNewLocation");
				ID = AppSettings.CurrentLocationID;
			}
			// There is no break, so if several entries match, the last one stays selected.
			for (int i = 0; i < cbobxExisting.Items.Count; i++)
				if (ItemID(cbobxExisting.Items[i]) == ID)
					cbobxExisting.SelectedIndex = i;
		}

		/// <summary>
		/// Expects a profile or location list item; anything that is not a profile item is read as
		/// a location item.
		/// </summary>
		private static uint ItemID(object item)
		{
			return (item is TalleNorProfileLI) ? ((TalleNorProfileLI)item).ProfileID : ((TalleNorLocationLI)item).LocationID;
		}

		// the device event is handled: its bit of AcdCommand cleared
		private static void EndAcdCommand(int bit)
		{
			RegistryState acd = new RegistryState("HKEY_CURRENT_USER\\Software\\Ralvato\\CymeLin", "AcdCommand", true);
			acd.CurrentValue = (int)acd.CurrentValue & ~bit;
			acd.Dispose();
		}

		private void StoreProfile()
		{
			uint PID;
			if (rdoNew.Checked)
			{
				long ID = -1;
				// If the profile cannot be created, nothing is switched, but menuItemOK_Click
				// still closes the form.
				if (!DbConn.CreateNewProfile(ref ID, tboNew.Text, false))
					return;
				PID = (uint)ID;
			}
			else
				PID = ItemID(cbobxExisting.SelectedItem);

			if (AppSettings.MainForm.inEventNewSimcard)
			{
				DbConn.CurrentProfilesDT.CurrentID = PID;
				DataRowView drv = DbConn.CurrentProfilesDT.CurrentDataRow;
				// The row is fetched before all active flags are cleared and marked active after,
				// so the chosen profile ends up as the one set active here.
				DbConn.CurrentProfilesDT.ClearAllIsActiveFlags();
				drv["IMSI"] = AppSettings.SimCardIMSI;
				drv["ISACTIVE"] = true;
				DbConn.CurrentProfilesDT.UpdateCurrentRow();
				EndAcdCommand(1);
				AppSettings.MainForm.inEventNewSimcard = false;
			}
			DbConn.CurrentProfilesDT = null;
			AppSettings.SwitchToProfile(PID);
		}

		/// <summary>
		/// A new location is an empty row named from the text box, plus the default destinations.
		/// All six destination IDs are written to one variable and not used.
		/// </summary>
		private void StoreLocation()
		{
			uint LID;
			if (rdoNew.Checked)
			{
				long ID = -1;
				if (!DbConn.CurrentLocationsDT.AddEmptyRow(ref ID))
					return;
				DbConn.CurrentLocationsDT.CurrentID = ID;
				DbConn.CurrentLocationsDT.CurrentDataRow["NAME"] = tboNew.Text;
				DbConn.CurrentLocationsDT.UpdateCurrentRow();
				uint DestID;
				DbConn.AddDefDestinationsToLocation(AppSettings.CurrentProfileID, (uint)ID, out DestID, out DestID, out DestID, out DestID, out DestID, out DestID);
				LID = (uint)ID;
			}
			else
				LID = ItemID(cbobxExisting.SelectedItem);

			if (AppSettings.MainForm.inEventNewNetwork)
			{
				// ActiveProfileDirtyFlag is set only when AddDefMccMncToLocation reports true; the
				// event bit and flag are cleared either way.
				if (DbConn.AddDefMccMncToLocation(AppSettings.CurrentProfileID, LID))
					AppSettings.ActiveProfileDirtyFlag = true;
				EndAcdCommand(2);
				AppSettings.MainForm.inEventNewNetwork = false;
			}
			// If the location wizard was started for another profile, the app switches back to
			// that profile, and LID is not switched to.
			if (AppSettings.LocationSwBackToProfileID != AppSettings.CurrentProfileID)
				AppSettings.SwitchToProfile(AppSettings.LocationSwBackToProfileID);
			else
				AppSettings.SwitchToLocation(LID);
		}

		private void CloseMe()
		{
			FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
			if (m_Type == SetupType.Profile)
				main.closeFrmProfileSetupWizard();
			else
				main.closeFrmLocationSetupWizard();
		}

		private void menuItemOK_Click(object sender, EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			// The wait cursor is shown during the store, and CloseMe runs even when the store
			// returned early.
			if (m_Type == SetupType.Profile)
				StoreProfile();
			else
				StoreLocation();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();
			CloseMe();
		}

		private void menuItemCancel_Click(object sender, EventArgs e)
		{
			CloseMe();
		}
	}
}
