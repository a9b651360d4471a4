/*
 * Asks the user, after a different SIM card was detected, whether to reuse an existing profile or
 * create a new one. The form lists the profiles in a combo box and preselects the active profile.
 * OK either binds the chosen profile to the SIM's IMSI and switches to it, or opens the profile
 * setup wizard through the main form. In both cases it then closes through
 * closeFrmNewSimcardDetected. The reuse path also flips bit 0 of a registry value and clears the
 * main form's inEventNewSimcard flag.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
// **************************************************************************
// class FrmTalleNorNewSimcardDetected
// **************************************************************************
   public class FrmTalleNorNewSimcardDetected : TalleNorSubForm
      {
      public override string HelpText
         {get {return "";}
         }

      
      private AutoSizeLabel lblText;
      private RadioButton rdoExisting;
      private ComboBox cbobxExisting;
      private RadioButton rdoNew;
      private Panel pnlRadios;
      private bool vbp = false;

      
      private MenuItem menuItemOK;

            
      /// <summary>
      /// Unlike the other sub-forms, the OK text here is a fixed string and is not taken from the
      /// resources.
      /// </summary>
      public override void SetMenu(MainMenu men)
         {
         base.SetMenu(men);
         menuItemOK = new MenuItem();
         menuItemOK.Text = "OK";
         menuItemOK.Click += new EventHandler(menuItemOK_Click);
         men.MenuItems.Add(menuItemOK);
         }

      
      bool initDone = false;
      /// <summary>
      /// The combo box is refilled and the defaults are reset every time the form is shown, so a
      /// newly added profile appears in the list.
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

      
      public FrmTalleNorNewSimcardDetected()
         {
         isDialogStyle = true;
         doClose = true;
         Text = "New SIM-card detected";
         }

      public FrmTalleNorNewSimcardDetected(TalleNorForm parent)
         :this()
         {
         ParentForm = parent;
         }

      protected override void Dispose(bool disposing)
         {
         base.Dispose(disposing);
         }

      
      /// <summary>
      /// Both radio buttons share pnlRadios as their container, so WinForms makes them mutually
      /// exclusive. The combo box sits on the same row as "Use existing".
      /// </summary>
      private void InitializeComponentS()
         {
         lblText = new AutoSizeLabel();
         pnlRadios = new Panel();
         cbobxExisting = new ComboBox();
         rdoExisting = new RadioButton();
         rdoNew = new RadioButton();
         pnlContent.Controls.Add(pnlRadios);
         pnlContent.Controls.Add(lblText);

         lblText.AutoHeight = true;
         lblText.Bounds = new System.Drawing.Rectangle(0, 5, 220, 57);
         lblText.Text = "New SIM-card detected. Do you want to use an existing profile or create a new profile?";

         pnlRadios.Controls.Add(rdoNew);
         pnlRadios.Controls.Add(cbobxExisting);
         pnlRadios.Controls.Add(rdoExisting);
         pnlRadios.Location = new System.Drawing.Point(0, 70);
         pnlRadios.Size = new System.Drawing.Size(220, 56);

         cbobxExisting.Location = new System.Drawing.Point(109, 2);
         cbobxExisting.Size = new System.Drawing.Size(109, 22);

         rdoExisting.Location = new System.Drawing.Point(0, 2);
         rdoExisting.Size = new System.Drawing.Size(112, 18);
         rdoExisting.Text = "Use existing";

         rdoNew.Location = new System.Drawing.Point(0, 29);
         rdoNew.Size = new System.Drawing.Size(91, 18);
         rdoNew.Text = "Create New";
         }

      
      /// <summary>
      /// "Use existing" is preselected, with the active profile chosen, so confirming straight away
      /// keeps the current profile for the new SIM.
      /// </summary>
      private void FillValues()
         {
         vbp = true;
         rdoExisting.Checked = true;
         
         TalleNorProfileLI.FillProfileComboBox(cbobxExisting);
         setCbobxProfile(AppSettings.ActiveProfileID);

         vbp = false;
         }
      
      /// <summary>
      /// This does a linear search for the item whose ProfileID matches. If the combo box is empty,
      /// the current selection is left as it is.
      /// </summary>
      private void setCbobxProfile(uint ProfileID)
         {
         vbp = true;
         if (cbobxExisting.Items.Count > 0)
            {
            int pos;
            for (pos = 0; pos < cbobxExisting.Items.Count; pos++)
               {
               TalleNorProfileLI PLI = (TalleNorProfileLI)cbobxExisting.Items[pos];
               if (PLI.ProfileID == ProfileID)
                  break;
               }
            // If no item matches, the loop ends with pos equal to Count. For example, with 3 items
            // pos is 3, which becomes -1 and clears the selection.
            if (pos >= cbobxExisting.Items.Count || pos < 0)
               pos = -1;
            cbobxExisting.SelectedIndex = pos;
            }
         vbp = false;
         }

      int lastContWidth = 0;
      int lastContHeight = 0;

      
      /// <summary>
      /// The text label follows the panel width and the radio group is placed below it. The work is
      /// redone only when the inner size of the content panel changes.
      /// </summary>
      private void doResize()
         {
            if (pnlContent != null && lblText != null)
               {
               int newWidth;
               int newHeight;
               // Platz in Content
               newWidth = pnlContent.InnerWidth;
               newHeight = pnlContent.InnerHeight;

               if (newWidth != lastContWidth || newHeight != lastContHeight)
                  {
                  // ScrollBar sichtbar ?
                  if (pnlContent.Height > newHeight)
                     {
                     // Hoehe groesser -> Scolltbar sichtber -> Space rechts
                     lblText.Width = newWidth - 2;
                     }
                  else
                     {
                     // Hoehe kleiner -> keine Scrollbar -> kein Space rechts
                     lblText.Width = newWidth;
                     }
               
                  // lblText is AutoHeight, so its Bottom depends on how the new width wraps the
                  // text. The radio panel therefore has to be repositioned after the width is set.
                  int newTop = lblText.Bottom + 12;

                  pnlRadios.Width = lblText.Width;
                  pnlRadios.Top = newTop;
                  // The combo box is stretched to the right edge of the radio panel. For example,
                  // a panel 220 wide with the combo box at Left 109 gives a width of 111.
                  cbobxExisting.Width = pnlRadios.Width - cbobxExisting.Left;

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
      /// ParentForm must be the main form for this cast to succeed.
      /// </summary>
      private void CloseMe()
         {
         FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
         main.closeFrmNewSimcardDetected();
         }

      
      
      /// <summary>
      /// Both branches end in CloseMe. On the reuse path, nothing in the profile table changes if
      /// no profile is selected (PID 0), but the registry toggle and the flag reset still happen.
      /// </summary>
      private void menuItemOK_Click(object sender, EventArgs e)
         {
         if (rdoExisting.Checked)
            {
            // DoEvents lets the wait cursor appear before the slow profile and database work
            // begins.
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();
                  
            TalleNorProfileLI PLI = (TalleNorProfileLI)cbobxExisting.SelectedItem;
            uint PID = (PLI != null) ? PLI.ProfileID : 0;
            if (PID > 0)
               {
               DbConn.CurrentProfilesDT = null;		// Flush alles im Speicher
               DbConn.CurrentProfilesDT.CurrentID = PID;
               System.Data.DataRowView drv = DbConn.CurrentProfilesDT.CurrentDataRow;
               if (drv != null)
                  {
                  // The active flags of all profiles are cleared before the chosen profile is
                  // marked active, so that only this profile ends up active. The SIM's IMSI is
                  // stored on it so the card is linked to this profile.
                  DbConn.CurrentProfilesDT.ClearAllIsActiveFlags();
                  drv["IMSI"] = AppSettings.SimCardIMSI;
                  drv["ISACTIVE"] = true;
                  drv["DIRTYFLAG"] = true;
                  DbConn.CurrentProfilesDT.UpdateCurrentRow();               
                  }
               
               // The table is flushed again after the update, and the same ID is selected again
               // before AppSettings switches to the profile.
               DbConn.CurrentProfilesDT = null;		// Flush alles im Speicher
               DbConn.CurrentProfilesDT.CurrentID = PID;
               AppSettings.SwitchToProfile(PID);
               AppSettings.CurrentProfileDirtyFlag = true;
               }

            // The AcdCommand value is read as an int and bit 0 is inverted, so the stored value
            // changes on every confirmation. For example, 5 becomes 4 and 4 becomes 5.
            RegistryState registryKey = new RegistryState("HKEY_CURRENT_USER\\Software\\Ralvato\\CymeLin", "AcdCommand", true);
            int acdcom = (int)registryKey.CurrentValue;
            if ((acdcom & 1) == 1)
               registryKey.CurrentValue = acdcom & ~1;
            else
               registryKey.CurrentValue = acdcom | 1;

            // Sleep(0) gives up the rest of the current time slice to other ready threads.
            System.Threading.Thread.Sleep(0);

            // Clearing this main-form flag marks the handling of the new-SIM event as finished.
            AppSettings.MainForm.inEventNewSimcard = false;
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
            }
         else
            {
            // Creating a new profile is handed off to the wizard on the main form. No profile or
            // registry state is changed here.
            FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
            main.openFrmProfileSetupWizard();
            }
         CloseMe();
         }
      

      }
}
