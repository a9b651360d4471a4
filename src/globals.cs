/*
 * Provides shared drawing helpers, a cached frame background, lazily loaded bitmaps, fixed UI
 * colors and a period-list filler for a combo box, all as static members of one class. Native GDI
 * calls from coredll.dll draw filled rounded rectangles straight onto a device context, which the
 * caller obtains with GetHDC and hands back with ReleaseHDC. PaintBackgroundBmp keeps one
 * off-screen bitmap and Graphics pair per frame style in public static fields. It redraws only
 * when no pair exists yet or the requested size differs, so callers must call it before reading
 * those fields. Image properties load each resource on first read and return the same cached
 * instance afterwards. addAllPeriodItems queries the call-log database for its oldest record and
 * fills a combo box with every period from that record's period up to the current one.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


#endregion

namespace tallenor
{
    /// <summary>
    /// Every member except the empty constructor is static, so the cached bitmaps, Graphics
    /// objects, pens and brushes are process-wide and shared by every form that uses them.
    /// </summary>
    public class globals
    {
        /// <summary>
        /// Native GDI entry points imported from coredll.dll; SetLastError lets a caller read the
        /// error code through Marshal.GetLastWin32Error after a failed call.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern void ReleaseDC(IntPtr hDC);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr DeleteObject(IntPtr hObject);

        /// <summary>
        /// crColor here and color in CreateSolidBrush take a Win32 COLORREF integer, not a .NET
        /// ARGB value, which is why DrawRoundRect converts each Color with ColorTranslator.ToWin32
        /// first.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern IntPtr CreateSolidBrush(int color);

        /// <summary>
        /// RoundRect takes right and bottom as coordinates, not sizes, and its last two arguments
        /// are the width and height of the ellipse that rounds each corner.
        /// </summary>
        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool RoundRect(IntPtr hdc, int nLeft, int nTop, int nRight, int nBottom, int nWidth, int nHeight);

        [DllImport("coredll.dll", SetLastError = true)]
        public static extern bool Rectangle(IntPtr hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        public globals()
        {
        }

        /// <summary>
        /// Thin wrapper over GetDC; each handle it returns should go back through ReleaseHDC with
        /// the same window handle once drawing is done.
        /// </summary>
        public static IntPtr GetHDC(IntPtr hWnd)
        {
            return GetDC(hWnd);
        }

        /// <summary>
        /// Pairs with GetHDC; pass the same window handle that was used to obtain hDC.
        /// </summary>
        public static void ReleaseHDC(IntPtr hWnd, IntPtr hDC)
        {
            ReleaseDC(hWnd, hDC);
        }

        /// <summary>
        /// Draws a rounded rectangle on hdc, outlined with a one-pixel solid pen in colorPen and
        /// filled with a solid brush in colorBrush. Both objects are created for this call,
        /// selected in, used and then deleted. nWidth and nHeight are sizes, turned into the right
        /// and bottom coordinates RoundRect needs. nRadius is passed as both the width and the
        /// height of the corner ellipse. Returns RoundRect's result.
        /// </summary>
        public static bool DrawRoundRect(Graphics g, IntPtr hdc, Color colorPen, Color colorBrush, int nLeft, int nTop, int nWidth, int nHeight, int nRadius)
        {
            bool f = true;
            // Example: nLeft 10 with nWidth 100 gives right 110, and nTop 20 with nHeight 40 gives
            // bottom 60.
            int right = nLeft + nWidth;
            int bottom = nTop + nHeight;

            IntPtr oldPen = IntPtr.Zero;
            IntPtr oldBrush = IntPtr.Zero;

            // Pen style 0 with width 1; both colors go through ToWin32 because GDI expects
            // COLORREF values.
            IntPtr pen = CreatePen(0, 1, ColorTranslator.ToWin32(colorPen));
            IntPtr brush = CreateSolidBrush(ColorTranslator.ToWin32(colorBrush));

            // SelectObject returns the object it replaces; those old handles are kept so the DC
            // can be put back as it was before the new pen and brush are deleted.
            oldPen = SelectObject(hdc, pen);
            oldBrush = SelectObject(hdc, brush);

            // f carries RoundRect's success flag out unchanged; the cleanup below runs whether or
            // not drawing succeeded.
            f = RoundRect(hdc, nLeft, nTop, right, bottom, nRadius, nRadius);

            // Selecting the old brush back returns the brush created above, which is then deleted,
            // and the pen is handled the same way. The restore must come before the delete,
            // because a GDI object should not be deleted while it is still selected into a DC.
            DeleteObject(SelectObject(hdc, oldBrush));
            DeleteObject(SelectObject(hdc, oldPen));

            return f;
        }

        /// <summary>
        /// Renders a frame into the cached off-screen bitmap of the chosen style, drawing in this
        /// order: a border-colored fill, a three-line shaded outline, a white inner area and the
        /// corner images. The outline is inset by SubformBorderWidth and pushed down by the style's
        /// title height. Nothing is returned; callers read SubformDialogOffBmp or
        /// SubformNormalOffBmp afterwards. When a bitmap of exactly Width by Height already exists,
        /// the call does nothing. Later changes to colors, border width or corner images therefore
        /// show only after a size change.
        /// </summary>
        public static void PaintBackgroundBmp(bool isDialogStyle, int Width, int Height)
        {
            Bitmap subformOffBmp = null;
            Graphics subformOffGraphics = null;

            // The locals are only aliases of whichever cached pair the style uses. The branches
            // below must assign the static fields themselves, or a newly created bitmap would be
            // lost when the method returns.
            if (isDialogStyle)
            {
                subformOffBmp = SubformDialogOffBmp;
                subformOffGraphics = SubformDialogOffGraphics;
            }
            else
            {
                subformOffBmp = SubformNormalOffBmp;
                subformOffGraphics = SubformNormalOffGraphics;
            }

            // only do the draw this once or when screen changes size
            if ((subformOffBmp == null) || ((subformOffBmp.Width != Width) || (subformOffBmp.Height != Height)))
            {
                // set system vars
                int tempTitleHeight = 0;

                // free the one of the former size
                if (subformOffBmp != null)
                {
                    // The Graphics is disposed before its bitmap because it draws into that
                    // bitmap.
                    subformOffGraphics.Dispose();
                    subformOffBmp.Dispose();
                }

                // tempTitleHeight moves the outline's top down and shrinks its height by the same
                // amount, leaving a top band in border color: 16 pixels for dialog style and 0 for
                // normal style.
                if (isDialogStyle == true)
                {
                    SubformDialogOffBmp = new Bitmap(Width, Height);
                    SubformDialogOffGraphics = Graphics.FromImage(SubformDialogOffBmp); 
                    // Locals are repointed at the new pair so the drawing below goes into the
                    // bitmap just created rather than the disposed one.
                    subformOffBmp = SubformDialogOffBmp;
                    subformOffGraphics = SubformDialogOffGraphics;
                    tempTitleHeight = SubformDialogTitleHeight;
                }
                else
                {
                    SubformNormalOffBmp = new Bitmap(Width, Height);
                    SubformNormalOffGraphics = Graphics.FromImage(SubformNormalOffBmp);
                    subformOffBmp = SubformNormalOffBmp;
                    subformOffGraphics = SubformNormalOffGraphics;
                    tempTitleHeight = SubformNormalTitleHeight;
                }

                // Both offsets equal SubformBorderWidth, 3 by default, so the outermost outline
                // line sits three pixels in from the left and top edges.
                int x_off = SubformBorderWidth;
                int y_off = SubformBorderWidth;

                // fill bkg
                subformOffGraphics.FillRectangle(SubformBrushBorder, 0, 0, Width, Height);

                // draw shadows
                #region Borders
                subformOffGraphics.DrawRectangle(SubformPenShadowLight, x_off + 2, y_off + 2 + tempTitleHeight, Width - ((2 * x_off) + 3), Height - ((2 * y_off) + 3) - tempTitleHeight);
                // Worked example for a 240 by 320 dialog frame. The light line, drawn first,
                // starts at x 5, y 21 with size 231 by 295. This dark line starts at x 4, y 20
                // with size 232 by 296. The black line starts at x 3, y 19 with size 233 by 297.
                // All three reach x 236 and y 316, so their right and bottom edges coincide, while
                // their left and top edges stay one pixel apart as a stepped shade.
                subformOffGraphics.DrawRectangle(SubformPenShadowDark, x_off + 1, y_off + 1 + tempTitleHeight, Width - ((2 * x_off) + 2), Height - ((2 * y_off) + 2) - tempTitleHeight);
                
                // Drawn after the two lighter lines, so it covers them wherever they share pixels;
                // reordering these three calls changes the shading. In the 240 by 320 example,
                // columns 237 to 239 and rows 317 to 319 stay in border color, matching the border
                // width of 3.
                subformOffGraphics.DrawRectangle(SubformPenShadowBlack, x_off, y_off + tempTitleHeight, Width - ((2 * x_off) + 1), Height - ((2 * y_off) + 1) - tempTitleHeight);
                // The fill starts one pixel inside the light line. In the 240 by 320 dialog
                // example it covers x 6 to 235 and y 22 to 315, stopping just before the shared
                // black edge at 236 and 316.
                subformOffGraphics.FillRectangle(SubformBrushInner, x_off + 3, y_off + 3 + tempTitleHeight, Width - ((2 * x_off) + 4), Height - ((2 * y_off) + 4) - tempTitleHeight);
                #endregion

                // Upper corner images are drawn only in normal style, where there is no title
                // band; the lower corners are drawn in both styles. Each position is computed from
                // the image's own size so it sits flush against the inset edges.
                if (isDialogStyle == false)
                {
                    subformOffGraphics.DrawImage(BkgCornerUL, x_off, y_off);
                    subformOffGraphics.DrawImage(BkgCornerUR, Width - (x_off + BkgCornerUR.Width), y_off);
                }

                // Example: a lower-left image 8 pixels tall on a 320-pixel-high frame is drawn at
                // y 320 - (3 + 8) = 309.
                subformOffGraphics.DrawImage(BkgCornerLL, x_off, Height - (y_off + BkgCornerLL.Height));
                subformOffGraphics.DrawImage(BkgCornerLR, Width - (x_off + BkgCornerLR.Width), Height - (y_off + BkgCornerLR.Height));
            }
        }

        /// <summary>
        /// Off-screen frames written by PaintBackgroundBmp, one bitmap and Graphics pair per style.
        /// Each pair stays null until the first call for that style and is disposed and replaced
        /// whenever the size changes. A reference kept elsewhere across a resize would point at a
        /// disposed object.
        /// </summary>
        public static Bitmap SubformNormalOffBmp = null;
        public static Graphics SubformNormalOffGraphics = null;
        public static Bitmap SubformDialogOffBmp = null;
        public static Graphics SubformDialogOffGraphics = null;

        /// <summary>
        /// Outline inset in pixels from each edge; it is read only during a redraw, so a new value
        /// appears only after the frame size changes.
        /// </summary>
        public static int SubformBorderWidth = 3;
        /// <summary>
        /// Height of the top band left in border color above the outline; normal frames use none,
        /// dialog frames 16 pixels.
        /// </summary>
        public static int SubformNormalTitleHeight = 0;
        public static int SubformDialogTitleHeight = 16;

        /// <summary>
        /// These pens and brushes are created once when the class initializes and are never
        /// disposed; both frame styles share them.
        /// </summary>
        static Brush SubformBrushBorder = new SolidBrush(Color.FromArgb(24, 142, 255));

        static Pen SubformPenShadowLight = new Pen(Color.FromArgb(222, 222, 222));
        static Pen SubformPenShadowDark = new Pen(Color.FromArgb(156, 156, 156));

        static Pen SubformPenShadowBlack = new Pen(Color.FromArgb(0, 0, 0));
        static Brush SubformBrushInner = new SolidBrush(Color.FromArgb(255, 255, 255));

        #region Images Accessors

        /// <summary>
        /// Each image property loads its resource on first read, keeps it in the matching static
        /// field and returns that same instance afterwards, so callers must not dispose what they
        /// get. If the resource yields null, the load is tried again on the next read.
        /// </summary>
        public static Bitmap Clouds1
        {
            get
            {
                if (m_Clouds1 == null)
                {
                    m_Clouds1 = Resources.Clouds1_jpg;
                }
                return m_Clouds1;
            }
        }
        static Bitmap m_Clouds1 = null;

        public static Bitmap BtnCallLogBmpUp
        {
            get
            {
                if (m_BtnCallLogBmpUp == null)
                {
                    m_BtnCallLogBmpUp = Resources.BtnCallLogBmpUp;
                }
                return m_BtnCallLogBmpUp;
            }
        }
        static Bitmap m_BtnCallLogBmpUp = null;

        public static Bitmap BtnCallLogBmpDown
        {
            get
            {
                if (m_BtnCallLogBmpDown == null)
                {
                    m_BtnCallLogBmpDown = Resources.BtnCallLogBmpDown;
                }
                return m_BtnCallLogBmpDown;
            }
        }
        static Bitmap m_BtnCallLogBmpDown = null;

        public static Bitmap BtnMyBillBmpUp
        {
            get
            {
                if (m_BtnMyBillBmpUp == null)
                {
                    // The four MyBill and RatePlan button images are looked up by string name
                    // through ResourcesUI.GetResourceBitmap instead of a typed Resources property,
                    // so the string must match the stored resource name exactly.
                    m_BtnMyBillBmpUp = ResourcesUI.GetResourceBitmap("BtnMyBillBmpUp");
                }
                return m_BtnMyBillBmpUp;
            }
        }
        static Bitmap m_BtnMyBillBmpUp = null;

        public static Bitmap BtnMyBillBmpDown
        {
            get
            {
                if (m_BtnMyBillBmpDown == null)
                {
                    m_BtnMyBillBmpDown = ResourcesUI.GetResourceBitmap("BtnMyBillBmpDown");
                }
                return m_BtnMyBillBmpDown;
            }
        }
        static Bitmap m_BtnMyBillBmpDown = null;

        public static Bitmap BtnRatePlanBmpUp
        {
            get
            {
                if (m_BtnRatePlanBmpUp == null)
                {
                    m_BtnRatePlanBmpUp = ResourcesUI.GetResourceBitmap("BtnRatePlanBmpUp");
                }
                return m_BtnRatePlanBmpUp;
            }
        }
        static Bitmap m_BtnRatePlanBmpUp = null;

        public static Bitmap BtnRatePlanBmpDown
        {
            get
            {
                if (m_BtnRatePlanBmpDown == null)
                {
                    m_BtnRatePlanBmpDown = ResourcesUI.GetResourceBitmap("BtnRatePlanBmpDown");
                }
                return m_BtnRatePlanBmpDown;
            }
        }
        static Bitmap m_BtnRatePlanBmpDown = null;

        public static Bitmap BtnPrefsBmpUp
        {
            get
            {
                if (m_BtnPrefsBmpUp == null)
                {
                    m_BtnPrefsBmpUp = Resources.BtnPrefsBmpUp;
                }
                return m_BtnPrefsBmpUp;
            }
        }
        static Bitmap m_BtnPrefsBmpUp = null;

        public static Bitmap BtnPrefsBmpDown
        {
            get
            {
                if (m_BtnPrefsBmpDown == null)
                {
                    m_BtnPrefsBmpDown = Resources.BtnPrefsBmpDown;
                }
                return m_BtnPrefsBmpDown;
            }
        }
        static Bitmap m_BtnPrefsBmpDown = null;

        public static Bitmap BtnShareBmpUp
        {
            get
            {
                if (m_BtnShareBmpUp == null)
                {
                    m_BtnShareBmpUp = Resources.BtnShareBmpUp;
                }
                return m_BtnShareBmpUp;
            }
        }
        static Bitmap m_BtnShareBmpUp = null;

        public static Bitmap BtnShareBmpDown
        {
            get
            {
                if (m_BtnShareBmpDown == null)
                {
                    m_BtnShareBmpDown = Resources.BtnShareBmpDown;
                }
                return m_BtnShareBmpDown;
            }
        }
        static Bitmap m_BtnShareBmpDown = null;

        public static Bitmap BtnSetupBmpUp
        {
            get
            {
                if (m_BtnSetupBmpUp == null)
                {
                    m_BtnSetupBmpUp = Resources.BtnSetupBmpUp;
                }
                return m_BtnSetupBmpUp;
            }
        }
        static Bitmap m_BtnSetupBmpUp = null;

        public static Bitmap BtnSetupBmpDown
        {
            get
            {
                if (m_BtnSetupBmpDown == null)
                {
                    m_BtnSetupBmpDown = Resources.BtnSetupBmpDown;
                }
                return m_BtnSetupBmpDown;
            }
        }
        static Bitmap m_BtnSetupBmpDown = null;

        public static Bitmap BtnMainArrowLeftUp
        {
            get
            {
                if (m_BtnMainArrowLeftUp == null)
                {
                    m_BtnMainArrowLeftUp = Resources.BtnMainArrowLeftUp;
                }
                return m_BtnMainArrowLeftUp;
            }
        }
        static Bitmap m_BtnMainArrowLeftUp = null;

        public static Bitmap BtnMainArrowLeftDown
        {
            get
            {
                if (m_BtnMainArrowLeftDown == null)
                {
                    m_BtnMainArrowLeftDown = Resources.BtnMainArrowLeftDown;
                }
                return m_BtnMainArrowLeftDown;
            }
        }
        static Bitmap m_BtnMainArrowLeftDown = null;

        public static Bitmap BtnMainArrowRightUp
        {
            get
            {
                if (m_BtnMainArrowRightUp == null)
                {
                    m_BtnMainArrowRightUp = Resources.BtnMainArrowRightUp;
                }
                return m_BtnMainArrowRightUp;
            }
        }
        static Bitmap m_BtnMainArrowRightUp = null;

        public static Bitmap BtnMainArrowRightDown
        {
            get
            {
                if (m_BtnMainArrowRightDown == null)
                {
                    m_BtnMainArrowRightDown = Resources.BtnMainArrowRightDown;
                }
                return m_BtnMainArrowRightDown;
            }
        }
        static Bitmap m_BtnMainArrowRightDown = null;

        public static Bitmap BmpCymeLinLogo
        {
            get
            {
                if (m_BmpCymeLinLogo == null)
                {
                    m_BmpCymeLinLogo = Resources.BmpCymeLinLogo;
                }
                return m_BmpCymeLinLogo;
            }
        }
        static Bitmap m_BmpCymeLinLogo = null;

        public static Bitmap BmpO
        {
            get
            {
                if (m_BmpO == null)
                {
                    m_BmpO = Resources.BmpO;
                }
                return m_BmpO;
            }
        }
        static Bitmap m_BmpO = null;

        public static Bitmap BmpRalvato
        {
            get
            {
                if (m_BmpRalvato == null)
                {
                    m_BmpRalvato = Resources.BmpRalvato;
                }
                return m_BmpRalvato;
            }
        }
        static Bitmap m_BmpRalvato = null;

        public static Bitmap BmpRalvatoBig
        {
            get
            {
                if (m_BmpRalvatoBig == null)
                {
                    m_BmpRalvatoBig = Resources.BmpRalvatoBig;
                }
                return m_BmpRalvatoBig;
            }
        }
        static Bitmap m_BmpRalvatoBig = null;

        public static Bitmap BkgCornerUL
        {
            get
            {
                if (m_BkgCornerUL == null)
                {
                    m_BkgCornerUL = Resources.BkgCornerUL;
                }
                return m_BkgCornerUL;
            }
        }
        static Bitmap m_BkgCornerUL = null;

        public static Bitmap BkgCornerUR
        {
            get
            {
                if (m_BkgCornerUR == null)
                {
                    m_BkgCornerUR = Resources.BkgCornerUR;
                }
                return m_BkgCornerUR;
            }
        }
        static Bitmap m_BkgCornerUR = null;

        public static Bitmap BkgCornerLL
        {
            get
            {
                if (m_BkgCornerLL == null)
                {
                    m_BkgCornerLL = Resources.BkgCornerLL;
                }
                return m_BkgCornerLL;
            }
        }
        static Bitmap m_BkgCornerLL = null;

        public static Bitmap BkgCornerLR
        {
            get
            {
                if (m_BkgCornerLR == null)
                {
                    m_BkgCornerLR = Resources.BkgCornerLR;
                }
                return m_BkgCornerLR;
            }
        }
        static Bitmap m_BkgCornerLR = null;

        public static Bitmap StatusCornerUL
        {
            get
            {
                if (m_StatusCornerUL == null)
                {
                    m_StatusCornerUL = Resources.StatusCornerUL;
                }
                return m_StatusCornerUL;
            }
        }
        static Bitmap m_StatusCornerUL = null;

        public static Bitmap StatusCornerUR
        {
            get
            {
                if (m_StatusCornerUR == null)
                {
                    m_StatusCornerUR = Resources.StatusCornerUR;
                }
                return m_StatusCornerUR;
            }
        }
        static Bitmap m_StatusCornerUR = null;

        public static Bitmap StatusCornerLL
        {
            get
            {
                if (m_StatusCornerLL == null)
                {
                    m_StatusCornerLL = Resources.StatusCornerLL;
                }
                return m_StatusCornerLL;
            }
        }
        static Bitmap m_StatusCornerLL = null;

        public static Bitmap StatusCornerLR
        {
            get
            {
                if (m_StatusCornerLR == null)
                {
                    m_StatusCornerLR = Resources.StatusCornerLR;
                }
                return m_StatusCornerLR;
            }
        }
        static Bitmap m_StatusCornerLR = null;

        public static Bitmap ListBullet
        {
            get
            {
                if (m_ListBullet == null)
                {
                    m_ListBullet = Resources.ListBullet;
                }
                return m_ListBullet;
            }
        }
        static Bitmap m_ListBullet = null;

        public static Bitmap BulletRatePlan
        {
            get
            {
                if (m_BulletRatePlan == null)
                {
                    m_BulletRatePlan = Resources.BulletRatePlan;
                }
                return m_BulletRatePlan;
            }
        }
        static Bitmap m_BulletRatePlan = null;

        public static Bitmap BulletPrefs
        {
            get
            {
                if (m_BulletPrefs == null)
                {
                    m_BulletPrefs = Resources.BulletPrefs;
                }
                return m_BulletPrefs;
            }
        }
        static Bitmap m_BulletPrefs = null;

        public static Bitmap BulletSetup
        {
            get
            {
                if (m_BulletSetup == null)
                {
                    m_BulletSetup = Resources.BulletSetup;
                }
                return m_BulletSetup;
            }
        }
        static Bitmap m_BulletSetup = null;

        public static Bitmap NormalVoiceOut_big
        {
            get
            {
                if (m_NormalVoiceOut_big == null)
                {
                    m_NormalVoiceOut_big = Resources.NormalVoiceOut_big;
                }
                return m_NormalVoiceOut_big;
            }
        }
        static Bitmap m_NormalVoiceOut_big = null;

        public static Bitmap NormalVoiceIn_big
        {
            get
            {
                if (m_NormalVoiceIn_big == null)
                {
                    m_NormalVoiceIn_big = Resources.NormalVoiceIn_big;
                }
                return m_NormalVoiceIn_big;
            }
        }
        static Bitmap m_NormalVoiceIn_big = null;

        public static Bitmap MissedVoiceOut_big
        {
            get
            {
                if (m_MissedVoiceOut_big == null)
                {
                    m_MissedVoiceOut_big = Resources.MissedVoiceOut_big;
                }
                return m_MissedVoiceOut_big;
            }
        }
        static Bitmap m_MissedVoiceOut_big = null;

        public static Bitmap MissedVoiceIn_big
        {
            get
            {
                if (m_MissedVoiceIn_big == null)
                {
                    m_MissedVoiceIn_big = Resources.MissedVoiceIn_big;
                }
                return m_MissedVoiceIn_big;
            }
        }
        static Bitmap m_MissedVoiceIn_big = null;

        public static Bitmap SmsOut_big
        {
            get
            {
                if (m_SmsOut_big == null)
                {
                    m_SmsOut_big = Resources.SmsOut_big;
                }
                return m_SmsOut_big;
            }
        }
        static Bitmap m_SmsOut_big = null;

        public static Bitmap SmsIn_big
        {
            get
            {
                if (m_SmsIn_big == null)
                {
                    m_SmsIn_big = Resources.SmsIn_big;
                }
                return m_SmsIn_big;
            }
        }
        static Bitmap m_SmsIn_big = null;

        public static Bitmap DataInOut_big
        {
            get
            {
                if (m_DataInOut_big == null)
                {
                    m_DataInOut_big = Resources.DataInOut_big;
                }
                return m_DataInOut_big;
            }
        }
        static Bitmap m_DataInOut_big = null;

        public static Bitmap NormalVoiceOut_small
        {
            get
            {
                if (m_NormalVoiceOut_small == null)
                {
                    // The _small properties read resources whose names end in _mini; property and
                    // resource names differ, so searching by one name will not find the other.
                    m_NormalVoiceOut_small = Resources.NormalVoiceOut_mini;
                }
                return m_NormalVoiceOut_small;
            }
        }
        static Bitmap m_NormalVoiceOut_small = null;

        public static Bitmap NormalVoiceIn_small
        {
            get
            {
                if (m_NormalVoiceIn_small == null)
                {
                    m_NormalVoiceIn_small = Resources.NormalVoiceIn_mini;
                }
                return m_NormalVoiceIn_small;
            }
        }
        static Bitmap m_NormalVoiceIn_small = null;

        public static Bitmap MissedVoiceOut_small
        {
            get
            {
                if (m_MissedVoiceOut_small == null)
                {
                    m_MissedVoiceOut_small = Resources.MissedVoiceOut_mini;
                }
                return m_MissedVoiceOut_small;
            }
        }
        static Bitmap m_MissedVoiceOut_small = null;

        public static Bitmap MissedVoiceIn_small
        {
            get
            {
                if (m_MissedVoiceIn_small == null)
                {
                    m_MissedVoiceIn_small = Resources.MissedVoiceIn_mini;
                }
                return m_MissedVoiceIn_small;
            }
        }
        static Bitmap m_MissedVoiceIn_small = null;

        public static Bitmap SmsOut_small
        {
            get
            {
                if (m_SmsOut_small == null)
                {
                    m_SmsOut_small = Resources.SmsOut_mini;
                }
                return m_SmsOut_small;
            }
        }
        static Bitmap m_SmsOut_small = null;

        public static Bitmap SmsIn_small
        {
            get
            {
                if (m_SmsIn_small == null)
                {
                    m_SmsIn_small = Resources.SmsIn_mini;
                }
                return m_SmsIn_small;
            }
        }
        static Bitmap m_SmsIn_small = null;

        public static Bitmap DataInOut_small
        {
            get
            {
                if (m_DataInOut_small == null)
                {
                    m_DataInOut_small = Resources.DataInOut_mini;
                }
                return m_DataInOut_small;
            }
        }
        static Bitmap m_DataInOut_small = null;

        public static Bitmap SortArrowUp
        {
            get
            {
                if (m_SortArrowUp == null)
                {
                    m_SortArrowUp = Resources.SortArrowUp;
                }
                return m_SortArrowUp;
            }
        }
        static Bitmap m_SortArrowUp = null;

        public static Bitmap SortArrowDown
        {
            get
            {
                if (m_SortArrowDown == null)
                {
                    m_SortArrowDown = Resources.SortArrowDown;
                }
                return m_SortArrowDown;
            }
        }
        static Bitmap m_SortArrowDown = null;

        public static Bitmap UnlimitedArrow
        {
            get
            {
                if (m_UnlimitedArrow == null)
                {
                    m_UnlimitedArrow = Resources.UnlimitedArrow;
                }
                return m_UnlimitedArrow;
            }
        }
        static Bitmap m_UnlimitedArrow = null;

        public static Bitmap BtnSearchAdressbookBmpUp
        {
            get
            {
                if (m_BtnSearchAdressbookBmpUp == null)
                {
                    m_BtnSearchAdressbookBmpUp = Resources.BtnSearchAdressbookBmpUp;
                }
                return m_BtnSearchAdressbookBmpUp;
            }
        }
        static Bitmap m_BtnSearchAdressbookBmpUp = null;

        public static Bitmap BtnSearchAdressbookBmpDown
        {
            get
            {
                if (m_BtnSearchAdressbookBmpDown == null)
                {
                    m_BtnSearchAdressbookBmpDown = Resources.BtnSearchAdressbookBmpDown;
                }
                return m_BtnSearchAdressbookBmpDown;
            }
        }
        static Bitmap m_BtnSearchAdressbookBmpDown = null;

        #endregion

        #region Color Accessors

        /// <summary>
        /// Each color property builds a new Color value on every read; nothing is cached.
        /// </summary>
        public static Color ColorBackground { get { return Color.FromArgb(255, 255, 255); } }

        /// <summary>
        /// Some colors are aliases: ColorFrame returns ColorButtonFrame, and ColorButtonText,
        /// ColorTabNormalText and ColorBarAll return ColorAllTypo. Changing a source value changes
        /// every alias that reads it.
        /// </summary>
        public static Color ColorFrame { get { return ColorButtonFrame; } }

        public static Color ColorHeaderLine { get { return Color.FromArgb(20, 20, 20); } }

        public static Color ColorAllTypo { get { return Color.FromArgb(20, 20, 20); } }

        public static Color ColorRalvatoBlue { get { return Color.FromArgb(31, 124, 255); } }

        public static Color ColorErrorMsg { get { return Color.FromArgb(224, 0, 0); } }

        public static Color ColorButtonText { get { return ColorAllTypo; } }

        public static Color ColorButtonTextDisabled { get { return Color.FromArgb(189, 190, 189); } }

        public static Color ColorButtonFrame { get { return Color.FromArgb(10, 50, 89); } }

        public static Color ColorButtonFillNormal { get { return Color.FromArgb(241, 247, 255); } }

        public static Color ColorButtonFillDown { get { return Color.FromArgb(117, 182, 245); } }

        public static Color ColorButtonFocusedNormal { get { return Color.FromArgb(145, 145, 145); } }

        public static Color ColorButtonFocusedDown { get { return Color.FromArgb(145, 145, 145); } }

        public static Color ColorButtonDisabled { get { return Color.FromArgb(189, 190, 189); } }

        public static Color ColorHyperLinkText { get { return Color.FromArgb(20, 103, 221); } }

        public static Color ColorTabLines { get { return Color.FromArgb(177, 177, 177); } }

        public static Color ColorTabHeaderBack { get { return Color.FromArgb(224, 224, 224); } }

        public static Color ColorTabFirstRow { get { return Color.FromArgb(255, 255, 255); } }

        public static Color ColorTabSecondRow { get { return Color.FromArgb(219, 236, 255); } }

        public static Color ColorTabFirstRowSpecial { get { return Color.FromArgb(255, 200, 200); } }

        public static Color ColorTabSecondRowSpecial { get { return Color.FromArgb(255, 100, 100); } }

        public static Color ColorTabSelectedRow { get { return Color.FromArgb(59, 111, 205); } }

        public static Color ColorTabSelectedText { get { return Color.FromArgb(255, 255, 255); } }

        public static Color ColorTabNormalText { get { return ColorAllTypo; } }

        public static Color ColorBarIn { get { return Color.FromArgb(0, 158, 49); } }

        public static Color ColorBarOut { get { return Color.FromArgb(206, 0, 0); } }

        public static Color ColorBarAll { get { return ColorAllTypo; } }

        public static Color ColorBarData { get { return Color.FromArgb(24, 121, 255); } }

        public static Color ColorDivider { get { return Color.FromArgb(145, 145, 145); } }

        #endregion

        // adds the billing periods from the one of the oldest call-log record to the current one
        public static void addAllPeriodItems(ref ComboBox cbobx, bool newestFirst)
        {
            // oldest starts at now, so an empty call log yields just the current period.
            DateTime now = DateTime.Now;
            DateTime oldest = now;
            TallenorDateTime.TallenorDateTimeType all = new TallenorDateTime.TallenorDateTimeType();
            // all is passed by reference as the date argument of the query below, with year set to
            // -1 and its other fields left at their defaults.
            all.year = -1;
            // Opens the current profile's call log sorted by date ascending over every record
            // type, so the first record read is the oldest. The handle is closed below whether or
            // not a record was found.
            IntPtr hdb = DbConn.tallenor_openSorted_CallLog(AppSettings.CurrentProfileID, DbConn.SORTBY_DATETIME_ASC, (int)LogRecordType.logRecordAll, ref all, false, IntPtr.Zero);
            LogRecord record = new LogRecord();
            // Only one record is read. Math.Min stops a record dated after now from moving the
            // start past the current period.
            if (DbConn.CallRecord(hdb, DbConn.TABLEID_CALLLOG, ref record, DbConn.tallenor_getNextRecord))
                oldest = new DateTime(Math.Min(now.Ticks, DbConn.DateTimeOf(record.all.datetime).Ticks));
            // Runs on both paths, so the database handle is released before the combo box is
            // filled.
            DbConn.tallenor_close(hdb, DbConn.TABLEID_CALLLOG);

            // Periods are collected and sorted here first, so the combo box receives them in one
            // AddRange call.
            System.Collections.ArrayList items = new System.Collections.ArrayList();
            // last is the period containing now and is the inclusive upper bound of the loop.
            TalleNorPeriod last = TalleNorPeriod.ByDate(now);
            // per is changed in place by AddMonths, so each step adds a fresh TalleNorPeriod built
            // from its Year and Month; adding per itself would put one changing object in the list
            // repeatedly. Example: if the oldest record's period lies three AddMonths steps before
            // last, four periods are added.
            for (TalleNorPeriod per = TalleNorPeriod.ByDate(oldest); per.Compare(per, last) <= 0; per.AddMonths(1))
                items.Add(new TalleNorPeriod(per.Year, per.Month));
            // The list is built in ascending order, then sorted with a comparer constructed for
            // DESC when newestFirst is true and for ASC otherwise.
            items.Sort(new TalleNorPeriod(newestFirst ? TalleNorPeriod.SortOrder.DESC : TalleNorPeriod.SortOrder.ASC));
            // AddRange appends without clearing, so calling this twice on the same combo box lists
            // every period twice.
            cbobx.Items.AddRange(items.ToArray());
        }
    }
}
