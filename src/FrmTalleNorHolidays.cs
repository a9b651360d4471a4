/*
 * Shows the holiday list in a two-column grid and lets the user choose whether holidays bill at
 * the off-peak or the weekend rate. InitializeContent builds the controls once. On every call it
 * then re-reads the holidays through DbConn, rebinds the grid with the sort set in its headers,
 * and loads the radio buttons from the HOLIDAYISOFFPEAK column of the location row chosen by
 * AppSettings.CurrentLocationID. The Done item, Add Holiday and a row tap each save the radio
 * choice through StoreValues before the parent FrmTalleNorMain closes the form or opens the
 * holiday editor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using Microsoft.WindowsMobile.Status;


namespace tallenor
{
	public class FrmTalleNorHolidays : TalleNorSubForm
	{
        private TalleNorDataGrid dgrdHolidays;
        private TalleNorSizingPanel pnlInnerBorder;
        private Panel pnlBillAs;
        private AutoSizeLabel lblBillAs;
        private AutoSizeRadioButton rdoOffpeak;
        private AutoSizeRadioButton rdoWeekend;
        private MenuItem menuItemDone;
        private MenuItem menuItemMenu;
        private MenuItem menuItemAddHoliday;

        /// <summary>
        /// Held true while the form itself fills controls or configures the grid;
        /// dgrdHolidays_ColHeadMouseDown does nothing while it is true.
        /// </summary>
        private bool vbp = false;
        /// <summary>
        /// Guards the one-time control construction in InitializeContent, so later calls only
        /// resize and reload values.
        /// </summary>
        private bool initDone = false;
        #region members of TalleNorSubform

        public override string HelpText
        {
            get { return ResourcesUI.GetResourceString("FrmHolidays.Help"); }
        }

        /// <summary>
        /// The base menu is set up first; this then appends a top-level Done item and a Menu item
        /// whose only child is Add Holiday.
        /// </summary>
        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);
            menuItemDone = new MenuItem();
            menuItemDone.Text = ResourcesUI.GetResourceString("FrmHolidays.menuDone");
            menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            menuItemMenu = new MenuItem();
            menuItemMenu.Text = ResourcesUI.GetResourceString("FrmHolidays.menuMenu");
            menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);
            menuItemAddHoliday = new MenuItem();
            menuItemAddHoliday.Text = ResourcesUI.GetResourceString("FrmHolidays.menuAddHoliday");
            menuItemAddHoliday.Click += new System.EventHandler(this.menuItemAddHoliday_Click);
            menuItemMenu.MenuItems.Add(menuItemAddHoliday);
            men.MenuItems.Add(menuItemDone);
            men.MenuItems.Add(menuItemMenu);
        }

        /// <summary>
        /// On the first call this creates the controls and configures the grid, with vbp held true
        /// around that setup. Column 0 is 90 pixels wide and column 1 zero wide, column 0 sorts
        /// ascending, and the private ColumnFormatter draws the cells. CollectControls runs only
        /// after InitializeComponentS has added the panels to pnlContent.
        /// </summary>
        public override void InitializeContent()
        {
            if (!initDone)
            {
                initDone = true;
                InitializeComponentS();
                vbp = true;
                dgrdHolidays.setColWidth(0, 90);
                dgrdHolidays.setColWidth(1, 0);
                dgrdHolidays.setColTitle(0, ResourcesUI.GetResourceString("FrmHolidays.dgrdCol1"));
                dgrdHolidays.setColTitle(1, ResourcesUI.GetResourceString("FrmHolidays.dgrdCol2"));
                dgrdHolidays.setSortOrder(0, (int)SortDirection.ascending);
                dgrdHolidays.ColumnFormatter = new ColumnFormatter();
                vbp = false;
                pnlContent.CollectControls();
                doResize();
            }
            // Runs on every call. On the first call it changes nothing unless the size moved since
            // the doResize just above, because doResize skips unchanged sizes. FillValues then
            // reloads the holidays and the radio choice.
            doResize();
            FillValues();
        }
        #endregion

        /// <summary>
        /// Last pnlContent size that doResize laid out for; starting at 0 makes the first call with
        /// a real size count as a change.
        /// </summary>
        private int lastContWidth = 0;
        private int lastContHeight = 0;
		public FrmTalleNorHolidays()
		{
            doClose = true;
            this.Bullet = globals.BulletRatePlan;
            this.Text = ResourcesUI.GetResourceString("FrmHolidays.Head");
		}

        public FrmTalleNorHolidays(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }
  
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Form properties
        /// <summary>
        /// Holiday table that feeds the grid; the Bill-as setting is not kept here but on the
        /// location row below.
        /// </summary>
        private TalleNorHolidayDT CurrentHolidayDataTable
        {
            get
            {
                return DbConn.CurrentHolidaysDT;
            }
        }

  
		#region dependant on CurrentData Table
        private TalleNorLocationDT CurrentDataTable
        {
            get
            {
                return DbConn.CurrentLocationsDT;
            }
        }

        private int RowCount
        {
            get
            {
                if (this.CurrentDataTable != null)
                {
                    return this.CurrentDataTable.DefaultView.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Reading this property has a side effect: it points the location table's CurrentID at
        /// AppSettings.CurrentLocationID, then returns the row index the table reports, or -1 when
        /// no table is loaded. The setter ignores negative values.
        /// </summary>
        private int SelectedRow
        {
            get
            {
                if (this.CurrentDataTable != null)
                {
                    CurrentDataTable.CurrentID = AppSettings.CurrentLocationID;
                    return this.CurrentDataTable.CurrentRow;
                }
                return -1;
            }
            set
            {
                if (value >= 0)
                {
                    this.CurrentDataTable.CurrentRow = value;
                }
            }
        }

        /// <summary>
        /// Resolves SelectedRow into its DefaultView row, giving null when there is no table or the
        /// index is negative; FillValues and StoreValues both read the location through this.
        /// </summary>
        private DataRowView CurrentDataRow
        {
            get
            {
                DataRowView drv = null;
                if (this.CurrentDataTable != null)
                {
                    int row = this.SelectedRow;
                    if (row >= 0)
                    {
                        drv = this.CurrentDataTable.DefaultView[row];
                    }
                }
                return drv;
            }
        }
		#endregion

        #endregion
       
        #region Form routines

        /// <summary>
        /// Reads the holidays first so the grid is current, then checks one radio button from the
        /// location's HOLIDAYISOFFPEAK flag: true checks Off-peak, false checks Weekend. With no
        /// current location row the buttons keep their previous state. The cast requires the column
        /// to hold a bool, so a DBNull value throws.
        /// </summary>
        private void FillValues()
        {
            vbp = true;
            this.readHolidays();
            DataRowView drv = this.CurrentDataRow;
            if (drv != null)
            {
                if ((bool)drv["HOLIDAYISOFFPEAK"])
                {
                    rdoOffpeak.Checked = true;
                   
                }
                else
                {
                    rdoWeekend.Checked = true;
                }
            }
            vbp = false;
        }

        /// <summary>
        /// Writes the Off-peak button's state to a clone of the current location row and commits it
        /// through UpdateRow. The Weekend button is never read, so not Off-peak means weekend. Only
        /// when UpdateRow succeeds is the view row updated, and the profile is flagged dirty only
        /// when the value actually changed, for example from true to false. If the clone or the
        /// update fails, nothing changes.
        /// </summary>
        private void StoreValues()
        {
            DataRowView drv = this.CurrentDataRow;
            if (drv != null)
            {
                DataRow eR = this.CurrentDataTable.CloneRow(drv.Row);
                if (eR != null)
                {
                    eR["HOLIDAYISOFFPEAK"] = rdoOffpeak.Checked;
                    if (this.CurrentDataTable.UpdateRow(eR))
                    {
                        bool dirty = false;
                        if ((bool)drv["HOLIDAYISOFFPEAK"] != (bool)eR["HOLIDAYISOFFPEAK"])
                        {
                            dirty = true;
                        }
                        if (dirty)
                        {
                            // settings must apply to active profile !
                            AppSettings.CurrentProfileDirtyFlag = true;
                        }
                        drv["HOLIDAYISOFFPEAK"] = (bool)eR["HOLIDAYISOFFPEAK"];
                    }
                }
            }
        }
      
        /// <summary>
        /// Constructor for auto sized layout components
        /// </summary>

        private void InitializeComponentS()
        {
            // Creates the grid inside a bordered panel and, below it, a panel holding the label
            // and the two radio buttons, all added to pnlContent. These fixed positions are
            // starting values. doResize later recomputes the heights, the Bill-as panel top and
            // the radio button lefts from the real content size. The grid starts unbound with no
            // selected row until UpdateDataGrid binds it.
            this.pnlInnerBorder = new TalleNorSizingPanel();
            this.dgrdHolidays = new TalleNorDataGrid();
            this.pnlBillAs = new Panel();
            this.lblBillAs = new AutoSizeLabel();
            this.rdoOffpeak = new AutoSizeRadioButton();
            this.rdoWeekend = new AutoSizeRadioButton();
            this.pnlBillAs.Controls.Add(this.rdoWeekend);
            this.pnlBillAs.Controls.Add(this.rdoOffpeak);
            this.pnlBillAs.Controls.Add(this.lblBillAs);
            this.pnlBillAs.Location = new System.Drawing.Point(0, 177);
            this.pnlBillAs.Size = new System.Drawing.Size(219, 20);
            lblBillAs.Location = new System.Drawing.Point(0, 1);
            lblBillAs.Size = new System.Drawing.Size(41, 18);
            lblBillAs.Text = ResourcesUI.GetResourceString("FrmHolidays.lblBillAs") + ":";
            rdoOffpeak.Location = new System.Drawing.Point(47, 0);
            rdoOffpeak.Size = new System.Drawing.Size(71, 18);
            rdoOffpeak.Text = ResourcesUI.GetResourceString("FrmHolidays.rdoOffpeak");
            rdoOffpeak.CheckedChanged += new System.EventHandler(this.rdoOffpeak_CheckedChanged);
            rdoWeekend.Location = new System.Drawing.Point(126, 0);
            rdoWeekend.Size = new System.Drawing.Size(89, 18);
            rdoWeekend.Text = ResourcesUI.GetResourceString("FrmHolidays.rdoWeekend");
            rdoWeekend.CheckedChanged += new System.EventHandler(this.rdoWeekend_CheckedChanged);
            this.pnlInnerBorder.Controls.Add(this.dgrdHolidays);
            this.pnlInnerBorder.Location = new System.Drawing.Point(0, 3);
            this.pnlInnerBorder.Size = new System.Drawing.Size(224, 170);
            this.dgrdHolidays.ColCount = 2;
            this.dgrdHolidays.CurrentDataTable = null;
            this.dgrdHolidays.SelectedRow = -1;
            this.dgrdHolidays.HeadHeight = 15;
            this.dgrdHolidays.LineHeight = 15;
            this.dgrdHolidays.Location = new System.Drawing.Point(1, 1);
            this.dgrdHolidays.Size = new System.Drawing.Size(222, 154);
            // Tapping a row opens the holiday editor; tapping a column header re-sorts.
            this.dgrdHolidays.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(this.dgrdHolidays_RowMouseDown);
            this.dgrdHolidays.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdHolidays_ColHeadMouseDown);
            this.pnlContent.Controls.Add(this.pnlBillAs);
            this.pnlContent.Controls.Add(this.pnlInnerBorder);
        }
        #endregion
       
        #region data grid sort and filter
        /// <summary>
        /// Turns the grid's sorted column and direction into a DataView sort string on the holiday
        /// table. Column 0 sorts by HOLIDAY alone. Column 1 sorts by NAME and breaks ties with the
        /// newest HOLIDAY first, so column 1 descending gives "NAME DESC, HOLIDAY DESC". Any other
        /// column index yields an empty string, which clears the view's sort. No filter is applied.
        /// </summary>
        private void ApplySortAndFilter()
        {
            // update the dataView of the TalleNorHolidayDT with sort and filter
            if (this.CurrentHolidayDataTable != null)
            {
                string viewSort = "";
                string sortOrder = "";
                string sortDir = "";
                int sortCol = dgrdHolidays.getSortedColumn();
                int sortDirFlag = dgrdHolidays.getSortOrder(sortCol);
                // A direction value other than ascending or descending leaves sortDir empty, so
                // only the column name goes into the sort string.
                if (sortDirFlag == (int)SortDirection.ascending)
                {
                    sortDir = "ASC";
                }
                else if (sortDirFlag == (int)SortDirection.descending)
                {
                    sortDir = "DESC";
                }

                switch (sortCol)
                {     
                    case 0: // sorted by   HOLIDAY  
                        sortOrder = "HOLIDAY " + sortDir;
                        break;
                    case 1: // sorted by   NAME  
                        sortOrder = "NAME " + sortDir + ", HOLIDAY DESC";
                        break;
                    default:
                        sortOrder = "";
                        break;
                }

                // add sort order
                if (sortOrder != "")
                {
                    viewSort = sortOrder;
                }
                this.CurrentHolidayDataTable.DefaultView.Sort = viewSort;
            }
        }
        #endregion

        #region Data Handling of data grid
        /// <summary>
        /// Reloads the holiday table through DbConn, then rebinds and redraws the grid.
        /// </summary>
        private void readHolidays()
        {
            DbConn.readCurrentHolidaysDT();
            UpdateDataGrid();
        }

        /// <summary>
        /// Shows the wait cursor and pumps messages with DoEvents so the cursor appears before the
        /// work. It then applies the sort, binds the table, repaints and restores the cursor. Focus
        /// returns to the form, whose OnKeyDown forwards the arrow and Enter keys to the grid.
        /// </summary>
        private void UpdateDataGrid()      
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            ApplySortAndFilter();
            this.dgrdHolidays.CurrentDataTable = this.CurrentHolidayDataTable;
            this.dgrdHolidays.Refresh();
           
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            this.Focus();
        }      
      #endregion

        #region layout and resize event handling
        /// <summary>
        /// Lays out only when pnlContent's size differs from the last one laid out, and does
        /// nothing before InitializeComponentS has created the grid. The grid panel fills the width
        /// and the height below its top, minus 24 pixels kept for the Bill-as row, which sits 4
        /// pixels lower. Example: a 240 by 200 content area with the border panel at top 3 gives
        /// height 200 - 3 - 24 = 173, bottom 176, and the Bill-as panel at top 180.
        /// </summary>
        private void doResize()
        {
            if ((pnlContent != null) && (dgrdHolidays!= null))
            {
                int wdth = pnlContent.Width;
                int hght = pnlContent.Height;
                if ((wdth != this.lastContWidth) || (hght != this.lastContHeight))
                {
                    pnlInnerBorder.Width = wdth;
                    pnlInnerBorder.Height = hght - pnlInnerBorder.Top - 24;
                    this.pnlBillAs.Top = this.pnlInnerBorder.Bottom + 4;
                    this.pnlBillAs.Width = wdth;
                    
                    // The buttons are placed after the label's right edge, so they follow the
                    // label whatever width its resource text gives it.
                    this.rdoOffpeak.Left = lblBillAs.Right + 4;
                    this.rdoWeekend.Left = rdoOffpeak.Right + 2;
                    pnlContent.doResize();
                    // The size is recorded only after layout, so the next call with the same size
                    // is skipped.
                    this.lastContWidth = wdth;
                    this.lastContHeight = hght;
                }
            }
        }

        protected override void OnPnlContentResize(EventArgs e)
        {
            doResize();
        }
        #endregion

        #region menu handling

        /// <summary>
        /// Closing goes through the parent, which must be a FrmTalleNorMain; any other parent type
        /// makes the cast throw.
        /// </summary>
        private void CloseMe()
        {
            FrmTalleNorMain mP = (FrmTalleNorMain)ParentForm;
            mP.closeFrmHolidays();
        }

        /// <summary>
        /// Saves the radio choice before the parent closes the form.
        /// </summary>
        private void menuItemDone_Click(object sender, System.EventArgs e)
        {
            StoreValues();
            CloseMe();
        }
        private void menuItemMenu_Click(object sender, System.EventArgs e)
        {
          
        }
        /// <summary>
        /// Saves the current radio choice, then asks the holiday table for a new empty row, which
        /// reports its ID through hID. That ID is made current and must resolve to a row index of 0
        /// or more before the editor opens. If the add fails or the row cannot be found, nothing
        /// opens.
        /// </summary>
        private void menuItemAddHoliday_Click(object sender, System.EventArgs e)
        {
            this.StoreValues();
            long hID = -1;
            if (this.CurrentHolidayDataTable.AddEmptyRow(ref hID))
            {
                this.CurrentHolidayDataTable.CurrentID = hID;
                if (this.CurrentHolidayDataTable.CurrentRow >= 0)
                {
                    FrmTalleNorMain mP = (FrmTalleNorMain)ParentForm;
                    mP.openFrmAddEditHoliday();
                }
            }
        }
        /// <summary>
        /// Header taps re-sort and rebind, except while vbp marks changes made by the form itself.
        /// </summary>
        private void dgrdHolidays_ColHeadMouseDown(object sender, int ColIdx)
        {
            if (!vbp)
            {
                UpdateDataGrid();
            }
        }

        /// <summary>
        /// Saves the radio choice first, then opens the holiday editor through the parent.
        /// </summary>
        private void dgrdHolidays_RowMouseDown(object sender, int row)
        {
            this.StoreValues();
            FrmTalleNorMain mP = (FrmTalleNorMain)ParentForm;
            mP.openFrmAddEditHoliday();
        }

        private void rdoOffpeak_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void rdoWeekend_CheckedChanged(object sender, EventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Forwards Up, Down and Enter to the grid, then passes every key, these three included, to
        /// the base handler.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {       
            if (e.KeyCode == System.Windows.Forms.Keys.Up)
            {
                this.dgrdHolidays.send_OnKeyDown(e);
            }
            if (e.KeyCode == System.Windows.Forms.Keys.Down)
            {
                this.dgrdHolidays.send_OnKeyDown(e);
            }           
            if (e.KeyCode == System.Windows.Forms.Keys.Enter)
            {
                this.dgrdHolidays.send_OnKeyDown(e);
            }            
            base.OnKeyDown(e);
        }

        private class ColumnFormatter : TalleNorColumnFormatter
        {
            /// <summary>
            /// Draws one grid cell, insetting the text 2 pixels on each side: a cell at x 10 and
            /// width 90 draws from x 12 within 86 pixels. Column 0 formats the long HOLIDAY value
            /// as month name, day and year, and column 1 draws NAME as stored. Other columns and a
            /// null row draw nothing. The casts require HOLIDAY to hold a long and NAME a string.
            /// </summary>
            public override void FormatColumn(System.Data.DataRowView drv, int col, System.Drawing.Graphics g, System.Drawing.Font ft, System.Drawing.Brush br, int x, int y, int w, int h)
            {
                string strValue = "";
                if (drv != null)
                {
                    x += 2;
                    w -= 4;
                    switch (col)
                    {
                        case 0:
                            strValue = ValueFormatter.asMonthnameDayYear((long)drv["HOLIDAY"]);
                            DrawStringLeftAlign(g, strValue, ft, br, w, x, y);
                            return;
                        case 1:
                             strValue = (string)drv["NAME"];
                             DrawStringLeftAlign(g, strValue, ft, br, w, x, y);
                             return;
                        default:
                            strValue = "";
                            break;
                    }                    
                }
            }
        }
	}
}
