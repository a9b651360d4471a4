/*
 * Edits one rollover record of the current rollover table and saves it when the user picks Done.
 * The row chosen by the table's CurrentRow is read through its DefaultView. Its period is shown as
 * a heading, its seconds value as whole minutes, and its manual-entry flag drives the check box.
 * InitializeContent builds the controls once, then refills them on every call. The Done menu
 * writes the edits to a cloned row, changes the original view row only if the table accepts that
 * clone, and then asks the main form to close this screen.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Resources;

namespace tallenor
{
	public class FrmTalleNorEditRolloverMinutes : TalleNorSubForm
	{

		#region Language
		/// <summary>
		/// Localized label texts. They must be loaded before InitializeComponentS, because the
		/// labels copy them when they are created.
		/// </summary>
		string txtPeriod = "";
		string txtMin = "";
		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmEditRolloverMinutes.Help");
			}
		}

		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);	// clear menus
			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.menuDone");
			menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
			men.MenuItems.Add(menuItemDone);
		}

		public override void SetLanguage()
		{
			base.SetLanguage();
			// A failed resource lookup is swallowed, leaving the texts as they were (empty on
			// first use) instead of stopping screen setup.
			try
			{
				this.txtPeriod = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.txtPeriod");
				this.txtMin = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.txtMin");
			}
			catch { ;}
		}
		#endregion

		bool vbp = false;
		bool initDone = false;
		/// <summary>
		/// Inner size of pnlContent at the last layout. doResize only repositions controls when the
		/// current inner size differs, so setting the width to 0 forces the next call to lay out
		/// again.
		/// </summary>
		int lastContWidth = 0;
		int lastContHeight = 0;

		public FrmTalleNorEditRolloverMinutes() : base()
		{
			this.isDialogStyle = true;
			this.doClose = true;
			this.Text = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.Head");
		}

		public FrmTalleNorEditRolloverMinutes(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose(disposing);
		}

		public override void InitializeContent()
		{
			// Controls are created and collected only on the first call. SetLanguage runs before
			// InitializeComponentS so lblPeriod and lblRolloverMin receive the loaded texts.
			if(!this.initDone)
			{
				this.initDone=true;
				this.SetLanguage();
				InitializeComponentS();
				this.pnlContent.CollectControls();
				this.doResize();
			}
			this.doResize();
			this.FillValues();
		}

		private void InitializeComponentS()
		{
			this.chkbxFixed = new System.Windows.Forms.CheckBox();
			this.lblRolloverMin = new AutoSizeLabel();
			this.tboRollover = new TalleNorTextBox();
			this.lblRollover = new AutoSizeLabel();
			this.lblPeriod = new AutoSizeLabel();
			this.pnlContent.Controls.Add(this.chkbxFixed);
			this.pnlContent.Controls.Add(this.lblRolloverMin);
			this.pnlContent.Controls.Add(this.tboRollover);
			this.pnlContent.Controls.Add(this.lblRollover);
			this.pnlContent.Controls.Add(this.lblPeriod);
			//
			//lblPeriod
			//
			this.lblPeriod.AutoHeight = true;
			this.lblPeriod.Location = new System.Drawing.Point(3, 7);
			this.lblPeriod.Size = new System.Drawing.Size(220, 20);
			this.lblPeriod.Text = txtPeriod + ":";
			//
			//lblRollover
			//
			this.lblRollover.Location = new System.Drawing.Point(3, 34);
			this.lblRollover.Size = new System.Drawing.Size(92, 18);
			this.lblRollover.Text = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.lblRollover")+":";
			//
			//tboRollover
			//
			this.tboRollover.Location = new System.Drawing.Point(99, 31);
			this.tboRollover.Size = new System.Drawing.Size(61, 20);
			tboRollover.Validator = new UintValidator();
			//
			//lblRolloverMin
			//
			this.lblRolloverMin.Location = new System.Drawing.Point(162, 34);
			this.lblRolloverMin.Size = new System.Drawing.Size(24, 18);
			this.lblRolloverMin.Text = txtMin;
			//
			//chkbxFixed
			//
			this.chkbxFixed.Location = new System.Drawing.Point(3, 58);
			this.chkbxFixed.Size = new System.Drawing.Size(128, 18);
			this.chkbxFixed.Text = ResourcesUI.GetResourceString("FrmEditRolloverMinutes.chkbxFixed");
		}

		private AutoSizeLabel lblPeriod;
		private AutoSizeLabel lblRollover;
		private TalleNorTextBox tboRollover;
		private AutoSizeLabel lblRolloverMin;
		private System.Windows.Forms.CheckBox chkbxFixed;
		private MenuItem menuItemDone;

		#region GetData
		private TalleNorRolloverDT CurrentDataTable
		{
			get
			{
				return DbConn.CurrentRolloverDT;
			}
		}
		private int SelectedRow
		{
			get
			{
				// -1 means no table is loaded; CurrentDataRow treats any negative index as no row.
				if(this.CurrentDataTable != null) return this.CurrentDataTable.CurrentRow;
				else return -1;
			}
			set
			{
				if(value>=0) this.CurrentDataTable.CurrentRow=value;
			}
		}
		private System.Data.DataRowView CurrentDataRow
		{
			get
			{
				// current value
				System.Data.DataRowView currentRow = null;   // current rollover to show
				if(this.CurrentDataTable != null)
				{
					int row = this.SelectedRow;	// selected row in table
					// The index refers to the DefaultView, so it follows the view's sort and
					// filter rather than the raw table order.
					if(row>=0) currentRow = this.CurrentDataTable.DefaultView[row];
				}
				return currentRow;
			}
		}
		#endregion

		private void FillValues()
		{
			// local variables
			vbp=true;	// set var before paint to TRUE

			System.Data.DataRowView currentRow = this.CurrentDataRow;
			if(currentRow != null)
			{
				// The columns hold boxed uint values, and unboxing must name that exact type, so
				// each is unboxed as uint before the cast to int.
				TalleNorPeriod currentPeriod = new TalleNorPeriod((int)(uint)currentRow["YEAR"], (int)(uint)currentRow["MONTH"]);
				this.lblPeriod.Text = txtPeriod + ": "
					+ ValueFormatter.MonthFullShort(currentPeriod.Month)
					+ " (" + currentPeriod.DateDescription + ")";

				// Integer division drops leftover seconds, e.g. 150 s shows as 2.
				uint rolloverInMin = (uint)currentRow["VALUE"]/60;	// convert to minutes
				this.tboRollover.Text = "" + rolloverInMin;

				this.chkbxFixed.Checked = (bool)currentRow["MANUALENTERED"];

				// Clearing the cached width makes the following doResize lay out again even when
				// the panel size is unchanged, so the rows below lblPeriod follow its new text.
				this.lastContWidth=0;
				this.doResize();
			}
			vbp=false;	// set var before paint to FALSE
		}

		private void StoreValues()
		{
			System.Data.DataRowView dRow = this.CurrentDataRow;
			if(dRow!=null)
			{
				System.Data.DataRow newRow = this.CurrentDataTable.CloneRow(dRow.Row);
				if(newRow != null)
				{
					// store values to clone row
					newRow["NEWRECORD"]=false;
					uint rolloverInMin = ValueFormatter.ParseStringToUint(this.tboRollover.Text);
					// Seconds are rebuilt from minutes only if the user changed the number. With
					// 150 s stored and 2 left in the field, 2 equals 150/60, so 150 is kept rather
					// than being rounded to 120.
					newRow["VALUE"]=(rolloverInMin==(uint)dRow["VALUE"]/60) ? (uint)dRow["VALUE"] : rolloverInMin*60;
					newRow["MANUALENTERED"]=this.chkbxFixed.Checked;

					// update row in table, if fail error will be shown
					if(this.CurrentDataTable.UpdateRow(newRow))
					{
						// analyse changes, set dirty flag
						bool dirty=false;
						// The profile is marked dirty when the record was new or when the value or
						// the flag actually changed. Saving an existing record unchanged leaves
						// the flag alone.
						if((bool)dRow["NEWRECORD"]) dirty = true;
						if((uint)dRow["VALUE"] != (uint)newRow["VALUE"]) dirty = true;
						if((bool)dRow["MANUALENTERED"] != (bool)newRow["MANUALENTERED"]) dirty = true;
						if(dirty) AppSettings.CurrentProfileDirtyFlag = true;

						// set values to DataRow
						dRow["NEWRECORD"]=false;
						dRow["VALUE"]=(uint)newRow["VALUE"];
						dRow["MANUALENTERED"]=(bool)newRow["MANUALENTERED"];
					}
				}
			}
		}

		#region Resize, Move, Paint
		private void doResize()
		{
			if(this.pnlContent!=null && this.tboRollover!=null)
			{
				int pnlContentInnerWidth = this.pnlContent.InnerWidth;
				int pnlContentInnerHeight = this.pnlContent.InnerHeight;
				if(pnlContentInnerWidth != this.lastContWidth || pnlContentInnerHeight != this.lastContHeight)
				{
					// resize control depending on parent width
					int top = this.lblPeriod.Bottom + 13;
					this.lblRollover.Top = top;
					this.tboRollover.Top = top-3;
					this.lblRolloverMin.Top = top;

					this.tboRollover.Left = this.lblRollover.Right + 4;
					this.lblRolloverMin.Left = this.tboRollover.Right + 2;

					this.chkbxFixed.Top = this.tboRollover.Bottom +7;
					this.pnlContent.doResize();
					this.lastContWidth = pnlContentInnerWidth;
					this.lastContHeight = pnlContentInnerHeight;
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
			// ParentForm must be the main form, otherwise this cast throws InvalidCastException.
			FrmTalleNorMain MainForm = (FrmTalleNorMain)this.ParentForm;
			MainForm.closeFrmEditRolloverMinutes();
		}

		private void menuItemDone_Click(object sender, EventArgs e)
		{
			this.StoreValues();
			this.CloseMe();
		}
		#endregion
	}
}
