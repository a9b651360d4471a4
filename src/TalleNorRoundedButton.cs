using System;
using System.Windows.Forms;
using System.Drawing;

namespace tallenor
{
    /// <summary>
    /// user defined button with rounded corners
    /// </summary>
    public class TalleNorRoundedButton : TalleNorButton
    {
        /// <summary>
        /// brush to access background
        /// </summary>
        protected Brush m_brBackground;

        /// <summary>
        /// native display context
        /// </summary>
        protected IntPtr hdc;

        /// <summary>
        /// native display handle
        /// </summary>
        protected IntPtr hwnd;

        /// <summary>
        /// round factor parameter for rounded rectangle
        /// </summary>
        protected int R = 10;


        /// <summary>
        /// constructor
        /// </summary>
        public TalleNorRoundedButton()
        {
            // create brush and pen objects
            createColors();

            // store window handle and display context
            hwnd = MessageControl.GetControlHandle(this);
            // The display context is taken once, kept for the button's lifetime, and released in
            // Dispose. DrawRoundRect draws through it.
            hdc = globals.GetHDC(hwnd);
        }


        /// <summary>
        /// release resources used by button
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // delete brush and pen objects
            deleteColors();

            // release display context
            globals.ReleaseHDC(hwnd, hdc);

            // call parent
            base.Dispose(disposing);
        }


        private void createColors()
        {
            // generate Brushes and Pens
            m_brBackground = new SolidBrush(globals.ColorBackground);
        }


        private void deleteColors()
        {
            // delete brushes and pens
            m_brBackground.Dispose();
        }


        /// <summary>
        /// paint background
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
            Graphics graphics = e.Graphics;
            Color clrButtonFillNow;

            // Four fills: pressed or normal, each with a focused and an unfocused color.
            if (bMousePressed)      // pressed
            {
                if (this.Focused)
                    clrButtonFillNow = globals.ColorButtonFocusedDown;
                else
                    clrButtonFillNow = globals.ColorButtonFillDown;
            }
            else                    // normal
            {
                if (this.Focused)
                    clrButtonFillNow = globals.ColorButtonFocusedNormal;
                else
                    clrButtonFillNow = globals.ColorButtonFillNormal;
            }

            // create rounded corners
            graphics.FillRectangle(m_brBackground, 0, 0, this.Width, this.Height);
            // Drawn after the full background fill, so the corners outside the rounded shape keep
            // the background color.
            globals.DrawRoundRect(graphics, hdc, globals.ColorButtonFrame, clrButtonFillNow, 0, 0, this.Width, this.Height, R);

            // display (possible) text
            SizeF sizF = graphics.MeasureString(this.Text, this.Font);
            // Centered with truncation. A width of 80 and text 41.5 wide give xx = 19. Text wider
            // than the button gives a negative offset and is clipped on both sides.
            int xx = (int)((this.Width - sizF.Width) / 2);
            int yy = (int)((this.Height - sizF.Height) / 2);

            graphics.DrawString(this.Text, this.Font, m_brText, xx, yy);
        }
    }

}
