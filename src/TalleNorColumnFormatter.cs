/*
 * Base class for painting single data-grid cells: subclasses implement FormatColumn and call the
 * left, right or centre helpers to place text inside the cell width. UseSpecialColor returns false
 * unless a subclass overrides it.
 */
using System.Data;
using System.Drawing;

namespace tallenor
{
	/// <summary>
	/// Base class for formatting the columns of a data grid.
	/// </summary>
	public abstract class TalleNorColumnFormatter
		{
			public abstract void FormatColumn(	DataRowView drv, int col,
												Graphics g, Font ft, 
												Brush br, 
												int x, int y, int w, int h);
			
			public TalleNorColumnFormatter()
			{
			}

			public virtual bool UseSpecialColor(DataRowView drv)
			{
				return false ;
			}

			protected void DrawStringLeftAlign(Graphics g, string text, 
												Font ft, 
												Brush br,  
												int w,      
												int xl, int y)
			{
				// Left alignment ignores w and draws the text at xl.
				g.DrawString(text, ft, br, xl, y);
			}

			protected void DrawStringRightAlign(Graphics g, string text,
												Font ft,
												Brush br,        
												int w,         
												int xl, int y)
			{
				
				SizeF m = g.MeasureString(text, ft);
				// For example, xl=10, w=40 and text width 15 give x=35, and the text is drawn 1 px
				// further right at 36.
				int x = (xl+w) - (int) m.Width;
				g.DrawString(text, ft, br, (x + 1), y);
			}

			protected void DrawStringCenterAlign(Graphics g, string text,  
												Font ft, 
												Brush br,    
												int w,     
												int xl, int y)
			{


				SizeF m = g.MeasureString(text, ft);
				// For example, xl=10, w=40 and text width 15 give 10+(25/2)=22.5, which truncates
				// to 22.
				int x = xl + (int)((w - m.Width) / 2f);
				g.DrawString(text, ft, br, x , y);
			}
			
		}
}
