/*
 * Manages the current profile and location as static settings, reading device and profile data
 * through DbConn's native calls. SwitchToProfile stores the new ID and clears DbConn's cached
 * tables of the old profile. It then copies that profile's row from CurrentProfilesDT into static
 * fields and picks a location: the one ActiveLocationID finds for the SIM's network, else the
 * lowest location ID. It passes that location to SwitchToLocation, which reads its row from
 * DbConn.CurrentLocationsDT, one of the tables just cleared. Refresh flags are set once all values
 * are in place.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace tallenor
{
    public partial class AppSettings
    {
        #region Device information

        /// <summary>
        /// Filled on first use through a temporary unmanaged buffer of DeviceInfo's size. If
        /// tallenor_getDeviceInfo returns false, m_CurrentDeviceOK stays false, so the next read
        /// calls it again and this read returns whatever the buffer held.
        /// </summary>
        private static DbConn.DeviceInfo CurrentDevice
        {
            get
            {
                if (!m_CurrentDeviceOK)
                {
                    IntPtr deviceInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DbConn.DeviceInfo)));
                    m_CurrentDeviceOK = DbConn.tallenor_getDeviceInfo(deviceInfo);
                    m_CurrentDevice = (DbConn.DeviceInfo)Marshal.PtrToStructure(deviceInfo, typeof(DbConn.DeviceInfo));
                    // PtrToStructure has already made a managed copy, so the buffer can be freed
                    // at once.
                    Marshal.FreeHGlobal(deviceInfo);
                }
                return m_CurrentDevice;
            }
        }

        #endregion

        #region profile

        /// <summary>
        /// The profile of the SIM card in the phone (0: none).
        /// </summary>
        public static uint ActiveProfileID
        {
            get
            {
                ProfileRecord profile = new ProfileRecord();
                // The delegate ignores hdb and tableID and hands CallRecord's record pointer to
                // tallenor_getActiveProfile; the id of the ProfileRecord passed by ref is read
                // after the call.
                DbConn.CallRecord(IntPtr.Zero, DbConn.TABLEID_PROFILES, ref profile,
                                  delegate(IntPtr hdb, int tableID, IntPtr precord) { return DbConn.tallenor_getActiveProfile(precord); });
                return profile.id;
            }
        }

        /// <summary>
        /// The profile of an IMSI (0: none).
        /// </summary>
        public static uint ProfileIDwithIMSI(string imsi)
        {
            ProfileRecord profile = new ProfileRecord();
            // The IMSI is copied to unmanaged memory and freed only after CallRecord returns,
            // because the delegate uses pimsi during that call.
            IntPtr pimsi = Memory.StringAlloc(imsi);
            DbConn.CallRecord(IntPtr.Zero, DbConn.TABLEID_PROFILES, ref profile,
                              delegate(IntPtr hdb, int tableID, IntPtr precord) { return DbConn.tallenor_getProfileByIMSI(pimsi, precord); });
            Memory.StringFree(pimsi);
            return profile.id;
        }

        /// <summary>
        /// Makes the profile the current one: loads its values and starts in the location the phone is in.
        /// </summary>
        public static void SwitchToProfile(uint ProfileID)
        {
            // Stored even if no row has this ID (0, for instance); the profile fields below then
            // keep the old profile's values.
            m_CurrentProfileID = ProfileID;

            // the cached tables belong to the old profile
            DbConn.CurrentLocationsDT = null;
            DbConn.CurrentLocationNetworksDT = null;
            DbConn.CurrentCallLogDT = null;
            DbConn.CurrentOutgoingDestDT = null;
            DbConn.CurrentOutgoingNumberPatternDT = null;
            DbConn.CurrentIncomingDestDT = null;
            DbConn.CurrentIncomingNumberPatternDT = null;
            DbConn.CurrentDataConnectionsDT = null;
            DbConn.CurrentHolidaysDT = null;
            DbConn.CurrentPeakTimesDT = null;
            DbConn.CurrentRolloverDT = null;

            // Each column is unboxed with a direct cast, so a DBNull or a value of another type
            // throws InvalidCastException. With unique IDs, the loop runs at most once.
            foreach (DataRow dr in DbConn.CurrentProfilesDT.Select("ID = " + ProfileID))
            {
                CurrentProfileImsi = (string)dr["IMSI"];
                CurrentProfileName = (string)dr["NAME"];
                CurrencySymbol = (string)dr["CURRENCY"];
                CurrencyDecimals = (int)dr["DECIMALS"];
                CurrentProfileBillingPeriodStart = (uint)dr["BILLINGPERIODSTART"];
                CurrentProfileMonthlyFee = (uint)dr["MONTHLYFEE"];
                CurrentProfileMinTurnover = (uint)dr["MINTURNOVER"];
                CurrentProfileRebate = (uint)dr["REBATE"];
                CurrentProfileIncludedVoiceAnyTime = (uint)dr["INCLUDEDVOICEANYTIME"];
                CurrentProfileIncludedMinPeak = (uint)dr["INCLUDEDMINPEAK"];
                CurrentProfileIncludedMinOffpeak = (uint)dr["INCLUDEDMINOFFPEAK"];
                CurrentProfileIncludedMinWeekend = (uint)dr["INCLUDEDMINWEEKEND"];
                CurrentProfileIncludedMinMonth = (uint)dr["INCLUDEDMINMONTH"];
                CurrentProfileInclusiveSms = (uint)dr["INCLUSIVESMS"];
                CurrentProfileInclusiveMms = (uint)dr["INCLUSIVEMMS"];
                CurrentProfileInclusiveDataVolume = (uint)dr["INCLUSIVEDATAVOLUME"];
                CurrentProfileInclusiveDataTime = (uint)dr["INCLUSIVEDATATIME"];
                CurrentProfileUseHomezone = (bool)dr["USEHOMEZONE"];
                CurrentProfileIsActive = (bool)dr["ISACTIVE"];
                CurrentProfileUnlimitedAnyTime = (bool)dr["UNLIMITEDANYTIME"];
                CurrentProfileUseAnyTime = (bool)dr["USEANYTIME"];
                CurrentProfileUnlimitedPeak = (bool)dr["UNLIMITEDPEAK"];
                CurrentProfileUnlimitedOffPeak = (bool)dr["UNLIMITEDOFFPEAK"];
                CurrentProfileUnlimitedWeekend = (bool)dr["UNLIMITEDWEEKEND"];
                CurrentProfileUnlimitedSms = (bool)dr["UNLIMITEDSMS"];
                CurrentProfileUnlimitedMms = (bool)dr["UNLIMITEDMMS"];
                CurrentProfileUseRollover = (bool)dr["USEROLLOVER"];
                CurrentProfileUnlimitedDataGPRS = (bool)dr["UNLIMITEDDATAGPRS"];
            }

            // ActiveLocationID gives 0 when no location matches. For example, if locations 4 and 2
            // exist and neither matches, location 2 is taken. With no locations at all,
            // SwitchToLocation(0) runs and finds no row.
            uint locationID = ActiveLocationID(ProfileID);
            if (locationID == 0)
            {
                locationID = FirstLocationID(ProfileID);
            }
            SwitchToLocation(locationID);

            // Set last, once both the profile and location values are in place.
            ReloadCallLog = true;
            RefreshMyBill = true;
            RefreshStatusDisplay = true;
        }

        #endregion

        #region location

        /// <summary>
        /// Makes the location of the current profile the current one and loads its values.
        /// </summary>
        public static void SwitchToLocation(uint LocationID)
        {
            // If no row matches, the ID changes but the name and flags keep the previous
            // location's values.
            CurrentLocationID = LocationID;
            foreach (DataRow dr in DbConn.CurrentLocationsDT.Select("ID = " + LocationID))
            {
                CurrentLocatioName = (string)dr["NAME"];
                CurrentLocationIsHome = (bool)dr["ISHOME"];
                CurrentLocationHolidayIsOffpeak = (bool)dr["HOLIDAYISOFFPEAK"];
                CurrentLocationAllCallsFree = (bool)dr["ALLCALLSFREE"];
            }
            RefreshStatusDisplay = true;
        }

        /// <summary>
        /// The location of the network the phone is in (else the home location; 0: none).
        /// </summary>
        public static uint ActiveLocationID(uint ProfileID)
        {
            LocationRecord location;
            // The lookup uses SimCardMCC and SimCardMNC together with the given profile; the
            // result is the id of the record getLocation fills.
            DbConn.getLocation(ProfileID, SimCardMCC, SimCardMNC, out location);
            return location.id;
        }

        public static uint HomeLocationID(uint ProfileID)
        {
            // The filter is a DataTable.Select expression over the ISHOME column.
            return LocationID(ProfileID, "ISHOME = true");
        }

        public static uint FirstLocationID(uint ProfileID)
        {
            // An empty filter lets every row through, so this is the lowest location ID of the
            // profile.
            return LocationID(ProfileID, "");
        }

        // the first location (by ID) of the profile that passes the filter (0: none)
        private static uint LocationID(uint ProfileID, string filter)
        {
            // Reads a fresh table for the given profile instead of DbConn.CurrentLocationsDT, so
            // it also works for a profile that is not yet current, as in SwitchToProfile.
            TalleNorLocationDT locations = new TalleNorLocationDT(ProfileID);
            locations.ReadDatabaseTable();
            // Sorting by ID makes rows[0] the lowest match. For example, IDs 7, 2 and 9 give 2,
            // and no rows give 0.
            DataRow[] rows = locations.Select(filter, "ID");
            return (rows.Length > 0) ? (uint)rows[0]["ID"] : 0;
        }

        #endregion
    }
}
