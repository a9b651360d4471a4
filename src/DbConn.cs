/*
 * Binds to a native profile-scoped table store in RalvatoUtils.dll through P/Invoke, and keeps
 * table wrappers in static fields for the profile and location the app is working on. Native
 * record work follows an open, act, close pattern. tallenor_open takes a profile ID and one of the
 * TABLEID values and returns a handle, which is checked against INVALID_HANDLE_VALUE and passed
 * with the same table ID to the record calls and to tallenor_close. Profiles and locations load on
 * their first get; the other cached tables stay null until their read method or setter assigns
 * them, and they are keyed by AppSettings.CurrentProfileID and CurrentLocationID at that moment.
 * Profile creation chains CreateNewProfile into default location, destination and data connection
 * setup.
 */
namespace tallenor
{
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    public partial class DbConn
    {
        public static int CHECKDB_SUCCESS;
        public static int CHECKDB_ERRORVERSION;
        public static int CHECKDB_ERRORSTRUCTURE;

        // Sorting types
        public static int SORTBY_DATETIME_ASC;
        public static int SORTBY_DATETIME_DESC;
        public static int SORTBY_TYPE_DATETIME_ASC;
        public static int SORTBY_TYPE_DATETIME_DESC;
        public static int SORTBY_ISCALCULATED_DESC;
        public static int SORTBY_NUMBER;
        public static int DEST_SORTBY_LOC_ACT;
        public static int NUMBERPATTERN_SORTBY_FKID;
        public static int NUMBERPATTERN_SORTBY_NAME;
        public static int NUMBERPATTERN_SORTBY_LOCDIR;
        public static int LOCATION_SORTBY_NAME;
        public static int LOCNETWORK_SORTBY_FKID;
        public static int LOCNETWORK_SORTBY_MCCMNC;
        public static int LOCDATA_SORTBY_FKID;
        public static int LOCHOLIDAY_SORTBY_FKID;
        public static int LOCPEAK_SORTBY_FKID;
        public static int ROLLOVER_SORTBY_YMD;

        /// <summary>
        /// Table selectors passed as the int tableID to tallenor_open, the record calls and
        /// tallenor_close. The shown callers pass tallenor_close the same value they opened the
        /// handle with.
        /// </summary>
        public static int TABLEID_PROFILES;
        public static int TABLEID_CALLLOG;
        public static int TABLEID_DESTINATION;
        public static int TABLEID_NUMBERPATTERN;
        public static int TABLEID_LOCATION;
        public static int TABLEID_LOCNETWORK;
        public static int TABLEID_LOCDATA;
        public static int TABLEID_LOCHOLIDAY;
        public static int TABLEID_LOCPEAK;
        public static int TABLEID_ROLLOVER;
        public static int TABLEID_PERIODVALUES;
        public static int TABLEID_PERIODDATAVALUES;

        /// <summary>
        /// Codes compared with the int results of the native calls. MoveNumberPattern tests its
        /// result against ERROR_SUCCESS and treats any other value as failure.
        /// </summary>
        public static int ERROR_TOO_MANY_OPEN_FILES;
        public static int ERROR_ACCESS_DENIED;
        public static int ERROR_INVALID_HANDLE;
        public static int ERROR_NOT_ENOUGH_MEMORY;
        public static int ERROR_OUTOFMEMORY;
        public static int ERROR_SEEK;
        public static int ERROR_SHARING_VIOLATION;
        public static int ERROR_HANDLE_DISK_FULL;
        public static int ERROR_INVALID_PARAMETER;
        public static int ERROR_SUCCESS;
        public static int ERROR_NO_MORE_ITEMS;
        /// <summary>
        /// tallenor_open and the openSorted functions return an IntPtr handle. Callers compare it
        /// with this value, not with IntPtr.Zero, to detect a failed open before any record call.
        /// </summary>
        public static IntPtr INVALID_HANDLE_VALUE;

        /// <summary>
        /// Cached tables shared by the whole program through the static properties below. Each
        /// starts null. A loaded table is built from the profile and location IDs current at load
        /// time and is not rebuilt when AppSettings changes; assign null or call the matching read
        /// method to refresh it.
        /// </summary>
        private static TalleNorProfileDT m_CurrentProfilesDT = null;
        private static TalleNorLocationDT m_CurrentLocationsDT = null;
        private static TalleNorLocationNetworkDT m_CurrentLocationNetworksDT = null;
        private static TalleNorCallLogDT m_CurrentCallLogDT = null;
        private static TalleNorDestinationDT m_CurrentOutgoingDestDT = null;
        private static TalleNorNumberPatternDT m_CurrentOutgoingNumberPatternDT = null;
        private static TalleNorDestinationDT m_CurrentIncomingDestDT = null;
        private static TalleNorNumberPatternDT m_CurrentIncomingNumberPatternDT = null;
        private static TalleNorDataConnectionDT m_CurrentDataConnectionsDT = null;
        private static TalleNorHolidayDT m_CurrentHolidaysDT = null;
        private static TalleNorPeakTimesDT m_CurrentPeakTimesDT = null;
        private static TalleNorRolloverDT m_CurrentRolloverDT = null;

        public static string[] ContactNumber;
        public static string[] NumberPattern;

        /// <summary>
        /// C# structs default to LayoutKind.Sequential, so field order and field types form the
        /// marshaled layout. Reordering or retyping a field changes what the native side reads or
        /// writes.
        /// </summary>
        public struct DeviceInfo {
            public IntPtr lineState;
            public IntPtr registerState;
            public IntPtr GPRSClass;
            public IntPtr systemType;
            public IntPtr operatorName;
            public IntPtr operatorShortName;
            public IntPtr model;
            public IntPtr revision;
            public IntPtr serialNumber;
            public IntPtr manufacturer;
            public IntPtr subscriberNumber;
            public Int32 signalLevel;
            public Int32 signalDbm;
            public bool isGSM;
            public bool isCDMA;
            public Int64 errorCode;
        }


        /// <summary>
        /// Every import sets SetLastError, so Marshal.GetLastWin32Error returns the native error
        /// after a failed call. Read it immediately after the call, before another P/Invoke can
        /// overwrite it.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_checkDB();

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_isValidLicenceKey(System.IntPtr rpnString, System.IntPtr imeiOrSync, System.IntPtr inputKey);

        /// <summary>
        /// The native side sets the path through the ref IntPtr. The managed caller must turn that
        /// pointer into a string with Marshal, as StandardNumber does for its output.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getAppPath(ref System.IntPtr appPath);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_getDeviceInfo(System.IntPtr deviceInfo);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_fillPhoneLog();

        /// <summary>
        /// mcc and mnc are ushort here, while existsMCCMNC takes uint, so callers cast between the
        /// two widths.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_importPhoneLogIntoCallLog(uint profileID, ushort mcc, ushort mnc, bool checkAgainstCallLog, int month, int year);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_duplicateCallLog(uint profileIDFrom, uint profileIDTo);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_writeCallLogToCSV(uint profileID, System.IntPtr filename, int lang);

        /// <summary>
        /// profileID is passed by ref, so the native side can write a profile ID back after the
        /// import.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_importXML(System.IntPtr xmlContent, bool isFile, ref uint profileID, bool isGSM, bool isCDMA);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_setDirtyFlag(uint profileID, bool flag);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getDirtyFlag(uint profileID, ref bool flag);

        /// <summary>
        /// The record is a raw IntPtr rather than a marshaled struct, so the caller supplies the
        /// buffer and reads the result back from it.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getPeriodByDate(uint profileID, uint month, uint year, System.IntPtr periodRecord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_calculatePeriod(uint profileID, ref TallenorDateTime.TallenorDateTimeType PeriodStartDate, ref TallenorDateTime.TallenorDateTimeType PeriodEndDate, System.IntPtr PeriodRecord);

        /// <summary>
        /// Returns a handle for one table of one profile, which goes to the record functions below.
        /// Every successful open in the shown callers is matched by tallenor_close with the same
        /// table ID.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern System.IntPtr tallenor_open(uint profileID, int tableID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_addRecord(System.IntPtr hDataBase, int tableID, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_updateRecord(System.IntPtr hDataBase, int tableID, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getRecordByID(System.IntPtr hDataBase, int tableID, System.IntPtr precord, uint recID);

        /// <summary>
        /// getNextRecord takes no position argument, so the position it reads from is held behind
        /// the handle. The absolute and relative variants take an explicit position instead.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getNextRecord(System.IntPtr hDataBase, int tableID, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getRecordFromAbsPosition(System.IntPtr hDataBase, int tableID, System.IntPtr precord, int pos);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getRecordFromRelPosition(System.IntPtr hDataBase, int tableID, System.IntPtr precord, int pos, LogRecordType type);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_deleteRecord(System.IntPtr hDataBase, int tableID, uint recID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_close(System.IntPtr hDataBase, int tabelID);

        /// <summary>
        /// Returns a handle like tallenor_open, but already narrowed and ordered. sortBy is an int
        /// matching the SORTBY fields, cdtt is a native date struct passed by ref, and number is a
        /// native string pointer.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern System.IntPtr tallenor_openSorted_CallLog(uint ProfileID, int sortBy, int type, ref TallenorDateTime.TallenorDateTimeType cdtt, bool isCalculated, System.IntPtr number);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getLocation(uint profileID, ushort mcc, ushort mnc, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern System.IntPtr tallenor_openSortedByLocationID(uint profileID, int tableID, uint locationID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern System.IntPtr tallenor_openSortedByLocIDDirection(uint profileID, int tableID, uint locationID, uint direction);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern System.IntPtr tallenor_openSortedByLocIDDestID(uint profileID, int tableID, uint locationID, uint destinationID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getActiveProfile(System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_setActiveProfile(uint profileID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getProfileByIMSI(System.IntPtr imsi, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_createXML(uint profileID, bool printCRLF);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_unmount(uint profileID);

        /// <summary>
        /// locationID is passed by ref, so the native side can write back an ID after duplicating.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_duplicateLocation(uint profileID, ref uint locationID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_duplicateProfile(ref uint profileID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getDataConnectionIDByType(ref uint connectionID, uint profileID, uint locationID, DataConnectionType type);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getDestinationIDByNumber(ref uint destinationID, uint profileID, uint locationID, uint direction, System.IntPtr number);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_getDestinationIDByRecordID(ref uint destinationID, uint profileID, uint locationID, uint recID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_deleteProfile(uint profileID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_deleteLocation(uint profileID, uint locationID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_deleteDestination(uint profileID, uint locationID, uint destinationID);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_moveNumberPattern(uint profileID, uint locationID, uint direction, uint destinationIDNew, bool isPattern, System.IntPtr number);

        /// <summary>
        /// isDuplicate and dupDestID are outputs written through their refs. The record to test is
        /// passed as a raw pointer.
        /// </summary>
        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern int tallenor_isDuplicateNumberPattern(ref bool isDuplicate, ref uint dupDestID,
                                                               uint profileID, System.IntPtr precord);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_readCurrentMCCMNC(ref ushort mcc, ref ushort mnc);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_getSimMCCMNC(ref ushort mcc, ref ushort mnc);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_getSimIMSI(ref IntPtr imsi);

        [DllImport("RalvatoUtils.dll", SetLastError = true)]
        public static extern bool tallenor_standardizeNumber(ref System.IntPtr StdNumber, System.IntPtr Number);

        /// <summary>
        /// Copies Number into native memory and lets the native function write a pointer to the
        /// standardized text into output. Only the input copy is freed before output is read as
        /// UTF-16. The bool result of the native call is ignored. If output is still IntPtr.Zero,
        /// Marshal.PtrToStringUni returns null, so callers can get null back.
        /// </summary>
        public static string StandardNumber(string Number) {
            IntPtr input = Memory.StringAlloc(Number);
            IntPtr output = IntPtr.Zero;
            tallenor_standardizeNumber(ref output, input);
            Memory.StringFree(input);
            return Marshal.PtrToStringUni(output);
        }

        /// <summary>
        /// Overload that drops the record ID. It forwards to the five-argument existsMCCMNC for the
        /// given profile and returns that call's result unchanged.
        /// </summary>
        public static bool existsMCCMNC(uint ProfileID, uint MCC, uint MNC, out bool exists) {
            exists = false;
            uint recID = 0;

            return (existsMCCMNC(ProfileID, MCC, MNC, out exists, out recID));
        }

        /// <summary>
        /// Runs the same check against AppSettings.CurrentProfileID, read at call time, and also
        /// returns the matching record ID.
        /// </summary>
        public static bool existsMCCMNC(uint MCC, uint MNC, out bool exists, out uint recID) {
            exists = false;
            recID = 0;

            return (existsMCCMNC (AppSettings.CurrentProfileID, MCC, MNC, out exists, out recID));
        }


        // CurrentProfilesDT
        public static TalleNorProfileDT CurrentProfilesDT
        {
            // Lazy load: the first get builds and reads the profile table, and later gets return
            // that same instance. Setting the property to null forces a fresh read on the next
            // get.
            get
            {
                if (m_CurrentProfilesDT == null)
                {
                    m_CurrentProfilesDT = new TalleNorProfileDT();
                    m_CurrentProfilesDT.ReadDatabaseTable();
                }
                return m_CurrentProfilesDT;
            }
            set
            {
                m_CurrentProfilesDT = value;
            }
        }

        // CurrentLocationsDT
        public static TalleNorLocationDT CurrentLocationsDT
        {
            // Loads on first get for the profile current at that moment. Only null is checked, so
            // switching AppSettings.CurrentProfileID leaves the old profile's locations here until
            // the property is set to null.
            get
            {
                if (m_CurrentLocationsDT == null)
                {
                    m_CurrentLocationsDT = new TalleNorLocationDT(AppSettings.CurrentProfileID);
                    m_CurrentLocationsDT.ReadDatabaseTable();
                }
                return m_CurrentLocationsDT;
            }
            set
            {
                m_CurrentLocationsDT = value;
            }
        }

        // m_CurrentLocationNetworksDT
        public static TalleNorLocationNetworkDT CurrentLocationNetworksDT
        {
            // Unlike profiles and locations, this getter loads nothing. It returns null until
            // readCurrentLocationNetworksDT or the setter assigns a table.
            get
            {
                return m_CurrentLocationNetworksDT;
            }
            set
            {
                m_CurrentLocationNetworksDT = value;
            }
        }
        /// <summary>
        /// Rebuilds the network table for LocationID under the current profile. DoEvents runs after
        /// each cursor change so that pending messages are handled and the change shows before and
        /// after the blocking read.
        /// </summary>
        public static void readCurrentLocationNetworksDT(uint LocationID)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            m_CurrentLocationNetworksDT = new TalleNorLocationNetworkDT(AppSettings.CurrentProfileID, LocationID);
            m_CurrentLocationNetworksDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentCallLogDT
        public static TalleNorCallLogDT CurrentCallLogDT
        {
            get
            {
                return m_CurrentCallLogDT;
            }
            set
            {
                m_CurrentCallLogDT = value;
            }
        }
        /// <summary>
        /// Replaces the cached call log with one for currPeriod under the current profile. The
        /// write goes through the property setter, which stores into the same field.
        /// </summary>
        public static void readCurrentCallLogDT(TalleNorPeriod currPeriod)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentCallLogDT = new TalleNorCallLogDT(AppSettings.CurrentProfileID, currPeriod);
            CurrentCallLogDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentOutgoingDestDT
        public static TalleNorDestinationDT CurrentOutgoingDestDT
        {
            get
            {
                return m_CurrentOutgoingDestDT;
            }
            set
            {
                m_CurrentOutgoingDestDT = value;
            }
        }
        /// <summary>
        /// Outgoing destinations are always read with directionOut for
        /// AppSettings.CurrentLocationID, so set the current location before calling this.
        /// </summary>
        public static void readCurrentOutgoingDestDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentOutgoingDestDT = new TalleNorDestinationDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, LogDirectionType.directionOut);
            CurrentOutgoingDestDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentOutgoingNumberPatternDT
        public static TalleNorNumberPatternDT CurrentOutgoingNumberPatternDT
        {
            get
            {
                return m_CurrentOutgoingNumberPatternDT;
            }
            set
            {
                m_CurrentOutgoingNumberPatternDT = value;
            }
        }
        /// <summary>
        /// Despite the outgoing name, the direction comes from the caller and is passed through
        /// unchanged. DestinationID selects whose patterns are loaded.
        /// </summary>
        public static void readCurrentOutgoingNumberPatternDT(uint DestinationID, LogDirectionType Direction)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentOutgoingNumberPatternDT = new TalleNorNumberPatternDT(
                AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, DestinationID, Direction);
            CurrentOutgoingNumberPatternDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentIncomingDestDT
        public static TalleNorDestinationDT CurrentIncomingDestDT
        {
            get
            {
                return m_CurrentIncomingDestDT;
            }
            set
            {
                m_CurrentIncomingDestDT = value;
            }
        }
        /// <summary>
        /// Mirror of readCurrentOutgoingDestDT using directionIn. The two destination tables are
        /// cached separately, so reading one leaves the other as it was.
        /// </summary>
        public static void readCurrentIncomingDestDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentIncomingDestDT = new TalleNorDestinationDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, LogDirectionType.directionIn);
            CurrentIncomingDestDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentIncomingNumberPatternDT
        public static TalleNorNumberPatternDT CurrentIncomingNumberPatternDT
        {
            get
            {
                return m_CurrentIncomingNumberPatternDT;
            }
            set
            {
                m_CurrentIncomingNumberPatternDT = value;
            }
        }
        /// <summary>
        /// Same as the outgoing pattern reader but stored in the incoming cache. Both take
        /// Direction from the caller.
        /// </summary>
        public static void readCurrentIncomingNumberPatternDT(uint DestinationID, LogDirectionType Direction)
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentIncomingNumberPatternDT = new TalleNorNumberPatternDT(
                AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, DestinationID, Direction);
            CurrentIncomingNumberPatternDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentDataConnectionsDT
        public static TalleNorDataConnectionDT CurrentDataConnectionsDT
        {
            get
            {
                return m_CurrentDataConnectionsDT;
            }
            set
            {
                m_CurrentDataConnectionsDT = value;
            }
        }
        /// <summary>
        /// Loads the data connection table for the current profile and location, replacing any
        /// cached one.
        /// </summary>
        public static void readCurrentDataConnectionsDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentDataConnectionsDT = new TalleNorDataConnectionDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID);
            CurrentDataConnectionsDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentHolidaysDT
        public static TalleNorHolidayDT CurrentHolidaysDT
        {
            get
            {
                return m_CurrentHolidaysDT;
            }
            set
            {
                m_CurrentHolidaysDT = value;
            }
        }
        /// <summary>
        /// Holidays are scoped by both profile and location. A table read earlier stays cached
        /// after the location changes unless this is called again.
        /// </summary>
        public static void readCurrentHolidaysDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentHolidaysDT = new TalleNorHolidayDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID);
            CurrentHolidaysDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        // m_CurrentPeakTimesDT
        public static TalleNorPeakTimesDT CurrentPeakTimesDT
        {
            get
            {
                return m_CurrentPeakTimesDT;
            }
            set
            {
                m_CurrentPeakTimesDT = value;
            }
        }
        /// <summary>
        /// After reading, makes sure the cached table has a current row. If the location has no
        /// peak-time rows, one empty row is added and saved; otherwise the first row is selected.
        /// </summary>
        public static void readCurrentPeakTimesDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentPeakTimesDT = new TalleNorPeakTimesDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID);
            CurrentPeakTimesDT.ReadDatabaseTable();

            if (CurrentPeakTimesDT.RowCount < 1)
            {
                //				create the uniqe location based peakTimes record
                long ID = -1;
                // ID starts at -1 and receives the new row's ID from AddEmptyRow. After CurrentID
                // is set, CurrentRow is checked, and UpdateCurrentRow runs only when that lookup
                // gives a row index of 0 or more.
                if (CurrentPeakTimesDT.AddEmptyRow(ref ID))
                {
                    CurrentPeakTimesDT.CurrentID = ID;
                    if (CurrentPeakTimesDT.CurrentRow >= 0)
                    {
                        CurrentPeakTimesDT.UpdateCurrentRow();
                    }
                }
            }
            else
            {
                // With rows already present, the first row in the view becomes current.
                CurrentPeakTimesDT.CurrentRow = 0;
            }
            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }


        // m_CurrentRolloverDT
        public static TalleNorRolloverDT CurrentRolloverDT
        {
            get
            {
                return m_CurrentRolloverDT;
            }
            set
            {
                m_CurrentRolloverDT = value;
            }
        }
        /// <summary>
        /// Rollover data is scoped to the profile only, not to a location.
        /// </summary>
        public static void readCurrentRolloverDT()
        {
            Cursor.Current = Cursors.WaitCursor;
            Application.DoEvents();

            CurrentRolloverDT = new TalleNorRolloverDT(AppSettings.CurrentProfileID);
            CurrentRolloverDT.ReadDatabaseTable();

            Cursor.Current = Cursors.Default;
            Application.DoEvents();
        }

        /// <summary>
        /// Convenience overload that discards the six default destination and connection IDs.
        /// </summary>
        public static bool CreateNewProfile(ref long ID, string ProfileName, bool SimCardProfile) {
            uint DestIDAllIn;
            uint DestIDAllOut;
            uint DestIDLandLine;
            uint DestIDMobile;
            uint DestIDGsmConn;
            uint DestIDGprsConn;

            return CreateNewProfile(
                ref ID, ProfileName, SimCardProfile, out DestIDAllIn, out DestIDAllOut,
                out DestIDLandLine, out DestIDMobile, out DestIDGsmConn, out DestIDGprsConn);
        }
        
        /// <summary>
        /// Creates the profile row, then its default location. The out IDs start at 0 and keep that
        /// value unless AddDefLocationToProfile runs and fills them. The return value is that
        /// call's result, so the profile row is already saved even when false comes back from the
        /// location setup.
        /// </summary>
        public static bool CreateNewProfile(ref long ID, string ProfileName, bool SimCardProfile,
                                            out uint DestIDAllIn, out uint DestIDAllOut,
                                            out uint DestIDLandline, out uint DestIDMobile,
                                            out uint DestIDGsmConn, out uint DestIDGprsConn)
        {
            DestIDMobile = 0;
            DestIDLandline = 0;
            DestIDAllOut = 0;
            DestIDAllIn = 0;
            DestIDGsmConn = 0;
            DestIDGprsConn = 0;

            bool success = false;
            // When the device is neither GSM nor CDMA, nothing is written and false is returned.
            if (AppSettings.DeviceIsGSM || AppSettings.DeviceIsCDMA)
            {
                //				create new profile
                ID = -1;
                if (CurrentProfilesDT.AddEmptyRow(ref ID))
                {
                    CurrentProfilesDT.CurrentID = ID;
                    if (CurrentProfilesDT.CurrentRow >= 0)
                    {
                        string imsi = AppSettings.SimCardIMSI;

                        //  do not alow a new profile with the same IMSI
                        bool exists = false;
                        existsIMSI(imsi, out exists);

                        //  exists => new profile wont be free profile
                        if (exists)
                        {
                            // Overriding the caller's SimCardProfile sends the row down the else
                            // branch below, giving an empty IMSI and ISACTIVE false.
                            SimCardProfile = false;
                        }

                        // The new row is reached through DefaultView at CurrentRow, so its fields
                        // are edited in place and then saved by UpdateCurrentRow.
                        System.Data.DataRowView newRow = CurrentProfilesDT.DefaultView[CurrentProfilesDT.CurrentRow];
                        string locName = AppSettings.SystemCountryName;
                        // The location is named after the system country, and falls back to a
                        // fixed label when that name is empty.
                        if (locName == "") {
                            locName = "Default Location";
                        }
                        //  profile name
                        newRow["NAME"] = ProfileName;

                        //  profile is free profile
                        if (SimCardProfile)
                        {
                            newRow["IMSI"] = imsi;
                            newRow["ISACTIVE"] = true;
                        }
                        else
                        {
                            newRow["IMSI"] = "";
                            newRow["ISACTIVE"] = false;
                        }
                        newRow["CURRENCY"] = AppSettings.SystemCurrencySymbol;
                        newRow["DECIMALS"] = 4;
                        CurrentProfilesDT.UpdateCurrentRow();

                        // CurrentID is cast to uint for the location setup. locID is filled by
                        // AddDefLocationToProfile but not returned to the caller.
                        long locID = -1;
                        success = AddDefLocationToProfile(
                            ref locID, (uint)CurrentProfilesDT.CurrentID, locName,
                            out DestIDAllIn, out DestIDAllOut,
                            out DestIDLandline, out DestIDMobile,
                            out DestIDGsmConn, out DestIDGprsConn);
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Makes sure the location has network entries for both the SIM's MCC/MNC and the IMSI's
        /// MCC/MNC. Each pair is checked separately, added only when missing, and gets its own
        /// LOCNETWORK handle. Example: a missing SIM pair added successfully plus an IMSI pair
        /// already present gives true. A failed open on the first add leaves added false, and it
        /// stays false.
        /// </summary>
        public static bool AddDefMccMncToLocation(uint ProfileID, uint LocationID)
        {
            bool success = true;
            bool added = false;
            bool exists = false;

            // The lookup covers the whole profile, not LocationID, so a pair already attached to
            // another location of this profile counts as present and is not added here. The bool
            // result is ignored; only exists is used.
            existsMCCMNC(ProfileID, (uint)AppSettings.SimCardMCC, (uint)AppSettings.SimCardMNC, out exists);
            if (!exists) {
                IntPtr hdb = IntPtr.Zero;
                hdb = tallenor_open(ProfileID, DbConn.TABLEID_LOCNETWORK);
                if (hdb != DbConn.INVALID_HANDLE_VALUE) {
                    added = AddMccMnc(
                        hdb, LocationID, AppSettings.SimCardMCC, AppSettings.SimCardMNC,
                        AppSettings.OperatorName);
                    // Closed with the same table ID it was opened with, right after the single
                    // add.
                    tallenor_close(hdb, DbConn.TABLEID_LOCNETWORK);
                }
            }
            else {
                added = true;
            }

            // The IMSI-derived pair is added with a fixed operator label, since no operator name
            // is read for it.
            existsMCCMNC(ProfileID, (uint)AppSettings.ImsiMCC, (uint)AppSettings.ImsiMNC, out exists);
            if (!exists) {
                IntPtr hdb = IntPtr.Zero;
                hdb = tallenor_open(ProfileID, DbConn.TABLEID_LOCNETWORK);
                if (hdb != DbConn.INVALID_HANDLE_VALUE) {
                    added &= AddMccMnc(
                        hdb, LocationID, AppSettings.ImsiMCC, AppSettings.ImsiMNC,
                        "operator");
                    tallenor_close(hdb, DbConn.TABLEID_LOCNETWORK);
                }
            }
            else {
                // success is never changed from true in this method, so this leaves added as it
                // was. added turns false only through a failed add or a failed first-branch open;
                // a failed open here leaves it unchanged.
                added &= success;
            }

            return (added);
        }

        /// <summary>
        /// Creates the standard destinations and two data connections for a location. Each add
        /// result is ANDed into success, so one failure makes the result false but later adds still
        /// run. A failed open of either table also gives false without skipping the other table.
        /// Voicemail and International IDs go into the unused DestID.
        /// </summary>
        public static bool AddDefDestinationsToLocation(uint ProfileID, uint LocationID,
                                                        out uint DestIDAllIn,
        out uint DestIDAllOut, out uint DestIDLandline, out uint DestIDMobile,
        out uint DestIDGsmConn, out uint DestIDGprsConn)
        {
            DestIDMobile = 0;
            DestIDLandline = 0;
            DestIDAllOut = 0;
            DestIDAllIn = 0;
            DestIDGsmConn = 0;
            DestIDGprsConn = 0;

            uint DestID;
            bool success = true;
            IntPtr hdb = IntPtr.Zero;
            hdb = tallenor_open(ProfileID, DbConn.TABLEID_DESTINATION);
            if (hdb != DbConn.INVALID_HANDLE_VALUE)
            {
                // Only the two catch-all destinations, All Outgoing and All Incoming, pass true
                // for the boolean argument; the rest pass false.
                success &= AddDestination(
                    hdb, LocationID, "All Outgoing", LogDirectionType.directionOut, true, out DestIDAllOut);
                success &= AddDestination(
                    hdb, LocationID, "Voicemail", LogDirectionType.directionOut, false,
                    out DestID);
                success &= AddDestination(
                    hdb, LocationID, "International", LogDirectionType.directionOut, false,
                    out DestID);
                success &= AddDestination(
                    hdb, LocationID, "Mobile", LogDirectionType.directionOut, false,
                    out DestIDMobile);
                success &= AddDestination(
                    hdb, LocationID, "Landline", LogDirectionType.directionOut, false,
                    out DestIDLandline);
                //adding destination for incoming calls
                success &= AddDestination(
                    hdb, LocationID, "All Incoming", LogDirectionType.directionIn, true,
                    out DestIDAllIn);

                tallenor_close(hdb, DbConn.TABLEID_DESTINATION);
            }
            else
            {
                success = false;
            }

            //adding destination for data connections ( gsm/gprs )
            hdb = tallenor_open(ProfileID, DbConn.TABLEID_LOCDATA);
            // hdb is reused here. The destination handle was closed above, or was never valid, so
            // overwriting it drops nothing.
            if (hdb != DbConn.INVALID_HANDLE_VALUE)
            {
                // The CSD and GPRS connection types get one record each, and their IDs are
                // returned through the outs.
                success &= AddDataConnection(
                    hdb, LocationID, "GSM-Modem",
                    DataConnectionType.connectionCSD, out DestIDGsmConn);
                success &= AddDataConnection(
                    hdb, LocationID, "GPRS/UMTS",
                    DataConnectionType.connectionGPRS, out DestIDGprsConn);

                tallenor_close(hdb, DbConn.TABLEID_LOCDATA);
            }
            else
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Moves one number or pattern to another destination in a single native call.
        /// OldDestinationID is used only for the equality check: equal IDs return false without
        /// touching the database. The profile is AppSettings.CurrentProfileID, and true means the
        /// native result equalled ERROR_SUCCESS.
        /// </summary>
        public static bool MoveNumberPattern(uint LocationID, uint Direction, uint OldDestinationID,
                                             uint NewDestinationID, bool isPattern, string Number)
        {
            bool success = false;

            if (OldDestinationID != NewDestinationID) {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();

                // Number is copied to native memory for the call and freed right after it, whether
                // or not the move succeeded.
                IntPtr pnumberEx = Memory.StringAlloc(Number);
                if (tallenor_moveNumberPattern(AppSettings.CurrentProfileID, LocationID, Direction, NewDestinationID, isPattern, pnumberEx) == DbConn.ERROR_SUCCESS) {
                    success = true;
                }
                Memory.StringFree(pnumberEx);

                Cursor.Current = Cursors.Default;
                Application.DoEvents();
            }

            return success;
        }

        /// <summary>
        /// Moves a single number through the managed tables instead of the native call. Only rows
        /// with ISPATTERN false are handled. It tries to delete every matching row in the old
        /// destination's table, then adds a row to the new one unless an equal number is already
        /// there, which also counts as success. Rows with ISPATTERN true are left alone.
        /// </summary>
        public static bool MoveNumberPatternXXX(uint LocationID, uint Direction, uint OldDestinationID,
                                             uint NewDestinationID, string Number)
        {
            bool success = false;
            bool all_deleted = true;
            bool all_added = false;
            bool exists = false;

            System.Data.DataRowView row = null;
            TalleNorNumberPatternDT tmpOutgoingNumberPatternDT;

            if (OldDestinationID != NewDestinationID)
            {
                Cursor.Current = Cursors.WaitCursor;
                Application.DoEvents();
                //  first delete the old pattern
                tmpOutgoingNumberPatternDT = new TalleNorNumberPatternDT(
                    AppSettings.CurrentProfileID, LocationID, OldDestinationID, (LogDirectionType)Direction);
                tmpOutgoingNumberPatternDT.ReadDatabaseTable();
                if (tmpOutgoingNumberPatternDT != null)
                {
                    if (tmpOutgoingNumberPatternDT.RowCount > 0)
                    {
                        // When no row matches, all_deleted keeps its initial true, so the add step
                        // still runs. After each matching row, it holds that row's delete result.
                        for (int i = 0; i < tmpOutgoingNumberPatternDT.RowCount; i++)
                        {
                            row = tmpOutgoingNumberPatternDT.DefaultView[i];
                            if (row != null)
                            {
                                if (!((bool)row["ISPATTERN"]))
                                {
                                    if (Number == ((string)row["PATTERN"]))
                                    {
                                        all_deleted = false;
                                        tmpOutgoingNumberPatternDT.CurrentRow = i;
                                        if (tmpOutgoingNumberPatternDT.DeleteCurrentRow())
                                        {
                                            all_deleted = true;
                                            // Stepping i back re-examines the same index, which
                                            // holds the following row once the deleted one leaves
                                            // the view. RowCount is re-read on each loop test.
                                            i--;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //  then move the pattern to the new destination
                if (all_deleted)
                {
                    // Builds a fresh table for the new destination with the same profile and
                    // location, and the direction cast from the uint Direction.
                    tmpOutgoingNumberPatternDT = new TalleNorNumberPatternDT(
                        AppSettings.CurrentProfileID, LocationID, NewDestinationID, (LogDirectionType)Direction);
                    tmpOutgoingNumberPatternDT.ReadDatabaseTable();
                    if (tmpOutgoingNumberPatternDT != null)
                    {
                        if (tmpOutgoingNumberPatternDT.RowCount > 0)
                        {
                            // Scans every row for an identical non-pattern number. A match sets
                            // both exists and all_added, so no duplicate is inserted and the move
                            // still reports success.
                            for (int i = 0; i < tmpOutgoingNumberPatternDT.RowCount; i++)
                            {
                                row = tmpOutgoingNumberPatternDT.DefaultView[i];
                                if (row != null)
                                {
                                    if (!((bool)row["ISPATTERN"]))
                                    {
                                        if (Number == ((string)row["PATTERN"]))
                                        {
                                            exists = true;
                                            all_added = true;
                                        }
                                    }
                                }
                            }
                        }
                        if (!exists)
                        {
                            long ID = -1;
                            // ID starts at -1 and receives the added row's ID. PATTERN and
                            // ISPATTERN are set on the new row, and all_added becomes true only
                            // when UpdateCurrentRow succeeds.
                            if (tmpOutgoingNumberPatternDT.AddEmptyRow(ref ID))
                            {
                                tmpOutgoingNumberPatternDT.CurrentID = ID;
                                if (tmpOutgoingNumberPatternDT.CurrentRow >= 0)
                                {
                                    row = tmpOutgoingNumberPatternDT.DefaultView[tmpOutgoingNumberPatternDT.CurrentRow];
                                    if (row != null)
                                    {
                                        row["PATTERN"] = Number;
                                        row["ISPATTERN"] = false;

                                        if (tmpOutgoingNumberPatternDT.UpdateCurrentRow())
                                        {
                                            all_added = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // success stays false when the IDs are equal, when the old row could not be
                // removed, or when the new row could not be saved.
                if (all_added)
                {
                    success = true;
                }

                Cursor.Current = Cursors.Default;
                Application.DoEvents();
            }

            return success;
        }
    }
}
