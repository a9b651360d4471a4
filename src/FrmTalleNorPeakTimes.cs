/*
 * Edits the current profile's peak times: one time interval each for Monday to Thursday, Friday,
 * Saturday and Sunday, plus the day and time the weekend starts and ends. InitializeContent builds
 * the controls once and then, on every call, re-lays them out and reloads the table through
 * FillValues. FillValues copies the selected row's uint seconds into the controls. Choosing Done
 * runs StoreValues and then asks the parent main form to close this form. StoreValues writes the
 * control values into a cloned row and, once UpdateRow accepts it, copies them back and marks the
 * profile dirty if anything changed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
  public class FrmTalleNorPeakTimes: TalleNorSubForm
  {
    #region helper types
    /// <summary>
    /// Combo box entry that wraps a DayOfWeek. ToString returns the full day name from
    /// ValueFormatter, so the ComboBox shows that name while the code reads Day.
    /// </summary>
    private class WeekDayItem {
      private DayOfWeek m_Day;
      
      /// <summary>
      /// Leaves Day at the enum default, DayOfWeek.Sunday.
      /// </summary>
      public WeekDayItem() {
      }
      public WeekDayItem(DayOfWeek day) {
        this.Day = day;
      }
      public override string ToString() {
        return this.Name;
      }
      
      public string Name {
        get {
          return ValueFormatter.DayNameFull(this.Day);
        }
      }
      public DayOfWeek Day {
        get { return this.m_Day; }
        set { this.m_Day = value; }
      }
    }
    #endregion
    
    private AutoSizeLabel lblMondayToThursday;
    private TimeInterval tiMondayToThursday;
    private AutoSizeLabel lblFriday;
    private TimeInterval tiFriday;
    private AutoSizeLabel lblWeekendStarts;
    private ComboBox cbobxWeekendStarts;
    private NativeDateTimePicker dtpWeekendStarts;
    private AutoSizeLabel lblSaturday;
    private TimeInterval tiSaturday;
    private AutoSizeLabel lblSunday;
    private TimeInterval tiSunday;
    private AutoSizeLabel lblWeekendEnds;
    private ComboBox cbobxWeekendEnds;
    private NativeDateTimePicker dtpWeekendEnds;
    
    private MenuItem menuItemDone;
    
    public override string HelpText {
      get {
        return ResourcesUI.GetResourceString("FrmPeakTimes.Help");
      }
    }
    
    
    /// <summary>
    /// Adds the Done item after the base menu entries; it is the only item added here, and it saves
    /// before closing.
    /// </summary>
    public override void SetMenu(MainMenu men) {
      base.SetMenu(men);
      this.menuItemDone = new MenuItem();
      this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmPeakTimes.menuDone");
      this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
      men.MenuItems.Add(this.menuItemDone);
    }
    
    
    /// <summary>
    /// The initDone guard means controls are created and the combo boxes filled only on the first
    /// call. Every call reloads the values from the database, so reopening the form shows what is
    /// stored now.
    /// </summary>
    public override void InitializeContent() {
      if (!this.initDone) {
        this.initDone = true;
        this.InitializeComponentS();
        
        this.vbp = true;
        // Weekend start can be Friday, Saturday or Sunday; weekend end can be Sunday or Monday. A
        // stored day outside these lists leaves the combo box with no selection.
        this.cbobxWeekendStarts.Items.Add(new WeekDayItem(DayOfWeek.Friday));
        this.cbobxWeekendStarts.Items.Add(new WeekDayItem(DayOfWeek.Saturday));
        this.cbobxWeekendStarts.Items.Add(new WeekDayItem(DayOfWeek.Sunday));
        this.cbobxWeekendEnds.Items.Add(new WeekDayItem(DayOfWeek.Sunday));
        this.cbobxWeekendEnds.Items.Add(new WeekDayItem(DayOfWeek.Monday));
        this.vbp = false;
        
        // The panel collects its new child controls before the first layout pass.
        this.pnlContent.CollectControls();
        this.doResize();
      }
      // On the first call this finds the size already cached and does nothing; on later calls it
      // lays out only if the panel size changed in between.
      this.doResize();
      this.FillValues();
    }
    
    
    public FrmTalleNorPeakTimes() {
      this.doClose = true;
      this.Bullet = globals.BulletRatePlan;
      this.Text = ResourcesUI.GetResourceString("FrmPeakTimes.Head");
    }
    public FrmTalleNorPeakTimes(TalleNorForm parent) : this() {
      this.ParentForm = parent;
    }
    
    /// <summary>
    /// Disposes the four interval controls and both pickers before the base class cleanup.
    /// </summary>
    protected override void Dispose(bool disposing) {
      this.tiMondayToThursday.Dispose();
      this.tiFriday.Dispose();
      this.dtpWeekendStarts.Dispose();
      this.tiSaturday.Dispose();
      this.tiSunday.Dispose();
      this.dtpWeekendEnds.Dispose();
      
      base.Dispose(disposing);
    }
    
    
    /// <summary>
    /// Set true while the code itself changes control values, and cleared again afterwards.
    /// </summary>
    private bool vbp = false;
    
    
    private bool initDone = false;
    
    /// <summary>
    /// Panel inner size at the last layout; starting at 0 makes the first doResize lay out unless
    /// the panel is also 0 by 0.
    /// </summary>
    private int lastContWidth = 0;
    private int lastContHeight = 0;
    
    
    /// <summary>
    /// Read from DbConn on every access, so it reflects whatever readCurrentPeakTimesDT last
    /// loaded.
    /// </summary>
    private TalleNorPeakTimesDT CurrentDataTable {
      get {
        return DbConn.CurrentPeakTimesDT;
      }
    }
    
    /// <summary>
    /// Returns -1 when no table is loaded; the setter ignores negative indexes.
    /// </summary>
    private int SelectedRow {
      get {
        if (this.CurrentDataTable != null) {
          return this.CurrentDataTable.CurrentRow;
        }
        return -1;
      }
      set {
        if (value >= 0) {
          this.CurrentDataTable.CurrentRow = value;
        }
      }
    }
    /// <summary>
    /// Indexes the table's DefaultView with CurrentRow, so the index refers to view order. Returns
    /// null when no table is loaded or no row is selected.
    /// </summary>
    private System.Data.DataRowView CurrentDataRow {
      get {
        System.Data.DataRowView row = null;
        if (this.CurrentDataTable != null) {
          int selectedRowIndex = this.SelectedRow;
          if (selectedRowIndex >= 0) {
            row = this.CurrentDataTable.DefaultView[selectedRowIndex];
          }
        }
        return row;
      }
    }
    
    /// <summary>
    /// Linear search for the item whose Day matches. With no match the loop ends at idx == Count,
    /// which becomes -1 and clears the selection; for example, Monday in the start box (Fri, Sat,
    /// Sun) gives idx 3, then -1.
    /// </summary>
    private void setCbobxWeekDay(ComboBox cbx, DayOfWeek day) {
      this.vbp = true;
      int idx;
      for (idx = 0; idx < cbx.Items.Count; idx++) {
        WeekDayItem wd = (cbx.Items[idx] as WeekDayItem);
        if (wd.Day == day) {
          break;
        }
      }
      if (idx >= cbx.Items.Count || idx < 0) {
        idx = -1;
      }
      cbx.SelectedIndex = idx;
      this.vbp = false;
    }
    
    private void readPeakTimes() {
      DbConn.readCurrentPeakTimesDT();
    }
    
    /// <summary>
    /// Every column is unboxed as uint, so the table must store them as uint or the cast throws.
    /// With no selected row the controls keep their previous values.
    /// </summary>
    private void FillValues() {
      this.vbp = true;
      this.readPeakTimes();
      System.Data.DataRowView selectedRow = this.CurrentDataRow;
      if (selectedRow != null) {
        this.tiMondayToThursday.Start.TimeInSeconds = (uint)selectedRow["MONTHUSTART"];
        this.tiMondayToThursday.End.TimeInSeconds = (uint)selectedRow["MONTHUEND"];
        this.tiFriday.Start.TimeInSeconds = (uint)selectedRow["FRISTART"];
        this.tiFriday.End.TimeInSeconds = (uint)selectedRow["FRIEND"];
        // Converts the stored day code to a DayOfWeek before searching the combo box.
        this.setCbobxWeekDay(this.cbobxWeekendStarts, ValueFormatter.TalleNorWeekDayToWeekDay((uint)selectedRow["WEEKENDSTARTDAY"]));
        this.dtpWeekendStarts.TimeInSeconds = (uint)selectedRow["WEEKENDSTART"];
        this.tiSaturday.Start.TimeInSeconds = (uint)selectedRow["SATSTART"];
        this.tiSaturday.End.TimeInSeconds = (uint)selectedRow["SATEND"];
        this.tiSunday.Start.TimeInSeconds = (uint)selectedRow["SUNSTART"];
        this.tiSunday.End.TimeInSeconds = (uint)selectedRow["SUNEND"];
        this.setCbobxWeekDay(this.cbobxWeekendEnds, ValueFormatter.TalleNorWeekDayToWeekDay((uint)selectedRow["WEEKENDENDDAY"]));
        this.dtpWeekendEnds.TimeInSeconds = (uint)selectedRow["WEEKENDEND"];
      }
      this.vbp = false;
    }
    
    /// <summary>
    /// Builds the new values in a clone of the selected row and changes the view row only after
    /// UpdateRow returns true. On false, the view row and the dirty flag stay as they were.
    /// </summary>
    private void StoreValues() {
      System.Data.DataRowView selectedRow = this.CurrentDataRow;
      if (selectedRow != null) {
        System.Data.DataRow row = this.CurrentDataTable.CloneRow(selectedRow.Row);
        if (row != null) {
          WeekDayItem wd;
          row["NEWRECORD"] = false;
          row["MONTHUSTART"] = this.tiMondayToThursday.Start.TimeInSeconds;
          row["MONTHUEND"] = this.tiMondayToThursday.End.TimeInSeconds;
          row["FRISTART"] = this.tiFriday.Start.TimeInSeconds;
          row["FRIEND"] = this.tiFriday.End.TimeInSeconds;
          wd = (this.cbobxWeekendStarts.SelectedItem as WeekDayItem);
          // With no combo selection, the clone keeps the day value that CloneRow gave it.
          if (wd != null) {
            row["WEEKENDSTARTDAY"] = ValueFormatter.WeekDayToTalleNorWeekDay(wd.Day);
          }
          row["WEEKENDSTART"] = this.dtpWeekendStarts.TimeInSeconds;
          row["SATSTART"] = this.tiSaturday.Start.TimeInSeconds;
          row["SATEND"] = this.tiSaturday.End.TimeInSeconds;
          row["SUNSTART"] = this.tiSunday.Start.TimeInSeconds;
          row["SUNEND"] = this.tiSunday.End.TimeInSeconds;
          wd = (this.cbobxWeekendEnds.SelectedItem as WeekDayItem);
          if (wd != null) {
            row["WEEKENDENDDAY"] = ValueFormatter.WeekDayToTalleNorWeekDay(wd.Day);
          }
          row["WEEKENDEND"] = this.dtpWeekendEnds.TimeInSeconds;
          
          // The comparisons read the old values still in selectedRow, so they must run before the
          // copy-back below overwrites them.
          if (this.CurrentDataTable.UpdateRow(row)) {
            // mark the profile as changed if any value differs
            bool isDifferent = false;
            // A row still flagged as new counts as changed even when every value matches.
            if ((bool)selectedRow["NEWRECORD"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["MONTHUSTART"] != (uint)row["MONTHUSTART"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["MONTHUEND"] != (uint)row["MONTHUEND"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["FRISTART"] != (uint)row["FRISTART"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["FRIEND"] != (uint)row["FRIEND"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["WEEKENDSTARTDAY"] != (uint)row["WEEKENDSTARTDAY"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["WEEKENDSTART"] != (uint)row["WEEKENDSTART"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["SATSTART"] != (uint)row["SATSTART"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["SATEND"] != (uint)row["SATEND"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["SUNSTART"] != (uint)row["SUNSTART"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["SUNEND"] != (uint)row["SUNEND"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["WEEKENDENDDAY"] != (uint)row["WEEKENDENDDAY"]) {
              isDifferent = true;
            }
            if ((uint)selectedRow["WEEKENDEND"] != (uint)row["WEEKENDEND"]) {
              isDifferent = true;
            }
            if (isDifferent) {
              AppSettings.CurrentProfileDirtyFlag = true;
            }
            
            // Copies the accepted values into the view row, so the next FillValues or StoreValues
            // comparison starts from them.
            selectedRow["NEWRECORD"] = false;
            selectedRow["MONTHUSTART"] = (uint)row["MONTHUSTART"];
            selectedRow["MONTHUEND"] = (uint)row["MONTHUEND"];
            selectedRow["FRISTART"] = (uint)row["FRISTART"];
            selectedRow["FRIEND"] = (uint)row["FRIEND"];
            selectedRow["WEEKENDSTARTDAY"] = (uint)row["WEEKENDSTARTDAY"];
            selectedRow["WEEKENDSTART"] = (uint)row["WEEKENDSTART"];
            selectedRow["SATSTART"] = (uint)row["SATSTART"];
            selectedRow["SATEND"] = (uint)row["SATEND"];
            selectedRow["SUNSTART"] = (uint)row["SUNSTART"];
            selectedRow["SUNEND"] = (uint)row["SUNEND"];
            selectedRow["WEEKENDENDDAY"] = (uint)row["WEEKENDENDDAY"];
            selectedRow["WEEKENDEND"] = (uint)row["WEEKENDEND"];
          }
        }
      }
    }
    
    
    /// <summary>
    /// Places controls at fixed pixel positions: labels at x=3, intervals and combo boxes at x=73,
    /// and time pickers at x=150. The pickers sit 77 pixels right of the combo boxes, an offset
    /// that doResize keeps.
    /// </summary>
    private void InitializeComponentS() {
      this.lblMondayToThursday = new AutoSizeLabel();
      this.tiMondayToThursday  = new TimeInterval();
      this.lblFriday           = new AutoSizeLabel();
      this.tiFriday            = new TimeInterval();
      this.lblWeekendStarts    = new AutoSizeLabel();
      this.cbobxWeekendStarts  = new ComboBox();
      this.dtpWeekendStarts    = new NativeDateTimePicker();
      this.lblSaturday         = new AutoSizeLabel();
      this.tiSaturday          = new TimeInterval();
      this.lblSunday           = new AutoSizeLabel();
      this.tiSunday            = new TimeInterval();
      this.lblWeekendEnds      = new AutoSizeLabel();
      this.cbobxWeekendEnds    = new ComboBox();
      this.dtpWeekendEnds      = new NativeDateTimePicker();
      
      this.cbobxWeekendEnds.Bounds = new Rectangle(73, 127, 70, 22);
      this.lblWeekendEnds.Bounds = new Rectangle(3, 123, 66, 28);
      this.lblWeekendEnds.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblWeekendEnds");
      this.lblSunday.Bounds = new Rectangle(3, 105, 66, 18);
      this.lblSunday.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblSunday");
      this.lblSaturday.Bounds = new Rectangle(3, 81, 66, 18);
      this.lblSaturday.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblSaturday");
      this.cbobxWeekendStarts.Bounds = new Rectangle(73, 55, 70, 22);
      this.lblWeekendStarts.Bounds = new Rectangle(3, 51, 66, 28);
      this.lblWeekendStarts.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblWeekendStarts");
      this.lblFriday.Bounds = new Rectangle(3, 33, 66, 18);
      this.lblFriday.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblFriday");
      this.lblMondayToThursday.Bounds = new Rectangle(3, 9, 66, 18);
      this.lblMondayToThursday.Text = ResourcesUI.GetResourceString("FrmPeakTimes.lblMondayToThursday");

      this.dtpWeekendEnds.ShowUpDown = true;
      this.dtpWeekendEnds.Format = 8u;
      this.dtpWeekendEnds.CustomFormat = ValueFormatter.SystemTimeFormatShort;
      this.dtpWeekendEnds.Bounds = new Rectangle(150, 126, 70, 22);
      this.dtpWeekendEnds.Create();
      this.tiSunday.Location = new Point(73, 102);
      this.tiSaturday.Location = new Point(73, 78);
      this.dtpWeekendStarts.ShowUpDown = true;
      this.dtpWeekendStarts.Format = 8u;
      this.dtpWeekendStarts.CustomFormat = ValueFormatter.SystemTimeFormatShort;
      this.dtpWeekendStarts.Bounds = new Rectangle(150, 54, 70, 22);
      this.dtpWeekendStarts.Create();
      this.tiFriday.Location = new Point(73, 30);
      this.tiMondayToThursday.Location = new Point(73, 6);
      
      // Everything goes into pnlContent, whose controls InitializeContent then collects.
      this.pnlContent.Controls.Add(this.dtpWeekendEnds);
      this.pnlContent.Controls.Add(this.cbobxWeekendEnds);
      this.pnlContent.Controls.Add(this.tiSunday);
      this.pnlContent.Controls.Add(this.tiSaturday);
      this.pnlContent.Controls.Add(this.dtpWeekendStarts);
      this.pnlContent.Controls.Add(this.cbobxWeekendStarts);
      this.pnlContent.Controls.Add(this.tiFriday);
      this.pnlContent.Controls.Add(this.tiMondayToThursday);
      this.pnlContent.Controls.Add(this.lblWeekendEnds);
      this.pnlContent.Controls.Add(this.lblSunday);
      this.pnlContent.Controls.Add(this.lblSaturday);
      this.pnlContent.Controls.Add(this.lblWeekendStarts);
      this.pnlContent.Controls.Add(this.lblFriday);
      this.pnlContent.Controls.Add(this.lblMondayToThursday);
    }
    
    
    /// <summary>
    /// Re-lays out only when the panel's inner size differs from the cached one. Inputs sit at x=73
    /// unless the Monday to Thursday interval's right edge passes the inner width; the column then
    /// shifts left so that edge meets the width. For example, with width 200, Left 73 and interval
    /// width 140, Right is 213, so dlLeft is 60. The weekend-end label then gets width 60-3-2=55
    /// with auto height, and the pickers move to 137.
    /// </summary>
    private void doResize() {
      // Before InitializeContent creates the controls, cbobxWeekendEnds is null, so early resize
      // events do nothing.
      if (this.pnlContent != null && this.cbobxWeekendEnds != null) {
        int cWidth = this.pnlContent.InnerWidth;
        int cHeight = this.pnlContent.InnerHeight;
        if (cWidth != this.lastContWidth || cHeight != this.lastContHeight) {
          int dlLeft = 73;
          if ((this.tiMondayToThursday.Right) > cWidth) {
            dlLeft = cWidth - this.tiMondayToThursday.Width;
          }
          
          if (dlLeft < 73) {
            this.lblWeekendEnds.AutoHeight = true;
            this.lblWeekendEnds.Width = dlLeft - this.lblWeekendEnds.Left - 2;
          }
          else {
            this.lblWeekendEnds.AutoHeight = false;
          }
          
          int dpLeft = dlLeft + 77;
          this.tiMondayToThursday.Left = dlLeft;
          this.tiFriday.Left = dlLeft;
          this.cbobxWeekendStarts.Left = dlLeft;
          this.dtpWeekendStarts.Left = dpLeft;
          this.tiSaturday.Left = dlLeft;
          this.tiSunday.Left = dlLeft;
          this.cbobxWeekendEnds.Left = dlLeft;
          this.dtpWeekendEnds.Left = dpLeft;
          
          // Lets the panel update its own layout after the children move, then caches the size so
          // identical sizes are skipped.
          this.pnlContent.doResize();
          this.lastContWidth = cWidth;
          this.lastContHeight = cHeight;
        }
      }
    }
    protected override void OnPnlContentResize(EventArgs e) {
      this.doResize();
    }
    
    
    /// <summary>
    /// The cast needs the parent to be a FrmTalleNorMain; the main form performs the close.
    /// </summary>
    private void CloseMe() {
      FrmTalleNorMain f = (FrmTalleNorMain)this.ParentForm;
      f.closeFrmPeakTimes();
    }
    
    private void menuItemDone_Click(object sender, EventArgs e) {
      this.StoreValues();
      this.CloseMe();
    }
  }
}
