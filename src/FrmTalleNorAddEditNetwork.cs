/*
 * Edits one row of the current location-network table: its ID, name, MCC and MNC. The MCC/MNC pair
 * comes either from the SIM card, through the actual-network radio button, or from two text boxes
 * the user fills in. InitializeContent builds the controls on its first call and then calls
 * FillValues on every call, so each showing reloads the selected row. StoreValues writes the pair
 * back unless another record already holds it. The vbp flag, shared by FillValues and every change
 * handler, stops changes made by code from being treated as user input. Done closes the dialog
 * only when StoreValues returns true.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Microsoft.WindowsMobile.Status;


namespace tallenor
{
	/// <summary>
	/// Summary description for FrmTalleNorAddEditNetwork.
	/// </summary>
	public class FrmTalleNorAddEditNetwork : TalleNorSubForm
	{
		/// <summary>
		/// ID of the row being edited, set by FillValues. StoreValues compares it with the ID that
		/// existsMCCMNC finds, so a record may keep its own MCC/MNC pair.
		/// </summary>
		uint RecordID = 0;
		string ActualNetworkName = "";	// Netzname des verbundenen Netzes
		string ManualNetworkName = "";	// manueller Name für MCC/MNC des Frameworks
		/// <summary>
		/// Becomes true only when the user types in tboNetwork. From then on, selecting the
		/// actual-network radio keeps the typed name instead of switching back to
		/// ActualNetworkName.
		/// </summary>
		bool NetworkNameManualEntered = false; // Indikator zum Hervorheben des vom Benutzer eingegebenen Namens

		#region Windows Controls

		private AutoSizeLabel	lblWhichNetwork;		// Hinweistext

		private AutoSizeLabel	lblMCC;					// Text 'MCC'
		private AutoSizeLabel	lblMNC;					// Text 'MNC'

		private System.Windows.Forms.RadioButton rdoActualNetwork;	// wählt die ActualNetwork-Werte
		private AutoSizeLabel	lblActNetMCC;				// zeigt das aktuelle MCC
		private AutoSizeLabel	lblActNetMNC;				// zeigt das aktuelle MNC

		private System.Windows.Forms.RadioButton rdoManual;		// wählt manuelle Werte
		private TalleNorTextBox		tboManualMCC;
		private TalleNorTextBox		tboManualMNC;

		private System.Windows.Forms.Panel	pnlNetwork;			// Auswahlfeld für manuell/tatsächlich

		private AutoSizeLabel	lblNetwork;					// Name
		private TalleNorTextBox		tboNetwork;

		private System.Windows.Forms.MenuItem menuItemDone;			// Fertig
		private System.Windows.Forms.MenuItem menuItemMenu;			// Menü
		private System.Windows.Forms.MenuItem menuItemDeleteNetwork;	// Löschen
		#endregion	

		//======================================================================
		// Help
		//======================================================================
		public override string HelpText
		{
			get { return ResourcesUI.GetResourceString("FrmAddEditNetwork.Help"); }
		}

		//======================================================================
		// SetMenu
		//======================================================================
		override public void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			
			// Done saves and closes. Menu only opens a submenu, which holds the delete item.
			menuItemDone = new System.Windows.Forms.MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.menuDone");
			menuItemDone.Click += new System.EventHandler(this.menuItemOK_Click);

			menuItemMenu = new System.Windows.Forms.MenuItem();
			menuItemMenu.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.menuMenu");
			menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

			menuItemDeleteNetwork = new System.Windows.Forms.MenuItem();
			menuItemDeleteNetwork.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.menuDeleteNetwork");
			menuItemDeleteNetwork.Click += new System.EventHandler(this.menuItemDeleteNetwork_Click);

			// Hauptmenü Untermenü
			menuItemMenu.MenuItems.Add(menuItemDeleteNetwork);

			men.MenuItems.Add(menuItemDone);
			men.MenuItems.Add(menuItemMenu);

		}

		//======================================================================
		// InitializeContent
		//====================================================================== 
		bool initDone = false;
		/// <summary>
		/// Controls are created once, guarded by initDone. The row values are reloaded on every
		/// call, so reopening the dialog for a different selected row shows that row.
		/// </summary>
		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;
				
				InitializeComponentS();
				setControlColors();
				pnlContent.CollectControls();
				doResize();

			}

			doResize();								// wichtig zum erstmaligen Zeichnen!
			FillValues();

		}

		
		//======================================================================
		// Construktoren
		//======================================================================

		public FrmTalleNorAddEditNetwork()
		{
			isDialogStyle	= true;
			doClose			= true;

			Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.Head");
		}

		public FrmTalleNorAddEditNetwork(TalleNorForm parent): this()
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
			// Both radio buttons sit in pnlNetwork, so they form one mutually exclusive group. The
			// TextChanged and CheckedChanged handlers wired below also fire when FillValues sets
			// values in code, which is why vbp exists.
			this.pnlNetwork = new System.Windows.Forms.Panel();
			this.lblActNetMNC = new AutoSizeLabel();
			this.lblActNetMCC = new AutoSizeLabel();
			this.rdoActualNetwork = new System.Windows.Forms.RadioButton();
			this.tboManualMNC = new TalleNorTextBox();
			this.tboManualMCC = new TalleNorTextBox();
			this.rdoManual = new System.Windows.Forms.RadioButton();
			this.lblMNC = new AutoSizeLabel();
			this.lblMCC = new AutoSizeLabel();
			this.lblWhichNetwork = new AutoSizeLabel();
			this.tboNetwork = new TalleNorTextBox();
			this.lblNetwork = new AutoSizeLabel();
			this.pnlNetwork.Controls.Add(this.tboManualMNC);
			this.pnlNetwork.Controls.Add(this.lblActNetMNC);
			this.pnlNetwork.Controls.Add(this.lblActNetMCC);
			this.pnlNetwork.Controls.Add(this.tboManualMCC);
			this.pnlNetwork.Controls.Add(this.rdoActualNetwork);
			this.pnlNetwork.Controls.Add(this.rdoManual);
			this.pnlNetwork.Location = new System.Drawing.Point(0, 50);
			this.pnlNetwork.Size = new System.Drawing.Size(223, 56);
			//
			// tboNetwork
			//
			this.tboNetwork.Location = new Point(111, 104);
			this.tboNetwork.Size = new Size(112, 21);
			this.tboNetwork.TextChanged += new System.EventHandler(this.tboNetwork_TextChanged);
			//
			// lblNetwork
			//
			this.lblNetwork.Location = new System.Drawing.Point(3, 107);
			this.lblNetwork.Size = new System.Drawing.Size(106, 18);
			this.lblNetwork.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.lblNetwork") + ":";
			//
			// rdoManual
			//
			this.rdoManual.Location = new System.Drawing.Point(0, 27);
			this.rdoManual.Size = new System.Drawing.Size(72, 22);
			this.rdoManual.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.rdoManual") + ":";
			this.rdoManual.CheckedChanged += new System.EventHandler(this.rdoManual_CheckedChanged);
			//
			// rdoActualNetwork
			//
			this.rdoActualNetwork.Location = new System.Drawing.Point(0, 0);
			this.rdoActualNetwork.Size = new System.Drawing.Size(117, 22);
			this.rdoActualNetwork.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.rdoActualNetwork") + ":";
			this.rdoActualNetwork.CheckedChanged += new System.EventHandler(this.rdoActualNetwork_CheckedChanged);
			//
			// tboManualMNC
			//
			this.tboManualMNC.Location = new System.Drawing.Point(186, 27);
			this.tboManualMNC.Size = new System.Drawing.Size(37, 21);
			this.tboManualMNC.TextChanged += new System.EventHandler(this.tboManualMNC_TextChanged);
			//
			// tboManualMCC
			//
			this.tboManualMCC.Location = new System.Drawing.Point(143, 27);
			this.tboManualMCC.Size = new System.Drawing.Size(37, 21);
			this.tboManualMCC.TextChanged += new System.EventHandler(this.tboManualMCC_TextChanged);
			//
			// lblActNetMNC
			//
			this.lblActNetMNC.Location = new System.Drawing.Point(188, 3);
			this.lblActNetMNC.Size = new System.Drawing.Size(37, 21);
			//
			// lblActNetMCC
			//
			this.lblActNetMCC.Location = new System.Drawing.Point(145, 3);
			this.lblActNetMCC.Size = new System.Drawing.Size(37, 21);
			//
			// lblMNC
			//
			this.lblMNC.Location = new System.Drawing.Point(188, 34);
			this.lblMNC.Size = new System.Drawing.Size(35, 18);
			this.lblMNC.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.lblMNC");
			//
			// lblMCC
			//
			this.lblMCC.Location = new System.Drawing.Point(145, 34);
			this.lblMCC.Size = new System.Drawing.Size(35, 18);
			this.lblMCC.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.lblMCC");
			//
			// lblWhichNetwork
			//
            this.lblWhichNetwork.AutoHeight = true;
			this.lblWhichNetwork.Location = new System.Drawing.Point(3, 7);
			this.lblWhichNetwork.Size = new System.Drawing.Size(220, 35);
			this.lblWhichNetwork.Text = ResourcesUI.GetResourceString("FrmAddEditNetwork.lblWhichNetwork");
			//
			// Inhalt
			//
			this.pnlContent.Controls.Add(this.tboNetwork);
			this.pnlContent.Controls.Add(this.lblNetwork);
			this.pnlContent.Controls.Add(this.pnlNetwork);
			this.pnlContent.Controls.Add(this.lblMNC);
			this.pnlContent.Controls.Add(this.lblMCC);
			this.pnlContent.Controls.Add(this.lblWhichNetwork);
		}
		//======================================================================
		// CurrentDataTable
		//======================================================================
		private TalleNorLocationNetworkDT CurrentDataTable
		{
			// Read from DbConn on every access, so it always reflects the table DbConn holds at
			// that moment.
			get { return DbConn.CurrentLocationNetworksDT; }
		}
		//======================================================================
		// SelectedRow
		//======================================================================
		private int SelectedRow
		{
			// The setter ignores negative values. The getter returns -1 when there is no table,
			// which makes CurrentDataRow return null.
			set { if (value >= 0) CurrentDataTable.CurrentRow = value; }
			get { if (CurrentDataTable != null) return CurrentDataTable.CurrentRow; else return -1; }
		}

        //======================================================================
		// CurrentDataRow
		//======================================================================
		private DataRowView CurrentDataRow
		{
			// The index is applied to DefaultView, so it refers to the view's sorted and filtered
			// order, not to the order of the underlying table. The result is null when there is no
			// table or no selected row.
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
			// While vbp is true, setting the text boxes and radio buttons below skips the
			// handlers. Without this, filling tboManualMCC would force the manual radio on.
			vbp = true;
			DataRowView row = CurrentDataRow;

			if (row != null)
			{
				RecordID = (UInt32)row["ID"];
				ManualNetworkName = (string)row["NAME"];
				ActualNetworkName = AppSettings.OperatorName;
				
				// With no operator name available, the name stored in the row is used for the
				// actual-network choice as well.
				if (ActualNetworkName == "")
				{
					ActualNetworkName = ManualNetworkName;
				}

				ushort manMCC = (ushort)row["MCC"];
				ushort manMNC = (ushort)row["MNC"];
				string tMCC = "";
				string tMNC = "";

				// A new record shows an MCC or MNC of 0 as a blank box, while an existing record
				// shows the number even when it is 0. For example, a new record with 0/0 gives ""
				// and "", whereas an existing record with 123/45 gives "123" and "45".
				if ((bool)row["NEWRECORD"])
				{
					if (manMCC > 0)
						tMCC += manMCC;

					if (manMNC > 0)
						tMNC += manMNC;
				}
				else		// alter Datensatz
				{
					tMCC += manMCC;
					tMNC += manMNC;
				}

                ushort actSCmcc = AppSettings.SimCardMCC;
                ushort actSCmnc = AppSettings.SimCardMNC;
                bool exists = false;
                uint IDfound = 0;

                // When existsMCCMNC reports the SIM card's pair as already stored, the
                // actual-network option is disabled and the manual option is forced.
                DbConn.existsMCCMNC(actSCmcc, actSCmnc, out exists, out IDfound);
                if (exists)                // tatsächliches Netz nicht anbieten, wenn es schon angelegt ist
                {
                    rdoManual.Checked = true;
                    rdoActualNetwork.Enabled = false;
                }
                else
                {
                    rdoActualNetwork.Enabled = true;
                    // For example, a new record with both boxes blank preselects the
                    // actual-network radio.
                    if (tMCC == "" && tMNC == "")
                        rdoActualNetwork.Checked = true;
                    else
                        rdoManual.Checked = true;
                }
                // These labels always show the SIM numbers, whichever radio is chosen. StoreValues
                // parses them back when the actual-network radio is checked.
                lblActNetMCC.Text = "" + actSCmcc;
                lblActNetMNC.Text = "" + actSCmnc;
                tboManualMCC.Text = tMCC;
                tboManualMNC.Text = tMNC;

                if (rdoActualNetwork.Checked)
                {
                    tboNetwork.Text = ActualNetworkName;
                }
                else
                {
                    tboNetwork.Text = ManualNetworkName;
                }

			}
			vbp = false;
		}

		//======================================================================
		// StoreValues
		//======================================================================
		// false : MCC/MNC schon vergeben, Fenster wieder offen lassen
		// true  : Werte gespeichert oder neues Netz verworfen, zurück zum Hauptmenü
		private bool StoreValues()
		{
			// Takes the pair from the manual boxes or from the SIM labels, according to the radio
			// button, and checks it for duplicates. It then saves through a cloned row. On a
			// duplicate it asks the user whether to keep editing or to give up.
			bool ret = true, Delete = true;

			ushort manMCC = 0, manMNC = 0;
			if (rdoManual.Checked)
			{
				manMCC = ValueFormatter.ParseStringToUshort(tboManualMCC.Text);
				manMNC = ValueFormatter.ParseStringToUshort(tboManualMNC.Text);
			}
			else
			{
				manMCC = ValueFormatter.ParseStringToUshort(lblActNetMCC.Text);
				manMNC = ValueFormatter.ParseStringToUshort(lblActNetMNC.Text);
			}

			// Only the Cancel branch of the duplicate warning can set this back to true.
			Delete = false;
			
			// Vergewisserung, dass das Netz nicht schon vorhanden ist
			bool exists = false;
			uint IDfound = 0;
			
			DbConn.existsMCCMNC(manMCC, manMNC, out exists, out IDfound);
			// The save is accepted when the pair is unused or belongs to this same record. For
			// example, editing record 5 with 123/45 saves when the match found has ID 5, but warns
			// when it has ID 7.
			if (!exists || RecordID == IDfound)
			{
				DataRowView row = CurrentDataRow;
				if (row != null)
				{
					// Edits go into a clone that is passed to UpdateRow. The view row is changed
					// only if UpdateRow succeeds, so a failed update leaves the displayed row as
					// it was.
					DataRow workRow = CurrentDataTable.CloneRow(row.Row);
					if (workRow != null)
					{
						workRow["NEWRECORD"] = false;
						workRow["NAME"] = tboNetwork.Text;
						workRow["MCC"] = manMCC;
						workRow["MNC"] = manMNC;

						if (CurrentDataTable.UpdateRow(workRow))
						{
							// These comparisons must run before the copy-back below overwrites
							// row. A new record or a changed MCC/MNC marks the profile as changed,
							// but a change to the name alone does not.
							bool dirty = false;
							if ( (bool)row["NEWRECORD"] == true ) dirty = true;
							if ( (ushort)row["MCC"] != (ushort)workRow["MCC"] ) dirty = true;
							if ( (ushort)row["MNC"] != (ushort)workRow["MNC"] ) dirty = true;
							if (dirty)
							{
								AppSettings.CurrentProfileDirtyFlag = true;	// Veränderungsindikator setzen
							}
							row["NEWRECORD"] = false;
							row["NAME"] = (string)workRow["NAME"];
							row["MCC"] = (ushort)workRow["MCC"];
							row["MNC"]= (ushort)workRow["MNC"];
						}
					}
				}
			}
			else
			{	// Informationsfenster anzeigen
				ret = false;
				string mText = ResourcesUI.GetResourceString("FrmAddEditNetwork.msgCantAddText");
				// OK returns false and keeps the dialog open for correction. Cancel returns true
				// so the dialog closes.
				if (DialogResult.Cancel == MessageBox.Show(mText, 
					ResourcesUI.GetResourceString("FrmAddEditNetwork.msgCantAddHead"), 
					MessageBoxButtons.OKCancel,
					MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
				{
					// Only a record that is still new is deleted on Cancel. An existing record
					// closes unchanged.
					Delete = (CurrentDataRow != null) && (bool)CurrentDataRow["NEWRECORD"];
					ret = true;
				}
			}
		
			// neues Netz löschen
			if (Delete && CurrentDataTable != null)
			{
				CurrentDataTable.DeleteCurrentRow();
			}

			return ret;
		}

		//======================================================================
		// setControlColors
		//======================================================================
		void setControlColors()
		{
		}

		//======================================================================
		// doResize
		//======================================================================
		int lastContWidth = 0;
		int lastContHeight = 0;
		/// <summary>
		/// Relayout runs only when the inner size of pnlContent differs from the cached size. The
		/// null checks cover calls made before InitializeComponentS has created the label. For
		/// example, an inner width of 240 with a label Left of 3 gives the label a width of 237.
		/// </summary>
		void doResize()
		{
			if (pnlContent != null && lblWhichNetwork != null)
			{
			int w = pnlContent.InnerWidth;
			int h = pnlContent.InnerHeight;
            if (w != lastContWidth || h != lastContHeight)
            {
                lblWhichNetwork.Width = w - lblWhichNetwork.Left;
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
			// ParentForm must be a FrmTalleNorMain, or the cast throws InvalidCastException. The
			// main form closes this dialog.
			FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
			main.closeFrmAddEditNetwork();
		}

		//======================================================================
		// menuItemOK_Click
		//======================================================================
		private void menuItemOK_Click(object sender, EventArgs e)
		{
			// The dialog stays open when StoreValues reports a duplicate that the user chose to
			// correct.
			if (StoreValues())
				CloseMe();
		}

		//======================================================================
		// menuItemMenu_Click
		//======================================================================
		private void menuItemMenu_Click(object sender, EventArgs e)
		{
		}

		//======================================================================
		// menuItemDeleteNetwork_Click
		//======================================================================
		private void menuItemDeleteNetwork_Click(object sender, EventArgs e)
		{
			if (CurrentDataTable != null)
			{
				// The changed-profile flag is set only when a row was actually deleted. The dialog
				// closes either way.
				if (CurrentDataTable.DeleteCurrentRow())
				{
					AppSettings.CurrentProfileDirtyFlag = true;	// Veränderungsindikator setzen
				}

			}
			CloseMe();
		}

		//============================================================================
		// tboManualMCC_TextChanged
		//============================================================================
		private void tboManualMCC_TextChanged(object sender, EventArgs e)
		{
			// Typing an MCC selects the manual radio. vbp is held around the change so that the
			// radio handlers do not replace the name box while the user types.
			if (!vbp)
			{
				vbp = true;
				rdoManual.Checked = true;
				vbp = false;
			}
		}
		
		//============================================================================
		// tboManualMNC_TextChanged
		//============================================================================
		private void tboManualMNC_TextChanged(object sender, EventArgs e)
		{
			if (!vbp)
			{
				vbp = true;
				rdoManual.Checked = true;
				vbp = false;
			}
		}

		//============================================================================
		// tboNetwork_TextChanged
		//============================================================================
		private void tboNetwork_TextChanged(object sender, EventArgs e)
		{
			// Only edits made by the user are kept as the manual name and counted as a manually
			// entered name. Text set by FillValues or by the radio handlers is skipped.
			if (!vbp)
			{
				ManualNetworkName = tboNetwork.Text;
				NetworkNameManualEntered = true;
			}
		}
        
        //============================================================================
		// rdoManual_CheckedChanged
		//============================================================================
        private void rdoManual_CheckedChanged(object sender, EventArgs e)
        {
            // CheckedChanged fires both when the button is checked and when it is unchecked, and
            // in each case the name box is set to ManualNetworkName.
            if (!vbp)
            {
                vbp = true;
                tboNetwork.Text = ManualNetworkName;
                vbp = false;
            }
        }
        
        //============================================================================
		// rdoActualNetwork_CheckedChanged
		//============================================================================
        private void rdoActualNetwork_CheckedChanged(object sender, EventArgs e)
        {
            if (!vbp)
            {
                vbp = true;
                // A name the user has typed wins over the operator name, so switching radios does
                // not discard it.
                if (NetworkNameManualEntered)
                {
                    tboNetwork.Text = ManualNetworkName;
                }
                else
                {
                    tboNetwork.Text = ActualNetworkName;
                }
                vbp = false;
            }
        }
	}
}
