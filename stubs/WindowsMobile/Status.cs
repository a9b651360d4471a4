// Stand-in for Microsoft.WindowsMobile.Status (Windows Mobile SDK): RegistryState keeps one value of the
// registry of the coredll stand-in (its registry file) and raises Changed when that value changes;
// SystemState.PhoneOperatorName comes from the phone's device file.
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.WindowsMobile.Status
{
    /// <summary>
    /// This stub has only AnyChange; the Windows Mobile enum also has kinds such as Equal and
    /// Greater.
    /// </summary>
    public enum StatusComparisonType
    {
        AnyChange
    }

    /// <summary>
    /// Carries no data here, unlike the Windows Mobile class, which has NewValue.
    /// </summary>
    public class ChangeEventArgs : EventArgs
    {
    }

    public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

    public class RegistryState : IDisposable
    {
        const uint REG_SZ = 1;
        const uint REG_DWORD = 4;

        [DllImport("coredll.dll")]
        static extern uint RegCreateKeyEx(uint hKey, string lpSubKey, uint Reserved, string lpClass, uint dwOptions,
                                          uint samDesired, uint lpSecurityAttributes, out uint phkResult, out uint lpdwDisposition);
        [DllImport("coredll.dll")]
        static extern uint RegQueryValueEx(uint hKey, string lpValueName, uint lpReserved, out uint dwType, byte[] lpData, ref uint cbData);
        [DllImport("coredll.dll")]
        static extern uint RegSetValueEx(uint hKey, string lpValueName, uint Reserved, uint dwType, byte[] lpData, uint cbData);
        [DllImport("coredll.dll")]
        static extern uint RegCloseKey(uint hKey);

        private readonly uint m_Root;
        private readonly string m_SubKey;
        private readonly string m_ValueName;
        private object m_LastValue;
        private Timer m_Timer;

        public event ChangeEventHandler Changed;

        /// <summary>
        /// Never read in this stub: Changed fires on any change, whatever this is set to.
        /// </summary>
        public StatusComparisonType ComparisonType { get; set; }

        public RegistryState(string key, string valueName, bool watch)
        {
            int split = key.IndexOf('\\');
            string root = split < 0 ? key : key.Substring(0, split);
            m_Root = root == "HKEY_LOCAL_MACHINE" ? 0x80000002u : 0x80000001u;
            m_SubKey = split < 0 ? "" : key.Substring(split + 1);
            m_ValueName = valueName;
            m_LastValue = CurrentValue;
            if (watch)
            {
                // Changes are found by polling every 250 ms rather than by system notification,
                // and the Windows Forms timer ticks only while a message loop runs.
                m_Timer = new Timer();
                m_Timer.Interval = 250;
                m_Timer.Tick += delegate { CheckChanged(); };
                m_Timer.Enabled = true;
            }
        }

        /// <summary>Raises Changed once if the value differs from the one seen last.</summary>
        public void CheckChanged()
        {
            object value = CurrentValue;
            if (!object.Equals(value, m_LastValue))
            {
                m_LastValue = value;
                if (Changed != null)
                    Changed(this, new ChangeEventArgs());
            }
        }

        public object CurrentValue
        {
            get
            {
                uint hKey, disposition, type, size = 0;
                object result = null;
                if (RegCreateKeyEx(m_Root, m_SubKey, 0, "", 0, 0, 0, out hKey, out disposition) != 0)
                    return null;
                if (RegQueryValueEx(hKey, m_ValueName, 0, out type, null, ref size) == 0)
                {
                    byte[] data = new byte[size];
                    RegQueryValueEx(hKey, m_ValueName, 0, out type, data, ref size);
                    if (type == REG_DWORD)
                        result = BitConverter.ToInt32(data, 0);
                    else if (type == REG_SZ)
                        result = Encoding.Unicode.GetString(data).TrimEnd('\0');
                    else
                        result = data;
                }
                RegCloseKey(hKey);
                return result;
            }
            set
            {
                uint hKey, disposition;
                if (RegCreateKeyEx(m_Root, m_SubKey, 0, "", 0, 0, 0, out hKey, out disposition) != 0)
                    return;
                if (value is string)
                {
                    byte[] data = Encoding.Unicode.GetBytes((string)value + "\0");
                    RegSetValueEx(hKey, m_ValueName, 0, REG_SZ, data, (uint)data.Length);
                }
                else
                {
                    byte[] data = BitConverter.GetBytes(Convert.ToInt32(value));
                    RegSetValueEx(hKey, m_ValueName, 0, REG_DWORD, data, (uint)data.Length);
                }
                RegCloseKey(hKey);
            }
        }

        public void Dispose()
        {
            if (m_Timer != null)
                m_Timer.Dispose();
            m_Timer = null;
        }
    }

    public class SystemState
    {
        public static string PhoneOperatorName
        {
            get { return Device.Value("OPERATOR") ?? ""; }
        }
    }
}
