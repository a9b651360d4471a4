/*
 * Lists data connections in a one-column grid inside a sub-form and lets the user open one for
 * editing or leave with a Done menu item. InitializeContent builds the controls on its first call
 * only, then on every call resizes and reloads the connections table from DbConn. Loading goes
 * through UpdateDataGrid, which filters and sorts the table's DefaultView before binding it to the
 * grid. Header clicks re-run that sort, a row click asks the main form to open the edit form, and
 * Up, Down and Enter keys are passed on to the grid.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;

namespace tallenor
{
    public class FrmTalleNorDataConnections : TalleNorSubForm
    {
        #region Fields

        private TalleNorDataGrid dgrdDataConnections;
        private TalleNorSizingPanel pnlInnerBorder;

        /// <summary>
        /// While true, the column-header handler skips re-sorting; InitializeContent sets it around
        /// the grid's column setup.
        /// </summary>
        bool vbp = false;

        /// <summary>
        /// Guards InitializeContent so the controls are created and added only once, however often
        /// the form is shown.
        /// </summary>
        bool initDone = false;

        /// <summary>
        /// Panel size seen by the last doResize that did work; both start at 0, so the first call
        /// with a non-zero size always lays out.
        /// </summary>
        int lastContWidth = 0;
        int lastContHeight = 0;

        private MenuItem menuItemDone;

        #endregion
        #region Form Handling

        public FrmTalleNorDataConnections()
        {
            doClose = true;

            this.Bullet = globals.BulletRatePlan;
            this.Text = ResourcesUI.GetResourceString("FrmDataConnections.Head");
        }

        public FrmTalleNorDataConnections(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the inner border panel and the grid and nests them in pnlContent from the base
        /// form; InitializeContent calls it once.
        /// </summary>
        private void InitializeComponentS()
        {

            this.pnlInnerBorder = new TalleNorSizingPanel();
            this.dgrdDataConnections = new TalleNorDataGrid();

            // 
            // pnlInnerBorder
            // 
            this.pnlInnerBorder.Location = new System.Drawing.Point(0, 3);
            this.pnlInnerBorder.Size = new System.Drawing.Size(224, 191);

            // Nesting is grid inside pnlInnerBorder inside pnlContent, so doResize only has to
            // size the border panel.
            this.pnlInnerBorder.Controls.Add(this.dgrdDataConnections);
            this.pnlContent.Controls.Add(this.pnlInnerBorder);

            // 
            // dgrdDataConnections
            // 
            this.dgrdDataConnections.ColCount = 1;
            this.dgrdDataConnections.CurrentDataTable = null;
            this.dgrdDataConnections.SelectedRow = -1;

            this.dgrdDataConnections.HeadHeight = 15;
            this.dgrdDataConnections.LineHeight = 15;

            this.dgrdDataConnections.Location = new System.Drawing.Point(1, 1);
            this.dgrdDataConnections.Size = new System.Drawing.Size(222, 154);

            // Only row clicks and header clicks are wired; both handlers are in the Action
            // Handling region.
            this.dgrdDataConnections.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(this.dgrdDataConnections_RowMouseDown);
            this.dgrdDataConnections.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdDataConnections_ColHeadMouseDown);
        }

        public override string HelpText
        {
            get
            {
                return ResourcesUI.GetResourceString("FrmDataConnections.Help");
            }
        }

        /// <summary>
        /// The Done item is added after whatever items the base SetMenu puts into the shared main
        /// menu.
        /// </summary>
        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);

            this.menuItemDone = new MenuItem();
            this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmDataConnections.menuDone");
            this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

            men.MenuItems.Add(this.menuItemDone);
        }

        #endregion
        #region Initialize and Resize

        /// <summary>
        /// Lays out only when pnlContent's size differs from the last handled size, so repeated
        /// resize events with no change cost nothing.
        /// </summary>
        private void doResize()
        {
            if ((pnlContent == null) || (dgrdDataConnections == null))
            {
                return;
            }

            int pnlWidth = pnlContent.Width;
            int pnlHeight = pnlContent.Height;

            // A 0 by 0 content panel matches the initial stored size and is therefore skipped
            // until it gets a real size.
            if ((pnlWidth != lastContWidth) ||
                 (pnlHeight != lastContHeight))
            {
                pnlInnerBorder.Width = pnlWidth;
                // The border panel fills the rest of the height below its top with a 3-pixel
                // margin, for example 200 - 3 - 3 = 194 for a 200-pixel panel.
                pnlInnerBorder.Height = pnlHeight - pnlInnerBorder.Top - 3;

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
        /// First call builds controls and grid columns; every call then re-checks layout and
        /// reloads data, so reopening the form shows current connections.
        /// </summary>
        public override void InitializeContent()
        {
            if (!initDone)
            {
                initDone = true;
                InitializeComponentS();
                vbp = true;

                // Column 0 is set up as the NAME column, starting in ascending order, and drawn by
                // the nested ColumnFormatter.
                this.dgrdDataConnections.setColWidth(0, 0);
                this.dgrdDataConnections.setColTitle(0, ResourcesUI.GetResourceString("FrmDataConnections.dgrdCol1"));
                this.dgrdDataConnections.setSortOrder(0, (int)SortDirection.ascending);
                this.dgrdDataConnections.ColumnFormatter = new ColumnFormatter();


                vbp = false;
                pnlContent.CollectControls();
                doResize();
            }

            // After the first call this is usually a no-op, since doResize returns early when the
            // size is unchanged.
            doResize();

            // initialize data
            readDataConnections();
        }


        #endregion

        #region Load and update DataConnections

        /// <summary>
        /// This filters the input
        /// date and it sorts it ....
        /// </summary>
        private void ApplySortAndFilter()
        {
            if (DbConn.CurrentDataConnectionsDT != null)
            {
                // The grid shows only rows whose TYPE is 1 or 2; other rows stay in the table but
                // are hidden from the view.
                DbConn.CurrentDataConnectionsDT.DefaultView.RowFilter = "TYPE = 1 OR TYPE = 2";

                // column 1
                string newSort = "";
                string sCol = "";
                string sOrder = "";

                // The sort is taken from the grid's current column and direction, so a header
                // click changes these before UpdateDataGrid runs.
                int sortCol = dgrdDataConnections.getSortedColumn();
                int newSortOrder = dgrdDataConnections.getSortOrder(sortCol);

                if (newSortOrder == (int)SortDirection.ascending) { sOrder = "ASC"; }
                else if (newSortOrder == (int)SortDirection.descending) { sOrder = "DESC"; }

                switch (sortCol)
                {
                    case 0: { sCol = "NAME"; } break;
                    default: { sCol = ""; } break;
                }

                // Column 0 ascending yields "NAME ASC"; an order that is neither ascending nor
                // descending leaves just "NAME".
                if (sCol != "")
                {
                    newSort = sCol;
                }
                if (sOrder != "")
                {
                    newSort = newSort + " " + sOrder ;
                }

                DbConn.CurrentDataConnectionsDT.DefaultView.Sort = newSort;
            }
        }

        /// <summary>
        /// read AND sort data connections table
        /// </summary>
        private void readDataConnections()
        {
            // The table is re-read first, so the filter and sort are always applied to fresh data.
            DbConn.readCurrentDataConnectionsDT();

            UpdateDataGrid();
        }

        private void UpdateDataGrid()
        {
            // DoEvents lets the wait cursor appear before the sort and redraw start.
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            // Sorting and filtering are set on the DefaultView before the table is handed to the
            // grid, so the grid draws the ordered rows.
            ApplySortAndFilter();
            dgrdDataConnections.CurrentDataTable = DbConn.CurrentDataConnectionsDT;
            dgrdDataConnections.Refresh();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            // Focus returns to the form, whose OnKeyDown forwards arrow and Enter keys to the
            // grid.
            this.Focus();
        }

        class ColumnFormatter : TalleNorColumnFormatter
        {
            /// <summary>
            /// Draws the NAME value left-aligned with 2 pixels of padding on each side; a null row
            /// or any column other than 0 draws nothing.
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
                        case 0: { sText = (String)drv["NAME"]; DrawStringLeftAlign(g, sText, ft, br, w, x, y); } return;
                    }
                }
            }
        }

        #endregion

        #region Action Handling

        private void CloseMe()
        {
            // The cast requires the parent passed to the constructor to be the main form; the main
            // form does the actual closing.
            FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
            parent.closeFrmDataConnections();
        }

        private void menuItemDone_Click(object sender, EventArgs e)
        {
            CloseMe();
        }

        private void dgrdDataConnections_ColHeadMouseDown(object sender, int ColIdx)
        {
            if (!vbp)
            {
                UpdateDataGrid();
            }
        }

        /// <summary>
        /// The row index is not used here; the main form opens the edit form.
        /// </summary>
        private void dgrdDataConnections_RowMouseDown(object sender, int row)
        {
            FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
            parent.openFrmEditDataConnection();
        }

        /// <summary>
        /// Navigation keys go to the grid first, then to the base handler for any other processing.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up) { dgrdDataConnections.send_OnKeyDown(e) ; }
            if (e.KeyCode == Keys.Down) { dgrdDataConnections.send_OnKeyDown(e); }
            if (e.KeyCode == Keys.Enter) { dgrdDataConnections.send_OnKeyDown(e); }
            base.OnKeyDown(e);
        }

        #endregion
    }
}
