/*
 * Shows one call-log record (a voice call, SMS or data connection) in a dialog-style subform. The
 * user can step through the shared call-log table, change the destination, toggle the home-zone
 * flag or delete the record. InitializeContent builds the controls on first use and then calls
 * FillValues, which reads the row the table points at, picks the title, icon and visible field
 * group for the record type, and formats the values. The up/down buttons and arrow keys move the
 * table's CurrentRow and refill the form; edits go back through CloneRow and UpdateRow and mark
 * the profile dirty when a stored value changes. The vbp flag is raised while the code itself
 * fills the combo box or row, so the change handlers ignore those updates.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace tallenor {
public partial class FrmTalleNorCallDetails : tallenor.TalleNorSubForm {
  /// <summary>
  /// Type of the record last shown. FillValues sets it from the TYPE column and HelpText picks its
  /// text from it, so before any row is shown the voice help applies.
  /// </summary>
  private uint CurrentCallType = (uint)LogRecordType.logRecordVoice;
  /// <summary>
  /// Localized titles for the form header. SetLanguage loads them and FillValues assigns them to
  /// Text, so they stay empty until SetLanguage has run.
  /// </summary>
  private String txtVoiceCallMissed = "";
  private String txtVoiceCallIncoming = "";
  private String txtVoiceCallOutgoing = "";
  private String txtSmsIncoming = "";
  private String txtSmsOutgoing = "";
  private String txtDataConnection = "";
  
  
  /// <summary>
  /// Words joined into the value labels: txtReal and txtCharged tag the two lines of duration,
  /// parts and bytes, txtPCS is the SMS unit, and the rest build the byte and roaming lines.
  /// </summary>
  private String txtReal = "";
  private String txtCharged = "";
  private String txtPCS = "";
  private String txtIn = "";
  private String txtOut = "";
  private String txtYes = "";
  private String txtNo = "";
  private String txtNetID = "";
  
  /// <summary>
  /// Raised while the code itself changes the destination combo, the checkbox or the row.
  /// cbobxDestination_SelectedIndexChanged and chkbxHomeZone_CheckStateChanged then skip the change
  /// and react only to the user.
  /// </summary>
  private bool vbp = false;
  /// <summary>
  /// Guards the one-time control creation in InitializeContent; the control fields below stay null
  /// until that has happened.
  /// </summary>
  private bool initDone = false;
  
  
  /// <summary>
  /// Inner size of the panel at the last layout pass. doResize lays out again only when the size
  /// differs, and FillValues sets the width to 0 to force a pass.
  /// </summary>
  private int lastContWidth = 0;
  private int lastContHeight = 0;
  private System.Windows.Forms.PictureBox icoDirection;
  private tallenor.AutoSizeLabel lblDestination;
  private System.Windows.Forms.ComboBox cbobxDestination;
  private tallenor.AutoSizeLabel lblConnection;
  private tallenor.AutoSizeLabel lblConnectionValue;
  /// <summary>
  /// Kept hidden. A data record's connection is shown through lblConnectionValue, and this list
  /// serves setCbobxConnection as the source of the connection name.
  /// </summary>
  private System.Windows.Forms.ComboBox cbobxConnection;
  private tallenor.AutoSizeLabel lblSpecialRate;
  private System.Windows.Forms.CheckBox chkbxHomeZone;
  private System.Windows.Forms.Panel divider1;
  private tallenor.AutoSizeLabel lblDate;
  private tallenor.AutoSizeLabel lblDateValue;
  private tallenor.AutoSizeLabel lblDuration;
  private tallenor.AutoSizeLabel lblDurationRealValue;
  private tallenor.AutoSizeLabel lblDurationChargedValue;
  private tallenor.AutoSizeLabel lblParts;
  private tallenor.AutoSizeLabel lblPartsRealValue;
  private tallenor.AutoSizeLabel lblPartsChargedValue;
  private tallenor.AutoSizeLabel lblBytes;
  private tallenor.AutoSizeLabel lblDataDurationValue;
  private tallenor.AutoSizeLabel lblBytesInOutValue;
  private tallenor.AutoSizeLabel lblBytesRealValue;
  private tallenor.AutoSizeLabel lblBytesChargedValue;
  private tallenor.AutoSizeLabel lblToFrom;
  private tallenor.AutoSizeLabel lblToFromNameValue;
  private tallenor.AutoSizeLabel lblToFromNumberValue;
  private tallenor.AutoSizeLabel lblRoamingValue;
  private tallenor.AutoSizeLabel lblRoaming;
  private System.Windows.Forms.Panel divider2;
  private tallenor.AutoSizeLabel lblCost;
  private tallenor.AutoSizeLabel lblCostValue;
  private tallenor.TalleNorButton btnDown;
  private tallenor.TalleNorButton btnUp;
  
  private System.Windows.Forms.MenuItem menuItemDone;
  private System.Windows.Forms.MenuItem menuItemMenu;
  private System.Windows.Forms.MenuItem menuItemDeleteCall;
  /// <summary>
  /// Help Text
  /// </summary>
  public override string HelpText {
    // The help follows the type of the record on display, so it changes as the user steps between
    // voice, SMS and data rows; any other type gives an empty string.
    get {
      string helpText = "";
      switch (CurrentCallType) {
        case (uint)LogRecordType.logRecordVoice: 
          helpText = ResourcesUI.GetResourceString("FrmCallDetails.HelpVoice");        
          break;
        case (uint)LogRecordType.logRecordSms: 
          helpText = ResourcesUI.GetResourceString("FrmCallDetails.HelpSMS"); 
          break;
        case (uint)LogRecordType.logRecordData: 
          helpText = ResourcesUI.GetResourceString("FrmCallDetails.HelpData");
        break;
        default:
          helpText = ""; 
          break;
      }
      return helpText; 
    }
  }
  
  /**
   *   Constructor
   */
  public FrmTalleNorCallDetails() {
    // Sets base-form flags. The header text set here is replaced by the record title in FillValues
    // and restored by CloseMe.
    this.doClose = false;
    this.isDialogStyle = true;
    Text = ResourcesUI.GetResourceString("FrmCallDetails.Head");
   }

  public FrmTalleNorCallDetails(TalleNorForm parent) : this() {
    // CloseMe later casts this parent to FrmTalleNorMain, so the parent passed here must be of
    // that type.
    ParentForm = parent;		
    }
  protected override void Dispose(bool disposing) {        
     base.Dispose(disposing);
  }

  // interface
  public override void SetMenu(MainMenu men) {
    // Builds two entries on the main bar: Done, which closes the form, and Menu, which opens a
    // submenu holding Delete call.
    base.SetMenu(men);
    menuItemDone = new MenuItem();
    menuItemDone.Text = ResourcesUI.GetResourceString("FrmCallDetails.menuDone");
    menuItemDone.Click +=new EventHandler(menuItemDone_Click);
    // 
    // menuItemMenu
    // 
    menuItemMenu = new MenuItem();
    menuItemMenu.Text = ResourcesUI.GetResourceString("FrmCallDetails.menuMenu");
    menuItemMenu.Click +=new EventHandler(menuItemMenu_Click);
    
    menuItemDeleteCall = new System.Windows.Forms.MenuItem();
    
    menuItemDeleteCall.Text = ResourcesUI.GetResourceString("FrmCallDetails.menuDeletecall");
    menuItemDeleteCall.Click += new System.EventHandler(this.menuItemDeleteCall_Click);

    menuItemMenu.MenuItems.Add (this.menuItemDeleteCall);

    
    // 
    // men
    // 
    men.MenuItems.Add(menuItemDone);
    men.MenuItems.Add(menuItemMenu);	  		  	  
    }
  
  /// <summary>
  /// Do all necessary language settings
  /// </summary>

  public override void SetLanguage() {
    // All lookups share one try block. If one throws, it and the strings after it keep their
    // previous values, which are empty on the first run.
    base.SetLanguage();
      try {
        txtVoiceCallMissed = ResourcesUI.GetResourceString("FrmCallDetails.txtVoiceCallMissed");
        txtVoiceCallIncoming = ResourcesUI.GetResourceString("FrmCallDetails.txtVoiceCallIncoming");
        txtVoiceCallOutgoing = ResourcesUI.GetResourceString("FrmCallDetails.txtVoiceCallOutgoing");
        txtSmsIncoming = ResourcesUI.GetResourceString("FrmCallDetails.txtSmsIncoming");
        txtSmsOutgoing = ResourcesUI.GetResourceString("FrmCallDetails.txtSmsOutgoing");
        txtDataConnection = ResourcesUI.GetResourceString("FrmCallDetails.txtDataConnection");
        
        txtReal = ResourcesUI.GetResourceString("FrmCallDetails.txtReal");
        txtCharged = ResourcesUI.GetResourceString("FrmCallDetails.txtCharged");
        txtPCS = ResourcesUI.GetResourceString("FrmCallDetails.txtPCS");
        txtIn = ResourcesUI.GetResourceString("FrmCallDetails.txtIn");
        txtOut = ResourcesUI.GetResourceString("FrmCallDetails.txtOut");
        txtYes = ResourcesUI.GetResourceString("FrmCallDetails.txtYes");
        txtNo = ResourcesUI.GetResourceString("FrmCallDetails.txtNo");
        txtNetID = ResourcesUI.GetResourceString("FrmCallDetails.txtNetID");
      } catch {
      }
    }

  /// <summary>
  /// form should initiate every time.
  /// </summary>
  public override void InitializeContent() {
    // Controls are created only once. setControlColors and CollectControls act on the controls
    // InitializeComponentS has just made, and SetLanguage must run before FillValues because
    // FillValues builds its texts from the loaded strings.
    if (!initDone) {
      initDone = true;
      InitializeComponentS ();
      this.SetLanguage();
      setControlColors();
      this.pnlContent.CollectControls();
      doResize();
      }
    // Every call, including later reopenings, rechecks the layout and reloads the row the table
    // currently points at, so the form always shows the current selection.
    doResize();
    FillValues();
    }

  // private methods
  
  private void readDestinations(UInt32 LocationID, LogDirectionType dir) {
    // The flag covers the refill so the combo's SelectedIndexChanged handler does not take the new
    // items as a user choice.
    vbp = true;
      // read destinations belongs to current location
      TalleNorDestinationLI.FillDestinationComboBox(this.cbobxDestination, LocationID, dir);
    // This clears the flag even when the caller had raised it, which is why FillValues raises it
    // again right after this call.
    vbp = false;
    }
  
  /// <summary>
  /// The call-log table belongs to DbConn and is shared with the rest of the application. Its
  /// CurrentRow is the selection this form reads and moves.
  /// </summary>
  private TalleNorCallLogDT CurrentDataTable {
  get {
    return DbConn.CurrentCallLogDT;
    }
  }
  private int  RowCount {
    get {
      if (CurrentDataTable != null) {
        // Counts the rows of DefaultView, the same view that SelectedRow and CurrentDataRow index,
        // not the rows of the raw table.
        return CurrentDataTable.DefaultView.Count;
      }
      return 0;
    }
  }
  /// <summary>
  /// An index into DefaultView; it reads -1 when there is no table.
  /// </summary>
  private int SelectedRow{
    get {
      if (CurrentDataTable != null) {
        return CurrentDataTable.CurrentRow;
        }
      return -1;
      }
    set {
      // Only negative values are dropped, so stepping up from row 0 leaves the selection as it is.
      // The upper end is kept by checkUpDownBtnEnabled, which disables Down on the last row.
      if (value >= 0) {
        CurrentDataTable.CurrentRow = value;
        }
      }
    }
  /// <summary>
  /// Returns null when there is no table or CurrentRow is below 0. FillValues treats null as an
  /// empty form.
  /// </summary>
  private DataRowView CurrentDataRow {
  get {
    DataRowView dr = null;
    if (CurrentDataTable != null) {
      int sr = SelectedRow;
      if (sr >= 0) {
        dr = CurrentDataTable.DefaultView[sr];
      }
    }
	return dr;
    }
  }

  /// <summary>
  /// The voice, SMS and data value labels share the same panel rows (y 70 and 89), so SetFields
  /// shows one group and hides the others. Hiding a group also blanks its values, so no text from
  /// an earlier record shows through later.
  /// </summary>
  private void SetVoiceFields(bool vis) {
  lblDuration.Visible = vis;
  lblDurationRealValue.Visible = vis;
  lblDurationChargedValue.Visible = vis;
  if (vis == false) {
    lblDurationRealValue.Text = "";
    lblDurationChargedValue.Text = "";
    }
  }

  private void SetSmsFields(bool vis) {
    lblParts.Visible = vis;
    lblPartsRealValue.Visible = vis;
    lblPartsChargedValue.Visible = vis;
    if (vis == false) {
      lblPartsRealValue.Text = "";
      lblPartsChargedValue.Text = "";
      }
    }
  
  /// <summary>
  /// Destination, home-zone and To/From controls serve both voice and SMS. The home-zone pair
  /// appears only when vis and showHomeZone are both true; otherwise it is hidden whatever vis
  /// says.
  /// </summary>
  private void SetVoiceAndSmsFields(bool vis, bool showHomeZone) {
    lblDestination.Visible = vis;
    cbobxDestination.Visible = vis;
    if (showHomeZone) {
      lblSpecialRate.Visible = vis;
      chkbxHomeZone.Visible = vis;
      } else {
        lblSpecialRate.Visible = false;
        chkbxHomeZone.Visible = false; 
        }
    lblToFrom.Visible = vis;
    lblToFromNameValue.Visible = vis;
    lblToFromNumberValue.Visible = vis;
    if (vis == false) {
      lblToFromNameValue.Text = "";
      lblToFromNumberValue.Text = "";
      }
    }
  
  /// <summary>
  /// The connection label sits where the destination combo sits (x 108, y 3 to 6), and the byte
  /// labels overlap the duration and parts rows.
  /// </summary>
  private void SetDataFields(bool vis) {
    lblConnection.Visible = vis;
    lblConnectionValue.Visible = vis;
    lblBytes.Visible = vis;
    lblDataDurationValue.Visible = vis;
    lblBytesInOutValue.Visible = vis;
    lblBytesRealValue.Visible = vis;
    lblBytesChargedValue.Visible = vis;
    if (vis == false) {
      lblConnectionValue.Text = "";
      lblDataDurationValue.Text = "";
      lblBytesInOutValue.Text = "";
      lblBytesRealValue.Text = "";
      lblBytesChargedValue.Text = "";
      }
    }
  
  /// <summary>
  /// Each branch shows its own group and hides the others. A type outside the three cases changes
  /// no visibility. showHomeZone matters only for voice and SMS, since the data branch hides the
  /// whole shared group.
  /// </summary>
  private void SetFields(uint typ, bool showHomeZone) {
    switch (typ) {
    case (uint)LogRecordType.logRecordVoice:
      SetVoiceFields(true);
      SetVoiceAndSmsFields(true, showHomeZone);
      SetSmsFields(false);
      SetDataFields(false);
    break;
    case (uint)LogRecordType.logRecordSms:
      SetSmsFields(true);
      SetVoiceAndSmsFields(true, showHomeZone);
      SetVoiceFields(false);
      SetDataFields(false);
    break;
    case (uint)LogRecordType.logRecordData:
      SetDataFields(true);
      SetVoiceFields(false);
      SetSmsFields(false);
      SetVoiceAndSmsFields(false, showHomeZone);
    break;
    }
  
  }
  private void FillCostValue(DataRowView drv) {
    // The cost is shown when the row is calculated, or whenever the profile's dirty flag is set.
    // Otherwise a placeholder is built from the decimal separator: '-.--' with a period, '-,--'
    // with a comma.
    if (AppSettings.CurrentProfileDirtyFlag == true || (bool)drv["ISCALCULATED"] == true) {
      // the current entry is calculated
      UInt32 cost = (UInt32)drv["COST"];
      lblCostValue.Text = AppSettings.CurrencySymbol + " " + ValueFormatter.CostFormatDisplay(cost);
    } else {
      lblCostValue.Text = "-" + ValueFormatter.DecimalSeparator + "--";
      }
    }

  
  /// <summary>
  /// Example with 5 rows (num 4): row 0 disables Up only, row 4 disables Down only, and rows 1 to 3
  /// enable both. With no table, cur and num are both -1, so both buttons are disabled.
  /// </summary>
  private void checkUpDownBtnEnabled() {
    int cur = SelectedRow;
    int num = RowCount - 1;
    if (cur <= 0) btnUp.Enabled = false;
    else btnUp.Enabled = true;
    if (cur >= num) btnDown.Enabled = false;
    else btnDown.Enabled = true;    
    }
  
  /*
   *   Fill all selected values in the form fields
   */
  private void FillValues() {
    // Raised for the whole refill so the combo and checkbox changes below are not taken as user
    // edits. Helper calls inside clear it, so it is raised again after them.
    vbp = true;
    checkUpDownBtnEnabled();
	  DataRowView drv = CurrentDataRow;
    if (drv != null) {
      UInt32 LID;
      bool showHomeZone;
      // MCC and MNC are the mobile country and network codes of the network the record was made
      // on. getLocationInfo maps them to the location ID LID, used for the destination and
      // connection lookups, and to whether that location offers a home zone.
      ushort MCC = (ushort)drv["MCC"];
      ushort MNC = (ushort)drv["MNC"];      
      bool isCalculated = (bool)drv["ISCALCULATED"];
      DbConn.getLocationInfo(MCC, MNC, out LID, out showHomeZone);
      CurrentCallType = (uint)drv["TYPE"];
      // Only voice, SMS and data rows fill the form; for any other type only the button states and
      // layout are refreshed.
      if (CurrentCallType == (uint)LogRecordType.logRecordVoice || CurrentCallType == (uint)LogRecordType.logRecordSms || CurrentCallType == (uint)LogRecordType.logRecordData) {
        UInt32 LogDirection =(UInt32)drv["DIRECTION"];
        switch (CurrentCallType) {
          case (uint)LogRecordType.logRecordVoice:
            // A missed voice call uses the missed title and icon whatever its direction. Other
            // voice calls and all SMS choose by direction, and an unknown direction gives an empty
            // title and no icon.
            if ((bool)drv["MISSED"]) {
		          Text = txtVoiceCallMissed;
		          icoDirection.Image = globals.MissedVoiceIn_big;
              } else {
                switch (LogDirection) {
                  case (uint)LogDirectionType.directionIn:
                    Text = txtVoiceCallIncoming;
            		    icoDirection.Image = globals.NormalVoiceIn_big;
            		  break;
                  case (uint)LogDirectionType.directionOut:
                    Text = txtVoiceCallOutgoing;
    		            icoDirection.Image = globals.NormalVoiceOut_big;
              	  break;
     	            default:
      	            Text = "";
                    icoDirection.Image = null;
           	      break;
                  }
                }
            break;
          case (uint)LogRecordType.logRecordSms:
            switch (LogDirection) {
              case (uint)LogDirectionType.directionIn:
                Text = txtSmsIncoming;
        		icoDirection.Image = globals.SmsIn_big;        		
        		break;
              case (uint)LogDirectionType.directionOut:
                Text = txtSmsOutgoing;
        		icoDirection.Image = globals.SmsOut_big;
            	break;
     	        default:
      	          Text = "";
                  icoDirection.Image = null;
           	    break;
                }
            break;
          case (uint)LogRecordType.logRecordData:
            // Data records get one title and icon for both directions; the bytes in and out are
            // shown together further down.
            Text = txtDataConnection;
            icoDirection.Image = globals.DataInOut_big;
            break;
     	  default:
      	    Text = "";
            icoDirection.Image = null;
           	break;
          }
        // The home-zone controls need both the location's support and the profile's home-zone
        // setting.
        SetFields(CurrentCallType, showHomeZone && AppSettings.CurrentProfileUseHomezone);
        lblDateValue.Text = ValueFormatter.asFullDate((long)drv["DATETIME"]);
        // Both lists are emptied before the type-specific refill, so a list from the previous
        // record cannot remain.
        cbobxDestination.Items.Clear();
        cbobxConnection.Items.Clear();
        
        // Destinations depend on both location and direction, so the list is rebuilt for every
        // voice or SMS record.
        if (CurrentCallType == (uint)LogRecordType.logRecordVoice || CurrentCallType == (uint)LogRecordType.logRecordSms) {
          // read destinations for current Location.
          readDestinations(LID, (LogDirectionType)LogDirection);
          // readDestinations clears the flag when it finishes, so it is raised again before the
          // lookup and selection below.
          vbp = true;
    		  uint destId = 0;
          String number = (String)drv["NUMBER"];
          // The number goes to the native lookup as an unmanaged string. It is freed right after
          // the call, so the pointer must not be kept past it. destId starts at 0 and is passed by
          // reference for the lookup to fill.
          IntPtr numPtr = Memory.StringAlloc(number);
    		  DbConn.tallenor_getDestinationIDByNumber(ref destId, AppSettings.CurrentProfileID, LID, LogDirection, numPtr);
          Memory.StringFree(numPtr);
          // The looked-up destination is written into the view row each time the record is shown,
          // and the combo selection is taken from that stored value. An ID not in the list leaves
          // nothing selected.
          drv["FK_BILLINGBASEID"] = destId;
          setCbobxDestination ((UInt32)drv["FK_BILLINGBASEID"]);
		      chkbxHomeZone.Checked = (bool)drv["HOMEZONE"];
          if (CurrentCallType == (uint)LogRecordType.logRecordVoice) {
            // The real duration is always shown. The charged one needs a calculated row; otherwise
            // a placeholder is built from the system time separator, e.g. '-:--:-- (' + txtCharged
            // + ')' when the separator is ':'.
            lblDurationRealValue.Text = ValueFormatter.DateFormatDurationLong((uint)drv["DURATION"]) + " (" + txtReal + ")";
              if (isCalculated) {
                lblDurationChargedValue.Text = ValueFormatter.DateFormatDurationLong ((uint)drv["DURATIONBILLED"]) + " (" + txtCharged + ")";
              } else { 
                lblDurationChargedValue.Text = "-" + ValueFormatter.SystemTimeSeparator + "--" + ValueFormatter.SystemTimeSeparator + "-- (" + txtCharged + ")";
                }
            }
          if (CurrentCallType == (uint)LogRecordType.logRecordSms) {
            // Parts read as count, two spaces, the unit word and the tag: 3 parts give '3  ' +
            // txtPCS + ' (' + txtReal + ')'. A row that is not calculated shows '-' as the charged
            // count.
            lblPartsRealValue.Text = ""+(uint)drv["PARTS"] + "  " + txtPCS + " (" + txtReal + ")";
              if (isCalculated) {
                lblPartsChargedValue.Text = ""+(uint)drv["PARTSBILLED"] + "  " + txtPCS + " (" + txtCharged + ")";
              } else { 
                lblPartsChargedValue.Text = "-  " + txtPCS + " (" + txtCharged + ")";
                }
            }
          
          // Both columns are cast straight to String, so the row must hold text in WHO and NUMBER.
          lblToFromNameValue.Text = (String)drv["WHO"];
          lblToFromNumberValue.Text = (String)drv["NUMBER"];
          } else if (CurrentCallType == (uint)LogRecordType.logRecordData) {
          // read data connections for current location
          readDataConnections(LID);
          // Raised again before the connection lookup and selection, as in the voice and SMS
          // branch.
          vbp = true;
          uint dataConnectionID = 0;
          // The record's DATACONNECTION value is mapped to a connection ID for this profile and
          // location. As with destinations, the result is stored in FK_BILLINGBASEID and drives
          // the selected entry and the connection label.
          DbConn.tallenor_getDataConnectionIDByType (ref dataConnectionID, AppSettings.CurrentProfileID, LID, (DataConnectionType)(uint)drv["DATACONNECTION"]);
          drv["FK_BILLINGBASEID"] = dataConnectionID;
          setCbobxConnection ((UInt32)drv["FK_BILLINGBASEID"]);
            lblDataDurationValue.Text = ValueFormatter.DateFormatDurationLong((uint)drv["DATADUR"]);
            // Reads as X + ' ' + txtIn + ' / ' + Y + ' ' + txtOut, where X and Y are the
            // ByteFormat results for BYTESIN and BYTESOUT. The charged byte count again needs a
            // calculated row.
            lblBytesInOutValue.Text = ValueFormatter.ByteFormat((uint)drv["BYTESIN"], false) + " " + txtIn + 
                                      " / " +ValueFormatter.ByteFormat((uint)drv["BYTESOUT"], false) + " " + txtOut;
            lblBytesRealValue.Text = ValueFormatter.ByteFormat((uint)drv["BYTES"], false) + " (" + txtReal + ")";
            if (isCalculated) {
              lblBytesChargedValue.Text = ValueFormatter.ByteFormat((uint)drv["BYTESBILLED"], false) + " (" + txtCharged + ")";
              } else {
                lblBytesChargedValue.Text = "- (" + txtCharged + ")";
                }
          }
       // RADIO_ROAMING
	    if ((bool)drv["ROAMING"]) {
          // The network ID is shown either way: MCC 244 and MNC 5 give txtYes or txtNo followed by
          // ' (' + txtNetID + ' 244-5)'. The numbers are printed without padding.
          lblRoamingValue.Text = txtYes + " (" + txtNetID + " " + MCC +"-"+ MNC + ")";
        } else {
          lblRoamingValue.Text = txtNo + " (" + txtNetID + " " + MCC +"-"+ MNC + ")";
          }
		// The cost is refreshed last, after the stored billing ID has been updated above.
		FillCostValue(drv);
	  }
      } else {
        // No current row: every value, list and selection is cleared and the title and icon are
        // removed. Field visibility stays as it was.
        cbobxDestination.Items.Clear();
        cbobxConnection.Items.Clear();
        Text = "";
        icoDirection.Image = null;
        cbobxDestination.SelectedIndex = -1;
        chkbxHomeZone.Checked = false;
        cbobxConnection.SelectedIndex = -1;
        lblConnectionValue.Text = "";
        lblDateValue.Text = "";
        lblDurationRealValue.Text = "";
        lblDurationChargedValue.Text = "";
        lblPartsRealValue.Text = "";
        lblPartsChargedValue.Text = "";
        lblDataDurationValue.Text = "";
        lblBytesInOutValue.Text = "";
        lblBytesRealValue.Text = "";
        lblBytesChargedValue.Text = "";
        lblToFromNameValue.Text = "";
        lblToFromNumberValue.Text = "";
        lblRoamingValue.Text = "";
        lblCostValue.Text = "";
        }
    // Resetting the cached width makes doResize pass its size check, so the panel is laid out
    // again after the visibility changes.
    vbp = false;
    lastContWidth = 0;
    doResize();
    base.Focus();
    }
  
  /*
   *   Set colors for all buttons & fields 
   */
  private void setControlColors() {
    // Only the destination combo and the home-zone checkbox are recolored here.
    cbobxDestination.ForeColor = globals.ColorAllTypo;   
    chkbxHomeZone.ForeColor = globals.ColorAllTypo;
    }
  
   
   /// <summary>
   /// Creates every value control as a child of pnlContent at a fixed design position. Several
   /// groups share positions: the duration, parts and bytes rows all start at y 70, and the
   /// destination and connection controls sit at y 3 to 6. SetFields therefore keeps only one group
   /// visible.
   /// </summary>
   private void InitializeComponentS() {
            this.btnDown = new tallenor.TalleNorButton();
            this.btnUp = new tallenor.TalleNorButton();
            this.icoDirection = new System.Windows.Forms.PictureBox();
            this.lblCostValue = new tallenor.AutoSizeLabel();
            this.lblCost = new tallenor.AutoSizeLabel();
            this.divider2 = new System.Windows.Forms.Panel();
            this.lblRoamingValue = new tallenor.AutoSizeLabel();
            this.lblRoaming = new tallenor.AutoSizeLabel();
            this.lblToFromNumberValue = new tallenor.AutoSizeLabel();
            this.lblToFromNameValue = new tallenor.AutoSizeLabel();
            this.lblToFrom = new tallenor.AutoSizeLabel();
            this.lblBytesChargedValue = new tallenor.AutoSizeLabel();
            this.lblBytesRealValue = new tallenor.AutoSizeLabel();
            this.lblBytesInOutValue = new tallenor.AutoSizeLabel();
            this.lblDataDurationValue = new tallenor.AutoSizeLabel();
            this.lblBytes = new tallenor.AutoSizeLabel();
            this.lblPartsChargedValue = new tallenor.AutoSizeLabel();
            this.lblPartsRealValue = new tallenor.AutoSizeLabel();
            this.lblParts = new tallenor.AutoSizeLabel();
            this.lblDurationChargedValue = new tallenor.AutoSizeLabel();
            this.lblDurationRealValue = new tallenor.AutoSizeLabel();
            this.lblDuration = new tallenor.AutoSizeLabel();
            this.lblDateValue = new tallenor.AutoSizeLabel();
            this.lblDate = new tallenor.AutoSizeLabel();
            this.divider1 = new System.Windows.Forms.Panel();
            this.cbobxConnection = new System.Windows.Forms.ComboBox();
            this.lblConnectionValue = new tallenor.AutoSizeLabel();
            this.lblConnection = new tallenor.AutoSizeLabel();
            this.cbobxDestination = new System.Windows.Forms.ComboBox();
            this.lblDestination = new tallenor.AutoSizeLabel();
            this.chkbxHomeZone = new System.Windows.Forms.CheckBox();
            this.lblSpecialRate = new tallenor.AutoSizeLabel();
            // 
            // btnDown
            // 
            this.btnDown.BtnState = false;
            this.btnDown.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold);
            // doResize replaces both buttons' Left values on its first pass, pinning them to the
            // panel's right edge.
            this.btnDown.Location = new System.Drawing.Point(170, 180);
            this.btnDown.Parent = this.pnlContent;
            this.btnDown.Size = new System.Drawing.Size(22, 22);
            // Down moves to the next row (higher index) and Up to the previous one; see
            // btnDown_Click and btnUp_Click.
            this.btnDown.Text = "▼";
            this.btnDown.Toogle = false;
            this.btnDown.ToogleAndHold = false;
            this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
            // 
            // btnUp
            // 
            this.btnUp.BtnState = false;
            this.btnUp.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Bold);
            this.btnUp.Location = new System.Drawing.Point(198, 180);
            this.btnUp.Parent = this.pnlContent;
            this.btnUp.Size = new System.Drawing.Size(22, 22);
            this.btnUp.Text = "▲";
            this.btnUp.Toogle = false;
            this.btnUp.ToogleAndHold = false;
            this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
            // 
            // icoDirection
            // 
            this.icoDirection.Location = new System.Drawing.Point(1, 8);
            this.icoDirection.Parent = this.pnlContent;
            this.icoDirection.Size = new System.Drawing.Size(20, 30);
            // 
            // lblCostValue
            // 
            this.lblCostValue.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblCostValue.Location = new System.Drawing.Point(85, 169);
            this.lblCostValue.Parent = this.pnlContent;
            this.lblCostValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblCost
            // 
            this.lblCost.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblCost.Location = new System.Drawing.Point(21, 169);
            this.lblCost.Parent = this.pnlContent;
            this.lblCost.Size = new System.Drawing.Size(66, 19);
            // Caption labels append a colon to the localized text, so the resource strings hold
            // the bare words.
            this.lblCost.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblCost") + ":";
            // 
            // divider2
            // 
            this.divider2.BackColor = globals.ColorDivider;
            this.divider2.Location = new System.Drawing.Point(21, 165);
            this.divider2.Parent = this.pnlContent;
            this.divider2.Size = new System.Drawing.Size(194, 1);
            // 
            // lblRoamingValue
            // 
            this.lblRoamingValue.Location = new System.Drawing.Point(85, 146);
            this.lblRoamingValue.Parent = this.pnlContent;
            this.lblRoamingValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblRoaming
            // 
            this.lblRoaming.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblRoaming.Location = new System.Drawing.Point(21, 146);
            this.lblRoaming.Parent = this.pnlContent;
            this.lblRoaming.Size = new System.Drawing.Size(66, 19);
            this.lblRoaming.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblRoaming") + ":";
            // 
            // lblToFromNumberValue
            // 
            this.lblToFromNumberValue.Location = new System.Drawing.Point(85, 127);
            this.lblToFromNumberValue.Parent = this.pnlContent;
            this.lblToFromNumberValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblToFromNameValue
            // 
            this.lblToFromNameValue.Location = new System.Drawing.Point(85, 108);
            this.lblToFromNameValue.Parent = this.pnlContent;
            this.lblToFromNameValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblToFrom
            // 
            this.lblToFrom.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblToFrom.Location = new System.Drawing.Point(21, 108);
            this.lblToFrom.Parent = this.pnlContent;
            this.lblToFrom.Size = new System.Drawing.Size(66, 19);
            this.lblToFrom.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblToFrom") + ":";
            // 
            // lblBytesChargedValue
            // 
            this.lblBytesChargedValue.Location = new System.Drawing.Point(85, 127);
            this.lblBytesChargedValue.Parent = this.pnlContent;
            this.lblBytesChargedValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblBytesRealValue
            // 
            this.lblBytesRealValue.Location = new System.Drawing.Point(85, 108);
            this.lblBytesRealValue.Parent = this.pnlContent;
            this.lblBytesRealValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblBytesInOutValue
            // 
            this.lblBytesInOutValue.Location = new System.Drawing.Point(85, 89);
            this.lblBytesInOutValue.Parent = this.pnlContent;
            this.lblBytesInOutValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblDataDurationValue
            // 
            this.lblDataDurationValue.Location = new System.Drawing.Point(85, 70);
            this.lblDataDurationValue.Parent = this.pnlContent;
            this.lblDataDurationValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblBytes
            // 
            this.lblBytes.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblBytes.Location = new System.Drawing.Point(21, 70);
            this.lblBytes.Parent = this.pnlContent;
            this.lblBytes.Size = new System.Drawing.Size(66, 19);
            this.lblBytes.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblBytes") + ":";
            // 
            // lblPartsChargedValue
            // 
            this.lblPartsChargedValue.Location = new System.Drawing.Point(85, 89);
            this.lblPartsChargedValue.Parent = this.pnlContent;
            this.lblPartsChargedValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblPartsRealValue
            // 
            this.lblPartsRealValue.Location = new System.Drawing.Point(85, 70);
            this.lblPartsRealValue.Parent = this.pnlContent;
            this.lblPartsRealValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblParts
            // 
            this.lblParts.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblParts.Location = new System.Drawing.Point(21, 70);
            this.lblParts.Parent = this.pnlContent;
            this.lblParts.Size = new System.Drawing.Size(66, 19);
            this.lblParts.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblParts") + ":";
            // 
            // lblDurationChargedValue
            // 
            this.lblDurationChargedValue.Location = new System.Drawing.Point(85, 89);
            this.lblDurationChargedValue.Parent = this.pnlContent;
            this.lblDurationChargedValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblDurationRealValue
            // 
            this.lblDurationRealValue.Location = new System.Drawing.Point(85, 70);
            this.lblDurationRealValue.Parent = this.pnlContent;
            this.lblDurationRealValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblDuration
            // 
            this.lblDuration.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblDuration.Location = new System.Drawing.Point(21, 70);
            this.lblDuration.Parent = this.pnlContent;
            this.lblDuration.Size = new System.Drawing.Size(66, 19);
            this.lblDuration.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblDuration") + ":";
            // 
            // lblDateValue
            // 
            this.lblDateValue.Location = new System.Drawing.Point(85, 51);
            this.lblDateValue.Parent = this.pnlContent;
            this.lblDateValue.Size = new System.Drawing.Size(137, 19);
            // 
            // lblDate
            // 
            this.lblDate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblDate.Location = new System.Drawing.Point(21, 51);
            this.lblDate.Parent = this.pnlContent;
            this.lblDate.Size = new System.Drawing.Size(66, 19);
            this.lblDate.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblDate") + ":";
            // 
            // divider1
            // 
            this.divider1.BackColor = globals.ColorDivider;
            this.divider1.Location = new System.Drawing.Point(21, 47);
            this.divider1.Parent = this.pnlContent;
            this.divider1.Size = new System.Drawing.Size(194, 1);
            // 
            // cbobxConnection
            // 
            this.cbobxConnection.Location = new System.Drawing.Point(108, 3);
            this.cbobxConnection.Parent = this.pnlContent;
            this.cbobxConnection.Size = new System.Drawing.Size(116, 22);
            // Hidden from the start and not shown by SetFields. The data connection is displayed
            // through lblConnectionValue at the same spot.
            this.cbobxConnection.Visible = false;
            // 
            // lblConnectionValue
            // 
            this.lblConnectionValue.Location = new System.Drawing.Point(108, 6);
            this.lblConnectionValue.Parent = this.pnlContent;
            this.lblConnectionValue.Size = new System.Drawing.Size(116, 18);
            // 
            // lblConnection
            // 
            this.lblConnection.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblConnection.Location = new System.Drawing.Point(21, 6);
            this.lblConnection.Parent = this.pnlContent;
            this.lblConnection.Size = new System.Drawing.Size(90, 18);
            this.lblConnection.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblConnection") + ":";
            // 
            // cbobxDestination
            // 
            this.cbobxDestination.Location = new System.Drawing.Point(108, 3);
            this.cbobxDestination.Parent = this.pnlContent;
            this.cbobxDestination.Size = new System.Drawing.Size(116, 22);
            // Only the destination combo and the home-zone checkbox have change handlers; these
            // are the only edits the form writes back to the row.
            this.cbobxDestination.SelectedIndexChanged += new System.EventHandler(this.cbobxDestination_SelectedIndexChanged);
            // 
            // lblDestination
            // 
            this.lblDestination.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblDestination.Location = new System.Drawing.Point(21, 6);
            this.lblDestination.Parent = this.pnlContent;
            this.lblDestination.Size = new System.Drawing.Size(90, 18);
            this.lblDestination.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblDestination") + ":";
            // 
            // chkbxHomeZone
            // 
            this.chkbxHomeZone.Location = new System.Drawing.Point(108, 23);
            this.chkbxHomeZone.Parent = this.pnlContent;
            this.chkbxHomeZone.Size = new System.Drawing.Size(114, 22);
            this.chkbxHomeZone.Text = ResourcesUI.GetResourceString("FrmCallDetails.chkbxHomeZone");
            this.chkbxHomeZone.CheckStateChanged += new System.EventHandler(this.chkbxHomeZone_CheckStateChanged);
            // 
            // lblSpecialRate
            // 
            this.lblSpecialRate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblSpecialRate.Location = new System.Drawing.Point(21, 27);
            this.lblSpecialRate.Parent = this.pnlContent;
            this.lblSpecialRate.Size = new System.Drawing.Size(90, 18);
            this.lblSpecialRate.Text = ResourcesUI.GetResourceString("FrmCallDetails.lblSpecialRate") + ":";
   }
  /*
   *  resize the panel content
   */
  private void doResize() {
    // Both checks are needed because the panel can resize before InitializeContent has created the
    // controls. lblCostValue is tested as a sign that InitializeComponentS has run.
    if (pnlContent != null) {
      if (lblCostValue != null) {
        int contWidth = pnlContent.InnerWidth;
        int contHeight = pnlContent.InnerHeight;
        if (contWidth != lastContWidth || contHeight != lastContHeight) {
          // *** WIDTH ***
          // *** Stretches ***
          cbobxDestination.Width = contWidth- cbobxDestination.Left - 5;
          cbobxConnection.Width = contWidth - cbobxConnection.Left - 5;
          chkbxHomeZone.Width = contWidth - chkbxHomeZone.Left - 5;
          
          int nextleft = contWidth - btnUp.Width - 5;
          this.btnUp.Left = nextleft;
          nextleft -= btnDown.Width + 6;
          this.btnDown.Left = nextleft;
          
          divider1.Width = contWidth - divider1.Left - 5;
          divider2.Width = contWidth - divider2.Left - 5;
          // The panel's own layout runs after the widths are set. The size is then cached so an
          // identical size skips the next pass.
          pnlContent.doResize();
          lastContWidth = contWidth;
          lastContHeight = contHeight;
          }
      }
    }
      
  }
  
  protected override void OnPnlContentResize(EventArgs e) {
    // Passes panel size changes on to the cached layout pass.
    doResize();
    }
  
  private void CloseMe() {
    // Tells the call-log view to re-read, since rows may have been edited or deleted here. It then
    // restores the header title that FillValues replaced before handing back to the main form.
    AppSettings.RefreshCallLog = true;    
    this.Text = ResourcesUI.GetResourceString("FrmCallDetails.Head");
    FrmTalleNorMain par = (FrmTalleNorMain)ParentForm;
	  par.closeFrmCallDetails();
    }
  
    // event handlers
  private void menuItemDone_Click(object sender, EventArgs e) {
    CloseMe();
    }
  
  private void menuItemMenu_Click(object sender, EventArgs e) {
    }

  private void menuItemDeleteCall_Click(object sender, EventArgs e) {
    // With no table nothing is deleted. On success the profile is marked dirty; if rows remain,
    // the form shows whatever row the table now points at, otherwise it closes.
    if (CurrentDataTable != null && CurrentDataTable.DeleteCurrentRow()) {
	  AppSettings.CurrentProfileDirtyFlag = true; 
      if (RowCount > 0) {
        FillValues();
        } else {
          /* there is no calllog entry... close call details form. */
          CloseMe();
          }
      }
    }

  private void btnDown_Click(object sender, EventArgs e) {
    // The buttons are disabled at the ends and the setter drops negatives, so stepping keeps the
    // index inside the view.
    SelectedRow += 1;
    FillValues();
  }

  private void btnUp_Click(object sender, EventArgs e) {
    // Row 0 has Up disabled, so this never asks for -1 through the button.
    SelectedRow -= 1;
    FillValues();
  }

  // select connection with DataConnectionID. If no value is found nothing is selected.
  private void setCbobxConnection(uint DataConnectionID) {
      // Linear search by ID. When the loop runs off the end, i equals Count and becomes -1, which
      // clears both the selection and the label. With IDs [4, 7, 9], ID 7 selects index 1 and
      // copies that entry's Name into the label.
      vbp = true;
      int i = 0;
      for (; i < cbobxConnection.Items.Count; i++) {
        TalleNorDataConnectionLI connectionLI = (TalleNorDataConnectionLI)cbobxConnection.Items[i];
        if (connectionLI.DataConnectionID == DataConnectionID) {
          break;
          }
        }
      if (i >= cbobxConnection.Items.Count || i < 0) {
        i = -1;
        }
      cbobxConnection.SelectedIndex = i;
      if (i < 0) {
          lblConnectionValue.Text = "";
        } else {
          TalleNorDataConnectionLI connectionLI = (TalleNorDataConnectionLI)cbobxConnection.Items[i];
          lblConnectionValue.Text = connectionLI.Name;
          }
      vbp = false; 
  }

  private void setCbobxDestination(UInt32 DestinationID) {
    // Same search as setCbobxConnection, with the flag raised so the selection change does not
    // reach the change handler. It leaves the flag cleared on exit, whatever it was before.
    vbp = true;
      int i = 0;
      for (; i < cbobxDestination.Items.Count; i++) {
        TalleNorDestinationLI destinationLI = (TalleNorDestinationLI)cbobxDestination.Items[i];
        if (destinationLI.DestinationID == DestinationID) {
          break;
          }
        }
      if (i >= cbobxDestination.Items.Count || i < 0) {
        i = -1;
        }
      cbobxDestination.SelectedIndex = i;
    vbp = false;
    }

  private void cbobxDestination_SelectedIndexChanged(object sender, EventArgs e) {
    // Runs only for user selections. A change is written back only when the chosen destination
    // differs from the row's FK_BILLINGBASEID.
    if (!vbp) {
      int i = cbobxDestination.SelectedIndex;
      if (i >= 0) {
        DataRowView drv = CurrentDataRow;
		    if (drv != null) {
          TalleNorDestinationLI destinationLI = (TalleNorDestinationLI)cbobxDestination.SelectedItem;
		      UInt32 oldDestId = (UInt32)drv["FK_BILLINGBASEID"];
		      UInt32 newDestId = destinationLI.DestinationID;
		      if (oldDestId != newDestId) {
            UInt32 LID;
            ushort MCC = (ushort)drv["MCC"];
            ushort MNC = (ushort)drv["MNC"];
                        
            bool showHomeZone;
            // The location is looked up again from the row's MCC and MNC, because
            // MoveNumberPattern needs it along with the direction and the number.
            DbConn.getLocationInfo(MCC, MNC, out LID, out showHomeZone);
		      	/* move number type learning into new location */
		      	if (DbConn.MoveNumberPattern(LID, (UInt32)drv["DIRECTION"], oldDestId, newDestId, false, (String)drv["NUMBER"])) {
                  /* reread Calllog ... row.row contains old data otherwise */
			      CurrentDataTable.ReadDatabaseTable();
			      drv = CurrentDataRow;
			      if (drv != null) {
				      // Edits go through a clone. UpdateRow stores it, and only on success is the
				      // value copied into the view row and the cost redrawn. The dirty flag is set
				      // only when the stored ID differs from the row's.
				      DataRow dRow = CurrentDataTable.CloneRow(drv.Row);
				      if (dRow != null) {
					      dRow["FK_BILLINGBASEID"] = newDestId;
				 	      if (CurrentDataTable.UpdateRow(dRow)) {
						      if ((UInt32)drv["FK_BILLINGBASEID"] != (UInt32)dRow["FK_BILLINGBASEID"]) {
                		          AppSettings.CurrentProfileDirtyFlag = true; 
                                  }
						      drv["FK_BILLINGBASEID"] = (UInt32)dRow["FK_BILLINGBASEID"];
						      FillCostValue(drv);
				  	          }
				          }
			          }  
			        }
			      }
		      }
		    // Reselects the row's stored destination. If the move or the update failed, this puts
		    // the combo back on the old destination, so the list does not show a choice that was
		    // not saved.
		    if (drv != null) setCbobxDestination((UInt32)drv["FK_BILLINGBASEID"]);			
        }
      // set focus somehow...
      base.Focus();
      }
    }

  private void chkbxHomeZone_CheckStateChanged(object sender, EventArgs e) {
    if (!vbp) {
      // Same clone-and-update steps as the destination handler. Afterwards the checkbox is set
      // from the row's stored HOMEZONE, so a failed update undoes the tick; with no current row it
      // is set to off.
      bool newVal = chkbxHomeZone.Checked;
        DataRowView drv = CurrentDataRow;
        if (drv != null) {
		    DataRow dRow = CurrentDataTable.CloneRow(drv.Row);
		    if (dRow != null) {
		      dRow["HOMEZONE"] = newVal;
			  if (CurrentDataTable.UpdateRow(dRow)) {
			    if ((bool)drv["HOMEZONE"] != (bool)dRow["HOMEZONE"]) {
	              AppSettings.CurrentProfileDirtyFlag = true; 
	              }
			    drv["HOMEZONE"] = newVal; 
			    FillCostValue(drv);
			    }
			  }
			newVal = (bool)drv["HOMEZONE"];
            } else {
              newVal = false;
              }
        chkbxHomeZone.Checked = newVal;
      base.Focus();
      }
    }  
  

  protected override void OnKeyUp(KeyEventArgs e) {
    // Arrow keys drive the on-screen buttons only while they are enabled, so keyboard navigation
    // stops at the first and last rows just as tapping does. Key up releases the button pressed in
    // OnKeyDown.
    if (e.KeyCode == System.Windows.Forms.Keys.Up && btnUp.Enabled == true) {
      btnUp.doMouseUp();
      }
    if (e.KeyCode == System.Windows.Forms.Keys.Down && btnDown.Enabled == true) {
      btnDown.doMouseUp();
      }
      base.OnKeyUp(e);
    }
  
  
  protected override void OnKeyDown(KeyEventArgs e) {   
    // Press, repaint, then click, so the pressed state is painted before doClick runs.
    if (e.KeyCode == System.Windows.Forms.Keys.Up && btnUp.Enabled == true) {
      btnUp.doMouseDown();
      btnUp.Refresh();
      btnUp.doClick();
      }
    if (e.KeyCode == System.Windows.Forms.Keys.Down && btnDown.Enabled == true) {
      btnDown.doMouseDown();
      btnDown.Refresh();
      btnDown.doClick();
      }    
    base.OnKeyDown(e);
    }
    
  }
}
