/*
 * Edits the selected profile row: its name and its IMSI, which is taken either from the SIM card
 * in the slot or from a text box. InitializeContent builds the controls once and calls FillValues
 * on every call. Done always runs StoreValues and then closes through the main form. After a
 * successful save, StoreValues also sets the lowest bit of a registry value. Delete unmounts the
 * profile and deletes it through DbConn before removing its row. The vbp flag keeps FillValues'
 * own text changes from forcing the manual radio on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Microsoft.WindowsMobile.Status;
using Microsoft.Win32;


namespace tallenor
{
	/// <summary>
	/// Summary description for FrmAddEditProfile.
	/// </summary>
	public class FrmTalleNorAddEditProfile : TalleNorSubForm
	{
		/// <summary>
		/// FillValues sets this to true only for a row whose ISACTIVE is false. SetMenu copies its
		/// value into the delete item's Enabled property when the menu is built, so the value at
		/// that moment is the one that counts.
		/// </summary>
		bool DeleteEnabled = false;

		#region Windows Controls

		private AutoSizeLabel	lblProfile;					// Name
		private TalleNorTextBox		tboProfile;

		private AutoSizeLabel	lblIMSI;					// Hinweistext

		private AutoSizeRadioButton rdoActualInSlot;		// wählt die tatsächliche SlotInst
		private AutoSizeLabel	lblActualInSlot;			// enthält den tatsächlichen Inhalt

		private AutoSizeRadioButton rdoManual;				// wählt manuelle Werte
		private TalleNorTextBox		tboManual;

		private System.Windows.Forms.Panel	pnlIMSI;			// Auswahlfeld für manuell/tatsächlich

		private System.Windows.Forms.MenuItem menuItemDone;				// Fertig
		private System.Windows.Forms.MenuItem menuItemMenu;				// Menü
		private System.Windows.Forms.MenuItem menuItemDeleteProfile;	// Löschen
		#endregion	

		//======================================================================
		// Help
		//======================================================================
		public override string HelpText
		{
			get { return ResourcesUI.GetResourceString("FrmAddEditProfile.Help"); }
		}

		//======================================================================
		// SetMenu
		//======================================================================
		override public void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			
			menuItemDone = new System.Windows.Forms.MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.menuDone");
			menuItemDone.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemMenu = new System.Windows.Forms.MenuItem();
			menuItemMenu.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.menuMenu");
			menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

			menuItemDeleteProfile = new System.Windows.Forms.MenuItem();
			menuItemDeleteProfile.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.menuDeleteProfile");
			menuItemDeleteProfile.Click += new System.EventHandler(this.menuItemDeleteProfile_Click);
			menuItemDeleteProfile.Enabled = DeleteEnabled;

			// Hauptmenü Untermenü
			menuItemMenu.MenuItems.Add(menuItemDeleteProfile);

			men.MenuItems.Add(menuItemDone);
			men.MenuItems.Add(menuItemMenu);

		}

		//======================================================================
		// InitializeContent
		//====================================================================== 
		bool initDone = false;
		/// <summary>
		/// Controls are built once, guarded by initDone. The row values are reloaded on every call.
		/// </summary>
		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;
				
				InitializeComponentS();
				pnlContent.CollectControls();
				doResize();

			}

			doResize();								// wichtig zum erstmaligen Zeichnen!
			FillValues();
		}

		
		//======================================================================
		// Construktoren
		//======================================================================

		public FrmTalleNorAddEditProfile()
		{
			isDialogStyle	= true;
			doClose			= true;

			Text = ResourcesUI.GetResourceString("FrmAddEditProfile.Head");
		}

		public FrmTalleNorAddEditProfile(TalleNorForm parent): this()
		{
			ParentForm =	parent;	// needed only by dialogs.
		}
		//======================================================================
		// Dispose
		//======================================================================
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		
		//======================================================================
		// InitializeComponentS
		//======================================================================
		void InitializeComponentS()
		{
			// Both radio buttons sit in pnlIMSI, so they form one exclusive group. Only tboManual
			// has a change handler; the radio buttons have none here.
			this.tboProfile = new TalleNorTextBox();
			this.lblProfile = new AutoSizeLabel();
			this.pnlIMSI = new System.Windows.Forms.Panel();
			this.lblActualInSlot = new AutoSizeLabel();
			this.tboManual = new TalleNorTextBox();
			this.rdoActualInSlot = new AutoSizeRadioButton();
			this.rdoManual = new AutoSizeRadioButton();
			this.lblIMSI = new AutoSizeLabel();
			// tboProfile
			this.tboProfile.Location = new System.Drawing.Point(104, 3);
			this.tboProfile.Size = new System.Drawing.Size(119, 21);
			// lblProfile
			this.lblProfile.Location = new System.Drawing.Point(3, 6);
			this.lblProfile.Size = new System.Drawing.Size(106, 18);
			this.lblProfile.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.lblProfile") + ":";
			// pnlIMSI
			this.pnlIMSI.Controls.Add(this.tboManual);
			this.pnlIMSI.Controls.Add(this.lblActualInSlot);
			this.pnlIMSI.Controls.Add(this.rdoManual);
			this.pnlIMSI.Controls.Add(this.rdoActualInSlot);
			this.pnlIMSI.Location = new System.Drawing.Point(0, 52);
			this.pnlIMSI.Size = new System.Drawing.Size(223, 54);
			// lblActualInSlot
			this.lblActualInSlot.Location = new System.Drawing.Point(106, 1);
			this.lblActualInSlot.Size = new System.Drawing.Size(117, 21);
			// tboManual
			this.tboManual.Location = new System.Drawing.Point(104, 25);
			this.tboManual.Size = new System.Drawing.Size(119, 21);
			this.tboManual.TextChanged += new System.EventHandler(this.tboManual_TextChanged);
			// rdoActualInSlot
			this.rdoActualInSlot.Location = new System.Drawing.Point(0, 0);
			this.rdoActualInSlot.Size = new System.Drawing.Size(117, 18);
			this.rdoActualInSlot.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.rdoActualInSlot") + ":";
			// rdoManual
			this.rdoManual.Location = new System.Drawing.Point(0, 27);
			this.rdoManual.Size = new System.Drawing.Size(72, 18);
			this.rdoManual.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.rdoManual") + ":";
			// lblIMSI
			this.lblIMSI.Location = new System.Drawing.Point(3, 34);
			this.lblIMSI.Size = new System.Drawing.Size(179, 18);
			this.lblIMSI.Text = ResourcesUI.GetResourceString("FrmAddEditProfile.lblIMSI");

			// pnlContent
			this.pnlContent.Controls.Add(this.tboProfile);
			this.pnlContent.Controls.Add(this.lblProfile);
			this.pnlContent.Controls.Add(this.pnlIMSI);
			this.pnlContent.Controls.Add(this.lblIMSI);
		}
		//======================================================================
		// CurrentDataTable
		//======================================================================
		private TalleNorProfileDT CurrentDataTable
		{
			get { return DbConn.CurrentProfilesDT; }
		}
		//======================================================================
		// SelectedRow
		//======================================================================
		private int SelectedRow
		{
			// Negative values are ignored by the setter. The getter returns -1 without a table,
			// which gives CurrentDataRow a null result.
			set { if (value >= 0) CurrentDataTable.CurrentRow = value; }
			get { if (CurrentDataTable != null) return CurrentDataTable.CurrentRow; else return -1; }
		}

        //======================================================================
		// CurrentDataRow
		//======================================================================
		private DataRowView CurrentDataRow
		{
			// The index refers to DefaultView order. The result is null without a table or without
			// a selected row.
			get 
			{ 
				DataRowView row = null;

				if (CurrentDataTable != null)
				{
					int rowIndex = SelectedRow;

					if (rowIndex >= 0)
					{
						row = CurrentDataTable.DefaultView[rowIndex];
					}
				}

				return row; 
			}
		}
		
		//============================================================================
		// FillValues
		//============================================================================
		private bool vbp = false;
		void FillValues()
		{
			vbp = true;
			DataRowView row = CurrentDataRow;

			if (row != null)
			{
				// Unused profiles can be deleted
				if ((bool)row["ISACTIVE"] == false)
					DeleteEnabled = true;

				string tIMSI = (string)row["IMSI"];
				string actSCimsi = AppSettings.SimCardIMSI;
				bool exists = false;
                
				// When existsIMSI reports the SIM card's IMSI as already stored, the slot option
				// is disabled and manual entry is forced.
				DbConn.existsIMSI(actSCimsi, out exists);
				if (exists)
				{
					rdoManual.Checked = true;
					rdoActualInSlot.Enabled = false;
				}
				else
				{
					rdoActualInSlot.Enabled = true;
					// A blank stored IMSI preselects the SIM-in-slot option.
					if (tIMSI == "")
						rdoActualInSlot.Checked = true;
					else
						rdoManual.Checked = true;
				}
				tboProfile.Text = (string)row["NAME"];
				lblActualInSlot.Text = actSCimsi;
				// This is set while vbp is still true, so tboManual_TextChanged does not override
				// the radio choice made above.
				tboManual.Text = tIMSI;
			}
			vbp = false;
		}

		//======================================================================
		// StoreValues
		//======================================================================
		private void StoreValues()
		{
			// Edits go into a cloned row. The IMSI comes from the text box or the slot label,
			// according to the radio button. The view row and the settings change only if
			// UpdateRow succeeds.
			DataRowView row = CurrentDataRow;
			if (row != null)
			{
				DataRow workRow = CurrentDataTable.CloneRow(row.Row);
				if (workRow != null)
				{
					workRow["NEWRECORD"] = false;
					workRow["NAME"] = tboProfile.Text;
					workRow["IMSI"] = lblActualInSlot.Text;
					if (rdoManual.Checked)
					{
						workRow["IMSI"] = tboManual.Text;
					}
					else
					{
						workRow["IMSI"] = lblActualInSlot.Text;
					}
					if (CurrentDataTable.UpdateRow(workRow))
					{
						row["NEWRECORD"] = false;
						row["NAME"] = (string)workRow["NAME"];
						row["IMSI"] = (string)workRow["IMSI"];
						// STATUSSORT is copied back from workRow together with the edited fields.
						row["STATUSSORT"] = (string)workRow["STATUSSORT"];

						// When the edited profile is the one currently in use, its name and IMSI
						// are mirrored into AppSettings.
						if (AppSettings.CurrentProfileID == (uint)row["ID"])
						{
							AppSettings.CurrentProfileName = (string)row["NAME"];
							AppSettings.CurrentProfileImsi = (string)row["IMSI"];
						}

						// The unboxing cast requires the stored value to be an int. OR-ing with 1
						// sets the lowest bit and keeps the others, so 4 becomes 5 and 5 stays 5.
						// Sleep(0) yields the rest of the time slice before the state object is
						// disposed.
						RegistryState myState = new RegistryState("HKEY_CURRENT_USER\\Software\\Ralvato\\CymeLin", "AcdCommand", true);
						int i = (int)myState.CurrentValue;
						myState.CurrentValue = i | 1;	//neuen Profiltest starten
						System.Threading.Thread.Sleep(0);
						myState.Dispose();
					}
				}
			}
		}

		//======================================================================
		// doResize
		//======================================================================
		int lastContWidth = 0;
		int lastContHeight = 0;
		/// <summary>
		/// Relayout runs only when the inner size changes. The null checks cover calls made before
		/// the controls exist.
		/// </summary>
		void doResize()
		{
			if (pnlContent != null && lblProfile != null)
			{
				int w = pnlContent.InnerWidth;
				int h = pnlContent.InnerHeight;
                if (w != lastContWidth || h != lastContHeight)
                {
                    pnlContent.doResize();
                    lastContWidth = w;
                    lastContHeight = h;
                }
			}
		}

		//======================================================================
		// OnPnlContentResize
		//======================================================================
		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}

		//============================================================================
		// ClosingMe
		//============================================================================
		void CloseMe()
		{
			// ParentForm must be a FrmTalleNorMain, or the cast throws InvalidCastException.
			FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
			main.closeFrmAddEditProfile();
		}

		//======================================================================
		// menuItemOK_Click
		//======================================================================
		private void menuItemOK_Click(object sender, EventArgs e)
		{
			// StoreValues returns nothing, so the dialog closes whether or not UpdateRow
			// succeeded.
			StoreValues();
			CloseMe();
		}

		//======================================================================
		// menuItemMenu_Click
		//======================================================================
		private void menuItemMenu_Click(object sender, EventArgs e)
		{
		}

		//======================================================================
		// menuItemDeleteProfile_Click
		//======================================================================
		private void menuItemDeleteProfile_Click(object sender, EventArgs e)
		{
			if (CurrentDataTable != null)
			{
				// The wait cursor is shown and DoEvents pumps messages so the cursor appears
				// before the database work starts.
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
				DataRowView row = CurrentDataRow;
				uint profileID = 0;
				if (row != null)
				{
					profileID = (UInt32)row["ID"];
					// The profile is unmounted before it is deleted. The row is removed only when
					// the delete returns ERROR_SUCCESS.
					DbConn.tallenor_unmount(profileID);
					int ret = DbConn.tallenor_deleteProfile(profileID);
					if (ret == DbConn.ERROR_SUCCESS)
					{
						if (CurrentDataTable.DeleteCurrentRow())
						{
							// Deleting the profile currently in use resets the current ID to 0.
							// The table's CurrentID is then synced to that ID.
							if (AppSettings.CurrentProfileID == profileID)
								AppSettings.CurrentProfileID = 0;
							CurrentDataTable.CurrentID = AppSettings.CurrentProfileID;
						}
					}
				}
				Cursor.Current = Cursors.Default;
				Application.DoEvents();

			}
			// Closes the dialog even when no row was selected or the delete failed.
			CloseMe();
		}

		//============================================================================
		// tboManual_TextChanged
		//============================================================================
		private void tboManual_TextChanged(object sender, EventArgs e)
		{
			// Typing an IMSI selects the manual radio. The flag is held so that the nested change
			// does not recurse into this handler.
			if (!vbp)
			{
				vbp = true;
				rdoManual.Checked = true;
				vbp = false;
			}
		}
	}
}
