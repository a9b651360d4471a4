/*
 * Edits or deletes one holiday entry in the holiday table that DbConn currently exposes. The row
 * being edited is whichever row that table marks as current; this form never chooses the row.
 * InitializeContent builds the description box and the date picker once, then loads NAME and
 * HOLIDAY from the current DefaultView row each time the form is shown. Done writes the values
 * back through a cloned row and UpdateRow, then closes. Delete removes the current row and closes.
 * Both paths raise the profile dirty flag only when the stored data actually changed.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace tallenor
{
// **************************************************************************
// class FrmTalleNorAddEditHoliday
// **************************************************************************
   public class FrmTalleNorAddEditHoliday : TalleNorSubForm
      {
      /// <summary>
      /// The help text is looked up in the resources on every read, so a change of language takes
      /// effect immediately.
      /// </summary>
      public override string HelpText
         {get {return ResourcesUI.GetResourceString("FrmEditHoliday.Help");}
         }

      private AutoSizeLabel lblDescription;
      private TalleNorTextBox tboDescription;
      private AutoSizeLabel lblDate;
      /// <summary>
      /// This is a native date picker. It has to be created explicitly with Create() once its
      /// position and size are set.
      /// </summary>
      private NativeDateTimePicker DTP;
      private bool vbp = false;

      private MenuItem menuItemDone;
      private MenuItem menuItemMenu;
      private MenuItem menuItemDeleteHoliday;

      /// <summary>
      /// Done is the left menu entry. A second menu entry holds a submenu whose only item is the
      /// delete command.
      /// </summary>
      public override void SetMenu(MainMenu men)
         {
         base.SetMenu(men);
         
         this.menuItemDone = new System.Windows.Forms.MenuItem();
         this.menuItemMenu = new System.Windows.Forms.MenuItem();

         this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmEditHoliday.menuDone");
         this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

         this.menuItemMenu.Text = ResourcesUI.GetResourceString("FrmEditHoliday.menuMenu");
         this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);

         this.menuItemDeleteHoliday = new System.Windows.Forms.MenuItem();
         this.menuItemDeleteHoliday.Text = ResourcesUI.GetResourceString("FrmEditHoliday.menuDeleteHoliday");
         this.menuItemDeleteHoliday.Click += new System.EventHandler(this.menuItemDeleteHoliday_Click);

         menuItemMenu.MenuItems.Add(menuItemDeleteHoliday);
         men.MenuItems.Add(menuItemDone);
         men.MenuItems.Add(menuItemMenu);
         }

      
      bool initDone = false;
      /// <summary>
      /// FillValues runs on every call, not just the first one, so reopening the form shows
      /// whichever row is current at that time.
      /// </summary>
      public override void InitializeContent()
         {
         if (!initDone)
            {
            initDone = true;
            InitializeComponentS();
            pnlContent.CollectControls();
            doResize();
            }
         doResize();
         FillValues();
         }
      
      /// <summary>
      /// The form is styled as a dialog and is closed rather than kept open when left.
      /// </summary>
      public FrmTalleNorAddEditHoliday()
         {
         isDialogStyle = true;
         doClose = true;
         Text = ResourcesUI.GetResourceString("FrmEditHoliday.Head");
         }

      public FrmTalleNorAddEditHoliday(TalleNorForm parent)
         :this()
         {
         ParentForm = parent;
         }

      protected override void Dispose(bool disposing)
         {
         base.Dispose(disposing);
         }
      
      /// <summary>
      /// The native picker is given its format and bounds before Create(), because those values are
      /// needed when the native control is built.
      /// </summary>
      private void InitializeComponentS()
         {
         lblDescription = new AutoSizeLabel();
         tboDescription = new TalleNorTextBox();
         lblDate = new AutoSizeLabel();
         DTP = new NativeDateTimePicker();
         
         lblDate.Location = new System.Drawing.Point(3, 57);
         lblDate.Size = new System.Drawing.Size(42, 20);
         lblDate.Text = ResourcesUI.GetResourceString("FrmEditHoliday.lblDate")+":";

         DTP.Format = 2;
         DTP.Location = new System.Drawing.Point(42, 54);
         DTP.Size = new System.Drawing.Size(122, 21);
         DTP.Create();

         tboDescription.Location = new System.Drawing.Point(3, 24);
         tboDescription.Size = new System.Drawing.Size(218, 21);

         lblDescription.AutoHeight = true;
         lblDescription.Location = new System.Drawing.Point(3, 7);
         lblDescription.Size = new System.Drawing.Size(220, 20);
         lblDescription.Text = ResourcesUI.GetResourceString("FrmEditHoliday.lblDescription")+":";

         pnlContent.Controls.Add(DTP);
         pnlContent.Controls.Add(lblDate);
         pnlContent.Controls.Add(tboDescription);
         pnlContent.Controls.Add(lblDescription);
         }
      
      /// <summary>
      /// The table is fetched from DbConn on every access. A table that DbConn replaces is
      /// therefore picked up without caching it here.
      /// </summary>
      private TalleNorHolidayDT CurrentDataTable
         {get {return DbConn.CurrentHolidaysDT;}
         }
      /// <summary>
      /// This returns -1 when no holiday table is loaded. Callers treat any negative value as
      /// meaning there is no row.
      /// </summary>
      private int SelectedRow
         {get 
            {
            TalleNorHolidayDT cds = CurrentDataTable;
            if (cds != null)
               return cds.CurrentRow;
            else
               return -1;
            }
         set
            {
            // Negative values are ignored, so the table's current row cannot be cleared through
            // this setter.
            if (value >= 0)
               CurrentDataTable.CurrentRow = value;
            }
         }
      /// <summary>
      /// The index is applied to DefaultView, so it refers to the sorted or filtered view order and
      /// not to the raw row order. The result is null when there is no table or no current row.
      /// </summary>
      private DataRowView CurrentDataRow
         {get 
            {
            DataRowView ret = null;
            TalleNorHolidayDT cds = CurrentDataTable;
            if (cds != null)
               {
               int row = this.SelectedRow;
               if (row >= 0)
                  ret = cds.DefaultView[row];
               }
            return ret;
            }
         }

      /// <summary>
      /// If there is no current row, the controls keep whatever they showed before.
      /// </summary>
      private void FillValues()
         {
         vbp = true;
      
         DataRowView drv = this.CurrentDataRow;
         if (drv != null)
            {
            this.tboDescription.Text = (string) drv["NAME"];
            // HOLIDAY is stored as a UTC Windows file time (a 64-bit long), so it is converted
            // here. ToFileTimeUtc converts it back in StoreValues.
            this.DTP.Value = DateTime.FromFileTimeUtc((long)drv["HOLIDAY"]);
            }
         vbp = false;
         }


      /// <summary>
      /// The new values go into a clone of the row and are committed through UpdateRow. The view
      /// row is changed only after the update succeeds, so a failed update leaves both the table
      /// and the view unchanged.
      /// </summary>
      private void StoreValues()
         {
         DataRowView drv = this.CurrentDataRow;
         if (drv != null)
            {
            DataRow ROW;
            ROW = CurrentDataTable.CloneRow(drv.Row);
            if (ROW != null)
               {
               // Saving always clears NEWRECORD, so a freshly added holiday becomes an ordinary
               // record on its first save.
               ROW["NEWRECORD"] = false;
               ROW["NAME"] = this.tboDescription.Text;
               ROW["HOLIDAY"] = this.DTP.Value.ToFileTimeUtc();
            
               if (CurrentDataTable.UpdateRow(ROW))
                  {
                  bool doDirty = false;
                  // The dirty flag is raised only for a new record or a changed date. Changing
                  // only the description is saved, but the profile is not marked dirty.
                  if ((bool)drv["NEWRECORD"])
                     doDirty = true;
                  // This comparison reads drv before the copy-back below. If the order were
                  // swapped, drv and ROW would always match and date changes would never set the
                  // flag.
                  if ((long)drv["HOLIDAY"] != (long)ROW["HOLIDAY"])
                     doDirty = true;
                              
                  if (doDirty)
                     AppSettings.CurrentProfileDirtyFlag = true;
                  
                  // The saved values are mirrored into the view row so that lists bound to the
                  // view show them without reloading.
                  drv["NEWRECORD"] = false;
                  drv["NAME"] = (string)ROW["NAME"];
                  drv["HOLIDAY"] = (long)ROW["HOLIDAY"];
                  }
               }
            }
         }

      int lastContWidth = 0;
      int lastContHeight = 0;

      
      /// <summary>
      /// This stacks the controls vertically below the description label, which stretches to the
      /// panel width. The work is redone only when the panel's inner size changes.
      /// </summary>
      private void doResize()
         {
            if (pnlContent != null && lblDescription != null)
               {
               int newWidth;
               int newHeight;
               // Platz in Content
               newWidth = pnlContent.InnerWidth;
               newHeight = pnlContent.InnerHeight;

               if (newWidth != lastContWidth || newHeight != lastContHeight)
                  {
                  // Because the label starts at x=3, subtracting 6 leaves a 3-pixel margin on each
                  // side. An AutoHeight label may then grow taller, which shifts everything placed
                  // below it.
                  this.lblDescription.Width = (newWidth-6);
                  this.tboDescription.Top	= lblDescription.Bottom + 4;
                  int newTop = tboDescription.Bottom + 12;
                  this.lblDate.Top	= newTop;
                  // The picker sits 3 pixels higher than the date label so their text lines up,
                  // and it starts 8 pixels to the right of the label.
                  DTP.Top = newTop - 3;
                  DTP.Left = lblDate.Right + 8;
                  pnlContent.doResize();
                  lastContWidth = newWidth;
                  lastContHeight = newHeight;
                  }
               }
         }

      protected override void OnPnlContentResize(EventArgs e)
         {
         doResize();
         }
      
      /// <summary>
      /// ParentForm must be the main form. The main form then closes this dialog.
      /// </summary>
      private void CloseMe()
         {
         FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
         main.closeFrmAddEditHoliday();
         }

      
      
      /// <summary>
      /// The values are stored before closing so that the current row is still valid when they are
      /// written.
      /// </summary>
      private void menuItemDone_Click(object sender, EventArgs e)
         {
         this.StoreValues();
         this.CloseMe();
         }
      private void menuItemMenu_Click(object sender, EventArgs e)
         {
         }

      
      /// <summary>
      /// The dirty flag is raised only when DeleteCurrentRow reports success. The form closes
      /// whether or not anything was deleted.
      /// </summary>
      private void menuItemDeleteHoliday_Click(object sender, EventArgs e)
         {
         TalleNorHolidayDT cds = this.CurrentDataTable;
         if (cds != null)
            {
            if (cds.DeleteCurrentRow())
               AppSettings.CurrentProfileDirtyFlag = true;
            }
         this.CloseMe();
         }
      }
}
