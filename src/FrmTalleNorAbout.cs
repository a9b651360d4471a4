using System;
using System.Resources;
using System.Windows.Forms;
using System.ComponentModel.Design;
using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.PocketOutlook;

namespace tallenor
{
// **************************************************************************
// class FrmTalleNorAbout
// **************************************************************************
   public class FrmTalleNorAbout : TalleNorSubForm
      {
      /// <summary>
      /// This screen supplies no help text, so the empty string is returned.
      /// </summary>
      public override string HelpText
         {get {return "";}
         }

      
      /// <summary>
      /// These controls stay null until InitializeContent first runs InitializeComponentS. For that
      /// reason doResize checks lblCymeLin before it touches any of them.
      /// </summary>
      private PictureBox pboRalvato;
      private AutoSizeLabel lblVersion;
      private AutoSizeLabel lblCymeLin;
      private AutoSizeLabel lblCopyright1;
      private AutoSizeLabel lblCopyright2;
      private AutoSizeLabel lblVisit;
      private TalleNorInetLink ilnkVisitLink;
      private TalleNorEmailLink elnkSendLink;
      private AutoSizeLabel lblSend;
      
      private MenuItem menuItemOK;
      
      
      /// <summary>
      /// The base menu is set up first, and then one OK item is appended. Its text is looked up
      /// again in SetLanguage.
      /// </summary>
      public override void SetMenu(MainMenu men)
         {
         base.SetMenu(men);

         this.menuItemOK = new System.Windows.Forms.MenuItem();

         this.menuItemOK.Text = ResourcesUI.GetResourceString("FrmAbout.menuOK");
         this.menuItemOK.Click += new System.EventHandler(this.menuItemOK_Click);
         
         men.MenuItems.Add(menuItemOK);         
         }

      
      /// <summary>
      /// If this runs before InitializeContent, lblSend is still null. The exception is then
      /// swallowed by the empty catch, so only the form title is updated and the labels and menu
      /// text are skipped.
      /// </summary>
      public override void SetLanguage()
         {
         base.SetLanguage();
         
         // Language:
         try {
            this.Text			= ResourcesUI.GetResourceString("FrmAbout.Head");
            this.lblSend.Text	= ResourcesUI.GetResourceString("FrmAbout.lblSend");
            this.lblVisit.Text	= ResourcesUI.GetResourceString("FrmAbout.lblVisit");

            this.menuItemOK.Text= ResourcesUI.GetResourceString("FrmAbout.menuOK");
            }
         catch  {}
         }

      
      /// <summary>
      /// This guard makes sure the controls are created and registered with the panel only once,
      /// even when the form is shown again.
      /// </summary>
      bool initDone = false;
      public override void InitializeContent()
         {
         if (!initDone)
            {
            initDone = true;
            InitializeComponentS();
            pnlContent.CollectControls();
            doResize();
            }
         // On the first call this repeats the doResize above and does nothing, because the panel
         // size is already cached. On later calls it re-centres the controls if the panel size
         // changed while the form was hidden.
         doResize();
         }
      
      /// <summary>
      /// With doClose set, the base form is marked to close instead of staying open. The title is
      /// set here, before any controls exist.
      /// </summary>
      public FrmTalleNorAbout()
         {
         doClose = true;
         
         this.Text = ResourcesUI.GetResourceString("FrmAbout.Head");
         }

      /// <summary>
      /// The parent must be the main form, because CloseMe casts ParentForm to FrmTalleNorMain.
      /// </summary>
      public FrmTalleNorAbout(TalleNorForm parent)
         :this()
         {
         ParentForm = parent;
         }

      protected override void Dispose(bool disposing)
         {
         base.Dispose(disposing);
         }
      
      /// <summary>
      /// The controls are laid out top to bottom, from y=5 (application name) to y=174 (email
      /// link). The X values in the Bounds below are only starting values, because doResize
      /// overwrites every Left to centre the control.
      /// </summary>
      private void InitializeComponentS()
         {
         elnkSendLink = new TalleNorEmailLink();
         lblSend = new AutoSizeLabel();
         ilnkVisitLink = new TalleNorInetLink();
         lblVisit = new AutoSizeLabel();
         lblCopyright1 = new AutoSizeLabel();
         lblCopyright2 = new AutoSizeLabel();
         pboRalvato = new PictureBox();
         lblVersion = new AutoSizeLabel();
         lblCymeLin = new AutoSizeLabel();
         this.pnlContent.Controls.Add(this.elnkSendLink);
         this.pnlContent.Controls.Add(this.lblSend);
         this.pnlContent.Controls.Add(this.ilnkVisitLink);
         this.pnlContent.Controls.Add(this.lblVisit);
         this.pnlContent.Controls.Add(this.lblCopyright2);
         this.pnlContent.Controls.Add(this.lblCopyright1);
         this.pnlContent.Controls.Add(this.pboRalvato);
         this.pnlContent.Controls.Add(this.lblVersion);
         this.pnlContent.Controls.Add(this.lblCymeLin);

         this.elnkSendLink.BtnState = false;
         this.elnkSendLink.EmailAdress = "support@costapp.example";
         // The two links use a 9pt underlined font. The headings above them use 11pt bold, so the
         // visual split is heading, then clickable link.
         this.elnkSendLink.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline);
         this.elnkSendLink.Bounds = new System.Drawing.Rectangle(0, 174, 148, 18);
         this.elnkSendLink.Text = "support@costapp.example";
         this.elnkSendLink.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         this.elnkSendLink.Toogle = false;
         this.elnkSendLink.ToogleAndHold = false;

