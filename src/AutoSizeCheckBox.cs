/*
 * A CheckBox that resizes itself to fit its text whenever Font or Text is set, including when the
 * constructor assigns the Tahoma font.
 */
using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
	public class AutoSizeCheckBox : CheckBox
	{
		public AutoSizeCheckBox()
		{
			this.Font=new Font("Tahoma", 9, FontStyle.Regular);

		}

		protected override void Dispose(bool disposing)
		{

			base.Dispose(disposing);
		}

		public override Font Font
		{
			set 
			{

				base.Font=value;
				calculateSize();
				Invalidate();
			}
			get
			{
				return (base.Font);
			}
		}

		public override string Text
		{
			set 
			{

				base.Text=value;
				calculateSize();
				this.Invalidate();
			}
			get
			{
				return (base.Text);
			}
		}

		/// <summary>
		/// Measures the text through a throwaway control's Graphics, then adds 24 pixels of width
		/// and 3 of height, so text measuring 50.6 by 14 gives 74 by 17. Size is only assigned when
		/// it differs.
		/// </summary>
		private void calculateSize()
		{
			int width=0;
			int height=0;
			

	
			Control tempControl=new Control();
			tempControl.Font=this.Font;
			Graphics g=tempControl.CreateGraphics();

			SizeF sizeF=g.MeasureString(this.Text, this.Font);
			g.Dispose();
			tempControl.Dispose();
			width=(int)sizeF.Width+22+2;
			height=(int)sizeF.Height+3;

			if (this.Width !=width || this.Height !=height)
			     this.Size=new Size(width, height);


		}
	}
}
