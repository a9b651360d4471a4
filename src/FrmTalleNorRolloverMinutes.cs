/*
 * Shows the rollover minutes for each period in a two-column grid: the period name and the value
 * in whole minutes. The grid and its border panel are built once, on the first InitializeContent.
 * Every later call re-reads the shared rollover table through DbConn and adds a row for the
 * current year and month if the table has none. It then applies the sort chosen in the grid header
 * and hands the table to the grid. Tapping a row asks the main form to open the edit form, and
 * Done asks it to close this one.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace tallenor
{
	public class FrmTalleNorRolloverMinutes : TalleNorSubForm
	{
		/// <summary>
		/// Created in InitializeComponentS, so it stays null until the first InitializeContent;
		/// doResize checks for that.
		/// </summary>
		private TalleNorDataGrid dgrdRollover;
		private TalleNorSizingPanel pnlInnerBorder;
		private MenuItem menuItemDone;

		/// <summary>
		/// True only while InitializeContent sets up the grid columns; header events raised in that
		/// span are ignored, so no grid update runs during column setup.
		/// </summary>
		bool vbp = false;
		bool initDone = false;
		/// <summary>
		/// The content size last laid out; starting at 0 makes the first doResize on a sized panel
		/// do the layout.
		/// </summary>
		int lastContWidth = 0;
		int lastContHeight = 0;

		#region members of TalleNorSubform
		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmRolloverMinutes.Help");
			}
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmRolloverMinutes.menuDone");
			menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
			men.MenuItems.Add(menuItemDone);
		}

		/// <summary>
		/// Controls are built only once, but the layout check and readRollover run on every call,
		/// so the data is re-read each time the form is shown.
		/// </summary>
		public override void InitializeContent()
		{
			if(!this.initDone)
			{
				this.initDone = true;
				InitializeComponentS();
				vbp = true;
				dgrdRollover.setColWidth(0, 0);
				dgrdRollover.setColWidth(1, 80);
				dgrdRollover.setColTitle(0, ResourcesUI.GetResourceString("FrmRolloverMinutes.dgrdCol1"));
				dgrdRollover.setColTitle(1, ResourcesUI.GetResourceString("FrmRolloverMinutes.dgrdCol2"));
				// Default sort: column 0 descending, which ApplySortAndFilter turns into
				// "PERIODSORT DESC".
				dgrdRollover.setSortOrder(0, (int)SortDirection.descending);
				dgrdRollover.ColumnFormatter = new ColumnFormatter();
				vbp = false;
				this.pnlContent.CollectControls();
				this.doResize();
			}
			// Runs after the first-time block too; it does nothing unless the panel size changed
			// since the last layout.
			this.doResize();
			this.readRollover();
		}
		#endregion

		public FrmTalleNorRolloverMinutes() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletRatePlan;
			this.Text = ResourcesUI.GetResourceString("FrmRolloverMinutes.Head");
		}

		public FrmTalleNorRolloverMinutes(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		private void InitializeComponentS()
		{
			this.pnlInnerBorder = new TalleNorSizingPanel();
			this.dgrdRollover = new TalleNorDataGrid();
			this.pnlInnerBorder.Controls.Add(this.dgrdRollover);
			this.pnlInnerBorder.Location = new System.Drawing.Point(0, 3);
			this.pnlInnerBorder.Size = new System.Drawing.Size(224, 191);
			this.dgrdRollover.ColCount = 2;
			this.dgrdRollover.CurrentDataTable = null;
			this.dgrdRollover.SelectedRow = -1;
			this.dgrdRollover.HeadHeight = 15;
			this.dgrdRollover.LineHeight = 15;
			this.dgrdRollover.Location = new System.Drawing.Point(1, 1);
			this.dgrdRollover.Size = new System.Drawing.Size(222, 154);
			this.dgrdRollover.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(this.dgrdRollover_RowMouseDown);
			this.dgrdRollover.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdRollover_ColHeadMouseDown);
			this.pnlContent.Controls.Add(this.pnlInnerBorder);
		}

		#region GetData
		/// <summary>
		/// Read through on each access, so it always returns the table DbConn holds after
		/// readCurrentRolloverDT.
		/// </summary>
		private TalleNorRolloverDT CurrentDataTable
		{
			get
			{
				return DbConn.CurrentRolloverDT;
			}
		}

		/// <summary>
		/// reads the rollover table; the current period gets its row, to enter its rollover
		/// </summary>
		private void readRollover()
		{
			DbConn.readCurrentRolloverDT();
			TalleNorPeriod now = TalleNorPeriod.ByDate(DateTime.Now);
			// For month 3 of year Y the filter reads "YEAR = Y AND MONTH = 3"; a row is added only
			// when no row matches.
			if(CurrentDataTable.Select("YEAR = " + now.Year + " AND MONTH = " + now.Month).Length == 0)
			{
				long ID = -1;
				// AddEmptyRow sets ID to the new row's key; when it returns false, no row is added
				// and the grid shows without the current period.
				if(CurrentDataTable.AddEmptyRow(ref ID))
				{
					CurrentDataTable.CurrentID = ID;
					// Stored as uint because the column formatter unboxes YEAR, MONTH and VALUE as
					// uint.
					CurrentDataTable.CurrentDataRow["YEAR"] = (uint)now.Year;
					CurrentDataTable.CurrentDataRow["MONTH"] = (uint)now.Month;
					CurrentDataTable.UpdateCurrentRow();
				}
			}
			UpdateDataGrid();
		}

		/// <summary>
		/// Turns the grid's sort column and flag into DataView.Sort. With column 1 ascending it
		/// becomes "VALUE ASC, PERIODSORT DESC", so equal values fall back to the period order. A
		/// flag of 0 adds no direction, and DataView then sorts ascending. Any other column clears
		/// the sort.
		/// </summary>
		private void ApplySortAndFilter()
		{
			if(CurrentDataTable != null)
			{
				string sortDir = "";
				int sortCol = dgrdRollover.getSortedColumn();
				int sortDirFlag = dgrdRollover.getSortOrder(sortCol);
				if(sortDirFlag == (int)SortDirection.ascending) sortDir = " ASC";
				else if(sortDirFlag == (int)SortDirection.descending) sortDir = " DESC";

				switch(sortCol)
				{
					case 0: CurrentDataTable.DefaultView.Sort = "PERIODSORT" + sortDir; break;
					case 1: CurrentDataTable.DefaultView.Sort = "VALUE" + sortDir + ", PERIODSORT DESC"; break;
					default: CurrentDataTable.DefaultView.Sort = ""; break;
				}
			}
		}

		/// <summary>
		/// The sort is set before the table is assigned, so the grid's first draw is already in
		/// order. Focus goes back to the form so that arrow keys reach OnKeyDown.
		/// </summary>
		private void UpdateDataGrid()
		{
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			ApplySortAndFilter();
			this.dgrdRollover.CurrentDataTable = CurrentDataTable;
			this.dgrdRollover.Refresh();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();
			this.Focus();
		}

		/// <summary>
		/// Draws each cell. A null row or any column other than 0 and 1 draws nothing.
		/// </summary>
		private class ColumnFormatter : TalleNorColumnFormatter
		{
			public override void FormatColumn(DataRowView drv, int col, Graphics g, Font ft, Brush br, int x, int y, int w, int h)
			{
				if(drv != null)
				{
					// Insets the text by 2 pixels on each side, so x moves by 2 and the width
					// shrinks by 4.
					x += 2;
					w -= 4;
					switch(col)
					{
						case 0:
							// The boxed value has to be unboxed as uint before the cast to int;
							// unboxing it straight to int would throw InvalidCastException.
							DrawStringLeftAlign(g, new TalleNorPeriod((int)(uint)drv["YEAR"], (int)(uint)drv["MONTH"]).Name, ft, br, w, x, y);
							return;
						case 1:
							// Integer division: a VALUE of 150 seconds shows as 2 followed by the
							// minutes label.
							DrawStringLeftAlign(g, (uint)drv["VALUE"] / 60 + " " + ResourcesUI.GetResourceString("FrmRolloverMinutes.txtMin"), ft, br, w, x, y);
							return;
					}
				}
			}
		}
		#endregion

		#region Resize
		/// <summary>
		/// Fits the inner border to the content panel and keeps 3 pixels free below it. For a
		/// 240×200 panel, the border sits at Top 3 and becomes 240 wide and 200−3−3 = 194 high.
		/// </summary>
		private void doResize()
		{
			if(this.pnlContent != null && this.dgrdRollover != null)
			{
				int wdth = pnlContent.Width;
				int hght = pnlContent.Height;
				if(wdth != this.lastContWidth || hght != this.lastContHeight)
				{
					pnlInnerBorder.Width = wdth;
					pnlInnerBorder.Height = hght - pnlInnerBorder.Top - 3;
					this.pnlContent.doResize();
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

		#region Menu
		private void CloseMe()
		{
			FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
			MainForm.closeFrmRolloverMinutes();
		}

		private void menuItemDone_Click(object sender, EventArgs e)
		{
			this.CloseMe();
		}

		private void dgrdRollover_ColHeadMouseDown(object sender, int ColIdx)
		{
			if(!vbp)
			{
				UpdateDataGrid();
			}
		}

		/// <summary>
		/// The row index is not passed on; the main form opens the edit form by itself.
		/// </summary>
		private void dgrdRollover_RowMouseDown(object sender, int row)
		{
			FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
			MainForm.openFrmEditRolloverMinutes();
		}

		/// <summary>
		/// Up, Down and Enter are also forwarded to the grid's key handling; every key still goes
		/// on to the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Down || e.KeyCode == Keys.Enter)
			{
				this.dgrdRollover.send_OnKeyDown(e);
			}
			base.OnKeyDown(e);
		}
		#endregion
	}
}
