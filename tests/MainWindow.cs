using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace tallenor.Tests
{
    // Test helper: the program's main window as its start opens it, on a fresh database and registry (FreshDatabase).
    // Every step runs on one thread (Ui), as WinForms under Mono wants its forms created and used on one thread.
    // PhoneLog adds to the phone's log (device.txt); the test's end gives the phone its log back.
    public abstract class MainWindow : FreshDatabase, IDisposable
    {
        protected static readonly string Device = Path.Combine(AppSettings.FileLocation, "device.txt");
        /// <summary>
        /// The log as found at construction. Dispose writes it back, so lines from PhoneLog never
        /// reach the next test.
        /// </summary>
        readonly string m_Device = File.ReadAllText(Device);

        public virtual void Dispose()
        {
            File.WriteAllText(Device, m_Device);
        }

        // adds lines to the phone's log; {0} is this month (yyyy-MM)
        protected static void PhoneLog(params string[] lines)
        {
            // Lines are joined with "\n" and end with one. Because string.Format runs over them,
            // any literal brace in a line must be doubled.
            File.AppendAllText(Device, string.Format(string.Join("\n", lines) + "\n", DateTime.Now.ToString("yyyy-MM")));
        }

        static readonly BlockingCollection<Action> s_Steps = new BlockingCollection<Action>();

        static MainWindow()
        {
            // A single background thread for all tests drains the queue for the life of the
            // process. Being a background thread, it does not keep the process alive.
            Thread ui = new Thread(delegate () { foreach (Action step in s_Steps.GetConsumingEnumerable()) step(); });
            ui.IsBackground = true;
            ui.Start();
        }

        protected static void Ui(Action step)
        {
            ExceptionDispatchInfo error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // done is set even when the step throws, so the caller never waits forever. The
                // error is rethrown on the caller with its original stack.
                s_Steps.Add(delegate { try { step(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); } done.Set(); });
                done.WaitOne();
            }
            if (error != null)
                error.Throw();
        }

        static FrmTalleNorMain s_Window;

        // the start of FrmTalleNorMain.Main after the installation check (a first start: the registry is fresh);
        // the window of the test before ends, its registry watchers stopped with it
        protected static FrmTalleNorMain Start()
        {
            // The old window is disposed before InitFirstStart, so its registry watchers see
            // nothing of the new registry.
            if (s_Window != null)
                s_Window.Dispose();
            AppSettings.InitFirstStart();
            s_Window = new FrmTalleNorMain();
            s_Window.Refresh();
            return s_Window;
        }

        // the controls of type T inside parent, in the order they were added
        protected static List<T> Find<T>(Control parent) where T : Control
        {
            List<T> found = new List<T>();
            // Depth first, so a parent comes before its children.
            foreach (Control c in parent.Controls)
            {
                if (c is T)
                    found.Add((T)c);
                found.AddRange(Find<T>(c));
            }
            return found;
        }

        // a key pressed while the window has the focus
        protected static void Key(Form window, Keys key)
        {
            Message m = Message.Create(window.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)key, IntPtr.Zero);
            // PreProcessMessage runs the form's key handling without a message loop.
            window.PreProcessMessage(ref m);
        }

        [DllImport("libc")] static extern int pipe(int[] fds);
        [DllImport("libc")] static extern int dup(int fd);
        [DllImport("libc")] static extern int dup2(int fd, int fd2);
        [DllImport("libc")] static extern int close(int fd);
        [DllImport("libc")] static extern int read(int fd, byte[] buffer, IntPtr count);

        // what the programs the step starts (the stand-ins beside CymeLin.exe) print on the standard output
        protected static string Printed(Action step)
        {
            int[] fds = new int[2];
            // fds[0] is the read end and fds[1] the write end. Programs started during the step
            // inherit fd 1 and so write into the pipe.
            pipe(fds);
            int stdout = dup(1);
            dup2(fds[1], 1);
            try
            {
                Ui(step);
            }
            finally
            {
                // Restored in finally, so output goes back to the real stdout even when the step
                // throws.
                dup2(stdout, 1);
                close(stdout);
                // The write end is closed before reading. read returns 0 only once every holder of
                // the write end, started programs included, has closed it.
                close(fds[1]);
            }
            MemoryStream printed = new MemoryStream();
            byte[] buffer = new byte[4096];
            for (int n; (n = read(fds[0], buffer, (IntPtr)buffer.Length)) > 0; )
                printed.Write(buffer, 0, n);
            close(fds[0]);
            return Encoding.UTF8.GetString(printed.ToArray());
        }
    }
}
