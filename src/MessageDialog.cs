/*
 * Shows a modal prompt in one of two ways. When the argument is 0, it shows a small custom
 * borderless form with one OK button, centred on the screen. Any other value shows a standard
 * message box with OK and Cancel. The custom form gets its native window handle through mouse
 * capture and rewrites the window styles with SetWindowLong. It also hides the main form's control
 * box while it is open and restores it when closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace tallenor
{
   public class MessageDialog
      {
      private MessageDialog() {}
      
      /// <summary>
      /// The default result is Cancel. The standard message box returns whichever button was
      /// pressed.
      /// </summary>
      public static DialogResult Show(int what)
         {
         DialogResult ret = DialogResult.Cancel;
      
         if (what == 0)
            {
            // The dialog blocks until it closes and is disposed right after ShowDialog returns, so
            // its native window is released on each call.
            DialogForm dialog = new DialogForm();
            dialog.Size = new Size(160,120);
            ret = dialog.ShowDialog();
            dialog.Dispose();
            }
         else
            {
            ret = MessageBox.Show("Text Text Text Text Text Text Text Text ","Caption",MessageBoxButtons.OKCancel,MessageBoxIcon.Hand,MessageBoxDefaultButton.Button1);
            }
         return ret;
         }
      
      /// <summary>
      /// This is a borderless form whose native window styles are replaced after construction, so
      /// that it shows as a topmost tool window with a caption.
      /// </summary>
      private class DialogForm : Form
         {
         /// <summary>
         /// These are Win32 window-style, extended-style and SetWindowLong index values used with
         /// the coredll calls below.
         /// </summary>
         protected const Int32 SW_SHOW				= 5;
         protected const Int32 GWL_WNDPROC		=-4;
         protected const Int32 GWL_STYLE			=-16;
         protected const Int32 GWL_EXSTYLE		=-20;
         protected const Int32 GWL_USERDATA		=-21;
         protected const Int32 GWL_ID				=-12;
         protected const UInt32  WS_CHILD				= 0x40000000U;
         protected const UInt32 WS_VISIBLE			= 0x10000000U;
         protected const UInt32 WS_DISABLED			= 0x08000000U;
         protected const UInt32 WS_CAPTION			= 0x00C00000U;
         protected const UInt32 WS_BORDER				= 0x00800000U;
         protected const UInt32 WS_OVERLAPPED		= 0x00C00000U;
         protected const UInt32 WS_DLGFRAME			= 0x00400000U;
         protected const UInt32 WS_VSCROLL			= 0x00200000U;
         protected const UInt32 WS_HSCROLL			= 0x00100000U;
         protected const UInt32 WS_SYSMENU			= 0x00080000U;
         protected const UInt32 WS_THICKFRAME		= 0x00040000U;
         protected const UInt32 WS_MAXIMIZEBOX		= 0x00020000U;
         protected const UInt32 WS_MINIMIZEBOX		= 0x00010000U;
         protected const UInt32 WS_SIZEBOX			= 0x00040000U;
         protected const UInt32 WS_POPUP				= 0x80000000U;
         protected const UInt32 WS_CLIPSIBLINGS		= 0x04000000U;
         protected const UInt32 WS_CLIPCHILDREN		= 0x02000000U;
         protected const UInt32 DS_LOCALEDIT			= 32;			
         protected const UInt32 DS_SETFONT			= 64;
         protected const UInt32 DS_MODALFRAME			= 128;	
         protected const UInt32 DS_SETFOREGROUND		= 512;	
         protected const UInt32 WS_EX_DLGMODALFRAME		= 0x00000001U;
         protected const UInt32 WS_EX_TOPMOST			= 0x00000008U;
         protected const UInt32 WS_EX_TOOLWINDOW		= 0x00000080U;
         protected const UInt32 WS_EX_WINDOWEDGE		= 0x00000100U;
         protected const UInt32 WS_EX_CLIENTEDGE		= 0x00000200U;				
         protected const UInt32 WS_EX_CONTEXTHELP		= 0x00000400U;		
         protected const UInt32 WS_EX_RIGHT				= 0x00001000U;		
         protected const UInt32 WS_EX_RTLREADING			= 0x00002000U;		
         protected const UInt32 WS_EX_LEFTSCROLLBAR		= 0x00004000U;	
         protected const UInt32 WS_EX_STATICEDGE			= 0x00020000U;		
         protected const UInt32 WS_EX_NOINHERITLAYOUT	= 0x00100000U;	// Disable inheritence of mirroring by children					
         protected const UInt32 WS_EX_LAYOUTRTL			= 0x00400000U;	// Right to left mirroring
         protected const UInt32 WS_EX_OVERLAPPEDWINDOW	= (WS_EX_WINDOWEDGE | WS_EX_CLIENTEDGE);																																		 
         protected const UInt32 WS_EX_CAPTIONOKBTN		= 0x80000000U;
         protected const UInt32 WS_EX_NODRAG				= 0x40000000U;
         protected const UInt32 WS_EX_ABOVESTARTUP		= 0x20000000U;
         protected const UInt32 WS_EX_INK				= 0x10000000U;
         protected const UInt32 WS_EX_NOANIMATION		= 0x04000000U;

         /// <summary>
         /// Hwnd is filled in by the constructor. OldHwndParent is checked in Dispose to decide
         /// whether to re-parent the window.
         /// </summary>
         protected IntPtr Hwnd = IntPtr.Zero;
         protected IntPtr HwndParent = IntPtr.Zero;
         protected IntPtr OldHwndParent = IntPtr.Zero;
         protected bool ParentControlbox = false;
         
         [DllImport("coredll.dll")]
         protected static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint); 
         
         [DllImport("coredll.dll")]
         protected static extern uint SetWindowLong(IntPtr hWnd, int nIndex, uint newValue);
                  
         [DllImport("coredll.dll")]
         protected static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
         
         [DllImport("coredll.dll")]
         protected static extern bool ShowWindow(IntPtr hWnd, Int32 nCmdShow);
         
         [DllImport("coredll.dll")]
         protected static extern Int32 DestroyWindow(IntPtr hwnd); 

         [DllImport("coredll.dll", SetLastError=true)]
         protected static extern IntPtr GetCapture();

         [DllImport("coredll.dll", SetLastError=true)]
         protected static extern IntPtr SetCapture(IntPtr hWnd);

         /// <summary>
         /// The window handle is obtained by giving the control mouse capture and then asking
         /// GetCapture which window holds it. Whichever window held capture beforehand gets it back
         /// afterwards.
         /// </summary>
         private IntPtr GetControlHandle(Control frm)
            {
            IntPtr hwnd;
            IntPtr hwndCapture = GetCapture();
            frm.Capture = true;
            hwnd = GetCapture();
            frm.Capture = false;
            if (hwndCapture != IntPtr.Zero)
               SetCapture(hwndCapture);
            return hwnd;
            }

         private int lastScreenWidth = 0;
         private int lastScreenHeight = 0;

         private TalleNorButton btnOK;

         /// <summary>
         /// The controls must exist before the handle is read, so InitializeComponent runs first.
         /// The style is then replaced with child, visible and caption, and the extended style with
         /// topmost and tool window.
         /// </summary>
         public DialogForm()
            {
            InitializeComponent();
            
            Hwnd = GetControlHandle(this);
            SetWindowLong(Hwnd, (GWL_STYLE) , (WS_CHILD) | (WS_VISIBLE) | (WS_CAPTION)); 
            SetWindowLong(Hwnd, (GWL_EXSTYLE) , (WS_EX_TOPMOST) | (WS_EX_TOOLWINDOW)); 

            // The main form's control box is hidden while the dialog is open. Its previous state
            // is saved so CloseMe can restore it.
            if (AppSettings.MainForm != null) 
               { 
               ParentControlbox = AppSettings.MainForm.ControlBox; 
               AppSettings.MainForm.ControlBox = false; 
               }

            this.BringToFront();
            }
         

         /// <summary>
         /// The window is re-parented only when an old parent handle was recorded. After that, the
         /// base class disposes the form.
         /// </summary>
         protected override void Dispose(bool disposing)
            {
            if (OldHwndParent != IntPtr.Zero)
               SetParent(Hwnd,OldHwndParent);
            base.Dispose(disposing);
            }
      
         /// <summary>
         /// The main form's control box is restored before closing, because the result is read
         /// after ShowDialog returns.
         /// </summary>
         private void CloseMe()
            {
            if (AppSettings.MainForm != null)
               AppSettings.MainForm.ControlBox = ParentControlbox;
            this.Close();
            }
      
         /// <summary>
         /// The OK button is placed at (10,10) and the form is centred on the primary screen. For
         /// example, on a 240x320 screen a 160x120 form is placed at (40,100).
         /// </summary>
         private void InitializeComponent()
            {
            btnOK = new TalleNorButton();
            btnOK.BtnState = false;
            btnOK.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            btnOK.Location = new Point(10, 10);
            btnOK.Size = new Size(60, 22);
            btnOK.Text = "OK";
            btnOK.Toogle = false;
            btnOK.ToogleAndHold = false;
            btnOK.Click += new EventHandler(btnOK_Click);

            this.Controls.Add(btnOK);
            this.ClientSize = new Size(160, 120);
            this.ControlBox = false;
            this.MinimizeBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Text = "dialogtest";
            this.Size = new Size(160, 120);
            Rectangle S = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            this.Location = new Point((S.Width - this.Width) / 2, (S.Height - this.Height) / 2);
            }

         /// <summary>
         /// The form is re-centred only when the primary screen size changes, for example after
         /// rotation. It is then brought to the front again so it stays above other windows.
         /// </summary>
         private void doResize()
            {
            Rectangle S = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            if (S.Width != lastScreenWidth || S.Height != lastScreenHeight)
               {
               this.Size = new Size(160, 120);
               this.Location = new Point((S.Width - this.Width) / 2, (S.Height - this.Height) / 2);
               this.BringToFront();
               lastScreenWidth = S.Width;
               lastScreenHeight = S.Height;
               }
            }
         
         /// <summary>
         /// The screen size is checked on every paint, because that is the only place this form
         /// reacts to a change in screen size.
         /// </summary>
         protected override void OnPaint(PaintEventArgs e)
            {
            doResize();
            base.OnPaint(e) ;
            }
         
         /// <summary>
         /// OK goes through CloseMe so that the main form's control box is restored before the
         /// dialog closes.
         /// </summary>
         private void btnOK_Click(object sender, EventArgs e)
            {
            this.CloseMe();
            }
         }
      }

}
