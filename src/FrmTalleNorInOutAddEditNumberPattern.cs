/*
 * Edits one number-or-pattern row of either the incoming or the outgoing table, picked by the
 * direction given at construction. InitializeContent builds the controls once, then on every call
 * resizes and loads the selected row into the number or pattern box, the matching radio button and
 * the destination combo box. The vbp flag is raised while code itself changes control values, so
 * the TextChanged and CheckedChanged handlers, which clear or move text between the two boxes,
 * ignore those changes. Done closes through the parent main form only when StoreValues returns
 * true, and delete marks the profile dirty when a row was removed, then closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.PocketOutlook;

namespace tallenor
{
	/// <summary>
	/// Summary description for FrmTalleNorInOutAddEditNumberPattern.
	/// </summary>
	public partial class FrmTalleNorInOutAddEditNumberPattern : TalleNorSubForm
	{

    #region Members

    /// <summary>
    /// Chooses both the table CurrentDataTable returns and the close method CloseMe calls on the
    /// parent.
    /// </summary>
    private LogDirectionType Direction = LogDirectionType.directionIn;
    private System.Windows.Forms.RadioButton rdoNumber;
    private System.Windows.Forms.RadioButton rdoPattern;
    private TalleNorTextBox tboPattern;
    private TalleNorTextBox tboNumber;
    private AutoSizeLabel lblAsterix;
    private System.Windows.Forms.Panel pnlNumberPattern;
    private AutoSizeLabel lblBelongsToMoveTo;
    private AutoSizeLabel lblDestination;
    private System.Windows.Forms.ComboBox cbobxDestination;

    /// <summary>
    /// While true, the four text box and radio button handlers return at once; each method that
    /// raises it sets it back to false when done.
    /// </summary>
    private bool vbp = false;

    /// <summary>
    /// Taken from the row's FK_DESTINATIONID only while still zero, so later FillValues calls keep
    /// the first value: a first load reading 5 stores 5, and a later load reading 7 leaves it at 5.
    /// </summary>
    private uint StartUpDestinationID = 0;

    #endregion

    #region Own Functions

    /// <summary>
    /// Only stores settings; the controls are created later in InitializeContent, so the control
    /// fields stay null until then.
    /// </summary>
    public FrmTalleNorInOutAddEditNumberPattern(TalleNorForm parent, LogDirectionType Direction)
    {
      this.isDialogStyle = true;
      this.doClose = true;
      this.ParentForm = parent;
      this.Direction = Direction;
      this.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.Head");
    }

    /// <summary>
    /// Fills the destination combo box with entries for AppSettings.CurrentLocationID and the given
    /// direction, with vbp raised during the fill.
    /// </summary>
    private void readDestinations(LogDirectionType dir)
    {
      this.vbp = true;
      TalleNorDestinationLI.FillDestinationComboBox(cbobxDestination, AppSettings.CurrentLocationID, dir);
      this.vbp = false;
    }

    /// <summary>
    /// Sets the current entry of the cbobxDestination when the destinationtable is read
    /// </summary>
    /// <param name="DestinationID">unique id of the destination, which is to be selected</param>
    private void setCbobxDestination(uint DestinationID)
    {
      this.vbp = true;

      // Declared outside the loop so its value afterwards shows the outcome: the index of the
      // first matching item, or Items.Count when none matched.
      int i;
      for (i = 0; i < cbobxDestination.Items.Count; i++)
      {
        // Every combo item must be a TalleNorDestinationLI, or this cast throws
        // InvalidCastException.
        if (((TalleNorDestinationLI)cbobxDestination.Items[i]).DestinationID == DestinationID)
          break;
      }

      // No match becomes -1, which clears the selection; with 3 items and none matching, i ends at
      // 3 and the combo is set to -1.
      if (i >= cbobxDestination.Items.Count || i < 0)
        i = -1;

      cbobxDestination.SelectedIndex = i;
      this.vbp = false;
    }

    #endregion

		public override string HelpText
		{
			get
			{
        return ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.Help");
			}
		}

    #region Menu Related

    private System.Windows.Forms.MenuItem menuItemDone;

    private System.Windows.Forms.MenuItem menuItemMenu;

    private System.Windows.Forms.MenuItem menuItemDeleteNumber;

    public override void SetMenu(MainMenu men)
    {
      base.SetMenu(men);

      // Done Menu

      this.menuItemDone = new System.Windows.Forms.MenuItem();
      this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.menuDone");
      this.menuItemDone.Click += new EventHandler(this.menuItemDone_Click);

      // Menu Menu

      this.menuItemMenu = new System.Windows.Forms.MenuItem();
      this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.menuMenu");
      this.menuItemMenu.Click += new EventHandler(this.menuItemMenu_Click);

      // Delete Number
      this.menuItemDeleteNumber = new System.Windows.Forms.MenuItem();
      this.menuItemDeleteNumber.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.menuDeleteNumber");
      this.menuItemDeleteNumber.Click += new EventHandler(this.menuItemDeleteNumber_Click);

      this.menuItemMenu.MenuItems.Add(this.menuItemDeleteNumber);

      men.MenuItems.Add(this.menuItemDone);
      men.MenuItems.Add(this.menuItemMenu);
    }

    #endregion

    private bool initDone = false;

    /// <summary>
    /// The first call creates the controls, attaches a NumberValidator to both text boxes, sets
    /// colours, collects controls and resizes. Later calls skip that block but still call doResize,
    /// which acts only when the size changed, and FillValues, which reloads the current row.
    /// </summary>
    public override void InitializeContent()
    {
      if (!this.initDone)
      {
        this.initDone = true;
        this.InitializeComponentS();
        this.tboNumber.Validator = new NumberValidator();
        this.tboPattern.Validator = new NumberValidator();
        this.setControlColors();
        this.pnlContent.CollectControls();
        this.doResize();
      }
      this.doResize();

      this.FillValues();
    }

    private void InitializeComponentS()
    {
      this.pnlNumberPattern = new System.Windows.Forms.Panel();
      this.tboNumber = new TalleNorTextBox();
      this.tboPattern = new TalleNorTextBox();
      this.rdoNumber = new System.Windows.Forms.RadioButton();
      this.rdoPattern = new System.Windows.Forms.RadioButton();
      this.lblAsterix = new AutoSizeLabel();
      this.cbobxDestination = new System.Windows.Forms.ComboBox();
      this.lblBelongsToMoveTo = new AutoSizeLabel();
      this.lblDestination = new AutoSizeLabel();

      this.pnlNumberPattern.Controls.Add(this.tboNumber);
      this.pnlNumberPattern.Controls.Add(this.tboPattern);
      this.pnlNumberPattern.Controls.Add(this.rdoNumber);
      this.pnlNumberPattern.Controls.Add(this.rdoPattern);
      this.pnlNumberPattern.Controls.Add(this.lblAsterix);
      this.pnlNumberPattern.Location = new System.Drawing.Point(0, 7);
      this.pnlNumberPattern.Size = new System.Drawing.Size(223, 56);

      this.tboNumber.Location = new System.Drawing.Point(74, 0);
      this.tboNumber.Size = new System.Drawing.Size(124, 21);
      this.tboNumber.TextChanged += new System.EventHandler(this.tboNumber_TextChanged);

      this.tboPattern.Location = new System.Drawing.Point(74, 27);
      this.tboPattern.Size = new System.Drawing.Size(124, 21);
      this.tboPattern.TextChanged += new System.EventHandler(this.tboPattern_TextChanged);

      this.rdoNumber.Location = new System.Drawing.Point(0, 0);
      this.rdoNumber.Size = new System.Drawing.Size(80, 22);
      this.rdoNumber.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.rdoNumber") + ":";
      this.rdoNumber.CheckedChanged += new System.EventHandler(this.rdoNumber_CheckedChanged);

      this.rdoPattern.Location = new System.Drawing.Point(0, 27);
      this.rdoPattern.Size = new System.Drawing.Size(80, 22);
      this.rdoPattern.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.rdoPattern") + ":";
      this.rdoPattern.CheckedChanged += new System.EventHandler(this.rdoPattern_CheckedChanged);

      this.lblAsterix.Location = new System.Drawing.Point(200, 30);
      this.lblAsterix.Size = new System.Drawing.Size(21, 18);
      this.lblAsterix.Text = "*";

      this.cbobxDestination.Location = new System.Drawing.Point(74, 90);
      this.cbobxDestination.Size = new System.Drawing.Size(147, 22);
      this.cbobxDestination.SelectedIndexChanged += new EventHandler(this.cbobxDestination_SelectedIndexChanged);

      this.lblBelongsToMoveTo.Location = new System.Drawing.Point(3, 73);
      this.lblBelongsToMoveTo.Size = new System.Drawing.Size(145, 18);
      this.lblBelongsToMoveTo.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.lblBelongsToMoveTo");

      this.lblDestination.Location = new System.Drawing.Point(3, 92);
      this.lblDestination.Size = new System.Drawing.Size(72, 18);
      this.lblDestination.Text = ResourcesUI.GetResourceString("FrmInOutAddEditNumberPattern.lblDestination") + ":";

      this.pnlContent.Controls.Add(this.pnlNumberPattern);
      this.pnlContent.Controls.Add(this.cbobxDestination);
      this.pnlContent.Controls.Add(this.lblBelongsToMoveTo);
      this.pnlContent.Controls.Add(this.lblDestination);
    }

    /// <summary>
    /// Evaluated on every access, so the table always follows Direction and the current DbConn
    /// tables.
    /// </summary>
    private TalleNorNumberPatternDT CurrentDataTable
    {
      get
      {
        if (Direction == LogDirectionType.directionIn)
          return DbConn.CurrentIncomingNumberPatternDT;
        else
          return DbConn.CurrentOutgoingNumberPatternDT;
      }
    }

    /// <summary>
    /// Returns -1 when there is no table; the setter ignores negative values, so it cannot clear
    /// the table's current row.
    /// </summary>
    private int SelectedRow
    {
      get
      {
        if (this.CurrentDataTable != null)
        {
          return this.CurrentDataTable.CurrentRow;
        }
        return -1;
      }
      set
      {
        if (value >= 0)
          this.CurrentDataTable.CurrentRow = value;
      }
    }

    /// <summary>
    /// Null when there is no table or no selected row; otherwise the index is applied to
    /// DefaultView, so it counts rows in the view's order.
    /// </summary>
    private DataRowView CurrentDataRow
    {
      get
      {
        DataRowView rowView = null;
        if (this.CurrentDataTable != null)
        {
          int selectedRow = this.SelectedRow;
          if (selectedRow >= 0)
            rowView = this.CurrentDataTable.DefaultView[selectedRow];
        }

        return rowView;
      }
    }

    /// <summary>
    /// With no current row, nothing on the form changes. ISPATTERN decides which box receives
    /// PATTERN and which radio is checked, and the other box is emptied.
    /// </summary>
    private void FillValues()
    {
      this.vbp = true;

      DataRowView drw = this.CurrentDataRow;
      if (drw != null)
      {
        // These direct casts throw InvalidCastException if the column holds DBNull.
        bool ispattern = (bool)drw["ISPATTERN"];
        if (ispattern)
        {
          this.tboNumber.Text = "";
          this.tboPattern.Text = (string)drw["PATTERN"];
          this.rdoPattern.Checked = true;
        }
        else
        {
          this.tboPattern.Text = "";
          this.tboNumber.Text = (string)drw["PATTERN"];
          this.rdoNumber.Checked = true;
        }

        this.readDestinations(this.Direction);
        if (this.StartUpDestinationID <= 0)
          this.StartUpDestinationID = (uint)(int)drw["FK_DESTINATIONID"];
        // The column value is unboxed as int first because unboxing straight to uint would throw;
        // the combo then selects the destination with that ID, or none.
        this.setCbobxDestination((uint)(int)drw["FK_DESTINATIONID"]);
      }

      this.vbp = false;
    }

    /// <summary>
    /// Set of the colors on this form pages
    /// </summary>
    private void setControlColors()
    {
      this.rdoNumber.ForeColor = globals.ColorAllTypo;
      this.rdoPattern.ForeColor = globals.ColorAllTypo;
    }

    #region Resize
    int lastContWidth = 0;
    int lastContHeight = 0;

    /// <summary>
    /// Calls the resize procedures of the content or the panels on the content
    /// </summary>
    private void doResize()
    {
      // Until InitializeComponentS runs, rdoNumber is null, so resize events that arrive earlier
      // do nothing; after that, pnlContent.doResize runs only when the inner size differs from the
      // last one recorded.
      if (this.pnlContent != null && this.rdoNumber != null)
      {
        int cwidth = this.pnlContent.InnerWidth;
        int cheight = this.pnlContent.InnerHeight;
        if (cwidth != this.lastContWidth || cheight != this.lastContHeight)
        {
          this.pnlContent.doResize();
          this.lastContWidth = cwidth;
          this.lastContHeight = cheight;
        }
      }
    }

    protected override void OnPnlContentResize(EventArgs e)
    {
      this.doResize();
    }

    #endregion

    private void CloseMe()
    {   
      // Assumes the parent is FrmTalleNorMain; any other parent throws InvalidCastException here.
      FrmTalleNorMain frmC = (FrmTalleNorMain)this.ParentForm;
      // close
      if (Direction == LogDirectionType.directionIn)
        frmC.closeFrmIncomingAddEditNumberPattern();
      else
        frmC.closeFrmOutgoingAddEditNumberPattern();
    }

    #region Eventhandler

    /// <summary>
    /// When StoreValues returns false, the dialog stays open.
    /// </summary>
    private void menuItemDone_Click(object sender, System.EventArgs e)
    {
      if (this.StoreValues())
        this.CloseMe();
    }

    private void menuItemMenu_Click(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Closes whether or not a row was deleted; the dirty flag is set only when DeleteCurrentRow
    /// reports success.
    /// </summary>
    private void menuItemDeleteNumber_Click(object sender, System.EventArgs e)
    {
      if ((this.CurrentDataTable != null) && this.CurrentDataTable.DeleteCurrentRow())
      {
        AppSettings.CurrentProfileDirtyFlag = true;
      }
      this.CloseMe();
    }

    private void btnAdressBook_Click(object sender, System.EventArgs e)
    {
    }

    private void cbobxDestination_SelectedIndexChanged(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// Typing a number clears the pattern box and checks the number radio; vbp is raised so those
    /// changes do not trigger tboPattern_TextChanged or rdoNumber_CheckedChanged in turn.
    /// </summary>
    private void tboNumber_TextChanged(object sender, System.EventArgs e)
    {
      if (!this.vbp)
      {
        this.vbp = true;
        this.tboPattern.Text = String.Empty;
        this.rdoNumber.Checked = true;
        this.vbp = false;
      }
    }

    /// <summary>
    /// Mirror of the number handler: typing a pattern clears the number box and checks the pattern
    /// radio.
    /// </summary>
    private void tboPattern_TextChanged(object sender, System.EventArgs e)
    {
      if (!this.vbp)
      {
        this.vbp = true;
        this.tboNumber.Text = String.Empty;
        this.rdoPattern.Checked = true;
        this.vbp = false;
      }
    }

    /// <summary>
    /// Acts only when this radio becomes checked: the pattern text moves into the number box. For
    /// example, pattern "0049" becomes number "0049", and the pattern box is emptied.
    /// </summary>
    private void rdoNumber_CheckedChanged(object sender, System.EventArgs e)
    {
      if (!this.vbp)
      {
        this.vbp = true;
        if (this.rdoNumber.Checked)
        {
          this.tboNumber.Text = this.tboPattern.Text;
          this.tboPattern.Text = String.Empty;
        }
        this.vbp = false;
      }
    }

    /// <summary>
    /// Acts only when this radio becomes checked: the number text moves into the pattern box, and
    /// the number box is emptied.
    /// </summary>
    private void rdoPattern_CheckedChanged(object sender, System.EventArgs e)
    {
      if (!this.vbp)
      {
        this.vbp = true;
        if (this.rdoPattern.Checked)
        {
          this.tboPattern.Text = this.tboNumber.Text;
          this.tboNumber.Text = String.Empty;
        }
        this.vbp = false;
      }
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
      base.Dispose(disposing);
    }

	}

  /// <summary>
  /// Fixes the direction to incoming, so the dialog edits DbConn.CurrentIncomingNumberPatternDT and
  /// closes through closeFrmIncomingAddEditNumberPattern.
  /// </summary>
  public class FrmTalleNorIncomingAddEditNumberPattern : FrmTalleNorInOutAddEditNumberPattern
  {
    public FrmTalleNorIncomingAddEditNumberPattern(TalleNorForm parent)
      : base(parent, LogDirectionType.directionIn)
    { 
    }
  }

}
