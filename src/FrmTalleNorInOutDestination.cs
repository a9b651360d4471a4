/*
 * Shows and edits the rate settings of one destination row for either incoming or outgoing calls:
 * the first and next increments, the deduct-from-included-minutes option, the peak, off-peak and
 * weekend voice rates, the SMS rate and a defined/undefined hint for additional fees. Each row
 * holds two parallel sets of these columns, plain and with the _HZ suffix, and
 * AppSettings.CurrentDestinationShowHZ picks which set is shown and written. Outgoing forms with
 * showHomezone() true get a two-page tab control to switch between the sets. InitializeContent
 * builds the controls once and then calls FillValues each time; StoreValues writes edits back
 * before the form closes or moves to another form. The vbp flag is raised while FillValues or
 * FillTitleAndAddFees set controls, so the change handlers ignore those programmatic updates.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Microsoft.WindowsCE.Forms;
using System.Drawing;

namespace tallenor
{
	public class FrmTalleNorInOutDestination : TalleNorSubForm
	{
		#region Private Variables

		/// <summary>
		/// Only created in InitializeComponentS for the outgoing direction when showHomezone() is
		/// true; it stays null otherwise, which doResize checks.
		/// </summary>
		private TalleNorTabControl TabControl;
		private AutoSizeCheckBox chkbxDefaultDest;	
		private TalleNorTextBox tboIncrements1;
		private TalleNorTextBox tboIncrements2;
		private AutoSizeLabel lblSlash;
		private AutoSizeCheckBox chkbxWeekend;
		private AutoSizeLabel lblOffpeak;
		private AutoSizeLabel lblPeak;
		private AutoSizeLabel lblVoice;
		private AutoSizeCheckBox chkbxDeductFromIncludedMin;
		private TalleNorClickLabel clklblAdditionalFees;
		private TalleNorTextBox tboSMS;
		private AutoSizeLabel lblSMS;
		private TalleNorTextBox tboWeekend;
		private TalleNorTextBox tboOffpeak;
		private TalleNorTextBox tboPeak;
		private AutoSizeLabel lblAdditionalFees;
		private AutoSizeLabel lblPeakCurrency;
		private AutoSizeLabel lblSmsCurrency;
		private AutoSizeLabel lblWeekendCurrency;
		private AutoSizeLabel lblOffpeakCurrency;
		private AutoSizeLabel lblIncrements;
		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.MenuItem menuItemEditDestination;

		/// <summary>
		/// Selects the incoming or outgoing destination table, the help text and which parent-form
		/// methods open and close the related forms.
		/// </summary>
		private LogDirectionType Direction = LogDirectionType.directionIn;

		/// <summary>
		/// Set by SetLanguage and shown in brackets in lblAdditionalFees to say whether additional
		/// fees apply.
		/// </summary>
		private string txtDefined = "";
		private string txtUndefined = "";

		/// <summary>
		/// True while controls are being filled from the data row; the CheckStateChanged,
		/// TextChanged and tab handlers do nothing while it is set.
		/// </summary>
		private bool vbp = false;
		/// <summary>
		/// Makes InitializeContent build the controls, load texts and collect controls only on its
		/// first call.
		/// </summary>
		private bool initDone = false;
		/// <summary>
		/// Inner panel size at the last layout pass; doResize skips the layout when the size has
		/// not changed.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		#endregion

		#region Overridings

		public override string HelpText
		{
			get
			{
				// The help text is chosen from two resource keys by Direction.
				if (this.Direction == LogDirectionType.directionIn)
				{
					return ResourcesUI.GetResourceString("FrmInOutDestination.HelpIn");
				}
				else
				{
					return ResourcesUI.GetResourceString("FrmInOutDestination.HelpOut");
				}
			}
		}

		/// <summary>
		/// Adds Done and Menu as top-level items, with Edit destination as the only sub-item under
		/// Menu.
		/// </summary>
		public override void SetMenu(System.Windows.Forms.MainMenu men)
		{
			base.SetMenu(men);
			this.menuItemDone = new MenuItem();
			this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmInOutDestination.menuDone");
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
			this.menuItemMenu = new MenuItem();
			this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmInOutDestination.menuMenu");
			this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);
			this.menuItemEditDestination  = new MenuItem();
			this.menuItemEditDestination.Text = ResourcesUI.GetResourceString("FrmInOutDestination.menuEditDestination");
			this.menuItemEditDestination.Click += new System.EventHandler(this.menuItemEditDestination_Click);		
			this.menuItemMenu.MenuItems.Add(this.menuItemEditDestination);
			men.MenuItems.Add(this.menuItemDone);
			men.MenuItems.Add(this.menuItemMenu);
		}
		public override void SetLanguage()
		{
			base.SetLanguage();
			// A failed resource lookup is swallowed, so txtDefined and txtUndefined then keep
			// their previous values.
			try 
			{
				this.txtDefined = ResourcesUI.GetResourceString("FrmInOutDestination.txtDefined");
				this.txtUndefined = ResourcesUI.GetResourceString("FrmInOutDestination.txtUndefined");
			}
			catch 
			{
			}
		}
		/// <summary>
		/// The first call builds the controls, which must exist before SetLanguage, CollectControls
		/// and the layout pass run; every call then re-runs the layout and reloads the controls
		/// from the current row.
		/// </summary>
		public override void InitializeContent()
		{
			if (!this.initDone) 
			{
				this.initDone = true;
				this.InitializeComponentS();
				this.SetLanguage();
				this.pnlContent.CollectControls();
				this.doResize();
			}
			// After the first build this call does nothing unless the panel size differs from the
			// last layout pass.
			this.doResize();
			this.FillValues();
		}

		#endregion

		#region Own Methods

		/// <summary>
		/// True only when the current profile uses a homezone and the current location is the home
		/// location; decides whether the tab control is created.
		/// </summary>
		private bool showHomezone()
		{
			return AppSettings.CurrentProfileUseHomezone && AppSettings.CurrentLocationIsHome;
		}

		#endregion

		#region Constructor / Deconstructor

		/// <summary>
		/// Stores the parent and direction and titles the form with the NAME of the selected row
		/// when a row is selected.
		/// </summary>
		public FrmTalleNorInOutDestination(TalleNorForm parent, LogDirectionType Direction)
		{
			this.doClose = true;
			this.ParentForm = parent;
			this.Direction = Direction;
			this.Bullet = globals.BulletRatePlan;
			DataRowView dr = this.CurrentDataRow;
			if (dr != null) 
			{
				this.Text = (string) dr["NAME"];
			}
			// Resets the shared column-set switch to the plain columns; InitializeComponentS may
			// set it back to true when the tab control starts on page 2.
			AppSettings.CurrentDestinationShowHZ = false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	
		#endregion

		#region Data Wrapper

		/// <summary>
		/// Picks the incoming or outgoing destination table held by DbConn, based on Direction.
		/// </summary>
		private TalleNorDestinationDT CurrentDataTable
		{
			get 
			{
				if (this.Direction == LogDirectionType.directionIn)
				{
					return DbConn.CurrentIncomingDestDT;
				}
				else
				{
					return DbConn.CurrentOutgoingDestDT;
				}
			}
		}

		/// <summary>
		/// Row index held by the current table, or -1 when there is no table; the setter ignores
		/// negative values.
		/// </summary>
		private int SelectedRow
		{
			get 
			{	
				if (this.CurrentDataTable != null)
				{
					return this.CurrentDataTable.CurrentRow;
				}
				else
				{
					return -1;
				}
				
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
		/// Indexes the table's DefaultView, so the row is taken in the view's order; returns null
		/// when there is no table or no selected row, and callers skip their work in that case.
		/// </summary>
		private DataRowView CurrentDataRow
		{
			get 
			{
				DataRowView dr = null;
				if (this.CurrentDataTable != null)
				{
					int row = this.SelectedRow;
					if (row >= 0) 
					{
						dr = this.CurrentDataTable.DefaultView[row];
					}		
				}
				return dr;
			}
		}
		
		#endregion

		#region Layout Stuff

		#region Filling Stuff

		/// <summary>
		/// Copies the selected row's values into the controls, reading the _HZ columns when
		/// CurrentDestinationShowHZ is set and the plain ones otherwise.
		/// </summary>
		private void FillValues()
		{
			this.vbp = true;
			DataRowView dr = this.CurrentDataRow;
			if (dr != null) 
			{
				bool additionalfees = false;
				bool deductincluded;

				// A default destination cannot be unmarked here: its checkbox is shown checked and
				// disabled, and other rows lose the flag only through StoreValues.
				if ((bool)dr["ISDEFAULT"]) 
				{
					this.chkbxDefaultDest.Checked = true;
					this.chkbxDefaultDest.Enabled = false;
				}
				else 
				{
					this.chkbxDefaultDest.Checked = false;
					this.chkbxDefaultDest.Enabled = true;
				}

				if (AppSettings.CurrentDestinationShowHZ) 
				{
					this.tboIncrements1.Text =  ValueFormatter.CostFormatTariff((UInt32)dr["INCREMENTFIRST_HZ"]);
					this.tboIncrements2.Text = ValueFormatter.CostFormatTariff((UInt32)dr["INCREMENTNEXT_HZ"]);
					// The deduct checkbox is shown checked when either USEINCLUDED_HZ or
					// CHARGEDEDUCTINCL_HZ is true.
					this.chkbxDeductFromIncludedMin.Checked = (bool)dr["USEINCLUDED_HZ"];
					deductincluded = (bool)dr["CHARGEDEDUCTINCL_HZ"];
					if (deductincluded) 
					{
						this.chkbxDeductFromIncludedMin.Checked = true;
					}
					
					this.tboPeak.Text = ValueFormatter.CostFormatTariff((UInt32)dr["VOICEPEAK_HZ"]);
					this.tboOffpeak.Text= ValueFormatter.CostFormatTariff((UInt32)dr["VOICEOFFPEAK_HZ"]);
					this.chkbxWeekend.Checked = (bool)dr["WEEKENDENABLED_HZ"];
					this.tboWeekend.Text = ValueFormatter.CostFormatTariff((UInt32)dr["VOICEWEEKEND_HZ"]);
					this.tboSMS.Text = ValueFormatter.CostFormatTariff((UInt32)dr["SMS_HZ"]);
					// The fees hint reads defined when the first minute is free or the deduct
					// charge is set.
					if ((bool)dr["FIRSTMINUTEFREE_HZ"] || deductincluded) 
					{
						additionalfees = true;
					}
				}
				else 
				{
					this.tboIncrements1.Text =  ValueFormatter.CostFormatTariff((UInt32)dr["INCREMENTFIRST"]);
					this.tboIncrements2.Text = ValueFormatter.CostFormatTariff((UInt32)dr["INCREMENTNEXT"]);
					this.chkbxDeductFromIncludedMin.Checked = (bool)dr["USEINCLUDED"];
					deductincluded = (bool)dr["CHARGEDEDUCTINCL"];
					if (deductincluded) 
					{
						this.chkbxDeductFromIncludedMin.Checked = true;
					}
					
					this.tboPeak.Text = ValueFormatter.CostFormatTariff((UInt32)dr["VOICEPEAK"]);
					this.tboOffpeak.Text= ValueFormatter.CostFormatTariff((UInt32)dr["VOICEOFFPEAK"]);
					this.chkbxWeekend.Checked = (bool)dr["WEEKENDENABLED"];
					this.tboWeekend.Text = ValueFormatter.CostFormatTariff((UInt32)dr["VOICEWEEKEND"]);
					this.tboSMS.Text = ValueFormatter.CostFormatTariff((UInt32)dr["SMS"]);
					if ((bool)dr["FIRSTMINUTEFREE"] || deductincluded) 
					{
						additionalfees = true;
					}		
				}
							
				// With weekend rates off, the weekend box is disabled and mirrors the off-peak
				// text, so StoreValues saves the off-peak value as the weekend rate.
				if (this.chkbxWeekend.Checked) 
				{
					this.tboWeekend.Enabled = true;
				}
				else
				{
					this.tboWeekend.Enabled = false;
					this.tboWeekend.Text = this.tboOffpeak.Text;
				}

				if (additionalfees) 
				{
					this.lblAdditionalFees.Text = "(" + this.txtDefined + ")" ;
				}
				else 
				{
					this.lblAdditionalFees.Text = "("+ this.txtUndefined + ")" ;
				}
				
			}
			this.vbp = false;
		}

		/// <summary>
		/// Lighter refresh used on activation: it updates the title, the deduct checkbox and the
		/// fees hint from the row but leaves the rate boxes as they are.
		/// </summary>
		private void FillTitleAndAddFees()
		{
			this.vbp = true;
			DataRowView dr = this.CurrentDataRow;
			if (dr != null) 
			{
				bool additionalfees = false;

				this.Text = (string) dr["NAME"];
				
				if (AppSettings.CurrentDestinationShowHZ) 
				{		
					this.chkbxDeductFromIncludedMin.Checked = (bool)dr["USEINCLUDED_HZ"];		
					if ((bool)dr["FIRSTMINUTEFREE_HZ"] || (bool)dr["CHARGEDEDUCTINCL_HZ"]) 
					{
						additionalfees = true;
					}
				}
				else 
				{		
					this.chkbxDeductFromIncludedMin.Checked = (bool)dr["USEINCLUDED"];
					if ((bool)dr["FIRSTMINUTEFREE"] || (bool)dr["CHARGEDEDUCTINCL"]) 
					{
						additionalfees = true;
					}		
				}

				if (additionalfees) 
				{
					this.lblAdditionalFees.Text = "(" + this.txtDefined + ")" ;
				}
				else 
				{
					this.lblAdditionalFees.Text = "("+ this.txtUndefined + ")" ;
				}
				
			}
			this.vbp = false;
		}

		/// <summary>
		/// Writes the controls back to the selected row. The row is first cloned and edited, the
		/// clone is passed to the table's UpdateRow, and only if UpdateRow returns true are the new
		/// values copied into the view row and compared with the old ones to raise
		/// AppSettings.CurrentProfileDirtyFlag. Only the column set chosen by
		/// CurrentDestinationShowHZ is written; the other set keeps the values cloned from the row.
		/// </summary>
		private void StoreValues()
		{
			DataRowView dr_org = CurrentDataRow;
			if (dr_org != null) 
			{
				DataRow dr = this.CurrentDataTable.CloneRow(dr_org.Row);
				if (dr != null) 
				{
						bool changed = false;
						
						dr["NEWRECORD"]  = false;
						dr["DIRECTION"]  = (uint)this.Direction;
						dr["FK_LOCATIONID"] = AppSettings.CurrentLocationID;
						dr["ISDEFAULT"] = chkbxDefaultDest.Checked;
						
					// When this row becomes the default, the table first clears the default flag
					// on every row; the wait cursor and DoEvents let the cursor change show while
					// that runs.
					if ((bool)dr_org["ISDEFAULT"] != (bool)dr["ISDEFAULT"]) 
					{
						//Check for Default
						if ((bool)dr["ISDEFAULT"]) 
						{
							Cursor.Current = Cursors.WaitCursor;
							Application.DoEvents();
						
							this.CurrentDataTable.ClearAllDefaultFlags();
						
							Cursor.Current = Cursors.Default;
							Application.DoEvents();
						}
					}	
					
					if (AppSettings.CurrentDestinationShowHZ) 
					{
						dr["INCREMENTFIRST_HZ"] = ValueFormatter.CostFormatTariffToValue(tboIncrements1.Text);
						dr["INCREMENTNEXT_HZ"] = ValueFormatter.CostFormatTariffToValue(tboIncrements2.Text);
						dr["USEINCLUDED_HZ"] = chkbxDeductFromIncludedMin.Checked;
						// Unchecking the deduct box also clears the deduct charge; when it is
						// checked the clone keeps the charge value it already had.
						if (!chkbxDeductFromIncludedMin.Checked) 
						{
							dr["CHARGEDEDUCTINCL_HZ"] = false;
						}
						dr["VOICEPEAK_HZ"] = ValueFormatter.CostFormatTariffToValue(tboPeak.Text);
						dr["VOICEOFFPEAK_HZ"] = ValueFormatter.CostFormatTariffToValue(tboOffpeak.Text);
						dr["WEEKENDENABLED_HZ"] = chkbxWeekend.Checked;
						dr["VOICEWEEKEND_HZ"] = ValueFormatter.CostFormatTariffToValue(tboWeekend.Text);
						dr["SMS_HZ"] = ValueFormatter.CostFormatTariffToValue(tboSMS.Text);
						
						// The comparisons and the copy into dr_org run only after UpdateRow
						// succeeds, so a failed update leaves the view row and the dirty flag
						// untouched.
						if (this.CurrentDataTable.UpdateRow(dr)) 
						{
							changed = true;

							bool contentchanged = false;
							// The profile is marked dirty if any of the nine edited _HZ fields
							// differ from the row's values before the edit.
							if ((uint)dr_org["INCREMENTFIRST_HZ"] != (uint)dr["INCREMENTFIRST_HZ"]) contentchanged = true;
							if ((uint)dr_org["INCREMENTNEXT_HZ"] != (uint)dr["INCREMENTNEXT_HZ"]) contentchanged = true;
							if ((bool)dr_org["USEINCLUDED_HZ"] != (bool)dr["USEINCLUDED_HZ"]) contentchanged = true;
							if ((bool)dr_org["CHARGEDEDUCTINCL_HZ"] != (bool)dr["CHARGEDEDUCTINCL_HZ"]) contentchanged = true;
							if ((uint)dr_org["VOICEPEAK_HZ"] != (uint)dr["VOICEPEAK_HZ"]) contentchanged = true;
							if ((uint)dr_org["VOICEOFFPEAK_HZ"] != (uint)dr["VOICEOFFPEAK_HZ"]) contentchanged = true;
							if ((bool)dr_org["WEEKENDENABLED_HZ"] != (bool)dr["WEEKENDENABLED_HZ"]) contentchanged = true;
							if ((uint)dr_org["VOICEWEEKEND_HZ"] != (uint)dr["VOICEWEEKEND_HZ"]) contentchanged = true;
							if ((uint)dr_org["SMS_HZ"] != (uint)dr["SMS_HZ"]) contentchanged = true;

							if (contentchanged) 
							{
								AppSettings.CurrentProfileDirtyFlag = true;
							}
							
							// Copies the stored values into the view row so that it matches what
							// UpdateRow accepted.
							dr_org["INCREMENTFIRST_HZ"] = (uint)dr["INCREMENTFIRST_HZ"];
							dr_org["INCREMENTNEXT_HZ"] = (uint)dr["INCREMENTNEXT_HZ"];
							dr_org["USEINCLUDED_HZ"] = (bool)dr["USEINCLUDED_HZ"];
							dr_org["CHARGEDEDUCTINCL_HZ"] = (bool)dr["CHARGEDEDUCTINCL_HZ"];
							dr_org["VOICEPEAK_HZ"] = (uint)dr["VOICEPEAK_HZ"];
							dr_org["VOICEOFFPEAK_HZ"] = (uint)dr["VOICEOFFPEAK_HZ"];
							dr_org["WEEKENDENABLED_HZ"] = (bool)dr["WEEKENDENABLED_HZ"];
							dr_org["VOICEWEEKEND_HZ"] = (uint)dr["VOICEWEEKEND_HZ"];
							dr_org["SMS_HZ"] = (uint)dr["SMS_HZ"];
						}				
					}
					else 
					{
						dr["INCREMENTFIRST"] = ValueFormatter.CostFormatTariffToValue(tboIncrements1.Text);
						dr["INCREMENTNEXT"] = ValueFormatter.CostFormatTariffToValue(tboIncrements2.Text);
						dr["USEINCLUDED"] = chkbxDeductFromIncludedMin.Checked;
						if (!chkbxDeductFromIncludedMin.Checked) 
						{
							dr["CHARGEDEDUCTINCL"] = false;
						}
						dr["VOICEPEAK"] = ValueFormatter.CostFormatTariffToValue(tboPeak.Text);
						dr["VOICEOFFPEAK"] = ValueFormatter.CostFormatTariffToValue(tboOffpeak.Text);
						dr["WEEKENDENABLED"] = chkbxWeekend.Checked;
						dr["VOICEWEEKEND"] = ValueFormatter.CostFormatTariffToValue(tboWeekend.Text);
						dr["SMS"] = ValueFormatter.CostFormatTariffToValue(tboSMS.Text);
						
						// Same update, comparison and copy-back as above for the plain column set.
						if (this.CurrentDataTable.UpdateRow(dr)) 
						{
							changed = true;

							bool contentchanged = false;
							if ((uint)dr_org["INCREMENTFIRST"] != (uint)dr["INCREMENTFIRST"]) contentchanged = true;
							if ((uint)dr_org["INCREMENTNEXT"] != (uint)dr["INCREMENTNEXT"]) contentchanged = true;
							if ((bool)dr_org["USEINCLUDED"] != (bool)dr["USEINCLUDED"]) contentchanged = true;
							if ((bool)dr_org["CHARGEDEDUCTINCL"] != (bool)dr["CHARGEDEDUCTINCL"]) contentchanged = true;
							if ((uint)dr_org["VOICEPEAK"] != (uint)dr["VOICEPEAK"]) contentchanged = true;
							if ((uint)dr_org["VOICEOFFPEAK"] != (uint)dr["VOICEOFFPEAK"]) contentchanged = true;
							if ((bool)dr_org["WEEKENDENABLED"] != (bool)dr["WEEKENDENABLED"]) contentchanged = true;
							if ((uint)dr_org["VOICEWEEKEND"] != (uint)dr["VOICEWEEKEND"]) contentchanged = true;
							if ((uint)dr_org["SMS"] != (uint)dr["SMS"]) contentchanged = true;

							if (contentchanged) 
							{
								AppSettings.CurrentProfileDirtyFlag = true;
							}
							
							dr_org["INCREMENTFIRST"] = (uint)dr["INCREMENTFIRST"];
							dr_org["INCREMENTNEXT"] = (uint)dr["INCREMENTNEXT"];
							dr_org["USEINCLUDED"] = (bool)dr["USEINCLUDED"];
							dr_org["CHARGEDEDUCTINCL"] = (bool)dr["CHARGEDEDUCTINCL"];
							dr_org["VOICEPEAK"] = (uint)dr["VOICEPEAK"];
							dr_org["VOICEOFFPEAK"] = (uint)dr["VOICEOFFPEAK"];
							dr_org["WEEKENDENABLED"] = (bool)dr["WEEKENDENABLED"];
							dr_org["VOICEWEEKEND"] = (uint)dr["VOICEWEEKEND"];
							dr_org["SMS"] = (uint)dr["SMS"];
						}
					}

					// The shared fields are compared and copied only when the rate update
					// succeeded; a row whose NEWRECORD was still true always marks the profile
					// dirty.
					if (changed) 
					{
						bool anyFieldChanged = false;
						if ((bool)dr_org["NEWRECORD"]) anyFieldChanged = true;
						if ((uint)dr_org["DIRECTION"] != (uint)dr["DIRECTION"]) anyFieldChanged = true;
						if ((uint)dr_org["FK_LOCATIONID"] != (uint)dr["FK_LOCATIONID"]) anyFieldChanged = true;
						if ((bool)dr_org["ISDEFAULT"] != (bool)dr["ISDEFAULT"]) anyFieldChanged = true;
						if (anyFieldChanged) 
						{
							AppSettings.CurrentProfileDirtyFlag = true;
						}
						
						dr_org["NEWRECORD"] = false;
						dr_org["DIRECTION"] = (uint)dr["DIRECTION"];
						dr_org["FK_LOCATIONID"] = (uint)dr["FK_LOCATIONID"];
						dr_org["ISDEFAULT"]  = (bool)dr["ISDEFAULT"];
					}
				}
			}
		}
		#endregion

		#region InitializeComponent

		/// <summary>
		/// Creates every control with fixed starting bounds on pnlContent, attaches validators and
		/// handlers, and sets the texts from resources; doResize later moves the value columns to
		/// fit the panel width.
		/// </summary>
		private void InitializeComponentS()
		{				
			this.chkbxDefaultDest = new AutoSizeCheckBox();
			this.lblIncrements = new AutoSizeLabel();
			this.tboIncrements1 = new TalleNorTextBox();
			this.tboIncrements2 = new TalleNorTextBox();
			this.lblSlash = new AutoSizeLabel();
			this.chkbxDeductFromIncludedMin = new AutoSizeCheckBox();
			this.lblVoice = new AutoSizeLabel();
			this.lblPeak = new AutoSizeLabel();
			this.lblOffpeak = new AutoSizeLabel();
			this.chkbxWeekend = new AutoSizeCheckBox();
			this.tboPeak = new TalleNorTextBox();
			this.tboOffpeak = new TalleNorTextBox();
			this.tboWeekend = new TalleNorTextBox();
			this.lblSMS = new AutoSizeLabel();
			this.tboSMS = new TalleNorTextBox();
			this.clklblAdditionalFees = new TalleNorClickLabel();
			this.lblAdditionalFees = new AutoSizeLabel();
			this.lblPeakCurrency = new AutoSizeLabel();
			this.lblOffpeakCurrency = new AutoSizeLabel();
			this.lblWeekendCurrency = new AutoSizeLabel();
			this.lblSmsCurrency = new AutoSizeLabel();
			// The tab control exists only for the outgoing direction with a homezone setup; page 1
			// shows the plain columns and page 2 the _HZ columns.
			if (this.Direction == LogDirectionType.directionOut && this.showHomezone()) 
			{
				this.TabControl = new TalleNorTabControl();
				this.TabControl.Parent = this.pnlContent;
				this.TabControl.Btn1Text = ResourcesUI.GetResourceString("FrmInOutDestination.TabControlBtn1");
				this.TabControl.Btn2Text = ResourcesUI.GetResourceString("FrmInOutDestination.TabControlBtn2");
				this.TabControl.Bounds = new Rectangle(0,172,224,20);
				this.TabControl.CurrentPageChanged += new EventHandler(this.TabControl_CurrentPageChanged);
				this.TabControl.BeforePageChanged += new EventHandler(this.TabControl_BeforePageChanged);
				this.TabControl.GotFocus += new EventHandler(this.TabControl_GotFocus);
				// Keeps the shared switch in line with the tab page the control starts on.
				if (TabControl.CurrentPage == 2) AppSettings.CurrentDestinationShowHZ = true;
			}
			lblSmsCurrency.Parent = pnlContent;
			lblWeekendCurrency.Parent = pnlContent;
			lblOffpeakCurrency.Parent = pnlContent;
			lblPeakCurrency.Parent = pnlContent;
			this.lblAdditionalFees.Parent = this.pnlContent;
			this.clklblAdditionalFees.Parent = this.pnlContent;
			this.tboSMS.Parent = this.pnlContent;
			this.lblSMS.Parent = this.pnlContent;
			this.tboWeekend.Parent = this.pnlContent;
			this.tboOffpeak.Parent = this.pnlContent;
			this.tboPeak.Parent = this.pnlContent;
			this.chkbxWeekend.Parent = this.pnlContent;
			this.lblOffpeak.Parent = this.pnlContent;
			this.lblPeak.Parent = this.pnlContent;
			this.lblVoice.Parent = this.pnlContent;
			this.chkbxDeductFromIncludedMin.Parent = this.pnlContent;
			this.tboIncrements2.Parent = this.pnlContent;
			this.tboIncrements1.Parent = this.pnlContent;
			this.lblIncrements.Parent = this.pnlContent;
			this.chkbxDefaultDest.Parent = this.pnlContent;
			this.lblSlash.Parent = this.pnlContent;
			//
			// chkbxDefaultDest
			//
			this.chkbxDefaultDest.Bounds = new Rectangle(3,4,132,18);
			this.chkbxDefaultDest.Text = ResourcesUI.GetResourceString("FrmInOutDestination.chkbxDefaultDest");
			//
			// lblIncrements
			//
			this.lblIncrements.Bounds = new Rectangle(3,25,72,16);
			this.lblIncrements.Text = ResourcesUI.GetResourceString("FrmInOutDestination.lblIncrements");
			//
			// tboIncrements1
			//
			this.tboIncrements1.Bounds = new Rectangle(124,22,31,20);
			// The increments and all rate boxes use FloatValidator, and their text is converted
			// with ValueFormatter.CostFormatTariffToValue when stored.
			this.tboIncrements1.Validator = new FloatValidator();
			//
			// tboIncrements2
			//
			this.tboIncrements2.Bounds = new Rectangle(166,22,31,20);
			this.tboIncrements2.Validator = new FloatValidator();
			//
			// lblSlash
			//
			this.lblSlash.Bounds = new Rectangle(157,25,14,16);
			this.lblSlash.Text = "/";
			//
			// chkbxDeductFromIncludedMin
			//
			this.chkbxDeductFromIncludedMin.Bounds = new Rectangle(3,46,195,18);
			this.chkbxDeductFromIncludedMin.Text = ResourcesUI.GetResourceString("FrmInOutDestination.chkbxDeductFromIncludedMin");
			this.chkbxDeductFromIncludedMin.CheckStateChanged += new EventHandler(this.chkbxDeductFromIncludedMin_CheckStateChanged);
			//
			// lblVoice
			//
			this.lblVoice.Bounds = new Rectangle(3,67,45,16);
			this.lblVoice.Text = ResourcesUI.GetResourceString("FrmInOutDestination.lblVoice") + ":";
			//
			// lblPeak
			//
			this.lblPeak.Bounds = new Rectangle(43,67,45,16);
			this.lblPeak.Text = ResourcesUI.GetResourceString("FrmInOutDestination.lblPeak");
			//
			// lblOffpeak
			//
			this.lblOffpeak.Bounds = new Rectangle(43,89,55,16);
			this.lblOffpeak.Text = ResourcesUI.GetResourceString("FrmInOutDestination.lblOffpeak");
			//
			// chkbxWeekend
			//
			this.chkbxWeekend.Bounds = new Rectangle(43,110,85,18);
			this.chkbxWeekend.Text =ResourcesUI.GetResourceString("FrmInOutDestination.chkbxWeekend");
			this.chkbxWeekend.CheckStateChanged += new EventHandler(this.chkbxWeekend_CheckStateChanged);
			//
			// tboPeak
			//
			this.tboPeak.Bounds = new Rectangle(124,64,63,20);
			this.tboPeak.Validator = new FloatValidator();
			//
			// tboOffpeak
			//
			this.tboOffpeak.Bounds = new Rectangle(124,86,63,20);
			this.tboOffpeak.Validator = new FloatValidator();
			// Keeps the disabled weekend box in step with off-peak while weekend rates are off.
			this.tboOffpeak.TextChanged += new EventHandler(this.tboOffpeak_TextChanged);
			//
			// tboWeekend
			//
			this.tboWeekend.Bounds = new Rectangle(124,108,63,20);
			this.tboWeekend.Validator = new FloatValidator();
			// Starts disabled; FillValues enables it when the row has weekend rates enabled.
			this.tboWeekend.Enabled = false;
			//
			// lblSMS
			//
			this.lblSMS.Bounds = new Rectangle(3,133,45,16);
			this.lblSMS.Text = ResourcesUI.GetResourceString("FrmInOutDestination.lblSMS");
			//
			// tboSMS
			//
			this.tboSMS.Bounds = new Rectangle(124,130,63,20);
			this.tboSMS.Validator = new FloatValidator();
			//
			// clklblAdditionalFees
			//
			this.clklblAdditionalFees.Bounds = new Rectangle(3,155,106,16);
			this.clklblAdditionalFees.Text = ResourcesUI.GetResourceString("FrmInOutDestination.clklblAdditionalFees");
			this.clklblAdditionalFees.Click += new EventHandler(this.clklblAdditionalFees_Click);
			//
			// lblAdditionalFees
			//
			this.lblAdditionalFees.Bounds = new Rectangle(132,156,72,16);
			// Placeholder until FillValues or FillTitleAndAddFees set the real hint.
			this.lblAdditionalFees.Text = "("+ this.txtUndefined + ")" ;
			//
			// lblPeakCurrency
			//
			this.lblPeakCurrency.Bounds = new Rectangle(189,67,29,16);
			this.lblPeakCurrency.Text = AppSettings.CurrencySymbol;
			//
			// lblOffpeakCurrency
			//
			this.lblOffpeakCurrency.Bounds = new Rectangle(189,89,29,16);
			this.lblOffpeakCurrency.Text = AppSettings.CurrencySymbol;
			//
			// lblWeekendCurrency
			//
			this.lblWeekendCurrency.Bounds = new Rectangle(189,111,29,16);
			this.lblWeekendCurrency.Text = AppSettings.CurrencySymbol;
			//
			// lblSmsCurrency
			//
			this.lblSmsCurrency.Bounds = new Rectangle(189,133,29,16);
			this.lblSmsCurrency.Text = AppSettings.CurrencySymbol;
		}

		#endregion

		#region doResize

		/// <summary>
		/// Lays out the value columns for the current inner panel size. It needs both the panel and
		/// the controls to exist, and it skips the work when the size equals the last one laid out.
		/// </summary>
		private void doResize()
		{
			if (this.pnlContent != null && this.chkbxDefaultDest != null) 
			{
				int w = this.pnlContent.InnerWidth;
				int h = this.pnlContent.InnerHeight;

				if (w != lastContWidth || h != lastContHeight) 
				{
					// The peak and off-peak labels sit 5 pixels right of the Voice label; the
					// weekend checkbox sits 19 pixels further left so its text lines up with them.
					int left = this.lblVoice.Right + 5;
					this.lblPeak.Left = left;
					this.lblOffpeak.Left = left;
					this.chkbxWeekend.Left = left - 19;
				
					int tboLeft = this.chkbxWeekend.Right + 2;
					// The value column starts right of the weekend checkbox, or further right as
					// the panel allows, but at most at 122. With w = 240 and widths of 63 and 29:
					// 240 - 63 - 29 - 4 = 144, capped to 122; if the checkbox ends at 108, tboLeft
					// goes from 110 to 122.
					int alignedLeft = w - this.tboPeak.Width - this.lblPeakCurrency.Width - 4;
					if (alignedLeft > 122) alignedLeft = 122;
					if (tboLeft <  alignedLeft) tboLeft = alignedLeft;
				
					this.tboIncrements1.Left = tboLeft;
					this.lblSlash.Left = tboIncrements1.Right + 2;
					this.tboIncrements2.Left = lblSlash.Right + 3;

					this.tboPeak.Left = tboLeft;
					this.lblPeakCurrency.Left = this.tboPeak.Right + 2;
					this.tboOffpeak.Left = tboLeft;
					this.lblOffpeakCurrency.Left = this.tboOffpeak.Right + 2;
					this.tboWeekend.Left = tboLeft;
					this.lblWeekendCurrency.Left = this.tboWeekend.Right + 2;
					this.tboSMS.Left = tboLeft;
					this.lblSmsCurrency.Left = this.tboSMS.Right + 2;
					this.lblAdditionalFees.Left = this.clklblAdditionalFees.Right + 12;

					// The tab control, when present, spans the full inner width.
					if (this.TabControl != null)
					{
						this.TabControl.Width = w;
					}

					// Lets the content panel update its own layout after the controls have moved.
					this.pnlContent.doResize();
				
					this.lastContWidth = w;
					this.lastContHeight = h;
				}
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Panel resizes re-run the layout, which does nothing while the size is unchanged.
		/// </summary>
		protected override void OnPnlContentResize(System.EventArgs e)
		{
			this.doResize();
		}
		/// <summary>
		/// On activation only the title, deduct checkbox and fees hint are reloaded; the rate boxes
		/// keep their current text.
		/// </summary>
		public override void send_OnActivated()
		{
			this.FillTitleAndAddFees();
		}

		/// <summary>
		/// Asks the main form to close the incoming or outgoing destination form, according to
		/// Direction; ParentForm must be a FrmTalleNorMain.
		/// </summary>
		private void CloseMe()
		{
			FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;
			if (this.Direction == LogDirectionType.directionIn)
			{
				parent.closeFrmIncomingDestination();			
			}
			else
			{
				parent.closeFrmOutgoingDestination();
			}
		}

		#region Menu Events

		/// <summary>
		/// Edits are stored before the form is closed.
		/// </summary>
		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			this.StoreValues();
			CloseMe();
		}

		private void menuItemMenu_Click(object sender, System.EventArgs e)
		{
			return;
		}

		/// <summary>
		/// Edits are stored before the main form opens the edit-destination form for the same
		/// direction.
		/// </summary>
		private void menuItemEditDestination_Click(object sender, System.EventArgs e)
		{
			this.StoreValues();
			FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;
			if (this.Direction == LogDirectionType.directionIn)
			{
				parent.openFrmIncomingEditDestination();
			}
			else
			{
				parent.openFrmOutgoingEditDestination();
			}
		}

		#endregion

		#region Control Events

		/// <summary>
		/// Hands focus back to the form whenever the tab control receives it.
		/// </summary>
		private void TabControl_GotFocus(object sender, System.EventArgs e)
		{
			this.Focus();
		}

		/// <summary>
		/// Switches the shared column-set switch to match the new page (1 = plain, otherwise _HZ)
		/// and reloads the controls from that set.
		/// </summary>
		private void TabControl_CurrentPageChanged(object sender, System.EventArgs e)
		{
			if (!this.vbp)
			{
				if (this.TabControl.CurrentPage == 1) 
				{
					AppSettings.CurrentDestinationShowHZ = false;
				}
				else 
				{
					AppSettings.CurrentDestinationShowHZ = true;
				}
				this.FillValues();
			}
		}

		/// <summary>
		/// Runs before the page switch, while CurrentDestinationShowHZ still names the old set, so
		/// edits are saved into the columns they were shown from.
		/// </summary>
		private void TabControl_BeforePageChanged(object sender, System.EventArgs e)
		{
			if (!this.vbp)
			{				
				this.StoreValues();
			}
		}

		/// <summary>
		/// Ignored during FillValues, which sets the weekend text itself.
		/// </summary>
		private void tboOffpeak_TextChanged(object sender, System.EventArgs e)
		{
			if (	!vbp && 
				!chkbxWeekend.Checked)
			{
				this.tboWeekend.Text = tboOffpeak.Text;
			}
		}

		/// <summary>
		/// Same enabling and mirroring as in FillValues, applied when the user toggles weekend
		/// rates.
		/// </summary>
		private void chkbxWeekend_CheckStateChanged(object sender, System.EventArgs e)
		{
			
			if (!vbp)
			{
				if (this.chkbxWeekend.Checked) 
				{
					this.tboWeekend.Enabled = true;
				}
				else
				{
					this.tboWeekend.Enabled = false;
					this.tboWeekend.Text = this.tboOffpeak.Text;
				}
			}
		}

		/// <summary>
		/// Updates the fees hint from the stored row rather than from pending edits. Checking sets
		/// it to defined only when the row's deduct charge is set; unchecking sets it to undefined
		/// only when the first minute is not free; in the other cases the hint is left as it is.
		/// </summary>
		private void chkbxDeductFromIncludedMin_CheckStateChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				DataRowView dr = this.CurrentDataRow;
				if (dr != null) 
				{
					bool additionalfees = false;
					if (this.chkbxDeductFromIncludedMin.Checked) 
					{
						if (AppSettings.CurrentDestinationShowHZ) 
						{
							if ((bool)dr["CHARGEDEDUCTINCL_HZ"]) 
							{
								additionalfees = true;
							}
						}
						else 
						{
							if ((bool)dr["CHARGEDEDUCTINCL"]) 
							{
								additionalfees = true;
							}		
						}
						if (additionalfees)
						{
							lblAdditionalFees.Text = "(" + this.txtDefined + ")"  ;
						}
					}
					else 
					{
						if (AppSettings.CurrentDestinationShowHZ) 
						{
							if (!((bool)dr["FIRSTMINUTEFREE_HZ"])) 
							{
								additionalfees = true;
							}
						}
						else 
						{
							if (!((bool)dr["FIRSTMINUTEFREE"])) 
							{
								additionalfees = true;
							}		
						}
						if (additionalfees)
						{
							lblAdditionalFees.Text = "(" + this.txtUndefined + ")"  ;
						}
					}
					
				}
			}
		}

		#endregion

		/// <summary>
		/// Edits are stored before the main form opens the additional-fees form for the same
		/// direction.
		/// </summary>
		private void clklblAdditionalFees_Click(object sender, System.EventArgs e)
		{
			this.StoreValues();
			FrmTalleNorMain parent = (FrmTalleNorMain)this.ParentForm;
			if (this.Direction == LogDirectionType.directionIn)
			{
				parent.openFrmIncomingAddFees();
			}
			else
			{
				parent.openFrmOutgoingAddFees();
			}
		}
	}
}