         this.lblSend.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
         this.lblSend.Bounds = new System.Drawing.Rectangle(0, 155, 148, 17);
         this.lblSend.Text = ResourcesUI.GetResourceString("FrmAbout.lblSend");
         this.lblSend.TextAlign = System.Drawing.ContentAlignment.TopCenter;

         this.ilnkVisitLink.BtnState = false;
         this.ilnkVisitLink.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Underline);
         this.ilnkVisitLink.InetAdress = "http://mobile.costapp.example";
         this.ilnkVisitLink.Bounds = new System.Drawing.Rectangle(0, 127, 138, 18);
         this.ilnkVisitLink.Text = "mobile.costapp.example";
         this.ilnkVisitLink.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         this.ilnkVisitLink.Toogle = false;
         this.ilnkVisitLink.ToogleAndHold = false;

         this.lblVisit.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
         this.lblVisit.Bounds = new System.Drawing.Rectangle(0, 108, 148, 17);
         this.lblVisit.Text = ResourcesUI.GetResourceString("FrmAbout.lblVisit");
         this.lblVisit.TextAlign = System.Drawing.ContentAlignment.TopCenter;

         this.lblCopyright1.Bounds = new System.Drawing.Rectangle(0, 68, 138, 32);
         this.lblCopyright1.Text = "© 2007 Ralvato Inc.";
         this.lblCopyright1.TextAlign = System.Drawing.ContentAlignment.TopCenter;

         this.lblCopyright2.Bounds = new System.Drawing.Rectangle(0, 82, 138, 32);
         this.lblCopyright2.Text = "Sampletown, CA";
         this.lblCopyright2.TextAlign = System.Drawing.ContentAlignment.TopCenter;

         // The logo bitmap is shared from globals and is not created by this form.
         this.pboRalvato.Image = globals.BmpRalvatoBig;
         this.pboRalvato.Bounds = new System.Drawing.Rectangle(59, 42, 108, 24);

         this.lblVersion.Bounds = new System.Drawing.Rectangle(0, 22, 108, 17);
         // The version text is built from AppSettings at creation time, so it is not refreshed by
         // SetLanguage.
         this.lblVersion.Text = "Version " + AppSettings.VersionString;
         this.lblVersion.TextAlign = System.Drawing.ContentAlignment.TopCenter;

         this.lblCymeLin.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Bold);
         this.lblCymeLin.Bounds = new System.Drawing.Rectangle(0, 5, 108, 17);
         this.lblCymeLin.Text = AppSettings.ApplicationName;
         this.lblCymeLin.TextAlign = System.Drawing.ContentAlignment.TopCenter;
         }

      /// <summary>
      /// These hold the last panel inner size that was laid out, so that repeated resize events
      /// with an unchanged size do no work.
      /// </summary>
      int lastContWidth = 0;
      int lastContHeight = 0;

      
      /// <summary>
      /// Each control is centred by setting Left to half of the spare width. Only the width matters
      /// for this, but a change of height also triggers a relayout.
      /// </summary>
      private void doResize()
         {
            if (pnlContent != null && lblCymeLin != null)
               {
               int newWidth;
               int newHeight;
               // Platz in Content
               newWidth = pnlContent.InnerWidth;
               newHeight = pnlContent.InnerHeight;

               if (newWidth != lastContWidth || newHeight != lastContHeight)
                  {
                  // For example, an inner width of 240 and a label width of 108 gives Left =
                  // (240-108)/2 = 66. If the control is wider than the panel, the result is
                  // negative and the control is clipped on both sides.
                  this.lblCymeLin.Left = ((newWidth - this.lblCymeLin.Width)/2);
                  this.lblVersion.Left = ((newWidth - this.lblVersion.Width)/2);
                  this.pboRalvato.Left = ((newWidth - this.pboRalvato.Width)/2);

                  this.lblCopyright1.Left = ((newWidth-this.lblCopyright1.Width)/2);
                  this.lblCopyright2.Left = ((newWidth-this.lblCopyright2.Width)/2);

                  this.lblVisit.Left = ((newWidth-this.lblVisit.Width)/2);
                  this.ilnkVisitLink.Left = ((newWidth-this.ilnkVisitLink.Width)/2);

                  this.lblSend.Left = ((newWidth-this.lblSend.Width)/2);
                  this.elnkSendLink.Left = ((newWidth-this.elnkSendLink.Width)/2);

                  // The panel's own layout is refreshed only after all children have moved, and
                  // only then is the new size cached. This way a failed layout would be retried on
                  // the next resize.
                  pnlContent.doResize();
                  lastContWidth = newWidth;
                  lastContHeight = newHeight;
                  }
               }
         }

      /// <summary>
      /// The base form calls this when the content panel changes size, for example after a screen
      /// rotation.
      /// </summary>
      protected override void OnPnlContentResize(EventArgs e)
         {
         doResize();
         }
      
      /// <summary>
      /// This relies on ParentForm being an FrmTalleNorMain. With any other parent the cast throws,
      /// and the form is not closed.
      /// </summary>
      private void CloseMe()
         {
         FrmTalleNorMain main = (FrmTalleNorMain)ParentForm;
         main.closeFrmAbout();
         }

      
      /// <summary>
      /// OK saves nothing. It only hands control back to the main form.
      /// </summary>
      private void menuItemOK_Click(object sender, EventArgs e)
         {
         this.CloseMe();
         }      
      }
}
