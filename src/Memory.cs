namespace tallenor
{
    using System;
    using System.Runtime.InteropServices;

    // Strings handed to the native library: UTF-16, on the unmanaged heap until freed.
    public class Memory
    {
        /// <summary>
        /// The caller owns the result and must free it with StringFree.
        /// </summary>
        public static IntPtr StringAlloc(string s)
        {
            return Marshal.StringToHGlobalUni(s);
        }

        /// <summary>
        /// Only for pointers from StringAlloc, each freed exactly once.
        /// </summary>
        public static void StringFree(IntPtr p)
        {
            Marshal.FreeHGlobal(p);
        }
    }
}
