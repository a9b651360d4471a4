/*
 * Provides the edit screen for one location: its name, a home-location check box, and a sortable
 * grid of the networks (MCC, MNC, name) linked to it. Every value comes from DbConn's current
 * locations table, and the selected location is that table's CurrentRow. InitializeContent builds
 * the controls once, then on each call resizes them and runs FillValues, which reloads the
 * location's networks and fills the fields. Done, adding a network and tapping a grid row all call
 * StoreValues first, so the edits are written before the parent closes this form or opens the
 * network editor. The delete menu item is enabled only for a location other than the current
 * profile's active one.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	/// <summary>
	/// Summary description for FrmTalleNorEditLocation.
	/// </summary>
	public class FrmTalleNorEditLocation : TalleNorSubForm
	{
		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.MenuItem menuItemAddNetwork;
		private System.Windows.Forms.MenuItem menuItemDeleteLocation;
		//------------------------------------------------------------------------
		public FrmTalleNorEditLocation()
		{
			doClose = true;
			Bullet = globals.BulletRatePlan;
			Text = ResourcesUI.GetResourceString("FrmEditLocation.Head");


		}
		public FrmTalleNorEditLocation(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(  bool disposing )
		{
			base.Dispose( disposing );
		}
		//------------------------------------------------------------------------
		public override string HelpText
		{get{ return ResourcesUI.GetResourceString("FrmEditLocation.Help");}}
		//------------------------------------------------------------------------

		public override void SetMenu(MainMenu men)
		{
			// Delete stays disabled when no location row is selected. It also stays disabled when
			// the selected row's ID equals the profile's active location, e.g. active 5 and row ID
			// 5 gives disabled, row ID 7 gives enabled.
			bool enableDelete = false;

			uint activeLocationID = AppSettings.ActiveLocationID(AppSettings.CurrentProfileID);
			DataRowView drv = CurrentDataRow;
			if (drv != null)
			{
				uint locationID = (uint) drv["ID"];
				if (locationID != activeLocationID) enableDelete = true;
			}

			// The base menu setup runs first, then Done and the Menu submenu are appended to men.
			base.SetMenu(men);
			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmEditLocation.menuDone");
			menuItemDone.Click += new EventHandler(menuItemDone_Click);
			
			menuItemMenu = new MenuItem();
			menuItemMenu.Text = ResourcesUI.GetResourceString("FrmEditLocation.menuMenu");
			menuItemMenu.Click += new EventHandler(menuItemMenu_Click);
			
			menuItemAddNetwork = new MenuItem();
			menuItemAddNetwork.Text = ResourcesUI.GetResourceString("FrmEditLocation.menuAddNetwork");
			menuItemAddNetwork.Click += new EventHandler(menuItemAddNetwork_Click);
			
			menuItemDeleteLocation = new MenuItem();
			menuItemDeleteLocation.Text = ResourcesUI.GetResourceString("FrmEditLocation.menuDeleteLocation");
			menuItemDeleteLocation.Click += new EventHandler(menuItemDeleteLocation_Click);
			if(!enableDelete)menuItemDeleteLocation.Enabled = false;
			
			// The Menu item only opens a submenu holding Add network and Delete location.
			menuItemMenu.MenuItems.Add(menuItemAddNetwork);
			menuItemMenu.MenuItems.Add(menuItemDeleteLocation);

			men.MenuItems.Add(menuItemDone);
			men.MenuItems.Add(menuItemMenu);
		}

		//------------------------------------------------------------------------
		private bool vbp = false;
		//------------------------------------------------------------------------
		private bool initDone = false;
		//------------------------------------------------------------------------
		private int lastContWidth = 0;
		private int lastContHeight = 0;
		//------------------------------------------------------------------------
		public override void InitializeContent()
		{
			// The first call creates the controls and sets up the grid. Later calls skip this
			// block and only resize and refill.
			if (!initDone)
					{
						initDone = true;
						InitializeComponentS();
						// Init other stuff //
						vbp = true;
						dgrdLocationNetworks.setColWidth(0, 40);
						dgrdLocationNetworks.setColWidth(1, 40);
						dgrdLocationNetworks.setColWidth(2, 0);
						dgrdLocationNetworks.setColTitle(0, ResourcesUI.GetResourceString("FrmEditLocation.dgrdCol1"));
						dgrdLocationNetworks.setColTitle(1, ResourcesUI.GetResourceString("FrmEditLocation.dgrdCol2"));
						dgrdLocationNetworks.setColTitle(2, ResourcesUI.GetResourceString("FrmEditLocation.dgrdCol3"));
						// Starts sorted on the MCC column ascending; ApplySortAndFilter reads this
						// column and direction back when it builds the view's sort.
						dgrdLocationNetworks.setSortOrder(0, (int)SortDirection.ascending);
						dgrdLocationNetworks.ColumnFormatter = new ColumnFormatter();

						vbp = false;
				
						// Collect Items to the pnlContent to participate on Down-Resize
						pnlContent.CollectControls();
				
						// doResize acts only when the content size differs from the last one it
						// stored, so the call just after this block does nothing unless the size
						// changed between them.
						doResize();
					}
					doResize();
					// Runs on every call, so each time the form is shown the networks are read
					// again for the currently selected location.
					FillValues();
				}
		//------------------------------------------------------------------------
		private class ColumnFormatter : TalleNorColumnFormatter
		{
			uint ActMCC = (uint) AppSettings.SimCardMCC;
			uint ActMNC =  (uint) AppSettings.SimCardMNC;
			Font m_ftR = null;
			Font m_ftB = null;
			public ColumnFormatter()
			{
			
			}
			private Font ftR(Font ft)
			{
				if (m_ftR == null)
				{
					m_ftR = new Font(ft.Name, ft.Size, FontStyle.Regular);
				}
				return m_ftR;
			}
			private Font ftB(Font ft)
			{
				if (m_ftB == null)
				{
					m_ftB = new Font(ft.Name, ft.Size, FontStyle.Bold);
				}
				return m_ftB;
			}
			public override void FormatColumn(	DataRowView drv, int col,
													Graphics g, Font ft, 
													Brush br, 
													int x, int y, int w, int h)
			{
				if (drv == null) return;

				string cstr = "";
				
				// The MCC and MNC columns are unboxed as ushort, which must match the stored type,
				// then widened to int for display and comparison.
				int m_mcc = (int) (ushort) drv["MCC"];
				int m_mnc = (int) (ushort) drv["MNC"];
				bool isAct = ((ActMCC == m_mcc) && (ActMNC == m_mnc));
				Font ftdraw = null;
				if (isAct)
				{
					ftdraw = ftB(ft);
				}
				else
				{
					ftdraw = ftR(ft);
				}

				// Leaves 2 px of padding on each side; e.g. x=10, w=40 becomes x=12, w=36.
				x += 2; w -= (2+2);
				
				// Columns 0 and 1 draw MCC and MNC centred, column 2 draws the name left-aligned,
				// and any other index draws nothing.
				switch(col)
				{	
					case 0:
						cstr = "" + m_mcc;
						DrawStringCenterAlign(g, cstr, ftdraw, br, w, x, y);
					break;
					case 1:
						cstr = "" + m_mnc;
						DrawStringCenterAlign(g, cstr, ftdraw, br, w, x, y);
					break;
					case 2:
						cstr = (string)drv["NAME"];
						DrawStringLeftAlign(g, cstr, ftdraw, br, w, x, y);
					break;
				}
			
			}
		}
		
		//------------------------------------------------------------------------
		private AutoSizeLabel lblLocation;
		private TalleNorTextBox tboLocation;
		private TalleNorDataGrid dgrdLocationNetworks;
		private TalleNorSizingPanel pnlInnerBorder;
		private AutoSizeCheckBox chkbxLocationIsHome;
		/// <summary>
		/// Creates the controls at fixed starting positions, which doResize later stretches to the
		/// panel. The grid gets three columns and no table; UpdateDataGrid binds it later.
		/// </summary>
		private void InitializeComponentS()
		{
			lblLocation = new AutoSizeLabel();
			tboLocation = new TalleNorTextBox();
			pnlInnerBorder = new TalleNorSizingPanel();
			dgrdLocationNetworks = new TalleNorDataGrid();
			chkbxLocationIsHome = new AutoSizeCheckBox();

			pnlInnerBorder.Location = new Point(0, 27);
			pnlInnerBorder.Size = new Size(224, 146);
			pnlInnerBorder.Controls.Add(this.dgrdLocationNetworks);

			lblLocation.Location = new Point(3, 6);
			lblLocation.Size = new Size(93, 18);
			lblLocation.Text = ResourcesUI.GetResourceString("FrmEditLocation.lblLocation") + ":";

			tboLocation.Location = new Point(96, 3);
			tboLocation.Size = new Size(128, 21);

			dgrdLocationNetworks.ColCount = 3;
			dgrdLocationNetworks.CurrentDataTable = null;
			dgrdLocationNetworks.SelectedRow = -1;
			dgrdLocationNetworks.HeadHeight = 15;
			dgrdLocationNetworks.LineHeight = 15;
			dgrdLocationNetworks.Location = new Point(1, 1);
			dgrdLocationNetworks.Size = new Size(222, 154);
			
			// Tapping a row opens the network editor, and tapping a column head rebinds the grid
			// with the new sort.
			dgrdLocationNetworks.RowMouseDown +=new TalleNorDataGrid.RowMouseDownEvent(dgrdLocationNetworks_RowMouseDown);
			dgrdLocationNetworks.ColHeadMouseDown += new TalleNorDataGrid.ColHeadMouseDownEvent(dgrdLocationNetworks_ColHeadMouseDown);
			

			chkbxLocationIsHome.Location = new Point(0, 177);
			chkbxLocationIsHome.Size = new Size(159, 18);
			chkbxLocationIsHome.Text = ResourcesUI.GetResourceString("FrmEditLocation.chkbxLocationIsHome");

			pnlContent.Controls.Add(this.tboLocation);
			pnlContent.Controls.Add(this.lblLocation);
			pnlContent.Controls.Add(this.pnlInnerBorder);
			pnlContent.Controls.Add(this.chkbxLocationIsHome);
		}
				//------------------------------------------------------------------------
		private void ApplySortAndFilter()
		{
			if (CurrentNetworkDataTable != null) 
			{
				string flt = "";
				string sort = "";
				string sortDir = "";

				int SortedColumn = dgrdLocationNetworks.getSortedColumn();
				int sortorder = dgrdLocationNetworks.getSortOrder(SortedColumn);
			
				if (sortorder == (int)SortDirection.ascending) {sortDir = "ASC";}
				else if (sortorder == (int)SortDirection.descending) {sortDir = "DESC";}
			
				switch(SortedColumn)
				{
					case 0: // MCC
						sort = "MCC " + sortDir + ", MNC ASC";
						break;
					case 1: // MNC
						sort = "MNC " + sortDir + ", MCC " + sortDir;
						break;
					case 2: // Network
						sort = "NAME " + sortDir + ", MCC ASC, MNC ASC";
						break;
					default:
						sort = "";
						break;
				}
				if (sort != "") {flt = sort;}
			
				CurrentNetworkDataTable.DefaultView.Sort = flt;
			}
		}
		//------------------------------------------------------------------------
		//------------------------------------------------------------------------
		private void readLocationNetworks()
		{
			// Loads the networks of the selected location's ID into
			// DbConn.CurrentLocationNetworksDT, which CurrentNetworkDataTable returns, then
			// rebinds the grid.
			DataRowView drv = CurrentDataRow;
			DbConn.readCurrentLocationNetworksDT((uint) drv["ID"]);
			UpdateDataGrid();
		}
		//------------------------------------------------------------------------

		//------------------------------------------------------------------------
		private void UpdateDataGrid()
		{
				// DoEvents lets the wait cursor show before the sort and rebind run.
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

			// The sort is set on the view before the table is bound, so the grid draws rows in the
			// new order.
			ApplySortAndFilter();
			dgrdLocationNetworks.CurrentDataTable = CurrentNetworkDataTable;
			dgrdLocationNetworks.Refresh();
				
				Cursor.Current = Cursors.Default;
				Application.DoEvents(); 

				// Focus returns to the form, whose OnKeyDown forwards Up, Down and Enter to the
				// grid.
				this.Focus();

			
		}
		//------------------------------------------------------------------------
		private void doResize()
		{
			if ((pnlContent != null) && (dgrdLocationNetworks != null))
			{
				int ContWidth = pnlContent.Width;
				int ContHeight = pnlContent.Height;
				// The layout is redone only when the content size has changed since the last pass.
				if ((ContWidth != lastContWidth) || (ContHeight != lastContHeight))
				{
					pnlInnerBorder.Width = ContWidth;
					// Leaves 24 px under the grid panel for the check box. For example, content
					// height 200 with panel top 27 gives 200-27-24=149, and the check box top
					// becomes 27+149+4=180.
					pnlInnerBorder.Height = ContHeight - pnlInnerBorder.Top - 24;
					chkbxLocationIsHome.Top = pnlInnerBorder.Bottom + 4;
					tboLocation.Left = lblLocation.Right + 4;
					// The text box starts 4 px right of the label and reaches the right edge of
					// the grid panel.
					tboLocation.Width = pnlInnerBorder.Width - tboLocation.Left;
					pnlContent.doResize();
					lastContWidth = ContWidth;
					lastContHeight = ContHeight;
				}
			}
		}
		//------------------------------------------------------------------------
		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}
		//------------------------------------------------------------------------

		private TalleNorLocationNetworkDT CurrentNetworkDataTable
		{get{return DbConn.CurrentLocationNetworksDT;}}

		private TalleNorLocationDT CurrentDataTable
		{get{return DbConn.CurrentLocationsDT;}}

		private int RowCount
		{get{if (CurrentDataTable != null) return CurrentDataTable.DefaultView.Count; return 0;}}

		/// <summary>
		/// Holds an index into the locations table's DefaultView, or -1 when there is no table. The
		/// setter ignores negative values.
		/// </summary>
		private int SelectedRow
		{
			get
			{
				if (CurrentDataTable != null) 
					return CurrentDataTable.CurrentRow;
				else return -1;
			}
			set
			{
				if (value >= 0) { CurrentDataTable.CurrentRow = value; }
			}
		}

		/// <summary>
		/// Returns null when there is no table or no selected row; callers check for null before
		/// reading fields.
		/// </summary>
		private DataRowView CurrentDataRow
			{
				get 
				{
					DataRowView drv = null;
					if (CurrentDataTable != null)
					{
						int row = SelectedRow;
						if (row >= 0) {drv = CurrentDataTable.DefaultView[row];}
						
					}
					return drv;
				}
			}
		private void FillValues()
		{
			vbp = true;
			readLocationNetworks();

			DataRowView drv = CurrentDataRow;
			if (drv != null)
				{
					tboLocation.Text = (string) drv["NAME"];
					// A location that is already home is shown checked and locked. Home moves only
					// by checking another location's box, because StoreValues then clears the
					// other flags.
					if ((bool) drv["ISHOME"])
					{
						chkbxLocationIsHome.Checked = true;
						chkbxLocationIsHome.Enabled = false;
					}
					else
					{
						chkbxLocationIsHome.Checked = false;
						chkbxLocationIsHome.Enabled = true;
					}
				}
			vbp = false;
		}
		private void StoreValues()
		{
			DataRowView drv = CurrentDataRow;
			
			// set Current data to protect old data if there are validation errors;
			if (drv != null)
			{
				// Edits go to a cloned row, so the view's row keeps its old values unless
				// UpdateRow succeeds.
				DataRow dr = CurrentDataTable.CloneRow(drv.Row);
				if (dr != null)
				{
					dr["NAME"] = tboLocation.Text;
					dr["ISHOME"] = chkbxLocationIsHome.Checked;
					
					// Reset the IsHome flag of all other locations when this one becomes home
					if (
							((bool) drv["ISHOME"]) != ((bool) dr["ISHOME"]) &&
							((bool) dr["ISHOME"]) == true
						)
					{
						// The other locations' home flags are cleared before the update is
						// written. This happens only when the box changed from unchecked to
						// checked.
						Cursor.Current = Cursors.WaitCursor;
						Application.DoEvents();

						CurrentDataTable.ClearAllIsHomeFlags();

						Cursor.Current = Cursors.Default;
						Application.DoEvents();
					}
					
	
					
					
					if (CurrentDataTable.UpdateRow(dr)) // Has the  Row been updates successfully ?
					{
						bool needRefresh = false;
						// The profile is marked dirty only when the home flag changed; a change to
						// the name alone does not set it.
						if (((bool) drv["ISHOME"]) != ((bool) dr["ISHOME"]))
						{
							needRefresh = true;
						}
						if (needRefresh)
						{
							AppSettings.CurrentProfileDirtyFlag = true;
						}
						// copy results back to the View's Row
						drv["NAME"] = (string) dr["NAME"];
						drv["ISHOME"] = (bool) dr["ISHOME"];
						drv["STATUSSORT"] = (string) dr["STATUSSORT"];	
						// refresh data in App-Settings if this is the current location

						
						if (AppSettings.CurrentLocationID == (uint)drv["ID"])
						{
							AppSettings.CurrentLocatioName = (string) drv["NAME"];
							AppSettings.CurrentLocationIsHome = (bool) drv["ISHOME"];
						}
					}
				}
			}

		}

		//------------------------------------------------------------------------
		private void CloseMe()
		{
				// The parent must be a FrmTalleNorMain; any other parent makes this cast throw
				// InvalidCastException.
				FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
				pf.closeFrmEditLocation();
		}
		//------------------------------------------------------------------------
		private void menuItemDone_Click(object sender, EventArgs e)
		{
			// Edits are saved before the form closes.
			StoreValues();
			CloseMe();
		}
		//------------------------------------------------------------------------
		private void menuItemMenu_Click(object sender, EventArgs e)
		{

		}
		//------------------------------------------------------------------------
		private void menuItemDeleteLocation_Click(object sender, EventArgs e)
		{
			if (CurrentDataTable != null) 
			{
				DataRowView drv = CurrentDataRow;
				uint locID = 0;
				if (drv != null) 
				{
					locID = (uint) drv["ID"];
					// The row is removed from the table first; the profile is marked dirty only if
					// the database delete then returns ERROR_SUCCESS.
					if (CurrentDataTable.DeleteCurrentRow())
					{
						if (DbConn.tallenor_deleteLocation(AppSettings.CurrentProfileID, locID) == DbConn.ERROR_SUCCESS)
						{
							AppSettings.CurrentProfileDirtyFlag = true;
						}
					}
				}
			}
			// The form closes in every case, even when no location was selected or the delete
			// failed.
			CloseMe();
		}
		//------------------------------------------------------------------------
		private void dgrdLocationNetworks_ColHeadMouseDown(object sender, int ColIdx)
		{
			UpdateDataGrid();
		}
		//------------------------------------------------------------------------
		private void dgrdLocationNetworks_RowMouseDown(object sender, int row)
		{
			// Saves the location edits before the network editor opens.
			StoreValues();
			FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
			pf.openFrmAddEditNetwork();
		}
		//------------------------------------------------------------------------
		private void menuItemAddNetwork_Click(object sender, EventArgs e)
		{
			StoreValues();
			// The new network row is made current by its ID, and the editor opens only if that ID
			// resolved to a row index of 0 or more.
			long newID = -1;
			if (CurrentNetworkDataTable.AddEmptyRow(ref newID))
			{
				CurrentNetworkDataTable.CurrentID = newID;
				if (CurrentNetworkDataTable.CurrentRow >= 0)
				{
					FrmTalleNorMain pf = (FrmTalleNorMain) ParentForm;
					pf.openFrmAddEditNetwork();
				}
			}

		}
		//------------------------------------------------------------------------
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Up, Down and Enter are also sent to the grid so it can move or open its selection;
			// the base handler then still receives every key.
			Keys key = e.KeyCode;
			
			if (key == Keys.Up)
			{
				dgrdLocationNetworks.send_OnKeyDown(e);
			}
			if (key == Keys.Down)
			{ 
				dgrdLocationNetworks.send_OnKeyDown(e);
			}
			if (key == Keys.Enter)
			{
				dgrdLocationNetworks.send_OnKeyDown(e);
			}
			base.OnKeyDown(e);
		}

	}
}
