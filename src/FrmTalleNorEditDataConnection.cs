/*
 * Edits the billing settings of the data connection row that is currently selected in the shared
 * connections table. InitializeContent builds the controls once and then calls FillValues, which
 * loads the row into the form. The increment and free-traffic amounts are kept in m_Increment and
 * m_FreeTraffic in base units, bytes or seconds depending on the billing mode, while the combo
 * boxes only choose how they are displayed. The vbp flag stays set while code changes controls, so
 * the change handlers ignore those changes. The Done menu item runs StoreValues, which writes the
 * edits back and marks the profile dirty when something changed, and then asks the main form to
 * close this one.
 */
using System;

namespace tallenor
{
    using System.Drawing;
    using System.Windows.Forms;
    using System.Data;
    using Microsoft.WindowsMobile.PocketOutlook;

    public class FrmTalleNorEditDataConnection : TalleNorSubForm
    {
        /// <summary>
        /// Unit and period captions loaded by SetLanguage; they stay empty if loading fails, and
        /// the unit and session/day combo boxes show them as items.
        /// </summary>
        string txtKB = "";
        string txtMB = "";
        string txtMin = "";
        string txtHr = "";
        string txtPerSession = "";
        string txtPerDay = "";

        /// <summary>
        /// Selected increment in base units: bytes for data billing, seconds for time billing.
        /// </summary>
        long m_Increment = 0;
        /// <summary>
        /// Included free traffic in base units, bytes or seconds, so a change of display unit does
        /// not change the amount.
        /// </summary>
        uint m_FreeTraffic = 0;

        /// <summary>
        /// Set while code fills or rewrites controls, so the SelectedIndexChanged, CheckedChanged
        /// and TextChanged handlers skip work they would otherwise do for user input.
        /// </summary>
        bool vbp = false;

        public override string HelpText
        {
            get { return ResourcesUI.GetResourceString("FrmEditDataConnection.Help"); }
        }

        public FrmTalleNorEditDataConnection()
        {
            // The form sets its title from the NAME column of the current row when one exists, and
            // leaves it unchanged when there is no table or no selected row.
            doClose = true;

            // zu den FormMethoden muessen bestimmte
            // Standardparameter gesetzt werden!
            this.Bullet = globals.BulletRatePlan;
            DataRowView drv = this.CurrentDataRow;
            if (drv != null)
            {
                this.Text = "" + (String)drv["NAME"];
            }

        }

