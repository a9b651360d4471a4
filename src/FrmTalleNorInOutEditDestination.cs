/*
 * Edits one destination, either incoming or outgoing, showing its name in a text box and its
 * number patterns in a one-column grid. The Direction value chosen at construction decides which
 * DbConn destination and pattern tables every property and method reads, and which main-form
 * methods open or close related forms. InitializeContent builds controls once and then calls
 * FillValues, which loads the patterns for the current destination and shows its name. StoreValues
 * writes the edited name back before the form closes or opens a pattern editor, so a typed name
 * survives navigation. Two small subclasses fix the direction to incoming or outgoing.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace tallenor
{
    public class FrmTalleNorInOutEditDestination : TalleNorSubForm
    {
        #region Fields

        private AutoSizeLabel lblDestination;
        private TalleNorTextBox tboDestination;
        private TalleNorDataGrid dgrdInOutNumberPattern;
        private TalleNorSizingPanel pnlInnerBorder;

        /// <summary>
        /// While true, header clicks do not re-sort the grid; it is set during grid setup and while
        /// FillValues loads data.
        /// </summary>
        bool vbp = false;

        bool initDone = false;

        int lastContWidth = 0;
        int lastContHeight = 0;

        private MenuItem menuItemDone;
        private MenuItem menuItemMenu;
        private MenuItem menuItemAddNumber;
        private MenuItem menuItemDeleteDestination;
        /// <summary>
        /// Chosen once in the constructor; every table lookup and every open or close call on the
        /// main form branches on it.
        /// </summary>
        private LogDirectionType Direction = LogDirectionType.directionIn;

        #endregion

        #region Form Handling

        public FrmTalleNorInOutEditDestination(TalleNorForm parent, LogDirectionType Direction)
        {
            doClose = true;
            
            this.ParentForm = parent;
            this.Direction = Direction;

            this.Bullet = globals.BulletRatePlan;
            this.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.Head");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Pattern table for this direction; readNumberPattern refills it for the current
        /// destination.
        /// </summary>
        private TalleNorNumberPatternDT CurrentNumberDataTable
        {
            get
            {
                if (this.Direction == LogDirectionType.directionIn)
                {
                    return DbConn.CurrentIncomingNumberPatternDT;
                }
                return DbConn.CurrentOutgoingNumberPatternDT;
            }
        }


        /// <summary>
        /// Destination table for this direction; its current row is the destination being edited.
        /// </summary>
        private TalleNorDestinationDT CurrentDataTable
        {
            get
            {
                if (this.Direction == LogDirectionType.directionIn)
                {
                    return DbConn.CurrentIncomingDestDT;
                }
                return DbConn.CurrentOutgoingDestDT;
            }
        }


        /// <summary>
        /// Counts rows visible through DefaultView, so filtered-out rows are not counted; 0 when
        /// there is no table.
        /// </summary>
        private int RowCount
        {
            get
            {
                if (CurrentDataTable != null)
                {
                    return CurrentDataTable.DefaultView.Count;
                }
                return 0;
            }
        }


        /// <summary>
        /// Reads the destination table's current row, giving -1 when there is no table; negative
        /// values passed to the setter are ignored.
        /// </summary>
        private int SelectedRow
        {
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
                if (value >= 0)
                {
                    CurrentDataTable.CurrentRow = value;
                }
            }
        }


        /// <summary>
        /// Returns the DefaultView row at SelectedRow, or null when there is no table or no row is
        /// selected, so callers must handle null.
        /// </summary>
        private DataRowView CurrentDataRow
        {
            get
            {
                DataRowView dr = null;

                if (CurrentDataTable != null)
                {
                    int row = SelectedRow;
                    if (row >= 0)
                    {
                        dr = CurrentDataTable.DefaultView[row];
                    }
                }

                return dr;
            }
        }



        /// <summary>
        /// The pattern grid is loaded first, then the name box is filled from the same current
        /// destination row; vbp stays true throughout.
        /// </summary>
        private void FillValues()
        {
            vbp = true;

            readNumberPattern();

            DataRowView dr = CurrentDataRow;
            if (dr != null)
            {
                this.tboDestination.Text = (String)dr["NAME"];
            }

            vbp = false;
        }

        /// <summary>
        /// Writes the text box into a cloned row and saves it; only when UpdateRow reports success
        /// is the displayed row updated, so a failed save leaves the view showing the old name.
        /// </summary>
        private  void StoreValues()
        {

            DataRowView dr = CurrentDataRow;
            if (dr != null)
            {
                DataRow newRow = CurrentDataTable.CloneRow(dr.Row);

                if (newRow != null)
                {
                    newRow["NAME"] = this.tboDestination.Text;
                    if (CurrentDataTable.UpdateRow(newRow))
                    {
                        dr["NAME"] = (String)newRow["NAME"];
                    }
                }
            }
        }

        /// <summary>
        /// Builds the label, text box, border panel and grid once from InitializeContent; the text
        /// box and label sit above the bordered grid.
        /// </summary>
        private void InitializeComponentS()
        {

            this.lblDestination = new AutoSizeLabel();
            this.tboDestination = new TalleNorTextBox();
            this.pnlInnerBorder = new TalleNorSizingPanel();
            this.dgrdInOutNumberPattern = new TalleNorDataGrid();
            // 
            // pnlInnerBorder
            // 
            this.pnlInnerBorder.Location = new System.Drawing.Point(0, 27);
            this.pnlInnerBorder.Size = new System.Drawing.Size(224, 167);

            pnlInnerBorder.Controls.Add(this.dgrdInOutNumberPattern);

            this.pnlContent.Controls.Add(this.tboDestination);
            this.pnlContent.Controls.Add(this.lblDestination);
            this.pnlContent.Controls.Add(this.pnlInnerBorder);



            // 
            // lblDestination
            // 
            this.lblDestination.Location = new System.Drawing.Point(3, 6);
            this.lblDestination.Size = new System.Drawing.Size(78, 18);
            this.lblDestination.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.lblDestination") + ":";
            // 
            // tboDestination
            // 
            this.tboDestination.Location = new System.Drawing.Point(74, 3);
            this.tboDestination.Size = new System.Drawing.Size(150, 21);
            this.tboDestination.TextChanged += new System.EventHandler(this.tboDestination_TextChanged);

            // 
            // dgrdIn/OutNumberPattern
            // 
            this.dgrdInOutNumberPattern.ColCount = 1;
            this.dgrdInOutNumberPattern.CurrentDataTable = null;
            this.dgrdInOutNumberPattern.SelectedRow = -1;

            this.dgrdInOutNumberPattern.HeadHeight = 15;
            this.dgrdInOutNumberPattern.LineHeight = 15;

            this.dgrdInOutNumberPattern.Location = new System.Drawing.Point(1, 1);
            this.dgrdInOutNumberPattern.Size = new System.Drawing.Size(222, 154);

            this.dgrdInOutNumberPattern.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(this.dgrdInOutNumberPattern_RowMouseDown);
            this.dgrdInOutNumberPattern.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdInOutNumberPattern_ColHeadMouseDown);
        }

        public override string HelpText
        {
            get
            {
                return ResourcesUI.GetResourceString("FrmInOutEditDestination.Help");
            }
        }

        /// <summary>
        /// Delete Destination is enabled only when a current destination exists and its ISDEFAULT
        /// flag is false, so the default destination can never be deleted from here.
        /// </summary>
        public override void SetMenu(MainMenu men)
        {

            // The flag is computed from the current row at the time SetMenu runs; it is not
            // refreshed when the selection later changes.
            bool deletable = false;

            DataRowView drv = CurrentDataRow;
            if (drv != null)
            {
                if (!(bool)drv["ISDEFAULT"])
                {
                    deletable = true;
                }
            }


            base.SetMenu(men);

            this.menuItemDone = new MenuItem();
            this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.menuDone");
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

            this.menuItemMenu = new MenuItem();
            this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.menuMenu");
            this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

            this.menuItemAddNumber = new MenuItem();
            this.menuItemAddNumber.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.menuAddNumber");
            this.menuItemAddNumber.Click += new System.EventHandler(this.menuItemAddNumber_Click);

            this.menuItemDeleteDestination = new MenuItem();
            this.menuItemDeleteDestination.Text = ResourcesUI.GetResourceString("FrmInOutEditDestination.menuDeleteDestination");
            this.menuItemDeleteDestination.Click += new System.EventHandler(this.menuItemDeleteDestination_Click);
            this.menuItemDeleteDestination.Enabled = deletable;

            // Add Number and Delete Destination are sub-items of the Menu entry, next to Done on
            // the main menu.
            this.menuItemMenu.MenuItems.Add(this.menuItemAddNumber);
            this.menuItemMenu.MenuItems.Add(this.menuItemDeleteDestination);

            men.MenuItems.Add(this.menuItemDone);
            men.MenuItems.Add(this.menuItemMenu);
        }

        #endregion
        #region Initialize and Resize

        /// <summary>
        /// Resizes only when pnlContent changes size, as with the first-seen size starting at 0.
        /// </summary>
        private void doResize()
        {
            if ((pnlContent == null) || (dgrdInOutNumberPattern == null))
            {
                return;
            }

            int pnlWidth = pnlContent.Width;
            int pnlHeight = pnlContent.Height;

            if ((pnlWidth != lastContWidth) ||
                 (pnlHeight != lastContHeight))
            {
                pnlInnerBorder.Width = pnlWidth;
                // The grid panel fills the height below y = 27 minus a 3-pixel margin, for example
                // 200 - 27 - 3 = 170.
                pnlInnerBorder.Height = pnlHeight - pnlInnerBorder.Top - 3;

                // The text box starts 4 pixels right of the label and stretches to the panel's
                // right edge: label right 81 gives left 85 and, in a 240-wide panel, width 155.
                this.tboDestination.Left = this.lblDestination.Right + 4;
                this.tboDestination.Width = this.pnlInnerBorder.Width - this.tboDestination.Left;


                pnlContent.doResize();

                lastContWidth = pnlWidth;
                lastContHeight = pnlHeight;
            }

        }

        override protected void OnPnlContentResize(EventArgs e)
        {
            doResize();
        }

        /// <summary>
        /// First call builds controls and the grid column; every call re-checks layout and reloads
        /// data through FillValues.
        /// </summary>
        public override void InitializeContent()
        {
            if (!initDone)
            {
                initDone = true;
                InitializeComponentS();
                vbp = true;

                // Column 0 shows patterns, starts ascending and is drawn by the nested
                // ColumnFormatter.
                this.dgrdInOutNumberPattern.setColWidth(0, 0);
                this.dgrdInOutNumberPattern.setColTitle(0, ResourcesUI.GetResourceString("FrmInOutEditDestination.dgrdInOutNumberPatternTitle"));
                this.dgrdInOutNumberPattern.setSortOrder(0, (int)SortDirection.ascending);
                this.dgrdInOutNumberPattern.ColumnFormatter = new ColumnFormatter();

                vbp = false;
                pnlContent.CollectControls();
                doResize();
            }

            doResize();

            // initialize data
            FillValues();
        }


        #endregion

        #region Load and update NumberPatterns

        /// <summary>
        /// This filters the input
        /// date and it sorts it ....
        /// </summary>
        private void ApplySortAndFilter()
        {
            // No row filter is applied here; only the sort is set from the grid's current column
            // and direction.
            if (CurrentNumberDataTable != null)
            {
                // column 1
                string newSort = "";
                string sCol = "";
                string sOrder = "";

                int sortCol = dgrdInOutNumberPattern.getSortedColumn();
                int newSortOrder = dgrdInOutNumberPattern.getSortOrder(sortCol);

                if (newSortOrder == (int)SortDirection.ascending) { sOrder = "ASC"; }
                else if (newSortOrder == (int)SortDirection.descending) { sOrder = "DESC"; }

                switch (sortCol)
                {
                    // Column 0 sorts by PATTERNSORT rather than by the PATTERN text that is drawn.
                    case 0: { sCol = "PATTERNSORT"; } break;
                    default: { sCol = ""; } break;
                }

                if (sCol != "")
                {
                    newSort = sCol;
                }
                if (sOrder != "")
                {
                    newSort = newSort + " " + sOrder ;
                }

                CurrentNumberDataTable.DefaultView.Sort = newSort;
            }
        }


        /// <summary>
        /// read AND sort number pattern table
        /// </summary>
        private  void readNumberPattern()
        {
            // With no current destination, ID 0 is passed to the read call.
            DataRowView dr = CurrentDataRow;
            uint destinationID = (dr != null) ? (uint)dr["ID"] : 0;

            if (Direction == LogDirectionType.directionIn)
            {
                DbConn.readCurrentIncomingNumberPatternDT(destinationID, Direction);
            }
            else
            {
                DbConn.readCurrentOutgoingNumberPatternDT(destinationID, Direction);
            }

            // For a default destination an extra default pattern row is added after reading;
            // RowMouseDown skips rows flagged ISDEFAULTPATTERN.
            if ((dr != null) && ((bool)dr["ISDEFAULT"]) == true)
            {
                CurrentNumberDataTable.AddDefaultPattern();

            }

            UpdateDataGrid();
        }

        /// <summary>
        /// Sorts the pattern table's DefaultView before binding it, then redraws with a wait cursor
        /// shown.
        /// </summary>
        private void UpdateDataGrid()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            ApplySortAndFilter();
            dgrdInOutNumberPattern.CurrentDataTable = CurrentNumberDataTable;
            dgrdInOutNumberPattern.Refresh();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            // Focus returns to the form so its OnKeyDown can forward arrow and Enter keys to the
            // grid.
            this.Focus();
        }


        #endregion
        #region Action Handling

        /// <summary>
        /// The main form owns the sub-forms; the direction picks which close method runs.
        /// </summary>
        private void CloseMe()
        {
            FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;

            if (Direction == LogDirectionType.directionIn)
            {
                parent.closeFrmIncomingEditDestination();
            }
            else
            {
                parent.closeFrmOutgoingEditDestination();
            }
        }

        /// <summary>
        /// Saves the name first; if the destination row is flagged NEWRECORD, the destination list
        /// for this direction is opened before this form closes.
        /// </summary>
        private void menuItemDone_Click(object sender, EventArgs e)
        {
            StoreValues();
            DataRowView drv = CurrentDataRow;
            if (drv != null)
            {
                bool newRecord = (bool)drv["NEWRECORD"];
                if (newRecord)
                {
                    FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
                    if (Direction == LogDirectionType.directionIn)
                    {
                        parent.openFrmIncomingDestination();
                    }
                    else
                    {
                        parent.openFrmOutgoingDestination();
                    }
                }
            }
            
            CloseMe();
        }

        private void menuItemMenu_Click(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// The IDs are read before the row is removed, and the database delete runs only if
        /// removing the row from the table succeeded; the profile is marked dirty only on
        /// ERROR_SUCCESS.
        /// </summary>
        private void menuItemDeleteDestination_Click(object sender, EventArgs e)
        {
            uint locationID = 0;
            uint destinationID = 0;

            if (CurrentDataTable != null)
            {
                DataRowView drv = CurrentDataRow;
                locationID = 0;
                destinationID = 0;

                if (drv != null)
                {
                    locationID = (uint)drv["FK_LOCATIONID"];
                    destinationID = (uint)drv["ID"];

                    if (CurrentDataTable.DeleteCurrentRow())
                    {
                        int Rv = DbConn.tallenor_deleteDestination(AppSettings.CurrentProfileID, locationID, destinationID);
                        if (Rv == DbConn.ERROR_SUCCESS)
                        {
                            AppSettings.CurrentProfileDirtyFlag = true;
                        }
                    }
                }
            }

            // Navigation happens whether or not anything was deleted: the call list opens, this
            // form closes, then the destination list closes.
            FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
            if (Direction == LogDirectionType.directionIn)
            {
                parent.openFrmIncomingCalls();
            }
            else
            {
                parent.openFrmOutgoingCalls();
            }
            CloseMe();

            if (Direction == LogDirectionType.directionIn)
            {
                parent.closeFrmIncomingDestination();
            }
            else
            {
                parent.closeFrmOutgoingDestination();
            }
        }

        private void dgrdInOutNumberPattern_ColHeadMouseDown(object sender, int ColIdx)
        {
            if (!vbp)
            {
                UpdateDataGrid();
            }
        }

        /// <summary>
        /// Uses the pattern table's own current row, not the row argument; default pattern rows are
        /// not opened for editing.
        /// </summary>
        private void dgrdInOutNumberPattern_RowMouseDown(object sender, int row)
        {
            if (CurrentNumberDataTable != null)
            {
                DataRowView drv = CurrentNumberDataTable.CurrentDataRow;
                if (!(bool)drv["ISDEFAULTPATTERN"])
                {
                    // The destination name is saved before the pattern editor opens, so the typed
                    // name is not lost.
                    StoreValues();
                    FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
                    if (Direction == LogDirectionType.directionIn)
                    {
                        parent.openFrmIncomingAddEditNumberPattern();
                    }
                    else
                    {
                        parent.openFrmOutgoingAddEditNumberPattern();
                    }
                }
            }
        }

        /// <summary>
        /// Saves the name, adds an empty pattern row, and makes it current by the ID returned
        /// through justAdded.
        /// </summary>
        private void menuItemAddNumber_Click(object sender, EventArgs e)
        {
            StoreValues();
            long justAdded = -1;
            if (CurrentNumberDataTable.AddEmptyRow(ref justAdded))
            {
                CurrentNumberDataTable.CurrentID = justAdded;
                // The editor opens only if the new ID resolves to a visible row, i.e. CurrentRow
                // is 0 or more.
                if (CurrentNumberDataTable.CurrentRow >= 0)
                {
                    FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
                    if (Direction == LogDirectionType.directionIn)
                    {
                        parent.openFrmIncomingAddEditNumberPattern();
                    }
                    else
                    {
                        parent.openFrmOutgoingAddEditNumberPattern();
                    }
                }
            }
        }

        private void tboDestination_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Up, Down and Enter are passed to the pattern grid before the base handler sees the key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up) { dgrdInOutNumberPattern.send_OnKeyDown(e); }
            if (e.KeyCode == Keys.Down) { dgrdInOutNumberPattern.send_OnKeyDown(e); }
            if (e.KeyCode == Keys.Enter) { dgrdInOutNumberPattern.send_OnKeyDown(e); }
            base.OnKeyDown(e);
        }

        class ColumnFormatter : TalleNorColumnFormatter
        {
            /// <summary>
            /// Draws PATTERN left-aligned with 2 pixels of padding each side, adding "*" when
            /// ISPATTERN is true, for example "123" becomes "123*".
            /// </summary>
            public override void FormatColumn(DataRowView drv, int col, Graphics g, Font ft, Brush br, int x, int y, int w, int h)
            {
                String sText = "";

                if (drv != null)
                {
                    x += 2;
                    w -= 4;

                    switch (col)
                    {
                        case 0: 
                            { 
                                sText = (String)drv["PATTERN"];
                                if ((bool)drv["ISPATTERN"])
                                {
                                    sText = sText + "*";
                                }
                                DrawStringLeftAlign(g, sText, ft, br, w, x, y); 
                            } return;
                    }
                }
            }
        }

        #endregion
    }


    
    /// <summary>
    /// Fixes the shared destination editor to the incoming direction.
    /// </summary>
    public class FrmTalleNorIncomingEditDestination : FrmTalleNorInOutEditDestination
    {
        public FrmTalleNorIncomingEditDestination(TalleNorForm parent)
            : base(parent, LogDirectionType.directionIn)
        {
        }
    }


    /// <summary>
    /// Fixes the shared destination editor to the outgoing direction.
    /// </summary>
    public class FrmTalleNorOutgoingEditDestination : FrmTalleNorInOutEditDestination
    {
        public FrmTalleNorOutgoingEditDestination(TalleNorForm parent)
            : base( parent, LogDirectionType.directionOut)
        {
        }
    }
}
