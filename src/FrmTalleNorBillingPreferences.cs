/*
 * Edits the billing fields of the current rate profile: monthly fee, minimum turnover, the day the
 * billing period starts, and the currency symbol. The profile row comes from
 * DbConn.CurrentProfilesDT, located through AppSettings.CurrentProfileID by SelectedRow and
 * CurrentDataRow. FillValues copies the row into the controls with vbp set, so the currency
 * handlers stay quiet. The Done item runs StoreValues, which passes an edited clone of the row to
 * UpdateRow, updates AppSettings and marks the profile dirty when billing figures change. The
 * currency handlers keep both amount labels showing the chosen symbol and force a new layout.
 */
using System;
using System.Data;
using System.Drawing;
using System.Resources;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Status;
using System.Windows.Forms;

namespace tallenor
{
	public class FrmTalleNorBillingPreferences: TalleNorSubForm
	{
		public override string HelpText {
			get { return ResourcesUI.GetResourceString("FrmBillingPreferences.Help"); }
		}

		private AutoSizeLabel lblMonthlyFee;
		private TalleNorTextBox tboMonthlyFee;
		private AutoSizeLabel lblMonthlyFeeCurrency;
		private AutoSizeLabel lblMinimumTurnover;
		private TalleNorTextBox tboMinimumTurnover;
		private AutoSizeLabel lblMinimumTurnoverCurrency;
		private AutoSizeLabel lblBillingDate;
		private TalleNorTextBox tboBillingDate;
		private AutoSizeLabel lblDayOfMonth;
		/// <summary>
		/// A separate container for the currency controls, so its four radio buttons form their own
		/// mutually exclusive group.
		/// </summary>
		private Panel pnlCurrency;
		private AutoSizeLabel lblCurrency;
		private AutoSizeRadioButton rdoCurrencyDollar;
		private AutoSizeRadioButton rdoCurrencyPound;
		private AutoSizeRadioButton rdoCurrencyEuro;
		private AutoSizeRadioButton rdoCurrencyOther;
		private TalleNorTextBox tboCurrencyOther;

		/// <summary>
		/// True while code sets control values, in FillValues or inside a currency handler, so the
		/// handlers ignore the CheckedChanged and TextChanged events those writes raise.
		/// </summary>
		private bool vbp = false;
		private bool initDone = false;

		/// <summary>
		/// Panel inner size at the last layout; the currency handlers reset lastContWidth to 0 so
		/// that doResize lays out again after label text changes.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;

		private MenuItem menuItemDone;

		/// <summary>
		/// Adds a single Done item after the base items; Done saves before closing, and this form
		/// adds no cancel item.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			// first add the parents Menu Item
			base.SetMenu(men);

			// then add this forms Menu Items
			menuItemDone = new MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.menuDone");
			menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

			men.MenuItems.Add(menuItemDone);
		}

		/// <summary>
		/// Validators are attached only after the text boxes exist: decimals for fee and turnover,
		/// unsigned whole numbers for the billing day. Values are reloaded from the profile row on
		/// every call.
		/// </summary>
		public override void InitializeContent()
		{
			if (! initDone)
			{
				initDone = true;
				InitializeComponentS();
				tboMonthlyFee.Validator = new FloatValidator();
				tboMinimumTurnover.Validator = new FloatValidator();
				tboBillingDate.Validator = new UintValidator();
				pnlContent.CollectControls();
				doResize();
			}
			doResize();
			FillValues();
		}

		public FrmTalleNorBillingPreferences() : base()
		{
			this.doClose = true;
			this.Bullet = globals.BulletRatePlan;
			this.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.Head");
		}


