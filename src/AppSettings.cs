/*
 * Holds application-wide state as static members of a partial class: install location and build
 * constants, device and SIM details queried through DbConn native calls, culture-derived locale
 * values, the current profile and its tariff fields, and user options. Most option getters reload
 * from the registry on every read and pass the in-memory field as the default, while their setters
 * change only memory until the matching Store method writes the value back. LanguageCode is the
 * exception, since its setter persists immediately. Two timestamps, first start and last register
 * check, share one 16-byte registry value by interleaving their bytes. Public boolean fields carry
 * refresh requests, which the dirty-flag setters raise.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Runtime.InteropServices;

using Microsoft.WindowsMobile.Status;
using Microsoft.WindowsMobile.PocketOutlook;
using System.Data;

namespace tallenor
{
    public partial class AppSettings
    {
        public static bool showMsg = false;

        private static DbConn.DeviceInfo m_CurrentDevice;

        private static FrmTalleNorMain m_MainForm = null;

        public AppSettings()
        {

        }



        #region Main form

        public static FrmTalleNorMain MainForm
        {
            get { return m_MainForm; }
            set { m_MainForm = value; }
        }

        #endregion


        #region Application

        public static string ProgramFileName = "CymeLin.exe";

        public static string ApplicationName = "CymeLin";



        public static string VersionString = "2.1.4";

        public static string MainVersionString = "2.1";


        private static string m_UpdateLink = "";
        /// <summary>
        /// Built once on first read from VersionString and DeviceID, with the empty string marking
        /// not yet built, so later changes to either value do not reach the cached link.
        /// </summary>
        public static string UpdateLink
        {
            get
            {
                if (m_UpdateLink == "") m_UpdateLink = "http://update.example/update.php?prod=smcowm5&ver=" + VersionString + "&lang=en&imei=" + DeviceID + "&reg=";
                return m_UpdateLink;
            }
        }

        private static bool DbDllValid = false;

        /// <summary>
        /// Returns false when the native library could not be called or the companion executable is
        /// missing from the install directory, and shows a localized error box first. FileLocation
        /// is read first because its first evaluation is what sets DbDllValid; testing the flag
        /// before that would see its initial false.
        /// </summary>
        public static bool CheckInstallationValid()
        {
            bool result = true;

            string fileLocation = FileLocation;

            if (!DbDllValid)
            {
                result = false;
            }

            if (result)
            {
                // The name is appended without a separator, so this only finds the file if
                // FileLocation ends in one.
                FileInfo fifoX = new FileInfo(fileLocation + "SMAATOEVENTTRACKER.EXE");
                if (!fifoX.Exists)
                {
                    result = false;
                }
            }

            if (!result)
            {
                String caption = ApplicationName;
                String text = ResourcesUI.GetResourceString("AppSettings.msgDbDllNotValidText");
                MessageBox.Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            }

            return result;
        }

        private static string m_FileLocation = "";

        /// <summary>
        /// Installation directory of the application
        /// </summary>
        public static string FileLocation
        {
            // Resolved once through the native call and cached, with the empty string meaning not
            // yet resolved.
            get
            {
                if (m_FileLocation == "")
                {
                    IntPtr besMarshal = IntPtr.Zero;
                    try
                    {
                        // Set before the call so that only a MissingMethodException or
                        // TypeLoadException, meaning the entry point or library could not be
                        // bound, clears it. If either is thrown the pointer is still IntPtr.Zero
                        // when it is converted below.
                        DbDllValid = true;
                        DbConn.tallenor_getAppPath(ref besMarshal);
                    }
                    catch (System.MissingMethodException)
                    {
                        DbDllValid = false;
                    }
                    catch (System.TypeLoadException)    // Mono: library or entry point missing
                    {
                        DbDllValid = false;
                    }
                    m_FileLocation = Marshal.PtrToStringUni(besMarshal);
                }
                return m_FileLocation;
            }
        }


        #endregion

        #region Device information

        private static bool m_CurrentDeviceOK = false;
        /// <summary>
        /// Bit 16 of errorCode marks the live device query as unusable, and the answer then comes
        /// from the registry DeviceType, where StoreDeviceInfo adds 1 for GSM and 2 for CDMA.
        /// CDMA-only therefore means exactly 2, so a dual-mode device that stored 3 yields false.
        /// </summary>
        public static bool DeviceIsCDMAonly
        {
            get
            {
                bool result = false;
                if ((CurrentDevice.errorCode & 16) == 0)
                {
                    result = CurrentDevice.isCDMA && !CurrentDevice.isGSM;
                }
                else
                {
                    result = AppSettings.DeviceType == 2;
                }
                return result;
            }
        }

        /// <summary>
        /// Uses the same fallback as DeviceIsCDMAonly but tests only bit 1 of the stored
        /// DeviceType, so both 1 and 3 count as GSM.
        /// </summary>
        public static bool DeviceIsGSM
        {
            get
            {
                bool result = false;
                if ((CurrentDevice.errorCode & 16) == 0)
                {
                    result = CurrentDevice.isGSM;
                }
                else
                {
                    result = (AppSettings.DeviceType & 1) == 1;
                }
                return result;
            }
        }

        /// <summary>
        /// In the fallback only bit 2 of the stored DeviceType is tested, so 2 and 3 both count as
        /// CDMA.
        /// </summary>
        public static bool DeviceIsCDMA
        {
            get
            {
                bool result = false;
                if ((CurrentDevice.errorCode & 16) == 0)
                {
                    result = CurrentDevice.isCDMA;
                }
                else
                {
                    result = (AppSettings.DeviceType & 2) == 2;
                }
                return result;
            }
        }

        #endregion

        #region system values

        public static string SystemLanguageCode
        {
            get
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                return ci.TwoLetterISOLanguageName;

            }
        }

        public static string SystemCultureName
        {
            get
            {
                CultureInfo ci = CultureInfo.CurrentCulture;
                return ci.NativeName;
            }
        }

        /// <summary>
        /// Takes the text between the first pair of parentheses in the culture's native name; for
        /// example, Deutsch (Deutschland) gives Deutschland. Substring throws if ')' comes before
        /// '(' and that exception is swallowed, so any failure, or a name without parentheses,
        /// falls back to RegionInfo.CurrentRegion.EnglishName.
        /// </summary>
        public static string SystemCountryName
        {
            get
            {
                string result = "";
                CultureInfo ci = CultureInfo.CurrentCulture;
                string s = ci.NativeName;
                try
                {
                    int beginpos = s.IndexOf("(");
                    if (beginpos >= 0)
                    {
                        int endpos = s.IndexOf(")");
                        if (endpos >= 0)
                        {
                            result = s.Substring(beginpos + 1, endpos - beginpos - 1);
                        }
                    }
                }
                catch
                {
                }

                if (result == "")
                {
                    RegionInfo ri = RegionInfo.CurrentRegion;
                    result = ri.EnglishName;
                }
                return result;
            }
        }

        #endregion

        #region profile

        private static long m_CurrentProfileID = -1;
        private static bool m_CurrentProfileDirtyFlag = false;

        /// <summary>
        /// Both accessors go to the native store for the current profile, and the cached field only
        /// receives the value that comes back.
        /// </summary>
        public static bool CurrentProfileDirtyFlag
        {
            get
            {
                // Uses the raw field rather than CurrentProfileID, so reading the flag never
                // triggers profile resolution; an unresolved negative ID is sent as 0.
                uint profileID = ((m_CurrentProfileID < 0)?0:(uint)m_CurrentProfileID);
                DbConn.tallenor_getDirtyFlag(profileID, ref m_CurrentProfileDirtyFlag);
                return m_CurrentProfileDirtyFlag;
            }
            set
            {
                uint profileID = ((m_CurrentProfileID < 0) ? 0 : (uint)m_CurrentProfileID);
                DbConn.tallenor_setDirtyFlag(profileID, value);
                // Read back after writing so the field holds what the store kept, then the status
                // display is asked to redraw.
                DbConn.tallenor_getDirtyFlag(profileID, ref m_CurrentProfileDirtyFlag);
                AppSettings.RefreshStatusDisplay = true;
            }
        }

        /// <summary>
        /// Resolves lazily while the stored ID is zero or negative and the profiles table exists.
        /// It takes the table's CurrentID, else the first row whose ISACTIVE is true, else it
        /// creates a Default Profile, switches to it, imports the phone log for the current month
        /// and marks the profile dirty. A positive result is switched to and cached, after which
        /// the table is no longer consulted. A CurrentID of exactly 0 selects nothing, so the
        /// getter returns 0 and repeats the lookup on the next read.
        /// </summary>
        public static uint CurrentProfileID
        {
            get
            {
                if ((m_CurrentProfileID <= 0)&&(DbConn.CurrentProfilesDT!=null))
                {
                    long profileID = DbConn.CurrentProfilesDT.CurrentID;
                    if (profileID < 0)
                    {
                        // es gibt keinen CurrendID
                        profileID = -1;
                        int rowCount = DbConn.CurrentProfilesDT.RowCount;
                        if (rowCount > 0)
                        {
                            DataRowView currentDataRowView = null;
                            // wir suchen uns das erste aktive Profil aus: 
                            for (int i = 0; i < rowCount; i++)
                            {
                                currentDataRowView = DbConn.CurrentProfilesDT.DefaultView[i];
                                if ((currentDataRowView != null) && ((bool)currentDataRowView["ISACTIVE"]))
                                {
                                    profileID = (uint)currentDataRowView["ID"];
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // When a profile is created, its ID is cached and switched to inside
                            // this branch while profileID stays -1, so the switch further down
                            // does not run a second time.
                            long newProfileID = -1;
                            // es gibt noch kein Profil, wir müssen ein neues erzeugen und hinzufügen
                            if (DbConn.CreateNewProfile(ref newProfileID, "Default Profile", true))
                            {
                                m_CurrentProfileID = (uint)newProfileID;
                                SwitchToProfile((m_CurrentProfileID < 0) ? 0 : (uint)m_CurrentProfileID);
                                DateTime now = DateTime.Now;
                                DbConn.tallenor_importPhoneLogIntoCallLog((uint)newProfileID, ImsiMCC, ImsiMNC, false /* replace */
                                                , now.Month, now.Year);
                                AppSettings.CurrentProfileDirtyFlag = true;
                            }
                        }
                    }
                    if (profileID > 0)
                    {
                        m_CurrentProfileID = (uint)profileID;
                        SwitchToProfile((m_CurrentProfileID < 0) ? 0 : (uint)m_CurrentProfileID);
                    }
                }
                if (m_CurrentProfileID < 0)
                {
                    return 0;
                }
                else
                {
                    return (uint)m_CurrentProfileID;
                }
            }
            // Stores the ID without switching profiles; storing 0 makes the next read resolve
            // again.
            set
            {
                m_CurrentProfileID = (long)value;
            }
        }

        private static string m_CurrencySymbol = "";
        public static string SystemCurrencySymbol
        {
            get
            {
                NumberFormatInfo ni = NumberFormatInfo.CurrentInfo;
                return ni.CurrencySymbol;
            }
        }
        public static string CurrencySymbol
        {
            get
            {
                // der Wert wird nur im Ram gespeichert, da er sich von Profil zu Profil stark unterscheiden kann
                return m_CurrencySymbol;
            }
            set
            {
                m_CurrencySymbol = value;
            }
        }


        private static int m_CurrencyDecimals = 4;
        public static int SystemCurrencyDecimals
        {
            get
            {
                NumberFormatInfo ni = NumberFormatInfo.CurrentInfo;
                return ni.CurrencyDecimalDigits;
            }
        }
        public static int CurrencyDecimals
        {
            get
            {
                return m_CurrencyDecimals;
            }
            set
            {
                // der Wert wird nur im Ram gespeichert, da er sich von Profil zu Profil stark unterscheiden kann
                m_CurrencyDecimals = value;
                m_CurrencyDecimalsFaktor = 0;
            }
        }
        /// <summary>
        /// Caches 10 to the power of CurrencyDecimals, with 0 meaning not yet computed; the
        /// CurrencyDecimals setter resets it. With the default of 4 decimals the factor is 10000.
        /// </summary>
        private static float m_CurrencyDecimalsFaktor = 0;
        public static float CurrencyDecimalsFaktor
        {
            get
            {
                if (m_CurrencyDecimalsFaktor == 0)
                {
                    m_CurrencyDecimalsFaktor = (float)Math.Pow(10, CurrencyDecimals);
                }
                return m_CurrencyDecimalsFaktor;
            }
        }

        /// <summary>
        /// Any positive decimal count is displayed as 2 digits, so 4 stored decimals show as 2,
        /// while zero or a negative count shows none.
        /// </summary>
        public static int CurrencyDecimalsDisplay
        {
            get
            {
                if (CurrencyDecimals > 0)
                {
                    return 2;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static string CurrentProfileImsi = "";
        public static string CurrentProfileName = "";
        private static uint m_CurrentProfileBillingPeriodStart = 1;
        public static uint CurrentProfileMonthlyFee = 0;
        public static uint CurrentProfileMinTurnover = 0;
        public static uint CurrentProfileRebate = 0;
        public static uint CurrentProfileIncludedVoiceAnyTime = 0;
        public static uint CurrentProfileIncludedMinPeak = 0;
        public static uint CurrentProfileIncludedMinOffpeak = 0;
        public static uint CurrentProfileIncludedMinWeekend = 0;
        public static uint CurrentProfileIncludedMinMonth = 0;
        public static uint CurrentProfileInclusiveSms = 0;
        public static uint CurrentProfileInclusiveMms = 0;
        public static uint CurrentProfileInclusiveDataVolume = 0;
        public static uint CurrentProfileInclusiveDataTime = 0;
        public static bool CurrentProfileUseHomezone = false;
        public static bool CurrentProfileIsActive = false;
        public static bool CurrentProfileUnlimitedAnyTime = false;
        public static bool CurrentProfileUseAnyTime = false;
        public static bool CurrentProfileUnlimitedPeak = false;
        public static bool CurrentProfileUnlimitedOffPeak = false;
        public static bool CurrentProfileUnlimitedWeekend = false;
        public static bool CurrentProfileUnlimitedSms = false;
        public static bool CurrentProfileUnlimitedMms = false;
        public static bool CurrentProfileUseRollover = false;
        public static bool CurrentProfileUnlimitedDataGPRS = false;

        public static uint CurrentProfileBillingPeriodStart
        {
            get { return m_CurrentProfileBillingPeriodStart; }
            set { m_CurrentProfileBillingPeriodStart = value; }
        }

        public static int BillingDate
        {
            get { return (int)m_CurrentProfileBillingPeriodStart; }
        }

        /// <summary>
        /// Has the current profile changed since last time? You need to reset this value (to false) then.
        /// RefreshStatusDisplay will be set true by this function s well.
        /// </summary>
        private static bool m_ActiveProfileDirtyFlag = false;
        public static bool ActiveProfileDirtyFlag
        {
            get
            {
                return m_ActiveProfileDirtyFlag;
            }
            // Works like the CurrentProfileDirtyFlag setter but on AppSettings.ActiveProfileID,
            // which need not equal CurrentProfileID. The getter returns only the value cached by
            // the last set and does not query the store.
            set
            {
                uint profileID = AppSettings.ActiveProfileID;
                DbConn.tallenor_setDirtyFlag(profileID, value);
                DbConn.tallenor_getDirtyFlag(profileID, ref m_ActiveProfileDirtyFlag);
                AppSettings.RefreshStatusDisplay = true;
            }
        }
        #endregion




        #region Sim card

        /// <summary>
        /// Each read makes its own native call for both codes and keeps one of them, with 0 meaning
        /// the call failed. These use tallenor_readCurrentMCCMNC, while ImsiMCC and ImsiMNC below
        /// use tallenor_getSimMCCMNC.
        /// </summary>
        public static ushort SimCardMCC
        {
            get
            {
                ushort simMCC = 0;
                ushort simMNC = 0;
                if (DbConn.tallenor_readCurrentMCCMNC(ref simMCC, ref simMNC))
                {
                    return simMCC;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static ushort SimCardMNC
        {
            get
            {
                ushort simMCC = 0;
                ushort simMNC = 0;
                if (DbConn.tallenor_readCurrentMCCMNC(ref simMCC, ref simMNC))
                {
                    return simMNC;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the native call reports failure; otherwise the returned
        /// pointer is read as a UTF-16 string.
        /// </summary>
        public static string SimCardIMSI
        {
            get
            {
                IntPtr pimsi = IntPtr.Zero;
                bool result = DbConn.tallenor_getSimIMSI(ref pimsi);
                if (result)
                {
                    return Marshal.PtrToStringUni(pimsi);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Same pattern as SimCardMCC, with one native call per read and 0 on failure.
        /// </summary>
        public static ushort ImsiMCC
        {
            get
            {
                ushort simMCC = 0;
                ushort simMNC = 0;
                if (DbConn.tallenor_getSimMCCMNC(ref simMCC, ref simMNC))
                {
                    return simMCC;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static ushort ImsiMNC
        {
            get
            {
                ushort simMCC = 0;
                ushort simMNC = 0;
                if (DbConn.tallenor_getSimMCCMNC(ref simMCC, ref simMNC))
                {
                    return simMNC;
                }
                else
                {
                    return 0;
                }
            }
        }

        public static string OperatorName
        {
            get
            {
                return SystemState.PhoneOperatorName;
            }
        }

        #endregion

        #region settings from registry

        public static uint CurrentLocationID = 0;
        public static bool CurrentLocationIsHome = false;
        public static bool CurrentLocationHolidayIsOffpeak = false;
        public static bool CurrentLocationAllCallsFree = false;
        public static string CurrentLocatioName = "";
        public static uint LocationSwBackToProfileID = 0;

        public static bool CurrentDestinationShowHZ = false;

        #endregion

        #region Downloaded profile settings

        public static string DownloadedProfileXML = "";

        #endregion Downloaded profile settings

        #region mainform singnals

        public static bool RefreshCallLog = false;
        public static bool ReloadCallLog = false;
        public static bool RefreshStatusDisplay = false;
        public static bool RefreshMyBill = false;

        #endregion

        #region AD Control

        public static bool AdRequired = true;
        public static bool AdEnabled = false;

        #endregion

        #region Soma
        public static TalleNorSomaLauncherWindow SomaLauncherWindow = null;
        public static bool ShowSomaLauncherError = false;
        #endregion

        #region Program settings

        /// <summary>
        /// Initialised from the OS language, which then serves as the default passed to the
        /// registry read in LanguageCode.
        /// </summary>
        private static string m_LanguageCode = AppSettings.SystemLanguageCode;
        /// <summary>
        /// Unlike the other options, this setter persists at once through StoreLanguageSettings.
        /// </summary>
        public static string LanguageCode
        {
            get
            {
                m_LanguageCode = Registry.CC_2_0_RegGetValue("Language", m_LanguageCode);
                return m_LanguageCode;
            }
            set
            {
                m_LanguageCode = value;
                StoreLanguageSettings();
            }
        }

        public static void StoreLanguageSettings()
        {
            Registry.CC_2_0_RegSetValue("Language", m_LanguageCode);
        }






        private static int m_AcdAppearance = 0;
        /// <summary>
        /// Like the other options below, the getter re-reads the registry on every access while the
        /// setter changes only the field. A new value should therefore be written with
        /// StoreAcdSettings before the next read, or that read can replace it with the stored one.
        /// </summary>
        public static int AcdAppearance
        {
            get
            {
                m_AcdAppearance = Registry.CC_2_0_RegGetValue("AcdAppearance", m_AcdAppearance);
                return m_AcdAppearance;
            }
            set
            {
                m_AcdAppearance = value;
            }
        }
        private static bool m_AcdCountDown = true;
        public static bool AcdCountDown
        {
            get
            {
                m_AcdCountDown = Registry.CC_2_0_RegGetValue("AcdCountDown", m_AcdCountDown);
                return m_AcdCountDown;
            }
            set
            {
                m_AcdCountDown = value;
            }

        }
        private static int m_AcdCountDownSeconds = 5;
        public static int AcdCountDownSeconds
        {
            get
            {
                m_AcdCountDownSeconds = Registry.CC_2_0_RegGetValue("AcdCountDownSeconds", m_AcdCountDownSeconds);
                return m_AcdCountDownSeconds;
            }
            set
            {
                m_AcdCountDownSeconds = value;
            }

        }
        private static int m_AcdLastCallInfo = 0;
        public static int AcdLastCallInfo
        {
            get
            {
                m_AcdLastCallInfo = Registry.CC_2_0_RegGetValue("AcdLastCallInfo", m_AcdLastCallInfo);
                return m_AcdLastCallInfo;
            }
            set
            {
                m_AcdLastCallInfo = value;
            }

        }


        /// <summary>
        /// Writes all four Acd fields in one go, including any that were not changed since they
        /// were last read.
        /// </summary>
        public static void StoreAcdSettings()
        {
            Registry.CC_2_0_RegSetValue("AcdAppearance", m_AcdAppearance);
            Registry.CC_2_0_RegSetValue("AcdCountDown", m_AcdCountDown);
            Registry.CC_2_0_RegSetValue("AcdCountDownSeconds", m_AcdCountDownSeconds);
            Registry.CC_2_0_RegSetValue("AcdLastCallInfo", m_AcdLastCallInfo);
        }


        private static int m_StatusDisplayType = 0;
        public static int StatusDisplayType
        {
            get
            {
                m_StatusDisplayType = Registry.CC_2_0_RegGetValue("StatusDisplayType", m_StatusDisplayType);
                return m_StatusDisplayType;
            }
            set
            {
                m_StatusDisplayType = value;
            }
        }

        private static int m_StatusDisplayBar = 0;
        public static int StatusDisplayBar
        {
            get
            {
                m_StatusDisplayBar = Registry.CC_2_0_RegGetValue("StatusDisplayBar", m_StatusDisplayBar);
                return m_StatusDisplayBar;
            }
            set
            {
                m_StatusDisplayBar = value;
            }
        }

        private static float m_StatusDisplayBarMaxTotal = 0;
        public static float StatusDisplayBarMaxTotal
        {
            get
            {
                m_StatusDisplayBarMaxTotal = Registry.CC_2_0_RegGetValue("StatusDisplayBarMaxTotal", m_StatusDisplayBarMaxTotal);
                return m_StatusDisplayBarMaxTotal;
            }
            set
            {
                m_StatusDisplayBarMaxTotal = value;
            }
        }


        /// <summary>
        /// Persists the three status display fields from memory; call after the setters, since
        /// their getters reload from the registry.
        /// </summary>
        public static void StoreStatusDisplaySettings()
        {
            Registry.CC_2_0_RegSetValue("StatusDisplayType", m_StatusDisplayType);
            Registry.CC_2_0_RegSetValue("StatusDisplayBar", m_StatusDisplayBar);
            Registry.CC_2_0_RegSetValue("StatusDisplayBarMaxTotal", m_StatusDisplayBarMaxTotal);
        }



        private static bool m_HideZeroSecondCalls = false;
        public static bool HideZeroSecondCalls
        {
            get
            {
                m_HideZeroSecondCalls = Registry.CC_2_0_RegGetValue("HideZeroSecondCalls", m_HideZeroSecondCalls);
                return m_HideZeroSecondCalls;
            }
            set
            {
                m_HideZeroSecondCalls = value;
            }
        }

        /// <summary>
        /// Persists HideZeroSecondCalls, whose setter alone only changes memory.
        /// </summary>
        public static void StoreCallLogOptions()
        {
            Registry.CC_2_0_RegSetValue("HideZeroSecondCalls", m_HideZeroSecondCalls);
        }



        private static int m_AlertsActive = 0;
        public static int AlertsActive
        {
            get
            {
                m_AlertsActive = Registry.CC_2_0_RegGetValue("AlertsActive", m_AlertsActive);
                return m_AlertsActive;
            }
            set
            {
                m_AlertsActive = value;
            }
        }

        private static int m_AlertMinutes = 0;
        public static int AlertMinutes
        {
            get
            {
                m_AlertMinutes = Registry.CC_2_0_RegGetValue("AlertMinutes", m_AlertMinutes);
                return m_AlertMinutes;
            }
            set
            {
                m_AlertMinutes = value;
            }
        }

        private static float m_AlertMonthlyBill = 0;
        public static float AlertMonthlyBill
        {
            get
            {
                m_AlertMonthlyBill = Registry.CC_2_0_RegGetValue("AlertMonthlyBill", m_AlertMonthlyBill);
                return m_AlertMonthlyBill;
            }
            set
            {
                m_AlertMonthlyBill = value;
            }
        }

        private static float m_AlertMonthlyEstimated = 0;
        public static float AlertMonthlyEstimated
        {
            get
            {
                m_AlertMonthlyEstimated = Registry.CC_2_0_RegGetValue("AlertMonthlyEstimated", m_AlertMonthlyEstimated);
                return m_AlertMonthlyEstimated;
            }
            set
            {
                m_AlertMonthlyEstimated = value;
            }
        }

        /// <summary>
        /// Persists all four alert fields together from their in-memory values.
        /// </summary>
        public static void StoreAlertSettings()
        {
            Registry.CC_2_0_RegSetValue("AlertsActive", m_AlertsActive);
            Registry.CC_2_0_RegSetValue("AlertMinutes", m_AlertMinutes);
            Registry.CC_2_0_RegSetValue("AlertMonthlyBill", m_AlertMonthlyBill);
            Registry.CC_2_0_RegSetValue("AlertMonthlyEstimated", m_AlertMonthlyEstimated);
        }



        private static int m_DeviceType = 0;
        public static int DeviceType
        {
            get
            {
                m_DeviceType = Registry.CC_2_0_RegGetValue("DeviceType", m_DeviceType);
                return m_DeviceType;
            }
            set
            {
                m_DeviceType = value;
            }
        }

        private static string m_RegisterKey = "";
        /// <summary>
        /// Takes the serial number from the live device query, but when bit 1 of errorCode is set
        /// that query failed, and the ID stored by StoreRegisterDeviceInfo is used instead.
        /// </summary>
        public static string DeviceID
        {
            get
            {
                string result = "";
                result = Marshal.PtrToStringUni(CurrentDevice.serialNumber);
                if ((CurrentDevice.errorCode & 1) == 1)
                {
                    // device info not available, fall back to the stored registry value
                    result = Registry.CC_2_0_RegGetValue("DeviceID", "");
                }
                return result;
            }
        }

        /// <summary>
        /// Writes the cached DeviceType field rather than a fresh registry read, together with the
        /// current DeviceID, which may itself be the registry fallback.
        /// </summary>
        public static void StoreRegisterDeviceInfo()
        {
            Registry.CC_2_0_RegSetValue("DeviceType", m_DeviceType);
            Registry.CC_2_0_RegSetValue("DeviceID", DeviceID);
        }


        /// <summary>
        /// Encodes the live radio flags as 1 for GSM plus 2 for CDMA, so a dual-mode device stores
        /// 3, and persists the result for the fallback paths of the DeviceIs properties.
        /// </summary>
        public static void StoreDeviceInfo()
        {
            int tmpDeviceType = 0;
            if (CurrentDevice.isGSM)
            {
                tmpDeviceType++;
            }
            if (CurrentDevice.isCDMA)
            {
                tmpDeviceType += 2;
            }
            DeviceType = tmpDeviceType;
            StoreRegisterDeviceInfo();
        }

        private static byte[] m_ScValue = null;
        /// <summary>
        /// Rebuilds the shared 16-byte buffer on every read: it is zeroed, then filled from the
        /// registry value, copying at most 16 bytes so that a shorter stored value leaves the tail
        /// zero and a longer one is cut. Callers get the same array instance and modify it in place
        /// before StoreScValue writes it back. Even indexes hold the LastRegisterCheck bytes in
        /// BitConverter order, and odd indexes hold the FirstStart bytes reversed.
        /// </summary>
        public static byte[] ScValue
        {
            get
            {
                if (m_ScValue == null)
                {
                    m_ScValue = new byte[16];
                }
                for (int i = 0; i < 16; i++)
                {
                    m_ScValue[i] = 0;
                }
                byte[] tmpScValue = Registry.CC_2_0_RegGetValue("Scvalue", m_ScValue);
                if (tmpScValue != null)
                {
                    int iMax = 16;
                    if (tmpScValue.GetLength(0) < iMax)
                    {
                        iMax = tmpScValue.GetLength(0);
                    }
                    for (int i = 0; i < iMax; i++)
                    {
                        m_ScValue[i] = tmpScValue[i];
                    }
                }
                return m_ScValue;
            }
        }
        public static void StoreScValue()
        {
            Registry.CC_2_0_RegSetValue("Scvalue", m_ScValue);
        }


        private static bool m_isFirstStart = false;
        private static long m_FirstStart = 0;
        /// <summary>
        /// Decoded from the odd bytes of ScValue: byte 1 becomes the last of the eight file-time
        /// bytes and byte 15 the first. A value FromFileTimeUtc rejects, such as a negative one,
        /// yields the current time instead. The setter only updates the field; StoreFirstStart
        /// persists it.
        /// </summary>
        public static DateTime FirstStart
        {
            get
            {
                DateTime result;
                byte[] scvalue = ScValue;
                byte[] scinfo = new byte[8];
                for (int i = 0; i < 8; i++)
                {
                    scinfo[7 - i] = scvalue[i * 2 + 1];
                }
                m_FirstStart = BitConverter.ToInt64(scinfo, 0);
                try
                {
                    result = DateTime.FromFileTimeUtc(m_FirstStart);
                }
                catch
                {
                    result = DateTime.UtcNow;
                }
                return result;
            }
            set
            {
                long tmpFirstStart;
                try
                {
                    tmpFirstStart = value.ToFileTimeUtc();
                }
                catch
                {
                    tmpFirstStart = 0;
                }
                m_FirstStart = tmpFirstStart;
            }
        }
        /// <summary>
        /// Reloading ScValue first keeps the even bytes, and with them LastRegisterCheck, as
        /// stored; only the odd bytes are then overwritten with m_FirstStart.
        /// </summary>
        public static void StoreFirstStart()
        {
            byte[] scvalue = ScValue;
            byte[] scinfo = BitConverter.GetBytes(m_FirstStart);
            for (int i = 0; i < 8; i++)
            {
                scvalue[i * 2 + 1] = scinfo[7 - i];
            }
            StoreScValue();
        }
        /// <summary>
        /// Flags a first start when the stored first-start time lies more than 100 years before
        /// now. The flag lives only in memory until SetFirstStart clears it.
        /// </summary>
        public static void InitFirstStart()
        {
            DateTime now = System.DateTime.Now;
            if (FirstStart.ToLocalTime() < now.AddYears(-100))
            {
                m_isFirstStart = true;
            }
        }
        /// <summary>
        /// Acts only after InitFirstStart raised the flag. It clears the flag, records now in UTC
        /// and writes it into ScValue, so later starts no longer count as first.
        /// </summary>
        public static void SetFirstStart()
        {
            if (m_isFirstStart)
            {
                DateTime now = System.DateTime.Now;
                m_isFirstStart = false;
                FirstStart = now.ToUniversalTime();
                StoreFirstStart();
            }
        }

        /// <summary>
        /// Keeps LastRegisterCheck within a day of the clock and reports whether InitFirstStart
        /// flagged a first start. If the clock is behind the stored time, the stored time becomes
        /// now minus one day; the second test then holds at once, so it ends as now. Otherwise it
        /// moves to now only after a full day: stored 10:00, now 09:59 the next day, leaves it
        /// unchanged.
        /// </summary>
        public static bool CheckFirstStart()
        {
            DateTime now = System.DateTime.Now;
            DateTime tmpLastRegisterCheck;
            if (now < LastRegisterCheck.ToLocalTime())
            {
                tmpLastRegisterCheck = now.AddDays(-1);
                LastRegisterCheck = tmpLastRegisterCheck.ToUniversalTime();
                StoreLastRegisterCheck();
            }
            if (now >= LastRegisterCheck.ToLocalTime().AddDays(1))
            {
                LastRegisterCheck = now.ToUniversalTime();
                StoreLastRegisterCheck();
            }
            bool result = false;
            if (m_isFirstStart)
            {
                result = true;
            }
            return result;
        }
        private static long m_LastRegisterCheck = 0;
        /// <summary>
        /// Decoded from the even bytes of ScValue in order. An unreadable value yields a time 365
        /// days back, which CheckFirstStart then renews to now.
        /// </summary>
        public static DateTime LastRegisterCheck
        {
            get
            {
                DateTime result;
                byte[] scvalue = ScValue;
                byte[] scinfo = new byte[8];
                for (int i = 0; i < 8; i++)
                {
                    scinfo[i] = scvalue[i * 2];
                }
                m_LastRegisterCheck = BitConverter.ToInt64(scinfo, 0);
                try
                {
                    result = DateTime.FromFileTimeUtc(m_LastRegisterCheck);
                }
                catch
                {
                    result = DateTime.UtcNow.AddDays(-365);
                }
                return result;
            }
            set
            {
                long tmpLastRegisterCheck;
                try
                {
                    tmpLastRegisterCheck = value.ToFileTimeUtc();
                }
                catch
                {
                    tmpLastRegisterCheck = 0;
                }
                m_LastRegisterCheck = tmpLastRegisterCheck;
            }
        }
        /// <summary>
        /// Mirrors StoreFirstStart: only the even bytes are replaced, so the stored FirstStart
        /// survives.
        /// </summary>
        public static void StoreLastRegisterCheck()
        {
            byte[] scvalue = ScValue;
            byte[] scinfo = BitConverter.GetBytes(m_LastRegisterCheck);
            for (int i = 0; i < 8; i++)
            {
                scvalue[i * 2] = scinfo[i];
            }
            StoreScValue();
        }
        #endregion

    }

}
