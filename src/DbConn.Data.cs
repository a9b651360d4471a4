/*
 * Moves database records between the native library and the program. A record is marshalled into
 * an unmanaged buffer for one native call and then read back. Reflection maps the record's public
 * fields onto DataRow columns by name. Reading opens a handle, pulls records until a call stops
 * succeeding, then closes the handle; adding and updating build a record from a row, allocate its
 * strings, call the library and free the strings. Helpers create a profile's default home
 * location, add networks, destinations and data connections, and look up the location of a
 * network.
 */
namespace tallenor
{
    using System;
    using System.Data;
    using System.Reflection;
    using System.Runtime.InteropServices;

    public partial class DbConn
    {
        // The values must match those of the native library (src/RalvatoUtils/ralvato.h).
        static DbConn()
        {
            CHECKDB_SUCCESS = 0;
            CHECKDB_ERRORVERSION = 1;
            CHECKDB_ERRORSTRUCTURE = 2;

            SORTBY_DATETIME_ASC = 0;
            SORTBY_DATETIME_DESC = 1;
            SORTBY_TYPE_DATETIME_ASC = 2;
            SORTBY_TYPE_DATETIME_DESC = 3;
            SORTBY_ISCALCULATED_DESC = 4;
            SORTBY_NUMBER = 5;
            DEST_SORTBY_LOC_ACT = 6;
            NUMBERPATTERN_SORTBY_FKID = 7;
            NUMBERPATTERN_SORTBY_NAME = 8;
            NUMBERPATTERN_SORTBY_LOCDIR = 9;
            LOCATION_SORTBY_NAME = 10;
            LOCNETWORK_SORTBY_FKID = 11;
            LOCNETWORK_SORTBY_MCCMNC = 12;
            LOCDATA_SORTBY_FKID = 13;
            LOCHOLIDAY_SORTBY_FKID = 14;
            LOCPEAK_SORTBY_FKID = 15;
            ROLLOVER_SORTBY_YMD = 16;

            TABLEID_PROFILES = 0;
            TABLEID_CALLLOG = 1;
            TABLEID_DESTINATION = 2;
            TABLEID_NUMBERPATTERN = 3;
            TABLEID_LOCATION = 4;
            TABLEID_LOCNETWORK = 5;
            TABLEID_LOCDATA = 6;
            TABLEID_LOCHOLIDAY = 7;
            TABLEID_LOCPEAK = 8;
            TABLEID_ROLLOVER = 9;
            TABLEID_PERIODVALUES = 10;
            TABLEID_PERIODDATAVALUES = 11;

            // Win32 error codes
            ERROR_SUCCESS = 0;
            ERROR_TOO_MANY_OPEN_FILES = 4;
            ERROR_ACCESS_DENIED = 5;
            ERROR_INVALID_HANDLE = 6;
            ERROR_NOT_ENOUGH_MEMORY = 8;
            ERROR_OUTOFMEMORY = 14;
            ERROR_SEEK = 25;
            ERROR_SHARING_VIOLATION = 32;
            ERROR_HANDLE_DISK_FULL = 39;
            ERROR_INVALID_PARAMETER = 87;
            ERROR_NO_MORE_ITEMS = 259;
            // This is the value existsMCCMNC compares the handle from tallenor_open against to
            // detect a failed open.
            INVALID_HANDLE_VALUE = new IntPtr(-1);
        }

        #region records

        /// <summary>
        /// Every native record call is adapted to this signature so CallRecord can run any of them;
        /// calls that need other arguments are wrapped in an anonymous method that ignores
        /// hDataBase and tableID.
        /// </summary>
        internal delegate int RecordCall(IntPtr hDataBase, int tableID, IntPtr precord);

        // Calls the native library with the record marshalled and reads back what it wrote into it.
        internal static bool CallRecord<T>(IntPtr hDataBase, int tableID, ref T record, RecordCall call) where T : struct
        {
            // The buffer is sized from the struct layout and freed after the call. The strings its
            // fields point to are not freed here; callers release them with FreeStrings or
            // Memory.StringFree.
            IntPtr precord = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
            Marshal.StructureToPtr(record, precord, false);
            bool success = (call(hDataBase, tableID, precord) == ERROR_SUCCESS);
            // The record is read back whether or not the call succeeded. On failure it holds
            // whatever the buffer contains after the call, which starts from the values passed in.
            record = (T)Marshal.PtrToStructure(precord, typeof(T));
            Marshal.FreeHGlobal(precord);
            return success;
        }

