/*
 * Lists the profiles held in DbConn.CurrentProfilesDT in a two-column grid and offers commands to
 * create, duplicate or switch to a profile. InitializeContent builds the controls once; on every
 * call it then resizes the layout and refills the grid through FillValues, readProfiles and
 * UpdateDataGrid. Before binding the table, UpdateDataGrid turns the grid's sort column and
 * direction into a DataView sort string. Selection state drives whether Duplicate and Switch are
 * enabled. Closing the form and opening the profile editor both require the parent to be a
 * FrmTalleNorMain.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace tallenor
{
	public class FrmTalleNorManageProfiles : TalleNorSubForm
	{
		/// <summary>
		/// While true, column-header clicks skip the grid refresh. It is raised during grid setup
		/// and around FillValues.
		/// </summary>
		private bool vbp = false;
		/// <summary>
		/// Keeps the controls from being built more than once across repeated InitializeContent
		/// calls.
		/// </summary>
		private bool initDone = false;
		/// <summary>
		/// The last content size applied. Starting at 0 makes the first non-zero size always
		/// trigger a layout.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		public FrmTalleNorManageProfiles()
			: base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletRatePlan;
			this.Text = ResourcesUI.GetResourceString("FrmManageProfiles.Head");
		}

		public FrmTalleNorManageProfiles(TalleNorForm parent)
			: this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// The load runs with vbp set, so header events raised while it runs do not refresh the
		/// grid a second time.
		/// </summary>
		private void FillValues()
		{
			this.vbp = true;

			this.readProfiles();

			this.vbp = false;

		}

		//-------

		private TalleNorDataGrid dgrdManageProfiles;
		TalleNorSizingPanel pnlInnerBorder;

		MenuItem menuItemDone;
		MenuItem menuItemMenu;
		MenuItem menuItemNewProfile;
		MenuItem menuItemDuplicateProfile;
		MenuItem menuItemSwitchProfile;

		//-------

		private TalleNorProfileDT CurrentDataTable
		{
			get
			{
				// Read from DbConn on every access rather than stored, so the duplicate handler's
				// reset of DbConn.CurrentProfilesDT takes effect for the very next access.
				return DbConn.CurrentProfilesDT;
			}
		}


		//-------

		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmManageProfiles.Help");
			}
		}

		/// <summary>
		/// Each call builds new items. Duplicate and Switch start enabled only if the grid exists
		/// with a selected row, which is never the case before InitializeContent.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			bool menuState = false;

			if ((dgrdManageProfiles != null) && (dgrdManageProfiles.SelectedRow >= 0))
			{
				menuState = true;
			}

			// Jetzt der Eigene Kram...

			base.SetMenu(men);

			//-------

			this.menuItemDone = new MenuItem();
			this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmManageProfiles.menuDone");
			this.menuItemDone.Click += new EventHandler(menuItemDone_Click);

			this.menuItemMenu = new MenuItem();
			this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmManageProfiles.menuMenu");
			this.menuItemMenu.Click += new EventHandler(menuItemMenu_Click);

			this.menuItemNewProfile = new MenuItem();
			this.menuItemNewProfile.Text = ResourcesUI.GetResourceString("FrmManageProfiles.menuNewProfile");
			this.menuItemNewProfile.Click += new EventHandler(menuItemNewProfile_Click);

			this.menuItemDuplicateProfile = new MenuItem();
			this.menuItemDuplicateProfile.Text = ResourcesUI.GetResourceString("FrmManageProfiles.menuDuplicateProfile");
			this.menuItemDuplicateProfile.Click += new EventHandler(menuItemDuplicateProfile_Click);
			this.menuItemDuplicateProfile.Enabled = menuState;

			this.menuItemSwitchProfile = new MenuItem();
			this.menuItemSwitchProfile.Text = ResourcesUI.GetResourceString("FrmManageProfiles.menuSwitchProfile");
			this.menuItemSwitchProfile.Click += new EventHandler(menuItemSwitchProfile_Click);
			this.menuItemSwitchProfile.Enabled = menuState;

			this.menuItemMenu.MenuItems.Add(this.menuItemNewProfile);
			this.menuItemMenu.MenuItems.Add(this.menuItemDuplicateProfile);
			this.menuItemMenu.MenuItems.Add(this.menuItemSwitchProfile);

			men.MenuItems.Add(this.menuItemDone);
			men.MenuItems.Add(this.menuItemMenu);
		}

		public override void InitializeContent()
		{
			// Only the first call creates and configures the grid. Every call still resizes and
			// reloads the profiles.
			if (this.initDone == false)
			{
				this.initDone = true;

				InitializeComponentS();

				this.vbp = true;

				dgrdManageProfiles.setColWidth(0, 0);
				dgrdManageProfiles.setColWidth(1, 80);

				dgrdManageProfiles.setColTitle(0, ResourcesUI.GetResourceString("FrmManageProfiles.dgrdCol1"));
				dgrdManageProfiles.setColTitle(1, ResourcesUI.GetResourceString("FrmManageProfiles.dgrdCol2"));

				// Standardmässig nach einer Profiletabelle sortieren
				dgrdManageProfiles.setSortOrder(0, (int)SortDirection.ascending);

				dgrdManageProfiles.ColumnFormatter = new ColumnFormatter();

				this.vbp = false;

				// Runs once the inner panel is inside pnlContent, so the doResize that follows
				// finds the grid in place.
				pnlContent.CollectControls();

				this.doResize();
			}

			// Repeated on every call, so a size change between visits is applied. It is a no-op if
			// the size is unchanged.
			this.doResize();

			this.FillValues();
		}

		/// <summary>
		/// Column 0 shows NAME and column 1 shows STATUSSORT, each drawn 2 px in from the left with
		/// the width cut by 4. For example, x=0 and w=80 become x=2 and w=76. Nothing is drawn for
		/// null rows or other columns.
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
		/// Creates the bordered panel holding the grid and hooks up the row-click, header-click and
		/// selection events. The panel's starting size is replaced by doResize.
		/// </summary>
		private void InitializeComponentS()
		{
			this.pnlInnerBorder = new TalleNorSizingPanel();
			this.dgrdManageProfiles = new TalleNorDataGrid();

			// 
			// pnlInnerBorder
			// 
			this.pnlInnerBorder.Location = new Point(0, 3);
			this.pnlInnerBorder.Size = new Size(224, 191);
			this.pnlInnerBorder.Controls.Add(this.dgrdManageProfiles);

			//
			// dgrdManageProfiles
			//
			this.dgrdManageProfiles.ColCount = 2;
			this.dgrdManageProfiles.CurrentDataTable = null;
			this.dgrdManageProfiles.SelectedRow = -1;
			this.dgrdManageProfiles.HeadHeight = 15;
			this.dgrdManageProfiles.LineHeight = 15;
			this.dgrdManageProfiles.Location = new Point(1, 1);
			this.dgrdManageProfiles.Size = new Size(222, 154);
			this.dgrdManageProfiles.RowMouseDown += new TalleNorDataGrid.RowMouseDownEvent(dgrdManageProfiles_RowMouseDown);
			this.dgrdManageProfiles.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(dgrdManageProfiles_ColHeadMouseDown);
			this.dgrdManageProfiles.RowSelected += new TalleNorDataGrid.RowSelectedEvent(dgrdManageProfiles_RowSelected);

			this.pnlContent.Controls.Add(this.pnlInnerBorder);
		}

		/// <summary>
		/// Sets only DefaultView.Sort; no filter is set. Sorting by column 1 ascending gives
		/// "STATUSSORT ASC, NAME ASC", with name as the tie-breaker. An unknown column gives an
		/// empty string.
		/// </summary>
		private void ApplySortAndFilter()
		{
			if (CurrentDataTable != null)
			{
				string sor = "";
				string sfld = "";
				string sordir = "";

				int sortCol = this.dgrdManageProfiles.getSortedColumn();
				int sortOrd = this.dgrdManageProfiles.getSortOrder(sortCol);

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
		/// The refresh is followed by clearing the selection to -1, so no row stays selected after
		/// a reload.
		/// </summary>
		private void readProfiles()
		{
			this.UpdateDataGrid();
			this.dgrdManageProfiles.SelectedRow = -1;
		}

		/// <summary>
		/// Sorting is applied before the table is bound, so the first redraw is already in order.
		/// Each DoEvents lets the cursor change appear.
		/// </summary>
		private void UpdateDataGrid()
		{
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			// Sortierreihenfolge Applizieren
			this.ApplySortAndFilter();

			this.dgrdManageProfiles.CurrentDataTable = this.CurrentDataTable;
			this.dgrdManageProfiles.Refresh();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();

			// Keyboard focus goes back to the form, whose OnKeyDown passes navigation keys to the
			// grid.
			this.Focus();
		}

		/// <summary>
		/// Skipped until pnlContent and the grid both exist, and whenever the size is unchanged.
		/// The panel takes the full width, and its height leaves a 3 px margin below its top
		/// offset. For example, content height 200 with Top 3 gives 194.
		/// </summary>
		private void doResize()
		{
			if ((pnlContent != null) && (dgrdManageProfiles != null))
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
			f.closeFrmManageProfiles();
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
		/// CreateNewProfile stores a profile under the default name text and returns its ID through
		/// i. That ID becomes the current row before the editor opens. If creation fails, only the
		/// cursor is reset.
		/// </summary>
		private void menuItemNewProfile_Click(object sender, EventArgs e)
		{
			if (this.CurrentDataTable != null)
			{
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				long i = -1;

				if (DbConn.CreateNewProfile(ref i, ResourcesUI.GetResourceString("FrmManageProfiles.txtNewProfile"), false) == true)
				{

					this.CurrentDataTable.CurrentID = i;

					FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
					f.openFrmAddEditProfile();
				}

				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Needs a current row. The source name is read first, because afterwards the current row
		/// is the copy.
		/// </summary>
		private void menuItemDuplicateProfile_Click(object sender, EventArgs e)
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

				// On entry this holds the source profile's ID, and on success the duplicate call
				// sets it to the copy's ID.
				UInt32 newProfile = (UInt32)this.CurrentDataTable.CurrentID;

				Int32 Ret = DbConn.tallenor_duplicateProfile(ref newProfile);
				if (Ret == DbConn.ERROR_SUCCESS)
				{
					// Later CurrentDataTable accesses go back to DbConn for the table, and the
					// copy's ID is looked up there.
					DbConn.CurrentProfilesDT = null;

					// Gui aktualisieren
					this.CurrentDataTable.CurrentID = newProfile;

					if (this.CurrentDataTable.CurrentRow >= 0)
					{
						cdrv = this.CurrentDataTable.CurrentDataRow;
					
						if (cdrv != null)
						{
							// The copy is named after its source with the txtCopy text in
							// brackets. For example, "Work" becomes "Work (X)". UpdateCurrentRow
							// saves the new name.
							cdrv["NAME"] = s + " (" + ResourcesUI.GetResourceString("FrmManageProfiles.txtCopy") + ")";

							this.CurrentDataTable.UpdateCurrentRow();
						}

						// Zur neuen context wechseln
						FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
						f.openFrmAddEditProfile();
					}

					this.UpdateDataGrid();
					this.dgrdManageProfiles.Refresh();
				}

				// The cursor is reset whether or not the duplicate succeeded.
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Only acts on a current row. The wait cursor is shown while AppSettings switches
		/// profiles, and it is reset after the form has been closed.
		/// </summary>
		private void menuItemSwitchProfile_Click(object sender, EventArgs e)
		{
			if ((this.CurrentDataTable != null) && (this.CurrentDataTable.CurrentRow >= 0))
			{
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				AppSettings.SwitchToProfile((uint)this.CurrentDataTable.CurrentID);

				this.CloseMe();

				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		/// <summary>
		/// After a header click changes the sort, the refresh reapplies the order, unless vbp is
		/// raised.
		/// </summary>
		private void dgrdManageProfiles_ColHeadMouseDown(object sender, int ColIdx)
		{
			if (vbp == false)
			{
				// Aktualisieren
				this.UpdateDataGrid();
			}
		}

		/// <summary>
		/// The clicked row index is not passed on, because openFrmAddEditProfile takes no argument.
		/// </summary>
		private void dgrdManageProfiles_RowMouseDown(object sender, int row)
		{
			// Einfachklick bedeutet : Öffnen des Profils

			FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
			f.openFrmAddEditProfile();
		}

		/// <summary>
		/// Row -1 means nothing is selected, which disables both items. The null check guards
		/// against selection events that arrive before SetMenu has run. Both items are created at
		/// the same time.
		/// </summary>
		private void dgrdManageProfiles_RowSelected(object sender, int row)
		{
			if (this.menuItemSwitchProfile != null)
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

				this.menuItemSwitchProfile.Enabled = state;
				this.menuItemDuplicateProfile.Enabled = state;
			}
		}

		/// <summary>
		/// Up, Down and Enter are passed to the grid. All keys, these included, still go on to the
		/// base handler.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up)
			{
				this.dgrdManageProfiles.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Down)
			{
				this.dgrdManageProfiles.send_OnKeyDown(e);
			}

			if (e.KeyCode == Keys.Enter)
			{
				this.dgrdManageProfiles.send_OnKeyDown(e);
			}


			base.OnKeyDown(e);
		}
	}
}
