using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

namespace tallenor
{
	// simple datagrid
	public class TalleNorDataGrid : System.Windows.Forms.Control
	{
		#region private variables
		/// <summary>
		/// The special brushes replace the even and odd ones for rows where
		/// ColumnFormatter.UseSpecialColor is true.
		/// </summary>
		private Brush m_brEven=null;  // Even row background
		private Brush m_brOdd=null;   // Odd row background
		private Brush m_brEvenSpecial=null;  // Even row background
		private Brush m_brOddSpecial=null;   // Odd row background
		private Brush m_brSelect=null; // Selected row background
		private Brush m_brTextSelect=null; // Selected text color
		private Brush m_brTextNormal=null; // Normal text color
		private Pen m_pTabDivider=null; // divider color

		private TalleNorDatagridColHeader[] lblHeadCol; // column headers
		private TalleNorDivider[] colDivider; // column dividers
		private VScrollBar VScrollbar; // vertical scrollbar

		protected bool normalResize=false;

		private Bitmap OffBmp=null;  // bitmap for background buffer
		private Graphics OffGraphics = null; // graphics for background buffer

		private int m_firstRowLast=-1; // last visible row of datatable (-1 forces update)
		/// <summary>
		/// Set while OnPaint runs. A nested paint request during that time draws nothing.
		/// </summary>
		private bool m_inRedraw=false;
        private TalleNorDataTable m_CurrentDataTable = null;
		
		// sorting function
		private int m_SortedColumn = -1;

		private TalleNorColumnFormatter m_ColumnFormatter=null;

		private int m_ColCount=1;  // count of columns
		private int m_HeadHeight=16;  // height of column header
		private int m_LineHeight=15;  // height of a line
		private int m_firstRow=0;  // Vertical Scroll position
		int VisRows=0;   // visible rows (calculated)
		private int lastWidth=0;
		private int lastHeight=0;
		#endregion

		// function to perform a table update
		private void CurrentDataTable_ContentChanged(object sender, EventArgs e)
		{
            // ObjectDisposedException is ignored, covering a table event that arrives after this
            // grid or its scrollbar was disposed.
            try
            {
                // recalc everything
                m_firstRowLast = -1;
                SetVScrollbar();
                ScrollRow();
            }
            catch (ObjectDisposedException)
            {
            }
		}

		#region ctor & dtor
		// constructor
		public TalleNorDataGrid()
		{
			createColors();
			createControls();
		}

		// constructor with column count
		public TalleNorDataGrid(int ccount)
			: this()
		{
			// Check new count bounds
			if (ccount > 0)
			{
				ColCount = ccount;
			}
		}

		// destructor
		protected override void Dispose(bool disposing)
		{
			// Destroy Brushes
			deleteColors();
			if (OffGraphics!=null) OffGraphics.Dispose();
			if (OffBmp!=null) OffBmp.Dispose();
			// and call base
			base.Dispose (disposing);
		}

		#endregion

		#region colors

		// create gdi brushes according to specific colors
		// according to configuration
		private void createColors()
		{
			m_brEven=new SolidBrush(globals.ColorTabFirstRow);
			m_brOdd=new SolidBrush(globals.ColorTabSecondRow);
			m_brEvenSpecial=new SolidBrush(globals.ColorTabFirstRowSpecial);
			m_brOddSpecial=new SolidBrush(globals.ColorTabSecondRowSpecial);
			m_brSelect=new SolidBrush(globals.ColorTabSelectedRow);
			m_brTextSelect=new SolidBrush(globals.ColorTabSelectedText);
			m_brTextNormal=new SolidBrush(globals.ColorTabNormalText);
			m_pTabDivider=new Pen(globals.ColorTabLines);
		}

		// discard gdi brushes
		private void deleteColors()
		{
			m_pTabDivider.Dispose();
			m_brTextNormal.Dispose();
			m_brTextSelect.Dispose();
			m_brSelect.Dispose();
			m_brOddSpecial.Dispose();
			m_brEvenSpecial.Dispose();
			m_brOdd.Dispose();
			m_brEven.Dispose();
		}

