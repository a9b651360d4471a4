/*
 * Wraps the registry functions of coredll.dll to read and write typed values. SetValue turns a
 * boxed value into bytes and a registry type. Each GetValue overload fetches raw bytes through
 * GetValueObj and converts them back, or returns the caller's initialValue when the native call
 * fails. The CC_2_0 methods fix the key to CC_2_0_KeyName under HKEY_CURRENT_USER and run create,
 * then get or set, then close. Every native call reports its Win32 status through an out result,
 * where 0 means success.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;

namespace tallenor
{
	public class Registry
	{
		/// <summary>
		/// Root key names as text; the methods here take the numeric handles below instead.
		/// </summary>
		public const string str_HKEY_LOCAL_MACHINE = "HKEY_LOCAL_MACHINE";
		public const string str_HKEY_CURRENT_USER = "HKEY_CURRENT_USER";
		
		/// <summary>
		/// Predefined root handles in the Win32 encoding, passed as hKey to CreateKey or OpenKey.
		/// </summary>
		public const uint HKEY_CLASSES_ROOT = 0x80000000;
		public const uint HKEY_CURRENT_USER = 0x80000001;
		public const uint HKEY_LOCAL_MACHINE = 0x80000002;
		public const uint HKEY_USERS = 0x80000003;

		/// <summary>
		/// Passed as dwOptions to RegCreateKeyEx so the created key is kept, not volatile.
		/// </summary>
		internal const UInt32 REG_OPTION_NON_VOLATILE	= 0x0;  
		/// <summary>
		/// Registry value type codes handed to RegSetValueEx; SetValue picks one per .NET type.
		/// </summary>
		internal const UInt32 REG_SZ						= (1);               
		internal const UInt32 REG_EXPAND_SZ              = (2);               
		internal const UInt32 REG_BINARY					= (3);               
		internal const UInt32 REG_DWORD					= (4);               

		/// <summary>
		/// Value names; passed to a CC_2_0 wrapper they are read and written under CC_2_0_KeyName.
		/// </summary>
		public const string CC_2_0_ValueName_ScValue					= "Scvalue";
		public const string CC_2_0_ValueName_ScMode						= "Scmode";
		public const string CC_2_0_ValueName_AcdCommand					= "AcdCommand";
		public const string CC_2_0_ValueName_LanguageCode				= "Language";
		public const string CC_2_0_ValueName_AcdAppearance				= "AcdAppearance";
		public const string CC_2_0_ValueName_AcdCountDown				= "AcdCountDown";
		public const string CC_2_0_ValueName_AcdCountDownSeconds        = "AcdCountDownSeconds";
		public const string CC_2_0_ValueName_AcdLastCallInfo	        = "AcdLastCallInfo";
		public const string CC_2_0_ValueName_StatusDisplayType			= "StatusDisplayType";
		public const string CC_2_0_ValueName_StatusDisplayBar			= "StatusDisplayBar";
		public const string CC_2_0_ValueName_StatusDisplayBarMaxTotal	= "StatusDisplayBarMaxTotal";
		public const string CC_2_0_ValueName_HideZeroSecondCalls		= "HideZeroSecondCalls";
		public const string CC_2_0_ValueName_AlertsActive				= "AlertsActive";
		public const string CC_2_0_ValueName_AlertMinutes				= "AlertMinutes";
		public const string CC_2_0_ValueName_AlertMonthlyBill			= "AlertMonthlyBill";
		public const string CC_2_0_ValueName_AlertMonthlyEstimated		= "AlertMonthlyEstimated";
		public const string CC_2_0_ValueName_DeviceID					= "DeviceID";
		public const string CC_2_0_ValueName_DeviceType					= "DeviceType";

		/// <summary>
		/// Subkey path opened beneath HKEY_CURRENT_USER by every CC_2_0 wrapper.
		/// </summary>
		public const string CC_2_0_KeyName = @"\Software\Ralvato\CymeLin";
		#region dllimports

		/// <summary>
		/// Each native function returns a Win32 error code, 0 on success, which the wrappers pass
		/// back through their out result.
		/// </summary>
		[ DllImport( "coredll.dll" ) ]
			private static extern uint RegOpenKeyEx( 
			uint hKey, 
			string lpSubKey, 
			uint dwOptions , 
			uint samDesired, 
			out uint phkResult );

		[ DllImport( "coredll.dll" ) ]
			private static extern uint RegCreateKeyEx( 
			uint hKey, 
			string lpSubKey , 
			uint Reserved , 
			string lpClass, 
			uint dwOptions, 
			uint samDesired, 
			uint lpSecurityAttributes, 
			out uint phkResult, 
			out uint lpdwDisposition );

		/// <summary>
		/// Public, unlike the other imports; with a null lpData it only reports the needed size in
		/// cbData, which GetValueObj relies on.
		/// </summary>
		[ DllImport( "coredll.dll" ) ]
			public static extern uint RegQueryValueEx( 
			uint hKey, 
			string lpValueName, 
			uint lpReserved , 
			out uint dwType, 
			byte[] lpData, 
			out uint cbData );

		[ DllImport( "coredll.dll" ) ]
			private static extern uint RegSetValueEx( 
			uint hKey, 
			string lpValueName, 
			uint Reserved , 
			uint dwType, 
			byte[ ] lpData, 
			uint cbData );

		[ DllImport( "coredll.dll") ]
			private static extern uint RegCloseKey( 
			uint hKey );

		#endregion

		#region Constructor
		public Registry()
		{}
		#endregion

		#region Registry Key tasks

		/// <summary>
		/// Opens the subkey, creating it first when absent, and returns its handle in phkResult,
		/// which the caller must close with CloseKey. lpClass is empty, access mask and security
		/// attributes are 0, and the disposition telling whether the key was new is discarded.
		/// phkResult is only meaningful when result is 0.
		/// </summary>
		public static void CreateKey( 
			uint hKey, 
			string lpSubKey, 
			out uint phkResult,
			out uint result ) 
		{
			uint lpdwDisposition;
			result = RegCreateKeyEx( 
				hKey, 
				lpSubKey, 
				0, 
				"", 
				REG_OPTION_NON_VOLATILE, 
				0, 
				0, 
				out phkResult, 
				out lpdwDisposition );
			return;
		}

		/// <summary>
		/// Opens an existing subkey only, unlike CreateKey, with options and access mask both 0; a
		/// missing key gives a nonzero result.
		/// </summary>
		public static void OpenKey( 
			uint hKey, 
			string lpSubKey, 
			out uint phkResult,
			out uint result ) 
		{
			result = RegOpenKeyEx( 
				hKey, 
				lpSubKey, 
				0, 
				0, 
				out phkResult);
			return;
		}


		/// <summary>
		/// Releases a handle from CreateKey or OpenKey; the CC_2_0 wrappers call it after each
		/// successful open.
		/// </summary>
		public static void CloseKey( 
			uint hKey, 
			out uint result) 
		{
			result = RegCloseKey( hKey );
		}

		#endregion

		#region SetValue overloads

			/// <summary>
			/// Chooses registry type and byte layout from the runtime type of valData, testing
			/// exact boxed types in order, so a boxed Int32 writes a DWORD and never reaches the
			/// Int64 branch. Any other type, null included, matches no branch: nothing is written
			/// and result stays 0.
			/// </summary>
			public static void SetValue( 
				uint hKey, 
				string lpValueName, 
				object valData, 
				out uint result )
			{
				result = 0;
				if (valData is string)
				{
					// UTF-16 text plus one null char as terminator, and the size passed includes
					// it: "ab" gives 6 bytes.
					byte[] byteValData = Encoding.Unicode.GetBytes( valData + "\0" );

					result = RegSetValueEx
						(
						hKey,
						lpValueName,
						0,
						REG_SZ,
						byteValData,
						(uint) byteValData.GetLength(0)
						);
					return;
				}

				if (valData is byte[])
				{
					result = RegSetValueEx
						(
						hKey,
						lpValueName,
						0,
						REG_BINARY,
						(byte[]) valData,
						(uint) ((byte[]) valData).GetLength(0)
						);
					return;
				}

				// Int64 has no matching registry type here, so its 8 bytes go in as REG_BINARY;
				// the Int64 GetValue overload reads them back.
				if (valData is Int64)
				{ 
					byte[] longData = BitConverter.GetBytes((Int64) valData);
					result = RegSetValueEx( hKey, lpValueName, 0, REG_BINARY, longData, (uint) longData.GetLength(0));
					return;
				}

				if (valData is Int32)
				{
					byte[] intData = BitConverter.GetBytes((Int32) valData);
					result = RegSetValueEx( hKey, lpValueName, 0, REG_DWORD, intData, (uint) intData.GetLength(0));
					return;
				}

				if (valData is UInt32)
				{
					byte[] uintData = BitConverter.GetBytes((UInt32) valData);
					result = RegSetValueEx( hKey, lpValueName, 0, REG_DWORD, uintData, (uint) uintData.GetLength(0));
					return;
				}

				// The 4 raw bytes of the float are stored under REG_DWORD, so other readers see
				// its bit pattern as an integer; the Single GetValue overload reverses it.
				if (valData is Single)
				{
					byte[] singleData = BitConverter.GetBytes((Single) valData);
					result = RegSetValueEx( hKey, lpValueName, 0, REG_DWORD, singleData, (uint) singleData.GetLength(0));
					return;
				}

				// The 8 bytes of the double are stored as REG_BINARY, the same way as Int64.
				if (valData is double)
				{
					byte[] doubleData = BitConverter.GetBytes((double) valData);
					result = RegSetValueEx( hKey, lpValueName, 0, REG_BINARY, doubleData, (uint) doubleData.GetLength(0));
					return;
				}

				// Stored as DWORD 1 or 0; BitConverter.ToBoolean in the bool GetValue overload
				// tests only the first byte.
				if (valData is bool)
				{
					byte[] boolData;
					if ((bool) valData)
						boolData = BitConverter.GetBytes((UInt32) 1);
					else
						boolData = BitConverter.GetBytes((UInt32) 0);

					result = RegSetValueEx( hKey, lpValueName, 0, REG_DWORD, boolData, (uint) boolData.GetLength(0));
					return;
				}

			}// SetValue

		#endregion
		#region GetRegValue overloads

		/// <summary>
		/// Every GetValue overload follows one pattern: fetch raw bytes through GetValueObj,
		/// convert them when result is 0, else return initialValue unchanged. The overload is
		/// chosen by the static type of initialValue, so passing 5 selects Int32 and 5L selects
		/// Int64. This one returns the buffer as read.
		/// </summary>
		public static byte[] GetValue( 
			uint hKey, 
			string lpValueName, 
			byte[ ] initialValue, 
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result );

			if (result == 0)
				return lpData;
			else
				return initialValue;

		}// GetRegValue

		/// <summary>
		/// Needs at least 8 stored bytes; a shorter value, such as a DWORD written from an Int32,
		/// makes BitConverter.ToInt64 throw rather than fall back to initialValue.
		/// </summary>
		public static Int64 GetValue( 
			uint hKey, 
			string lpValueName,
			Int64 initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToInt64( lpData, 0 );
			else
				return initialValue;
		}

		/// <summary>
		/// Reads the first 4 bytes; the same DWORD read through the UInt32 overload gives
		/// 4294967295 where this one gives -1.
		/// </summary>
		public static Int32 GetValue( 
			uint hKey, 
			string lpValueName,
			Int32 initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToInt32( lpData, 0 );
			else
				return initialValue;

		}

		public static UInt32 GetValue( 
			uint hKey, 
			string lpValueName,
			UInt32 initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToUInt32( lpData, 0 );
			else
				return initialValue;

		}

		/// <summary>
		/// Decodes the float bit pattern written by the Single branch of SetValue.
		/// </summary>
		public static Single GetValue( 
			uint hKey, 
			string lpValueName,
			Single initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToSingle( lpData, 0 );
			else
				return initialValue;
		}

		public static double GetValue( 
			uint hKey, 
			string lpValueName,
			double initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToDouble( lpData, 0 );
			else
				return initialValue;
		}

		/// <summary>
		/// A nonzero first byte means true, matching the 1 or 0 that SetValue writes for a bool.
		/// </summary>
		public static bool GetValue( 
			uint hKey, 
			string lpValueName,
			bool initialValue,
			out uint result )
		{
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
				return BitConverter.ToBoolean( lpData, 0 );
			else
				return initialValue;
		}

		/// <summary>
		/// Decodes exactly cbData bytes as UTF-16 and trims null chars from both ends, so the 6
		/// bytes of "ab\0" come back as "ab".
		/// </summary>
		public static string GetValue( 
			uint hKey, 
			string lpValueName,
			string initialValue,
			out uint result )
		{
			string strReturnValue = "";
			uint cbData;
			byte[] lpData = null;

			lpData = GetValueObj( hKey, lpValueName, out cbData, out result);

			if (result == 0)
			{
				strReturnValue = Encoding.Unicode.GetString( lpData, 0, (int) cbData );
				strReturnValue = strReturnValue.Trim(new char[] {'\0'});
			}
			else
			{
				strReturnValue = initialValue;
			}

			return strReturnValue;
		}

		/// <summary>
		/// Two-call pattern: the first RegQueryValueEx, with a null buffer, only reports the
		/// value's size in cbData; a buffer of that size is then allocated and the second call
		/// fills it and sets result again. When the first call fails it returns null with the error
		/// in result, which the GetValue overloads never convert because they check result first.
		/// The stored type in lpType is ignored, so a value is read whatever type it was written
		/// with.
		/// </summary>
		public static byte[] GetValueObj( 
			uint hKey, 
			string lpValueName, 
			out uint cbData, 
			out uint result )
		{
			cbData = 0;
			uint lpType;
			byte[] lpData = null;

			result = RegQueryValueEx( 
				hKey,
				lpValueName,
				0,
				out lpType,
				lpData,
				out cbData );

			if (result == 0)
			{
				lpData = new byte[ cbData ];
				result = RegQueryValueEx( 
					hKey,
					lpValueName,
					0,
					out lpType,
					lpData,
					out cbData );
			}

			return lpData;
		}
		#endregion

		#region CC_2_0
		/// <summary>
		/// Uses CreateKey, so the key exists after the first write, writes through SetValue, then
		/// closes the handle. Nothing is returned, and the SetValue status is overwritten by the
		/// CloseKey status.
		/// </summary>
		public static void CC_2_0_RegSetValue( string lpValueName, object valData )
		{
			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				SetValue(
					phkResult,
					lpValueName,
					valData,
					out result );

				CloseKey( phkResult, out result );
			}
			return;
		}

		/// <summary>
		/// Each read wrapper also opens through CreateKey, so even a read creates the key when it
		/// is absent. initialValue comes back when the key cannot be opened or the value is
		/// missing, and the handle is closed only on the path that opened it.
		/// </summary>
		public static byte[] CC_2_0_RegGetValue( string lpValueName, byte[] initialValue )
		{
			byte[] returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}

		/// <summary>
		/// The Int64 GetValue called here needs an 8-byte stored value.
		/// </summary>
		public static Int64 CC_2_0_RegGetValue( string lpValueName, Int64 initialValue )
		{
			Int64 returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;

		}

		public static Int32 CC_2_0_RegGetValue( string lpValueName, Int32 initialValue )
		{
			Int32 returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}

		public static UInt32 CC_2_0_RegGetValue( string lpValueName, UInt32 initialValue )
		{
			UInt32 returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}

		public static Single CC_2_0_RegGetValue( string lpValueName, Single initialValue )
		{
			Single returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;

		}

		public static double CC_2_0_RegGetValue( string lpValueName, double initialValue )
		{
			double returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}

		public static bool CC_2_0_RegGetValue( string lpValueName, bool initialValue )
		{
			bool returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}

		/// <summary>
		/// Returns stored text without its null terminator, or initialValue when the key or value
		/// cannot be read.
		/// </summary>
		public static string CC_2_0_RegGetValue( string lpValueName, string initialValue )
		{
			string returnValue = initialValue;

			uint phkResult;
			uint result;
			CreateKey(
				HKEY_CURRENT_USER,
				CC_2_0_KeyName,
				out phkResult,
				out result );

			if (result == 0)
			{
				returnValue = GetValue(
					phkResult,
					lpValueName,
					initialValue,
					out result );

				CloseKey( phkResult, out result );
			}
			return returnValue;
		}
		#endregion
	}
}
