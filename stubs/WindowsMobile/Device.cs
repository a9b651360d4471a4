// Stand-in helper: reads "KEY=value" lines of the phone's device file (stubs/device/device.txt, copied beside
// CymeLin.exe) for the Windows Mobile SDK stand-ins.
using System;
using System.IO;

namespace Microsoft.WindowsMobile
{
    internal static class Device
    {
        internal static string Value(string key)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "device.txt");
            if (File.Exists(file))
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    if (line.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                        return line.Substring(key.Length + 1).Trim();
                }
            }
            return null;
        }
    }
}
