/*
 * Lists the incoming or outgoing destinations in a one-column grid sorted by name; the Direction
 * passed to the constructor chooses which. For the incoming direction the form also edits an
 * all-calls-free flag stored on the current location row. Each InitializeContent reloads the
 * destination table from the database through readInOutCalls, applies the grid's sort to the
 * table's view and binds it to the grid; the first call also builds the grid, the border panel and
 * the checkbox. Clicking a row saves the flag with StoreValues and asks the main form to open the
 * matching destination form. New Destination does the same after adding an empty row, and Done
 * saves and closes. Two tables are involved: the direction's destination table feeds the grid, and
 * the location table holds the flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace tallenor
{
	public class FrmTalleNorInOutCalls : TalleNorSubForm
	{
		#region Form code
		/// <summary>
		/// Decides the destination table, the help text, the title, the grid heading, the forms
		/// opened or closed, and whether the free-calls checkbox exists.
		/// </summary>
		private LogDirectionType Direction = LogDirectionType.directionIn;
		/// <summary>
		/// While true, column header clicks do not re-sort the grid; it is raised during grid setup
		/// and during FillValues.
		/// </summary>
		private bool vbp = false;
		private bool initDone = false;
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private TalleNorDataGrid dgrdInOutDestinations;

		private TalleNorSizingPanel pnlInnerBorder;

		/// <summary>
		/// Created only for the incoming direction and null otherwise, so every access below is
		/// guarded by a Direction check.
		/// </summary>
		private AutoSizeCheckBox chkbxIncomingFree;

		public override string HelpText
		{
			get
			{
				// Incoming and outgoing use separate help resources.
				if (Direction == LogDirectionType.directionIn)
					return ResourcesUI.GetResourceString("FrmInOutCalls.HelpIn");
				else
					return ResourcesUI.GetResourceString("FrmInOutCalls.HelpOut");
			}
		}

		// init Form
		public FrmTalleNorInOutCalls(TalleNorForm parent, LogDirectionType Direction)
		{
			doClose = true;
			this.ParentForm = parent;
			this.Direction = Direction;

			this.Bullet = globals.BulletRatePlan;

			if (this.Direction == LogDirectionType.directionIn)
			{
				this.Text = ResourcesUI.GetResourceString("FrmInOutCalls.HeadIn");
			}
			else
			{
				this.Text = ResourcesUI.GetResourceString("FrmInOutCalls.HeadOut");
			}
		}

		// dispose obsolete resources
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// Access to table
		private TalleNorDestinationDT CurrentDestDataTable
		{
			get
			{
				if (Direction == LogDirectionType.directionIn)
					return DbConn.CurrentIncomingDestDT;
				else
					return DbConn.CurrentOutgoingDestDT;
			}
		}

		// Access to table
		private TalleNorLocationDT CurrentDataTable { get { return DbConn.CurrentLocationsDT; } }

		// number of rows
		private int RowCount
		{
			get
			{
				if (CurrentDataTable != null)
					return CurrentDataTable.DefaultView.Count;
				else
					return 0;
			}
		}

		// row index
		private int SelectedRow
		{
			get
			{
				if (CurrentDataTable != null)
				{
					// Reading the index has a side effect: it first moves the location table's
					// current record to the application's current location ID, so the index
					// returned refers to that location.
					CurrentDataTable.CurrentID = AppSettings.CurrentLocationID;
					return CurrentDataTable.CurrentRow;
				}
				else
					return -1;
			}
			set
			{
				if (value >= 0)
					CurrentDataTable.CurrentRow = value;
			}
		}

		// Current datarow
		private DataRowView CurrentDataRow
		{
			get
			{
				DataRowView ret = null;
				if (CurrentDataTable != null)
				{
					int idx = this.SelectedRow;
					if (idx >= 0)
					{
						ret = CurrentDataTable.DefaultView[idx];
					}
				}
				return ret;
			}
		}

		// fill visual components
		private void FillValues()
		{
			this.vbp = true;

			// The destination table is read again from the database on every FillValues, then
			// sorted and bound to the grid again.
			readInOutCalls();

			if (Direction == LogDirectionType.directionIn)
			{
				DataRowView row = CurrentDataRow;
				if (row != null)
				{
					// Only the incoming direction loads the flag; the cast throws
					// InvalidCastException if the column holds DBNull.
					chkbxIncomingFree.Checked = (bool)row["ALLCALLSFREE"];
				}
			}

			this.vbp = false;
		}

		// save values
		private void StoreValues()
		{
			// For the outgoing direction nothing is stored; the location's ALLCALLSFREE flag is
			// edited only from the incoming form.
			if (Direction == LogDirectionType.directionIn)
			{
				DataRowView rvRow = CurrentDataRow;

				if (rvRow != null)
				{

					// The edit goes to a clone so the comparison below still sees the old value.
					// Example: stored false and the box checked gives a difference, which marks
					// the profile dirty before the value is copied back.
					DataRow row = this.CurrentDataTable.CloneRow(rvRow.Row);
					if (row != null)
					{
						row["ALLCALLSFREE"] = chkbxIncomingFree.Checked;
						// If UpdateRow fails, the view row and the dirty flag are left untouched.
						if (this.CurrentDataTable.UpdateRow(row))
						{
							bool changed = false;
							if ((bool)(rvRow["ALLCALLSFREE"]) != (bool)(row["ALLCALLSFREE"]))
								changed = true;

							if (changed)
								AppSettings.CurrentProfileDirtyFlag = true;
							rvRow["ALLCALLSFREE"] = (bool)(row["ALLCALLSFREE"]);
						}
					}
				}
			}
		}

		// init the format of each component
		private void InitializeComponentS()
		{
			this.pnlInnerBorder = new TalleNorSizingPanel();

			this.dgrdInOutDestinations = new TalleNorDataGrid();

			if (Direction == LogDirectionType.directionIn)
			{
				this.chkbxIncomingFree = new AutoSizeCheckBox();
			}

			//
			// pnlInnerBorder
			//
			this.pnlInnerBorder.Location = new System.Drawing.Point(0, 3);
			if (Direction == LogDirectionType.directionIn)
			{
				// The incoming border is 21 pixels shorter (170 versus 191) to leave room for the
				// checkbox at y 177. doResize later replaces these sizes from the panel size.
				this.pnlInnerBorder.Size = new System.Drawing.Size(224, 170);
			}
			else
			{
				this.pnlInnerBorder.Size = new System.Drawing.Size(224, 191);
			}
			this.pnlInnerBorder.Controls.Add(this.dgrdInOutDestinations);
			//
			// Checkboxes
			//
			if (Direction == LogDirectionType.directionIn)
			{
				this.chkbxIncomingFree.Location = new System.Drawing.Point(0, 177);
				this.chkbxIncomingFree.Size = new System.Drawing.Size(177, 18);
				this.chkbxIncomingFree.Text = ResourcesUI.GetResourceString("FrmInOutCalls.chkbxIncomingFree");
				this.chkbxIncomingFree.CheckStateChanged += new System.EventHandler(this.chkbxIncomingFree_CheckStateChanged);
			}
			//
			// dgrdInOutDestinations
			//
			this.dgrdInOutDestinations.ColCount = 1;
			// The grid starts unbound with no selection; UpdateDataGrid binds it to the
			// destination table.
			this.dgrdInOutDestinations.CurrentDataTable = null;
			this.dgrdInOutDestinations.SelectedRow = -1;
			this.dgrdInOutDestinations.HeadHeight = 15;
			this.dgrdInOutDestinations.LineHeight = 15;
			this.dgrdInOutDestinations.Location = new System.Drawing.Point(1, 1);
			this.dgrdInOutDestinations.Size = new System.Drawing.Size(222, 154);
			this.dgrdInOutDestinations.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(this.dgrdInOutDestinations_RowMouseDown);
			this.dgrdInOutDestinations.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdInOutDestinations_ColHeadMouseDown);
			//
			// Form Layout
			//
			this.pnlContent.Controls.Add(this.pnlInnerBorder);
			if (Direction == LogDirectionType.directionIn)
				this.pnlContent.Controls.Add(this.chkbxIncomingFree);
		}

		// apply sorting of datatable to the view
		private void ApplySortAndFilter()
		{
			if (this.CurrentDestDataTable != null)
			{
				string sort = "";
				string sortColumnName = "";
				string sortOrder = "";

				// Builds the sort string from the grid's state. Column 0 ascending gives "NAME
				// ASC", and column 0 with no order gives "NAME". A column other than 0 with no
				// order gives "", which clears the view's sort.
				int sortCol = this.dgrdInOutDestinations.getSortedColumn();
				int sortO = this.dgrdInOutDestinations.getSortOrder(sortCol);

				if (sortO == (int)SortDirection.ascending)
					sortOrder = "ASC";
				else if (sortO == (int)SortDirection.descending)
					sortOrder = "DESC";
				else													// no order
					sortOrder = "";

				switch (sortCol)
				{
					case 0:
						sortColumnName = "NAME";
						break;
					default:
						sortColumnName = "";
						break;
				}
				if (sortColumnName != "")
					sort = sortColumnName;

				if (sortOrder != "")
					sort = sort + " " + sortOrder;

				// The sort is set on the view before UpdateDataGrid binds it, so the grid receives
				// rows in sorted order.
				this.CurrentDestDataTable.DefaultView.Sort = sort;
			}
		}

		// retrieve data from database and fill table
		private void readInOutCalls()
		{
			if (Direction == LogDirectionType.directionIn)
				DbConn.readCurrentIncomingDestDT();
			else
				DbConn.readCurrentOutgoingDestDT();

			this.UpdateDataGrid();
		}

		// update datagrid and sort
		private void UpdateDataGrid()
		{
			// DoEvents lets the wait cursor appear before the work, and the second call lets the
			// default cursor appear again. Focus returns to the form afterwards.
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			this.ApplySortAndFilter();
			this.dgrdInOutDestinations.CurrentDataTable = this.CurrentDestDataTable;
			this.dgrdInOutDestinations.Refresh();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();
			this.Focus();
		}

		// resize controls of the form
		private void doResize()
		{
			if ((pnlContent != null) && (dgrdInOutDestinations != null))
			{
				int cw = pnlContent.Width;
				int ch = pnlContent.Height;

				if ((cw != lastContWidth) || (ch != lastContHeight))
				{
					this.pnlInnerBorder.Width = cw;
					if (Direction == LogDirectionType.directionIn)
					{
						// The incoming direction leaves 24 pixels under the grid border and places
						// the checkbox 4 pixels below it. Example: height 200 with Top 3 gives a
						// border height of 173 and a checkbox Top of 3+173+4 = 180. The outgoing
						// direction leaves only 3 pixels.
						this.pnlInnerBorder.Height = ch - this.pnlInnerBorder.Top - 24;
						this.chkbxIncomingFree.Top = pnlInnerBorder.Bottom + 4;
					}
					else
					{
						this.pnlInnerBorder.Height = ch - this.pnlInnerBorder.Top - 3;
					}
					// The panel's own layout runs after its children are resized, and the size
					// cache is updated only then.
					pnlContent.doResize();
					lastContWidth = cw;
					lastContHeight = ch;
				}
			}
		}

		// a resize event of the panel
		protected override void OnPnlContentResize(EventArgs e)
		{
			this.doResize();
		}
		#endregion

		#region navigation

		private void CloseMe()
		{
			// The cast throws InvalidCastException if the parent given to the constructor is not a
			// FrmTalleNorMain.
			FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;

			if (Direction == LogDirectionType.directionIn)
				parent.closeFrmIncomingCalls();
			else
				parent.closeFrmOutgoingCalls();
		}

		#endregion

		#region events

		private MenuItem menuItemDone;
		private MenuItem menuItemMenu;
		private MenuItem menuItemNewDestination;

		/// <summary>
		/// Adds Done as a top-level item, plus a Menu item whose only subitem is New Destination;
		/// Menu's own click handler does nothing.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);

			this.menuItemDone = new MenuItem();
			this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmInOutCalls.menuDone");
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

			this.menuItemMenu = new MenuItem();
			this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmInOutCalls.menuMenu");
			this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

			this.menuItemNewDestination = new MenuItem();
			this.menuItemNewDestination.Text = ResourcesUI.GetResourceString("FrmInOutCalls.menuNewDestination");
			this.menuItemNewDestination.Click += new System.EventHandler(this.menuItemNewDestination_Click);
			this.menuItemMenu.MenuItems.Add(this.menuItemNewDestination);

			men.MenuItems.Add(this.menuItemDone);
			men.MenuItems.Add(this.menuItemMenu);
		}

		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;

				// init components
				InitializeComponentS();

				// fill datagrid (rate plans)
				vbp = true;
				dgrdInOutDestinations.setColWidth(0, 0);
				String colString;
				if (Direction == LogDirectionType.directionIn)
					colString = ResourcesUI.GetResourceString("FrmInOutCalls.dgrdInOutDestinationsTitleIn");
				else
					colString = ResourcesUI.GetResourceString("FrmInOutCalls.dgrdInOutDestinationsTitleOut");
				
				dgrdInOutDestinations.setColTitle(0, colString);
				// vbp is raised around this setup, so a ColHeadMouseDown arriving meanwhile skips
				// UpdateDataGrid. The initial ascending order on column 0 makes the first
				// ApplySortAndFilter yield "NAME ASC".
				dgrdInOutDestinations.setSortOrder(0, (int)SortDirection.ascending);
				dgrdInOutDestinations.ColumnFormatter = new ColumnFormatter();
				vbp = false;

				// Panels
				this.pnlContent.CollectControls();

				// Set Layout
				this.doResize();
			}

			// Layout
			this.doResize();

			// Runs on every call, so each showing reloads both the destination list and the flag.
			this.FillValues();
		}

		// Events of menu
		private void menuItemDone_Click(object sender, EventArgs e)
		{
			this.StoreValues();
			this.CloseMe();
		}

		private void menuItemMenu_Click(object sender, EventArgs e)
		{
		}

		private void menuItemNewDestination_Click(object sender, EventArgs e)
		{
			// The current flag is saved before leaving for the edit form.
			StoreValues();
			long rid = -1;


			// AddEmptyRow returns the new record's ID through rid, and nothing opens if it fails.
			// Making that ID current and checking CurrentRow >= 0 lets the edit form open only
			// when the new row was found in the view.
			if (this.CurrentDestDataTable.AddEmptyRow(ref rid))
			{
				this.CurrentDestDataTable.CurrentID = rid;

				if (this.CurrentDestDataTable.CurrentRow >= 0)
				{
					FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;

					if (Direction == LogDirectionType.directionIn)
						parent.openFrmIncomingEditDestination();
					else
						parent.openFrmOutgoingEditDestination();
				}
			}
		}

		private void chkbxIncomingFree_CheckStateChanged(object sender, EventArgs e)
		{
		}

		// update datagrid in ordering
		private void dgrdInOutDestinations_ColHeadMouseDown(object sender, int ColIdx)
		{
			// Skipped during setup and FillValues; otherwise the view is sorted again from the new
			// header state and bound again.
			if (!vbp)
			{
				this.UpdateDataGrid();
			}
		}

		// update display when another row is selected
		private void dgrdInOutDestinations_RowMouseDown(object sender, int row)
		{
			// Store Changes
			StoreValues();

			// StoreValues above has saved the flag before the main form switches to the
			// destination form.
			FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;

			// Switch to editing
			if (Direction == LogDirectionType.directionIn)
				parent.openFrmIncomingDestination();
			else
				parent.openFrmOutgoingDestination();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Up, Down and Return are forwarded to the grid; base.OnKeyDown still runs for every
			// key, these three included.
			if (e.KeyCode == Keys.Up)
			{
				this.dgrdInOutDestinations.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Down)
			{
				this.dgrdInOutDestinations.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Return)
			{
				this.dgrdInOutDestinations.send_OnKeyDown(e);
			}

			base.OnKeyDown(e);
		}

		#endregion

		#region cell formatter

		// class to display the grid
		private class ColumnFormatter : TalleNorColumnFormatter
		{
			// prepare the output
			public override void FormatColumn(
				DataRowView drv,		// actual record
				int col,						// Column
				Graphics g,					// painting context
				Font ft,						// current font
				Brush br,						// currently suggested foreground brush
				int x, int y,				// location of cell content
				int w, int h				// visible size of the cell
				)
			{
				string txt = "";
				bool dflt = false;

				if (drv != null)
				{
					// Leaves 2 pixels of padding on each side. Example: a cell at x 10 with width
					// 100 draws at x 12 with width 96.
					x = x + 2;
					w = w - 4;

					switch (col)
					{
						case 0:
							txt = (string)drv["NAME"];
							dflt = (bool)drv["ISDEFAULT"];
							// A default destination gets the localized default label appended in
							// parentheses after its name.
							if (dflt == true)
								txt = txt + " (" + ResourcesUI.GetResourceString("FrmInOutCalls.txtDefault") + ")";
							DrawStringLeftAlign(g, txt, ft, br, w, x, y);
							break;
						// Other columns, and null rows, draw nothing.
						default:
							txt = "";
							break;
					}
				}
			}
		}
		#endregion
	}
}