        // A record field is the column of its name in capitals ("incrementFirstHZ" is "INCREMENTFIRST_HZ");
        // strings are UTF-16 pointers, a date is a FILETIME (UTC) in the column.
        private static string ColumnName(FieldInfo field)
        {
            // Upper-casing happens first, so a field ending in lower-case "hz" also gets the
            // underscore. A name such as "fk_locationID" only changes case and becomes
            // "FK_LOCATIONID".
            string name = field.Name.ToUpper();
            return (name.EndsWith("HZ") ? name.Substring(0, name.Length - 2) + "_HZ" : name);
        }

        private static void RecordToRow(object record, DataRow dr)
        {
            // Every public field needs a column of its derived name. For a missing column the
            // lookup gives null and the conversion below throws.
            foreach (FieldInfo field in record.GetType().GetFields())
            {
                object value = field.GetValue(record);
                if (value is IntPtr)
                {
                    // A null string pointer becomes an empty string, so string columns never get
                    // DBNull from a record.
                    value = ((IntPtr)value == IntPtr.Zero) ? "" : Marshal.PtrToStringUni((IntPtr)value);
                }
                else if (value is TallenorDateTime.TallenorDateTimeType)
                {
                    // The DateTime from DateTimeOf has no Kind, and ToFileTimeUtc treats that as
                    // UTC, so the stored ticks keep the record's fields unshifted.
                    value = DateTimeOf((TallenorDateTime.TallenorDateTimeType)value).ToFileTimeUtc();
                }
                DataColumn column = dr.Table.Columns[ColumnName(field)];
                // The value is converted to the column's own type, for example a uint ID into the
                // ID column's numeric type; a value that does not fit throws.
                dr[column] = Convert.ChangeType(value, column.DataType);
            }
        }

        internal static DateTime DateTimeOf(TallenorDateTime.TallenorDateTimeType dt)
        {
            // Only whole seconds are kept. A record whose year, month or day is 0, as in a new
            // default struct, makes this constructor throw.
            return new DateTime(dt.year, dt.month, dt.day, dt.hour, dt.minute, dt.second);
        }

        internal static TallenorDateTime.TallenorDateTimeType DateTimeType(DateTime date)
        {
            // Milliseconds are dropped, so a round trip through DateTimeOf keeps the second but
            // not its fraction.
            TallenorDateTime.TallenorDateTimeType dt = new TallenorDateTime.TallenorDateTimeType();
            dt.year = date.Year; dt.month = date.Month; dt.day = date.Day;
            dt.hour = date.Hour; dt.minute = date.Minute; dt.second = date.Second;
            return dt;
        }

        private static T RowToRecord<T>(DataRow dr) where T : struct
        {
            // The record is boxed once so that SetValue changes this one copy; on an unboxed
            // struct each SetValue would change a temporary copy.
            object record = new T();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                object value = dr[ColumnName(field)];
                // String fields are checked before DBNull, so each one gets a fresh allocation (of
                // the string, or of null for DBNull) that FreeStrings must release later.
                if (field.FieldType == typeof(IntPtr))
                {
                    value = Memory.StringAlloc(value as string);
                }
                else if (value == DBNull.Value)
                {
                    // A DBNull column leaves the field at its default from new T().
                    continue;
                }
                else if (field.FieldType == typeof(TallenorDateTime.TallenorDateTimeType))
                {
                    // The column holds FILETIME ticks as a long; FromFileTimeUtc gives back the
                    // same fields that RecordToRow stored.
                    value = DateTimeType(DateTime.FromFileTimeUtc((long)value));
                }
                else
                {
                    // Enum fields are built with Enum.ToObject, because Convert.ChangeType cannot
                    // turn a number into an enum.
                    value = field.FieldType.IsEnum ? Enum.ToObject(field.FieldType, value) : Convert.ChangeType(value, field.FieldType);
                }
                field.SetValue(record, value);
            }
            return (T)record;
        }

