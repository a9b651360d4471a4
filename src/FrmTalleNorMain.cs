/*
 * Runs the application's main window: the entry point, a header strip for ad content, and a
 * content panel with a status display and six graphic buttons. Full-width sub forms open on top of
 * it. Each sub form is created once on demand, cached in its own field and pushed onto m_SubForms,
 * whose last entry is the active one for focus, menu and activation; m_OpenSubForms tracks every
 * live instance so resizes reach hidden ones too. Two registry values are watched: one carries
 * bit-flag commands handled one bit per call, the other shuts the application down when it becomes
 * nonzero. Layout waits for the first paint, then uses either a 2x3 button grid or a scrolling
 * row, depending on panel height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	/// <summary>
	/// Main form and coordinator for every sub form: sub forms call back into its public open,
	/// close and switch methods, and it routes focus, the shared menu and activation to whichever
	/// sub form is on top of the stack.
	/// </summary>
	public class FrmTalleNorMain : TalleNorForm
	{
        #region Entry point

        /// <summary>
        /// Process entry point: nothing is shown unless AppSettings reports a valid installation.
        /// Any exception that escapes first-start setup or the message loop is reported only by its
        /// message, and then the process ends.
        /// </summary>
        static void Main()
        {
            if (AppSettings.CheckInstallationValid())
            {
                try
                {
                    // First-start setup runs inside the try, so a failure there is reported the
                    // same way as one raised by the form itself.
                    AppSettings.InitFirstStart();
                    Application.Run(new FrmTalleNorMain());
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

		#endregion

        #region Events / Properties

        // ACD streaming event registration
        private Microsoft.WindowsMobile.Status.RegistryState AcdCommand;
        private Microsoft.WindowsMobile.Status.RegistryState ScMode;

        // Windows
        private System.Windows.Forms.Panel AdWindow;
        private System.Windows.Forms.PictureBox AdImage;


		// help objects
		private System.Collections.ArrayList m_OpenSubForms;
		private System.Collections.ArrayList m_SubForms;

        // Content Panel
        private TalleNorPanel pnlContent;	

	    // Sub Components
		private TalleNorStatusDisplay StatusDisplay;

		// Buttons
		private TalleNorGraphicButton btnCallLog;
		private TalleNorGraphicButton btnMyBill;
		private TalleNorGraphicButton btnRatePlan;
		private TalleNorGraphicButton btnPrefs;
		private TalleNorGraphicButton btnSetup;
	    private TalleNorGraphicButton btnShare;
        private TalleNorGraphicButton btnArrowLeft;
        private TalleNorGraphicButton btnArrowRight;

        // Quick Menu
        private TalleNorQuickMenu QuickMenu;

        // Click Area
        private InvisibleArea CloseQuickMenuArea;

		// Messages
		private System.Windows.Forms.TextBox MessageText;

        #endregion

        #region Constructor and Dispose

		public FrmTalleNorMain()
		{
            // define settings
            AppSettings.MainForm = this;
            AppSettings.AcdCountDown = AppSettings.AcdCountDown;
            AppSettings.AcdCountDownSeconds = AppSettings.AcdCountDownSeconds;
            AppSettings.AcdLastCallInfo = AppSettings.AcdLastCallInfo;
            AppSettings.AcdAppearance = 1;
            AppSettings.StoreAcdSettings();

            // messages
            AppSettings.showMsg = false;
            // AdRequired starts true and is turned off only when the message pane is enabled,
            // because that pane takes over the ad strip; with showMsg set to false just above, the
            // ad launcher path below is taken.
            AppSettings.AdRequired = true;

            if (AppSettings.showMsg)
            {
                AppSettings.AdRequired = false;
            }

            // wait
            Cursor.Current = Cursors.WaitCursor;

            // profile ID
            AppSettings.CurrentProfileID = AppSettings.CurrentProfileID;
			// help objects
			m_OpenSubForms = new System.Collections.ArrayList();
			// m_SubForms is the stack of shown sub forms, with the last entry on top (see
			// ActiveSubForm). m_OpenSubForms holds every instance that still exists, shown or
			// hidden, so doResize can size them all.
			m_SubForms = new System.Collections.ArrayList();

            showRalvato = true;
            showAds = true;

			// initialize contents
			InitializeComponentS();

			// Store main buttons
			MainButton[0] = btnCallLog;
			MainButton[1] = btnMyBill;
			MainButton[2] = btnRatePlan;
			MainButton[3] = btnPrefs;
			MainButton[4] = btnSetup;
			MainButton[5] = btnShare;

            // Initialize Menu
			this.Menu = new MainMenu();
			// One menu instance is shared by the main form and all sub forms; SetSubFormMenu later
			// hands this same instance to whichever form is active.
			SetMenu(this.Menu);

            // Set Quick Menu Parent Form
            QuickMenu.ParentForm = this;

            // AD Image
            AdImage.Image = globals.Clouds1;

            // turn "error message" off when opening
            AppSettings.ShowSomaLauncherError = false;

            // initialize soma ad launcher
            if (AppSettings.AdRequired)
            {
                // The launcher window is created and started whether or not ads are enabled,
                // because its error number is read below to decide on the welcome screen; it only
                // becomes a visible child of the header strip when ads are enabled.
                AppSettings.SomaLauncherWindow = new TalleNorSomaLauncherWindow(AppSettings.FileLocation + AppSettings.ProgramFileName);
                AppSettings.SomaLauncherWindow.Bounds =
                     new Rectangle(0, 0, AdWindow.Width, AdWindow.Height);
                AppSettings.SomaLauncherWindow.StartLauncher();

                // Only with ads enabled does the launcher become a child of AdWindow, brought in
                // front of the placeholder cloud image.
                if (AppSettings.AdEnabled)
                {
                    AdWindow.Controls.Add(AppSettings.SomaLauncherWindow);
                    AppSettings.SomaLauncherWindow.BringToFront();
                }
            }

            if (AppSettings.SomaLauncherWindow != null)
            {
                SomaError = AppSettings.SomaLauncherWindow.ErrorNumber;
            }

            // is this the first start of cymelin ?
            bool firstStart = AppSettings.CheckFirstStart();

            // show welcome screen
            bool showWelcomeImage = false;
            // The welcome sub form appears only on a first start and only when the launcher
            // reported an error number from 1 to 4. The stored error number keeps its field
            // default of -1 when no launcher window exists, so without a launcher the welcome path
            // is skipped and the first start is marked done at once.
            if (firstStart && (SomaError > 0 && SomaError < 5))
            {
                AppSettings.StoreDeviceInfo();
                // Unlike the other sub forms, the welcome form is placed at (0,0) with the full
                // form height, covering the header strip too; doResize keeps this by giving forms
                // at Top 0 the full height.
                this.refFrmWelcome = new FrmTalleNorWelcome(this);
                this.refFrmWelcome.Location = new Point(0, 0);
                this.refFrmWelcome.Width = this.Width;
                this.refFrmWelcome.Height = this.Height;
                this.refFrmWelcome.Parent = this;

                // The welcome form goes through the same steps as addSubForm: content hidden,
                // shown, initialized, moved to the top of both lists and given the menu. It skips
                // the wait cursor, focusing and ad change, and its content stays hidden until the
                // main form itself has been shown below.
                this.hideQuickMenu(false);

                this.refFrmWelcome.pnlContent.Visible = false;
                this.refFrmWelcome.Show();
                this.refFrmWelcome.BringToFront();
                this.refFrmWelcome.Refresh();
                this.refFrmWelcome.InitializeContent();
                // Remove-then-add moves an existing entry to the end, so neither list holds
                // duplicates and the welcome form becomes the active sub form.
                if (this.m_SubForms.Contains(this.refFrmWelcome))
                    this.m_SubForms.Remove(this.refFrmWelcome);
                this.m_SubForms.Add(this.refFrmWelcome);
                if (this.m_OpenSubForms.Contains(this.refFrmWelcome))
                    this.m_OpenSubForms.Remove(this.refFrmWelcome);
                this.m_OpenSubForms.Add(this.refFrmWelcome);
                this.refFrmWelcome.SetMenu(this.Menu);

                showWelcomeImage = true;
            }
            else    // no welcome wizard shown
            {
                // Without the welcome wizard the first-start marker is set here; on the welcome
                // path this method never makes the call.
                AppSettings.SetFirstStart();
            }

            // The status display was created hidden in InitializeComponentS and is only shown now,
            // after the sub form setup above.
            this.StatusDisplay.Visible = true;
            this.Show();
            this.BringToFront();

            this.Refresh();
            if (showWelcomeImage)
            {
                // Changing the width by one and back raises the welcome form's resize handling now
                // that the main form is on screen; only then is its content panel revealed and
                // repainted.
                this.refFrmWelcome.Width = this.refFrmWelcome.Width - 1;
                this.refFrmWelcome.Width = this.refFrmWelcome.Width + 1;
                this.refFrmWelcome.pnlContent.Visible = true;
                this.refFrmWelcome.Refresh();
            }

            // Pending messages are processed here so the show, resize and paint work above
            // completes before the status display is refreshed and the launcher is checked again.
            Application.DoEvents();

            this.StatusDisplay.Refresh();

            //resume error msg
            AppSettings.ShowSomaLauncherError = true;

            // After the first paint the launcher is sized to the final header strip. If it reports
            // an error, the error is shown now that error display has been re-enabled. Otherwise
            // the placeholder image is disposed and set to null, which is why later code checks
            // AdImage for null before using it.
            if (AppSettings.SomaLauncherWindow != null)
            {
                AppSettings.SomaLauncherWindow.Bounds =
                                new Rectangle(0, 0, AdWindow.Width, AdWindow.Height);
                if (AppSettings.SomaLauncherWindow.IsError)
                {
                    AppSettings.SomaLauncherWindow.ShowError(AppSettings.SomaLauncherWindow.ErrorNumber,
                                                                AppSettings.SomaLauncherWindow.ErrorCode);

                }
                else
                {
                    AdImage.Dispose();
                    AdImage = null;

                }
            }

            // watch registry values with ACD
            // ACD streaming events
            if (Registry.CC_2_0_RegGetValue("AcdCommand", 0) == 0)
            {
                // When the read gives 0, 0 is written, so the value is stored before the watcher
                // below attaches to it; any nonzero value is left in place for
                // checkAcdCommandChange to handle.
                Registry.CC_2_0_RegSetValue("AcdCommand", 0);
            }

            // With AnyChange the watcher raises AcdCommand_Changed on every change of the value,
            // and checkAcdCommandChange itself writes this value whenever it clears a bit.
            this.AcdCommand = new RegistryState(@"HKEY_CURRENT_USER\Software\Ralvato\CymeLin", "AcdCommand", true);
            this.AcdCommand.ComparisonType = StatusComparisonType.AnyChange;
            this.AcdCommand.Changed += new ChangeEventHandler(AcdCommand_Changed);

            if (Registry.CC_2_0_RegGetValue("Scmode", 0) == 0)
            {
                Registry.CC_2_0_RegSetValue("Scmode", 0);
            }


            // The second watcher drives ScMode_Changed, which closes the whole application when
            // the value becomes nonzero.
            this.ScMode = new RegistryState(@"HKEY_CURRENT_USER\Software\Ralvato\CymeLin", "Scmode", true);
            this.ScMode.ComparisonType = StatusComparisonType.AnyChange;
            this.ScMode.Changed += new ChangeEventHandler(ScMode_Changed);

            // set cursor to default
            Cursor.Current = Cursors.Default;

            // start event tracker
            if (AppSettings.AdEnabled)
            {
                // With ads enabled, any command bits already present in the value are processed
                // once here, without waiting for a change; then a separate tracker executable from
                // the install folder is started.
                checkAcdCommandChange();
                TalleNorProcess.Execute(AppSettings.FileLocation + "SMAATOEVENTTRACKER.EXE", "", true);
            }

            // we do need this to continue the initialization process
            initDone = true;
		}

		/// <summary>
		/// Closing the main form ends the application's message loop, taking any sub forms still
		/// alive with it; OnClosing has already stopped the launcher by this point.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
				Application.Exit();
		}

        public override void SetMenu(MainMenu men)
        {
            base.SetMenu(men);
        }

        /// <summary>
        /// Closes the main form from a menu item, swallowing any exception from closing; closing
        /// then runs OnClosing and OnClosed, which exits the application.
        /// </summary>
        private void menuItemEmpty_Click(object sender, EventArgs e)
        {
            try
            {
                AppSettings.MainForm.Close();
            }
            catch
            {
            }
        }

        #region private fields..

        System.Random m_rnd = new System.Random();

        int cloudsNr = 1;

        /// <summary>
        /// Launcher error number copied in the constructor; -1 means no launcher window existed,
        /// and that value keeps the welcome screen from appearing.
        /// </summary>
        int SomaError = -1;

        // Sub forms
        private TalleNorSubForm refFrmNewSimcardDetected = null;
        /// <summary>
        /// Each of these fields caches one sub form. It is null until its open method first creates
        /// the form, and returns to null only when removeSubForm disposes a form whose doClose is
        /// set; a form that is only hidden keeps its instance and is reused on the next open.
        /// </summary>
        private TalleNorSubForm refFrmNewNetworkDetected = null;
        private TalleNorSubForm refFrmWelcome = null;
        private TalleNorSubForm refFrmNewRateplanDownloaded = null;
        private TalleNorSubForm refFrmDownloadRateplan = null;
        private TalleNorSubForm refFrmProfileSetupWizard = null;
        private TalleNorSubForm refFrmLocationSetupWizard = null;
        private TalleNorSubForm refFrmAbout = null;
        private TalleNorSubForm refFrmCallLog = null;
        private TalleNorSubForm refFrmMyBill = null;
        private TalleNorSubForm refFrmCallDetails = null;
        private TalleNorSubForm refFrmPrefs = null;
        private TalleNorSubForm refFrmAfterCallDisplay = null;
        private TalleNorSubForm refFrmStatusDisplay = null;
        private TalleNorSubForm refFrmRecalculate = null;
        private TalleNorSubForm refFrmCallLogOptions = null;
        private TalleNorSubForm refFrmAlerts = null;
        private TalleNorSubForm refFrmShare = null;
        private TalleNorSubForm refFrmSetup = null;
        private TalleNorSubForm refFrmUpdate = null;
        private TalleNorSubForm refFrmRegister = null;
        private TalleNorSubForm refFrmRatePlan = null;
        private TalleNorSubForm refFrmManageProfiles = null;
        private TalleNorSubForm refFrmAddEditProfile = null;
        private TalleNorSubForm refFrmManageLocations = null;
        private TalleNorSubForm refFrmEditLocation = null;
        private TalleNorSubForm refFrmAddEditNetwork = null;
        private TalleNorSubForm refFrmOutgoingCalls = null;
        private TalleNorSubForm refFrmOutgoingDestination = null;
        private TalleNorSubForm refFrmOutgoingAddFees = null;
        private TalleNorSubForm refFrmOutgoingEditDestination = null;
        private TalleNorSubForm refFrmOutgoingAddEditNumberPattern = null;
        private TalleNorSubForm refFrmIncomingCalls = null;
        private TalleNorSubForm refFrmIncomingDestination = null;
        private TalleNorSubForm refFrmIncomingAddFees = null;
        private TalleNorSubForm refFrmIncomingEditDestination = null;
        private TalleNorSubForm refFrmIncomingAddEditNumberPattern = null;
        private TalleNorSubForm refFrmDataConnections = null;
        private TalleNorSubForm refFrmEditDataConnection = null;
        private TalleNorSubForm refFrmHomeZone = null;
        private TalleNorSubForm refFrmPeakTimes = null;
        private TalleNorSubForm refFrmHolidays = null;
        private TalleNorSubForm refFrmAddEditHoliday = null;
        private TalleNorSubForm refFrmIncludedMinutes = null;
        private TalleNorSubForm refFrmBillingPreferences = null;
        private TalleNorSubForm refFrmRolloverMinutes = null;
        private TalleNorSubForm refFrmEditRolloverMinutes = null;
        private TalleNorSubForm refFrmHelp = null;
        public TalleNorSubForm refFrmActiveHelp = null;

        // Main buttons
        private int VisMainButton = 0;
        /// <summary>
        /// Index of the leftmost button shown in the scrolling row (MenuMode 1). OrderMainButton
        /// clamps it to 6 minus VisMainButton, the number of buttons that fit between the arrows.
        /// </summary>
        private int FirstMainButton = 0;
        /// <summary>
        /// Index into MainButton of the button that last received focus, or -1 before any has;
        /// keyboard navigation, the arrow buttons and OnGotFocus move focus back to it.
        /// </summary>
        private int SelectedMainButton = -1;
        /// <summary>
        /// The array order fixes the button indices used everywhere else: 0 call log, 1 bill, 2
        /// rate plan, 3 prefs, 4 setup, 5 share. The switchTo methods, SelectedMainButton and
        /// keyboard navigation all rely on it, and the grid layout treats 0 to 2 as the top row and
        /// 3 to 5 as the bottom row.
        /// </summary>
        private TalleNorGraphicButton[] MainButton = new TalleNorGraphicButton[6];
        /// <summary>
        /// 0 when the panel is taller than 120 pixels and all six buttons sit in the 2x3 grid, 1
        /// when they sit in one scrolling row with arrows; doResize sets it, and
        /// doMainButtonKeyDown picks its key handling from it.
        /// </summary>
        private int MenuMode = 0;

        // Messages
        private int MessageCount = 0;

        // State
        private bool initDone = false;
        /// <summary>
        /// Set when the new-SIM check opens its sub form and leaves bit 1 of the command value set;
        /// while it is true, checkAcdCommandChange skips bit 1 and moves on to the next set bit.
        /// </summary>
        public bool inEventNewSimcard = false;
        public bool inEventNewNetwork = false;
        /// <summary>
        /// Size seen by the last doResize pass. Starting at 0 makes the first pass run, and later
        /// passes are skipped while the size stays the same.
        /// </summary>
        private int lastWidth = 0;
        private int lastHeight = 0;

        #endregion

        #endregion

        #region Private Methods

		// Sorts the main buttons and scroll arrows according to the width that is available
		private void OrderMainButton(int contWidth)
		{
			// The arrows sit 3 pixels inside each edge, and the room between them, less 6, is
			// split into as many button slots as fit. Example with a 224-pixel panel, 12-pixel
			// arrows and 60-pixel buttons: the right arrow is at 209, spare width 188, 3 visible
			// buttons, slot spacing 62, margin (188 - 184) / 2 + 3 = 5, so the buttons land at 20,
			// 82 and 144.
			btnArrowLeft.Left = 3;
			btnArrowRight.Left = contWidth - btnArrowRight.Width - 3;
			int spareWidth = btnArrowRight.Left - (btnArrowLeft.Left + btnArrowLeft.Width) - 6;
			VisMainButton = (int)((float)spareWidth / (float)btnCallLog.Width);
			int spareDistance = (int)((float)spareWidth / (float)VisMainButton);
			int fromScrollarrows = (spareWidth - ((VisMainButton -1) * spareDistance + btnCallLog.Width))/2 + 3;

			int i, x;
			int p = btnArrowLeft.Left + btnArrowLeft.Width + fromScrollarrows;
			
			// Clamping keeps the row full at the right end: with 3 visible buttons the first index
			// can be at most 3, showing buttons 3 to 5.
			if (FirstMainButton > (6 - VisMainButton))
				FirstMainButton = (6 - VisMainButton);
			
			if (FirstMainButton > 0)
			{
				// Buttons before the window are parked off the left edge and those after it off
				// the right edge, instead of being hidden, so their Visible state is left as it
				// was.
				for (i = 0; i < FirstMainButton; i++)
				{
					MainButton[i].Left = -100;
					MainButton[i].Top = 52;
				}
			}

			// x is one past the last shown index, capped at 6 for the case where fewer buttons
			// remain than slots fit.
			x = FirstMainButton + VisMainButton;
			if (x > 6)
				x = 6;

			for (i = FirstMainButton; i < x; i++)
			{
				MainButton[i].Left = p;
				MainButton[i].Top = 52;
				MainButton[i].Visible = true;
				p += spareDistance;
			}
			if (x < 6)
			{
				for (i = x; i < 6; i++)
				{
					MainButton[i].Left = contWidth + 100;
					MainButton[i].Top = 52;
				}
			}
			
			// The left arrow shows only when buttons are scrolled off to the left; the right arrow
			// shows only while the window has not reached the last allowed start index.
			if (FirstMainButton == 0)
				btnArrowLeft.Visible = false;
			else
				btnArrowLeft.Visible = true;
			

			if (FirstMainButton == (6 - VisMainButton))
				btnArrowRight.Visible = false;
			else
				btnArrowRight.Visible = true;
		}

		/// <summary>
		/// Any nonzero value is a shutdown request. The value is reset to 0 first, so the stored
		/// request is cleared before the form closes; exceptions from closing are swallowed.
		/// </summary>
		private void ScMode_Changed(object sender, ChangeEventArgs args)
		{
			int value = (int)ScMode.CurrentValue;
			if (value != 0)
			{
				ScMode.CurrentValue = 0;

				try
				{
					AppSettings.MainForm.Close();
				}
				catch
				{
				}
			}
		}

		// ACD streaming event registration
		private void AcdCommand_Changed(object sender, ChangeEventArgs args)
		{
			// Every change of the watched value comes through here, which can include the writes
			// checkAcdCommandChange makes when it clears a bit.
			checkAcdCommandChange();
		}

		// ACD event handling
		public void checkAcdCommandChange()
		{
			// The value is a set of bit flags checked in priority order 1, 2, 4, 8, 16. The
			// else-if chain handles at most one bit per call and clears just that bit by masking.
			// For example, value 5 (bits 1 and 4) becomes 4 after a successful SIM check, and bit
			// 4 waits for a later call. A bit whose check opens a sub form stays set.
			int value = (int)AcdCommand.CurrentValue;

			// Event 1 - add simcard
			if (((value & 1) == 1) && !inEventNewSimcard)
			{
				inEventNewSimcard = true;

				// get simcard and check
				bool hasSimcard = true;
				string imsi = AppSettings.SimCardIMSI;
				// An empty IMSI skips the database check and counts as a known SIM, so bit 1 is
				// simply cleared. An IMSI that DbConn reports missing opens the new-SIM sub form
				// and leaves both bit 1 and inEventNewSimcard set.
				if (imsi != "")
				{
					bool existsIMSI = false;
					DbConn.existsIMSI(imsi, out existsIMSI);
					if (!existsIMSI)
					{
						hasSimcard = false;
						openFrmNewSimcardDetected();
					}
				}

				// store event
				if (hasSimcard)
				{
					// Clearing bit 1 writes the registry value; Sleep(0) then gives the rest of
					// the time slice to other threads.
					AcdCommand.CurrentValue = (int)(value & (0xFFFFFFFE));
					System.Threading.Thread.Sleep(0);

					inEventNewSimcard = false;
				}
			}

			// Event 2 - add network
			else if (((value & 2) == 2) && !inEventNewNetwork)
			{
				inEventNewNetwork = true;

				// get simcard and check
				bool hasNetwork = true;
				uint mcc = AppSettings.SimCardMCC;
				uint mnc = AppSettings.SimCardMNC;
				// The network check mirrors the SIM check: an MCC of 0 skips it, while an MCC/MNC
				// pair not found for the active profile opens the new-network sub form and leaves
				// bit 2 and inEventNewNetwork set.
				if (mcc != 0)
				{
					bool foundMccMnc = false;
					DbConn.existsMCCMNC(AppSettings.ActiveProfileID, mcc, mnc, out foundMccMnc);
					if (!foundMccMnc)
					{
						hasNetwork = false;
						openFrmNewNetworkDetected();
					}
				}

				// store event
				if (hasNetwork)
				{
					// The mask clears only bit 2, e.g. a value of 6 (bits 2 and 4) is written back
					// as 4.
					AcdCommand.CurrentValue = (int)(value & (0xFFFFFFFD));
					System.Threading.Thread.Sleep(0);

					inEventNewNetwork = false;
				}
			}

			// Event 4 - Reload CallLog on Focus &
			// refresh status display
			else if ((value & 4) == 4)
			{
                // Bit 4 marks the call log and bill data for reload the next time those forms
                // activate; if one of them is already the active sub form, its activation is sent
                // again so it reloads at once.
                AppSettings.ReloadCallLog = true;
                AppSettings.RefreshMyBill = true;

                TalleNorSubForm subFocus = ActiveSubForm;
                if (subFocus != null)
                {
                    if (subFocus.Equals(this.refFrmCallLog))
                        this.refFrmCallLog.send_OnActivated();
                    if (subFocus.Equals(this.refFrmMyBill))
                        this.refFrmMyBill.send_OnActivated();
                }

				// reload status display
				StatusDisplay.Refresh();

				// Within this branch bit 4 is cleared after the refresh with no condition, unlike
				// bits 1 and 2.
				AcdCommand.CurrentValue = (int)(value & (0xFFFFFFFB));
				System.Threading.Thread.Sleep(0);
			}

			// Event 8 - Welcome
			else if ((value & 8) == 8)
			{
				// Bit 8 is only acknowledged by clearing it; this branch does nothing else.
				AcdCommand.CurrentValue = (int)(value & (0xFFFFFFF7));
				System.Threading.Thread.Sleep(0);
			}

			// Event 16 - show status display
			else if ((value & 16) == 16)
			{
				// Bit 16 refreshes the main status display and then clears the bit.
				StatusDisplay.Refresh();

				AcdCommand.CurrentValue = (int)(value & (0xFFFFFFEF));
				System.Threading.Thread.Sleep(0);
			}
		}

        /// <summary>
        /// Releases the two registry watchers along with the form, then lets the base form dispose
        /// its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (AcdCommand != null)
					AcdCommand.Dispose();
				if (ScMode != null)
					ScMode.Dispose();
			}
			base.Dispose(disposing);
		}

        /// <summary>
        /// Both cursor helpers process pending messages at once so the cursor change shows before
        /// the work that follows; addSubForm sets the wait cursor first and the default cursor
        /// last.
        /// </summary>
        public void setDefaultCursor()
        {
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        public void setWaitCursor()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
        }

		/// <summary>
		/// Activation goes to the top sub form after its content panel is resized; the base
		/// activation handler runs only when no sub form is open.
		/// </summary>
		private void ActivateActiveSubForm(EventArgs e)
		{
			TalleNorSubForm subFocus = ActiveSubForm;
			if (subFocus != null)
			{
				subFocus.CalculatePnlContentSize();
				subFocus.send_OnActivated();
			}
			else
				base.OnActivated(e);
		}

		/// <summary>
		/// Focuses and activates a sub form and reports whether there was one; callers fall back to
		/// focusing the main form when it returns false.
		/// </summary>
		private bool FocusSubForm(TalleNorSubForm ASF)
		{
			bool res = false;
			if (ASF != null)
			{
				ASF.Focus();
				ASF.CalculatePnlContentSize();
				ASF.send_OnActivated();
				res = true;
			}
			return res;
		}

		/// <summary>
		/// The single shared menu goes to the active sub form, or back to the main form when none
		/// is open.
		/// </summary>
		private void SetSubFormMenu(TalleNorSubForm ASF)
		{
			if (ASF != null)
			{
				ASF.SetMenu(this.Menu);
            
            }
				else
                {
                    SetMenu(this.Menu);
			}
		}

		/// <summary>
		/// The last entry of m_SubForms is the active sub form, so that list's order is the
		/// stacking order used for focus, menus and activation; returns null when no sub form is
		/// open.
		/// </summary>
		public TalleNorSubForm ActiveSubForm
		{
			get
			{
				int cnt = m_SubForms.Count;
				if (cnt > 0)
                    return (TalleNorSubForm)m_SubForms[cnt-1];
				else
					return null;
			}
		}
        
        /// <summary>
        /// Opens with message processing between the steps of the open sequence.
        /// </summary>
        private void addSubForm(ref TalleNorSubForm subF)
        {
            addSubForm(ref subF, true);
        }

		/// <summary>
		/// Pushes a sub form onto the stack and makes it active. Its OK button is disabled and its
		/// content panel hidden while InitializeContent runs, then both are restored.
		/// Remove-then-add moves an already listed form to the top of both lists, so reopening a
		/// hidden form creates no duplicates. Exceptions are swallowed, but the cursor reset and ad
		/// change after the try still run.
		/// </summary>
		private void addSubForm(ref TalleNorSubForm subF, bool doEvents)
		{
            setWaitCursor();

			// Show new sub form
			try
			{
				// An open quick menu is hidden without refocusing, since focus goes to the new sub
				// form below.
				this.hideQuickMenu(false);

				subF.btnO.Enabled = false;
                subF.pnlContent.Visible = false;
				
                if (doEvents)
					Application.DoEvents();
				
				subF.Show();
				subF.BringToFront();
				subF.Refresh();
				subF.InitializeContent();
				if (m_SubForms.Contains(subF))
					m_SubForms.Remove(subF);
				m_SubForms.Add(subF);
				if (m_OpenSubForms.Contains(subF))
					m_OpenSubForms.Remove(subF);
				m_OpenSubForms.Add(subF);
                subF.pnlContent.Visible = true;

				// Set Menu
				TalleNorSubForm subFocus = ActiveSubForm;
				// After the list update the active sub form is the one just added, so it gets the
				// menu and focus; if there were none to focus, the main form takes focus.
				SetSubFormMenu(subFocus);
				if (doEvents)
					Application.DoEvents();

				// Focus new Subform
				if (!FocusSubForm(subFocus))
					base.Focus();
                
                subF.btnO.Enabled = true;
			}
			catch
			{
			}

            // Every open ends with the default cursor and a new banner or placeholder image
            // through changeAdImage.
            setDefaultCursor();
            changeAdImage();
		}

		/// <summary>
		/// Pops a sub form off the stack. A form with doClose set leaves both lists, is disposed,
		/// and the caller's field is set to null through the ref parameter, so the next open builds
		/// a new instance. Otherwise the form is only hidden and sent back, stays in m_OpenSubForms
		/// and is reused. A null reference, such as a form never opened, passes through without
		/// effect, which the closeAll methods rely on.
		/// </summary>
		private void removeSubForm(ref TalleNorSubForm subF, bool doFocus)
		{
			this.hideQuickMenu(false);

			if (m_SubForms.Contains(subF))
				m_SubForms.Remove(subF);
			
			if (subF != null)
			{
				if (subF.doClose)
				{
					if (m_OpenSubForms.Contains(subF))
						m_OpenSubForms.Remove(subF);
                    
                    subF.Dispose();
					subF = null;
                    
				}
				else
				{
					subF.Hide();
					subF.SendToBack();
				}
			}

			// With doFocus, the next form down the stack becomes active and gets the menu and
			// focus, or the main form does, and the ad image changes. The closeAll helpers pass
			// false and leave this step to their caller.
			if (doFocus)
			{
				TalleNorSubForm subFocus = ActiveSubForm;
				SetSubFormMenu(subFocus);
				if (!FocusSubForm(subFocus) && !base.Focus())
					OnGotFocus(EventArgs.Empty);	// Mono: the form that held the closed sub form is not focused again
				Application.DoEvents();
                changeAdImage();
			}
		}

		/// <summary>
		/// Appends a numbered line to the message pane when showMsg is on; otherwise it does
		/// nothing. For example, the third message "saved" becomes "3) saved" followed by CR LF.
		/// When the new line would push the text past MaxLength, the pane is cleared first, so it
		/// starts over instead of growing past that length.
		/// </summary>
		public void ShowMessage(string msg)
		{
            if (AppSettings.showMsg)
            {
                MessageCount++;
                string nmsg = System.Convert.ToString(MessageCount) + ") " + msg + "\r\n";
                if ((MessageText.Text.Length + nmsg.Length) > MessageText.MaxLength)
                    MessageText.Text = "";
                MessageText.Text += nmsg;
                // The caret goes just before the trailing CR LF so ScrollToCaret brings the last
                // message into view; the pane is then shown over the ad strip and the placeholder
                // image hidden.
                MessageText.SelectionStart = MessageText.Text.Length - 2;
                MessageText.ScrollToCaret();
                MessageText.Visible = true;
                AdImage.Visible = false;
            }
		}

		/// <summary>
		/// Builds the controls in code. The quick menu, its close area, the ad strip and the
		/// content panel are children of the form; the status display and all eight buttons are
		/// children of the content panel, so their positions are relative to it. The sizes set here
		/// are starting values that doResize updates after the first paint.
		/// </summary>
		private void InitializeComponentS()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTalleNorMain));
			this.AdWindow = new System.Windows.Forms.Panel();
            this.AdImage = new System.Windows.Forms.PictureBox();
            this.pnlContent = new TalleNorPanel();
			this.StatusDisplay = new TalleNorStatusDisplay();
			this.btnCallLog = new TalleNorGraphicButton();
			this.btnMyBill = new TalleNorGraphicButton();
			this.btnRatePlan = new TalleNorGraphicButton();
			this.btnPrefs = new TalleNorGraphicButton();
            this.btnShare = new TalleNorGraphicButton();
			this.btnSetup = new TalleNorGraphicButton();
            this.btnArrowLeft = new TalleNorGraphicButton();
            this.btnArrowRight = new TalleNorGraphicButton();
			this.QuickMenu = new TalleNorQuickMenu();
			this.CloseQuickMenuArea = new InvisibleArea();

			// Set Parent
			this.QuickMenu.Parent = this;
            this.CloseQuickMenuArea.Parent = this;
			this.AdWindow.Parent = this;
            this.pnlContent.Parent = this;
            this.StatusDisplay.Parent = pnlContent;
            this.btnArrowLeft.Parent = pnlContent;
            this.btnArrowRight.Parent = pnlContent;
			this.btnCallLog.Parent = pnlContent;
			this.btnMyBill.Parent = pnlContent;
			this.btnRatePlan.Parent = pnlContent;
			this.btnPrefs.Parent = pnlContent;
            this.btnSetup.Parent = pnlContent;
            this.btnShare.Parent = pnlContent;
			this.AdImage.Parent = this.AdWindow;
            
			// Draw Boundaries
            this.AdWindow.Bounds = new Rectangle(0, 0, 240, this.TopOffset-1);
            // The ad strip and placeholder image are 240 pixels wide and one pixel shorter than
            // TopOffset, the line where sub forms start.
            this.AdImage.Bounds = new Rectangle(0,0,240,this.TopOffset-1);
            this.pnlContent.BackColor = globals.ColorBackground;
            // Initial content panel: 8 pixels in from each side, starting at y = 67 and ending 34
            // pixels above the bottom edge (67 + 34 = 101).
            this.pnlContent.Bounds =
                    new Rectangle(8, 67, base.Width - 16, base.Height - 101);
			this.StatusDisplay.Visible = false;
			this.StatusDisplay.Bounds = new Rectangle(2, 7, 220, 40);
			this.btnCallLog.ImageDisabled = null;
			this.btnCallLog.ImageDown = globals.BtnCallLogBmpDown;
			this.btnCallLog.ImageSelected = null;
			this.btnCallLog.ImageUp = globals.BtnCallLogBmpUp;
			// Buttons start in the 2x3 grid: columns at 6, 82 and 158 (76 apart), rows at 54 and
			// 126, each button 60 by 60. doResize restores exactly these positions in grid mode.
			this.btnCallLog.Bounds = new Rectangle(6, 54, 60, 60);
            this.btnCallLog.Click += new System.EventHandler(this.btnCallLog_Click);
			// All six buttons share one key handler and one focus handler; the focus handler
			// records which button is selected.
			this.btnCallLog.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
			this.btnCallLog.GotFocus += new EventHandler(this.MainButton_GotFocus);
			this.btnMyBill.ImageDisabled = null;
			this.btnMyBill.ImageDown = globals.BtnMyBillBmpDown;
			this.btnMyBill.ImageSelected = null;
			this.btnMyBill.ImageUp = globals.BtnMyBillBmpUp;
			this.btnMyBill.Bounds = new Rectangle(82, 54, 60, 60);
            this.btnMyBill.Click += new System.EventHandler(this.btnMyBill_Click);
			this.btnMyBill.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
			this.btnMyBill.GotFocus += new EventHandler(this.MainButton_GotFocus);
			this.btnRatePlan.ImageDisabled = null;
			this.btnRatePlan.ImageDown = globals.BtnRatePlanBmpDown;
			this.btnRatePlan.ImageSelected = null;
			this.btnRatePlan.ImageUp = globals.BtnRatePlanBmpUp;
			this.btnRatePlan.Bounds = new Rectangle(158, 54, 60, 60);
            this.btnRatePlan.Click += new System.EventHandler(this.btnRatePlan_Click);
			this.btnRatePlan.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
			this.btnRatePlan.GotFocus += new EventHandler(this.MainButton_GotFocus);
			this.btnPrefs.ImageDisabled = null;
			this.btnPrefs.ImageDown = globals.BtnPrefsBmpDown;
			this.btnPrefs.ImageSelected = null;
			this.btnPrefs.ImageUp = globals.BtnPrefsBmpUp;
			this.btnPrefs.Bounds = new Rectangle(6, 126, 60, 60);
            this.btnPrefs.Click += new System.EventHandler(this.btnPrefs_Click);
			this.btnPrefs.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
			this.btnPrefs.GotFocus += new EventHandler(this.MainButton_GotFocus);	
            // Button Setup
            this.btnSetup.ImageDisabled = null;
            this.btnSetup.ImageDown = globals.BtnSetupBmpDown;
            this.btnSetup.ImageSelected = null;
            this.btnSetup.ImageUp = globals.BtnSetupBmpUp;
            this.btnSetup.Bounds = new Rectangle(82, 126, 60, 60);
            this.btnSetup.Click += new System.EventHandler(this.btnSetup_Click);
            this.btnSetup.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
            this.btnSetup.GotFocus += new EventHandler(this.MainButton_GotFocus);
			// Button Share
            this.btnShare.ImageDisabled = null;
            this.btnShare.ImageDown = globals.BtnShareBmpDown;
            this.btnShare.ImageSelected = null;
            this.btnShare.ImageUp = globals.BtnShareBmpUp;
            this.btnShare.Bounds = new Rectangle(158, 126, 60, 60);
            this.btnShare.Click += new System.EventHandler(this.btnShare_Click);
            this.btnShare.KeyDown += new KeyEventHandler(this.MainButton_KeyDown);
            this.btnShare.GotFocus += new EventHandler(this.MainButton_GotFocus);
			// Button Arrow Left
			this.btnArrowLeft.ImageDisabled = null;
			this.btnArrowLeft.ImageDown = globals.BtnMainArrowLeftDown;
			this.btnArrowLeft.ImageSelected = null;
			this.btnArrowLeft.ImageUp = globals.BtnMainArrowLeftUp;
			this.btnArrowLeft.Bounds = new Rectangle(0, 72, 12, 23);			
			// Both arrows start hidden and react to MouseDown rather than Click, so the row
			// scrolls as soon as they are pressed.
			this.btnArrowLeft.Visible = false;
            this.btnArrowLeft.MouseDown += new MouseEventHandler(this.btnArrowLeft_MouseDown);
			// Button Arrow Right
            this.btnArrowRight.ImageDisabled = null;
            this.btnArrowRight.ImageDown = globals.BtnMainArrowRightDown;
            this.btnArrowRight.ImageSelected = null;
            this.btnArrowRight.ImageUp = globals.BtnMainArrowRightUp;
            this.btnArrowRight.Bounds = new Rectangle(214, 72, 12, 23);
            this.btnArrowRight.Visible = false;
            this.btnArrowRight.MouseDown += new MouseEventHandler(this.btnArrowRight_MouseDown);
            // Quick Menu
            this.QuickMenu.ParentForm = null;
            // The quick menu starts hidden with no parent form; the constructor assigns ParentForm
            // after InitializeComponentS returns.
            this.QuickMenu.Visible = false;
			this.CloseQuickMenuArea.Visible = false;
			// The close area covers everything below the header, so a tap anywhere outside the
			// quick menu, which is brought in front of it, hides the menu.
			this.CloseQuickMenuArea.Bounds = new Rectangle(0, TopOffset, this.Width, this.Height - TopOffset);
			this.CloseQuickMenuArea.Click += new System.EventHandler(this.CloseQuickMenuArea_Click);
			// Frm
			this.ControlBox = true;
            this.MinimizeBox = true;
			this.Text = "CymeLin";
            // The message pane exists only when showMsg is on; it lies over the ad strip, its
            // parent, at the same height.
            if (AppSettings.showMsg)
            {
                // Message Text
                MessageText = new TextBox();
                MessageText.Parent = AdWindow;
                MessageText.Visible = false;
                MessageText.Multiline = true;
                MessageText.ReadOnly = true;
                MessageText.ScrollBars = ScrollBars.Vertical;
                MessageText.Font = new Font("Tahoma", 8, FontStyle.Regular);
                MessageText.Bounds = new Rectangle(0, 0, 240, AdWindow.Height);
            }
		}
        #endregion

		#region Private Click Events (Quick Menu, Menu)

        /// <summary>
        /// A tap on the close area hides the quick menu and returns focus to the active sub form,
        /// or to the main form when none is open.
        /// </summary>
        private void CloseQuickMenuArea_Click(object sender, EventArgs e)
        {
            hideQuickMenu(true);
        }

		#endregion

		#region Subforms Events


        #region ShowQuickMenu/HideQuickMenu
		/// <summary>
		/// The close area is brought forward before the menu, so the menu ends up in front of it
		/// and then takes focus.
		/// </summary>
		public void showQuickMenu()															// ShowQuickMenu Method
		{
			this.CloseQuickMenuArea.Show();
			this.CloseQuickMenuArea.BringToFront();
			this.QuickMenu.Show();
			this.QuickMenu.BringToFront();
			this.QuickMenu.Focus();
		}

		/// <summary>
		/// Does nothing when the menu is already hidden. doFocus chooses whether focus is restored;
		/// callers that are about to focus something else pass false.
		/// </summary>
		public void hideQuickMenu(bool doFocus)											// HideQuickMenu Method
		{
			if (QuickMenu.Visible)
			{
				this.CloseQuickMenuArea.Hide();
				this.CloseQuickMenuArea.SendToBack();
				this.QuickMenu.Hide();
				this.QuickMenu.SendToBack();
				
				if (doFocus)
				{
					if (!FocusSubForm(this.ActiveSubForm))
						this.Focus();
				}

			}
		}
        #endregion

        #region Closes All Sub Forms
		/// <summary>
		/// Each closeAll helper closes one section's sub forms without refocusing, and inclMain
		/// chooses whether the section's root form closes too. Here the root is the about form, and
		/// the new-SIM, new-network and welcome forms count as its children.
		/// </summary>
		public void closeAllAboutSubforms(bool inclMain)
		{
			this.removeSubForm(ref this.refFrmNewSimcardDetected, false);
			this.removeSubForm(ref this.refFrmNewNetworkDetected, false);
			this.removeSubForm(ref this.refFrmWelcome, false);
			if (inclMain)
			
				this.removeSubForm(ref this.refFrmAbout, false);
		}
		
		/// <summary>
		/// Call log section: the details form closes every time, the log itself only with inclMain.
		/// </summary>
		public void closeAllCallLogSubforms(bool inclMain)
		{
			if (inclMain)
				this.removeSubForm(ref this.refFrmCallLog, false);
			this.removeSubForm(ref this.refFrmCallDetails, false);
		}

		public void closeAllMyBillSubforms(bool inclMain)
		{
			if (inclMain)
				this.removeSubForm(ref this.refFrmMyBill, false);
		}

		/// <summary>
		/// Rate plan section: every editor form reachable from the rate plan closes, and the root,
		/// only with inclMain, closes last.
		/// </summary>
		public void closeAllRatePlanSubforms(bool inclMain)
		{
			this.removeSubForm(ref this.refFrmBillingPreferences, false);
			this.removeSubForm(ref this.refFrmIncludedMinutes, false);
			this.removeSubForm(ref this.refFrmRolloverMinutes, false);
			this.removeSubForm(ref this.refFrmEditRolloverMinutes, false);
			this.removeSubForm(ref this.refFrmAddEditHoliday, false);
			this.removeSubForm(ref this.refFrmHolidays, false);
			this.removeSubForm(ref this.refFrmPeakTimes, false);
			this.removeSubForm(ref this.refFrmHomeZone, false);
			this.removeSubForm(ref this.refFrmDataConnections, false);
			this.removeSubForm(ref this.refFrmEditDataConnection, false);
			this.removeSubForm(ref this.refFrmIncomingCalls, false);
			this.removeSubForm(ref this.refFrmIncomingDestination, false);
			this.removeSubForm(ref this.refFrmIncomingAddFees, false);
			this.removeSubForm(ref this.refFrmIncomingEditDestination, false);
			this.removeSubForm(ref this.refFrmIncomingAddEditNumberPattern, false);
			this.removeSubForm(ref this.refFrmOutgoingCalls, false);
			this.removeSubForm(ref this.refFrmOutgoingDestination, false);
			this.removeSubForm(ref this.refFrmOutgoingAddFees, false);
			this.removeSubForm(ref this.refFrmOutgoingEditDestination, false);
			this.removeSubForm(ref this.refFrmOutgoingAddEditNumberPattern, false);
			this.removeSubForm(ref this.refFrmManageLocations, false);
			this.removeSubForm(ref this.refFrmEditLocation, false);
			this.removeSubForm(ref this.refFrmAddEditNetwork, false);
			this.removeSubForm(ref this.refFrmManageProfiles, false);
			this.removeSubForm(ref this.refFrmAddEditProfile, false);
			if (inclMain)
				this.removeSubForm(ref this.refFrmRatePlan, false);
		}

		/// <summary>
		/// Prefs section: the five option forms close, and the prefs root only with inclMain.
		/// </summary>
		public void closeAllPrefsSubforms(bool inclMain)
		{
			this.removeSubForm(ref this.refFrmAlerts, false);
			this.removeSubForm(ref this.refFrmCallLogOptions, false);
			this.removeSubForm(ref this.refFrmRecalculate, false);
			this.removeSubForm(ref this.refFrmStatusDisplay, false);
			this.removeSubForm(ref this.refFrmAfterCallDisplay, false);
			if (inclMain)
				this.removeSubForm(ref this.refFrmPrefs, false);
		}

		/// <summary>
		/// Setup section: registration, both wizards, the rate plan download forms and the update
		/// form close, and the setup root only with inclMain.
		/// </summary>
		public void closeAllSetupSubforms(bool inclMain)
		{
			this.removeSubForm(ref this.refFrmRegister, false);
			this.removeSubForm(ref this.refFrmProfileSetupWizard, false);
			this.removeSubForm(ref this.refFrmLocationSetupWizard, false);
			this.removeSubForm(ref this.refFrmDownloadRateplan, false);
			this.removeSubForm(ref this.refFrmNewRateplanDownloaded, false);
			this.removeSubForm(ref this.refFrmUpdate, false);
			if (inclMain)
				this.removeSubForm(ref this.refFrmSetup, false);
		}

        /// <summary>
        /// The share and help sections contain only a root form, so calling these with inclMain
        /// false closes nothing.
        /// </summary>
        public void closeAllShareSubforms(bool inclMain)
		{
			if (inclMain)
				this.removeSubForm(ref this.refFrmShare, false);
		}
		
		public void closeAllHelpSubforms(bool inclMain)
		{
			if (inclMain)
				this.removeSubForm(ref this.refFrmHelp, false);
		}

		/// <summary>
		/// Closes every section including the roots, then gives focus and the menu to whatever
		/// remains on the stack; when nothing remains, ActiveSubForm is null and the main form gets
		/// both.
		/// </summary>
		public void closeAllSubForms()
		{
			#region Close all in level 1
			
			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllPrefsSubforms(true);
			this.closeAllSetupSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
			
			#endregion


			TalleNorSubForm subFocus = ActiveSubForm;
			if (!FocusSubForm(subFocus) && !base.Focus())
				OnGotFocus(EventArgs.Empty);	// Mono: as above
			SetSubFormMenu(subFocus);
			
			Application.DoEvents();
            changeAdImage();
		}
        #endregion
		
        #region Switch To Main Sub Forms
		/// <summary>
		/// Keeps the call log root open but closes its child forms, marks button 0 as selected, and
		/// closes every other section entirely. Focus is not moved here, since all these closes
		/// pass doFocus false.
		/// </summary>
		public void switchToCallLog()
		{
			this.closeAllCallLogSubforms(false);
			SelectedMainButton = 0;

			this.closeAllAboutSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllPrefsSubforms(true);
			this.closeAllSetupSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
		}

		/// <summary>
		/// Same pattern: the bill root stays, button 1 is selected, and the other sections close.
		/// </summary>
		public void switchToMyBill()
		{
			this.closeAllMyBillSubforms(false);
			SelectedMainButton = 1;

			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllPrefsSubforms(true);
			this.closeAllSetupSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
		}

		/// <summary>
		/// Same pattern for the rate plan root with button 2 selected.
		/// </summary>
		public void switchToRatePlan()
		{
			this.closeAllRatePlanSubforms(false);
			SelectedMainButton = 2;

			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllPrefsSubforms(true);
			this.closeAllSetupSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
		}

		/// <summary>
		/// Same pattern for the prefs root with button 3 selected.
		/// </summary>
		public void switchToPrefs()
		{
			this.closeAllPrefsSubforms(false);
			SelectedMainButton = 3;

			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllSetupSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
		}

		/// <summary>
		/// Same pattern for the setup root with button 4 selected.
		/// </summary>
		public void switchToSetup()
		{
			this.closeAllSetupSubforms(false);
			SelectedMainButton = 4;

			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllPrefsSubforms(true);
            this.closeAllShareSubforms(true);
			this.closeAllHelpSubforms(true);
		}

        /// <summary>
        /// Same pattern for the share root with button 5 selected.
        /// </summary>
        public void switchToShare()
		{
			this.closeAllShareSubforms(false);
			SelectedMainButton = 5;

			this.closeAllAboutSubforms(true);
			this.closeAllCallLogSubforms(true);
			this.closeAllMyBillSubforms(true);
			this.closeAllRatePlanSubforms(true);
			this.closeAllPrefsSubforms(true);
			this.closeAllSetupSubforms(true);
			this.closeAllHelpSubforms(true);
		}
        #endregion

        #region Opens 'n Closes SubForms

		#region Opens 'n Closes - "DownloadRateplan"
		/// <summary>
		/// Each open method creates its form on first use, directly below the header (Top =
		/// TopOffset), at full width with the remaining height, then pushes it with addSubForm; a
		/// cached hidden instance is reused as it is. This one belongs to the setup section.
		/// </summary>
		public void openFrmDownloadRateplan()
		{
			if (this.refFrmDownloadRateplan == null)
			{
				this.refFrmDownloadRateplan = new FrmTalleNorDownloadRateplan(this);
				this.refFrmDownloadRateplan.Location = new Point(0, this.TopOffset);
				this.refFrmDownloadRateplan.Width = this.Width;
				this.refFrmDownloadRateplan.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmDownloadRateplan);
		}

		/// <summary>
		/// Each close method pops its form with doFocus true, so the form below it on the stack
		/// becomes active again.
		/// </summary>
		public void closeFrmDownloadRateplan()
		{
			this.removeSubForm(ref refFrmDownloadRateplan, true);
		}
		#endregion

		#region Opens 'n Closes - "NewRateplanDownloaded"
		/// <summary>
		/// Setup section child, closed with the others by closeAllSetupSubforms.
		/// </summary>
		public void openFrmNewRateplanDownloaded()
		{
			if (this.refFrmNewRateplanDownloaded == null)
			{
				this.refFrmNewRateplanDownloaded = new FrmTalleNorNewRateplanDownloaded(this);
				this.refFrmNewRateplanDownloaded.Location = new Point(0, this.TopOffset);
				this.refFrmNewRateplanDownloaded.Width = this.Width;
				this.refFrmNewRateplanDownloaded.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmNewRateplanDownloaded);
		}
		public void closeFrmNewRateplanDownloaded()
		{
			this.removeSubForm(ref refFrmNewRateplanDownloaded, true);
		}
		#endregion

		#region Opens 'n Closes - "ProfileSetupWizard"
		public void openFrmProfileSetupWizard()
		{
			if (this.refFrmProfileSetupWizard == null)
			{
				this.refFrmProfileSetupWizard = new FrmTalleNorProfileSetupWizard(this);
				this.refFrmProfileSetupWizard.Location = new Point(0, this.TopOffset);
				this.refFrmProfileSetupWizard.Width = this.Width;
				this.refFrmProfileSetupWizard.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmProfileSetupWizard);
		}
		public void closeFrmProfileSetupWizard()
		{
			this.removeSubForm(ref refFrmProfileSetupWizard, true);
		}
		#endregion

		#region Opens 'n Closes - "LocationSetupWizard"
		public void openFrmLocationSetupWizard()
		{
			if (this.refFrmLocationSetupWizard == null)
			{
				this.refFrmLocationSetupWizard = new FrmTalleNorLocationSetupWizard(this);
				this.refFrmLocationSetupWizard.Location = new Point(0, this.TopOffset);
				this.refFrmLocationSetupWizard.Width = this.Width;
				this.refFrmLocationSetupWizard.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmLocationSetupWizard);
		}
		public void closeFrmLocationSetupWizard()
		{
			this.removeSubForm(ref refFrmLocationSetupWizard, true);
		}
		#endregion

		#region Opens 'n Closes - "NewSimcardDetected"
		/// <summary>
		/// Opened by checkAcdCommandChange when DbConn reports the current IMSI missing;
		/// closeAllAboutSubforms treats it as part of the about section.
		/// </summary>
		public void openFrmNewSimcardDetected()
		{
			if (this.refFrmNewSimcardDetected == null)
			{
				this.refFrmNewSimcardDetected = new FrmTalleNorNewSimcardDetected(this);
				this.refFrmNewSimcardDetected.Location = new Point(0, this.TopOffset);
				this.refFrmNewSimcardDetected.Width = this.Width;
				this.refFrmNewSimcardDetected.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmNewSimcardDetected,true);
		}

		public void closeFrmNewSimcardDetected()
		{
			this.removeSubForm(ref refFrmNewSimcardDetected, true);
		}
		#endregion

		#region Opens 'n Closes - "NewNetworkDetected"
		/// <summary>
		/// Opened by checkAcdCommandChange when the MCC/MNC pair is not found for the active
		/// profile; also part of the about section.
		/// </summary>
		public void openFrmNewNetworkDetected()
		{
			if (this.refFrmNewNetworkDetected == null)
			{
				this.refFrmNewNetworkDetected = new FrmTalleNorNewNetworkDetected(this);
				this.refFrmNewNetworkDetected.Location = new Point(0, this.TopOffset);
				this.refFrmNewNetworkDetected.Width = this.Width;
				this.refFrmNewNetworkDetected.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmNewNetworkDetected, true);
		}

		public void closeFrmNewNetworkDetected()
		{
			this.removeSubForm(ref refFrmNewNetworkDetected, true);
		}
		#endregion

		#region Opens 'n Closes - "Welcome"
		/// <summary>
		/// The welcome form has no open method here because the constructor builds it. Closing pops
		/// it without refocusing inside removeSubForm, then sets the menu and focus here, without
		/// the ad image change that doFocus would add.
		/// </summary>
		public void closeFrmWelcome()

		{
			this.removeSubForm(ref refFrmWelcome, false);

			TalleNorSubForm subFocus = ActiveSubForm;
			SetSubFormMenu(subFocus);
			if (!FocusSubForm(subFocus))
				base.Focus();
			Application.DoEvents();
		}
		#endregion

		#region Opens 'n Closes - "About"
		public void openFrmAbout()
		{
			if (this.refFrmAbout == null)
			{
				this.refFrmAbout = new FrmTalleNorAbout(this);
				this.refFrmAbout.Location = new Point(0, this.TopOffset);
				this.refFrmAbout.Width = this.Width;
				this.refFrmAbout.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAbout);
		}
		public void closeFrmAbout()
		{
			this.removeSubForm(ref refFrmAbout, true);
		}

		/// <summary>
		/// Overrides the base form's header button handler so tapping it opens the about sub form.
		/// </summary>
		protected override void btnRalvato_Click(object sender, EventArgs e)
		{
			// Open About Page on Ralvato Click
			this.openFrmAbout();
		}
		#endregion

		#region Opens 'n Closes - "CallLog"
		/// <summary>
		/// Call log root, also opened by main button 0; command bit 4 activates it again when it is
		/// on top.
		/// </summary>
		public void openFrmCallLog()
		{
			if (this.refFrmCallLog == null)
			{
				this.refFrmCallLog = new FrmTalleNorCallLog(this);
				this.refFrmCallLog.Location = new Point(0, this.TopOffset);
				this.refFrmCallLog.Width = this.Width;
				this.refFrmCallLog.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmCallLog);
		}
		public void closeFrmCallLog()
		{
			this.removeSubForm(ref refFrmCallLog, true);
		}

		private void btnCallLog_Click(object sender, EventArgs e)
		{
			this.openFrmCallLog();
		}
		#endregion

		#region Opens 'n Closes - "CallDetails"
		/// <summary>
		/// Child of the call log section, closed by closeAllCallLogSubforms even when the log
		/// itself stays open.
		/// </summary>
		public void openFrmCallDetails()
		{
			if (this.refFrmCallDetails == null)
			{
				this.refFrmCallDetails = new FrmTalleNorCallDetails(this);
				this.refFrmCallDetails.Location = new Point(0, this.TopOffset);
				this.refFrmCallDetails.Width = this.Width;
				this.refFrmCallDetails.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmCallDetails);
		}
		public void closeFrmCallDetails()
		{
			this.removeSubForm(ref refFrmCallDetails, true);
		}
		#endregion

		#region Opens 'n Closes - "MyBill"
		/// <summary>
		/// Bill root, opened by main button 1; like the call log, command bit 4 activates it again
		/// when it is on top.
		/// </summary>
		public void openFrmMyBill()
		{
			if (this.refFrmMyBill == null)
			{
				this.refFrmMyBill = new FrmTalleNorMyBill(this);
				this.refFrmMyBill.Location = new Point(0, this.TopOffset);
				this.refFrmMyBill.Width = this.Width;
				this.refFrmMyBill.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmMyBill);
		}
		public void closeFrmMyBill()
		{
			this.removeSubForm(ref refFrmMyBill, true);
		}

		private void btnMyBill_Click(object sender, EventArgs e)
		{
			this.openFrmMyBill();
		}
		#endregion

		#region Opens 'n Closes - "RatePlan"
		/// <summary>
		/// Rate plan root, opened by main button 2; the many editor forms that follow all close
		/// with closeAllRatePlanSubforms.
		/// </summary>
		public void openFrmRatePlan()
		{
			if (this.refFrmRatePlan == null)
			{
				this.refFrmRatePlan = new FrmTalleNorRatePlan(this);
				this.refFrmRatePlan.Location = new Point(0, this.TopOffset);
				this.refFrmRatePlan.Width = this.Width;
				this.refFrmRatePlan.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmRatePlan);
		}
		public void closeFrmRatePlan()
		{
			this.removeSubForm(ref refFrmRatePlan, true);
		}

		private void btnRatePlan_Click(object sender, EventArgs e)
		{
			this.openFrmRatePlan();
		}
		#endregion

		#region Opens 'n Closes - "ManageProfiles"
		public void openFrmManageProfiles()
		{
			if (this.refFrmManageProfiles == null)
			{
				this.refFrmManageProfiles = new FrmTalleNorManageProfiles(this);
				this.refFrmManageProfiles.Location = new Point(0, this.TopOffset);
				this.refFrmManageProfiles.Width = this.Width;
				this.refFrmManageProfiles.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmManageProfiles);
		}
		public void closeFrmManageProfiles()
		{
			this.removeSubForm(ref refFrmManageProfiles, true);
		}
		#endregion

		#region Opens 'n Closes - "AddEditProfile"
		public void openFrmAddEditProfile()
		{
			if (this.refFrmAddEditProfile == null)
			{
				this.refFrmAddEditProfile = new FrmTalleNorAddEditProfile(this);
				this.refFrmAddEditProfile.Location = new Point(0, this.TopOffset);
				this.refFrmAddEditProfile.Width = this.Width;
				this.refFrmAddEditProfile.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAddEditProfile);
		}
		public void closeFrmAddEditProfile()
		{
			this.removeSubForm(ref refFrmAddEditProfile, true);
		}
		#endregion

		#region Opens 'n Closes - "ManageLocations"
		public void openFrmManageLocations()
		{
			if (this.refFrmManageLocations == null)
			{
				this.refFrmManageLocations = new FrmTalleNorManageLocations(this);
				this.refFrmManageLocations.Location = new Point(0, this.TopOffset);
				this.refFrmManageLocations.Width = this.Width;
				this.refFrmManageLocations.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmManageLocations);
		}
		public void closeFrmManageLocations()
		{
			this.removeSubForm(ref refFrmManageLocations, true);
		}
		#endregion

		#region Opens 'n Closes - "EditLocation"
		public void openFrmEditLocation()
		{
			if (this.refFrmEditLocation == null)
			{
				this.refFrmEditLocation = new FrmTalleNorEditLocation(this);
				this.refFrmEditLocation.Location = new Point(0, this.TopOffset);
				this.refFrmEditLocation.Width = this.Width;
				this.refFrmEditLocation.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmEditLocation);
		}
		public void closeFrmEditLocation()
		{
			this.removeSubForm(ref refFrmEditLocation, true);
		}
		#endregion

		#region Opens 'n Closes - "AddEditNetwork"
		public void openFrmAddEditNetwork()
		{
			if (this.refFrmAddEditNetwork == null)
			{
				this.refFrmAddEditNetwork = new FrmTalleNorAddEditNetwork(this);
				this.refFrmAddEditNetwork.Location = new Point(0, this.TopOffset);
				this.refFrmAddEditNetwork.Width = this.Width;
				this.refFrmAddEditNetwork.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAddEditNetwork);
		}
		public void closeFrmAddEditNetwork()
		{
			this.removeSubForm(ref refFrmAddEditNetwork, true);
		}
		#endregion
       
		#region Opens 'n Closes - "OutgoingCalls"
		public void openFrmOutgoingCalls()
		{
			if (this.refFrmOutgoingCalls == null)
			{
				this.refFrmOutgoingCalls = new FrmTalleNorOutgoingCalls(this);
				this.refFrmOutgoingCalls.Location = new Point(0, this.TopOffset);
				this.refFrmOutgoingCalls.Width = this.Width;
				this.refFrmOutgoingCalls.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmOutgoingCalls);
		}
		public void closeFrmOutgoingCalls()
		{
			this.removeSubForm(ref refFrmOutgoingCalls, true);
		}
		#endregion

		#region Opens 'n Closes - "OutgoingDestination"
		public void openFrmOutgoingDestination()
		{
			if (this.refFrmOutgoingDestination == null)
			{
				this.refFrmOutgoingDestination = new FrmTalleNorOutgoingDestination(this);
				this.refFrmOutgoingDestination.Location = new Point(0, this.TopOffset);
				this.refFrmOutgoingDestination.Width = this.Width;
				this.refFrmOutgoingDestination.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmOutgoingDestination);
		}
		public void closeFrmOutgoingDestination()
		{
			this.removeSubForm(ref refFrmOutgoingDestination, true);
		}
		#endregion

		#region Opens 'n Closes - "OutgoingAddFees"
		public void openFrmOutgoingAddFees()
		{
			if (this.refFrmOutgoingAddFees == null)
			{
				this.refFrmOutgoingAddFees = new FrmTalleNorOutgoingAddFees(this);
				this.refFrmOutgoingAddFees.Location = new Point(0, this.TopOffset);
				this.refFrmOutgoingAddFees.Width = this.Width;
				this.refFrmOutgoingAddFees.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmOutgoingAddFees);
		}
		public void closeFrmOutgoingAddFees()
		{
			this.removeSubForm(ref refFrmOutgoingAddFees, true);
		}
		#endregion

		#region Opens 'n Closes - "OutgoingEditDestination"
		public void openFrmOutgoingEditDestination()
		{
			if (this.refFrmOutgoingEditDestination == null)
			{
				this.refFrmOutgoingEditDestination = new FrmTalleNorOutgoingEditDestination(this);
				this.refFrmOutgoingEditDestination.Location = new Point(0, this.TopOffset);
				this.refFrmOutgoingEditDestination.Width = this.Width;
				this.refFrmOutgoingEditDestination.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmOutgoingEditDestination);
		}
		public void closeFrmOutgoingEditDestination()
		{
			this.removeSubForm(ref refFrmOutgoingEditDestination, true);
		}
		#endregion

		#region Opens 'n Closes - "OutgoingAddEditNumberPattern"
		public void openFrmOutgoingAddEditNumberPattern()
		{
			if (this.refFrmOutgoingAddEditNumberPattern == null)
			{
				this.refFrmOutgoingAddEditNumberPattern = new FrmTalleNorOutgoingAddEditNumberPattern(this);
				this.refFrmOutgoingAddEditNumberPattern.Location = new Point(0, this.TopOffset);
				this.refFrmOutgoingAddEditNumberPattern.Width = this.Width;
				this.refFrmOutgoingAddEditNumberPattern.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmOutgoingAddEditNumberPattern);
		}
		public void closeFrmOutgoingAddEditNumberPattern()
		{
			this.removeSubForm(ref refFrmOutgoingAddEditNumberPattern, true);
		}
		#endregion

		#region Opens 'n Closes - "IncomingCalls"
		public void openFrmIncomingCalls()
		{
			if (this.refFrmIncomingCalls == null)
			{
				this.refFrmIncomingCalls = new FrmTalleNorIncomingCalls(this);
				this.refFrmIncomingCalls.Location = new Point(0, this.TopOffset);
				this.refFrmIncomingCalls.Width = this.Width;
				this.refFrmIncomingCalls.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncomingCalls);
		}
		public void closeFrmIncomingCalls()
		{
			this.removeSubForm(ref refFrmIncomingCalls, true);
		}
		#endregion

		#region Opens 'n Closes - "IncomingDestination"
		public void openFrmIncomingDestination()
		{
			if (this.refFrmIncomingDestination == null)
			{
				this.refFrmIncomingDestination = new FrmTalleNorIncomingDestination(this);
				this.refFrmIncomingDestination.Location = new Point(0, this.TopOffset);
				this.refFrmIncomingDestination.Width = this.Width;
				this.refFrmIncomingDestination.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncomingDestination);
		}
		public void closeFrmIncomingDestination()
		{
			this.removeSubForm(ref refFrmIncomingDestination, true);
		}
		#endregion

		#region Opens 'n Closes - "IncomingAddFees"
		public void openFrmIncomingAddFees()
		{
			if (this.refFrmIncomingAddFees == null)
			{
				this.refFrmIncomingAddFees = new FrmTalleNorIncomingAddFees(this);
				this.refFrmIncomingAddFees.Location = new Point(0, this.TopOffset);
				this.refFrmIncomingAddFees.Width = this.Width;
				this.refFrmIncomingAddFees.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncomingAddFees);
		}
		public void closeFrmIncomingAddFees()
		{
			this.removeSubForm(ref refFrmIncomingAddFees, true);
		}
		#endregion

		#region Opens 'n Closes - "IncomingEditDestination"
		public void openFrmIncomingEditDestination()
		{
			if (this.refFrmIncomingEditDestination == null)
			{
				this.refFrmIncomingEditDestination = new FrmTalleNorIncomingEditDestination(this);
				this.refFrmIncomingEditDestination.Location = new Point(0, this.TopOffset);
				this.refFrmIncomingEditDestination.Width = this.Width;
				this.refFrmIncomingEditDestination.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncomingEditDestination);
		}
		public void closeFrmIncomingEditDestination()
		{
			this.removeSubForm(ref refFrmIncomingEditDestination, true);
		}
		#endregion

		#region Opens 'n Closes - "IncomingAddEditNumberPattern"
		public void openFrmIncomingAddEditNumberPattern()
		{
			if (this.refFrmIncomingAddEditNumberPattern == null)
			{
				this.refFrmIncomingAddEditNumberPattern = new FrmTalleNorIncomingAddEditNumberPattern(this);
				this.refFrmIncomingAddEditNumberPattern.Location = new Point(0, this.TopOffset);
				this.refFrmIncomingAddEditNumberPattern.Width = this.Width;
				this.refFrmIncomingAddEditNumberPattern.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncomingAddEditNumberPattern);
		}
		public void closeFrmIncomingAddEditNumberPattern()
		{
			this.removeSubForm(ref refFrmIncomingAddEditNumberPattern, true);
		}
		#endregion

		#region Opens 'n Closes - "DataConnections"
		public void openFrmDataConnections()
		{
			if (this.refFrmDataConnections == null)
			{
				this.refFrmDataConnections = new FrmTalleNorDataConnections(this);
				this.refFrmDataConnections.Location = new Point(0, this.TopOffset);
				this.refFrmDataConnections.Width = this.Width;
				this.refFrmDataConnections.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmDataConnections);
		}
		public void closeFrmDataConnections()
		{
			this.removeSubForm(ref refFrmDataConnections, true);
		}
		#endregion

		#region Opens 'n Closes - "EditDataConnection"
		public void openFrmEditDataConnection()
		{
			if (this.refFrmEditDataConnection == null)
			{
				this.refFrmEditDataConnection = new FrmTalleNorEditDataConnection(this);
				this.refFrmEditDataConnection.Location = new Point(0, this.TopOffset);
				this.refFrmEditDataConnection.Width = this.Width;
				this.refFrmEditDataConnection.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmEditDataConnection);
		}
		public void closeFrmEditDataConnection()
		{
			this.removeSubForm(ref refFrmEditDataConnection, true);
		}
		#endregion

		#region Opens 'n Closes - "HomeZone"
		public void openFrmHomeZone()
		{
			if (this.refFrmHomeZone == null)
			{
				this.refFrmHomeZone = new FrmTalleNorHomeZone(this);
				this.refFrmHomeZone.Location = new Point(0, this.TopOffset);
				this.refFrmHomeZone.Width = this.Width;
				this.refFrmHomeZone.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmHomeZone);
		}
		public void closeFrmHomeZone()
		{
			this.removeSubForm(ref refFrmHomeZone, true);
		}
		#endregion

		#region Opens 'n Closes - "PeakTimes"
		public void openFrmPeakTimes()
		{
			if (this.refFrmPeakTimes == null)
			{
				this.refFrmPeakTimes = new FrmTalleNorPeakTimes(this);
				this.refFrmPeakTimes.Location = new Point(0, this.TopOffset);
				this.refFrmPeakTimes.Width = this.Width;
				this.refFrmPeakTimes.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmPeakTimes);
		}
		public void closeFrmPeakTimes()
		{
			this.removeSubForm(ref refFrmPeakTimes, true);
		}
		#endregion

		#region Opens 'n Closes - "Holidays"
		public void openFrmHolidays()
		{
			if (this.refFrmHolidays == null)
			{
				this.refFrmHolidays = new FrmTalleNorHolidays(this);
				this.refFrmHolidays.Location = new Point(0, this.TopOffset);
				this.refFrmHolidays.Width = this.Width;
				this.refFrmHolidays.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmHolidays);
		}
		public void closeFrmHolidays()
		{
			this.removeSubForm(ref refFrmHolidays, true);
		}
		#endregion

		#region Opens 'n Closes - "AddEditHoliday"
		public void openFrmAddEditHoliday()
		{
			if (this.refFrmAddEditHoliday == null)
			{
				this.refFrmAddEditHoliday = new FrmTalleNorAddEditHoliday(this);
				this.refFrmAddEditHoliday.Location = new Point(0, this.TopOffset);
				this.refFrmAddEditHoliday.Width = this.Width;
				this.refFrmAddEditHoliday.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAddEditHoliday);
		}
		public void closeFrmAddEditHoliday()
		{
			this.removeSubForm(ref refFrmAddEditHoliday, true);
		}
		#endregion

		#region Opens 'n Closes - "IncludedMinutes"
		public void openFrmIncludedMinutes()
		{
			if (this.refFrmIncludedMinutes == null)
			{
				this.refFrmIncludedMinutes = new FrmTalleNorIncludedMinutes(this);
				this.refFrmIncludedMinutes.Location = new Point(0, this.TopOffset);
				this.refFrmIncludedMinutes.Width = this.Width;
				this.refFrmIncludedMinutes.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmIncludedMinutes);
		}
		public void closeFrmIncludedMinutes()
		{
			this.removeSubForm(ref refFrmIncludedMinutes, true);
		}
		#endregion

		#region Opens 'n Closes - "BillingPreferences"
		public void openFrmBillingPreferences()
		{
			if (this.refFrmBillingPreferences == null)
			{
				this.refFrmBillingPreferences = new FrmTalleNorBillingPreferences(this);
				this.refFrmBillingPreferences.Location = new Point(0, this.TopOffset);
				this.refFrmBillingPreferences.Width = this.Width;
				this.refFrmBillingPreferences.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmBillingPreferences);
		}
		public void closeFrmBillingPreferences()
		{
			this.removeSubForm(ref refFrmBillingPreferences, true);
		}
		#endregion

		#region Opens 'n Closes - "RolloverMinutes"
		public void openFrmRolloverMinutes()
		{
			if (this.refFrmRolloverMinutes == null)
			{
				this.refFrmRolloverMinutes = new FrmTalleNorRolloverMinutes(this);
				this.refFrmRolloverMinutes.Location = new Point(0, this.TopOffset);
				this.refFrmRolloverMinutes.Width = this.Width;
				this.refFrmRolloverMinutes.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmRolloverMinutes);
		}
		public void closeFrmRolloverMinutes()
		{
			this.removeSubForm(ref refFrmRolloverMinutes, true);
		}
		#endregion

		#region Opens 'n Closes - "EditRolloverMinutes"
		public void openFrmEditRolloverMinutes()
		{
			if (this.refFrmEditRolloverMinutes == null)
			{
				this.refFrmEditRolloverMinutes = new FrmTalleNorEditRolloverMinutes(this);
				this.refFrmEditRolloverMinutes.Location = new Point(0, this.TopOffset);
				this.refFrmEditRolloverMinutes.Width = this.Width;
				this.refFrmEditRolloverMinutes.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmEditRolloverMinutes);
		}
		public void closeFrmEditRolloverMinutes()
		{
			this.removeSubForm(ref refFrmEditRolloverMinutes, true);
		}
		#endregion

		#region Opens 'n Closes - "Prefs"
		/// <summary>
		/// Prefs root, opened by main button 3.
		/// </summary>
		public void openFrmPrefs()
		{
			if (this.refFrmPrefs == null)
			{
				this.refFrmPrefs = new FrmTalleNorPrefs(this);
				this.refFrmPrefs.Location = new Point(0, this.TopOffset);
				this.refFrmPrefs.Width = this.Width;
				this.refFrmPrefs.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmPrefs);
		}
		public void closeFrmPrefs()
		{
			this.removeSubForm(ref refFrmPrefs, true);
		}

		private void btnPrefs_Click(object sender, EventArgs e)
		{
			this.openFrmPrefs();
		}
		#endregion

		#region Opens 'n Closes - "AfterCallDisplay"
		public void openFrmAfterCallDisplay()
		{
			if (this.refFrmAfterCallDisplay == null)
			{
				this.refFrmAfterCallDisplay = new FrmTalleNorAfterCallDisplay(this);
				this.refFrmAfterCallDisplay.Location = new Point(0, this.TopOffset);
				this.refFrmAfterCallDisplay.Width = this.Width;
				this.refFrmAfterCallDisplay.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAfterCallDisplay);
		}
		public void closeFrmAfterCallDisplay()
		{
			this.removeSubForm(ref refFrmAfterCallDisplay, true);
		}
		#endregion

		#region Opens 'n Closes - "StatusDisplay"
		public void openFrmStatusDisplay()
		{
			if (this.refFrmStatusDisplay == null)
			{
				this.refFrmStatusDisplay = new FrmTalleNorStatusDisplay(this);
				this.refFrmStatusDisplay.Location = new Point(0, this.TopOffset);
				this.refFrmStatusDisplay.Width = this.Width;
				this.refFrmStatusDisplay.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmStatusDisplay);
		}
		public void closeFrmStatusDisplay()
		{
			this.removeSubForm(ref refFrmStatusDisplay, true);
		}
		#endregion

		#region Opens 'n Closes - "Recalculate"
		public void openFrmRecalculate()
		{
			if (this.refFrmRecalculate == null)
			{
				this.refFrmRecalculate = new FrmTalleNorRecalculate(this);
				this.refFrmRecalculate.Location = new Point(0, this.TopOffset);
				this.refFrmRecalculate.Width = this.Width;
				this.refFrmRecalculate.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmRecalculate);
		}
		public void closeFrmRecalculate()
		{
			this.removeSubForm(ref refFrmRecalculate, true);
		}
		#endregion

		#region Opens 'n Closes - "CallLogOptons"
		public void openFrmCallLogOptons()
		{
			if (this.refFrmCallLogOptions == null)
			{
				this.refFrmCallLogOptions = new FrmTalleNorCallLogOptions(this);
				this.refFrmCallLogOptions.Location = new Point(0, this.TopOffset);
				this.refFrmCallLogOptions.Width = this.Width;
				this.refFrmCallLogOptions.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmCallLogOptions);
		}
		public void closeFrmCallLogOptons()
		{
			this.removeSubForm(ref refFrmCallLogOptions, true);
		}
		#endregion

		#region Opens 'n Closes - "Alerts"
		public void openFrmAlerts()
		{
			if (this.refFrmAlerts == null)
			{
				this.refFrmAlerts = new FrmTalleNorAlerts(this);
				this.refFrmAlerts.Location = new Point(0, this.TopOffset);
				this.refFrmAlerts.Width = this.Width;
				this.refFrmAlerts.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmAlerts);
		}
		public void closeFrmAlerts()
		{
			this.removeSubForm(ref refFrmAlerts, true);
		}
		#endregion

		#region Opens 'n Closes - "Setup"
		/// <summary>
		/// Setup root, opened by main button 4.
		/// </summary>
		public void openFrmSetup()
		{
			if (this.refFrmSetup == null)
			{
				this.refFrmSetup = new FrmTalleNorSetup(this);
				this.refFrmSetup.Location = new Point(0, this.TopOffset);
				this.refFrmSetup.Width = this.Width;
				this.refFrmSetup.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmSetup);
		}
		public void closeFrmSetup()
		{
			this.removeSubForm(ref refFrmSetup, true);
		}

		private void btnSetup_Click(object sender, EventArgs e)
		{
			this.openFrmSetup();
		}
		#endregion

		#region Opens 'n Closes - "Update"
		public void openFrmUpdate()
		{
			if (this.refFrmUpdate == null)
			{
				this.refFrmUpdate = new FrmTalleNorUpdate(this);
				this.refFrmUpdate.Location = new Point(0, this.TopOffset);
				this.refFrmUpdate.Width = this.Width;
				this.refFrmUpdate.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmUpdate);
		}
		public void closeFrmUpdate()
		{
			this.removeSubForm(ref refFrmUpdate, true);
		}
		#endregion

        #region Opens 'n Closes - "Share"
        /// <summary>
        /// Share root, opened by main button 5, and the only form in its section.
        /// </summary>
        public void openFrmShare()
		{
            if (this.refFrmShare == null)
			{
                this.refFrmShare = new FrmTalleNorShare(this);
				this.refFrmShare.Location = new Point(0, this.TopOffset);
				this.refFrmShare.Width = this.Width;
				this.refFrmShare.Height = this.Height - this.TopOffset;
			}
            this.addSubForm(ref refFrmShare);
		}

        public void closeFrmShare()
		{
            this.removeSubForm(ref refFrmShare, true);
		}

		private void btnShare_Click(object sender, EventArgs e)
		{
            this.openFrmShare();
		}
		#endregion

		#region Opens 'n Closes - "Help"
		/// <summary>
		/// Help root; closeAllHelpSubforms closes it, and none of the six main buttons opens it.
		/// </summary>
		public void openFrmHelp()
		{
			if (this.refFrmHelp == null)
			{
				this.refFrmHelp = new FrmTalleNorHelp(this);
				this.refFrmHelp.Location = new Point(0, this.TopOffset);
				this.refFrmHelp.Width = this.Width;
				this.refFrmHelp.Height = this.Height - this.TopOffset;
			}
			this.addSubForm(ref refFrmHelp);
		}
		public void closeFrmHelp()
		{
			this.removeSubForm(ref refFrmHelp, true);
		}
		#endregion
        
		#endregion

		#endregion

		#region Arrow Events
		/// <summary>
		/// Focus first returns to the selected button, then the window moves one button left. At 0
		/// the decrement is undone and the row is not laid out again.
		/// </summary>
		private void btnArrowLeft_MouseDown(object sender, MouseEventArgs e)
		{
			if ((SelectedMainButton >= 0) && (SelectedMainButton < 6))
				MainButton[SelectedMainButton].Focus();
			
			FirstMainButton --;
			if (FirstMainButton < 0)
				FirstMainButton = 0;
			else
				OrderMainButton(this.pnlContent.Width);
		}

		/// <summary>
		/// Moves the window one button right. The cap of 5 is looser than the layout's limit: with
		/// 3 visible buttons and FirstMainButton at 3, the step to 4 is pulled back to 3 inside
		/// OrderMainButton.
		/// </summary>
		private void btnArrowRight_MouseDown(object sender, MouseEventArgs e)
		{
			if ((SelectedMainButton >= 0) && (SelectedMainButton < 6))
				MainButton[SelectedMainButton].Focus();
			
			FirstMainButton ++;
			if (FirstMainButton > 5)
				FirstMainButton = 5;
			else
				OrderMainButton(this.pnlContent.Width);
		}
		#endregion

		#region (OnResize / OnPaint)

		/// <summary>
		/// Lays out everything for the current size, skipping the work when the size matches the
		/// previous pass. Order: quick menu and close area, all live sub forms, ad strip, then
		/// content panel and buttons; the size is recorded last.
		/// </summary>
		private void doResize()
		{
            if ((lastWidth != base.Width) || (lastHeight != base.Height))
			{
				// Quick Menu Resize
				if (this.QuickMenu != null)
				{
					// An open quick menu is closed on resize, then it and its close area are
					// moved: the menu sits 5 pixels below the header and 5 pixels from the right
					// edge.
					this.hideQuickMenu(true);

					// Move close quickmenu area into correct position
					CloseQuickMenuArea.Width = base.Width;
					CloseQuickMenuArea.Top = TopOffset;
					CloseQuickMenuArea.Height = base.Height - TopOffset;

					// Move Quick Menu into correct position
					QuickMenu.Top = TopOffset + 5;
					QuickMenu.Left = (base.Width - QuickMenu.Width - 5);
				}

				// Resize all subforms if there is at least one open
				if (this.m_OpenSubForms != null)
				{
					// Every live sub form, hidden ones included, is resized so a reused form
					// already fits. Forms below the header get the height minus TopOffset; a form
					// at Top 0, such as the welcome form, gets the full height.
					int cntOpen = m_OpenSubForms.Count;
					if (cntOpen > 0)
					{
						// Set subform size
						int j;

						int subFormHeight = 0;
						TalleNorSubForm SubFrm;
						for (j=0; j<cntOpen; j++)
						{
							SubFrm = (TalleNorSubForm)m_OpenSubForms[j];
							if (SubFrm != null)
							{
								SubFrm.Width = this.Width;
								if (SubFrm.Top > 0)
									subFormHeight = this.Height - this.TopOffset;
								else
									subFormHeight = this.Height;
								SubFrm.Height = subFormHeight;
							}
						}
					}
				}

				// Resize Ad Window
				if (this.AdWindow != null)
				{
					this.AdWindow.Width = this.Width;
                    AdWindow.Height = TopOffset-1;

                    // With ads enabled the launcher follows the strip width. The placeholder
                    // image, while it exists, is centred in the strip, e.g. a 200-pixel image in a
                    // 240-pixel strip starts at x = 20.
                    if (AppSettings.AdEnabled)
                    {
                        AppSettings.SomaLauncherWindow.Width = AdWindow.Width;
                    }

                    if (this.AdImage != null)
                    {
                        this.AdImage.Bounds = new Rectangle((this.AdWindow.Width - AdImage.Image.Width) / 2,
                                                                (this.AdWindow.Height - AdImage.Image.Height) / 2,
                                                                AdImage.Image.Width,
                                                                AdImage.Image.Height);
                    }
				}

				// Resize Content Panel
				if (this.pnlContent != null)
				{
					// The content panel takes the base form's content area, and its height decides
					// which button layout is used.
					pnlContent.Location = ContentArea.Location;
					pnlContent.Size = ContentArea.Size;

					// Centerize Main Buttons
					int contWidth = pnlContent.Width;
					int contHeight = pnlContent.Height;

					// Resize Status Display
					StatusDisplay.Width = contWidth - 4;

					// More than 120 pixels of height uses the full grid with the arrows hidden;
					// its rows sit at 54 and 126. At 120 or less the buttons form one scrolling
					// row, restarting at the first button.
					if (contHeight > 120)
					{
						// All buttons visible
						MenuMode = 0;
						for (int i = 0; i < 6; i++)
							MainButton[i].Visible = true;
						btnArrowLeft.Visible = false;
						btnArrowRight.Visible = false;
						
						btnCallLog.Left = 6;
                        btnCallLog.Top = 54;
						btnMyBill.Left = 82;
						btnMyBill.Top = 54;
						btnRatePlan.Left = 158;
						btnRatePlan.Top = 54;

						btnPrefs.Left = 6;
						btnPrefs.Top = 126;
						btnSetup.Left = 82;
						btnSetup.Top = 126;
						btnShare.Left = 158;
                        btnShare.Top = 126;
					}
					else
					{
						// Arrows visible
						MenuMode = 1;
						FirstMainButton = 0;
						OrderMainButton(contWidth);
					}
				}

                lastWidth = base.Width;
                lastHeight = base.Height;

                // The message pane, when it exists, follows the form width.
                if (MessageText != null)
                    MessageText.Width = base.Width;
			}
		}

		/// <summary>
		/// Resize layout runs only once normalResize is set, which OnPaint does on the first paint;
		/// resizes before that are not laid out here.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
            if (normalResize)
            {
                doResize();
            }
		}

        /// <summary>
        /// On the first paint the deferred layout is done once: normalResize is set, the base
        /// resize handling runs and doResize places all controls, then the paint goes ahead.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (!normalResize)
            {
                normalResize = true;
                base.OnResize(EventArgs.Empty);
                doResize();
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// When a launcher exists it is stopped before the base closing logic runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (AppSettings.SomaLauncherWindow != null)
            {
                AppSettings.SomaLauncherWindow.StopLauncher();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Activation is forwarded to the top sub form when one is open.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            ActivateActiveSubForm(e);
        }

        #endregion

        #region Main Buttons - Clicks, OnGotFocus, OnKeyDown

		/// <summary>
		/// Focus reaching the main form is passed to the active sub form if there is one. Otherwise
		/// a pending status display refresh is done once and its flag cleared, the form repaints,
		/// and focus returns to the last selected main button, or to the base handler when none is
		/// selected. Exceptions from focusing the button are swallowed.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			if (!FocusSubForm(this.ActiveSubForm))
			{
				if (AppSettings.RefreshStatusDisplay)
				{
					AppSettings.RefreshStatusDisplay = false;
					StatusDisplay.Refresh();
				}
				this.Refresh();

				if ((SelectedMainButton >= 0) && (SelectedMainButton < 6))
				{
                    try
                    {
					    MainButton[SelectedMainButton].Focus();
                    }
                    catch
                    {
                    }
				}
				else
					base.OnGotFocus(e);
			}
		}

        #endregion

		#region Event handling

		/// <summary>
		/// Records the focused button's index by matching the sender against the MainButton array;
		/// a sender not in the array leaves SelectedMainButton unchanged.
		/// </summary>
		private void MainButton_GotFocus(object sender, EventArgs e)
		{
			for (int i = 0; i < MainButton.Length; i++)
			{
				if (MainButton[i].Equals(sender))
				{
					SelectedMainButton = i;
					break;
				}
			}
		}

		private void MainButton_KeyDown(object sender, KeyEventArgs e)
		{
			this.doMainButtonKeyDown(e);
		}

		/// <summary>
		/// Arrow-key navigation over the main buttons, ignored until the constructor sets initDone
		/// at its end. In row mode (MenuMode 1), Left and Right step through the buttons with
		/// wrap-around and scroll the window to keep the selection visible. In grid mode all four
		/// arrows move within the 2x3 grid. The first press with nothing selected selects button 0.
		/// </summary>
		private void doMainButtonKeyDown(KeyEventArgs e)
		{
            if (initDone)
            {
                if (MenuMode != 0)
                {
                    int newFirstMainButton = FirstMainButton;

                    // Tastenhandler Left-Rigth-Enter
                    if (e.KeyCode == Keys.Left)
                    {
                        if (SelectedMainButton < 0)
                        {
                            SelectedMainButton = 0;
                            newFirstMainButton = SelectedMainButton;
                        }
                        else
                        {
                            // Stepping left past the window's first button makes the newly
                            // selected button the window start.
                            SelectedMainButton--;
                            if (SelectedMainButton < 0)
                            {
                                SelectedMainButton = 5;
                                // Wrapping left from 0 selects 5 and scrolls to the last full
                                // window, e.g. 5 - (3 - 1) = 3 with 3 visible buttons.
                                newFirstMainButton = SelectedMainButton - (VisMainButton - 1);
                            }
                            else if (FirstMainButton > SelectedMainButton)
                                newFirstMainButton = SelectedMainButton;
                        }

                        // Scroll bar if needed!
                        if (FirstMainButton != newFirstMainButton)
                        {
                            // The row is laid out again only when the window start actually
                            // changed.
                            FirstMainButton = newFirstMainButton;
                            OrderMainButton(this.pnlContent.Width);
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Right)
                    {
                        if (SelectedMainButton < 0)
                        {
                            SelectedMainButton = 0;
                            newFirstMainButton = SelectedMainButton;
                        }
                        else
                        {
                            // Stepping right past the window's last button scrolls just enough to
                            // show it: with 3 visible buttons, FirstMainButton 0 and the selection
                            // moving from 2 to 3, the new start is 3 - 2 = 1. Wrapping past 5
                            // returns to 0 and the window start.
                            SelectedMainButton++;
                            if (SelectedMainButton > 5)
                            {
                                SelectedMainButton = 0;
                                newFirstMainButton = SelectedMainButton;
                            }
                            else if (FirstMainButton < SelectedMainButton - (VisMainButton - 1))
                                newFirstMainButton = SelectedMainButton - (VisMainButton - 1);
                        }

                        // Scroll bar if needed!
                        if (FirstMainButton != newFirstMainButton)
                        {
                            FirstMainButton = newFirstMainButton;
                            OrderMainButton(this.pnlContent.Width);
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Enter)
                    {
                    }
                }
                else
                {
                    if (e.KeyCode == Keys.Up)
                    {
                        if (SelectedMainButton < 0)
                            SelectedMainButton = 0;
                        else
                        {
                            // Up moves three indices back, one row up in the grid; from the top
                            // row it wraps to the bottom of the previous column. Traced: 0 gives
                            // -3 and wraps to 5, 1 gives -2 + 5 = 3, 2 gives -1 + 5 = 4, and 3, 4,
                            // 5 go to 0, 1, 2.
                            SelectedMainButton = SelectedMainButton - 3;
                            if (SelectedMainButton < -2)
                                SelectedMainButton = 5;
                            else if (SelectedMainButton < 0)
                                SelectedMainButton = SelectedMainButton + 5;
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Down)
                    {
                        if (SelectedMainButton < 0)
                            SelectedMainButton = 0;
                        else
                        {
                            // Down mirrors Up: 0, 1, 2 go to 3, 4, 5; 3 gives 6 - 5 = 1, 4 gives 7
                            // - 5 = 2, and 5 gives 8, above 7, which wraps to 0. Up and Down thus
                            // walk all six buttons in column order.
                            SelectedMainButton = SelectedMainButton + 3;
                            if (SelectedMainButton > 7)
                                SelectedMainButton = 0;
                            else if (SelectedMainButton > 5)
                                SelectedMainButton = SelectedMainButton - 5;
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Left)
                    {
                        if (SelectedMainButton < 0)
                            SelectedMainButton = 0;
                        else
                        {
                            // In grid mode Left and Right step through indices 0 to 5 in order,
                            // wrapping at both ends, so Right from 2 moves to 3 at the start of
                            // the bottom row.
                            SelectedMainButton--;
                            if (SelectedMainButton < 0)
                                SelectedMainButton = 5;
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Right)
                    {
                        if (SelectedMainButton < 0)
                            SelectedMainButton = 0;
                        else
                        {
                            SelectedMainButton++;
                            if (SelectedMainButton > 5)
                                SelectedMainButton = 0;
                        }
                        MainButton[SelectedMainButton].Focus();
                    }

                    if (e.KeyCode == Keys.Enter)
                    {
                    }
                }
            }
		}

		/// <summary>
		/// Keys that reach the form itself drive the same navigation as keys on a button; the event
		/// is marked handled before the base handler runs.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			this.doMainButtonKeyDown(e);
            e.Handled = true;            
            base.OnKeyDown (e);
		}

		
        #endregion

        #region Ads
        /// <summary>
        /// Runs after each sub form open or focused pop: with ads enabled the launcher shows a new
        /// banner; otherwise, if the placeholder image still exists, it is reset to the cloud image
        /// and centred in the strip.
        /// </summary>
        void changeAdImage()
        {
            if (AppSettings.AdEnabled)
            {
                AppSettings.SomaLauncherWindow.ChangeBanner();
            }
            else if (AdImage != null)
            {
                AdImage.Image = globals.Clouds1;
                this.AdImage.Bounds = new Rectangle((this.AdWindow.Width - AdImage.Image.Width) / 2,
                                                                (this.AdWindow.Height - AdImage.Image.Height) / 2,
                                                                AdImage.Image.Width,
                                                                AdImage.Image.Height);
            }
        }
        #endregion

	}
}
