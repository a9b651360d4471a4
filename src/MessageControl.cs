/*
 * Hosts a MessageWindow as a child window inside a Compact Framework control and republishes every
 * message that window receives through the Message event. The constructor finds the control's
 * native handle by mouse capture, reparents the message window under it and shows it. OnResize
 * keeps it filling the control, and Dispose returns it to its former parent before disposing it.
 * The nested MsgWindow keeps a back reference to its owner and forwards each message to OnMessage
 * before default processing, so handlers receive the message by reference and can change it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;


namespace tallenor
{
    public class MessageControl : System.Windows.Forms.Control
    {
        #region Messages

        public delegate void MessageEvent(object sender, ref Microsoft.WindowsCE.Forms.Message msg);
        public event MessageEvent Message;

        /// <summary>
        /// Message numbers for handlers to compare against the message's Msg field; this class
        /// itself does not filter on them.
        /// </summary>
        public const Int32 WM_PAINT = 0xF;
        public const Int32 WM_ERASEBKGND = 0x14;
        public const Int32 WM_NOTIFY = 0x4E;
        public const Int32 WM_SETFOCUS = 0x0007;
        public const Int32 WM_KILLFOCUS = 0x0008;
        public const Int32 WM_LBUTTONDOWN = 0x0201;
        public const Int32 WM_KEYDOWN = 0x0100;
        public const Int32 WM_SYSKEYDOWN = 0x104;

        /// <summary>
        /// Called from MsgWindow.WndProc for every message; with no subscribers the message goes
        /// straight on to default processing.
        /// </summary>
        protected virtual void OnMessage(ref Microsoft.WindowsCE.Forms.Message msg)
        {
            if (Message != null)
                Message(this, ref msg);
        }

        #endregion 

        #region P/Invokes

        protected const int SW_SHOW = 5;
        protected const int GWL_STYLE = -16;
        protected const UInt32 WS_CHILD = 0x40000000;
        protected const UInt32 WS_VISIBLE = 0x10000000;
        protected const UInt32 WS_BORDER = 8388608;

        [DllImport("coredll.dll")]
        protected static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("coredll.dll")]
        protected static extern UInt32 SetWindowLong(IntPtr hWnd, int nIndex, UInt32 newValue);

        [DllImport("coredll.dll")]
        protected static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("coredll.dll")]
        protected static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("coredll.dll")]
        protected static extern Int32 DestroyWindow(IntPtr hwnd);

        [DllImport("coredll.dll", SetLastError = true)]
        protected static extern IntPtr SetFocus(IntPtr hWnd);

        [DllImport("coredll.dll", SetLastError = true)]
        protected static extern IntPtr GetCapture();

        [DllImport("coredll.dll", SetLastError = true)]
        protected static extern IntPtr SetCapture(IntPtr hWnd);

        #endregion

        #region Variables

        /// <summary>
        /// This is the actual Control which shall be i.e. created.
        /// </summary>
        protected IntPtr HwndCtrl = IntPtr.Zero;

        /// <summary>
        /// This is the Message Window for the given messages of the 
        /// generated control.
        /// </summary>
        protected MsgWindow MsgWin = null;

        /// <summary>
        /// This is the old Parent Handle for the created control.
        /// </summary>
        protected IntPtr OldHwndParent = IntPtr.Zero;

        #endregion

        #region Constructor

        /// <summary>
        /// The control's handle must exist before the message window can be reparented under it,
        /// and the child style is set before SetParent so the window becomes a child rather than a
        /// top-level window. SetParent returns the previous parent, which Dispose restores.
        /// </summary>
        public MessageControl()
            : base()
        {
            //Create the control ..
            HwndCtrl = GetControlHandle(this);
            // .. initialize the MessageWindow ..
            MsgWin = new MsgWindow(this);
            // .. set the window styles ..
            SetWindowLong(MsgWin.Hwnd, GWL_STYLE, WS_CHILD | WS_VISIBLE);
            // .. set the parent ..
            OldHwndParent = SetParent(MsgWin.Hwnd, HwndCtrl);
            // .. and finally show the window.
            ShowWindow(MsgWin.Hwnd, SW_SHOW);

        }

        #endregion

        #region Cleanup

        /// <summary>
        /// Moves the message window back to its former parent before disposing it and then the
        /// control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SetParent(MsgWin.Hwnd, OldHwndParent);
            MsgWin.Dispose();

            base.Dispose(disposing);
        }

        #endregion


        #region Public Functions

        /// <summary>
        /// Returns the handle of the inner message window, not of the control itself, or zero when
        /// there is none.
        /// </summary>
        public IntPtr Hwnd
        {
            get
            {
                if (MsgWin != null)
                    return MsgWin.Hwnd;
                else
                    return IntPtr.Zero;
            }
        }

        #endregion

        #region MessageWindow

        /// <summary>
        /// This class listens for the specific Messages coming from the control.
        /// </summary>
        public class MsgWindow : Microsoft.WindowsCE.Forms.MessageWindow
        {
            #region Variables
            /// <summary>
            /// The control which is created.
            /// </summary>
            private MessageControl msgCtrl;
            #endregion

            #region Constructor
            public MsgWindow(MessageControl msgCtrl)
                : base()
            {
                this.msgCtrl = msgCtrl;

            }
            #endregion

            #region Overrides
            protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
            {
                // pass the message to the method ..
                msgCtrl.OnMessage(ref msg);
                // .. and then call the parent
                base.WndProc(ref msg);
            }
            #endregion
        }
        #endregion
        #region overrides

        private int lastWidth = 0;
        private int lastHeight = 0;
        /// <summary>
        /// Stretches the message window over the whole control, but only when the size really
        /// changed, using lastWidth and lastHeight as the last applied size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (lastWidth != this.Width || lastHeight != this.Height)
            {
                if (MsgWin != null)
                {
                    MoveWindow(MsgWin.Hwnd, 0, 0, this.Width, this.Height, true);
                    lastWidth = this.Width;
                    lastHeight = this.Height;
                }
            }
            base.OnResize(e);
        }
        #endregion

        #region Static Member Functions

        /// <summary>
        /// Obtains the native window by briefly capturing the mouse on the control, since
        /// GetCapture then returns that window. Capture is released and handed back to whichever
        /// window held it before.
        /// </summary>
        public static IntPtr GetControlHandle(System.Windows.Forms.Control ctl)
        {
            //Call GetCapture
            IntPtr hwndCapture = GetCapture();
            //Capture the mouse on the control to obtain its handle
            ctl.Capture = true;
            IntPtr hwnd = GetCapture();
            ctl.Capture = false;

            SetCapture(hwndCapture);

            return hwnd;
        }

        #endregion
    }
}
