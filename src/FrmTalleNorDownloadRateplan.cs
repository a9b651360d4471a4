/*
 * Guides the user through four linked combo boxes (country, carrier, tariff, data tariff) filled
 * by an XmlTariff instance, then stores XT.Tariff in AppSettings.DownloadedProfileXML and hands
 * control back to the main form. Choosing a country or carrier clears and disables the boxes below
 * it, asks XT to fill the next box, and enables that box only if the fill succeeds; a failed fill
 * shows an error message. The shared vbp flag makes the selection handlers ignore events raised
 * while boxes are being cleared or filled by code. ParentForm is cast to FrmTalleNorMain, which
 * opens the follow-up forms and closes this one.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsMobile.Status;

namespace tallenor
{
	/// <summary>
	/// Zusammenfassung für FrmTalleNorDownloadRateplan.
	/// </summary>
	public class FrmTalleNorDownloadRateplan : TalleNorSubForm
	{
		//Controls
		private AutoSizeLabel lblStep1;
		/// <summary>
		/// The boxes form a chain: a valid choice in one box enables the next, and the download
		/// button is enabled only after a tariff has been chosen.
		/// </summary>
		private ComboBox cbobxCountry;
		private AutoSizeLabel lblStep2;
		private ComboBox cbobxCarrier;
		private AutoSizeLabel lblStep3;
		private ComboBox cbobxTariff;
		private AutoSizeLabel lblStep4;
		private ComboBox cbobxDataTariff;
		private TalleNorButton btnDownload;

		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmDownloadRateplan.Help");
			}
		}

		/// <summary>
		/// Resets the shared DownloadedProfileXML so no earlier result is left in AppSettings when
		/// this form starts.
		/// </summary>
		public FrmTalleNorDownloadRateplan()
		{
			// declare attributes of subform
			//
			doClose = true;				
			Bullet = globals.BulletSetup;			
			this.Text = ResourcesUI.GetResourceString("FrmDownloadRateplan.Head");

			// Don't delete this!!! (Refresh-Problem with WM6)
			//			
			Application.DoEvents();

			// InitializeContent repeats this guarded block, so whichever runs first builds the
			// controls and the other skips it.
			if(!initDone)
			{
				initDone = true;
				this.InitializeComponentS();
				this.pnlContent.CollectControls();
				doResize();							
			}

			// init xml data file
			//
			AppSettings.DownloadedProfileXML = "";
		}

		/// <summary>
		/// The parent passed here must be an FrmTalleNorMain, because CloseMe, send_OnActivated and
		/// btnDownload_Click cast ParentForm to that type.
		/// </summary>
		public FrmTalleNorDownloadRateplan(TalleNorForm parent) : this()			
		{
			this.ParentForm = parent;
		}
			
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary>
		/// The second doResize is cheap when nothing has changed, because doResize returns early if
		/// the panel size matches the last layout.
		/// </summary>
		public override void InitializeContent()
		{
			if(!initDone)
			{
				initDone = true;
				this.InitializeComponentS();
				this.pnlContent.CollectControls();
				doResize();
			}
			doResize();
		}
		
		#region Windows Form-Designer-Codes
		/// <summary>
		/// XT keeps the codes selected so far (country, carrier, tariff, data tariff) and supplies
		/// the items for each box, so each handler relies on the codes set by the boxes above it.
		/// </summary>
		private XmlTariff XT = new XmlTariff();
		/// <summary>
		/// While vbp is true, every SelectedIndexChanged handler and btnDownload_Click return at
		/// once. This keeps Items.Clear or a SelectedIndex set by code from starting a nested
		/// refill.
		/// </summary>
		private bool vbp = false;
		/// <summary>
		/// Makes send_OnActivated fill the countries only on the first activation, so returning to
		/// the form keeps the user's choices.
		/// </summary>
		private bool firstFill = false;
		private bool initDone = false;
		
		/// <summary>
		/// These hold the panel's inner size from the last layout. They start at 0, so the first
		/// doResize lays out the controls unless the panel is 0 by 0.
		/// </summary>
		private int lastContWidth = 0;
		private int lastContHeight = 0;
		private MenuItem menuItemDone;

		/// <summary>
		/// All four boxes start disabled and have fixed vertical positions; later only their widths
		/// and the button's horizontal position change, in doResize.
		/// </summary>
		private void InitializeComponentS()
		{
			this.cbobxDataTariff = new System.Windows.Forms.ComboBox();
			this.cbobxTariff = new System.Windows.Forms.ComboBox();
			this.cbobxCarrier = new System.Windows.Forms.ComboBox();
			this.cbobxCountry = new System.Windows.Forms.ComboBox();
			this.btnDownload = new TalleNorButton();
			this.lblStep4 = new AutoSizeLabel();
			this.lblStep3 = new AutoSizeLabel();
			this.lblStep2 = new AutoSizeLabel();
			this.lblStep1 = new AutoSizeLabel();
			// 
			// pnlContent
			// 
			this.pnlContent.Controls.Add(this.btnDownload);
			this.pnlContent.Controls.Add(this.cbobxDataTariff);
			this.pnlContent.Controls.Add(this.lblStep4);
			this.pnlContent.Controls.Add(this.cbobxTariff);
			this.pnlContent.Controls.Add(this.lblStep3);
			this.pnlContent.Controls.Add(this.cbobxCarrier);
			this.pnlContent.Controls.Add(this.lblStep2);
			this.pnlContent.Controls.Add(this.cbobxCountry);
			this.pnlContent.Controls.Add(this.lblStep1);			
			// 
			// cbobxDataTariff
			// 
			this.cbobxDataTariff.Enabled = false;
			this.cbobxDataTariff.Location = new System.Drawing.Point(3, 145);
			this.cbobxDataTariff.Size = new System.Drawing.Size(205, 22);
			this.cbobxDataTariff.SelectedIndexChanged += new System.EventHandler(this.cbobxDataTariff_SelectedIndexChanged);
			// 
			// cbobxTariff
			// 
			this.cbobxTariff.Enabled = false;
			this.cbobxTariff.Location = new System.Drawing.Point(3, 104);
			this.cbobxTariff.Size = new System.Drawing.Size(205, 22);
			this.cbobxTariff.SelectedIndexChanged += new System.EventHandler(this.cbobxTariff_SelectedIndexChanged);
			// 
			// cbobxCarrier
			// 
			this.cbobxCarrier.Enabled = false;
			this.cbobxCarrier.Location = new System.Drawing.Point(3, 63);
			this.cbobxCarrier.Size = new System.Drawing.Size(205, 22);
			this.cbobxCarrier.SelectedIndexChanged += new System.EventHandler(this.cbobxCarrier_SelectedIndexChanged);
			// 
			// cbobxCountry
			// 
			this.cbobxCountry.Enabled = false;
			this.cbobxCountry.Location = new System.Drawing.Point(3, 21);
			this.cbobxCountry.Size = new System.Drawing.Size(205, 22);
			this.cbobxCountry.SelectedIndexChanged += new System.EventHandler(this.cbobxCountry_SelectedIndexChanged);			
			// 
			// btnDownload
			// 
			this.btnDownload.BtnState = false;
			this.btnDownload.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.btnDownload.Location = new System.Drawing.Point(56, 171);
			this.btnDownload.Size = new System.Drawing.Size(104, 22);
			this.btnDownload.Text = ResourcesUI.GetResourceString(
				"FrmDownloadRateplan.btnDownload");
			this.btnDownload.Toogle = false;
			this.btnDownload.ToogleAndHold = false;
			this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
			// 
			// lblStep4
			// 
			this.lblStep4.Font = new System.Drawing.Font("Tahoma", 9F, (System.Drawing.FontStyle.Bold));
			this.lblStep4.Location = new System.Drawing.Point(3, 129);
			this.lblStep4.Size = new System.Drawing.Size(205, 18);
			this.lblStep4.Text = 
				"4) " + ResourcesUI.GetResourceString("FrmDownloadRateplan.lblStep4");
			// 
			// lblStep3
			// 
			this.lblStep3.Font = new System.Drawing.Font("Tahoma", 9F, (System.Drawing.FontStyle.Bold));
			this.lblStep3.Location = new System.Drawing.Point(3, 88);
			this.lblStep3.Size = new System.Drawing.Size(205, 18);
			this.lblStep3.Text = 
				"3) " + ResourcesUI.GetResourceString("FrmDownloadRateplan.lblStep3");
			// 
			// lblStep2
			// 
			this.lblStep2.Font = new System.Drawing.Font("Tahoma", 9F, (System.Drawing.FontStyle.Bold));
			this.lblStep2.Location = new System.Drawing.Point(3, 47);
			this.lblStep2.Size = new System.Drawing.Size(205, 18);
			this.lblStep2.Text = 
				"2) " + ResourcesUI.GetResourceString("FrmDownloadRateplan.lblStep2");
			// 
			// lblStep1
			// 
			this.lblStep1.Font = new System.Drawing.Font("Tahoma", 9F, (System.Drawing.FontStyle.Bold));
			this.lblStep1.Location = new System.Drawing.Point(3, 5);
			this.lblStep1.Size = new System.Drawing.Size(205, 18);
			this.lblStep1.Text = 
				"1) " + ResourcesUI.GetResourceString("FrmDownloadRateplan.lblStep1");			
		}
		#endregion

		#region Resize-Management
		/// <summary>
		/// The null check covers resize calls that come before InitializeComponentS has created the
		/// controls. For example, an inner width of 240 gives combo boxes 234 wide and a button
		/// left of (240-104)/2 = 68.
		/// </summary>
		private void doResize()
		{
			if(this.pnlContent != null && this.btnDownload != null)
			{
				int cwp = this.pnlContent.InnerWidth;			
				int chp = this.pnlContent.InnerHeight;			

				// The layout is redone only when the size has changed. The new size is stored
				// after pnlContent.doResize, so the next call with the same size does nothing.
				if(cwp != lastContWidth || chp != lastContHeight)
				{
					int cw = cwp-6;
					this.cbobxCountry.Width = cw;
					this.cbobxCarrier.Width = cw;
					this.cbobxTariff.Width = cw;
					this.cbobxDataTariff.Width = cw;

					this.btnDownload.Left = (cwp-this.btnDownload.Width)/2;

					pnlContent.doResize();
					lastContWidth = cwp;
					lastContHeight = chp;					
				}
			}
		}

		protected override void OnPnlContentResize(EventArgs e)
		{
			doResize();
		}
		#endregion

		#region send_OnActivated
		/// <summary>
		/// If XT reports a wrong data version after the first fill, the user is told and sent to
		/// the update form, and this form closes because its lists cannot be used.
		/// </summary>
		public override void send_OnActivated()
		{			
			// makes sure this method is called only one time on start
			// 
			if(!firstFill)
			{
				firstFill = true;

				FillCountries();					

				if(!XT.VersionOK)
				{					
					string msg = ResourcesUI.GetResourceString("FrmDownloadRateplan.msgWrongXmlVersionText");
					MessageBox.Show(msg, 
						AppSettings.ApplicationName, 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Hand, 
						MessageBoxDefaultButton.Button1);

					// goto update, because of no version data received
					//
					FrmTalleNorMain m = (FrmTalleNorMain)ParentForm;					
					m.openFrmUpdate();
					this.CloseMe();
				}
			}					
		}	
		#endregion

		#region CloseMe
		/// <summary>
		/// Closing is left to the main form, which owns this subform; this form does not close
		/// itself.
		/// </summary>
		private void CloseMe()
		{
			FrmTalleNorMain m = (FrmTalleNorMain)ParentForm;					
			m.closeFrmDownloadRateplan();			
		}
		#endregion

		/// <summary>
		/// The Done item is added after the standard menu items that base.SetMenu puts on the same
		/// menu.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			// 
			// set the standard menus like back,exit etc.
			base.SetMenu(men);
			
			this.menuItemDone = new MenuItem();			
			this.menuItemDone.Text = ResourcesUI.GetResourceString("FrmDownloadRateplan.menuDone");
			this.menuItemDone.Click += new EventHandler(this.menuItemDone_Click);
			men.MenuItems.Add(this.menuItemDone);	
		}						
		#region Click-Events of Menu

		/// <summary>
		/// Aborts any pending XT request before closing, so an unfinished fetch is not left running
		/// for a form that has gone.
		/// </summary>
		private void menuItemDone_Click(object sender, System.EventArgs e)
		{			
			XT.AbortRequest();
			this.CloseMe();
		}

		#endregion

		#region showErrorMsg
		private void showErrorMsg()
		{						
			string msg = ResourcesUI.GetResourceString("FrmDownloadRateplan.msgReceiveErrorText");
			MessageBox.Show(msg, 
				AppSettings.ApplicationName, 
				MessageBoxButtons.OK, 
				MessageBoxIcon.Hand, 
				MessageBoxDefaultButton.Button1);			
		}
		#endregion

		#region FillCountries
		/// <summary>
		/// Runs under vbp so that clearing the four lists does not start the handlers. DoEvents
		/// after the wait cursor lets the cleared, disabled boxes repaint before the fill call,
		/// which may take a while.
		/// </summary>
		private void FillCountries()
		{	
			vbp = true;	

			this.btnDownload.Enabled = false;
			this.cbobxCountry.Enabled = false;
			this.cbobxCarrier.Enabled = false;
			this.cbobxTariff.Enabled = false;
			this.cbobxDataTariff.Enabled = false;
			this.cbobxCountry.Items.Clear();
			this.cbobxCarrier.Items.Clear();
			this.cbobxTariff.Items.Clear();
			this.cbobxDataTariff.Items.Clear();			
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			if(XT.FillCountries(this.cbobxCountry))
			{
				// The country box is enabled only when the fill succeeded and the version is
				// valid. Otherwise send_OnActivated sends the user to the update form.
				if(XT.VersionOK)
				{
					this.cbobxCountry.Enabled = true;
				}
			}
			else
			{
				// On failure the box may be empty, and setting SelectedIndex to 0 then throws; the
				// empty catch lets the error message be shown anyway.
				try
				{
					// Fill start with first value
					//
					this.cbobxCountry.SelectedIndex = 0;					
				}
				catch{}		

				showErrorMsg();
			}

			System.Windows.Forms.Cursor.Current = Cursors.Default;
			Application.DoEvents();

			// Clearing the flag here lets the user's own country choice reach
			// cbobxCountry_SelectedIndexChanged.
			vbp = false;
		}
		#endregion

		#region SelectedIndexChanged
		/// <summary>
		/// Selecting a country clears the carrier, tariff and data tariff lists and disables the
		/// download button, so no stale lower choice can be combined with the new country.
		/// </summary>
		private void cbobxCountry_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!vbp)
			{
				vbp = true;

				this.btnDownload.Enabled = false;
				this.cbobxCarrier.Enabled = false;
				this.cbobxTariff.Enabled = false;
				this.cbobxDataTariff.Enabled = false;
				this.cbobxCarrier.Items.Clear();
				this.cbobxTariff.Items.Clear();
				this.cbobxDataTariff.Items.Clear();			
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
												
				XmlTariff.SortableItem item = 
					(XmlTariff.SortableItem)this.cbobxCountry.SelectedItem;
				
				// SelectedItem is null when no entry is selected. In that case nothing is filled
				// and the lower boxes stay cleared and disabled.
				if(item != null)
				{
					XT.CountryCode = item.Code;					
					if(XT.FillCarrier(this.cbobxCarrier))
					{
						this.cbobxCarrier.Enabled = true;
					}
					else
					{
						try
						{
							// Fill start with first value
							//
							this.cbobxCarrier.SelectedIndex = 0;					
						}
						catch{}		

						showErrorMsg();
					}
				}

				System.Windows.Forms.Cursor.Current = Cursors.Default;
				Application.DoEvents();

				vbp = false;
			}
		}

		/// <summary>
		/// FillTariffs fills both the tariff and the data tariff lists from the carrier code. Only
		/// the tariff box is enabled here; the data tariff box waits until a tariff is chosen.
		/// </summary>
		private void cbobxCarrier_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!vbp)
			{
				vbp = true;

				this.btnDownload.Enabled = false;
				this.cbobxTariff.Enabled = false;
				this.cbobxDataTariff.Enabled = false;
				this.cbobxTariff.Items.Clear();
				this.cbobxDataTariff.Items.Clear();			
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				XmlTariff.SortableItem item = 
					(XmlTariff.SortableItem)this.cbobxCarrier.SelectedItem;
				
				if(item != null)
				{
					XT.CarrierCode = item.Code;
					if(XT.FillTariffs(this.cbobxTariff, this.cbobxDataTariff))
					{
						this.cbobxTariff.Enabled = true;
					}
					else
					{
						try
						{
							// Fill start with first value
							//
							this.cbobxTariff.SelectedIndex = 0;					
							this.cbobxDataTariff.SelectedIndex = 0;					
						}
						catch{}		

						showErrorMsg();
					}
				}

				System.Windows.Forms.Cursor.Current = Cursors.Default;
				Application.DoEvents();

				vbp = false;
			}
		}

		/// <summary>
		/// The data tariff list is not cleared here because it belongs to the carrier, not the
		/// tariff. Choosing a tariff is enough to enable both the data tariff box and the download
		/// button.
		/// </summary>
		private void cbobxTariff_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!vbp)
			{
				vbp = true;	

				this.cbobxDataTariff.Enabled = false;
				this.btnDownload.Enabled = false;				
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				XmlTariff.SortableItem item = 
					(XmlTariff.SortableItem)this.cbobxTariff.SelectedItem;
				
				if(item != null)
				{
					XT.TariffCode = item.Code;
					this.cbobxDataTariff.Enabled = true;
					this.btnDownload.Enabled = true;
				}

				System.Windows.Forms.Cursor.Current = Cursors.Default;
				Application.DoEvents();

				vbp = false;
			}
		}

		/// <summary>
		/// Choosing a data tariff is optional and only records its code in XT. Nothing else is
		/// enabled or cleared, because no box depends on it.
		/// </summary>
		private void cbobxDataTariff_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if(!vbp)
			{
				vbp = true;
				
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();

				XmlTariff.SortableItem item = 
					(XmlTariff.SortableItem)this.cbobxDataTariff.SelectedItem;
				
				if(item != null)
				{
					XT.DataTariffCode = item.Code;
				}

				System.Windows.Forms.Cursor.Current = Cursors.Default;
				Application.DoEvents();

				vbp = false;
			}
		}
		#endregion
		
		#region btnDownload_Click
		/// <summary>
		/// Ignored while vbp is set. An empty XT.Tariff is treated as a failed fetch and shows the
		/// error message. Otherwise the new-rateplan form is opened before this one closes, so that
		/// form can read DownloadedProfileXML from AppSettings.
		/// </summary>
		private void btnDownload_Click(object sender, System.EventArgs e)
		{
			if(!vbp)
			{
				System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
				
				AppSettings.DownloadedProfileXML = XT.Tariff;
				
				System.Windows.Forms.Cursor.Current = Cursors.Default;
				Application.DoEvents();				

				if(AppSettings.DownloadedProfileXML != "")
				{
					FrmTalleNorMain m = (FrmTalleNorMain)ParentForm;					
					m.openFrmNewRateplanDownloaded();
					this.CloseMe();				
				}
				else
				{
					showErrorMsg();
				}
			}
		}		
		#endregion
	}
}
