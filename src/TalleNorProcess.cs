/*
 * Starts a program through either ShellExecuteEx or CreateProcess from coredll.dll and reports
 * only whether the start succeeded. Execute picks the route and builds the native arguments. It
 * closes the returned process and thread handles at once, so the started program runs on without
 * being tracked or waited for.
 */
using System;
using System.Runtime.InteropServices;

namespace tallenor
{
	public class TalleNorProcess
	{
		#region const
		
		const Int32 SHOW_NORMAL = 1;

		const UInt32 SEE_MASK_NOCLOSEPROCESS  = 0x00000040;
		const UInt32 SEE_MASK_FLAG_NO_UI      = 0x00000400;


		#endregion

		#region Process
	
		/// <summary>
		/// Filled by CreateProcess with the new process and thread handles and ids.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private sealed class ProcessInfo
		{
			public IntPtr hProcess     = IntPtr.Zero; 
			public IntPtr hThread      = IntPtr.Zero; 
			public Int32  dwProcessID  = 0; 
			public Int32  dwThreadID   = 0; 
		}
	
		[DllImport("coredll.dll", EntryPoint="CreateProcess", SetLastError=true)]
		private static extern Boolean CreateProcess
		(
			String pszImageName, 
			String pszCmdLine, 
			IntPtr psaProcess, 
			IntPtr psaThread, 
			Int32  fInheritHandles,
			Int32  fdwCreate,
			IntPtr pvEnvironment,
			IntPtr pszCurDir,
			IntPtr psiStartInfo,
			ProcessInfo pi
		);

		[DllImport("coredll.dll", EntryPoint="CloseHandle", SetLastError=true)]
		private static extern Boolean CloseHandle(IntPtr hObject);

		#endregion

		#region ShellExecute
		
		/// <summary>
		/// Laid out field by field to match the native SHELLEXECUTEINFO. cbSize 0x3c is 60 bytes:
		/// 15 fields at 4 bytes each with 32-bit pointers. NOCLOSEPROCESS asks for hProcess to be
		/// returned, and FLAG_NO_UI suppresses error dialogs.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private sealed class ShellExecuteInfo
		{
			public UInt32 cbSize        = 0x3c; 
			public UInt32 fMask         = SEE_MASK_NOCLOSEPROCESS | SEE_MASK_FLAG_NO_UI;
			public IntPtr hwnd          = IntPtr.Zero;
			public IntPtr lpVerb        = IntPtr.Zero; 
			public IntPtr lpFile        = IntPtr.Zero; 
			public IntPtr lpParameters  = IntPtr.Zero; 
			public IntPtr lpDirectory   = IntPtr.Zero; 
			public Int32  nShow         = 0; 
			public IntPtr hInstApp      = IntPtr.Zero; 
			public IntPtr lpIDList      = IntPtr.Zero; 
			public IntPtr lpClass       = IntPtr.Zero; 
			public IntPtr hkeyClass     = IntPtr.Zero; 
			public UInt32 dwHotKey      = 0; 
			public IntPtr hIcon         = IntPtr.Zero; 
			public IntPtr hProcess      = IntPtr.Zero;

		}
		
		[DllImport("coredll.dll", EntryPoint="ShellExecuteEx", SetLastError=true)]
		private static extern Boolean ShellExecuteEx(ShellExecuteInfo ex);
		
		#endregion

		#region Execute

		public static Boolean Execute
		(
			String pszFileName,
			String pszCmdLine,
			Boolean UseShellExecute
		)
		{
			Boolean blRet = false;	
            // A null or empty file name returns false without calling either API.
            if ( (pszFileName != null) && (pszFileName != "") )
            {
                // Quoting keeps a path with spaces as one file name for the shell; CreateProcess
                // gets the name unquoted.
                if (UseShellExecute == true)
                    pszFileName = "\"" + pszFileName + "\"";

				if (pszCmdLine == null)
					pszCmdLine = "";

				if (UseShellExecute == true)
				{
					ShellExecuteInfo exInfo = new ShellExecuteInfo();
					exInfo.nShow = SHOW_NORMAL;

					// The string fields are raw pointers, so each string is copied into a
					// null-terminated char array pinned in place, keeping its address valid until
					// ShellExecuteEx returns. Each pin is released after the call.
					GCHandle gch_lpFile = GCHandle.Alloc((pszFileName+'\0').ToCharArray(), GCHandleType.Pinned);
					exInfo.lpFile = gch_lpFile.AddrOfPinnedObject();
					
					GCHandle gch_lpParameters = new GCHandle();
					if (pszCmdLine != null)
					{
						gch_lpParameters = GCHandle.Alloc((pszCmdLine+'\0').ToCharArray(), GCHandleType.Pinned);
						exInfo.lpParameters = gch_lpParameters.AddrOfPinnedObject();
					}

					GCHandle gch_lpVerb = new GCHandle();
					gch_lpVerb = GCHandle.Alloc(("Open"+'\0').ToCharArray(), GCHandleType.Pinned);
					exInfo.lpVerb = gch_lpVerb.AddrOfPinnedObject();

					// Returns false on failure, with the error code recorded through SetLastError.
					// The process handle is closed at once because nothing keeps it.
					blRet = ShellExecuteEx(exInfo);
					if (exInfo.hProcess != IntPtr.Zero) CloseHandle(exInfo.hProcess);

					if (gch_lpFile.IsAllocated) gch_lpFile.Free();
					if (gch_lpParameters.IsAllocated) gch_lpParameters.Free();
					if (gch_lpVerb.IsAllocated) gch_lpVerb.Free();
				}
				else
				{
					// Creation flags, environment, directory and startup info are all zero or
					// null, and handles are not inherited. Both returned handles are closed right
					// after the call.
					ProcessInfo pInfo = new ProcessInfo();
					// Now Execute

					blRet = CreateProcess
					(
						pszFileName,
						pszCmdLine,
						IntPtr.Zero,
						IntPtr.Zero,
						0, //false,
						0,
						IntPtr.Zero,
						IntPtr.Zero,
						IntPtr.Zero,
						pInfo
					);
					if (pInfo.hProcess != IntPtr.Zero) CloseHandle(pInfo.hProcess);
					if (pInfo.hThread != IntPtr.Zero) CloseHandle(pInfo.hThread);
				}
            }

			return blRet;
		}

		#endregion
	}
}
