/*
 * Shows a call log as a sortable grid on tab page 1 and a graph on tab page 2, filtered by three
 * combo boxes for period, record type and direction. InitializeContent builds the controls once
 * and fills the combo boxes. readCallLog then loads the selected period through DbConn, and
 * UpdateDataGrid_DataGraph sets a row filter and sort on the shared table's DefaultView and hands
 * that one table to both grid and graph. The vbp flag is raised around selection changes made in
 * code, so the guarded handlers skip their reload work. Switching tabs rebuilds the combo lists,
 * because the table page has an extra leading period item, an "all" type and a fourth direction
 * that the graph page lacks.
 */
namespace tallenor
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Data;
	using System.Windows.Forms;



	/**
	* @class 	FrmTalleNorCallLog
	*
	* @brief 	Contains the main form for the call log controls.
	*
	*/

	public class FrmTalleNorCallLog : TalleNorSubForm
	{
		/// <summary>
		/// Combo-box item pairing a display name with a record type ID. The ComboBox shows Name
		/// through ToString, while ApplySortAndFilter and SetCbobxDirection read TypeID from
		/// SelectedItem.
		/// </summary>
		private class CallType
		{
			private string m_Name = "";
			private uint m_TypeID = 0;

			public CallType()
			{
			}

			public CallType(string name, uint typeID)
			{
				m_Name   = name;
				m_TypeID = typeID;
			}

			public override string ToString()
			{
				return this.Name;
			}
			
			public string Name
			{
				get
				{
					return m_Name;
				}
			}
			
			public uint TypeID
			{
				get
				{
					return m_TypeID;
				}
				set
				{
					m_TypeID = value;
				}
			}
		}

		private class ColumnFormatter : TalleNorColumnFormatter
		{
			/// <summary>
			/// Paints one grid cell for column col of row drv, and draws nothing for a null row.
			/// Columns 1 to 4 are inset by 2 pixels on each side (x+2, w-4), while column 0 draws
			/// its icon at the raw cell origin.
			/// </summary>
			public override void FormatColumn(DataRowView drv, 
				int col, Graphics g, Font ft, Brush br, 
				int x, int y, int w, int h)
			{
				string s="";
				if (drv!=null)
				{
					if (col>0)
					{
						x+=2;
						w-=4;
					}
					switch (col)
					{
						case 0:
							Image img = null;
							// TYPE and DIRECTION are unboxed directly to uint, so the table must
							// store them as uint or the cast throws.
							uint type     = (uint)drv["TYPE"];
							uint dir      = (uint)drv["DIRECTION"];
							switch (type)
							{
								case (uint)LogRecordType.logRecordVoice:
									// A missed voice record gets the missed icon whatever its
									// direction. A direction matching neither case leaves img
									// null, and no icon is drawn.
									if ((bool)drv["MISSED"])
									{
										img = globals.MissedVoiceIn_small;
									}
									else
									{
										switch (dir)
										{
											case (uint)LogDirectionType.directionIn:
												img = globals.NormalVoiceIn_small;
												break;
											case (uint)LogDirectionType.directionOut:
												img = globals.NormalVoiceOut_small;
												break;
										}
									}
									break;
								case (uint)LogRecordType.logRecordSms:
									switch (dir)
									{
										case (uint)LogDirectionType.directionIn:
											img = globals.SmsIn_small;
											break;
										case (uint)LogDirectionType.directionOut:
											img = globals.SmsOut_small;
											break;
									}
									break;
								// Data records use one icon for both directions.
								case (uint)LogRecordType.logRecordData:
									img = globals.DataInOut_small;
									break;
							}
							if (img!=null)
							{
								g.DrawImage(img,x,y);
							}
							break;
						case 1:
							s = ValueFormatter.asDateOrHour((long)drv["DATETIME"/* db_MAIN_CALLLOG_DATETIME */]);
							DrawStringCenterAlign(g,s,ft,br,w,x,y);
							break;
						case 2:
							s=(string)drv["WHOSORT"/* db_MAIN_CALLLOG_WHOSORT */];
							DrawStringLeftAlign(g,s,ft,br,w,x,y);
							break;
						case 3:
							// Column 3 shows a different measure per type: duration for voice,
							// part count for SMS and byte count for data. Any other type leaves s
							// empty, so an empty string is drawn. DURATION and BYTES are unboxed
							// as uint and then widened.
							type = (uint)drv["TYPE"];
							ulong   dur  = (uint)drv["DURATION"];
							uint    prts = (uint)drv["PARTS"];
							ulong   data = (uint)drv["BYTES"];
							switch (type)
							{
								case (uint)LogRecordType.logRecordVoice:
									s = ValueFormatter.DateFormatDurationShortCullWhenPossible(dur);
									break;
								case (uint)LogRecordType.logRecordSms:
									s = "" + prts;
									break;
								case (uint)LogRecordType.logRecordData:
									s = "" + ValueFormatter.ByteFormat((long)data,true);
									break;
							}
							DrawStringCenterAlign(g,s,ft,br,w,x,y);
							break;
						case 4:
                            // The currency symbol is drawn left aligned and the amount right
                            // aligned in the same cell, so both share its width.
                            s = AppSettings.CurrencySymbol;
							DrawStringLeftAlign(g, s, ft, br, w, x, y);
							// The amount is shown when the row is calculated or the profile dirty
							// flag is set. Otherwise a placeholder built from the decimal
							// separator is shown, e.g. "-.--" when the separator is ".".
							if (AppSettings.CurrentProfileDirtyFlag || ((bool)drv["ISCALCULATED"]))
							{
								long cost    = (uint)drv["COST"];
                                s = ValueFormatter.CostFormatDisplay(cost,8,null,ValueFormatter.format_enum.FORMAT_EMPTY);
							}
							else
							{
								s = "-"+ValueFormatter.DecimalSeparator/* localized separator */+"--";
							}
							DrawStringRightAlign(g,s,ft,br,w,x,y);
							break;
						default:
							s = "";
							break;
					}
				}
			}
		}

		/// <summary>
		/// While true, the period, type, direction, page-change and column-header handlers do
		/// nothing. It is set around changes made in code so they do not trigger reloads or
		/// re-filtering.
		/// </summary>
		private bool vbp         = false;
		/// <summary>
		/// Keeps control creation and grid setup to the first InitializeContent call.
		/// </summary>
		private bool initDone    = false;
		/// <summary>
		/// Content size last applied by doResize; an unchanged size skips the resize work. Starting
		/// at 0 means the first call with a nonzero size always applies.
		/// </summary>
		private int  lastContWidth  = 0;
		private int  lastContHeight = 0;


		private TalleNorTabControl TabControl;
		private System.Windows.Forms.ComboBox cbobxPeriod;
		private System.Windows.Forms.ComboBox cbobxType;
		private System.Windows.Forms.ComboBox cbobxDirection;

		private TalleNorDataGrid  dgrdCallLog;
		private TalleNorDataGraph dgraphCallLog;

		/// <summary>
		/// Kept between exports; each export disposes the previous dialog before creating a new
		/// one.
		/// </summary>
		private System.Windows.Forms.SaveFileDialog saveCSV;

		// own menu items

		private System.Windows.Forms.MenuItem menuItemDone;
		private System.Windows.Forms.MenuItem menuItemMenu;
		private System.Windows.Forms.MenuItem menuItemExport;



		public override string HelpText
		{
			get
			{
				return ResourcesUI.GetResourceString("FrmCallLog.Help");
			}
		}

		/// <summary>
		/// Adds Done and a Menu item whose submenu holds Export. The Menu item's own click handler
		/// is empty.
		/// </summary>
		public override void SetMenu(MainMenu men)
		{
			base.SetMenu(men);
			
			
			menuItemDone = new System.Windows.Forms.MenuItem();
			menuItemDone.Text = ResourcesUI.GetResourceString("FrmCallLog.menuDone");
			this.menuItemDone.Click += new System.EventHandler(this.menuItemDone_Click);

			menuItemMenu = new System.Windows.Forms.MenuItem();
			menuItemMenu.Text = ResourcesUI.GetResourceString("FrmCallLog.menuMenu");
			this.menuItemMenu.Click += new System.EventHandler(this.menuItemMenu_Click);
			{
				menuItemExport = new System.Windows.Forms.MenuItem();
				menuItemExport.Text = ResourcesUI.GetResourceString("FrmCallLog.menuExport");
				this.menuItemExport.Click += new System.EventHandler(this.menuItemExport_Click);


				this.menuItemMenu.MenuItems.Add(menuItemExport);
				
			}

			men.MenuItems.Add(menuItemDone);
			men.MenuItems.Add(menuItemMenu);

		}

		/// <summary>
		/// The first call builds the controls and sets grid widths and titles under vbp. Every call
		/// then shows the table page, refills the combos and selects defaults under vbp. It then
		/// calls readCallLog explicitly, because the guarded period handler does not.
		/// </summary>
		public override void InitializeContent()
		{
			if (!initDone)
			{
				initDone = true;
				InitializeComponentS();
				vbp = true;
				dgrdCallLog.setColWidth(0,10);
				dgrdCallLog.setColWidth(1,42);
				// Width 0 keeps column 2 out of view; ApplySortAndFilter still maps column 2 to
				// WHOSORT if it is the sorted column.
				dgrdCallLog.setColWidth(2,0); // hide column
				dgrdCallLog.setColWidth(3,40);
				dgrdCallLog.setColWidth(4,46);
				dgrdCallLog.setColTitle(1,ResourcesUI.GetResourceString("FrmCallLog.dgrdCol1"));
				dgrdCallLog.setColTitle(2,ResourcesUI.GetResourceString("FrmCallLog.dgrdCol2"));
				dgrdCallLog.setColTitle(3,ResourcesUI.GetResourceString("FrmCallLog.dgrdCol3"));
				dgrdCallLog.setColTitle(4,ResourcesUI.GetResourceString("FrmCallLog.dgrdCol4"));
				// The icon column cannot be sorted, and the initial sort is by date, newest first.
				dgrdCallLog.setSortEnabled(0,false);
				dgrdCallLog.setSortOrder(1, (int)SortDirection.descending); // sort column 1 descending
				dgrdCallLog.ColumnFormatter = new ColumnFormatter();
				vbp = false;

				// Controls are collected before the first layout so pnlContent.doResize can work
				// with them.
				pnlContent.CollectControls();
				doResize();
			}
			// Normally a no-op on the first call, since the size was just recorded; on later calls
			// it catches size changes made while the form was hidden.
			doResize();

			TabControl.showPage(1);
			SetComboBoxesTable();
			vbp = true;
			// On the table page, index 0 is the TalleNorPeriod(-1,-1) entry, so index 1 selects
			// the first item from addAllPeriodItems.
			cbobxPeriod.SelectedIndex = 1;
			cbobxType.SelectedIndex = 0;
			cbobxDirection.SelectedIndex = 0;
			vbp = false;

			readCallLog();
			Focus();
		}

		/// <summary>
		/// Clears both call-log flags, so send_OnActivated does nothing until other code sets them
		/// again.
		/// </summary>
		public FrmTalleNorCallLog() : base()
		{
			doClose = true;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmTalleNorCallLog));
			Bullet   = (System.Drawing.Image)resources.GetObject("$this.Bullet");
			
			Text     = ResourcesUI.GetResourceString("FrmCallLog.Head");
			AppSettings.RefreshCallLog = false;
			AppSettings.ReloadCallLog  = false;

		}

		public FrmTalleNorCallLog(TalleNorForm parent) : this()
		{
			this.ParentForm = parent;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}



		/// <summary>
		/// Refills the combos for the table page and carries over the graph-page selections. The
		/// table lists add a leading period item and a leading "all" type, so the old indices move
		/// up by one; for example, graph type 1 (SMS) becomes table type 2 (SMS). Indices past the
		/// end are clamped to the last item. The direction index is kept as is, because the first
		/// three direction items match.
		/// </summary>
		private void SetComboBoxesTable()
		{
			vbp=true;
			bool hasBeenSet = false;

			int idxPeriod    = cbobxPeriod.SelectedIndex;
			int idxType      = cbobxType.SelectedIndex;
			int idxDirection = cbobxDirection.SelectedIndex;


			// Period
			// ------
			cbobxPeriod.Items.Clear();
			{
				TalleNorPeriod per = new TalleNorPeriod(-1,-1);
				cbobxPeriod.Items.Add(per);

				globals.addAllPeriodItems(ref cbobxPeriod,true);

				// A previous index of -1 (no selection) becomes 0.
				idxPeriod++;
				if (idxPeriod>=cbobxPeriod.Items.Count)
				{
					idxPeriod=cbobxPeriod.Items.Count-1;
					hasBeenSet=true;
				}
			}

			// Type
			// ----
			cbobxType.Items.Clear();
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem1"),(uint)LogRecordType.logRecordAll));
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem2"),(uint)LogRecordType.logRecordVoice));
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem3"),(uint)LogRecordType.logRecordSms));
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem4"),(uint)LogRecordType.logRecordData));

			idxType++;
			if(idxType>=cbobxType.Items.Count)
			{
				idxType = cbobxType.Items.Count-1;
				hasBeenSet=true;
			}

			// Direction
			// ---------
			cbobxDirection.Items.Clear();
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem1"));
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem2"));
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem3"));
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem4"));

			if(idxDirection >= cbobxDirection.Items.Count)
			{
				idxDirection = cbobxDirection.Items.Count-1;
				hasBeenSet=true;
			}

			// Type is set before SetCbobxDirection, because that method rebuilds the direction
			// list from the selected type and may reset the direction to 0; such a reset marks
			// hasBeenSet.
			cbobxType.SelectedIndex = idxType;
			cbobxDirection.SelectedIndex = idxDirection;
			SetCbobxDirection();

			if (idxDirection!=cbobxDirection.SelectedIndex)
			{
				hasBeenSet=true;
			}

			// After any clamp or reset, vbp is lowered before the period is selected, so the
			// period handler reloads the log. Otherwise the selection is made with the handler
			// blocked.
			if (hasBeenSet)
			{
				vbp = false;
			}
			cbobxPeriod.SelectedIndex = idxPeriod;
			vbp = false;
		}

		/// <summary>
		/// Reverse of SetComboBoxesTable: the graph lists have no leading period item and no "all"
		/// type, so the indices move down by one. For example, table type 0 ("all") becomes -1, is
		/// clamped to 0 (voice) and sets hasBeenSet. A direction above 2, the missed-only item,
		/// resets to 0.
		/// </summary>
		private void SetComboBoxesGraph()
		{
			vbp=true;
			bool hasBeenSet = false;

			int idxPeriod    = cbobxPeriod.SelectedIndex;
			int idxType      = cbobxType.SelectedIndex;
			int idxDirection = cbobxDirection.SelectedIndex;


			// Period
			// ------

			cbobxPeriod.Items.Clear();
			globals.addAllPeriodItems(ref cbobxPeriod,true);

			idxPeriod--;
			if (idxPeriod<0)
			{
				idxPeriod=0;
				hasBeenSet = true;
			}
			

			// Type
			// ----
			cbobxType.Items.Clear();
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem2"),(uint)LogRecordType.logRecordVoice));
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem3"),(uint)LogRecordType.logRecordSms));
			cbobxType.Items.Add(new FrmTalleNorCallLog.CallType(ResourcesUI.GetResourceString("FrmCallLog.cbobxTypeItem4"),(uint)LogRecordType.logRecordData));

			idxType--;
			if (idxType<0)
			{
				idxType=0;
				hasBeenSet = true;
			}
			
			// Direction
			// ---------

			cbobxDirection.Items.Clear();
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem1"));
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem2"));
			cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem3"));

			if(idxDirection>2)
			{
				idxDirection=0;
				hasBeenSet = true;
			}

			cbobxType.SelectedIndex = idxType;
			cbobxDirection.SelectedIndex = idxDirection;
			SetCbobxDirection();

			if (idxDirection!=cbobxDirection.SelectedIndex)
			{
				hasBeenSet=true;
			}

			if (hasBeenSet)
			{
				vbp = false;
			}
			cbobxPeriod.SelectedIndex = idxPeriod;
			vbp = false;
		}

		/// <summary>
		/// Creates the combos, grid, graph and tab control and wires their handlers. The grid and
		/// graph are given to the tab control as page contents rather than parented to pnlContent.
		/// The fixed bounds are later overridden in width and height by doResize.
		/// </summary>
		private void InitializeComponentS()
		{
			this.cbobxPeriod = new System.Windows.Forms.ComboBox();
			this.cbobxType = new System.Windows.Forms.ComboBox();
			this.cbobxDirection = new System.Windows.Forms.ComboBox();
			this.dgrdCallLog = new tallenor.TalleNorDataGrid();
			this.dgraphCallLog = new tallenor.TalleNorDataGraph();
			this.TabControl = new tallenor.TalleNorTabControl();
			this.cbobxPeriod.Parent = this.pnlContent;
			this.cbobxType.Parent = this.pnlContent;
			this.cbobxDirection.Parent = this.pnlContent;
			this.TabControl.Parent = this.pnlContent;
			// 
			// cbobxPeriod
			// 
			this.cbobxPeriod.Bounds = new Rectangle(0,2,75,18);
			this.cbobxPeriod.SelectedIndexChanged += new System.EventHandler(this.cbobxPeriod_SelectedIndexChanged);
			// 
			// cbobxType
			// 
			this.cbobxType.Bounds = new Rectangle(81,2,52,18);
			this.cbobxType.SelectedIndexChanged += new System.EventHandler(this.cbobxType_SelectedIndexChanged);
			// 
			// cbobxDirection
			// 
			this.cbobxDirection.Bounds = new Rectangle(139,2,85,18);
			this.cbobxDirection.SelectedIndexChanged += new System.EventHandler(this.cbobxDirection_SelectedIndexChanged);
			// 
			// dgrdCallLog
			// 
			this.dgrdCallLog.ColCount = 5;
			this.dgrdCallLog.CurrentDataTable = null;
			this.dgrdCallLog.HeadHeight = 15;
			this.dgrdCallLog.LineHeight = 15;
			this.dgrdCallLog.SelectedRow = -1;
			this.dgrdCallLog.Bounds = new Rectangle(1,1,223,163);
			this.dgrdCallLog.RowMouseDown += new tallenor.TalleNorDataGrid.RowMouseDownEvent(this.dgrdCallLog_RowMouseDown);
			this.dgrdCallLog.ColHeadMouseDown += new tallenor.TalleNorDataGrid.ColHeadMouseDownEvent(this.dgrdCallLog_ColHeadMouseDown);
			// 
			// dgraphCallLog
			// 
			this.dgraphCallLog.CurrentDataTable = null;
			this.dgraphCallLog.Bounds = new Rectangle(1,1,223,163);
			// 
			// TabControl
			// 
			this.TabControl.Btn1Text = ResourcesUI.GetResourceString("FrmCallLog.TabControlBtn1");
			this.TabControl.Btn2Text = ResourcesUI.GetResourceString("FrmCallLog.TabControlBtn2");
			this.TabControl.TabPage1Content = this.dgrdCallLog;
			this.TabControl.TabPage2Content = this.dgraphCallLog;
			this.TabControl.Bounds = new Rectangle(0,24,224,192);
			this.TabControl.CurrentPageChanged += new System.EventHandler(this.TabControl_CurrentPageChanged);
			this.TabControl.GotFocus += new System.EventHandler(this.TabControl_GotFocus);
		}

		/// <summary>
		/// Stretches the tab control to the full content width and to the height left below its
		/// top, then lays out the panel. With a 240x268 panel and a tab top of 24, the tab becomes
		/// 240x244. It runs only when the size changed.
		/// </summary>
		private void doResize()
		{
			if (pnlContent!=null && TabControl!=null)
			{
				int contWidth  = pnlContent.Width;
				int contHeight = pnlContent.Height;

				if (contWidth!=lastContWidth || contHeight!=lastContHeight)
				{
					TabControl.Width  = contWidth;
					TabControl.Height = contHeight-TabControl.Top;
					pnlContent.doResize();

					lastContWidth  = contWidth;
					lastContHeight = contHeight;
				}
			}
		}

		protected override void OnPnlContentResize(System.EventArgs e)
		{
			doResize();
		}


		/// <summary>
		/// Shows a wait cursor, with DoEvents letting it appear before the work. It applies the
		/// filter and sort, then passes the same table, plus the billing date and the selected
		/// period's year and month, to the graph.
		/// </summary>
		private void UpdateDataGrid_DataGraph()
		{
			Cursor.Current = Cursors.WaitCursor;
			Application.DoEvents();

			ApplySortAndFilter();

			dgrdCallLog.CurrentDataTable = DbConn.CurrentCallLogDT;
			dgraphCallLog.CurrentDataTable = DbConn.CurrentCallLogDT;

			dgrdCallLog.Refresh();

			TalleNorPeriod per = (TalleNorPeriod)cbobxPeriod.SelectedItem;
			dgraphCallLog.BillingDate = AppSettings.BillingDate;
			dgraphCallLog.Year = per.Year;
			dgraphCallLog.Month = per.Month;

			dgraphCallLog.Refresh();

			Cursor.Current = Cursors.Default;
			Application.DoEvents();
		}

		/// <summary>
		/// Builds the DataView RowFilter and Sort expressions. It leaves the view untouched when
		/// the table is null or no type is selected. The type, direction and zero-duration terms
		/// are joined with AND, and empty terms are skipped.
		/// </summary>
		private void ApplySortAndFilter()
		{
			if (DbConn.CurrentCallLogDT!=null)
			{
				String strRowFilter = "";
				String strFilter1   = "";
				String strFilter1a  = "";
				String strFilter2   = "";
				String strMissed    = "";
				String strHideZSecs = "";
				String strSort      = "";

				CallType calltype = (CallType)cbobxType.SelectedItem;
				if (calltype!=null)
				{
					switch (calltype.TypeID)
					{
						case (uint)LogRecordType.logRecordVoice:
							strFilter1 = "TYPE = 1";
							// For voice, the prefix drops missed calls from the In and Out
							// filters; the missed-only choice uses its own term.
							strMissed  = "MISSED = FALSE AND ";
							break;
						case (uint)LogRecordType.logRecordSms:
							strFilter1 = "TYPE = 2";
							break;
						case (uint)LogRecordType.logRecordData:
							strFilter1 = "TYPE = 4";
							break;
						// "All" has no type term; the OR inside the direction term still lets data
						// records pass an In or Out filter, e.g. "(DIRECTION = 1 OR TYPE = 4)".
						case (uint)LogRecordType.logRecordAll:
							strFilter1  = "";
							strFilter1a = " OR TYPE = 4";
							break;
					}
					// Index 3 is Data only in the table type list. On the graph page Data is index
					// 2, and its direction list has one item, so the default empty term results
					// there too.
					if (cbobxType.SelectedIndex!=3)
					{
						switch (cbobxDirection.SelectedIndex)
						{
							case 1:
								strFilter2 = strMissed+"(DIRECTION = 1"+strFilter1a+")";
								break;
							case 2:
								strFilter2 = strMissed+"(DIRECTION = 2"+strFilter1a+")";
								break;
							case 3:
								strFilter2 = "MISSED = TRUE";
								break;
							default:
								strFilter2 = "";
								break;
						}
					}
					if (AppSettings.HideZeroSecondCalls)
					{
						// SMS rows, TYPE = 2, are always kept by this term, because they carry no
						// duration.
						strHideZSecs = "(DURATION > 0 OR DATADUR > 0 OR TYPE = 2)";
					}
				
					strRowFilter = strFilter1;
					// Example with voice, In and zero-duration rows hidden: "TYPE = 1 AND MISSED =
					// FALSE AND (DIRECTION = 1) AND (DURATION > 0 OR DATADUR > 0 OR TYPE = 2)".
					if (strRowFilter!="" & strFilter2!="") strRowFilter += " AND ";
					strRowFilter += strFilter2;
					if (strRowFilter!="" & strHideZSecs!="") strRowFilter += " AND ";
					strRowFilter += strHideZSecs;

					DbConn.CurrentCallLogDT.DefaultView.RowFilter=strRowFilter;

					/*-------------- SORT ------------*/

					String strSortCol   = "";
					String strSortOrder = "";

					// A sort order that is neither ascending nor descending leaves strSortOrder
					// empty, and no direction word is added.
					int SortedColumn = dgrdCallLog.getSortedColumn();
					int SortOrderCol = dgrdCallLog.getSortOrder(SortedColumn);
					if (SortOrderCol == (int)SortDirection.ascending)
					{
						strSortOrder = "ASC";
					}
					else if (SortOrderCol == (int)SortDirection.descending)
					{
						strSortOrder = "DESC";
					}

                    switch (SortedColumn)
					{
						case 1: // Date
							strSortCol = "DATETIME";
							break;
						case 2: // No.
							strSortCol = "WHOSORT";
							break;
						case 3: // Duration
							strSortCol = "TYPE ASC, DURATION "+strSortOrder+", PARTS "+strSortOrder+", BYTES";
							break;
						case 4: // cost
							strSortCol = "COST";
							break;
						default: 
							strSortCol = "";
							break;
					}

					if (strSortCol!="")
					{
						strSort = strSortCol;
					}
					if (strSortOrder!="")
					{
						strSort = strSort + " " + strSortOrder;
					}
					DbConn.CurrentCallLogDT.DefaultView.Sort = strSort;
				}
			}
		}


		/// <summary>
		/// Loads the selected period's rows into DbConn.CurrentCallLogDT, then re-filters and
		/// redraws both views.
		/// </summary>
		private void readCallLog()
		{
			DbConn.readCurrentCallLogDT( (TalleNorPeriod)cbobxPeriod.SelectedItem );
			UpdateDataGrid_DataGraph();
		}


		/// <summary>
		/// Returns focus to the form so its OnKeyDown receives the arrow and Enter keys.
		/// </summary>
		private void TabControl_GotFocus(object sender, System.EventArgs e)
		{
			Focus();
		}

		/// <summary>
		/// Page 1 is the table. The combo lists are rebuilt for the page now shown.
		/// </summary>
		private void TabControl_CurrentPageChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				if (TabControl.CurrentPage == 1)
				{
					SetComboBoxesTable();
				}
				else
				{
					SetComboBoxesGraph();
				}
			}
		}


		/// <summary>
		/// Only a period change reloads from the database; type and direction changes re-filter the
		/// loaded table.
		/// </summary>
		private void cbobxPeriod_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				Focus();
				readCallLog();
			}
		}

		/// <summary>
		/// Rebuilds the direction list for the selected type. Item 1 is always present, items 2 and
		/// 3 are added for voice, SMS and "all", and item 4 only on the table page for voice or
		/// "all". Data always returns to index 0, as does SMS when the saved index exceeds 2.
		/// Setting the selection raises the direction handler, which re-filters when vbp is false;
		/// this is how a type change reaches the grid.
		/// </summary>
		private void SetCbobxDirection()
		{
			CallType ct = (CallType)cbobxType.SelectedItem;
			if (ct!=null)
			{
				int idxSave=cbobxDirection.SelectedIndex;

				cbobxDirection.Items.Clear();

				cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem1"));
				if (ct.TypeID == (uint)LogRecordType.logRecordVoice || ct.TypeID == (uint)LogRecordType.logRecordSms || ct.TypeID == (uint)LogRecordType.logRecordAll)
				{
					cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem2"));
					cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem3"));
				}
				if (TabControl.CurrentPage == 1)
				{
					if (ct.TypeID == (uint)LogRecordType.logRecordVoice || ct.TypeID == (uint)LogRecordType.logRecordAll) // voice or all
					{
						cbobxDirection.Items.Add(ResourcesUI.GetResourceString("FrmCallLog.cbobxDirectionItem4"));
					}
				}

				cbobxDirection.Refresh();

				if (ct.TypeID == (uint)LogRecordType.logRecordData || (ct.TypeID == (uint)LogRecordType.logRecordSms && idxSave>2))
				{
					cbobxDirection.SelectedIndex=0;
				}
				else
				{
					cbobxDirection.SelectedIndex=idxSave;
				}
			}
		}

		private void cbobxType_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				Focus();
				SetCbobxDirection();
			}
		}

		private void cbobxDirection_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!vbp)
			{
				Focus();
				UpdateDataGrid_DataGraph();
			}
		}

		/// <summary>
		/// Re-applies the sort from the grid's current sorted column and order.
		/// </summary>
		private void dgrdCallLog_ColHeadMouseDown(object sender, int ColIdx)
		{
			if (!vbp)
			{
				Focus();
				UpdateDataGrid_DataGraph();
			}
		}

		/// <summary>
		/// A row click asks the parent form, cast to FrmTalleNorMain, to open the call details.
		/// </summary>
		private void dgrdCallLog_RowMouseDown(object sender, int row)
		{
			FrmTalleNorMain hs = (FrmTalleNorMain)ParentForm;
			hs.openFrmCallDetails();
		}




		private void CloseMe()
		{
			FrmTalleNorMain hs = (FrmTalleNorMain)ParentForm;
			hs.closeFrmCallLog();
		}

		private void menuItemDone_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}

		private void menuItemMenu_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// The proposed file name is the current date, "_CallLogExport_" and the profile ID. compat
		/// is 1 when the system language is "de", and is passed to the CSV writer. The file name is
		/// allocated as an unmanaged string for the call and freed afterwards.
		/// </summary>
		private void menuItemExport_Click(object sender, System.EventArgs e)
		{
			if (saveCSV != null)
				saveCSV.Dispose();
			saveCSV = new System.Windows.Forms.SaveFileDialog();
			saveCSV.FileName = ValueFormatter.asYearMonthDay(DateTime.Now)+"_CallLogExport_"+AppSettings.CurrentProfileID;
			saveCSV.Filter = "CSV-File (*.csv)|*.csv|All Files (*.*)|*.*";
			DialogResult dlgr = saveCSV.ShowDialog();
			// The panel size is recalculated after the dialog closes, whether or not the user
			// confirmed.
			CalculatePnlContentSize();
			if (dlgr == DialogResult.OK)
			{
				Cursor.Current = Cursors.WaitCursor;
				Application.DoEvents();
				String sName = saveCSV.FileName;
				int compat = 0;
				if (AppSettings.SystemLanguageCode=="de")
				{
					compat = 1;
				}
				IntPtr strIn = Memory.StringAlloc(sName);
				DbConn.tallenor_writeCallLogToCSV(AppSettings.CurrentProfileID,strIn,compat);
				Memory.StringFree(strIn);
				Cursor.Current = Cursors.Default;
				Application.DoEvents();
			}
		}

		/// <summary>
		/// ReloadCallLog takes precedence and clears both flags. It reloads the log, then rebuilds
		/// the period list under vbp, adding the leading (-1,-1) item only on the table page so the
		/// saved index points to the same period. Otherwise RefreshCallLog re-filters without
		/// reloading.
		/// </summary>
		public override void send_OnActivated()
		{
			if (AppSettings.ReloadCallLog)
			{
				AppSettings.RefreshCallLog = false;
				AppSettings.ReloadCallLog  = false;
				readCallLog();
				vbp = true;
				int idx = cbobxPeriod.SelectedIndex;
				cbobxPeriod.Items.Clear();
				if (TabControl.CurrentPage == 1)
				{
					TalleNorPeriod per = new TalleNorPeriod(-1,-1);
					cbobxPeriod.Items.Add(per);
				}
				globals.addAllPeriodItems(ref cbobxPeriod,true);
				cbobxPeriod.SelectedIndex = idx;
				vbp = false;
			}
			else
			{
				if (AppSettings.RefreshCallLog)
				{
					AppSettings.RefreshCallLog = false;
					UpdateDataGrid_DataGraph();
				}
			}
		}

		/// <summary>
		/// Up, Down and Enter go to the grid only on the table page. Left and Right switch to page
		/// 1 or 2. The base handler always runs afterwards.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Up && TabControl.CurrentPage == 1)
			{
				dgrdCallLog.send_OnKeyDown(e);
			}
			if (e.KeyCode == Keys.Down && TabControl.CurrentPage == 1)
			{
				dgrdCallLog.send_OnKeyDown(e);
			}
			if (e.KeyCode == Keys.Left)
			{
				TabControl.showPage(1);
			}
			if (e.KeyCode == Keys.Right)
			{
				TabControl.showPage(2);
			}
			if (e.KeyCode == Keys.Enter && TabControl.CurrentPage == 1)
			{
				dgrdCallLog.send_OnKeyDown(e);
			}
			base.OnKeyDown(e);
		}

	}
}
