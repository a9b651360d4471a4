/*
 * Edits one setting, whether the current profile uses the home zone, through a single check box.
 * InitializeContent creates the check box once. On every call it then resizes and loads the box
 * from the USEHOMEZONE column of the profile row chosen by AppSettings.CurrentProfileID. On Done,
 * StoreValues writes the box back through the profile table and marks the profile dirty if the
 * value changed. When that row is the current profile, it also mirrors the value into AppSettings,
 * before the parent FrmTalleNorMain closes the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using Microsoft.WindowsMobile.Status;


namespace tallenor
{
	public class FrmTalleNorHomeZone : TalleNorSubForm
	{
        private AutoSizeCheckBox chkbxHomeZone;
        private MenuItem menuItemDone;

        private bool vbp = false;
        private bool initDone = false;
        #region members of TalleNorSubform

        public override string HelpText
        {
            get { return ResourcesUI.GetResourceString("FrmHomeZone.Help"); }
        }

        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);
            menuItemDone = new MenuItem();
            menuItemDone.Text = ResourcesUI.GetResourceString("FrmHomeZone.menuDone");
            menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);
            men.MenuItems.Add(menuItemDone);
        }

        /// <summary>
        /// Builds the check box only on the first call, and CollectControls runs after it has been
        /// added to pnlContent. Every call then resizes and reloads the box from the profile row.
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
        #endregion

        private int lastContWidth = 0;
        private int lastContHeight = 0;
		public FrmTalleNorHomeZone()
		{
            doClose = true;
            this.Bullet = globals.BulletRatePlan;
            this.Text = ResourcesUI.GetResourceString("FrmHomeZone.Head");
		}

        public FrmTalleNorHomeZone(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }
  
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #region Form properties
        private TalleNorProfileDT CurrentDataTable
        {
            get
            {
                return DbConn.CurrentProfilesDT;
            }
        }
	
        /// <summary>
        /// Reading moves the profile table's CurrentID to AppSettings.CurrentProfileID and returns
        /// the resulting row index, or -1 without a table. The setter ignores negative values.
        /// </summary>
        private int SelectedRow
        {
            get
            {
                if (this.CurrentDataTable != null)
                {
                    CurrentDataTable.CurrentID = AppSettings.CurrentProfileID;
                    return this.CurrentDataTable.CurrentRow;
                }
                return -1;
            }
            set
            {
                if (value >= 0)
                {
                    this.CurrentDataTable.CurrentRow = value;
                }
            }
        }

        private DataRowView CurrentDataRow
        {
            get
            {
                DataRowView drv = null;
                if (this.CurrentDataTable != null)
                {
                    int row = this.SelectedRow;
                    if (row >= 0)
                    {
                        drv = this.CurrentDataTable.DefaultView[row];
                    }
                }
                return drv;
            }
        }
        #endregion
       
        #region Form routines

        /// <summary>
        /// Copies USEHOMEZONE into the check box; with no table or no current profile row, the box
        /// keeps its previous state. The column must hold a bool, since a DBNull value makes the
        /// cast throw.
        /// </summary>
        private void FillValues()
        {
            vbp = true;
            if (this.CurrentDataTable != null)
            {
                DataRowView drv = this.CurrentDataRow;
                if (drv != null)
                {
                    if ((bool)drv["USEHOMEZONE"])
                    {
                        this.chkbxHomeZone.Checked = true;
                    }
                    else
                    {
                        this.chkbxHomeZone.Checked = false;
                    }
                }
            }
            vbp = false;
        }

        /// <summary>
        /// Commits the check box state through a cloned row and UpdateRow. Only on success does it
        /// flag the profile dirty, when the old and new values differ, and copy the value into the
        /// view row. The comparison must run before that copy, or every change would look
        /// unchanged.
        /// </summary>
        private void StoreValues()
        {
            if (this.CurrentDataTable != null)
            {
                DataRowView drv = this.CurrentDataRow;
                if (drv != null)
                {
                    DataRow eR = this.CurrentDataTable.CloneRow(drv.Row);
                    if (eR != null)
                    {
                        eR["USEHOMEZONE"] = chkbxHomeZone.Checked;
                        if (this.CurrentDataTable.UpdateRow(eR))
                        {
                            bool dirty = false;
                            if ((bool)drv["USEHOMEZONE"] != (bool)eR["USEHOMEZONE"])
                            {
                                dirty = true;
                            }
                            if (dirty)
                            {
                                // settings must apply to active profile !
                                AppSettings.CurrentProfileDirtyFlag = true;
                            }
                            drv["USEHOMEZONE"] = (bool)eR["USEHOMEZONE"];
                            // AppSettings keeps its own copy of the active profile's home zone
                            // flag, refreshed only when the edited row's ID matches. The unboxing
                            // cast requires ID to be stored as a uint.
                            if (AppSettings.CurrentProfileID == (uint)drv["ID"])
                            {
                                AppSettings.CurrentProfileUseHomezone = (bool)drv["USEHOMEZONE"];
                            }
                        }
                    }
                }
            }
        }

              

        /// <summary>
        /// Constructor for auto sized layout components
        /// </summary>

        private void InitializeComponentS()
        {
            this.chkbxHomeZone = new AutoSizeCheckBox();           
            this.pnlContent.Controls.Add(this.chkbxHomeZone);
            this.chkbxHomeZone.Location = new System.Drawing.Point(3, 6);
            this.chkbxHomeZone.Size = new System.Drawing.Size(132, 18);
            this.chkbxHomeZone.Text = ResourcesUI.GetResourceString("FrmHomeZone.chkbxHomeZone"); 
            this.chkbxHomeZone.CheckStateChanged += new System.EventHandler(this.chkbxHomeZone_CheckStateChanged);
        }
        #endregion
       
      
        #region layout and resize event handling
        /// <summary>
        /// Calls pnlContent.doResize only when the panel's inner size has changed since the last
        /// layout, and skips entirely until the check box exists. The starting size of 0 by 0 makes
        /// the first real size count as a change.
        /// </summary>
        private void doResize()
        {
            if ((pnlContent != null) && (chkbxHomeZone != null))
            {
                int wdth = pnlContent.InnerWidth;
                int hght = pnlContent.InnerHeight;
                if ((wdth != this.lastContWidth) || (hght != this.lastContHeight))
                {
                    this.pnlContent.doResize();
                    this.lastContWidth = wdth;
                    this.lastContHeight = hght;
                }
            }
        }

        protected override void OnPnlContentResize(EventArgs e)
        {
            doResize();
        }
        #endregion

        #region menu handling

        /// <summary>
        /// The parent must be a FrmTalleNorMain, or the cast throws.
        /// </summary>
        private void CloseMe()
        {
            FrmTalleNorMain mP = (FrmTalleNorMain)ParentForm;
            mP.closeFrmHomeZone();
        }

        /// <summary>
        /// Saves before closing, so leaving through Done is what stores the check box state.
        /// </summary>
        private void menuItemDone_Click(object sender, System.EventArgs e)
        {
            StoreValues(); 
            CloseMe();
        }
    
        private void chkbxHomeZone_CheckStateChanged(object sender, EventArgs e)
        {
        }
        #endregion

      
	}
}