		public FrmTalleNorBillingPreferences(TalleNorForm parent) : this()
		{
			ParentForm = parent;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Fetched from DbConn on each access rather than kept in a field.
		/// </summary>
		TalleNorProfileDT CurrentDataTable {
			get {
				return DbConn.CurrentProfilesDT;
			}
		}
		/// <summary>
		/// The getter points the table at the current profile by assigning CurrentID, then reads
		/// back the resulting CurrentRow; it returns -1 when no table is loaded. The setter ignores
		/// negative values, so -1 never moves the table's position.
		/// </summary>
		int SelectedRow {
			get {
				if (CurrentDataTable != null) {
					CurrentDataTable.CurrentID = AppSettings.CurrentProfileID;
					return CurrentDataTable.CurrentRow;
				}
				return -1;
			}
			set {
				if (value >= 0) {
					CurrentDataTable.CurrentRow = value;
				}
			}
		}
		/// <summary>
		/// Indexes the table's DefaultView with SelectedRow; returns null when there is no table or
		/// no selected row, and then FillValues and StoreValues do nothing.
		/// </summary>
		DataRowView CurrentDataRow {
			get {
				DataRowView r = null;
				if (CurrentDataTable != null) {
					int row = SelectedRow;
					if (row >= 0) {
						r = CurrentDataTable.DefaultView[row];
					}
				}
				return r;
			}
		}

		/// <summary>
		/// The (uint) unboxing requires these columns to hold uint values, otherwise it throws
		/// InvalidCastException. The other-currency box is cleared first, so a known symbol leaves
		/// it empty; any symbol other than $, £ or € checks rdoCurrencyOther and is shown in the
		/// box.
		/// </summary>
		private void FillValues()
		{
			vbp = true;
			DataRowView R = CurrentDataRow;
			if (R != null) {
				tboMonthlyFee.Text = ValueFormatter.CostFormatTariff((uint) R["MONTHLYFEE"]);
				tboMinimumTurnover.Text = ValueFormatter.CostFormatTariff((uint) R["MINTURNOVER"]);
				tboBillingDate.Text = "" + ((uint) R["BILLINGPERIODSTART"]);
				string currency = (string) R["CURRENCY"];
				tboCurrencyOther.Text = "";
				switch (currency) {
					case "$":
					rdoCurrencyDollar.Checked = true;
					break;
					case "£":
					rdoCurrencyPound.Checked = true;
					break;
					case "€":
					rdoCurrencyEuro.Checked = true;
					break;
					default:
					rdoCurrencyOther.Checked = true;
					tboCurrencyOther.Text = currency;
					break;
				}
				// Both labels take the stored symbol here because vbp suppresses the radio
				// handlers that would otherwise set them.
				lblMonthlyFeeCurrency.Text = currency;
				lblMinimumTurnoverCurrency.Text = currency;
			}
			vbp = false;
		}

		/// <summary>
		/// Edits a cloned row rather than R, so UpdateRow receives the new values while R still
		/// holds the old ones for the comparison that follows.
		/// </summary>
		private void StoreValues()
		{
			DataRowView R  = CurrentDataRow;
			if (R != null){
				///	
				/// Get a copy of the profiles current values	
				///	
				DataRow crow = CurrentDataTable.CloneRow(R.Row);
				if (crow != null) {
					crow["NEWRECORD"] = false;
					crow["MONTHLYFEE"] = ValueFormatter.CostFormatTariffToValue(tboMonthlyFee.Text);
					crow["MINTURNOVER"] = ValueFormatter.CostFormatTariffToValue(tboMinimumTurnover.Text);
					uint i = ValueFormatter.ParseStringToUint(tboBillingDate.Text);
					// Keeps the start day between 1 and 28. Because i is unsigned, the first test
					// catches only 0: an entry of 0 becomes 1 and 31 becomes 28.
					if (i <= 0) {
						i = 1;
					}
					if (i > 28) {
						i = 28;
					}
					crow["BILLINGPERIODSTART"] = i;
					AppSettings.CurrentProfileBillingPeriodStart = i;
					// Dollar is the default when no radio is checked; otherwise the checked
					// radio's symbol replaces it.
					string curr = "$";
					if (rdoCurrencyPound.Checked) {
						curr = "£";
					}

					if (rdoCurrencyEuro.Checked) {
						curr = "€";
					}

					if (rdoCurrencyOther.Checked) {
						curr = tboCurrencyOther.Text;
					}
					crow["CURRENCY"] = curr;
					// AppSettings receives the start day and symbol before UpdateRow runs,
					// whatever it returns.
					AppSettings.CurrencySymbol = curr;

					///	
					///if the profile wasn't a new record,	
					///check if there is a change and set the AppSettings.CurrentProfileDirtyFlag accordingly	
					///	
					if (CurrentDataTable.UpdateRow(crow)) {
						// These comparisons must run before R is overwritten below, or old and new
						// values would always match. Only a new record or a changed fee, turnover
						// or start day sets the dirty flag; a currency change alone does not.
						bool dirtyflag = false;
						bool clearmanualflags = false;
						if ((bool) R["NEWRECORD"]) {
							dirtyflag = true;
						}
						if ((uint) R["MONTHLYFEE"] != (uint) crow["MONTHLYFEE"]) {
							dirtyflag = true;
						}
						if ((uint) R["MINTURNOVER"] != (uint) crow["MINTURNOVER"]) {
							dirtyflag = true;
						}
						if ((uint) R["BILLINGPERIODSTART"] != (uint) crow["BILLINGPERIODSTART"]) {
							dirtyflag = true;
							// A changed start day also clears the manually entered flags in the
							// rollover table further down.
							clearmanualflags = true;
						}
						if (dirtyflag) {
							AppSettings.CurrentProfileDirtyFlag = true;
						}
						// Copies the accepted values into the original row that CurrentDataRow
						// returns, so later reads see them.
						R["NEWRECORD"] = false;
						R["MONTHLYFEE"] = (uint) crow["MONTHLYFEE"];
						R["MINTURNOVER"] = (uint) crow["MINTURNOVER"];
						R["BILLINGPERIODSTART"] = (uint) crow["BILLINGPERIODSTART"];
						R["CURRENCY"] = (string) crow["CURRENCY"];
						if (clearmanualflags) {
							// The rollover table is read again before its manual flags are
							// cleared.
							DbConn.readCurrentRolloverDT();
							DbConn.CurrentRolloverDT.ClearAllManualenteredFlags();
						}
					}
				}
			}
		}

		/// <summary>
		/// Controls are attached by setting Parent. The currency controls go into pnlCurrency, so
		/// their Bounds are relative to that panel, while pnlCurrency's own Bounds are relative to
		/// pnlContent.
		/// </summary>
		private void InitializeComponentS()
		{
			this.lblBillingDate = new AutoSizeLabel();
			this.lblMinimumTurnover = new AutoSizeLabel();
			this.lblMinimumTurnoverCurrency = new AutoSizeLabel();
			this.lblMonthlyFeeCurrency = new AutoSizeLabel();
			this.lblMonthlyFee = new AutoSizeLabel();
			this.pnlCurrency = new Panel();
			this.rdoCurrencyPound = new AutoSizeRadioButton();
			this.rdoCurrencyDollar = new AutoSizeRadioButton();
			this.lblCurrency = new AutoSizeLabel();
			this.tboBillingDate = new TalleNorTextBox();
			this.tboMinimumTurnover = new TalleNorTextBox();
			this.tboMonthlyFee = new TalleNorTextBox();
			this.lblDayOfMonth = new AutoSizeLabel();
			this.rdoCurrencyOther = new AutoSizeRadioButton();
			this.rdoCurrencyEuro = new AutoSizeRadioButton();
			this.tboCurrencyOther = new TalleNorTextBox();
			//
			// Add all components to the appropriate panels
			//
			this.tboCurrencyOther.Parent = this.pnlCurrency;
			this.rdoCurrencyOther.Parent = this.pnlCurrency;
			this.rdoCurrencyEuro.Parent = this.pnlCurrency;
			this.rdoCurrencyPound.Parent = this.pnlCurrency;
			this.rdoCurrencyDollar.Parent = this.pnlCurrency;
			this.lblCurrency.Parent = this.pnlCurrency;
			this.pnlCurrency.Parent = this.pnlContent;
			this.tboBillingDate.Parent = this.pnlContent;
			this.lblDayOfMonth.Parent = this.pnlContent;
			this.lblBillingDate.Parent = this.pnlContent;
			this.tboMinimumTurnover.Parent = this.pnlContent;
			this.lblMinimumTurnoverCurrency.Parent = this.pnlContent;
			this.lblMinimumTurnover.Parent = this.pnlContent;
			this.tboMonthlyFee.Parent = this.pnlContent;
			this.lblMonthlyFeeCurrency.Parent = this.pnlContent;
			this.lblMonthlyFee.Parent = this.pnlContent;
			// 
			// pnlCurrency
			// 
			this.pnlCurrency.Bounds = new Rectangle(3, 74, 200, 38);
			// 
			// tboCurrencyOther
			// 
			this.tboCurrencyOther.Bounds = new Rectangle(167, 18, 30, 20);
			this.tboCurrencyOther.TextChanged += new System.EventHandler(this.tboCurrencyOther_TextChanged);
			// 
			// rdoCurrencyOther
			// 
			this.rdoCurrencyOther.Bounds = new Rectangle(102, 20, 58, 18);
			this.rdoCurrencyOther.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.rdoCurrencyOther") + ":";
			this.rdoCurrencyOther.CheckedChanged += new System.EventHandler(this.rdoCurrencyOther_CheckedChanged);
			// 
			// rdoCurrencyEuro
			// 
			this.rdoCurrencyEuro.Bounds = new Rectangle(63, 20, 30, 18);
			this.rdoCurrencyEuro.Text = "€";
			this.rdoCurrencyEuro.CheckedChanged += new System.EventHandler(this.rdoCurrencyEuro_CheckedChanged);
			// 
			// rdoCurrencyPound
			// 
			this.rdoCurrencyPound.Bounds = new Rectangle(102, 0, 30, 18);
			this.rdoCurrencyPound.Text = "£";
			this.rdoCurrencyPound.CheckedChanged += new System.EventHandler(this.rdoCurrencyPound_CheckedChanged);
			// 
			// rdoCurrencyDollar
			// 
			this.rdoCurrencyDollar.Bounds = new Rectangle(63, 0, 30, 18);
			this.rdoCurrencyDollar.Text = "$";
			this.rdoCurrencyDollar.CheckedChanged += new System.EventHandler(this.rdoCurrencyDollar_CheckedChanged);
			// 
			// lblCurrency
			// 
			this.lblCurrency.Bounds = new Rectangle(0, 1, 62, 18);
			this.lblCurrency.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.lblCurrency");
			// 
			// tboBillingDate
			// 
			this.tboBillingDate.Bounds = new Rectangle(97, 50, 27, 20);
			// 
			// lblDayOfMonth
			// 
			this.lblDayOfMonth.Bounds = new Rectangle(127, 53, 79, 18);
			this.lblDayOfMonth.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.lblDayOfMonth");
			// 
			// lblBillingDate
			// 
			this.lblBillingDate.Bounds = new Rectangle(3, 53, 75, 18);
			this.lblBillingDate.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.lblBillingDate");
			// 
			// tboMinimumTurnover
			// 
			this.tboMinimumTurnover.Bounds = new Rectangle(117, 28, 72, 20);
			// 
			// lblMinimumTurnoverCurrency
			// 
			this.lblMinimumTurnoverCurrency.Bounds = new Rectangle(191, 31, 29, 18);
			// Starting text only; FillValues replaces it with the profile's symbol when a row is
			// available.
			this.lblMinimumTurnoverCurrency.Text = AppSettings.CurrencySymbol;
			// 
			// lblMinimumTurnover
			// 
			this.lblMinimumTurnover.Bounds = new Rectangle(3, 31, 108, 18);
			this.lblMinimumTurnover.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.lblMinimumTurnover");
			// 
			// tboMonthlyFee
			// 
			this.tboMonthlyFee.Bounds = new Rectangle(117, 6, 72, 20);
			// 
			// lblMonthlyFeeCurrency
			// 
			this.lblMonthlyFeeCurrency.Bounds = new Rectangle(191, 9, 29, 18);
			this.lblMonthlyFeeCurrency.Text   = AppSettings.CurrencySymbol;
			// 
			// lblMonthlyFee
			// 
			this.lblMonthlyFee.Bounds = new Rectangle(3, 9, 92, 18);
			this.lblMonthlyFee.Text = ResourcesUI.GetResourceString("FrmBillingPreferences.lblMonthlyFee");
		}

		/// <summary>
		/// Does nothing until the controls exist, with pnlCurrency as the marker. It lays out
		/// pnlContent only when the inner size changed or when a handler has reset lastContWidth to
		/// 0.
		/// </summary>
		private void doResize()
		{
			if ((this.pnlContent != null) && (this.pnlCurrency != null)) {
				int w = this.pnlContent.InnerWidth;
				int h = this.pnlContent.InnerHeight;
				
				if ((w != lastContWidth) || (h != lastContHeight)){
					this.pnlContent.doResize();
					lastContWidth = w;
					lastContHeight = h;
				}
			}
		}
		//******************************************************
		//
		// Event Handlers
		//
		//******************************************************
			
		protected override void OnPnlContentResize(System.EventArgs e)
		{
			doResize();
		}

		/// <summary>
		/// Closing is handled by the main form; the cast throws InvalidCastException if ParentForm
		/// is not an FrmTalleNorMain.
		/// </summary>
		private void CloseMe()
		{
			FrmTalleNorMain tP = (FrmTalleNorMain)this.ParentForm;
			tP.closeFrmBillingPreferences();
		}

		/// <summary>
		/// If there is no current row, StoreValues does nothing and the form still closes.
		/// </summary>
		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			StoreValues();
			CloseMe();
		}

