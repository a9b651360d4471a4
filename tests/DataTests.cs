/*
 * Tests the data layer by making the same calls the forms make. Each test starts from an empty
 * database, and the first start creates the default profile. The tests then add rows through the
 * table classes and check them by reading the tables again or by calling the native functions
 * directly. Add, Column, Destination and DestinationOf wrap the recurring steps, while Read from
 * the base class fills a table from the database. Profile is read from AppSettings at each use, so
 * it always names the profile that is current at that moment.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace tallenor.Tests
{
    // The data layer as the forms use it: DbConn, the data tables and the native library under them.
    public class DataTests : FreshDatabase
    {
        /// <summary>
        /// Read on every use, so after a profile switch it names the new current profile rather
        /// than the one the test began with.
        /// </summary>
        static uint Profile { get { return AppSettings.CurrentProfileID; } }

        // the first start; returns the current (home) location
        static uint Started()
        {
            Assert.True(Profile > 0);
            return AppSettings.CurrentLocationID;
        }

        // adds a row as the forms do (AddEmptyRow, CurrentID, set columns, UpdateCurrentRow); returns its ID
        static uint Add(TalleNorDataTable dt, params object[] columnsAndValues)
        {
            // AddEmptyRow writes the new row's ID back through id; -1 is only its value before the
            // call.
            long id = -1;
            Assert.True(dt.AddEmptyRow(ref id));
            dt.CurrentID = id;
            // A row just added is flagged as new until it is stored; the round-trip test checks
            // that the flag is false after rereading.
            Assert.True((bool)dt.CurrentDataRow["NEWRECORD"]);
            // columnsAndValues alternates column name and value, so "NAME", "Abroad" sets one
            // column; an odd count would index past the end on the last name.
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                dt.CurrentDataRow[(string)columnsAndValues[i]] = columnsAndValues[i + 1];
            // Nothing reaches the database until UpdateCurrentRow succeeds; the ID is then
            // returned as the uint the native calls take.
            Assert.True(dt.UpdateCurrentRow());
            return (uint)id;
        }

        static string[] Column(DataTable dt, string column)
        {
            // Values become strings and are sorted, so comparisons ignore the order in which rows
            // come back; numbers compare as text, e.g. MCC 232 as "232".
            return dt.Rows.Cast<DataRow>().Select(r => r[column].ToString()).OrderBy(s => s).ToArray();
        }

        static uint DestinationOf(uint location, string number)
        {
            uint dest = 0;
            // The number goes to the native lookup as an allocated native string that is freed
            // right after; only outgoing destinations of the given location are searched.
            IntPtr p = Memory.StringAlloc(number);
            DbConn.tallenor_getDestinationIDByNumber(ref dest, Profile, location, (uint)LogDirectionType.directionOut, p);
            Memory.StringFree(p);
            return dest;
        }

        static uint Destination(uint location, string name)
        {
            // Reads the location's outgoing destinations and takes the first one whose NAME
            // matches; a name that isn't there makes the [0] index throw.
            return (uint)Read(new TalleNorDestinationDT(Profile, location, LogDirectionType.directionOut)).Select("NAME = '" + name + "'")[0]["ID"];
        }

        [Fact]
        public void FirstStartCreatesTheDefaultProfileOfTheSimAndFindsItAgainAtTheNextStart()
        {
            uint id = AppSettings.CurrentProfileID;

            Assert.True(id > 0);
            Assert.Equal("Default Profile", AppSettings.CurrentProfileName);
            Assert.Equal("262011234567890", AppSettings.CurrentProfileImsi);
            Assert.Equal(id, AppSettings.ActiveProfileID);
            Assert.True(AppSettings.CurrentLocationIsHome);
            Assert.Equal(new[] { "262/1 Telekom.de" }, Read(new TalleNorLocationNetworkDT(id, AppSettings.CurrentLocationID))
                .Rows.Cast<DataRow>().Select(r => r["MCC"] + "/" + r["MNC"] + " " + r["NAME"]).ToArray());
            // The current destination and connection tables are filled here from the current
            // profile and location before they are inspected.
            DbConn.readCurrentOutgoingDestDT();
            DbConn.readCurrentIncomingDestDT();
            DbConn.readCurrentDataConnectionsDT();
            // The first start creates five outgoing destinations, one incoming destination and two
            // data connections, and one destination per direction is marked as the default.
            Assert.Equal(new[] { "All Outgoing", "International", "Landline", "Mobile", "Voicemail" }, Column(DbConn.CurrentOutgoingDestDT, "NAME"));
            Assert.Equal("All Outgoing", DbConn.CurrentOutgoingDestDT.Select("ISDEFAULT = true")[0]["NAME"]);
            Assert.Equal(1, DbConn.CurrentIncomingDestDT.RowCount);
            Assert.Equal("All Incoming", DbConn.CurrentIncomingDestDT.Select("ISDEFAULT = true")[0]["NAME"]);
            Assert.Equal(new[] { "GPRS/UMTS", "GSM-Modem" }, Column(DbConn.CurrentDataConnectionsDT, "NAME"));

            // After all in-memory state is forgotten, the next start must find the stored profile
            // instead of making a second one, so the ID and the single profile row stay the same.
            Restart();
            Assert.Equal(id, AppSettings.CurrentProfileID);
            Assert.Equal(1, DbConn.CurrentProfilesDT.RowCount);
            Assert.Equal("Default Profile", AppSettings.CurrentProfileName);
        }

        [Fact]
        public void EveryTableKeepsWhatIsStoredInItAndAProfileUpdateKeepsTheDirtyFlag()
        {
            uint loc = Started();
            // The number pattern table hangs off a destination, so the Mobile destination's ID is
            // needed before the table list is built.
            uint dest = Destination(loc, "Mobile");
            // Each factory builds a fresh, empty table object for the same filter, so one object
            // adds a row and another reads it back.
            Func<TalleNorDataTable>[] tables = {
                () => new TalleNorProfileDT(),
                () => new TalleNorLocationDT(Profile),
                () => new TalleNorLocationNetworkDT(Profile, loc),
                () => new TalleNorDestinationDT(Profile, loc, LogDirectionType.directionOut),
                () => new TalleNorNumberPatternDT(Profile, loc, dest, LogDirectionType.directionOut),
                () => new TalleNorHolidayDT(Profile, loc),
                () => new TalleNorPeakTimesDT(Profile, loc),
                () => new TalleNorRolloverDT(Profile) };
            // values[t] holds the column/value pairs for tables[t]. Each value has the exact CLR
            // type of its column (1234u, (ushort)232, a long file time), because the round trip
            // compares boxed objects and an int 1234 would not equal a stored uint 1234.
            object[][] values = {
                new object[] { "NAME", "Zweit\u00e4r\t\\1", "MONTHLYFEE", 1234u, "USEROLLOVER", true, "DIRTYFLAG", false },
                new object[] { "NAME", "Abroad", "ALLCALLSFREE", true, "HOLIDAYISOFFPEAK", true },
                new object[] { "MCC", (ushort)232, "MNC", (ushort)3, "NAME", "A1" },
                new object[] { "NAME", "Friends", "VOICEPEAK_HZ", 1900u, "WEEKENDENABLED", true },
                new object[] { "PATTERN", "0049", "ISPATTERN", true },
                new object[] { "NAME", "Xmas", "HOLIDAY", new DateTime(2024, 12, 25).ToFileTimeUtc() },
                new object[] { "MONTHUSTART", 25200u, "WEEKENDENDDAY", 1u },
                new object[] { "YEAR", 2024u, "MONTH", 5u, "VALUE", 600u, "MANUALENTERED", true } };
            for (int t = 0; t < tables.Length; t++)
            {
                // The row is added through one table object and reread through a new one, so the
                // comparison sees what the database holds, not the cached row.
                uint id = Add(Read(tables[t]()), values[t]);
                TalleNorDataTable again = Read(tables[t]());
                again.CurrentID = id;
                // A row read back from storage is no longer flagged as new.
                Assert.False((bool)again.CurrentDataRow["NEWRECORD"]);
                for (int i = 0; i < values[t].Length; i += 2)
                    Assert.Equal(values[t][i + 1], again.CurrentDataRow[(string)values[t][i]]);
            }
            // The pattern row's foreign key comes back as int, hence the double cast, and must
            // equal the destination the table was filtered on.
            Assert.Equal(dest, (uint)(int)Read(tables[4]()).Rows[0]["FK_DESTINATIONID"]);
            // PERIODSORT is derived when the rollover row is stored: YEAR 2024 and MONTH 5 give
            // 2024 * 100 + 5 = 202405, held as a long.
            Assert.Equal(202405L, Read(new TalleNorRolloverDT(Profile)).Rows[0]["PERIODSORT"]);

            // the data connections are only edited
            DbConn.readCurrentDataConnectionsDT();
            // The data connections come from the first start and none is added; the first row is
            // picked by position and one column is changed.
            DbConn.CurrentDataConnectionsDT.CurrentRow = 0;
            DbConn.CurrentDataConnectionsDT.CurrentDataRow["INCREMENT"] = 1024u;
            Assert.True(DbConn.CurrentDataConnectionsDT.UpdateCurrentRow());
            DbConn.readCurrentDataConnectionsDT();
            Assert.Equal(1024u, DbConn.CurrentDataConnectionsDT.Rows[0]["INCREMENT"]);

            // the first start set the dirty flag; storing a profile row does not clear it
            Assert.True(AppSettings.CurrentProfileDirtyFlag);
            DbConn.CurrentProfilesDT.CurrentID = Profile;
            DbConn.CurrentProfilesDT.CurrentDataRow["DIRTYFLAG"] = false;
            DbConn.CurrentProfilesDT.UpdateCurrentRow();
            Assert.True(AppSettings.CurrentProfileDirtyFlag);
        }

        [Fact]
        public void FilteredReadsAndDeletesTakeWhatHangsOffALocationDestinationOrProfile()
        {
            uint home = Started();
            // The second location is added through the shared locations table, the one the
            // location screens edit.
            uint abroad = Add(DbConn.CurrentLocationsDT, "NAME", "Abroad");
            Add(new TalleNorLocationNetworkDT(Profile, abroad), "MCC", (ushort)232, "MNC", (ushort)3);
            TalleNorDestinationDT destinations = Read(new TalleNorDestinationDT(Profile, abroad, LogDirectionType.directionOut));
            uint dest = Add(destinations, "NAME", "Roaming");
            Add(new TalleNorNumberPatternDT(Profile, abroad, dest, LogDirectionType.directionOut), "PATTERN", "0043");
            // A pattern on the home location's Mobile destination serves as a control row that the
            // later deletes must leave in place.
            Add(new TalleNorNumberPatternDT(Profile, home, Destination(home, "Mobile"), LogDirectionType.directionOut), "PATTERN", "0170");
            Add(new TalleNorHolidayDT(Profile, abroad), "NAME", "Nationalfeiertag");

            Assert.Equal(new[] { "232" }, Column(Read(new TalleNorLocationNetworkDT(Profile, abroad)), "MCC"));
            Assert.Equal(new[] { "262" }, Column(Read(new TalleNorLocationNetworkDT(Profile, home)), "MCC"));
            Assert.Equal(new[] { "Roaming" }, Column(Read(new TalleNorDestinationDT(Profile, abroad, LogDirectionType.directionOut)), "NAME"));
            // Destinations are also filtered by direction: the new location has an outgoing
            // destination but no incoming one.
            Assert.Empty(Read(new TalleNorDestinationDT(Profile, abroad, LogDirectionType.directionIn)).Rows);
            Assert.Equal(new[] { "0043" }, Column(Read(new TalleNorNumberPatternDT(Profile, abroad, dest, LogDirectionType.directionOut)), "PATTERN"));

            // delete the destination as the edit destination screen does
            destinations.CurrentID = dest;
            // Removing the row from the table and calling the native delete are separate steps, as
            // on the screen; after both, the destination's number patterns are gone as well.
            Assert.True(destinations.DeleteCurrentRow());
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_deleteDestination(Profile, abroad, dest));
            Assert.Empty(Read(new TalleNorNumberPatternDT(Profile, abroad, dest, LogDirectionType.directionOut)).Rows);

            // delete the location as the edit location screen does
            DbConn.CurrentLocationsDT.CurrentID = abroad;
            Assert.True(DbConn.CurrentLocationsDT.DeleteCurrentRow());
            // After the row delete and the native delete, the location's networks and holidays are
            // gone and only the home location remains, with its own pattern intact.
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_deleteLocation(Profile, abroad));
            Assert.Empty(Read(new TalleNorLocationNetworkDT(Profile, abroad)).Rows);
            Assert.Empty(Read(new TalleNorHolidayDT(Profile, abroad)).Rows);
            Assert.Equal(1, Read(new TalleNorLocationDT(Profile)).RowCount);
            Assert.Equal(new[] { "0170" }, Column(Read(new TalleNorNumberPatternDT(Profile, home, Destination(home, "Mobile"), LogDirectionType.directionOut)), "PATTERN"));

            // delete a second profile as the add-edit profile screen does
            long second = -1;
            // The new profile is created inactive, and its row is left as the current row of the
            // profiles table, which is the row DeleteCurrentRow removes further down.
            Assert.True(DbConn.CreateNewProfile(ref second, "Second", false));
            Assert.False((bool)DbConn.CurrentProfilesDT.CurrentDataRow["ISACTIVE"]);
            // The profile is unmounted before the native delete; afterwards only the default
            // profile is listed and no db_ file with the second profile's ID remains in the data
            // folder.
            DbConn.tallenor_unmount((uint)second);
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_deleteProfile((uint)second));
            Assert.True(DbConn.CurrentProfilesDT.DeleteCurrentRow());
            Assert.Equal(new[] { "Default Profile" }, Column(Read(new TalleNorProfileDT()), "NAME"));
            Assert.Empty(Directory.GetFiles(AppSettings.FileLocation, "db_" + second + "_*"));
        }

        [Fact]
        public void DuplicatingCopiesALocationWithoutItsNetworksAndAProfileWithoutItsSim()
        {
            uint home = Started();
            uint mobile = Destination(home, "Mobile");
            Add(new TalleNorNumberPatternDT(Profile, home, mobile, LogDirectionType.directionOut), "PATTERN", "0170", "ISPATTERN", true);

            // copy goes in as the location to duplicate and comes back as the new location's ID.
            uint copy = home;
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_duplicateLocation(Profile, ref copy));
            Assert.NotEqual(home, copy);
            // The copy is not the home location and has no networks, but it keeps two data
            // connections and gets its own destinations with new IDs and the same patterns.
            Assert.False((bool)Read(new TalleNorLocationDT(Profile)).Select("ID = " + copy)[0]["ISHOME"]);
            Assert.Empty(Read(new TalleNorLocationNetworkDT(Profile, copy)).Rows);
            Assert.Equal(2, Read(new TalleNorDataConnectionDT(Profile, copy)).RowCount);
            uint copiedMobile = Destination(copy, "Mobile");
            Assert.NotEqual(mobile, copiedMobile);
            Assert.Equal(new[] { "0170" }, Column(Read(new TalleNorNumberPatternDT(Profile, copy, copiedMobile, LogDirectionType.directionOut)), "PATTERN"));

            // As with the location, the profile ID goes in and is replaced by the new profile's
            // ID.
            uint profile = Profile;
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_duplicateProfile(ref profile));
            // Setting the shared profiles table to null makes the next access read it afresh, so
            // the new profile row can be found.
            DbConn.CurrentProfilesDT = null;
            DbConn.CurrentProfilesDT.CurrentID = profile;
            // The copy gets an empty IMSI and stays inactive, while the active profile remains the
            // original.
            Assert.Equal("", DbConn.CurrentProfilesDT.CurrentDataRow["IMSI"]);
            Assert.False((bool)DbConn.CurrentProfilesDT.CurrentDataRow["ISACTIVE"]);
            Assert.Equal(Profile, AppSettings.ActiveProfileID);
            Assert.Equal(Column(Read(new TalleNorLocationDT(Profile)), "NAME"), Column(Read(new TalleNorLocationDT(profile)), "NAME"));
            // Location and destination IDs are the same in the copied profile: the original home
            // and Mobile IDs find the copied pattern there, and switching to the copy makes the
            // old home ID current.
            Assert.Equal(new[] { "0170" }, Column(Read(new TalleNorNumberPatternDT(profile, home, mobile, LogDirectionType.directionOut)), "PATTERN"));
            AppSettings.SwitchToProfile(profile);
            Assert.Equal(home, AppSettings.CurrentLocationID);
        }

        [Fact]
        public void ANumberFindsItsExactNumberThenTheLongestPatternThenTheDefaultDestination()
        {
            uint loc = Started();
            uint mobile = Destination(loc, "Mobile"), landline = Destination(loc, "Landline");
            uint international = Destination(loc, "International"), all = Destination(loc, "All Outgoing");
            // An exact number on Mobile, and two prefixes of different lengths on International
            // and Landline.
            Add(new TalleNorNumberPatternDT(Profile, loc, mobile, LogDirectionType.directionOut), "PATTERN", "+49 171 1234567");
            Add(new TalleNorNumberPatternDT(Profile, loc, international, LogDirectionType.directionOut), "PATTERN", "0049", "ISPATTERN", true);
            Add(new TalleNorNumberPatternDT(Profile, loc, landline, LogDirectionType.directionOut), "PATTERN", "0049171", "ISPATTERN", true);

            // Lookups standardize the number first. "0049-171-1234567" therefore matches the
            // stored exact number, and "+491719999" becomes "00491719999", where the longer prefix
            // 0049171 beats 0049. "0049301234" matches only 0049, and "0033123" matches nothing
            // and falls back to the default destination, All Outgoing.
            Assert.Equal(mobile, DestinationOf(loc, "0049-171-1234567"));
            Assert.Equal(landline, DestinationOf(loc, "+491719999"));
            Assert.Equal(international, DestinationOf(loc, "0049301234"));
            Assert.Equal(all, DestinationOf(loc, "0033123"));
            // StandardNumber turns a leading + into 00 and drops spaces, parentheses and hyphens.
            Assert.Equal("00491711234567", DbConn.StandardNumber("+49 (171) 123-45 67"));

            // the call details screen moves a number to another destination; the pattern screen finds duplicates
            Assert.True(DbConn.MoveNumberPattern(loc, (uint)LogDirectionType.directionOut, mobile, landline, false, "00491711234567"));
            Assert.Equal(landline, DestinationOf(loc, "+49 171 1234567"));
            Assert.Empty(Read(new TalleNorNumberPatternDT(Profile, loc, mobile, LogDirectionType.directionOut)).Rows);
            bool duplicate = false;
            uint dupDest = 0;
            // The record reaches the native check as a pointer; both the pattern string and the
            // struct block live in native memory and are freed after the call.
            NumberPatternRecord rec = new NumberPatternRecord();
            rec.pattern = Memory.StringAlloc("0049 171");
            rec.isPattern = true;
            rec.direction = LogDirectionType.directionOut;
            rec.fk_locationID = loc;
            IntPtr prec = Marshal.AllocHGlobal(Marshal.SizeOf(rec));
            Marshal.StructureToPtr(rec, prec, false);
            DbConn.tallenor_isDuplicateNumberPattern(ref duplicate, ref dupDest, Profile, prec);
            Marshal.FreeHGlobal(prec);
            Memory.StringFree(rec.pattern);
            // "0049 171" counts as a duplicate of the stored 0049171 prefix, so spaces are ignored
            // in the comparison, and the check reports the destination that holds it.
            Assert.True(duplicate);
            Assert.Equal(landline, dupDest);
        }

        [Fact]
        public void ANetworkBelongsToOneLocationOfAProfile()
        {
            uint home = Started();
            TalleNorLocationNetworkDT networks = Read(new TalleNorLocationNetworkDT(Profile, home));
            uint own = (uint)networks.Rows[0]["ID"];
            // The empty network row added to the home location has no MCC or MNC set, so it must
            // not be the record reported for 262/1.
            uint added = Add(networks);
            bool exists;
            uint found;

            // the add-edit network screen may store 262/01 again for its own record only
            DbConn.existsMCCMNC(262, 1, out exists, out found);
            Assert.True(exists);
            Assert.Equal(own, found);
            Assert.NotEqual(added, found);
            DbConn.existsMCCMNC(232, 3, out exists, out found);
            Assert.False(exists);

            // a network nowhere in the profile counts as the home location
            uint abroad = Add(DbConn.CurrentLocationsDT, "NAME", "Abroad");
            Add(new TalleNorLocationNetworkDT(Profile, abroad), "MCC", (ushort)232, "MNC", (ushort)3);
            uint location;
            bool homeZone;
            // getLocationInfo maps a network to the location that lists it; an unknown pair such
            // as 208/10 falls back to the home location with homeZone true.
            DbConn.getLocationInfo(232, 3, out location, out homeZone);
            Assert.Equal(abroad, location);
            Assert.False(homeZone);
            DbConn.getLocationInfo(208, 10, out location, out homeZone);
            Assert.Equal(home, location);
            Assert.True(homeZone);
        }
    }
}
