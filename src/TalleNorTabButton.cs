using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
    /// <summary>
    /// user defined button with rounded corners and bottom open
    /// </summary>
    public class TalleNorTabButton : TalleNorRoundedButton
    {
        /// <summary>
        /// constructor
        /// </summary>
        public TalleNorTabButton()
            : base()
        {
        }


        /// <summary>
        /// release resources of button
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // call parent
            base.Dispose(disposing);
        }


        /// <summary>
        /// dummy function to prevent repainting background
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // paint into memory not required (flicker-free)
        }


        /// <summary>
        /// overwrites drawing code of parent
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // It draws through its own Graphics rather than e.Graphics, so the whole button is
            // redrawn whatever the clip rectangle is. That Graphics is disposed at the end.
            Graphics graphics = this.CreateGraphics();
            Color clrButtonFillNow;
            Brush brButtonFillNow;

            if (bMousePressed)      // pressed
            {
                clrButtonFillNow = globals.ColorButtonFillDown;
                brButtonFillNow = m_brButtonFillDown;
            }
            else                    // normal
            {
                clrButtonFillNow = globals.ColorButtonFillNormal;
                brButtonFillNow = m_brButtonFillNormal;
            }

            // create rounded corners
            graphics.FillRectangle(m_brBackground, 0, 0, this.Width, this.Height);
            globals.DrawRoundRect(graphics, hdc, globals.ColorButtonFrame, clrButtonFillNow, 0, 0, this.Width, this.Height, R);

            // sides below
            graphics.DrawLine(m_pButtonFrame, 0, 0, 0, 4);
            int XXA = this.Width - 1;
            graphics.DrawLine(m_pButtonFrame, XXA, 0, XXA, 4);

            // lines left and right below position of top round corners
            int Yo;
            int X1 = 4;
            int X2 = this.Width - 5;
            int XX = this.Width - 1;
            Yo = 0;
            graphics.DrawLine(m_pButtonFrame, 0, Yo, X1, Yo);
            graphics.DrawLine(m_pButtonFrame, X2, Yo, XX, Yo);

            // fill top edge
            graphics.FillRectangle(brButtonFillNow, 1, 1, this.Width - 2, 4);

            // display (possible) text
            SizeF sizF = graphics.MeasureString(this.Text, this.Font);
            // The text is centred. Text wider than the button gets a negative x and is cut off on
            // both sides.
            int xx = (int)((this.Width - sizF.Width) / 2);
            int yy = (int)((this.Height - sizF.Height) / 2);

            graphics.DrawString(this.Text, this.Font, m_brText, xx, yy);
            graphics.Dispose();
        }
    }
}