        public FrmTalleNorEditDataConnection(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every row access goes through this table, which is shared through DbConn, so the form
        /// edits whichever row the table marks as current.
        /// </summary>
        private TalleNorDataConnectionDT CurrentDataTable
        {
            get { return DbConn.CurrentDataConnectionsDT; }
        }

        private int SelectedRow
        {
            // Returns -1 when no table is loaded, which CurrentDataRow treats as meaning there is
            // no row.
            get
            {
                if (CurrentDataTable != null)
                {
                    return CurrentDataTable.CurrentRow;
                }
                return -1;
            }
            set
            {
                // Negative values are ignored, so -1 can never be written as the current row.
                if (value >= 0)
                {
                    CurrentDataTable.CurrentRow = value;
                }
            }
        }

        private DataRowView CurrentDataRow
        {
            // Gives the row from the table's DefaultView at the current index, or null when there
            // is no table or the index is negative.
            get
            {
                DataRowView drv = null;
                if (CurrentDataTable != null)
                {
                    int row = SelectedRow;
                    if (row >= 0)
                    {
                        drv = CurrentDataTable.DefaultView[row];
                    }
                }
                return drv;
            }
        }

        /// <summary>
        /// Adds a Done item after the base menu entries; choosing it saves the edits and closes the
        /// form.
        /// </summary>
        public override void SetMenu(MainMenu men)
        {
            // Initialize the base menu
            base.SetMenu(men);

            // Now add in additional menu items.
            menuItemDone = new MenuItem();
            menuItemDone.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.menuDone");
            menuItemDone.Click += new EventHandler(menuItemDone_Click);
            men.MenuItems.Add(menuItemDone);
        }

        /// <summary>
        /// The unit captions must be loaded before InitializeComponentS, which adds the session/day
        /// captions as combo items, and before FillComboBoxes.
        /// </summary>
        public override void SetLanguage()
        {
            // Set the base language
            base.SetLanguage();

            try
            {
                txtKB = ResourcesUI.GetResourceString("FrmEditDataConnection.txtKB");
                txtMB = ResourcesUI.GetResourceString("FrmEditDataConnection.txtMB");
                txtMin = ResourcesUI.GetResourceString("FrmEditDataConnection.txtMin");
                txtHr = ResourcesUI.GetResourceString("FrmEditDataConnection.txtHr");
                txtPerSession = ResourcesUI.GetResourceString("FrmEditDataConnection.txtPerSession");
                txtPerDay = ResourcesUI.GetResourceString("FrmEditDataConnection.txtPerDay");
            }
            catch { }
        }

        public override void InitializeContent()
        {
            // Controls are built and collected only on the first call; later calls just resize the
            // form and reload values, so it always shows the current row.
            if (initDone == false)
            {
                initDone = true;
                this.SetLanguage();
                this.InitializeComponentS();
                pnlContent.CollectControls();
                this.doResize();
            }
            this.doResize();
            this.FillValues();

        }

        /// <summary>
        /// Rebuilds both unit combo boxes for the given billing mode. SetComboBoxes then picks
        /// entries by their position in these lists, so index 0 is KB or minutes and index 1 is MB
        /// or hours.
        /// </summary>
        private void FillComboBoxes(bool isByte)
        {
            cbobxPerIncrement.Items.Clear();
            cbobxFreeTrafficUnit.Items.Clear();

            TalleNorIncrementDataTime tmpId;
            if (isByte)
            {
                // Byte increments from 1 byte up to 1 MB (1048576).
                long[] bytes = new long[] { 1, 1024, 10240, 102400, 1024 * 1024 };

                for (int i = 0; i < bytes.Length; i++)
                {
                    tmpId = new TalleNorIncrementDataTime(bytes[i], true);
                    cbobxPerIncrement.Items.Add(tmpId);
                }
                cbobxFreeTrafficUnit.Items.Add(txtKB);
                cbobxFreeTrafficUnit.Items.Add(txtMB);
            }
            else
            {
                // Time increments from 1 second up to 1 hour.
                long[] seconds = new long[] { 1, 10, 60, 600, 3600 };

                for (int i = 0; i < seconds.Length; i++)
                {
                    tmpId = new TalleNorIncrementDataTime(seconds[i], false);
                    cbobxPerIncrement.Items.Add(tmpId);
                }
                cbobxFreeTrafficUnit.Items.Add(txtMin);
                cbobxFreeTrafficUnit.Items.Add(txtHr);
            }
        }

        /// <summary>
        /// Chooses the first increment whose Amount is at least Increment, which rounds up to the
        /// next listed step. For example, 5000 bytes gives 1 and 1024, which are too small, then
        /// 10240 at index 2. Values larger than every entry fall back to the last one: 2000000
        /// bytes selects 1 MB.
        /// </summary>
        private void SetComboBoxes(long Increment, uint Traffic)
        {
            int i = 0;
            TalleNorIncrementDataTime tmpId;
            for (i = 0; i < this.cbobxPerIncrement.Items.Count; i++)
            {
                tmpId = (TalleNorIncrementDataTime)this.cbobxPerIncrement.Items[i];
                if (tmpId.Amount >= Increment)
                {
                    break;
                }
            }
            if (i >= this.cbobxPerIncrement.Items.Count)
            {
                i = cbobxPerIncrement.Items.Count - 1;
            }
            if (i < 0)
            {
                i = 0;
            }
            this.cbobxPerIncrement.SelectedIndex = i;

            tmpId = (TalleNorIncrementDataTime)this.cbobxPerIncrement.SelectedItem;

            // The display unit depends on the mode of the selected increment. For bytes, 1048576
            // or more shows MB, otherwise KB. For seconds, 3600 or more shows hours, otherwise
            // minutes.
            if (tmpId.isByte)
            {
                if (Traffic >= (1024 * 1024))
                {
                    this.cbobxFreeTrafficUnit.SelectedIndex = 1;
                }
                else
                {
                    this.cbobxFreeTrafficUnit.SelectedIndex = 0;
                }
            }
            else
            {
                if (Traffic >= 3600)
                {
                    this.cbobxFreeTrafficUnit.SelectedIndex = 1;
                }
                else
                {
                    this.cbobxFreeTrafficUnit.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Converts m_FreeTraffic from base units into the display unit chosen in the unit combo
        /// box. For example, 5242880 bytes shown in MB gives 5, and 5400 seconds shown in hours
        /// gives 1.5.
        /// </summary>
        private void SetTboFreeTraffic(uint Traffic)
        {
            float tmpFloat = (float)m_FreeTraffic;

            if (this.rdoBillingData.Checked)
            {
                if (this.cbobxFreeTrafficUnit.SelectedIndex == 0)
                {
                    tmpFloat /= 1024;
                }
                else
                {
                    tmpFloat /= (1024 * 1024);
                }
            }
            else
            {
                if (this.cbobxFreeTrafficUnit.SelectedIndex == 0)
                {
                    tmpFloat /= 60;
                }
                else
                {
                    tmpFloat /= 3600;
                }
            }
            this.tboFreeTraffic.Text = "" + tmpFloat;
        }

        /// <summary>
        /// Loads the current row into the controls while vbp is set. The order matters: the billing
        /// radio button decides which list FillComboBoxes builds, SetComboBoxes needs that list,
        /// and SetTboFreeTraffic needs the unit index that SetComboBoxes has just chosen.
        /// </summary>
        private void FillValues()
        {
            vbp = true;
            DataRowView drv = this.CurrentDataRow;
            if (drv != null)
            {
                if ((bool)drv["BILLINGBYTIME"])
                {
                    rdoBillingTime.Checked = true;
                }
                else
                {
                    rdoBillingData.Checked = true;
                }

                // Must run after the radio button is set, because the checked state selects
                // between the byte list and the time list.
                this.FillComboBoxes(rdoBillingData.Checked);

                if ((bool)drv["ISPERDAY"])
                {
                    this.cbobxPerSessionDay.SelectedIndex = 1;
                }
                else
                {
                    this.cbobxPerSessionDay.SelectedIndex = 0;
                }

                // The tariff value is stored as a uint and formatted for display; StoreValues
                // reads it back with CostFormatTariffToValue.
                this.tboPerSessionDay.Text = ValueFormatter.CostFormatTariff((uint)drv["DAYORSESSION"]);

                // Both values are kept in base units, bytes or seconds, exactly as stored in the
                // row.
                m_Increment = (uint)drv["INCREMENT"];
                m_FreeTraffic = (uint)drv["INCLUDEDDATA"];

                this.SetComboBoxes(m_Increment, m_FreeTraffic);

                this.tboPerIncrement.Text = ValueFormatter.CostFormatTariff((uint)drv["COSTPERINCREMENT"]);

                this.SetTboFreeTraffic(m_FreeTraffic);

                chkbxUnlimitedData.Checked = (bool)drv["UNLIMITEDDATA"];
            }
            // Clearing the flag lets the handlers react to user edits again.
            vbp = false;
        }

        /// <summary>
        /// Does the reverse of SetTboFreeTraffic: the typed number is multiplied up to base units,
        /// and the cast to uint drops any fraction. For example, 1.5 hours gives 5400 seconds and
        /// 0.5 KB gives 512 bytes.
        /// </summary>
        private uint getFreeTraffic()
        {
            float tmpValue = ValueFormatter.ParseStringToFloat(this.tboFreeTraffic.Text);

            if (this.rdoBillingData.Checked)
            {
                if (this.cbobxFreeTrafficUnit.SelectedIndex == 0)
                {
                    tmpValue *= 1024;
                }
                else
                {
                    tmpValue *= (1024 * 1024);
                }
            }
            else
            {
                if (this.cbobxFreeTrafficUnit.SelectedIndex == 0)
                {
                    tmpValue *= 60;
                }
                else
                {
                    tmpValue *= 3600;
                }
            }

            return ((uint)tmpValue);
        }

        /// <summary>
        /// Writes the edits into a clone of the current row and hands it to UpdateRow. Only when
        /// UpdateRow succeeds does it compare the clone with the view row to set the profile dirty
        /// flag, and then copy the values into the view row. When UpdateRow fails, the view row
        /// keeps its old values.
        /// </summary>
        private void StoreValues()
        {
            DataRowView drv = this.CurrentDataRow;
            if (drv != null)
            {
                DataRow dr = this.CurrentDataTable.CloneRow(drv.Row);
                if (dr != null)
                {
                    // The clone is marked as no longer new before it is saved.
                    dr["NEWRECORD"] = false;

                    dr["BILLINGBYTIME"] = this.rdoBillingTime.Checked;

                    if (this.cbobxPerSessionDay.SelectedIndex == 1)
                    {
                        dr["ISPERDAY"] = true;
                    }
                    else
                    {
                        dr["ISPERDAY"] = false;
                    }

                    dr["DAYORSESSION"] = ValueFormatter.CostFormatTariffToValue(this.tboPerSessionDay.Text);
                    dr["COSTPERINCREMENT"] = ValueFormatter.CostFormatTariffToValue(this.tboPerIncrement.Text);
                    TalleNorIncrementDataTime tmpIDT = (TalleNorIncrementDataTime)this.cbobxPerIncrement.SelectedItem;
                    // When no increment is selected, the INCREMENT column is not written here.
                    if (tmpIDT != null)
                    {
                        dr["INCREMENT"] = (uint)tmpIDT.Amount;
                    }
                    // Recomputed from the text box so the stored amount matches what is shown in
                    // the current unit.
                    m_FreeTraffic = getFreeTraffic();
                    dr["INCLUDEDDATA"] = m_FreeTraffic;

                    dr["UNLIMITEDDATA"] = chkbxUnlimitedData.Checked;



                    if (this.CurrentDataTable.UpdateRow(dr))
                    {
                        bool anyDiff = false;
                        // A row still flagged as new always counts as changed, so the first save
                        // of a new connection marks the profile dirty even if no value was edited.
                        if ((bool)drv["NEWRECORD"]) anyDiff = true;
                        if ((bool)drv["BILLINGBYTIME"] != (bool)dr["BILLINGBYTIME"]) anyDiff = true;
                        // MONTH is not edited on this form; it is compared and copied back from
                        // the clone's value.
                        if ((uint)drv["MONTH"] != (uint)dr["MONTH"]) anyDiff = true;
                        if ((bool)drv["ISPERDAY"] != (bool)dr["ISPERDAY"]) anyDiff = true;
                        if ((uint)drv["DAYORSESSION"] != (uint)dr["DAYORSESSION"]) anyDiff = true;
                        if ((uint)drv["COSTPERINCREMENT"] != (uint)dr["COSTPERINCREMENT"]) anyDiff = true;
                        if ((uint)drv["INCREMENT"] != (uint)dr["INCREMENT"]) anyDiff = true;
                        if ((uint)drv["INCLUDEDDATA"] != (uint)dr["INCLUDEDDATA"]) anyDiff = true;
                        if ((bool)drv["UNLIMITEDDATA"] != (bool)dr["UNLIMITEDDATA"]) anyDiff = true;

                        if (anyDiff)
                        {
                            AppSettings.CurrentProfileDirtyFlag = true;
                        }

                        // Copies the saved values into the view row so the table's current row
                        // shows them without a reload.
                        drv["NEWRECORD"] = false;
                        drv["BILLINGBYTIME"] = (bool)dr["BILLINGBYTIME"];
                        drv["MONTH"] = (uint)dr["MONTH"];
                        drv["ISPERDAY"] = (bool)dr["ISPERDAY"];
                        drv["DAYORSESSION"] = (uint)dr["DAYORSESSION"];
                        drv["COSTPERINCREMENT"] = (uint)dr["COSTPERINCREMENT"];
                        drv["INCREMENT"] = (uint)dr["INCREMENT"];
                        drv["INCLUDEDDATA"] = (uint)dr["INCLUDEDDATA"];
                        drv["UNLIMITEDDATA"] = (bool)dr["UNLIMITEDDATA"];
                    }
                }

            }
        }

        /// <summary>
        /// Creates and places the controls with fixed coordinates inside pnlContent. Only the
        /// increment combo, the unit combo, the free-traffic text box and the data radio button get
        /// change handlers. The session/day combo receives the captions loaded by SetLanguage, so
        /// this method must run after it.
        /// </summary>
        private void InitializeComponentS()
        {
            this.chkbxUnlimitedData = new System.Windows.Forms.CheckBox();
            this.tboFreeTraffic = new TalleNorTextBox();
            this.lblFreeTraffic = new AutoSizeLabel();
            this.cbobxPerIncrement = new System.Windows.Forms.ComboBox();
            this.tboPerIncrement = new TalleNorTextBox();
            this.lblPerIncrementCurrency = new AutoSizeLabel();
            this.lblPerIncrement = new AutoSizeLabel();
            this.tboPerSessionDay = new TalleNorTextBox();
            this.lblPerSessionDayCurrency = new AutoSizeLabel();
            this.cbobxPerSessionDay = new System.Windows.Forms.ComboBox();
            this.pnlBilling = new System.Windows.Forms.Panel();
            this.rdoBillingTime = new AutoSizeRadioButton();
            this.rdoBillingData = new AutoSizeRadioButton();
            this.lblBilling = new AutoSizeLabel();
            this.cbobxFreeTrafficUnit = new System.Windows.Forms.ComboBox();

            // Unlimited data checkbox
            this.chkbxUnlimitedData.Location = new System.Drawing.Point(103, 95);
            this.chkbxUnlimitedData.Size = new System.Drawing.Size(109, 18);
            this.chkbxUnlimitedData.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.chkbxUnlimitedData");

            // Free traffic label
            this.lblFreeTraffic.Location = new System.Drawing.Point(3, 73);
            this.lblFreeTraffic.Size = new System.Drawing.Size(92, 18);
            this.lblFreeTraffic.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.lblFreeTraffic");

            // Inc combo
            this.cbobxPerIncrement.Location = new System.Drawing.Point(33, 48);
            this.cbobxPerIncrement.Size = new System.Drawing.Size(62, 22);
            this.cbobxPerIncrement.SelectedIndexChanged += new System.EventHandler(this.cbobxPerIncrement_SelectedIndexChanged);

            //Cost Per Inc currency label
            this.lblPerIncrementCurrency.Location = new System.Drawing.Point(177, 51);
            this.lblPerIncrementCurrency.Size = new System.Drawing.Size(29, 18);
            // The currency symbol comes from the application settings and is read only when the
            // controls are built.
            this.lblPerIncrementCurrency.Text = AppSettings.CurrencySymbol;

            //Inc pre Label
            this.lblPerIncrement.Location = new System.Drawing.Point(3, 51);
            this.lblPerIncrement.Size = new System.Drawing.Size(26, 18);
            this.lblPerIncrement.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.lblPerIncrement");

            //Cost Per Session Day currency label
            this.lblPerSessionDayCurrency.Location = new System.Drawing.Point(177, 29);
            this.lblPerSessionDayCurrency.Size = new System.Drawing.Size(29, 18);
            this.lblPerSessionDayCurrency.Text = AppSettings.CurrencySymbol;

            //Session/Day combo
            this.cbobxPerSessionDay.Items.Add(this.txtPerSession);
            this.cbobxPerSessionDay.Items.Add(this.txtPerDay);
            this.cbobxPerSessionDay.Location = new System.Drawing.Point(3, 26);
            this.cbobxPerSessionDay.Size = new System.Drawing.Size(92, 22);

            // Billing Panel
            this.pnlBilling.Controls.Add(this.rdoBillingTime);
            this.pnlBilling.Controls.Add(this.rdoBillingData);
            this.pnlBilling.Controls.Add(this.lblBilling);
            this.pnlBilling.Location = new System.Drawing.Point(3, 6);
            this.pnlBilling.Size = new System.Drawing.Size(219, 21);

            //lblBilling
            this.lblBilling.Location = new System.Drawing.Point(0, 1);
            this.lblBilling.Size = new System.Drawing.Size(92, 18);
            this.lblBilling.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.lblBilling");
            //rdoBillingData
            this.rdoBillingData.Location = new System.Drawing.Point(100, 0);
            this.rdoBillingData.Size = new System.Drawing.Size(55, 18);
            this.rdoBillingData.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.rdoBillingData");
            // Only the data button is wired; its handler runs whenever its checked state flips,
            // whichever button the user picks.
            this.rdoBillingData.CheckedChanged += new System.EventHandler(this.rdoBillingData_CheckedChanged);
            //rdoBillingTime
            this.rdoBillingTime.Location = new System.Drawing.Point(161, 0);
            this.rdoBillingTime.Size = new System.Drawing.Size(55, 18);
            this.rdoBillingTime.Text = ResourcesUI.GetResourceString("FrmEditDataConnection.rdoBillingTime");

            // FreeTraffic /Unit
            this.cbobxFreeTrafficUnit.Location = new System.Drawing.Point(177, 70);
            this.cbobxFreeTrafficUnit.Size = new System.Drawing.Size(40, 22);
            this.cbobxFreeTrafficUnit.SelectedIndexChanged += new System.EventHandler(this.cbobxFreeTrafficUnit_SelectedIndexChanged);

            //FreeData
            this.tboFreeTraffic.Location = new System.Drawing.Point(103, 70);
            this.tboFreeTraffic.Size = new System.Drawing.Size(72, 20);
            // The three numeric text boxes use FloatValidator; their text is converted back to
            // values only in getFreeTraffic and StoreValues.
            this.tboFreeTraffic.Validator = new FloatValidator();
            this.tboFreeTraffic.TextChanged += new System.EventHandler(this.tboFreeTraffic_TextChanged);


            //cost per inc
            this.tboPerIncrement.Location = new System.Drawing.Point(103, 48);
            this.tboPerIncrement.Size = new System.Drawing.Size(72, 20);
            this.tboPerIncrement.Validator = new FloatValidator();

            //Cost per session/day
            this.tboPerSessionDay.Location = new System.Drawing.Point(103, 26);
            this.tboPerSessionDay.Size = new System.Drawing.Size(72, 20);
            this.tboPerSessionDay.Validator = new FloatValidator();

            // Content panel
            this.pnlContent.Controls.Add(this.chkbxUnlimitedData);
            this.pnlContent.Controls.Add(this.cbobxFreeTrafficUnit);
            this.pnlContent.Controls.Add(this.tboFreeTraffic);
            this.pnlContent.Controls.Add(this.lblFreeTraffic);
            this.pnlContent.Controls.Add(this.tboPerIncrement);
            this.pnlContent.Controls.Add(this.cbobxPerIncrement);
            this.pnlContent.Controls.Add(this.lblPerIncrementCurrency);
            this.pnlContent.Controls.Add(this.lblPerIncrement);
            this.pnlContent.Controls.Add(this.tboPerSessionDay);
            this.pnlContent.Controls.Add(this.lblPerSessionDayCurrency);
            this.pnlContent.Controls.Add(this.cbobxPerSessionDay);
            this.pnlContent.Controls.Add(this.pnlBilling);
        }

        /// <summary>
        /// Does nothing until the controls exist, because chkbxUnlimitedData is null before
        /// InitializeComponentS. After that, it lays out the panel again only when its inner size
        /// differs from the last recorded size.
        /// </summary>
        private void doResize()
        {
            if (pnlContent != null && this.chkbxUnlimitedData != null)
            {
                int newContWidth = pnlContent.InnerWidth;
                int newContHeight = pnlContent.InnerHeight;
                if (newContWidth != this.lastContWidth || newContHeight != this.lastContHeight)
                {
                    pnlContent.doResize();
                    this.lastContWidth = newContWidth;
                    this.lastContHeight = newContHeight;
                }
            }
        }

        protected override void OnPnlContentResize(EventArgs e)
        {
            doResize();
        }
        
        private void CloseMe()
        {
            // The parent must be the main form, because the cast is required to reach
            // closeFrmEditDataConnection.
            FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;
            parent.closeFrmEditDataConnection();
        }

        #region Control Event Handlers

        /// <summary>
        /// Guards the one-time control creation in InitializeContent.
        /// </summary>
        private bool initDone = false;
        /// <summary>
        /// Last laid-out panel size, starting at zero, so the first real size always triggers a
        /// layout.
        /// </summary>
        private int lastContWidth = 0;
        private int lastContHeight = 0;
        
        private void menuItemDone_Click(object sender, EventArgs e)
        {
            // Saves before closing so the values are read while the controls still exist.
            StoreValues();
            this.CloseMe();
        }

        private void tboFreeTraffic_TextChanged(object sender, EventArgs e)
        {
            // Keeps the base-unit amount in step with the user's typing, but not with text that
            // code writes while vbp is set.
            if (vbp == false)
            {
                m_FreeTraffic = getFreeTraffic();
            }
        }

        /// <summary>
        /// A unit change rewrites the text in the new unit and keeps the amount the same. For
        /// example, 2097152 bytes shows as 2048 in KB and as 2 in MB. vbp stops the resulting
        /// TextChanged from parsing the rewritten text back into m_FreeTraffic.
        /// </summary>
        private void cbobxFreeTrafficUnit_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (vbp == false)
            {
                vbp = true;
                this.SetTboFreeTraffic(m_FreeTraffic);
                vbp = false;
            }
        }

        private void cbobxPerIncrement_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (vbp == false)
            {
                // Records the chosen step in base units so a later billing mode switch can find
                // the nearest step in the other list.
                TalleNorIncrementDataTime tmpIDT = (TalleNorIncrementDataTime)this.cbobxPerIncrement.SelectedItem;
                if (tmpIDT != null)
                {
                    this.m_Increment = tmpIDT.Amount;
                }
            }
        }

        /// <summary>
        /// Switching between data and time billing rebuilds both unit lists, then selects the first
        /// step at or above the kept m_Increment and shows the free traffic again. For example, an
        /// increment of 1024 bytes becomes 3600 seconds, the first time step that is not smaller.
        /// </summary>
        private void rdoBillingData_CheckedChanged(object sender, EventArgs e)
        {
            if (vbp == false)
            {
                vbp = true;
                this.FillComboBoxes(rdoBillingData.Checked);

                this.SetComboBoxes(m_Increment, m_FreeTraffic);
                this.SetTboFreeTraffic(m_FreeTraffic);

                vbp = false;
            }
        }

        #endregion

        /* controls */
        private System.Windows.Forms.Panel pnlBilling;
        private AutoSizeLabel lblBilling;
        private AutoSizeRadioButton rdoBillingData;
        private AutoSizeRadioButton rdoBillingTime;
        private System.Windows.Forms.ComboBox cbobxPerSessionDay;
        private TalleNorTextBox tboPerSessionDay;
        private AutoSizeLabel lblPerSessionDayCurrency;
        private AutoSizeLabel lblPerIncrement;
        private TalleNorTextBox tboPerIncrement;
        private AutoSizeLabel lblPerIncrementCurrency;
        private System.Windows.Forms.ComboBox cbobxPerIncrement;
        private AutoSizeLabel lblFreeTraffic;
        private TalleNorTextBox tboFreeTraffic;
        private System.Windows.Forms.ComboBox cbobxFreeTrafficUnit;
        private System.Windows.Forms.CheckBox chkbxUnlimitedData;
        private System.Windows.Forms.MenuItem menuItemDone;
    
    }
}
