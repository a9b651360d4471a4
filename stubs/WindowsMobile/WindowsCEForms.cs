// Stand-in for Microsoft.WindowsCE.Forms (.NET Compact Framework): a message window with a handle of its own
// (nothing on this machine sends it messages) and the soft input panel, which is never shown here.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public struct Message
    {
        public IntPtr HWnd { get; set; }
        public int Msg { get; set; }
        public IntPtr WParam { get; set; }
        public IntPtr LParam { get; set; }
        public IntPtr Result { get; set; }
    }

    public class MessageWindow : IDisposable
    {
        private static int s_LastHandle = 0x10000;
        private readonly IntPtr m_Hwnd = new IntPtr(Interlocked.Increment(ref s_LastHandle));

        public IntPtr Hwnd
        {
            get { return m_Hwnd; }
        }

        protected virtual void WndProc(ref Message m)
        {
        }

        public void Dispose()
        {
        }
    }

    public class InputPanel : Component
    {
        private bool m_Enabled;

        public event EventHandler EnabledChanged;

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (EnabledChanged != null)
                    EnabledChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>The screen area the panel leaves free: all of it, as the panel never covers it here.</summary>
        public Rectangle VisibleDesktop
        {
            get { return Screen.PrimaryScreen.Bounds; }
        }
    }
}
