/*
 * Hosts the SomaLibrary.dll banner inside a control that receives window messages. StartLauncher
 * checks the installed library version against the required 1.3.0, opens a context handle, binds
 * the banner area to this control's window and shows the full-screen view. ChangeBanner redraws
 * the banner, OnMessage passes window messages to the library, and StopLauncher, also called from
 * Dispose, closes the context. Failures go through ShowError, which may warn the user and close
 * the main form.
 */
namespace tallenor
{
	using System;
	using System.Windows.Forms;
	using System.Text;
	using System.Runtime.InteropServices;
	using Microsoft.WindowsCE.Forms;

	public class TalleNorSomaLauncherWindow : MessageControl
	{
		private const int MAX_PATH = 260;
		private const int CSIDL_WINDOWS = 36;
		private const int CSIDL_PROGRAM_FILES = 38;
		private const uint ApplicationID = 2;
		private const uint AdSpaceID = 4;
		private const uint AdSpaceID_EventTracker = 5;

		[StructLayout(LayoutKind.Sequential)]
		public struct SomaLauncherVersion     
		{            
			public int nFVer;            
			public int nMVer;            
			public int nLVer;       
		}

		[StructLayout (LayoutKind.Sequential)]
		public struct SomaVersion
		{
			public int CurrentVersion_nFVer;
			public int CurrentVersion_nMVer;
			public int CurrentVersion_nLVer;
			public int MinorVersion_nFVer;
			public int MinorVersion_nMVer;
			public int MinorVersion_nLVer;
		}

		[System.Runtime.InteropServices.DllImport("Coredll.dll", SetLastError = true)]
		private static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, StringBuilder lpszPath, int nFolder, bool fCreate);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint GetVersion (IntPtr pVersion, IntPtr pVersionMin);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint SomaOpen (out IntPtr AdContextHandle, uint ApplicationID, IntPtr pSomaVersion, byte[] Filename, uint[] AdSpaceIDs, uint countAdSpaceIDs);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint SomaClose (IntPtr AdContextHandle);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint UnregisterApplication (IntPtr AdContextHandle, uint AppID);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint SetBannerArea (IntPtr AdContextHandle, IntPtr hWnd, uint AdSpaceID);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint DrawBanner (IntPtr AdContextHandle, bool bRefreshBanner);

		[System.Runtime.InteropServices.DllImport ("SomaLibrary.dll", SetLastError=true)]
		private static extern uint ShowFullScreen (IntPtr AdContextHandle);

		[System.Runtime.InteropServices.DllImport("SomaLibrary.dll", SetLastError=true)]
		private static extern bool ProcessSystemMessage (IntPtr AdContextHandle, IntPtr hWnd, ushort uMsg, ushort wParam, int lParam, ref int plResult);

		private byte[] FileName = new byte[] {0x5C,0x00,0x00};
		private TalleNorSomaLauncherWindow.SomaLauncherVersion m_RequiredVersion = new TalleNorSomaLauncherWindow.SomaLauncherVersion();
		public TalleNorSomaLauncherWindow.SomaLauncherVersion RequiredVersion 
		{
			get
			{
				return m_RequiredVersion;
			}
		}

		/// <summary>
		/// Copies the required version into both the CurrentVersion and MinorVersion fields of the
		/// struct given to SomaOpen.
		/// </summary>
		private void SetVersion(out TalleNorSomaLauncherWindow.SomaVersion ver)
		{
			ver.CurrentVersion_nFVer = m_RequiredVersion.nFVer;
			ver.CurrentVersion_nMVer = m_RequiredVersion.nMVer;
			ver.CurrentVersion_nLVer = m_RequiredVersion.nLVer;
			ver.MinorVersion_nFVer = m_RequiredVersion.nFVer;
			ver.MinorVersion_nMVer = m_RequiredVersion.nMVer;
			ver.MinorVersion_nLVer = m_RequiredVersion.nLVer;
		}

		private IntPtr LauncherHwnd = IntPtr.Zero;
		private IntPtr ContextHandle = IntPtr.Zero;
		/// <summary>
		/// -1 means no error; IsError reports true for any value of 0 or more.
		/// </summary>
		private int m_ErrorNumber = -1;
		private uint m_ErrorCode = 0;