		#endregion

		#region properties

		// this is the data table containing the displayed rows
		// the formatter uses this datatable to obtain column contents
		public TalleNorDataTable CurrentDataTable
		{
			get
			{
				return m_CurrentDataTable;
			}
			set
			{
				// The old table is unhooked first, so only the current table can trigger a
				// refresh.
				if (m_CurrentDataTable != null)
					m_CurrentDataTable.ContentChanged -=new EventHandler(this.CurrentDataTable_ContentChanged);
				m_CurrentDataTable = value;
				// recalc everything
				m_firstRowLast = -1;
				// Reset to the top before the new range is applied, so a position from the old
				// table cannot exceed the new one.
				VScrollbar.Value=VScrollbar.Minimum;
				SetVScrollbar();
				// possibly restore selected row
				if (SelectedRow >= 0)
				{
					PositionVScrollbar(SelectedRow);
				}
				else
				{
					// refresh
					ScrollRow();
				}
				// connect ONLY after scroll row because
				// the row is already selected in the contact list
				if (m_CurrentDataTable != null)
					m_CurrentDataTable.ContentChanged +=new EventHandler(this.CurrentDataTable_ContentChanged);
			}
		}

		// the formatter does the job of putting table contents in the grid cells
		public TalleNorColumnFormatter ColumnFormatter
		{
			get
			{
				if (m_ColumnFormatter==null)
				{
					m_ColumnFormatter=new StdColumnFormatter();
				}
				return m_ColumnFormatter;
			}
			set
			{
				m_ColumnFormatter=value;
			}
		}

		// get or set (index of) selected row
		public int SelectedRow
		{
			get
			{
				// The selection lives in the table's CurrentRow, so each table keeps its own
				// selection when tables are switched.
				if (m_CurrentDataTable!=null)
				{
					// contact list holds selected contact
					return m_CurrentDataTable.CurrentRow;
				}
				return -1;
			}
			set
			{
				if (m_CurrentDataTable!=null)
				{
					// contact list remembers selected contact
					int oldrow=m_CurrentDataTable.CurrentRow;
					m_CurrentDataTable.CurrentRow=value;
					// Compared with what the table holds after the assignment, so an unchanged
					// selection raises no RowSelected.
					if (oldrow!=m_CurrentDataTable.CurrentRow)
					{
						// fire event only if selected row has changed
						OnRowSelected(m_CurrentDataTable.CurrentRow);
						// and update appearance
						this.Invalidate();
					}
				}
			}
		}

		// get or set count of columns
		public int ColCount
		{
			get
			{
				return m_ColCount;
			}
			set
			{
				// Rebuilds every header and divider. Widths, titles and sort settings made earlier
				// are lost, so set them after ColCount.
				m_ColCount=value;
				createControls();
			}
		}

		// return count of rows
		public int RowCount
		{
			get
			{
				if (m_CurrentDataTable!=null)
				{
					return m_CurrentDataTable.RowCount;
				}
				return 0;
			}
		}
		
		// Recalc visible rows with respect to paint area
		private void calcVisRows()
		{
			// recalculate visible rows
			// rows is part of paint area minus header (1 pixel border incl)
			// floor rounded to integer (larger .? values are rounded down)
                VisRows = (int)((float)(Height - HeadHeight - 1) / LineHeight);
		}
		// get or set the height of the header
		public int HeadHeight
		{
			get
			{
				return m_HeadHeight;
			}
			set
			{
				m_HeadHeight=value;
				for(int i=0;i<ColCount;i++)
				{
					// The header labels must exist already; the constructor builds them.
					lblHeadCol[i].Height=m_HeadHeight;
				}
				// some operations needed
				// recalculate visible rows -> lines due paintarea have changed
				calcVisRows();
			}
		}

		// get or set the line height
		public int LineHeight
		{
			get
			{
				return m_LineHeight;
			}
			set
			{
				m_LineHeight=value;
				// recalculate visible rows
				calcVisRows();
			}
		}

		#endregion

