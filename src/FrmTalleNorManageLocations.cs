/*
 * Lists the locations held in DbConn.CurrentLocationsDT in a two-column grid and offers commands
 * to create, duplicate or switch to a location. InitializeContent builds the controls once; on
 * every call it then resizes the layout and refills the grid through FillValues, readLocations and
 * UpdateDataGrid. UpdateDataGrid turns the grid's chosen sort column into a DataView sort string
 * before it binds the table. SetMenu enables Duplicate and Switch from the grid's selection, and
 * RowSelected keeps them in step. Closing the form and opening the editor both go through the
 * parent, which must be a FrmTalleNorMain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace tallenor
{
	public class FrmTalleNorManageLocations : TalleNorSubForm
	{
		/// <summary>
		/// While true, column-header clicks do not refresh the grid. It is raised around grid setup
		/// in InitializeContent and around FillValues.
		/// </summary>
		private bool vbp = false;
		/// <summary>
		/// Makes sure InitializeContent builds the controls only once, although it runs on every
		/// call.
		/// </summary>
		private bool initDone = false;
		/// <summary>
		/// The last pnlContent size that doResize applied. Because these start at 0, the first
		/// doResize with a non-zero size always lays out the panel.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		public FrmTalleNorManageLocations()
			: base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletRatePlan;
			this.Text = ResourcesUI.GetResourceString("FrmManageLocations.Head");
		}

		public FrmTalleNorManageLocations(TalleNorForm parent)
			: this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Loads the grid with vbp raised, so header events raised during the load do not start a
		/// second UpdateDataGrid.
		/// </summary>
		private void FillValues()
		{
			this.vbp = true;

			this.readLocations();

			this.vbp = false;
		}

		//-------

		private TalleNorDataGrid dgrdManageLocations;
		TalleNorSizingPanel pnlInnerBorder;

		MenuItem menuItemDone;
		MenuItem menuItemMenu;
		MenuItem menuItemNewLocation;
		MenuItem menuItemDuplicateLocation;
		MenuItem menuItemSwitchLocation;

		//-------

		private TalleNorLocationDT CurrentDataTable
		{
			get
			{
				// The table is read from DbConn on every access and never kept here. After the
				// duplicate handler sets DbConn.CurrentLocationsDT to null, later accesses go back
				// to DbConn.
				return DbConn.CurrentLocationsDT;
			}
		}

		//-------

		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmManageLocations.Help");
			}
		}

		/// <summary>
		/// Builds new menu items on each call. Duplicate and Switch are enabled only if the grid
		/// exists and has a selected row. Before InitializeContent has run the grid is null, so
		/// both start disabled.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			bool menuState = false;

			if ((dgrdManageLocations != null) && (dgrdManageLocations.SelectedRow >= 0))
			{
				menuState = true;
			}

			// Jetzt der Eigene Kram...

			base.SetMenu(men);

			//-------

			this.menuItemDone = new MenuItem();
			this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmManageLocations.menuDone");
			this.menuItemDone.Click += new EventHandler(menuItemDone_Click);

			this.menuItemMenu = new MenuItem();
			this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmManageLocations.menuMenu");
			this.menuItemMenu.Click += new EventHandler(menuItemMenu_Click);

			this.menuItemNewLocation = new MenuItem();
			this.menuItemNewLocation.Text = ResourcesUI.GetResourceString("FrmManageLocations.menuNewLocation");
			this.menuItemNewLocation.Click += new EventHandler(menuItemNewLocation_Click);

			this.menuItemDuplicateLocation = new MenuItem();
			this.menuItemDuplicateLocation.Text = ResourcesUI.GetResourceString("FrmManageLocations.menuDuplicateLocation");
			this.menuItemDuplicateLocation.Click += new EventHandler(menuItemDuplicateLocation_Click);
			this.menuItemDuplicateLocation.Enabled = menuState;

			this.menuItemSwitchLocation = new MenuItem();
			this.menuItemSwitchLocation.Text = ResourcesUI.GetResourceString("FrmManageLocations.menuSwitchLocation");
			this.menuItemSwitchLocation.Click += new EventHandler(menuItemSwitchLocation_Click);
			this.menuItemSwitchLocation.Enabled = menuState;

			this.menuItemMenu.MenuItems.Add(this.menuItemNewLocation);
			this.menuItemMenu.MenuItems.Add(this.menuItemDuplicateLocation);
			this.menuItemMenu.MenuItems.Add(this.menuItemSwitchLocation);

			men.MenuItems.Add(this.menuItemDone);
			men.MenuItems.Add(this.menuItemMenu);
		}

		public override void InitializeContent()
		{
			// The first call creates the controls, column titles, default sort and formatter.
			// Later calls skip straight to resizing and refilling.
			if (this.initDone == false)
			{
				this.initDone = true;

				InitializeComponentS();

				this.vbp = true;

				dgrdManageLocations.setColWidth(0, 0);
				dgrdManageLocations.setColWidth(1, 80);

				dgrdManageLocations.setColTitle(0, ResourcesUI.GetResourceString("FrmManageLocations.dgrdCol1"));
				dgrdManageLocations.setColTitle(1, ResourcesUI.GetResourceString("FrmManageLocations.dgrdCol2"));

				// Standardmässig nach einer Locationtabelle sortieren
				dgrdManageLocations.setSortOrder(0, (int)SortDirection.ascending);

				dgrdManageLocations.ColumnFormatter = new ColumnFormatter();

				this.vbp = false;

				// Runs after the inner panel is added to pnlContent. On the first call, the
				// doResize that follows finds the grid already created.
				pnlContent.CollectControls();

				this.doResize();
			}

			// This runs on every call, so a size change since the last visit is picked up. It does
			// nothing if pnlContent has not changed size.
			this.doResize();

			this.FillValues();
		}

		/// <summary>
		/// Draws column 0 from NAME and column 1 from STATUSSORT, inset 2 px from the left with 4
		/// px less width. For example, x=10 and w=80 draw at x=12 with width 76. Null rows and
		/// other column indexes draw nothing.
		/// </summary>
		class ColumnFormatter : TalleNorColumnFormatter
		{
			public override void FormatColumn(DataRowView drv, int col, Graphics g, Font ft, Brush br, int x, int y, int w, int h)
			{
				string s = "";

				if (drv != null)
				{
					x = x + 2;
					w = w - 4;

					switch (col)
					{
						case 0:
							s = (string)drv["NAME"];
							DrawStringLeftAlign(g, s, ft, br, w, x, y);
							break;

						case 1:
							s = (string)drv["STATUSSORT"];
							DrawStringLeftAlign(g, s, ft, br, w, x, y);
							break;

					}
				}
			}
		}

		/// <summary>
		/// Builds the bordered panel with the grid inside it at (1,1) and wires up the three grid
		/// events. doResize later replaces the panel's fixed starting size with the size of the
		/// content area.
		/// </summary>
		private void InitializeComponentS()
		{
			this.pnlInnerBorder = new TalleNorSizingPanel();
			this.dgrdManageLocations = new TalleNorDataGrid();

			// 
			// pnlInnerBorder
			// 
			this.pnlInnerBorder.Location = new Point(0, 3);
			this.pnlInnerBorder.Size = new Size(224, 191);
			this.pnlInnerBorder.Controls.Add(this.dgrdManageLocations);

			//
			// dgrdManageLocations
			//
			this.dgrdManageLocations.ColCount = 2;
			this.dgrdManageLocations.CurrentDataTable = null;
			this.dgrdManageLocations.SelectedRow = -1;
			this.dgrdManageLocations.HeadHeight = 15;
			this.dgrdManageLocations.LineHeight = 15;
			this.dgrdManageLocations.Location = new Point(1, 1);
			this.dgrdManageLocations.Size = new Size(222, 154);
			this.dgrdManageLocations.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(dgrdManageLocations_RowMouseDown);
			this.dgrdManageLocations.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(dgrdManageLocations_ColHeadMouseDown);
			this.dgrdManageLocations.RowSelected += new TalleNorDataGrid.RowSelectedEvent(dgrdManageLocations_RowSelected);

			this.pnlContent.Controls.Add(this.pnlInnerBorder);
		}

		/// <summary>
		/// Despite the name, this only sets DefaultView.Sort; no row filter is applied. For
		/// example, column 1 descending gives "STATUSSORT DESC, NAME ASC", so rows with the same
		/// status are ordered by name. Column 0 ascending gives "NAME ASC". Any other column index
		/// gives an empty sort string.
		/// </summary>
		private void ApplySortAndFilter()
		{
			if (CurrentDataTable != null)
			{
				string sor = "";
				string sfld = "";
				string sordir = "";

				int sortCol = this.dgrdManageLocations.getSortedColumn();
				int sortOrd = this.dgrdManageLocations.getSortOrder(sortCol);

				if (sortOrd == (int)SortDirection.ascending)
				{
					sordir = "ASC";
				}
				else
				{
					if (sortOrd == (int)SortDirection.descending)
					{
						sordir = "DESC";
					}
				}

				switch (sortCol)
				{
					case 0:
						sfld = "NAME " + sordir;
						break;

					case 1:
						sfld = "STATUSSORT " + sordir + ", NAME ASC";
						break;

					default:
						sfld = "";
						break;
				}

				if (sfld != "")
				{
					sor = sfld;
				}

				this.CurrentDataTable.DefaultView.Sort = sor;
			}
		}

		/// <summary>
		/// After the refresh the selection is cleared to -1, so a refill never leaves a stale row
		/// selected.
		/// </summary>
		private void readLocations()
		{
			this.UpdateDataGrid();
			this.dgrdManageLocations.SelectedRow = -1;
		}

		/// <summary>
		/// Each DoEvents call lets the cursor change show before or after the work. The sort must
		/// be set on the DataView before the table is bound, so the grid draws rows in sorted
		/// order.
		/// </summary>
		private void UpdateDataGrid()
		{
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			// Sortierreihenfolge Applizieren
			this.ApplySortAndFilter();

			this.dgrdManageLocations.CurrentDataTable = this.CurrentDataTable;
			this.dgrdManageLocations.Refresh();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();

			// Returns focus to the form, whose OnKeyDown passes arrow and Enter keys on to the
			// grid.
			this.Focus();
		}

		/// <summary>
		/// Does nothing until both pnlContent and the grid exist, or when the size has not changed.
		/// The panel fills the full width and leaves a 3 px bottom margin below its top offset. For
		/// example, a content area of 240x200 with Top 3 gives a panel height of 194.
		/// </summary>
		private void doResize()
		{
			if ((pnlContent != null) && (dgrdManageLocations != null))
			{
				int contWidth = pnlContent.Width;
				int contHeight = pnlContent.Height;

				if ((contWidth != lastContWidth) || (contHeight != lastContHeight))
				{
					pnlInnerBorder.Width = contWidth;
					pnlInnerBorder.Height = contHeight - pnlInnerBorder.Top - 3;

					pnlContent.doResize();

					lastContWidth = contWidth;
					lastContHeight = contHeight;
				}
			}
		}

		protected override void OnPnlContentResize(EventArgs e)
		{
			this.doResize();
		}

		//-------

		private void CloseMe()
		{
			FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
			f.closeFrmManageLocations();
		}

		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			this.CloseMe();
		}

		//--------

		private void menuItemMenu_Click(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// AddEmptyRow hands back the new row's ID through i. Making that ID current selects the
		/// new row. The editor opens only if the ID matched a row (CurrentRow &gt;= 0). The grid
		/// itself is not refreshed here.
		/// </summary>
		private void menuItemNewLocation_Click(object sender, EventArgs e)
		{
			if (this.CurrentDataTable != null)
			{
				long i = -1;

				if (this.CurrentDataTable.AddEmptyRow(ref i) == true)
				{
					this.CurrentDataTable.CurrentID = i;

					if (this.CurrentDataTable.CurrentRow >= 0)
					{
						// Neue Location wurde angelegt.
						// Wechsel in den Editiermodus
						FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
						f.openFrmEditLocation();
					}
				}
			}
		}

		/// <summary>
		/// Needs a current row. The source name is read before duplicating, because the current row
		/// then moves to the copy.
		/// </summary>
		private void menuItemDuplicateLocation_Click(object sender, EventArgs e)
		{
			if ((this.CurrentDataTable != null) && (this.CurrentDataTable.CurrentRow >= 0))
			{
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				DataRowView cdrv = this.CurrentDataTable.CurrentDataRow;

				string s = "";

				if (cdrv != null)
				{
					s = (string)cdrv["NAME"];
				}

				// newLocation goes in as the source ID, and on success the call sets it to the new
				// copy's ID.
				UInt32 newLocation = (UInt32)this.CurrentDataTable.CurrentID;

				Int32 Ret = DbConn.tallenor_duplicateLocation(AppSettings.CurrentProfileID, ref newLocation);
				if (Ret == DbConn.ERROR_SUCCESS)
				{
					// From here on, CurrentDataTable goes back to DbConn, so the new ID is looked
					// up in whatever table DbConn now returns.
					DbConn.CurrentLocationsDT = null;

					// Gui aktualisieren
					this.CurrentDataTable.CurrentID = newLocation;

					if (this.CurrentDataTable.CurrentRow >= 0)
					{
						cdrv = this.CurrentDataTable.CurrentDataRow;
					
						if (cdrv != null)
						{
							// Renames the copy to the source name plus the resource text in
							// brackets. For example, "Office" becomes "Office (X)", where X is the
							// txtCopy string. UpdateCurrentRow then writes the change back.
							cdrv["NAME"] = s + " (" + ResourcesUI.GetResourceString("FrmManageLocations.txtCopy") + ")";
							this.CurrentDataTable.UpdateCurrentRow();
						}

						// Zur neuen Location wechseln
						FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
						f.openFrmEditLocation();
					}

					this.UpdateDataGrid();
					this.dgrdManageLocations.Refresh();
				}

				// The cursor is reset on both paths, success and failure. On failure nothing else
				// changes.
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Switches to the current row's ID and closes the form. Nothing happens without a current
		/// row.
		/// </summary>
		private void menuItemSwitchLocation_Click(object sender, EventArgs e)
		{
			if ((this.CurrentDataTable != null) && (this.CurrentDataTable.CurrentRow >= 0))
			{
				AppSettings.SwitchToLocation((uint)this.CurrentDataTable.CurrentID);

				this.CloseMe();
			}
		}

		/// <summary>
		/// A header click changes the grid's sort column. The refresh then applies the new order
		/// through ApplySortAndFilter, except while vbp is raised.
		/// </summary>
		private void dgrdManageLocations_ColHeadMouseDown(object sender, int ColIdx)
		{
			if (vbp == false)
			{
				// Aktualisieren
				this.UpdateDataGrid();
			}
		}

		/// <summary>
		/// The row index is not used. openFrmEditLocation takes no argument, so the choice of
		/// location is left to the main form.
		/// </summary>
		private void dgrdManageLocations_RowMouseDown(object sender, int row)
		{
			// Einfachklick bedeutet : Öffnen der Location

			FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
			f.openFrmEditLocation();
		}

		/// <summary>
		/// A row of -1 means no selection and disables both items. The null check covers selection
		/// events that arrive before SetMenu has created the items. Both items are created
		/// together, so checking one is enough.
		/// </summary>
		private void dgrdManageLocations_RowSelected(object sender, int row)
		{
			if (this.menuItemSwitchLocation != null)
			{
				bool state;

				if (row >= 0)
				{
					state = true;
				}
				else
				{
					state = false;
				}

				this.menuItemSwitchLocation.Enabled = state;
				this.menuItemDuplicateLocation.Enabled = state;
			}
		}

		/// <summary>
		/// Up, Down and Enter are passed to the grid for navigation and opening. Every key, these
		/// included, still reaches the base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				this.dgrdManageLocations.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Down)
			{
				this.dgrdManageLocations.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Enter)
			{
				this.dgrdManageLocations.send_OnKeyDown(e);
			}


			base.OnKeyDown(e);
		}

	}

}
