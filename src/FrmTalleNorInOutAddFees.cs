/*
 * Edits two fee flags, first-minute-free and charge-deduct-included, for the destination row
 * currently selected in the incoming or outgoing destination table. The Direction passed to the
 * constructor chooses the table. The host calls SetMenu and InitializeContent. The first
 * InitializeContent builds the two checkboxes, and every call lays out the form again and reloads
 * the boxes from the row through FillValues. OK runs StoreValues, which writes the boxes into a
 * cloned row, commits it with UpdateRow, raises the profile dirty flag on any change and copies
 * the values back into the view row, then closes through the main form. An application setting
 * picks between the plain columns and their _HZ counterparts, both when loading and when saving.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

namespace tallenor
{
	public class FrmTalleNorInOutAddFees : TalleNorSubForm
	{
		#region Form code
		/// <summary>
		/// Selects the destination table in CurrentDataTable and the close method in CloseMe; the
		/// constructor sets it once.
		/// </summary>
		private LogDirectionType Direction = LogDirectionType.directionIn;
		private bool vbp = false;
		/// <summary>
		/// Makes the control building in InitializeContent run only on the first call, so later
		/// activations reuse the same checkboxes.
		/// </summary>
		private bool initDone = false;
		/// <summary>
		/// Last inner size of the content panel seen by doResize; starting at zero means the first
		/// call with a non-zero size always lays out.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private AutoSizeCheckBox chkbxFirstMinuteFree;
		private TalleNorMultilineCheckBox chkbxChargeDeductIncluded;

		public override string HelpText { get { return ResourcesUI .GetResourceString("FrmInOutAddFees.Help"); } }

		// init Form
		public FrmTalleNorInOutAddFees(TalleNorForm parent, LogDirectionType Direction)
		{
			isDialogStyle = true;
			doClose = true;
			this .ParentForm = parent;
			// Direction must be assigned before CurrentDataRow is read below, because that
			// property picks its table from Direction.
			this.Direction = Direction;

			// With no current row the title is left as it was; otherwise it becomes the heading
			// text followed by the destination name in double quotes.
			DataRowView row = CurrentDataRow;
			if (row != null)
			{
				this.Text = ResourcesUI.GetResourceString("FrmInOutAddFees.Head") + " \"";
				this.Text = this.Text + (string)row["NAME"] + "\"";
			}
		}

		// dispose obsolete resources
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		// init the format of each component
		private void InitializeComponentS()
		{
			//
			// controls of the second page
			//
			chkbxFirstMinuteFree = new AutoSizeCheckBox();
			chkbxChargeDeductIncluded = new TalleNorMultilineCheckBox();

			chkbxFirstMinuteFree.Parent = pnlContent;
			chkbxChargeDeductIncluded.Parent = pnlContent;

			// The deduct box sits below the first-minute box (y 34 versus 7) and is taller, 38
			// pixels against 22.
			chkbxChargeDeductIncluded.Bounds = new Rectangle(0, 34, 221, 38);
			chkbxChargeDeductIncluded.Text = ResourcesUI.GetResourceString("FrmInOutAddFees.chkbxChargeDeductIncluded");

			chkbxFirstMinuteFree.Bounds = new Rectangle(0, 7, 199, 22);
			chkbxFirstMinuteFree.Text = ResourcesUI.GetResourceString("FrmInOutAddFees.chkbxFirstMinuteFree");
		}

		// Access to table
		private TalleNorDestinationDT CurrentDataTable
		{
			get
			{
				if (Direction == LogDirectionType.directionIn)
					return DbConn.CurrentIncomingDestDT;
				else
					return DbConn.CurrentOutgoingDestDT;
			}
		}

		// row index
		private int SelectedRow
		{
			get
			{
				// Returns -1 when no table is loaded, which CurrentDataRow treats as no selection.
				if (CurrentDataTable != null)
					return CurrentDataTable.CurrentRow;
				else
					return -1;
			}
			set
			{
				// Negative indexes are ignored, leaving the table's current row unchanged.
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
						// The index is a position in DefaultView, so it follows the view's sort
						// and filter order, not the table's raw row order.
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

			DataRowView row = CurrentDataRow;
			if (row != null)
			{
				// StoreValues checks the same setting, so the form writes back the same pair of
				// columns it loaded. The casts throw InvalidCastException if a column holds
				// DBNull.
				if (AppSettings.CurrentDestinationShowHZ == true)
				{
					chkbxFirstMinuteFree.Checked = (bool)row["FIRSTMINUTEFREE_HZ"];
					chkbxChargeDeductIncluded.Checked = (bool)row["CHARGEDEDUCTINCL_HZ"];
				}
				else
				{
					chkbxFirstMinuteFree.Checked = (bool)row["FIRSTMINUTEFREE"];
					chkbxChargeDeductIncluded.Checked = (bool)row["CHARGEDEDUCTINCL"];
				}
			}
			this.vbp = false;
		}

		// save values
		private void StoreValues()
		{
			DataRowView rvRow = CurrentDataRow;

			if (rvRow != null)
			{
				// Edits go to a clone so that the view row still holds the old values for the
				// change check after UpdateRow.
				DataRow row = this.CurrentDataTable.CloneRow(rvRow.Row);
				if (row != null)
				{
					if (AppSettings.CurrentDestinationShowHZ == true)
					{

						row["NEWRECORD"] = false;
						row["FIRSTMINUTEFREE_HZ"] = chkbxFirstMinuteFree.Checked;
						row["CHARGEDEDUCTINCL_HZ"] = chkbxChargeDeductIncluded.Checked;
						// Checking the deduct box also forces USEINCLUDED_HZ to true; unchecking
						// it leaves that column as it was.
						if (chkbxChargeDeductIncluded.Checked == true)
						{
							row["USEINCLUDED_HZ"] = true;
						}
						// The dirty flag and the view row are touched only when UpdateRow reports
						// success; otherwise the edits are dropped and the view keeps its old
						// values.
						if (this.CurrentDataTable.UpdateRow(row))
						{
							bool changed = false;
							// The comparison must come before the copy-back below, or the values
							// would always match. Example: old FIRSTMINUTEFREE_HZ false and the
							// box now checked gives true != false, so the profile is marked dirty.
							if ((bool)(rvRow["FIRSTMINUTEFREE_HZ"]) != (bool)(row["FIRSTMINUTEFREE_HZ"]))
								changed = true;
							if ((bool)(rvRow["CHARGEDEDUCTINCL_HZ"]) != (bool)(row["CHARGEDEDUCTINCL_HZ"]))
								changed = true;
							if ((bool)(rvRow["USEINCLUDED_HZ"]) != (bool)(row["USEINCLUDED_HZ"]))
								changed = true;
							if (changed)
								AppSettings.CurrentProfileDirtyFlag = true;
							rvRow["NEWRECORD"] = false;
							rvRow["FIRSTMINUTEFREE_HZ"] = (bool)(row["FIRSTMINUTEFREE_HZ"]);
							rvRow["CHARGEDEDUCTINCL_HZ"] = (bool)(row["CHARGEDEDUCTINCL_HZ"]);
							rvRow["USEINCLUDED_HZ"] = (bool)(row["USEINCLUDED_HZ"]);
						}
					}
					else
					{
						// Same steps as the _HZ branch, applied to the plain columns.
						row["NEWRECORD"] = false;
						row["FIRSTMINUTEFREE"] = chkbxFirstMinuteFree.Checked;
						row["CHARGEDEDUCTINCL"] = chkbxChargeDeductIncluded.Checked;
						if (chkbxChargeDeductIncluded.Checked == true)
						{
							row["USEINCLUDED"] = true;
						}
						if (this.CurrentDataTable.UpdateRow(row))
						{
							bool changed = false;
							if ((bool)(rvRow["FIRSTMINUTEFREE"]) != (bool)(row["FIRSTMINUTEFREE"]))
								changed = true;
							if ((bool)(rvRow["CHARGEDEDUCTINCL"]) != (bool)(row["CHARGEDEDUCTINCL"]))
								changed = true;
							if ((bool)(rvRow["USEINCLUDED"]) != (bool)(row["USEINCLUDED"]))
								changed = true;
							if (changed)
								AppSettings.CurrentProfileDirtyFlag = true;
							rvRow["NEWRECORD"] = false;
							rvRow["FIRSTMINUTEFREE"] = (bool)(row["FIRSTMINUTEFREE"]);
							rvRow["CHARGEDEDUCTINCL"] = (bool)(row["CHARGEDEDUCTINCL"]);
							rvRow["USEINCLUDED"] = (bool)(row["USEINCLUDED"]);
						}
					}
				}
			}
		}

		// adjust control colors
		private void setControlColors()
		{
			chkbxFirstMinuteFree.ForeColor = globals.ColorAllTypo;
			chkbxChargeDeductIncluded.ForeColor = globals.ColorAllTypo;
		}

		// resize controls of the form
		private void doResize()
		{
			// Guards against calls that arrive before InitializeComponentS has built the
			// checkboxes.
			if ((pnlContent != null) && (chkbxFirstMinuteFree != null))
			{
				int cw = pnlContent.InnerWidth;
				int ch = pnlContent.InnerHeight;

				// Lays out again only when the inner size changed. Example: two calls at 240x180
				// cause a single pnlContent.doResize.
				if ((cw != lastContWidth) || (ch != lastContHeight))
				{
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
				parent.closeFrmIncomingAddFees();
			else
				parent.closeFrmOutgoingAddFees();
		}

		#endregion

		#region events
		private MenuItem menuItemOK;
		private MenuItem menuItemCancel;

		/// <summary>
		/// Appends OK and Cancel as top-level items after the base menu items.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);

			this.menuItemOK = new MenuItem();
			this.menuItemOK.Text = ResourcesUI.GetResourceString("FrmInOutAddFees.menuOK");
			this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
			this.menuItemCancel = new MenuItem();
			this.menuItemCancel.Text = ResourcesUI.GetResourceString("FrmInOutAddFees.menuCancel");
			this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

			men.MenuItems.Add(this.menuItemOK);
			men.MenuItems.Add(this.menuItemCancel);
		}

		public override void InitializeContent()
		{
			// On the first call the boxes are built, colored and collected before the first
			// layout. Later calls go straight to layout and FillValues, so each showing reloads
			// the boxes from the current row.
			if (!initDone)
			{
				initDone = true;

				// init components
				this.InitializeComponentS();

				// State
				this.setControlColors();

				// Panels
				this.pnlContent.CollectControls();

				// Set Layout
				this.doResize();
			}

			// Layout
			this.doResize();

			// Fill Component inits
			this.FillValues();
		}

		// Events of menu
		private void menuItemOK_Click(object sender, EventArgs e)
		{
			// StoreValues runs before CloseMe, so the changes are written before the form closes.
			this.StoreValues();
			this.CloseMe();
		}

		private void menuItemCancel_Click(object sender, EventArgs e)
		{
			// Closes without StoreValues, so any checkbox changes are discarded.
			this.CloseMe();
		}
		#endregion
	}
}
