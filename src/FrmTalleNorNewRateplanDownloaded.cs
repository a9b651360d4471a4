/*
 * Shows a dialog after a rate plan profile has been downloaded, offering to update the active
 * profile, create a new one, or cancel. The downloaded XML is read from
 * AppSettings.DownloadedProfileXML, and Cancel clears that setting before closing. Both buttons
 * call ImportProfile, which imports the XML through DbConn, moves the SIM's IMSI and active flag
 * to the new profile, optionally copies the call log and, when updating, deletes the old profile.
 * On a successful import it also flips the lowest bit of a registry value. doResize stacks the
 * explanation labels and centred buttons vertically.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using Microsoft.WindowsMobile.PocketOutlook;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
    public class FrmTalleNorNewRateplanDownloaded : TalleNorSubForm
    {
        /// <summary>
        /// Declared but never set in the code shown here.
        /// </summary>
        bool vbp = false;

        bool initDone = false;
        private AutoSizeLabel lblDecide;

        /// <summary>
        /// Inner panel size seen by the last doResize that did work; starting at 0 forces the first
        /// real layout.
        /// </summary>
        int lastContWidth = 0;
        int lastContHeight = 0;

        private TalleNorButton btnCreateNew;
        private AutoSizeLabel lblCreateNew;
        private TalleNorButton btnUpdateActive;
        private AutoSizeLabel lblUpdateActive;
        private MenuItem menuItemCancel;

        #region Form Handling

        public FrmTalleNorNewRateplanDownloaded()
        {
            // Marks the form as dialog-style; closing is still done through the main form in
            // CloseMe.
            isDialogStyle = true;
            doClose = true;

            this.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.Head");
        }

        public FrmTalleNorNewRateplanDownloaded(TalleNorForm parent)
            : this()
        {
            this.ParentForm = parent;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the three labels and two buttons once; their bounds are starting values that
        /// doResize repositions.
        /// </summary>
        private void InitializeComponentS()
        {
            this.lblCreateNew = new tallenor.AutoSizeLabel();
            this.btnCreateNew = new tallenor.TalleNorButton();
            this.lblUpdateActive = new tallenor.AutoSizeLabel();
            this.btnUpdateActive = new tallenor.TalleNorButton();
            this.lblDecide = new tallenor.AutoSizeLabel();


            this.pnlContent.Controls.Add(this.lblCreateNew);
            this.pnlContent.Controls.Add(this.btnCreateNew);
            this.pnlContent.Controls.Add(this.lblUpdateActive);
            this.pnlContent.Controls.Add(this.btnUpdateActive);
            this.pnlContent.Controls.Add(this.lblDecide);



            // 
            // lblCreateNew
            // 
            this.lblCreateNew.AutoHeight = true;
            this.lblCreateNew.Bounds = new Rectangle(3, 145, 220, 30);
            this.lblCreateNew.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.lblCreateNew");
            this.lblCreateNew.TextAlign = ContentAlignment.TopCenter;
            // 
            // btnCreateNew
            //
            this.btnCreateNew.BtnState = false;
            this.btnCreateNew.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.btnCreateNew.Bounds = new Rectangle(52, 117, 140, 22);
            this.btnCreateNew.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.btnCreateNew");
            this.btnCreateNew.Toogle = false;
            this.btnCreateNew.ToogleAndHold = false;
            this.btnCreateNew.Click += new System.EventHandler(this.btnCreateNew_Click);
            // 
            // lblUpdateActive
            // 
            this.lblUpdateActive.AutoHeight = true;
            this.lblUpdateActive.Bounds = new Rectangle(3, 81, 220, 30);
            this.lblUpdateActive.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.lblUpdateActive");
            this.lblUpdateActive.TextAlign = ContentAlignment.TopCenter;
            // 
            // btnUpdateActive
            // 
            this.btnUpdateActive.BtnState = false;
            this.btnUpdateActive.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.btnUpdateActive.Bounds = new Rectangle(41, 53, 174, 22);
            this.btnUpdateActive.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.btnUpdateActive");
            this.btnUpdateActive.Toogle = false;
            this.btnUpdateActive.ToogleAndHold = false;
            this.btnUpdateActive.Click += new System.EventHandler(this.btnUpdateActive_Click);
            // 
            // lblDecide
            // 
            this.lblDecide.AutoHeight = true;
            this.lblDecide.Bounds = new Rectangle(3, 7, 220, 40);
            this.lblDecide.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.lblDecide");
            this.lblDecide.TextAlign = ContentAlignment.TopCenter;
        }

        public override string HelpText
        {
            get
            {
                return ResourcesUI.GetResourceString( "FrmNewRateplanDownloaded.Help" );
            }
        }

        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);

            this.menuItemCancel = new MenuItem();
            this.menuItemCancel.Text = ResourcesUI.GetResourceString("FrmNewRateplanDownloaded.menuCancel");
            this.menuItemCancel.Click += new System.EventHandler(this.menuItemCancel_Click);

            men.MenuItems.Add(this.menuItemCancel);
        }


        #endregion


        #region Initialize and Resize

        /// <summary>
        /// Uses the panel's inner size and only re-lays out when it changed since the last call.
        /// </summary>
        private void doResize()
        {
            if ((pnlContent == null) || (lblDecide == null))
            {
                return;
            }

            int pnlWidth = pnlContent.InnerWidth;
            int pnlHeight = pnlContent.InnerHeight;

            if ((pnlWidth != lastContWidth) ||
                 (pnlHeight != lastContHeight))
            {
                // Labels get the inner width minus 6 pixels of margin.
                lblDecide.Width = pnlWidth - 6;
                lblUpdateActive.Width = pnlWidth - 6;
                lblCreateNew.Width = pnlWidth - 6;

                // Each control is placed below the previous one's bottom, so AutoHeight labels
                // that grow push everything under them down.
                btnUpdateActive.Top = lblDecide.Bottom + 10;
                // Buttons are centred horizontally: inner width 240 and button width 174 give Left
                // = 33.
                btnUpdateActive.Left = (pnlWidth - btnUpdateActive.Width) / 2;

                lblUpdateActive.Top = btnUpdateActive.Bottom + 2;

                btnCreateNew.Top = lblUpdateActive.Bottom + 10;
                btnCreateNew.Left = (pnlWidth - btnCreateNew.Width) / 2;

                lblCreateNew.Top = btnCreateNew.Bottom + 2;


                pnlContent.doResize();

                lastContWidth = pnlWidth;
                lastContHeight = pnlHeight;
            }

        }

        override protected void  OnPnlContentResize( EventArgs e)
        {
	        doResize();
        }

        /// <summary>
        /// Controls are built only on the first call; later calls just re-check the layout.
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
        }
        #endregion

        #region Action Handling

        private void CloseMe()
        {
            FrmTalleNorMain parent = (FrmTalleNorMain)ParentForm;
            parent.closeFrmNewRateplanDownloaded();
        }

        /// <summary>
        /// Clearing the stored XML drops the downloaded profile without importing it.
        /// </summary>
        private void menuItemCancel_Click(object sender, EventArgs e)
        {
            AppSettings.DownloadedProfileXML = "";
            CloseMe();
        }

        /// <summary>
        /// Does nothing when no XML is stored; update selects whether the profile previously tied
        /// to the SIM's IMSI is deleted after the import.
        /// </summary>
        private void ImportProfile(bool update)
        {
            if (AppSettings.DownloadedProfileXML != "")
            {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();

                uint newProfileID = 0;

                // The XML is copied into native memory for the import call and freed right after
                // it, whatever the result.
                IntPtr p = Memory.StringAlloc(AppSettings.DownloadedProfileXML);
                int Rv = DbConn.tallenor_importXML(p, false, ref newProfileID, AppSettings.DeviceIsGSM, AppSettings.DeviceIsCDMA);
                Memory.StringFree(p);

                if (Rv == DbConn.ERROR_SUCCESS)
                {
                    DbConn.CurrentProfilesDT = null;

                    AppSettings.CurrentProfileID = 0;
                    AppSettings.CurrentProfileID = AppSettings.CurrentProfileID;

                    string currentIMSI = AppSettings.SimCardIMSI;
                    // Profile that currently owns the SIM's IMSI; if the import returned that same
                    // profile, the value is zeroed so no log copy or IMSI move follows.
                    uint currentIMSIProfID = AppSettings.ProfileIDwithIMSI(currentIMSI);
                    // wenn das importierte profil die HW IMSI besitzt
                    if (newProfileID == currentIMSIProfID)
                    {
                        //wird die alte verwendung anein testkarten-profil nicht aufrechterhalten
                        //d. h. das neue (update- oder kopierte ) Profil erstzt es
                        currentIMSIProfID = 0;
                    }

                    // Call log copying needs both profiles, for example old profile 3 and new
                    // profile 7 copies from 3 to 7.
                    if ((newProfileID > 0) && (currentIMSIProfID > 0))
                    {
                        DbConn.tallenor_duplicateCallLog(currentIMSIProfID, newProfileID);
                    }

                    // tallenor_dupliateCallLog changes the link
                    TalleNorProfileDT curr = DbConn.CurrentProfilesDT;

                    // new IMSI is activated with the profile (profile was not selected)
                    // remove the IMSI from old active profile
                    // delete the old profile (update install)
                    if (newProfileID > 0)
                    {
                        curr.CurrentID = newProfileID;
                        DataRowView dr = curr.CurrentDataRow;
                        if (dr != null)
                        {
                            // All active flags are cleared before the new profile gets the IMSI
                            // and the active flag, so only one profile is left active.
                            curr.ClearAllIsActiveFlags();
                            dr["IMSI"] = currentIMSI;
                            dr["ISACTIVE"] = true;
                            curr.UpdateCurrentRow();

                            // curr is re-read from DbConn.CurrentProfilesDT after the null
                            // assignment, and the later steps use that value.
                            DbConn.CurrentProfilesDT = null;
                            curr = DbConn.CurrentProfilesDT;


                            if (currentIMSIProfID > 0)
                            {
                                curr.CurrentID = currentIMSIProfID;
                                dr = curr.CurrentDataRow;
                                if (dr != null)
                                {
                                    dr["IMSI"] = "";
                                    curr.UpdateCurrentRow();
                                }

                                // With update set, the old profile is unmounted and deleted, and
                                // its table row is removed only if the database delete succeeds;
                                // otherwise the old profile stays, just without an IMSI.
                                if (update)
                                {
                                    DbConn.tallenor_unmount(currentIMSIProfID);
                                    int Rv1 = DbConn.tallenor_deleteProfile(currentIMSIProfID);
                                    if (Rv1 == DbConn.ERROR_SUCCESS)
                                    {
                                        curr.CurrentID = currentIMSIProfID;
                                        curr.DeleteCurrentRow();
                                    }
                                }
                            }
                        }

                        // The new profile becomes current and active, and the dirty flag is set.
                        curr.CurrentID = newProfileID;
                        AppSettings.SwitchToProfile(newProfileID);
                        AppSettings.CurrentProfileDirtyFlag = true;
                    }
                    RegistryState acd = new RegistryState("HKEY_CURRENT_USER\\Software\\Ralvato\\CymeLin",
                                        "AcdCommand", true);
                    // Flips bit 0 of the AcdCommand value on every successful import, for example
                    // 6 becomes 7 and 7 becomes 6.
                    int command = (int)acd.CurrentValue;
                    if ((command & 0x0001) == 1)
                    {
                        acd.CurrentValue = (int)(command & 0xfffffffe);
                        // Sleep(0) gives up the rest of the current time slice to other threads.
                        Thread.Sleep(0);
                    }
                    else
                    {
                        acd.CurrentValue = command | 0x0001;
                        Thread.Sleep(0);
                    }
                }

                Cursor.Current = Cursors.Default;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Imports as an update of the active profile, then closes the dialog whether or not the
        /// import succeeded.
        /// </summary>
        private void btnUpdateActive_Click(object sender, EventArgs e)
        {
            ImportProfile(true);
            CloseMe();
        }

        /// <summary>
        /// Imports as a new profile and keeps the old one, then closes the dialog.
        /// </summary>
        private void btnCreateNew_Click(object sender, EventArgs e)
        {
            ImportProfile(false);
            CloseMe();
        }

        #endregion
   }
}
