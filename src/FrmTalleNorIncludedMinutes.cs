/*
 * Edits the included voice minutes and SMS allowance of the current profile row in
 * DbConn.CurrentProfilesDT. InitializeContent builds the controls once and lays them out through
 * doResize; then FillValues copies the row into radio buttons, checkboxes and text boxes, turning
 * stored seconds into whole minutes. While the user edits, the change handlers keep the radio
 * choice, the unlimited checkboxes and the text boxes in step, using the vbp flag so that their
 * own changes to controls do not set each other off. On Done, or before switching to rollover
 * minutes, StoreValues writes the controls into a cloned row and passes it to UpdateRow. If that
 * succeeds, it marks the profile dirty when any field differs and copies the new values back into
 * the view row.
 */
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsCE.Forms;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace tallenor
{
    /// <summary>
    /// All controls are created in InitializeComponentS, not in the constructor, so every control
    /// field below stays null until InitializeContent runs for the first time.
    /// </summary>
    public class FrmTalleNorIncludedMinutes : TalleNorSubForm
    {
        /// <summary>
        /// Voice controls live inside pnlTimes and use coordinates relative to it, while the SMS
        /// row, the dividers and the unlimited legend sit directly on pnlContent; doResize adds
        /// pnlTimes.Left whenever it lines the two groups up.
        /// </summary>
        private Panel pnlTimes;
        /// <summary>
        /// FillValues checks one of the three radio buttons, and StoreValues reads rdoNoIncluded
        /// and rdoVoiceAnytime to decide what it writes.
        /// </summary>
        private AutoSizeRadioButton rdoNoIncluded;
        private AutoSizeRadioButton rdoVoiceAnytime;
        private AutoSizeRadioButton rdoVoicePeak;
        private TalleNorTextBox tboVoiceAnytime;
        private AutoSizeLabel lblVoiceAnytimeMin;
        private TalleNorTextBox tboVoicePeak;
        private AutoSizeLabel lblVoicePeakMin;
        private TalleNorTextBox tboVoiceOffpeak;
        private AutoSizeLabel lblVoiceOffpeakMin;
        private AutoSizeLabel lblVoiceOffpeak;
        private AutoSizeLabel lblVoiceWeekend;
        private TalleNorTextBox tboVoiceWeekend;
        private AutoSizeLabel lblVoiceWeekendMin;
        private TalleNorTextBox tboSMS;
        private AutoSizeLabel lblSMSPcs;
        private AutoSizeLabel lblSMS;
        /// <summary>
        /// Each unlimited checkbox pairs with one text box: when it is checked, FillTboValue shows
        /// txtUnlimited in the box and StoreTboValue leaves that column's count as it was in the
        /// cloned row.
        /// </summary>
        private CheckBox chkbxUnlimitedVoiceWeekend;
        private CheckBox chkbxUnlimitedVoiceOffpeak;
        private CheckBox chkbxUnlimitedVoicePeak;
        private CheckBox chkbxUnlimitedSMS;
        private CheckBox chkbxUnlimitedVoiceAnytime;
        private Panel divider1;
        private Panel divider2;
        private Panel divider3;
        /// <summary>
        /// Legend made of "= " plus the localized unlimited word, shown after pboUnlimitedArrow;
        /// doResize keeps both aligned to the SMS checkbox.
        /// </summary>
        private AutoSizeLabel lblEqualsUnlimited;
        private System.Windows.Forms.PictureBox pboUnlimitedArrow;

        private MenuItem menuItemDone;
        private MenuItem menuItemMenu;
        private MenuItem menuItemRolloverMinutes;

        /// <summary>
        /// Localized words filled by SetLanguage. InitializeComponentS copies them into labels and
        /// validators, so SetLanguage has to run first.
        /// </summary>
        private string txtUnlimited = "";
        private string txtMin = "";
        private string txtPCS = "";

        /// <summary>
        /// Guard that is true while the form itself changes control values (in FillValues and in
        /// every change handler), so the CheckStateChanged and TextChanged handlers ignore those
        /// changes instead of feeding back into each other.
        /// </summary>
        private bool vbp = false;
        /// <summary>
        /// Set by the first InitializeContent call so the controls are built and collected only
        /// once.
        /// </summary>
        private bool initDone = false;
        /// <summary>
        /// Inner size of pnlContent at the last layout pass; doResize does nothing while the size
        /// matches. Starting at 0 means the first non-zero size always triggers a layout.
        /// </summary>
        private int lastContWidth = 0;
        private int lastContHeight = 0;
        #region "Init"
        public FrmTalleNorIncludedMinutes()
        {
            this.doClose = true;
            this.Bullet = globals.BulletRatePlan;
            this.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.Head");
        }

        /// <summary>
        /// CloseMe and the rollover handler cast ParentForm to FrmTalleNorMain, so the parent
        /// passed here has to be one.
        /// </summary>
        public FrmTalleNorIncludedMinutes(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion

        #region "public properties"
        public override string HelpText
        {
            // Fetched from the resources on every read, so it follows the language active at that
            // moment.
            get
            {
                return (ResourcesUI.GetResourceString("FrmIncludedMinutes.Help"));
            }
        }

        #endregion

        #region "public methods"
        /// <summary>
        /// Builds a two-entry menu: Done saves and closes, while Menu opens a submenu whose only
        /// item saves and then switches to the rollover minutes form.
        /// </summary>
        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);

            //Ger‰temen¸ bauen
            menuItemDone = new MenuItem();
            menuItemDone.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.menuDone");
            menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

            menuItemMenu = new MenuItem();
            menuItemMenu.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.menuMenu");
            menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

            menuItemRolloverMinutes = new MenuItem();
            menuItemRolloverMinutes.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.menuRolloverMinutes");
            menuItemRolloverMinutes.Click += new System.EventHandler(this.menuItemRolloverMinutes_Click);
            // The rollover item is a child of menuItemMenu, not a top-level entry of men.
            menuItemMenu.MenuItems.Add(menuItemRolloverMinutes);

            men.MenuItems.Add(this.menuItemDone);
            men.MenuItems.Add(this.menuItemMenu);
        }

        public override void SetLanguage()
        {
            base.SetLanguage();

            // Any exception from the lookups is swallowed, which leaves the earlier values in
            // place (empty strings on first use). Texts already copied into built controls are not
            // refreshed here.
            try
            {
                this.txtUnlimited = ResourcesUI.GetResourceString("FrmIncludedMinutes.txtUnlimited");
                this.txtMin = ResourcesUI.GetResourceString("FrmIncludedMinutes.txtMin");
                this.txtPCS = ResourcesUI.GetResourceString("FrmIncludedMinutes.txtPCS");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Can be called repeatedly. The first call sets the language, builds the controls, lets
        /// pnlContent collect them and lays them out. Every call then runs doResize again and
        /// reloads the controls from the stored profile row, overwriting anything typed but not
        /// saved.
        /// </summary>
        public override void InitializeContent()
        {
            if (!this.initDone)
            {
                this.initDone = true;

                // Must come before InitializeComponentS, because label texts and validators copy
                // txtUnlimited, txtMin and txtPCS when the controls are created.
                SetLanguage();
                this.InitializeComponentS();
                this.pnlContent.CollectControls();

                doResize();
            }

            // After the first-time branch this repeats the layout only if pnlContent's inner size
            // has changed since the last pass.
            doResize();

            FillValues();
        }
        #endregion

        #region "private properties"
        /// <summary>
        /// get the actual ProfileDataTable from the Database
        /// </summary>
        private TalleNorProfileDT CurrentDataTable
        {
            get
            {
                // Read fresh on every access, so the form always works on whatever table DbConn
                // holds at that moment; callers check it for null.
                return (DbConn.CurrentProfilesDT);
            }
        }

        /// <summary>
        /// gets or sets the actual selected row (= outer scroll pos) 
        /// </summary>
        private int SelectedRow
        {
            get
            {
                // Reading has a side effect: it first sets the table's CurrentID to
                // AppSettings.CurrentProfileID, so the returned CurrentRow follows the active
                // profile. It returns -1 when there is no table.
                if (CurrentDataTable != null)
                {
                    CurrentDataTable.CurrentID = AppSettings.CurrentProfileID;
                    return (CurrentDataTable.CurrentRow);
                }
                else
                {
                    return (-1);
                }
            }
            set
            {
                // Negative values are ignored, so writing back the getter's -1 has no effect.
                if (value >= 0)
                {
                    CurrentDataTable.CurrentRow = value;
                }
            }
        }

        /// <summary>
        /// gets the actual selected DataRowView (the outer selected row) from the DataTable
        /// </summary>
        private System.Data.DataRowView CurrentDataRow
        {
            get
            {
                // Stays null when the table is missing or SelectedRow is negative. Otherwise the
                // position indexes DefaultView, so it refers to the view's order, not to the
                // table's Rows collection.
                System.Data.DataRowView dr = null;
                if (CurrentDataTable != null)
                {
                    int row = SelectedRow;
                    if (row >= 0)
                    {
                        dr = CurrentDataTable.DefaultView[row];
                    }
                }
                return (dr);
            }
        }
        #endregion

        #region "private methods"
        /// <summary>
        /// Shows one count in its text box. A checked unlimited box wins and shows txtUnlimited;
        /// otherwise the stored row value is shown, and with no row the box shows "0". Because the
        /// stored row is read, unchecking a box brings back the last saved value, not the text that
        /// was there before it was checked.
        /// </summary>
        private void FillTboValue(CheckBox chkbx, TalleNorTextBox tbo, string ColumnName)
        {
            string val = "0";
            if (chkbx.Checked)
            {
                val = this.txtUnlimited;
            }
            else
            {
                DataRowView dr = this.CurrentDataRow;
                if (dr != null)
                {

                    // INCLUSIVESMS is a plain count; every other column passed here holds seconds.
                    if (ColumnName == "INCLUSIVESMS")     //no conversion for SMS (no Seconds)
                    {
                        val = "" + dr[ColumnName];
                    }
                    else
                    {
                        // Unboxing requires the column to hold a uint. Integer division drops the
                        // remainder: 3630 seconds shows as "60" and 59 seconds as "0".
                        val = "" + ((uint)dr[ColumnName] / 60);
                    }
                }
            }
            tbo.Text = val;
        }
        /// <summary>
        /// Copies the current profile row into the controls with vbp raised, so no change handler
        /// reacts to these updates. With no current row the controls are left untouched.
        /// </summary>
        private void FillValues()
        {
            this.vbp = true;

            DataRowView dr = this.CurrentDataRow;
            if (dr != null)
            {
                // Any voice period that is unlimited or has a non-zero count counts as included
                // minutes; SMS plays no part in the radio choice. Example: all flags false and all
                // counts 0 select rdoNoIncluded even if USEANYTIME is true, while INCLUDEDMINPEAK
                // = 6000 with USEANYTIME false selects rdoVoicePeak and later shows "100" in the
                // peak box.
                bool anyIncluded = false;

                bool eAnyt = (bool)dr["USEANYTIME"];

                anyIncluded = (bool)dr["UNLIMITEDANYTIME"] || ((uint)dr["INCLUDEDVOICEANYTIME"] != 0);
                anyIncluded = anyIncluded || (bool)dr["UNLIMITEDPEAK"] || ((uint)dr["INCLUDEDMINPEAK"] != 0);
                anyIncluded = anyIncluded || (bool)dr["UNLIMITEDOFFPEAK"] || ((uint)dr["INCLUDEDMINOFFPEAK"] != 0);
                anyIncluded = anyIncluded || (bool)dr["UNLIMITEDWEEKEND"] || ((uint)dr["INCLUDEDMINWEEKEND"] != 0);

                if (!anyIncluded)
                {
                    this.rdoNoIncluded.Checked = true;
                }
                else
                {

                    if (eAnyt)
                    {
                        this.rdoVoiceAnytime.Checked = true;
                    }
                    else
                    {
                        this.rdoVoicePeak.Checked = true;
                    }
                }

                // Each checkbox is set before its FillTboValue call, because FillTboValue reads
                // that checkbox to choose between the unlimited text and the stored number.
                this.chkbxUnlimitedVoiceAnytime.Checked = (bool)dr["UNLIMITEDANYTIME"];
                FillTboValue(this.chkbxUnlimitedVoiceAnytime, this.tboVoiceAnytime, "INCLUDEDVOICEANYTIME");
                this.chkbxUnlimitedVoicePeak.Checked = (bool)dr["UNLIMITEDPEAK"];
                FillTboValue(this.chkbxUnlimitedVoicePeak, this.tboVoicePeak, "INCLUDEDMINPEAK");
                this.chkbxUnlimitedVoiceOffpeak.Checked = (bool)dr["UNLIMITEDOFFPEAK"];
                FillTboValue(this.chkbxUnlimitedVoiceOffpeak, this.tboVoiceOffpeak, "INCLUDEDMINOFFPEAK");
                this.chkbxUnlimitedVoiceWeekend.Checked = (bool)dr["UNLIMITEDWEEKEND"];
                FillTboValue(this.chkbxUnlimitedVoiceWeekend, this.tboVoiceWeekend, "INCLUDEDMINWEEKEND");

                // SMS is filled whichever radio button is selected.
                this.chkbxUnlimitedSMS.Checked = (bool)dr["UNLIMITEDSMS"];
                FillTboValue(this.chkbxUnlimitedSMS, this.tboSMS, "INCLUSIVESMS");
            }

            this.vbp = false;
        }
        /// <summary>
        /// Writes one text box back to dr only when its unlimited box is unchecked. Voice minutes
        /// are stored as seconds: if ValueFormatter.ParseStringToUint yields 45, then 2700 is
        /// written, while an SMS count is stored as parsed.
        /// </summary>
        private void StoreTboValue(CheckBox chkbx, TalleNorTextBox tbo, string ColumnName, DataRow dr)
        {
            if (!chkbx.Checked)
            {
                if (ColumnName == "INCLUSIVESMS")   //no conversion for SMS (no Seconds)
                {
                    dr[ColumnName] = ValueFormatter.ParseStringToUint(tbo.Text);
                }
                else
                {
                    dr[ColumnName] = ValueFormatter.ParseStringToUint(tbo.Text) * 60;
                }
            }
        }
        /// <summary>
        /// Saves the controls through a copy: the clone is filled and handed to UpdateRow, and only
        /// if that succeeds is the dirty flag evaluated and the view row updated. Nothing changes
        /// when there is no current row, when CloneRow returns null or when UpdateRow returns
        /// false.
        /// </summary>
        private void StoreValues()
        {
            DataRowView dr = this.CurrentDataRow;
            if (dr != null)
            {
                DataRow drNew = this.CurrentDataTable.CloneRow(dr.Row);
                if (drNew != null)
                {
                    // The clone is never saved as a new record; the original's NEWRECORD value is
                    // still checked below when deciding whether the profile is dirty.
                    drNew["NEWRECORD"] = false;

                    // No included minutes resets every voice period to limited with a count of 0
                    // and sets USEANYTIME to true, whatever the voice boxes show.
                    if (this.rdoNoIncluded.Checked)
                    {
                        drNew["USEANYTIME"] = true;
                        drNew["UNLIMITEDANYTIME"] = false;
                        drNew["INCLUDEDVOICEANYTIME"] = 0;
                        drNew["UNLIMITEDPEAK"] = false;
                        drNew["INCLUDEDMINPEAK"] = 0;
                        drNew["UNLIMITEDOFFPEAK"] = false;
                        drNew["INCLUDEDMINOFFPEAK"] = 0;
                        drNew["UNLIMITEDWEEKEND"] = false;
                        drNew["INCLUDEDMINWEEKEND"] = 0;
                    }
                    else
                    {
                        // Only rdoVoiceAnytime decides USEANYTIME, so with rdoVoicePeak checked it
                        // becomes false. All four voice periods are stored either way, not just
                        // those of the selected mode.
                        drNew["USEANYTIME"] = this.rdoVoiceAnytime.Checked;

                        drNew["UNLIMITEDANYTIME"] = this.chkbxUnlimitedVoiceAnytime.Checked;
                        StoreTboValue(this.chkbxUnlimitedVoiceAnytime, this.tboVoiceAnytime, "INCLUDEDVOICEANYTIME", drNew);
                        drNew["UNLIMITEDPEAK"] = this.chkbxUnlimitedVoicePeak.Checked;
                        StoreTboValue(this.chkbxUnlimitedVoicePeak, this.tboVoicePeak, "INCLUDEDMINPEAK", drNew);
                        drNew["UNLIMITEDOFFPEAK"] = this.chkbxUnlimitedVoiceOffpeak.Checked;
                        StoreTboValue(this.chkbxUnlimitedVoiceOffpeak, this.tboVoiceOffpeak, "INCLUDEDMINOFFPEAK", drNew);
                        drNew["UNLIMITEDWEEKEND"] = this.chkbxUnlimitedVoiceWeekend.Checked;
                        StoreTboValue(this.chkbxUnlimitedVoiceWeekend, this.tboVoiceWeekend, "INCLUDEDMINWEEKEND", drNew);
                    }
                    // SMS is stored outside the radio branches, so it is saved even when no
                    // included minutes is selected.
                    drNew["UNLIMITEDSMS"] = this.chkbxUnlimitedSMS.Checked;
                    StoreTboValue(this.chkbxUnlimitedSMS, this.tboSMS, "INCLUSIVESMS", drNew);

                    // The comparisons below run against dr while it still holds the old values.
                    // The copy back has to stay after them, or every field would compare equal and
                    // the dirty flag would never be set.
                    if (CurrentDataTable.UpdateRow(drNew))
                    {
                        bool changed = false;
                        
                        // A row still flagged as a new record counts as changed even when every
                        // value matches, so saving a fresh profile always marks it dirty.
                        if ((bool)dr["NEWRECORD"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["USEANYTIME"] != (bool)drNew["USEANYTIME"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["UNLIMITEDANYTIME"] != (bool)drNew["UNLIMITEDANYTIME"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["UNLIMITEDPEAK"] != (bool)drNew["UNLIMITEDPEAK"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["UNLIMITEDOFFPEAK"] != (bool)drNew["UNLIMITEDOFFPEAK"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["UNLIMITEDWEEKEND"] != (bool)drNew["UNLIMITEDWEEKEND"])
                        {
                            changed = true;
                        }
                        if ((bool)dr["UNLIMITEDSMS"] != (bool)drNew["UNLIMITEDSMS"])
                        {
                            changed = true;
                        }
                        if ((uint)dr["INCLUDEDVOICEANYTIME"] != (uint)drNew["INCLUDEDVOICEANYTIME"])
                        {
                            changed = true;
                        }
                        if ((uint)dr["INCLUDEDMINPEAK"] != (uint)drNew["INCLUDEDMINPEAK"])
                        {
                            changed = true;
                        }
                        if ((uint)dr["INCLUDEDMINOFFPEAK"] != (uint)drNew["INCLUDEDMINOFFPEAK"])
                        {
                            changed = true;
                        }
                        if ((uint)dr["INCLUDEDMINWEEKEND"] != (uint)drNew["INCLUDEDMINWEEKEND"])
                        {
                            changed = true;
                        }
                        if ((uint)dr["INCLUSIVESMS"] != (uint)drNew["INCLUSIVESMS"])
                        {
                            changed = true;
                        }
                        // The flag is only ever set here, never cleared, so a save without changes
                        // leaves an earlier dirty state in place.
                        if (changed)
                        {
                            AppSettings.CurrentProfileDirtyFlag = true;
                        }

                        // Copies the saved values into the view row so FillValues and other
                        // readers see them without a reload. Clearing NEWRECORD makes the next
                        // save compare values only.
                        dr["NEWRECORD"] = false;
                        dr["USEANYTIME"] = (bool)drNew["USEANYTIME"];
                        dr["UNLIMITEDANYTIME"] = (bool)drNew["UNLIMITEDANYTIME"];
                        dr["UNLIMITEDPEAK"] = (bool)drNew["UNLIMITEDPEAK"];
                        dr["UNLIMITEDOFFPEAK"] = (bool)drNew["UNLIMITEDOFFPEAK"];
                        dr["UNLIMITEDWEEKEND"] = (bool)drNew["UNLIMITEDWEEKEND"];
                        dr["UNLIMITEDSMS"] = (bool)drNew["UNLIMITEDSMS"];
                        dr["INCLUDEDVOICEANYTIME"] = (uint)drNew["INCLUDEDVOICEANYTIME"];
                        dr["INCLUDEDMINPEAK"] = (uint)drNew["INCLUDEDMINPEAK"];
                        dr["INCLUDEDMINOFFPEAK"] = (uint)drNew["INCLUDEDMINOFFPEAK"];
                        dr["INCLUDEDMINWEEKEND"] = (uint)drNew["INCLUDEDMINWEEKEND"];
                        dr["INCLUSIVESMS"] = (uint)drNew["INCLUSIVESMS"];

                    }
                }
            }
        }

        #region "componentS"
        /// <summary>
        /// Creates every control, places it at fixed design coordinates and wires its change
        /// events, then adds the voice group to pnlTimes and the rest to pnlContent. Each top
        /// coordinate is written as a value minus 15, which moves the whole layout up by 15 pixels.
        /// doResize later changes only left positions and widths.
        /// </summary>
        private void InitializeComponentS()
        {
            this.pboUnlimitedArrow = new System.Windows.Forms.PictureBox();
            this.lblEqualsUnlimited = new AutoSizeLabel();

            this.divider1 = new Panel();
            this.divider2 = new Panel();
            this.divider3 = new Panel();

            this.tboSMS = new TalleNorTextBox();
            this.chkbxUnlimitedSMS = new CheckBox();
            this.lblSMSPcs = new AutoSizeLabel();
            this.lblSMS = new AutoSizeLabel();

            this.pnlTimes = new Panel();

            this.tboVoiceWeekend = new TalleNorTextBox();
            this.chkbxUnlimitedVoiceWeekend = new CheckBox();
            this.lblVoiceWeekendMin = new AutoSizeLabel();
            this.lblVoiceWeekend = new AutoSizeLabel();

            this.tboVoiceOffpeak = new TalleNorTextBox();
            this.chkbxUnlimitedVoiceOffpeak = new CheckBox();
            this.lblVoiceOffpeakMin = new AutoSizeLabel();
            this.lblVoiceOffpeak = new AutoSizeLabel();

            this.tboVoicePeak = new TalleNorTextBox();
            this.chkbxUnlimitedVoicePeak = new CheckBox();
            this.lblVoicePeakMin = new AutoSizeLabel();
            this.rdoVoicePeak = new AutoSizeRadioButton();

            this.tboVoiceAnytime = new TalleNorTextBox();
            this.chkbxUnlimitedVoiceAnytime = new CheckBox();
            this.lblVoiceAnytimeMin = new AutoSizeLabel();
            this.rdoVoiceAnytime = new AutoSizeRadioButton();
            this.rdoNoIncluded = new AutoSizeRadioButton();

            //
            // pboUnlimitedArrow
            //
            this.pboUnlimitedArrow.Bounds = new Rectangle(118, 169 - 15, 9, 20);
            // Draws the arrow image shown next to the SMS checkbox and the "= unlimited" legend.
            this.pboUnlimitedArrow.Image = globals.UnlimitedArrow;

            //
            // lblEqualsUnlimited
            //
            this.lblEqualsUnlimited.Bounds = new Rectangle(131, 181 - 15, 75, 18);
            // Built once from txtUnlimited, so it keeps the language that was active when the
            // controls were created.
            this.lblEqualsUnlimited.Text = "= " + this.txtUnlimited;

            //
            // divider3
            //
            this.divider3.BackColor = globals.ColorDivider;
            // The fixed width of 217 holds only until doResize stretches every divider to the
            // inner width.
            this.divider3.Bounds = new Rectangle(3, 142 - 15, 217, 1);
            //
            // divider2
            //
            this.divider2.BackColor = globals.ColorDivider;
            this.divider2.Bounds = new Rectangle(3, 71 - 15, 217, 1);
            //
            // divider1
            //
            this.divider1.BackColor = globals.ColorDivider;
            this.divider1.Bounds = new Rectangle(3, 44 - 15, 217, 1);

            //
            // tboSMS
            //
            this.tboSMS.Bounds = new Rectangle(133, 146 - 15, 61, 20);
            // The validator receives the same localized unlimited text that FillTboValue puts into
            // the box when the SMS checkbox is checked.
            this.tboSMS.Validator = new UintValidatorEx(this.txtUnlimited);
            // Typing into the box clears the SMS unlimited checkbox through tboSMS_TextChanged.
            this.tboSMS.TextChanged += new System.EventHandler(this.tboSMS_TextChanged);

            //
            // chkbxUnlimitedSMS
            //
            this.chkbxUnlimitedSMS.Bounds = new Rectangle(114, 147 - 15, 18, 18);
            // Checking or unchecking refreshes tboSMS through chkbxUnlimitedSMS_CheckStateChanged.
            this.chkbxUnlimitedSMS.CheckStateChanged += new System.EventHandler(this.chkbxUnlimitedSMS_CheckStateChanged);

            //
            // lblSMSPcs
            //
            this.lblSMSPcs.Bounds = new Rectangle(196, 149 - 15, 24, 18);
            this.lblSMSPcs.Text = this.txtPCS;

            //
            // lblSMS
            //
            this.lblSMS.Bounds = new Rectangle(2, 149 - 15, 33, 18);
            this.lblSMS.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.lblSMS");

            //
            // tboVoiceWeekend
            //
            this.tboVoiceWeekend.Bounds = new Rectangle(130, 113 - 15, 61, 20);
            // Every voice box gets the same kind of validator as the SMS box, built with the
            // localized unlimited text.
            this.tboVoiceWeekend.Validator = new UintValidatorEx(this.txtUnlimited);
            this.tboVoiceWeekend.TextChanged += new System.EventHandler(this.tboVoiceWeekend_TextChanged);

            //
            // chkbxUnlimitedVoiceWeekend
            //
            this.chkbxUnlimitedVoiceWeekend.Bounds = new Rectangle(111, 114 - 15, 18, 18);
            this.chkbxUnlimitedVoiceWeekend.CheckStateChanged += new System.EventHandler(this.chkbxUnlimitedVoiceWeekend_CheckStateChanged);

            //
            // lblVoiceWeekendMin
            //
            this.lblVoiceWeekendMin.Bounds = new Rectangle(193, 116 - 15, 24, 18);
            this.lblVoiceWeekendMin.Text = this.txtMin;

            //
            // lblVoiceWeekend
            //
            this.lblVoiceWeekend.Bounds = new Rectangle(19, 116 - 15, 92, 18);
            this.lblVoiceWeekend.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.lblVoiceWeekend");

            //
            // tboVoiceOffpeak
            //
            this.tboVoiceOffpeak.Bounds = new Rectangle(130, 91 - 15, 61, 20);
            this.tboVoiceOffpeak.Validator = new UintValidatorEx(this.txtUnlimited);
            this.tboVoiceOffpeak.TextChanged += new System.EventHandler(this.tboVoiceOffpeak_TextChanged);

            //
            // chkbxUnlimitedVoiceOffpeak
            //
            this.chkbxUnlimitedVoiceOffpeak.Bounds = new Rectangle(111, 92 - 15, 18, 18);
            this.chkbxUnlimitedVoiceOffpeak.CheckStateChanged += new System.EventHandler(this.chkbxUnlimitedVoiceOffpeak_CheckStateChanged);

            //
            // lblVoiceOffpeakMin
            //
            this.lblVoiceOffpeakMin.Bounds = new Rectangle(193, 94 - 15, 24, 18);
            this.lblVoiceOffpeakMin.Text = this.txtMin;

            //
            // lblVoiceOffpeak
            //
            this.lblVoiceOffpeak.Bounds = new Rectangle(19, 94 - 15, 83, 18);
            this.lblVoiceOffpeak.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.lblVoiceOffpeak");

            //
            // tbPeak
            //
            this.tboVoicePeak.Bounds = new Rectangle(130, 69 - 15, 61, 20);
            this.tboVoicePeak.Validator = new UintValidatorEx(this.txtUnlimited);
            this.tboVoicePeak.TextChanged += new System.EventHandler(this.tboVoicePeak_TextChanged);

            //
            // chkbxUnlimitedPeak
            //
            this.chkbxUnlimitedVoicePeak.Bounds = new Rectangle(111, 70 - 15, 18, 18);
            this.chkbxUnlimitedVoicePeak.CheckStateChanged += new System.EventHandler(this.chkbxUnlimitedVoicePeak_CheckStateChanged);

            //
            // lblPeakMin
            //
            this.lblVoicePeakMin.Bounds = new Rectangle(193, 72 - 15, 24, 18);
            this.lblVoicePeakMin.Text = this.txtMin;

            //
            // rdoPeak
            //
            this.rdoVoicePeak.Bounds = new Rectangle(0, 71 - 15, 92, 18);
            // rdoVoicePeak sits on the same row as the peak controls; the off-peak and weekend
            // rows below it have plain labels and belong to the same peak mode.
            this.rdoVoicePeak.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.rdoVoicePeak");

            //
            // tbAnytime
            //
            this.tboVoiceAnytime.Bounds = new Rectangle(130, 42 - 15, 61, 20);
            this.tboVoiceAnytime.Validator = new UintValidatorEx(this.txtUnlimited);
            this.tboVoiceAnytime.TextChanged += new System.EventHandler(this.tboVoiceAnytime_TextChanged);
            //
            // chkbxUnlimitedAnyt
            //
            this.chkbxUnlimitedVoiceAnytime.Bounds = new Rectangle(111, 43 - 15, 18, 18);
            this.chkbxUnlimitedVoiceAnytime.CheckStateChanged += new System.EventHandler(this.chkbxUnlimitedVoiceAnytime_CheckStateChanged);

            //
            // lblAnytMin
            //
            this.lblVoiceAnytimeMin.Bounds = new Rectangle(193, 45 - 15, 24, 18);
            this.lblVoiceAnytimeMin.Text = this.txtMin;

            //
            // rdoAnyt
            //
            this.rdoVoiceAnytime.Bounds = new Rectangle(0, 44 - 15, 103, 18);
            this.rdoVoiceAnytime.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.rdoVoiceAnytime");

            //
            // rdoNone
            //
            this.rdoNoIncluded.Bounds = new Rectangle(0, 17 - 15, 103, 18);
            // rdoNoIncluded is the top row of pnlTimes and has no text box or checkbox of its own.
            this.rdoNoIncluded.Text = ResourcesUI.GetResourceString("FrmIncludedMinutes.rdoNoIncluded");

            //
            // pnlTimes's Controls
            //
            this.pnlTimes.Controls.Add(this.tboVoiceWeekend);
            this.pnlTimes.Controls.Add(this.chkbxUnlimitedVoiceWeekend);
            this.pnlTimes.Controls.Add(this.lblVoiceWeekendMin);
            this.pnlTimes.Controls.Add(this.lblVoiceWeekend);
            this.pnlTimes.Controls.Add(this.tboVoiceOffpeak);
            this.pnlTimes.Controls.Add(this.chkbxUnlimitedVoiceOffpeak);
            this.pnlTimes.Controls.Add(this.lblVoiceOffpeakMin);
            this.pnlTimes.Controls.Add(this.lblVoiceOffpeak);
            this.pnlTimes.Controls.Add(this.tboVoicePeak);
            this.pnlTimes.Controls.Add(this.chkbxUnlimitedVoicePeak);
            this.pnlTimes.Controls.Add(this.lblVoicePeakMin);
            this.pnlTimes.Controls.Add(this.rdoVoicePeak);
            this.pnlTimes.Controls.Add(this.tboVoiceAnytime);
            this.pnlTimes.Controls.Add(this.chkbxUnlimitedVoiceAnytime);
            this.pnlTimes.Controls.Add(this.lblVoiceAnytimeMin);
            this.pnlTimes.Controls.Add(this.rdoVoiceAnytime);
            // All three radio buttons share pnlTimes as their container.
            this.pnlTimes.Controls.Add(this.rdoNoIncluded);
            // pnlTimes starts at the same left of 3 as the dividers; its children's coordinates
            // are relative to this rectangle.
            this.pnlTimes.Bounds = new Rectangle(3, 21 - 15, 219, 121);

            //
            // pnlContent's Controls
            //
            this.pnlContent.Controls.Add(this.pboUnlimitedArrow);
            this.pnlContent.Controls.Add(this.lblEqualsUnlimited);

            this.pnlContent.Controls.Add(divider3);
            this.pnlContent.Controls.Add(divider2);
            this.pnlContent.Controls.Add(divider1);

            this.pnlContent.Controls.Add(this.tboSMS);
            this.pnlContent.Controls.Add(this.chkbxUnlimitedSMS);
            this.pnlContent.Controls.Add(this.lblSMSPcs);
            this.pnlContent.Controls.Add(this.lblSMS);

            this.pnlContent.Controls.Add(this.pnlTimes);

        }
        #endregion
        #region "events"
        /// <summary>
        /// Adapts the horizontal layout to pnlContent's inner size. Work happens only when the size
        /// differs from the last pass. The compact rearrangement runs only when the unit labels
        /// would extend past the inner width, while the dividers are stretched on every size
        /// change.
        /// </summary>
        private void doResize()
        {
            // Before the first InitializeContent the controls do not exist yet, so resize events
            // arriving earlier are ignored.
            if (pnlContent != null && rdoVoiceAnytime != null)
            {
                int wInner = this.pnlContent.InnerWidth;
                int hInner = this.pnlContent.InnerHeight;
                if (wInner != lastContWidth || hInner != lastContHeight)
                {
                    // The weekend unit label is the rightmost voice control; adding pnlTimes.Left
                    // gives its right edge in pnlContent coordinates.
                    if (this.pnlTimes.Left + this.lblVoiceWeekendMin.Right > wInner)
                    {
                        // Checkboxes move to 4 pixels right of the weekend label, whose right edge
                        // of 111 is the largest among the row labels at design size.
                        int lMinutes = this.lblVoiceWeekend.Right + 4;

                        this.chkbxUnlimitedVoiceAnytime.Left = lMinutes;
                        this.chkbxUnlimitedVoicePeak.Left = lMinutes;
                        this.chkbxUnlimitedVoiceOffpeak.Left = lMinutes;
                        this.chkbxUnlimitedVoiceWeekend.Left = lMinutes;
                        // The SMS controls are children of pnlContent, not pnlTimes, so
                        // pnlTimes.Left is added to line them up with the voice rows.
                        this.chkbxUnlimitedSMS.Left = lMinutes + this.pnlTimes.Left;

                        this.pboUnlimitedArrow.Left = this.chkbxUnlimitedSMS.Left + 4;
                        this.lblEqualsUnlimited.Left = this.pboUnlimitedArrow.Right + 4;

                        int lTbo = this.chkbxUnlimitedVoiceWeekend.Right + 1;
                        // The unit column is as wide as the wider of the minutes and pieces
                        // labels, so both units fit.
                        int wLblMin = this.lblVoiceWeekendMin.Width;
                        if (this.lblSMSPcs.Width > wLblMin)
                        {
                            wLblMin = this.lblSMSPcs.Width;
                        }
                        // With the design sizes and an inner width of 200: lMinutes = 115 and wTbo
                        // = 200 - (3 + 115 + 18 + 24 + 3) = 37. The boxes then start at 134, the
                        // unit labels at 173, and the 24 pixel labels end at 197, which is 200 in
                        // pnlContent coordinates.
                        int wTbo = wInner - (this.pnlTimes.Left + lMinutes + this.chkbxUnlimitedVoiceWeekend.Width + wLblMin + 3);
                        this.tboVoiceAnytime.Width = wTbo;
                        this.tboVoiceAnytime.Left = lTbo;

                        this.tboVoicePeak.Width = wTbo;
                        this.tboVoicePeak.Left = lTbo;

                        this.tboVoiceOffpeak.Width = wTbo;
                        this.tboVoiceOffpeak.Left = lTbo;

                        this.tboVoiceWeekend.Width = wTbo;
                        this.tboVoiceWeekend.Left = lTbo;

                        this.tboSMS.Width = wTbo;
                        this.tboSMS.Left = lTbo + this.pnlTimes.Left;

                        // Unit labels follow 2 pixels after the text boxes.
                        int lLbl = lTbo + wTbo + 2;
                        this.lblVoiceAnytimeMin.Left = lLbl;
                        this.lblVoicePeakMin.Left = lLbl;
                        this.lblVoiceOffpeakMin.Left = lLbl;
                        this.lblVoiceWeekendMin.Left = lLbl;
                        this.lblSMSPcs.Left = lLbl + this.pnlTimes.Left;

                        // pnlTimes is narrowed so it ends at the unit labels.
                        this.pnlTimes.Width = this.lblVoiceWeekendMin.Right;
                    }
                    // Dividers span the inner width minus their left offset and a 3 pixel right
                    // margin: with left 3 and an inner width of 240, each becomes 234 wide.
                    this.divider1.Width = wInner - this.divider1.Left - 3;
                    this.divider2.Width = wInner - this.divider2.Left - 3;
                    this.divider3.Width = wInner - this.divider3.Left - 3;
                    // pnlContent's own doResize runs after the children are placed. The size is
                    // stored last, so a later call with the same size does nothing.
                    this.pnlContent.doResize();
                    lastContWidth = wInner;
                    lastContHeight = hInner;
                }
            }
        }

        protected override void OnPnlContentResize(EventArgs e)
        {
            // Runs on every pnlContent resize; the size cache in doResize makes repeated calls
            // with an unchanged size return without work.
            doResize();
        }

        void CloseMe()
        {
            // The main form closes this sub form. The cast throws InvalidCastException if
            // ParentForm is not a FrmTalleNorMain.
            FrmTalleNorMain m = (FrmTalleNorMain)this.ParentForm;
            m.closeFrmIncludedMinutes();
        }

        private void menuItemDone_Click(object sender, System.EventArgs e)
        {
            // Saves before closing so the edits reach the profile row.
            StoreValues();
            CloseMe();
        }

        private void menuItemMenu_Click(object sender, System.EventArgs e)
        {
        }

        private void menuItemRolloverMinutes_Click(object sender, System.EventArgs e)
        {
            // Saves first so the edits are written to the profile row before the main form opens
            // the rollover minutes form.
            StoreValues();
            FrmTalleNorMain m = (FrmTalleNorMain)this.ParentForm;
            m.openFrmRolloverMinutes();
        }

        /// <summary>
        /// Toggling selects rdoVoiceAnytime and refreshes the box: checked shows txtUnlimited,
        /// unchecked reloads the stored minutes. vbp is raised so the box's TextChanged handler
        /// does not uncheck the checkbox again right away.
        /// </summary>
        private void chkbxUnlimitedVoiceAnytime_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoiceAnytime.Checked = true;
                FillTboValue(this.chkbxUnlimitedVoiceAnytime, this.tboVoiceAnytime, "INCLUDEDVOICEANYTIME");
                this.vbp = false;
            }
        }

        /// <summary>
        /// Peak, off-peak and weekend all belong to the peak mode, so each of their checkboxes
        /// selects rdoVoicePeak.
        /// </summary>
        private void chkbxUnlimitedVoicePeak_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                FillTboValue(this.chkbxUnlimitedVoicePeak, this.tboVoicePeak, "INCLUDEDMINPEAK");
                this.vbp = false;
            }
        }

        /// <summary>
        /// Same pattern as the peak checkbox, applied to the off-peak box.
        /// </summary>
        private void chkbxUnlimitedVoiceOffpeak_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                FillTboValue(this.chkbxUnlimitedVoiceOffpeak, this.tboVoiceOffpeak, "INCLUDEDMINOFFPEAK");
                this.vbp = false;
            }
        }

        /// <summary>
        /// Same pattern as the peak checkbox, applied to the weekend box.
        /// </summary>
        private void chkbxUnlimitedVoiceWeekend_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                FillTboValue(this.chkbxUnlimitedVoiceWeekend, this.tboVoiceWeekend, "INCLUDEDMINWEEKEND");
                this.vbp = false;
            }
        }

        /// <summary>
        /// SMS has no mode, so no radio button is touched.
        /// </summary>
        private void chkbxUnlimitedSMS_CheckStateChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                FillTboValue(this.chkbxUnlimitedSMS, this.tboSMS, "INCLUSIVESMS");
                this.vbp = false;
            }
        }

        /// <summary>
        /// Typing an anytime count implies limited anytime minutes, so this selects rdoVoiceAnytime
        /// and unchecks its unlimited box. Without vbp, unchecking would run
        /// chkbxUnlimitedVoiceAnytime_CheckStateChanged, whose FillTboValue would replace the typed
        /// text with the stored value: typing "100" would snap back to the saved "60".
        /// </summary>
        private void tboVoiceAnytime_TextChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoiceAnytime.Checked = true;
                this.chkbxUnlimitedVoiceAnytime.Checked = false;
                this.vbp = false;
            }
        }

        /// <summary>
        /// Typing a peak count selects the peak mode and clears the peak unlimited box, guarded by
        /// vbp as in the anytime handler.
        /// </summary>
        private void tboVoicePeak_TextChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                this.chkbxUnlimitedVoicePeak.Checked = false;
                this.vbp = false;
            }
        }

        /// <summary>
        /// Off-peak input also selects the peak mode and clears only its own unlimited box.
        /// </summary>
        private void tboVoiceOffpeak_TextChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                this.chkbxUnlimitedVoiceOffpeak.Checked = false;
                this.vbp = false;
            }
        }

        /// <summary>
        /// Weekend input also selects the peak mode and clears only its own unlimited box.
        /// </summary>
        private void tboVoiceWeekend_TextChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.rdoVoicePeak.Checked = true;
                this.chkbxUnlimitedVoiceWeekend.Checked = false;
                this.vbp = false;
            }
        }

        /// <summary>
        /// Typing an SMS count clears the SMS unlimited box without affecting the radio selection.
        /// </summary>
        private void tboSMS_TextChanged(object sender, EventArgs e)
        {
            if (!this.vbp)
            {
                this.vbp = true;
                this.chkbxUnlimitedSMS.Checked = false;
                this.vbp = false;
            }
        }
        #endregion
        #endregion

    }
}
