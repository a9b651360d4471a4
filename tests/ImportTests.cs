/*
 * Tests the native XML import by passing tariff documents to tallenor_importXML and reading back
 * the new profile through the table classes the forms use. The first Import overload returns the
 * native result code and passes the profile ID back through ref. The second asserts success and
 * returns the ID. The tests cover unit conversion, the choice of data connections by network type,
 * rejected documents and reading from a file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace tallenor.Tests
{
    // The rules of tallenor_importXML: a tariff document becomes a new profile in the code's storage conventions.
    public class ImportTests : FreshDatabase
    {
        static int Import(string xml, ref uint profileID, bool isFile = false, bool isGSM = true, bool isCDMA = false)
        {
            // The document text, or a path when isFile is set, is passed as a native string and
            // freed after the call.
            IntPtr p = Memory.StringAlloc(xml);
            int rv = DbConn.tallenor_importXML(p, isFile, ref profileID, isGSM, isCDMA);
            Memory.StringFree(p);
            return rv;
        }

        static uint Import(string xml, bool isGSM = true, bool isCDMA = false)
        {
            uint id = 0;
            Assert.Equal(DbConn.ERROR_SUCCESS, Import(xml, ref id, false, isGSM, isCDMA));
            return id;
        }

        [Fact]
        public void MoneyAndIncrementsAreStoredInUnitsOfTheDecimalsAndTimesInSeconds()
        {
            // With decimals='2', money is multiplied by 100: monthlyFee 9.9 gives 990,
            // incrementFirst 60 gives 6000 and voicePeak 0.195 gives 19, with 19.5 cut down.
            // includedMinPeak 60 stays a plain count.
            uint id = Import("<profile version='1.0' name='Ö-Tarif' decimals='2' monthlyFee='9.9' includedMinPeak='60' unlimitedSms='true'>"
                + "<location name='Home' isHome='1'><locationPeaktimes monthuStart='07:30' weekendStartDay='5' weekendEnd='06:00'/>"
                + "<locationHoliday name='Eve' holiday='2025-12-24'/>"
                + "<destination name='Mobile' direction='2' incrementFirst='60' voicePeak='0.195'><numberPattern pattern='017' isPattern='true'/></destination>"
                + "</location></profile>");

            DataRow profile = DbConn.CurrentProfilesDT.Select("ID = " + id).Single();
            Assert.Equal(new object[] { "Ö-Tarif", "", false, 2, 990u, 60u, true },
                new[] { "NAME", "IMSI", "ISACTIVE", "DECIMALS", "MONTHLYFEE", "INCLUDEDMINPEAK", "UNLIMITEDSMS" }.Select(c => profile[c]));
            DataRow location = Read(new TalleNorLocationDT(id)).Rows.Cast<DataRow>().Single();
            uint loc = (uint)location["ID"];
            Assert.True((bool)location["ISHOME"]);
            DataRow peak = Read(new TalleNorPeakTimesDT(id, loc)).Rows[0];
            // Times of day become seconds: 07:30 is 7*3600 + 30*60 = 27000 and 06:00 is 21600,
            // while the weekday number is kept as given.
            Assert.Equal(new object[] { 27000u, 5u, 21600u }, new[] { "MONTHUSTART", "WEEKENDSTARTDAY", "WEEKENDEND" }.Select(c => peak[c]));
            // Holiday dates are stored as UTC file times.
            Assert.Equal(new DateTime(2025, 12, 24), DateTime.FromFileTimeUtc((long)Read(new TalleNorHolidayDT(id, loc)).Rows[0]["HOLIDAY"]));
            DataRow dest = Read(new TalleNorDestinationDT(id, loc, LogDirectionType.directionOut)).Rows[0];
            Assert.Equal(new object[] { 6000u, 19u }, new[] { "INCREMENTFIRST", "VOICEPEAK" }.Select(c => dest[c]));
            DataRow pattern = Read(new TalleNorNumberPatternDT(id, loc, (uint)dest["ID"], LogDirectionType.directionOut)).Rows.Cast<DataRow>().Single();
            Assert.Equal("017", pattern["PATTERN"]);
        }

        [Fact]
        public void OnlyTheDataConnectionsOfTheDevicesNetworkTypeAreImported()
        {
            string xml = "<profile version='1.0' name='P'><location name='L'>"
                + "<locationData name='GPRS' type='1'/><locationData name='CSD' type='2'/><locationData name='WLAN' type='3'/><locationData name='CDMA' type='4'/>"
                + "</location></profile>";
            // The same document is imported once as a GSM device and once as CDMA: GSM keeps types
            // 1 to 3 and CDMA keeps types 3 and 4, both in document order.
            foreach (bool gsm in new[] { true, false })
            {
                uint id = Import(xml, gsm, !gsm);
                uint loc = (uint)Read(new TalleNorLocationDT(id)).Rows[0]["ID"];
                string[] names = Read(new TalleNorDataConnectionDT(id, loc)).Rows.Cast<DataRow>().Select(r => (string)r["NAME"]).ToArray();
                Assert.Equal(gsm ? new[] { "GPRS", "CSD", "WLAN" } : new[] { "WLAN", "CDMA" }, names);
            }
        }

        [Fact]
        public void AnotherVersionOrAnotherDocumentImportsNothingAndAFileIsReadWhenAsked()
        {
            int profiles = DbConn.CurrentProfilesDT.RowCount;
            uint id = 0;
            // A wrong version, another root element, text that isn't XML and an empty string are
            // each rejected with ERROR_INVALID_PARAMETER; rereading the profiles shows that none
            // of them left a profile behind.
            foreach (string xml in new[] { "<profile version='2.0' name='P'/>", "<tariffs version='1.0'/>", "not xml", "" })
                Assert.Equal(DbConn.ERROR_INVALID_PARAMETER, Import(xml, ref id));
            DbConn.CurrentProfilesDT = null;
            Assert.Equal(profiles, DbConn.CurrentProfilesDT.RowCount);

            string file = Path.Combine(Path.GetTempPath(), "cymelin-tariff.xml");
            File.WriteAllText(file, "<?xml version='1.0' encoding='utf-8'?><profile version='1.0' name='From file'/>");
            // With isFile true the string is a path, and the document is read from that file.
            Assert.Equal(DbConn.ERROR_SUCCESS, Import(file, ref id, true));
            DbConn.CurrentProfilesDT = null;
            Assert.Equal("From file", DbConn.CurrentProfilesDT.Select("ID = " + id).Single()["NAME"]);
        }
    }
}