		#region column dependent properties
		// Check col index
		private bool checkColIdx(int ColIdx)
		{
			if ((ColIdx>=0)&&(ColIdx<ColCount))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		// set column sorting enabled
		public void setSortEnabled(int ColIdx,bool enable)
		{
			// check set ColIndex
			if (checkColIdx(ColIdx))
			{
				// check column header
				if (lblHeadCol[ColIdx]!=null)
				{
					lblHeadCol[ColIdx].SortEnabled=enable;
				}
			}
		}

		// set sort order
		public void setSortOrder(int ColIdx,int sort)
		{
			// check set ColIndex and sort order value
			if (checkColIdx(ColIdx)&&(sort>0)&&(sort<3))
			{
				if (lblHeadCol[ColIdx]!=null)
				{
					// force change
					if (sort==(int)SortDirection.ascending)
					{
						sort=(int)SortDirection.descending;
					}
					else
					{
						sort=(int)SortDirection.ascending;
					}
					lblHeadCol[ColIdx].SortOrder=sort;
					// resort
					lblHeadChangeSortOrder(ColIdx);
				}
			}
		}
		// get sorted column
		public int getSortedColumn()
		{
			return m_SortedColumn;
		}

		// get sort order
		public int getSortOrder(int ColIdx)
		{
			int retval=0;
			// check set ColIndex
			if (checkColIdx(ColIdx))
			{
				if (lblHeadCol[ColIdx]!=null)
				{
					retval=lblHeadCol[ColIdx].SortOrder;
				}
			}
			return retval;
		}

		// set column width of column header
		public void setColWidth(int ColIdx,int width)
		{
			// check set ColIndex
			if (checkColIdx(ColIdx))
			{
				if (lblHeadCol[ColIdx]!=null)
				{
					lblHeadCol[ColIdx].CellWidth=width;
				}
			}
		}

		// set title of column header
		public void setColTitle(int ColIdx,string text)
		{
			// check set ColIndex
			if (checkColIdx(ColIdx))
			{
                if (lblHeadCol[ColIdx]!=null)
				{
					lblHeadCol[ColIdx].Text=text;
					lblHeadCol[ColIdx].Refresh();
				}
			}
		}
		#endregion

		#region controls (scrollbar, header, devider)

		// create all associated controls
		private void createControls()
		{
			// the controls of a former column count go, the new ones are laid out at the next paint as at the start
			if (VScrollbar!=null)
			{
				VScrollbar.Dispose();
				foreach (Control c in lblHeadCol) c.Dispose();
				foreach (Control c in colDivider) c.Dispose();
				normalResize=false;
				lastWidth=0;
				m_firstRowLast=-1;
			}
			// scrollbar
			VScrollbar=new VScrollBar();
			VScrollbar.Parent=this;
			VScrollbar.LargeChange=10;
			VScrollbar.Maximum=0;
			VScrollbar.Minimum=0;
			VScrollbar.SmallChange=1;
			VScrollbar.Text="VScrollbar";
			VScrollbar.Value=0;
			// Placeholder bounds. PositionControls sets the real position once the size is known.
			VScrollbar.Bounds=new Rectangle(0,-1,12,Height+2);
			
			// event handler must be created AFTER all property sets are
			// applied to the control, otherwise we get an event funnel !!!
			VScrollbar.ValueChanged +=new System.EventHandler(this.VScrollbar_ValueChanged);

			// local vars
			int i;

			// create header colum controls
			lblHeadCol =new TalleNorDatagridColHeader[ColCount];
			// create divider controls (only ColCount-1 required)
			colDivider=new TalleNorDivider[ColCount-1];

			// create and adapt control
			for(i=0;i<ColCount;i++)
			{
				lblHeadCol[i] =new TalleNorDatagridColHeader();
				lblHeadCol[i].Parent=this;
				lblHeadCol[i].ColIdx=i;
				lblHeadCol[i].BackColor=globals.ColorTabHeaderBack;
				lblHeadCol[i].Bounds=new Rectangle(0,0,0,HeadHeight);
                                                  
				// !!! Event handling !!!
				lblHeadCol[i].Click +=new EventHandler(this.lblHeadCol_Click);
				lblHeadCol[i].Visible=true;
				// !!

				// create dividers
				if (i < (ColCount-1))
				{
					colDivider[i]=new TalleNorDivider();
					colDivider[i].Parent=this;
					colDivider[i].BackColor=globals.ColorTabLines;
					colDivider[i].Bounds=new Rectangle(0,0,1,Height);
				}
			}
		}
		#endregion

		#region resizing & pagepositioning
		// The disgusting DataGrid class does no layouting!
		// So we have to do this 'manually'

		// recalculate control positions to make them fit!
		private void PositionControls()
		{
			// local vars
			int i;
			float left,right;
			int width;
			float calcwidth=0f,cellwidth;
			// position of scrollbar
			VScrollbar.Height=Height+2;
			// The scrollbar sits on the right edge and reaches one pixel past the top, bottom and
			// right border.
			VScrollbar.Left=Width-VScrollbar.Width+1;

			// total width of dgrid minus right border
			int availablewidth=Width-(VScrollbar.Width-1)-(ColCount-1);
			// total number of columns sharing the rest of space
			int cellshare=ColCount;

			// first check specific widths
			for(i=0;i<ColCount;i++)
			{
				if (lblHeadCol[i]!=null)
				{
					if (lblHeadCol[i].CellWidth>0)
					{
						availablewidth-=lblHeadCol[i].CellWidth;
						cellshare--;
					}
				}
			}

			// calculate width of variable columns
			left=0f;
			if (cellshare>0)
			{
				calcwidth=(float)availablewidth/(float)cellshare;
			}
			// position and resize controls
			for(i=0;i<ColCount;i++)
			{
				if (lblHeadCol[i]!=null)
				{
					// calculate width of current column
					cellwidth=lblHeadCol[i].CellWidth;
					if (cellwidth <= 0f)
					{
						cellwidth=calcwidth;
					}
					// now really position the label

					right=left+cellwidth+1;
					// converting to int for truncation-free rounding
					width=(int)right-(int)left-1;

					// position of col header
					lblHeadCol[i].Left=(int)left;
					lblHeadCol[i].Width=width;
					// position of divider
					if (i < (ColCount-1))
					{
						// The divider takes the pixel between this cell and the next.
						colDivider[i].Left=(int)right-1;
						colDivider[i].Height=Height;
					}

					// save for next cycle
					left=right;
				}
			}
		}

		// adapt vertical scrollbar
		// call this function only if resize is required or switching
		// from another grid
		private void SetVScrollbar()
		{
			// if rowcount <= visible rows show the first row and disable VScrollbar, else enable
			if (RowCount <= VisRows)
			{
				// Setting Value raises ValueChanged, which scrolls the grid back to the first row.
				VScrollbar.Value=VScrollbar.Minimum;
				VScrollbar.Enabled=false;
			}
			else
			{
				// get and set actual row count
				// ensuring that it is not negative
				int rowcount=RowCount-1;
				if (rowcount<0) {rowcount=0;}
				// The user can drag only up to Maximum - LargeChange + 1. With 50 rows and 12
				// visible that is 38, which shows rows 38 to 49.
				VScrollbar.Maximum=rowcount;
				VScrollbar.Minimum=0;
				VScrollbar.SmallChange=1;
				VScrollbar.LargeChange=VisRows;
				// if new range is smaller than current scrollvalue, update
				if (VScrollbar.Value>VScrollbar.Maximum)
				{
					// this force to repaint the grid through the
					// eventhandler
					VScrollbar.Value=VScrollbar.Maximum;
				}
				VScrollbar.Enabled=true;
			}
		}

		private void doResize()
		{
			// new (start) dimensions set?
			if (VScrollbar !=null)
			{
				// controls built?

				// any changes
				if ((lastWidth!=Width)||(lastHeight!=Height))
				{
					// Visible rows depend only on the height, so a change of width alone skips
					// this.
					if (lastHeight!=Height)
					{
						// recalculate visible rows
						calcVisRows();
					}
					// apply changes, may be triggered by Layout event
					// recalc control positions
					PositionControls();
					// scrollbar calc
					SetVScrollbar();
					// if selected, scroll there
					if (SelectedRow >=0)
					{
						PositionVScrollbar(SelectedRow);
					}
					else
					{
						ScrollRow();
					}
					// Stored only after the layout, so a later call with the same size does
					// nothing.
					lastWidth=Width;
					lastHeight=Height;
				}
			}
		}

		// call 'on resize' handler -> visible rows depend on control height
		protected override void OnResize(EventArgs e)
		{
			// Visible rows = (Height - HeadHeight - 1) / LineHeight rounded down, e.g. (200 - 16 -
			// 1) / 15 = 12.2, so 12.
			calcVisRows();
			// Until the first paint has laid out the controls, resizing only recalculates the
			// visible rows.
			if (normalResize)
			{
				doResize();
			}
			base.OnResize(e);
		}

		#endregion

		#region Paint
		// OnPaintBackground gets an control associated graphics object as parameter
		// it's the area where everything is left off, so we can create
		// our bitmap (if needed)
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		// OnPaint gets an control associated graphics object as parameter
		protected override void OnPaint(PaintEventArgs e)
		{
			// no flicker of course...
			// only paint completely the FIRST time
			// after re-paint the first items do not flicker because
			// we scroll them in when nessesary
			if (m_inRedraw == false)
			{
				m_inRedraw = true;
				// The first paint does the deferred layout. From then on OnResize lays out
				// directly.
				if (normalResize==false)
				{
					doResize();
					normalResize=true;
				}
			
				CreateMemoryBitmap();

				// local vars
				DataRowView drv=null;
                TalleNorDatagridColHeader dgch = null;

				// if table has changed ;)
				if (m_firstRow != m_firstRowLast)
				{
				int xpos,pos;
                int lineYPos;
					// we do not really repaint the paint area, just the bitmap
					// area (which is presented when fully prepared)

					// y-position to start with is HeadHeight+1
						lineYPos=HeadHeight+1;

						// if table is available
						if (m_CurrentDataTable != null)
						{
							Brush brLine,brBrush;
							int curColWidth;
							// scroll down or up?
							int visrowstart = 0;
							int visrowend = VisRows;
							// startrow and endrow are fixed to -> +
							// this means, if startrow < lastrow, then we
							// have to scroll down.
							if (m_firstRowLast >= 0)
							{
								// enable row-offset scrolling by moving existing bitmap
								int rowdiff = (m_firstRow-m_firstRowLast);
								// Only the rows uncovered by the shift are repainted. Example with
								// VisRows 12: going back 2 rows (rowdiff -2) moves the bitmap down
								// two lines and redraws rows 0 and 1. Going forward 3 rows redraws
								// rows 8 to 12.
								int absrowdiff=Math.Abs(rowdiff);
								if (rowdiff < 0) // scroll down
								{
									visrowend = absrowdiff-1;  // minus one
								}
								else // scroll up
								{
									visrowstart = VisRows-absrowdiff-1; // minus one
									lineYPos += visrowstart*LineHeight;
								}
								// scroll offscreen's bitmap (bmp1) and paint
								// it onto the offscreen's destination (bmp2)
								OffGraphics.DrawImage(OffBmp,0,-LineHeight*rowdiff);
							}
							bool alternateRow=true;
							bool specialColor=false;
                            // Stripe parity comes from the row's index in the whole table, so a
                            // row keeps its colour while the view scrolls.
                            float val=(visrowstart + m_firstRow)/ 2.0f;
							// check if even
							if (val == (int)val)
							{
								alternateRow=true;
							}
							else
							{
								alternateRow=false;
							}
							for(int i=visrowstart;i<=visrowend;i++)
							{
								// calculate index for whole table
								pos = i + m_firstRow;
								// but check first
								if ((pos >= 0)&&(pos < RowCount))
								{
									// Rows are taken from DefaultView, so the view's sort order
									// decides what appears at each position.
									drv=m_CurrentDataTable.DefaultView[pos];
									// check if DataRow available (can be null if
									// we are in the middle of changing the data)
									if (drv!=null)
									{
										brLine=m_brTextNormal;
										specialColor=ColumnFormatter.UseSpecialColor(drv);

										if (alternateRow)
										{
											if (specialColor)
											{
												brBrush=m_brEvenSpecial;
											}
											else
											{
												brBrush=m_brEven;
											}
										}
										else
										{
											if (specialColor)
											{
												brBrush=m_brOddSpecial;
											}
											else
											{
												brBrush=m_brOdd;
											}
										}

										// reset cell xposition
										xpos=0;

										// loop through cells
										for (int j=0;j<ColCount;j++)
										{
											dgch=lblHeadCol[j];
											if (dgch!=null)
											{
												// (re)store real cell width to reposition cell next iteration
												curColWidth=dgch.Width;

												// fill cell in background color
												OffGraphics.FillRectangle(brBrush,
													xpos,lineYPos,curColWidth,LineHeight);
												// now format the text
												// this function is responsible for
												// checking the row for the wanted column
												// and format THE PLAIN STRING
												ColumnFormatter.FormatColumn(drv,j,OffGraphics,Font,brLine,
													xpos,lineYPos,curColWidth,LineHeight);
												// reposition xposition to next cell
												xpos+=curColWidth+1;


											}
										}
										// reposition y-line to next row
										lineYPos+=LineHeight;


										// and reverse alternate row
										alternateRow = !alternateRow;
									}
								}
								else
								{
									// draw background till paint area end
									OffGraphics.FillRectangle(m_brEven,
										0,lineYPos,Width,Height-lineYPos);
									// emergency exit
									break;
								}
							}
						}
						else
						{
							// draw background till paint area end
							OffGraphics.FillRectangle(m_brEven,
								0,lineYPos,Width,Height-lineYPos);
						}
					// print divider in to bitmap object
					OffGraphics.DrawLine(m_pTabDivider,0,HeadHeight,Width,HeadHeight);

					// update scroll position storage for next iteration
					m_firstRowLast = m_firstRow;
				} // no scrolling is needed

				// copy bitmap object to paint area
				e.Graphics.DrawImage(OffBmp,0,0);

				// if in visible range, then paint selected row
				if ((SelectedRow>=m_firstRow)&&(SelectedRow<=(m_firstRow+VisRows)))
				{
					// calculate pattern coords
					drv=m_CurrentDataTable.DefaultView[SelectedRow];
					if (drv!=null)
					{
						// init yOS
						int xpos,lineYPos;
						// The selection is painted straight onto the screen over the copied
						// bitmap. The bitmap never holds the highlight, so scrolling cannot carry
						// it along.
						xpos=0;
						lineYPos=HeadHeight+1+(SelectedRow-m_firstRow)*LineHeight;
						// loop through cells
						for (int j=0;j<ColCount;j++)
						{
							dgch=lblHeadCol[j];
							if (dgch!=null)
							{
								// (re)store real cell width
								int realCellWidth=dgch.Width;
								// paint BG
								e.Graphics.FillRectangle(m_brSelect,
									xpos,lineYPos,realCellWidth,LineHeight);
								// paint strings direct
								ColumnFormatter.FormatColumn(drv,j,e.Graphics,Font,m_brTextSelect,
									xpos,lineYPos,realCellWidth,LineHeight);
								// reposition xoffset
								xpos+=realCellWidth+1;

							}
						}
					}
				}
				m_inRedraw=false;
			}
		}
		#endregion

		#region Bitmap
		// This function creates a bitmap of requested size in which we
		// will place all the gui stuff. When the function finishes, we
		// copy the bitmap to the display
		private void CreateMemoryBitmap()
		{
			if (OffBmp==null || OffBmp.Width!=Width || OffBmp.Height!=Height)
			{
				if (OffGraphics!=null) OffGraphics.Dispose();
				if (OffBmp!=null) OffBmp.Dispose();
				OffBmp=new Bitmap(Width,Height);
				OffGraphics=Graphics.FromImage(OffBmp);
				// A new bitmap has no contents, so resetting this forces a full repaint.
				m_firstRowLast = -1;
			}
		}
		#endregion

		#region EventHandler
		public delegate void RowSelectedEvent(object sender,int row);
		public delegate void RowMouseDownEvent(object sender,int row);
		public delegate void ColHeadMouseDownEvent(object sender,int ColIdx);
		public event RowSelectedEvent RowSelected;
		public event RowMouseDownEvent RowMouseDown;
		public event ColHeadMouseDownEvent ColHeadMouseDown;

		internal void OnRowSelected(int row)
		{
			if (RowSelected!=null)
			{
				RowSelected(this,row);
			}
		}

		internal void OnRowMouseDown(int row)
		{
			if (RowMouseDown!=null)
			{
				RowMouseDown(this,row);
			}
		}

		internal void OnColHeadMouseDown(int ColIdx)
		{
			if (ColHeadMouseDown!=null)
			{
				ColHeadMouseDown(this,ColIdx);
			}
		}

		private void SelectRow(int row)
		{
			SelectedRow=row;
		}

		#endregion

		#region 'external' events
		protected override void OnMouseDown(MouseEventArgs e)
		{
			int i;
			// Rows start one pixel below the header. Example with HeadHeight 16 and LineHeight 15:
			// y 40 passes 32 and stops at 47, so i is 1, the second visible row.
			int d=HeadHeight+1;
			int ypos=e.Y;
			for (i=0;i<=VisRows;i++)
			{
				d+=LineHeight;
				if (ypos < d)
				{
					break;
				}
			}   
			// A click below every line leaves the loop at VisRows + 1. The RowCount check below
			// then decides whether anything is selected.
			i+=m_firstRow;
			// if valid, call selection event
			if (i < RowCount)
			{
				// mouse down never called if the point is on the scroll bar!
				SelectRow(i);
				
				// DoEvents must be called otherwise list is not updated
				// immediately
				Application.DoEvents();

				RowEnter();
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			// scrolling breaks only on keydown
			switch (e.KeyCode)
			{
				// Up/Down/PgUp/PgDown --> Scroll or enter/exit scrollmode
				case Keys.Up:  // Up
				case Keys.Down:  // Down
				case Keys.PageUp:  // PgUp
				case Keys.PageDown:  // PgDwn
					break;
			}
			base.OnKeyUp (e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// throw event
			if (e.KeyCode == Keys.Up)
			{
				// Up and Down move the selection and scroll it into view. Enter raises
				// RowMouseDown for the selected row.
				ScrollUp();
			}
			if (e.KeyCode == Keys.Down)
			{
				ScrollDown();
			}
			switch (e.KeyCode)
			{
					// PPC 2003 SE keys as above but without 'direction'
				case Keys.Tab:
				break;	
				// LEFT/RIGHT --> process
				case Keys.Left:  // links
				break;	
				case Keys.Right:  // rechts
				break;
			}
			
			if (e.KeyCode == Keys.Enter)
			{
				RowEnter();
			}
			base.OnKeyDown (e);
		}
		#endregion

		#region other events
		// this method does the following:
		// -) reset all column headers, but 'ColIdx'
		// -) if 'ColIdx' is not sorted: use enabled sort order ascending
		// 
		private void lblHeadChangeSortOrder(int ColIdx)
		{
			// if sorting is not enabled for the chosen column, do nothing
			// if column ColIdx exists then first reset sort order for all columns
			// then use the correct sort order and reposition all headers and reorder
			// if the chosen column is sorted already, use the next sort order from the bitflags
			// if not sorted, then use sort order with lowest bitindex enabled
			if (checkColIdx(ColIdx)&&(lblHeadCol[ColIdx].SortEnabled))
			{
				int i;
				// Read before the reset below clears it. A first click on an unsorted column gives
				// descending, and later clicks alternate.
				int lastorder=lblHeadCol[ColIdx].SortOrder;
				for (i=0;i<ColCount;i++)
				{
					lblHeadCol[i].SortOrder=0;
				}
				if ((lastorder==0)||(lastorder==(int)SortDirection.ascending))
				{
					lblHeadCol[ColIdx].SortOrder=(int)SortDirection.descending;
				}
				else
				{
					lblHeadCol[ColIdx].SortOrder=(int)SortDirection.ascending;
				}
				// now refresh
				for (i=0;i<ColCount;i++)
				{
					lblHeadCol[i].Refresh();
				}
				m_SortedColumn=ColIdx;
				// The grid reorders nothing itself. It only reports the column through
				// ColHeadMouseDown.
				OnColHeadMouseDown(ColIdx);
			}
		}
			
		// handle clicking on the header columns
		private void lblHeadCol_Click(object sender, EventArgs e)
		{
			// find column first...
			TalleNorDatagridColHeader lbl=(TalleNorDatagridColHeader)sender;
			
			// if found
			// change sort order and refresh
			lblHeadChangeSortOrder(lbl.ColIdx);
			
		}

		private void RowEnter()
		{
			int r=SelectedRow;
			if ((r >= 0)&(r < RowCount))
			{
				OnRowMouseDown(r);
			}
		}

		#endregion

		#region Scrolling & Vertical positioning

		// move such that selected line is visible
		// used when selection is changed by touchscreen
		// or internal functions only...
		private void PositionVScrollbar(int sr)
		{
			// move scrollbar while sr is out of visible indexes -> grid is scrolling
			if (sr < m_firstRow)
			{
				// this scrolls down
				VScrollbar.Value=sr;
			}
			// set sr to last row -1 (of paint area!) -> so grid is scrolling up
			sr -= VisRows-1;
			// Example with VisRows 12, m_firstRow 0 and sr 20: 20 - 11 = 9, so rows 9 to 20 show
			// and the selection is the last full row.
			if (sr > m_firstRow)
			{
				VScrollbar.Value=sr;
			}
		}

		// determine from scrollbar which row to display (before paint first line)
		// the smaller the row value the higher is the offset
		// but never lower than 0
		private void ScrollRow()
		{
			// compare old item and new item. if they differ
			// update paint area

			// get scrollbar value
			int newVstart=VScrollbar.Value;
			
			if (newVstart!=m_firstRow)
			{
				m_firstRow=newVstart;
				// Repaints only when the first visible row has changed.
				Invalidate();
			}
		}

		// Scrollbar handler
		private void VScrollbar_ValueChanged(object sender, System.EventArgs e)
		{
			ScrollRow();
		}

		private void ScrollUp()
		{
			int last=SelectedRow;
			int n=last;
			// up, if <0 take current
			if (n<0)
			{
				// prepare to move down for next up
				n=0;
			}
			else
			{
				// move up
				n--;
			}
			// if < 0 take invalid value (0)
			if (n<0) {n=0;}
			if (n!=last)
			{
				SelectRow(n);
			}
			// With no selection the first row gets selected. At row 0 the selection stays where it
			// is.
			PositionVScrollbar(n);
		}

		private void ScrollDown()
		{
			int last=SelectedRow;
			int n=last;
			// down, if <0 take current
			if (n<0)
			{
				// prepare to move down for next up
				n=0;
			}
			else
			{
				// move down
				n++;
			}
			// On an empty table n ends at -1, so nothing is selected and nothing scrolls.
			if (n>=RowCount) {n=RowCount-1;}
			if (n!=last)
			{
				SelectRow(n);
			}
			if (n>=0)
			{
				PositionVScrollbar(n);
			}
		}
		#endregion

		#region children

		public void send_OnKeyUp(KeyEventArgs e)
		{
			// Public so another control can pass its key events on to the grid.
			OnKeyUp(e);
		}

		public void send_OnKeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
		}
		#endregion

		/// <summary>
		/// Used when no formatter is set. It draws only the column number.
		/// </summary>
		private class StdColumnFormatter : TalleNorColumnFormatter
		{
			public override void FormatColumn(System.Data.DataRowView drv, int col, System.Drawing.Graphics g, System.Drawing.Font ft, System.Drawing.Brush br, int x, int y, int w, int h)
			{
				g.DrawString("Col "+col,ft,br,x,y);
			}
		}
	}
}