		/// <summary>
		/// Each character of AppPath becomes one byte holding its low 8 bits. The two extra bytes
		/// stay zero and end the name passed to SomaOpen.
		/// </summary>
		public TalleNorSomaLauncherWindow(string AppPath) 
		{
			char [] cs = AppPath.ToCharArray();

			FileName = new byte[cs.Length+2];
			for(int i = 0; i < cs.Length; i++)
			{
				FileName[i] = (byte) cs[i];
			}
		
			m_RequiredVersion.nFVer = 1;
			m_RequiredVersion.nMVer = 3;
			m_RequiredVersion.nLVer = 0;
		}

		protected override void Dispose(bool disposing) 
		{
			StopLauncher();
			base.Dispose(disposing);
		}

		private void ResetError()
		{
			m_ErrorNumber = -1;
			m_ErrorCode = 0;
		}

		public int ErrorNumber
		{
			get
			{
				return m_ErrorNumber;
			}
		}

		public uint ErrorCode
		{
			get
			{
				return m_ErrorCode;
			}
		}

		public bool IsError
		{
			get
			{
				bool error = false;
				if(m_ErrorNumber >= 0)
				{
					error = true;
				}
				return error;
			}
		}

		private void ShowError(int ErrNr)
		{
			ShowError(ErrNr, 0);
		}

		/// <summary>
		/// Numbers 1 to 4 come from StartLauncher's own checks, while 0 carries a library return
		/// code in ErrCode. Nothing is shown on first start or when ShowSomaLauncherError is off,
		/// and then the error stays visible through IsError.
		/// </summary>
		public void ShowError(int ErrNr, uint ErrCode)
		{
			m_ErrorNumber = ErrNr;
			m_ErrorCode = ErrCode;
			if(!AppSettings.CheckFirstStart() && AppSettings.ShowSomaLauncherError)
			{
				string caption = AppSettings.ApplicationName;
				string text = "";
				switch(ErrNr)
				{
					case 1: text = string.Format(ResourcesUI.GetResourceString("SomaLauncher.msgIncompatibleText"), 
											m_RequiredVersion.nFVer, m_RequiredVersion.nMVer, m_RequiredVersion.nLVer);
						break;
					case 2:
						text = ResourcesUI.GetResourceString("SomaLauncher.msgOutOfDateText");
						break;
					case 3:
						text = ResourcesUI.GetResourceString("SomaLauncher.msgInstCorruptText");
						break;
					case 4:
						text = ResourcesUI.GetResourceString("SomaLauncher.msgLibraryMissing");
						break;
					default:
						// Codes 1002–1017 and 13001–13008, except 1010, 1011, 13002 and 13008, get
						// the corrupted-installation text. So 1005 gets that text, while 1010
						// shows "SOMA Error 1010".
						bool symbianError = false;
						if((ErrCode >= 1002 && ErrCode <= 1017) ||
							(ErrCode >= 13001 && ErrCode <= 13008))
						{
							if(ErrCode != 1011 && ErrCode != 1010 && ErrCode != 13008 && ErrCode != 13002)
							{
								// Installation corrupted
								text = ResourcesUI.GetResourceString("SomaLauncher.msgInstCorruptText1");
								symbianError = true;
							}
						}
						if(!symbianError)
						{
							// Other unknown errors
							text = "SOMA Error " + ErrCode;
						}
						break;
				}
				// Cleared before the dialog, so IsError is false once a message has been handled
				// here.
				ResetError();
				if (text != "")
				{
					MessageBox.Show(text, 
						caption, 
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1);
					// For error 2 the launcher program starts after the warning. The main form
					// then closes whenever a message was shown, and any exception from closing is
					// ignored.
					if(ErrNr == 2)
					{
						StartSomaLauncher();
					}
					try
					{
						AppSettings.MainForm.Close();
					}
					catch
					{}
				}
			}
		}

		public void StopLauncher()
		{
			if(ContextHandle != IntPtr.Zero)
			{
				SomaClose (ContextHandle);
			}
		}

		/// <summary>
		/// Runs SomaLauncher.exe from its folder under the Program Files directory that the shell
		/// reports.
		/// </summary>
		public void StartSomaLauncher()
		{
			StringBuilder programFiles = new StringBuilder(MAX_PATH);

			SHGetSpecialFolderPath(IntPtr.Zero, programFiles, CSIDL_PROGRAM_FILES, false);
			string path = programFiles.ToString() + "\\SomaLauncher\\SomaLauncher.exe";
			TalleNorProcess.Execute(path,"", true);
		}