        private static void FreeStrings(object record)
        {
            foreach (FieldInfo field in record.GetType().GetFields())
            {
                if (field.FieldType == typeof(IntPtr)) Memory.StringFree((IntPtr)field.GetValue(record));
            }
        }

        // Adds the records of an open handle to the table as rows, then closes the handle.
        internal static void ReadRecordRows<T>(DataTable dt, IntPtr hDataBase, int tableID) where T : struct
        {
            // One record is reused for every call; each call receives the previous record and
            // overwrites it with the next one.
            T record = new T();
            while (CallRecord(hDataBase, tableID, ref record, tallenor_getNextRecord))
            {
                DataRow dr = dt.NewRow();
                RecordToRow(record, dr);
                dr["NEWRECORD"] = false;
                dt.Rows.Add(dr);
            }
            // The handle is closed here, after the first call that does not return ERROR_SUCCESS,
            // so the caller hands over ownership of the handle.
            tallenor_close(hDataBase, tableID);
        }

        // Stores the (new) row as a new record, then adds it to its table with the record's ID.
        internal static bool AddRecordRow<T>(DataRow dr, IntPtr hDataBase, int tableID, ref long ID) where T : struct
        {
            // The row must not belong to a table yet: it is added only after the library has
            // stored it, and Rows.Add throws for a row that is already in the table.
            T record = RowToRecord<T>(dr);
            bool success = CallRecord(hDataBase, tableID, ref record, tallenor_addRecord);
            if (success)
            {
                // The row is refilled from the record as the library returned it, which brings in
                // the ID the library assigned.
                RecordToRow(record, dr);
                dr["NEWRECORD"] = true;
                dr.Table.Rows.Add(dr);
                // The unboxing cast needs the ID column to hold exactly a uint. ID is left
                // unchanged when the add fails.
                ID = (uint)dr["ID"];
            }
            FreeStrings(record);
            return success;
        }

        internal static bool UpdateRecordRow<T>(DataRow dr, IntPtr hDataBase, int tableID) where T : struct
        {
            // Unlike AddRecordRow, this does not refresh the row from the returned record.
            T record = RowToRecord<T>(dr);
            bool success = CallRecord(hDataBase, tableID, ref record, tallenor_updateRecord);
            FreeStrings(record);
            return success;
        }

        #endregion

        public static bool existsMCCMNC(uint ProfileID, uint MCC, uint MNC, out bool exists, out uint recID)
        {
            // The outputs are set first so that a failed open still returns defined values.
            exists = false;
            recID = 0;

            IntPtr hdb = tallenor_open(ProfileID, DbConn.TABLEID_LOCNETWORK);
            if (hdb == DbConn.INVALID_HANDLE_VALUE)
            {
                // A false result means only that the table could not be opened. Otherwise the
                // result is true and exists tells whether a match was found.
                return false;
            }
            LocationNetworkRecord network = new LocationNetworkRecord();
            // exists is tested before the next call, so the loop stops at the first match and
            // recID is the ID of the earliest matching record.
            while (!exists && CallRecord(hdb, DbConn.TABLEID_LOCNETWORK, ref network, tallenor_getNextRecord))
            {
                if ((network.mcc == MCC) && (network.mnc == MNC))
                {
                    exists = true;
                    recID = network.id;
                }
            }
            tallenor_close(hdb, DbConn.TABLEID_LOCNETWORK);
            return true;
        }

        public static bool existsIMSI(string imsi, out bool exists)
        {
            // A profile ID above 0 counts as a profile holding the IMSI. This check has no failure
            // path, so the result is always true.
            exists = (AppSettings.ProfileIDwithIMSI(imsi) > 0);
            return true;
        }