		/// <summary>
		/// Sets both labels to the dollar sign, sets AppSettings.RefreshStatusDisplay, and clears
		/// lastContWidth so doResize lays out again for the new label widths; vbp blocks re-entry
		/// from events raised meanwhile.
		/// </summary>
		private void rdoCurrencyDollar_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!vbp) {
				vbp = true;
				lblMonthlyFeeCurrency.Text = "$";
				lblMinimumTurnoverCurrency.Text = "$";
				AppSettings.RefreshStatusDisplay = true;
				lastContWidth = 0;
				doResize();
				vbp = false;
			}
		}

		/// <summary>
		/// Same steps as the dollar handler, with the pound sign.
		/// </summary>
		private void rdoCurrencyPound_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!vbp) {
				vbp = true;
				lblMonthlyFeeCurrency.Text = "£";
				lblMinimumTurnoverCurrency.Text = "£";
				AppSettings.RefreshStatusDisplay = true;
				lastContWidth = 0;
				doResize();
				vbp = false;
			}
		}

		/// <summary>
		/// Same steps as the dollar handler, with the euro sign.
		/// </summary>
		private void rdoCurrencyEuro_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!vbp) {
				vbp = true;
				lblMonthlyFeeCurrency.Text = "€";
				lblMinimumTurnoverCurrency.Text = "€";
				AppSettings.RefreshStatusDisplay = true;
				lastContWidth = 0;
				doResize();
				vbp = false;
			}
		}

		/// <summary>
		/// Same steps, but the labels take the other-currency box's text, which may be empty.
		/// </summary>
		private void rdoCurrencyOther_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!vbp) {
				vbp = true;
				lblMonthlyFeeCurrency.Text = tboCurrencyOther.Text;
				lblMinimumTurnoverCurrency.Text = tboCurrencyOther.Text;
				AppSettings.RefreshStatusDisplay = true;
				lastContWidth = 0;
				doResize();
				vbp = false;
			}
		}

		/// <summary>
		/// Typing selects the Other radio. Because vbp is already set, that Checked change does not
		/// run rdoCurrencyOther_CheckedChanged, so this handler updates both labels itself.
		/// </summary>
		private void tboCurrencyOther_TextChanged(object sender, System.EventArgs e)
		{
			if (!vbp) {
				vbp = true;
				rdoCurrencyOther.Checked = true;
				lblMonthlyFeeCurrency.Text = tboCurrencyOther.Text;
				lblMinimumTurnoverCurrency.Text = tboCurrencyOther.Text;
				lastContWidth = 0;
				doResize();
				vbp = false;
			}
		}

		//***************************************************
		//
		// Class CurrencyDecimalPlaces
		//
		//***************************************************
		private class CurrencyDecimalPlaces
		{
			private int m_Places = 0;

			public CurrencyDecimalPlaces()
			{
			}

			public CurrencyDecimalPlaces(int places)
			{
				Places = places;
			}

			/// <summary>
			/// Returns the place count as text; for example, Places 2 gives "2".
			/// </summary>
			public override string ToString()
			{
				return Name;
			}
			
			public string Name {
				get {return "" + Places;}
			}
			public int Places {
				get {return m_Places;}
				set {m_Places = value;}
			}
		}
	}
}