		public void ChangeBanner()
		{
			if(ContextHandle != IntPtr.Zero)
			{
				// Return codes map to errors as in StartLauncher, with 14005 treated like a
				// library that is older than required.
				uint lRet = DrawBanner (ContextHandle, true);
				if(lRet != 0)
				{
					if(lRet == 14005)
					{
						ShowError(2);
					}
					else
					{
						ShowError(0,lRet);
					}
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnPaint(PaintEventArgs e)
		{
		}

		protected override void OnMessage(ref Microsoft.WindowsCE.Forms.Message msg)
		{
			// Messages reach the library only while a context is open. Msg and WParam are cut to
			// 16 bits for the native signature. When the library reports it handled a message, its
			// result becomes the message result.
			if(ContextHandle != IntPtr.Zero)
			{
				ushort uMsg = (ushort) msg.Msg;
				ushort wParam = (ushort) msg.WParam.ToInt32();

				int lParam = msg.LParam.ToInt32();

				int lResult = 0;
				if (ProcessSystemMessage(ContextHandle, msg.HWnd, uMsg, wParam, lParam, ref lResult))
				{
					msg.Result = new System.IntPtr(lResult);
				}
			}
		}

		public void StartLauncher()
		{
			ResetError();
			// The three unmanaged buffers are freed in finally on every path, including the caught
			// load errors.
			IntPtr pVersion = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SomaLauncherVersion)));
			IntPtr pVersionMin = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SomaLauncherVersion)));
			IntPtr pSomaVersion = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SomaVersion)));
			try
			{
				// installed library: its version and the oldest version it still serves
				uint lRet = GetVersion(pVersion, pVersionMin);
				SomaLauncherVersion version = (SomaLauncherVersion) Marshal.PtrToStructure(pVersion, typeof(SomaLauncherVersion));
				SomaLauncherVersion versionMin = (SomaLauncherVersion) Marshal.PtrToStructure(pVersionMin, typeof(SomaLauncherVersion));
				// Checked in order: a failing GetVersion gives 3, a library older than required
				// gives 2, and a required version below the library's oldest supported one gives
				// 1.
				if(lRet != 0)
					ShowError(3);
				else if(CompareVersion(version, m_RequiredVersion) < 0)
					ShowError(2);
				else if(CompareVersion(m_RequiredVersion, versionMin) < 0)
					ShowError(1);
				else
				{
					SomaVersion ver;
					SetVersion(out ver);
					Marshal.StructureToPtr(ver, pSomaVersion, false);
					uint[] adSpaceIDs = new uint[] {AdSpaceID, AdSpaceID_EventTracker};
					// Each later call runs only if the previous one returned 0, so lRet keeps the
					// first failure.
					lRet = SomaOpen(out ContextHandle, ApplicationID, pSomaVersion, FileName, adSpaceIDs, (uint) adSpaceIDs.Length);
					if(lRet == 0)
						lRet = SetBannerArea(ContextHandle, Hwnd, AdSpaceID);
					if(lRet == 0)
						lRet = ShowFullScreen(ContextHandle);
					// AppSettings.AdEnabled is set only when every call succeeded.
					if(lRet == 14005)
						ShowError(2);
					else if(lRet != 0)
						ShowError(0, lRet);
					else
						AppSettings.AdEnabled = true;
				}
			}
			catch(DllNotFoundException)
			{
				// A missing DLL maps to 4, and a missing export maps to 3, the same as a failing
				// GetVersion.
				ShowError(4);
			}
			catch(EntryPointNotFoundException)
			{
				ShowError(3);
			}
			finally
			{
				Marshal.FreeHGlobal(pSomaVersion);
				Marshal.FreeHGlobal(pVersionMin);
				Marshal.FreeHGlobal(pVersion);
			}
		}

		/// <summary>
		/// Returns the first field difference from nFVer to nLVer. Comparing 1.2.9 with 1.3.0 gives
		/// 2 − 3 = −1, meaning the first is older.
		/// </summary>
		private static int CompareVersion(SomaLauncherVersion a, SomaLauncherVersion b)
		{
			if(a.nFVer != b.nFVer) return a.nFVer - b.nFVer;
			if(a.nMVer != b.nMVer) return a.nMVer - b.nMVer;
			return a.nLVer - b.nLVer;
		}
	}
}