        public static bool AddDefLocationToProfile(ref long LocationID, uint ProfileID, string LocationName,
                                                   out uint DestIDAllIn, out uint DestIDAllOut,
                                                   out uint DestIDLandline, out uint DestIDMobile,
                                                   out uint DestIDGsmConn, out uint DestIDGprsConn)
        {
            // All six outputs are zeroed because the steps below can stop early: each step after
            // && runs only if the one before it succeeded, and IDs from skipped steps stay 0.
            DestIDAllIn = DestIDAllOut = DestIDLandline = DestIDMobile = DestIDGsmConn = DestIDGprsConn = 0;

            // the first location of a profile is its home location
            TalleNorLocationDT locations = new TalleNorLocationDT(ProfileID);
            bool success = locations.AddEmptyRow(ref LocationID);
            if (success)
            {
                // The new row is made current so that the name and home flag go into it and
                // UpdateCurrentRow writes them.
                locations.CurrentID = LocationID;
                locations.CurrentDataRow["NAME"] = LocationName;
                locations.CurrentDataRow["ISHOME"] = true;
                success = locations.UpdateCurrentRow()
                    && AddDefMccMncToLocation(ProfileID, (uint)LocationID)
                    && AddDefDestinationsToLocation(ProfileID, (uint)LocationID, out DestIDAllIn, out DestIDAllOut,
                                                    out DestIDLandline, out DestIDMobile, out DestIDGsmConn, out DestIDGprsConn);
            }
            return success;
        }

        public static bool AddMccMnc(IntPtr hDataBase, uint LocationID, ushort MCC, ushort MNC, string Name)
        {
            LocationNetworkRecord network = new LocationNetworkRecord();
            network.mcc = MCC;
            network.mnc = MNC;
            // The name is copied into unmanaged memory for the call and freed right after,
            // whatever the result.
            network.name = Memory.StringAlloc(Name);
            network.fk_locationID = LocationID;
            bool success = CallRecord(hDataBase, DbConn.TABLEID_LOCNETWORK, ref network, tallenor_addRecord);
            Memory.StringFree(network.name);
            return success;
        }

        public static bool AddDestination(IntPtr hDataBase, uint LocationID, string Name, LogDirectionType Direction, bool IsDefault, out uint DestinationID)
        {
            DestinationRecord destination = new DestinationRecord();
            destination.name = Memory.StringAlloc(Name);
            destination.direction = Direction;
            destination.isDefault = IsDefault;
            destination.fk_locationID = LocationID;
            bool success = CallRecord(hDataBase, DbConn.TABLEID_DESTINATION, ref destination, tallenor_addRecord);
            Memory.StringFree(destination.name);
            // The ID is taken from the record as the library left it, also when the add failed.
            DestinationID = destination.id;
            return success;
        }

        public static bool AddDataConnection(IntPtr hDataBase, uint LocationID, string Name, DataConnectionType Type, out uint ID)
        {
            LocationDataRecord connection = new LocationDataRecord();
            connection.name = Memory.StringAlloc(Name);
            connection.type = Type;
            connection.fk_locationID = LocationID;
            bool success = CallRecord(hDataBase, DbConn.TABLEID_LOCDATA, ref connection, tallenor_addRecord);
            Memory.StringFree(connection.name);
            ID = connection.id;
            return success;
        }

        // The location of a network in the profile: the one holding it, else the home location.
        internal static bool getLocation(uint ProfileID, ushort MCC, ushort MNC, out LocationRecord location)
        {
            // hDataBase is IntPtr.Zero because the anonymous method ignores it. The method passes
            // the captured profile, MCC and MNC, together with the record buffer, to
            // tallenor_getLocation.
            location = new LocationRecord();
            return CallRecord(IntPtr.Zero, DbConn.TABLEID_LOCATION, ref location,
                              delegate(IntPtr hdb, int tableID, IntPtr precord) { return tallenor_getLocation(ProfileID, MCC, MNC, precord); });
        }

        public static void getLocationInfo(ushort MCC, ushort MNC, out uint LocationID, out bool showHomeZone)
        {
            LocationRecord location;
            // The result is not checked; the ID and home flag come from the record as it is after
            // the call.
            getLocation(AppSettings.CurrentProfileID, MCC, MNC, out location);
            LocationID = location.id;
            showHomeZone = location.isHome;
        }
    }
}
