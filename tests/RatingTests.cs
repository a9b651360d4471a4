using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace tallenor.Tests
{
    // The rating rules of the bill (tallenor_calculatePeriod) on call logs and rate plans made here, the rate plan
    // stored as its forms store it. Money is stored x 10^4 (0.60 is 6000), a tariff is the price of a minute.
    public class RatingTests : FreshDatabase
    {
        const uint Voice = 1, Sms = 2, Data = 4, In = 1, Out = 2, Missed = 3, GPRS = 1, CSD = 2;
        static readonly TalleNorPeriod May = new TalleNorPeriod(2024, 5);
        /// <summary>
        /// The type-specific words start at this offset in LogRecord, and Log and Word address them
        /// as 32-bit words from here.
        /// </summary>
        static readonly int Lun = Marshal.OffsetOf(typeof(LogRecord), "lun").ToInt32();
        static uint P { get { return AppSettings.CurrentProfileID; } }
        static uint Home { get { return AppSettings.CurrentLocationID; } }

        // each test starts from the first start's Default Profile
        public RatingTests()
        {
            Assert.True(P > 0);
        }

        // a call-log record as the phone-log import stores it: its start, type, number, network (262: home, else
        // 232/3), home zone, then the first words of its type's part (voice: seconds, 0, direction; SMS: parts, 0,
        // direction; data: 0, 0, seconds, 0, bytes in, bytes out, 0, 0, 0, connection)
        internal static void Log(string when, uint type, string number, ushort mcc, bool homezone, params uint[] lun)
        {
            LogRecord r = new LogRecord();
            DateTime d = DateTime.Parse(when, CultureInfo.InvariantCulture);
            r.all.datetime.year = d.Year; r.all.datetime.month = d.Month; r.all.datetime.day = d.Day;
            r.all.datetime.hour = d.Hour; r.all.datetime.minute = d.Minute;
            r.all.type = (LogRecordType)type;
            r.all.mcc = mcc;
            // The MNC follows the MCC so that a record on 232 matches the network 232/3 of the
            // Abroad location in the last test.
            r.all.mnc = (ushort)(mcc == 262 ? 1 : 3);
            r.all.homezone = homezone;
            r.all.number = Memory.StringAlloc(number);
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(r)), h = DbConn.tallenor_open(P, DbConn.TABLEID_CALLLOG);
            // The struct goes in first and the words after it, because StructureToPtr writes over
            // the whole record, the words included.
            Marshal.StructureToPtr(r, p, false);
            for (int i = 0; i < lun.Length; i++)
                Marshal.WriteInt32(p, Lun + 4 * i, (int)lun[i]);
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_addRecord(h, DbConn.TABLEID_CALLLOG, p));
            DbConn.tallenor_close(h, DbConn.TABLEID_CALLLOG);
            Marshal.FreeHGlobal(p);
            // The number string stays allocated until the record has been added, then the test
            // frees it.
            Memory.StringFree(r.all.number);
        }

        internal static void Call(string when, string number, uint seconds, uint dir = Out, ushort mcc = 262, bool homezone = false)
        {
            Log(when, Voice, number, mcc, homezone, seconds, 0, dir);
        }

        // a field of every call-log record, in their order
        internal static uint[] Read(Func<IntPtr, uint> field)
        {
            List<uint> values = new List<uint>();
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(LogRecord))), h = DbConn.tallenor_open(P, DbConn.TABLEID_CALLLOG);
            // The loop stops at the first result other than success, so an empty log gives an
            // empty array; the assertions expect the records in the order they were added.
            while (DbConn.tallenor_getNextRecord(h, DbConn.TABLEID_CALLLOG, p) == DbConn.ERROR_SUCCESS)
                values.Add(field(p));
            DbConn.tallenor_close(h, DbConn.TABLEID_CALLLOG);
            Marshal.FreeHGlobal(p);
            return values.ToArray();
        }

        static RecordTypeAll All(IntPtr p) { return ((LogRecord)Marshal.PtrToStructure(p, typeof(LogRecord))).all; }
        internal static uint Cost(IntPtr p) { return All(p).cost; }
        /// <summary>
        /// Word(0) is the word Log wrote first. After rating, Word(1) holds the billed seconds or
        /// parts and Word(3) and Word(6) the billed duration and bytes of data.
        /// </summary>
        static Func<IntPtr, uint> Word(int i) { return p => (uint)Marshal.ReadInt32(p, Lun + 4 * i); }

        // stores columns of a row (by ID; -1: a new row) as the forms do; returns its ID
        internal static uint Set(TalleNorDataTable dt, long id, params object[] columnsAndValues)
        {
            dt.ReadDatabaseTable();
            // AddEmptyRow writes the new row's ID back into id, which is returned.
            if (id < 0)
                Assert.True(dt.AddEmptyRow(ref id));
            dt.CurrentID = id;
            for (int i = 0; i < columnsAndValues.Length; i += 2)
                dt.CurrentDataRow[(string)columnsAndValues[i]] = columnsAndValues[i + 1];
            Assert.True(dt.UpdateCurrentRow());
            return (uint)id;
        }

        static TalleNorDestinationDT Dests(uint location, uint dir) { return new TalleNorDestinationDT(P, location, (LogDirectionType)dir); }

        internal static uint Dest(string name, params object[] columnsAndValues)
        {
            // "All Incoming" is looked up among the incoming destinations and every other name
            // among the outgoing ones. The name must exist, or [0] throws.
            TalleNorDestinationDT dt = Dests(Home, name.EndsWith("Incoming") ? In : Out);
            dt.ReadDatabaseTable();
            return Set(Dests(Home, name.EndsWith("Incoming") ? In : Out), (uint)dt.Select("NAME = '" + name + "'")[0]["ID"], columnsAndValues);
        }

        static void Pattern(string name, string pattern)
        {
            // With no columns, Dest rewrites the row unchanged and only yields its ID, so a
            // pattern always belongs to an existing outgoing destination.
            Set(new TalleNorNumberPatternDT(P, Home, Dest(name), LogDirectionType.directionOut), -1, "PATTERN", pattern, "ISPATTERN", true);
        }

        [Fact]
        public void VoiceIsPricedByTheTimeClassOfItsStartInIncrementsWithTheFirstMinuteFree()
        {
            // All Outgoing: 60 s, then 30 s blocks; a minute 0.60 peak, 0.30 off-peak, 0.12 weekend
            Dest("All Outgoing", "INCREMENTFIRST", 600000u, "INCREMENTNEXT", 300000u, "VOICEPEAK", 6000u, "VOICEOFFPEAK", 3000u, "VOICEWEEKEND", 1200u, "WEEKENDENABLED", true);
            // Mobile (0170...): by the second, 0.30 off-peak, no weekend tariff; Landline (030...): 0.60 peak, first minute free
            Pattern("Mobile", "0170");
            // VOICEWEEKEND is set but WEEKENDENABLED is not, so the Saturday call to 0170 is
            // priced off-peak.
            Dest("Mobile", "VOICEOFFPEAK", 3000u, "VOICEWEEKEND", 1200u);
            Pattern("Landline", "030");
            // Landline has only a peak tariff, and every call to it in this test starts at peak.
            Dest("Landline", "VOICEPEAK", 6000u, "FIRSTMINUTEFREE", true);
            // peak Mon-Thu 8-18 h, Fri 8-16 h; weekend from Friday 18 h to Monday 6 h; Thursday 9 May a holiday (not off-peak)
            Set(new TalleNorPeakTimesDT(P, Home), -1, "MONTHUSTART", 28800u, "MONTHUEND", 64800u, "FRISTART", 28800u, "FRIEND", 57600u,
                "WEEKENDSTARTDAY", 5u, "WEEKENDSTART", 64800u, "WEEKENDENDDAY", 1u, "WEEKENDEND", 21600u);
            Set(new TalleNorHolidayDT(P, Home), -1, "NAME", "Ascension", "HOLIDAY", new DateTime(2024, 5, 9).ToFileTimeUtc());

            Call("2024-05-01 10:00", "089123", 45);     // Wed peak, 60 s: 0.60
            Call("2024-05-01 20:00", "089123", 61);     // off-peak, 60 + 30 s: 0.45
            Call("2024-05-03 17:00", "089123", 100);    // Fri after the peak, before the weekend: 120 s off-peak 0.60
            // Monday 05:00 lies before WEEKENDEND (21600 s, 6 h) of WEEKENDENDDAY 1, so it still
            // counts as weekend.
            Call("2024-05-06 05:00", "089123", 30);     // Mon before 6 h, weekend: 60 s 0.12
            Call("2024-05-09 10:00", "089123", 60);     // holiday, priced as weekend: 0.12
            Call("2024-05-04 12:00", "01701234", 60);   // Sat, Mobile has no weekend: off-peak 0.30
            // The free minute lowers the cost, but not the billed seconds: Word(1) still asserts
            // 90.
            Call("2024-05-01 11:00", "0301234", 90);    // Landline peak, 90 s less the free minute: 0.30
            Call("2024-05-02 10:00", "089123", 0, Missed);   // missed: 0
            Call("2024-06-01 10:00", "089123", 60);     // June: another period

            PeriodRecord pr = DbConn.calculatePeriod(May);
            // The costs add up to 6000 + 4500 + 6000 + 1200 + 1200 + 3000 + 3000 = 24900, the
            // costVoice asserted below.
            Assert.Equal(new uint[] { 6000, 4500, 6000, 1200, 1200, 3000, 3000, 0, 0 }, Read(Cost));
            Assert.Equal(new uint[] { 60, 90, 120, 60, 60, 60, 90, 0, 0 }, Read(Word(1)));
            // The missed call counts as calculated at 0, and the June call is left as it is
            // because it lies outside May.
            Assert.Equal(new uint[] { 1, 1, 1, 1, 1, 1, 1, 1, 0 }, Read(p => All(p).isCalculated ? 1u : 0u));
            // There are 7 calls, without the missed one and the June one. 45 + 61 + 100 + 30 + 60
            // + 60 + 90 = 446 s are logged and 60 + 90 + 120 + 60 + 60 + 60 + 90 = 540 s are
            // billed.
            Assert.Equal(new uint[] { 7, 446, 540, 24900, 24900 }, new[] { pr.quantityVoice, pr.durationVoice, pr.durationVoiceBilled, pr.costVoice, pr.costTotal });
        }

        [Fact]
        public void IncludedMinutesGoFirstThenTheRolloverAndTheUnusedRollOverIntoTheNextPeriod()
        {
            // 2 min anytime, 1 min rollover into May; All Outgoing 0.60 off-peak (no peak times) by the second, from
            // the included minutes; Mobile 0.30, from the included minutes but charged too
            Set(new TalleNorProfileDT(), P, "USEANYTIME", true, "INCLUDEDVOICEANYTIME", 120u, "USEROLLOVER", true);
            // This rollover row gives May 60 s on top of the included minutes.
            Set(new TalleNorRolloverDT(P), -1, "YEAR", 2024u, "MONTH", 5u, "VALUE", 60u);
            Dest("All Outgoing", "VOICEOFFPEAK", 6000u, "USEINCLUDED", true);
            Pattern("Mobile", "0170");
            Dest("Mobile", "VOICEOFFPEAK", 3000u, "USEINCLUDED", true, "CHARGEDEDUCTINCL", true);
            Call("2024-05-02 10:00", "089123", 100);    // 100 s anytime: 0
            Call("2024-05-02 11:00", "01701234", 60);   // 20 s anytime, 40 s rollover, charged: 0.30
            // 60 s rollover less the 40 s used leaves 20 s, and the other 10 s at 0.60 a minute
            // cost 0.10.
            Call("2024-05-02 12:00", "089123", 30);     // 20 s rollover, 10 s charged: 0.10

            PeriodRecord pr = DbConn.calculatePeriod(May);
            Assert.Equal(new uint[] { 0, 3000, 1000 }, Read(Cost));
            // Included shows 120 anytime plus 60 rollover = 180, and the cost is 0.30 + 0.10.
            Assert.Equal(new uint[] { 120, 60, 180, 0, 4000 }, new[] { pr.includedMinAnytimeUsed, pr.includedMinRollover, pr.displayIncVoice, pr.displayRemVoice, pr.costVoice });

            // by time class instead: 1 min off-peak, then the rollover; a call of 0 s costs nothing
            Set(new TalleNorProfileDT(), P, "USEANYTIME", false, "INCLUDEDMINOFFPEAK", 60u);
            // Calculating May again re-rates every May record, the three above included.
            Call("2024-05-31 23:00", "00431", 0);
            pr = DbConn.calculatePeriod(May);
            // 60 s off-peak, 40 s rollover: 0; 20 s rollover, charged: 0.30; 30 s: 0.30; nothing left for June
            Assert.Equal(new uint[] { 0, 3000, 3000, 0 }, Read(Cost));
            // Included shows 60 off-peak plus 60 rollover = 120.
            Assert.Equal(new uint[] { 0, 60, 120, 0 }, new[] { pr.includedMinAnytimeUsed, pr.includedMinOffpeakUsed, pr.displayIncVoice, pr.displayRemVoice });
            // Calculating May writes the rollover row of June, and this reads it.
            Func<System.Data.DataRow> june = delegate { TalleNorRolloverDT dt = new TalleNorRolloverDT(P); dt.ReadDatabaseTable(); return dt.Select("MONTH = 6")[0]; };
            Assert.Equal(0u, june()["VALUE"]);

            // with 5 min off-peak, 100 + 60 + 30 s leave 110 s and the rollover: 170 s for June, unless entered by hand
            Set(new TalleNorProfileDT(), P, "INCLUDEDMINOFFPEAK", 300u);
            // 100 + 60 + 30 + 0 = 190 s all come from the 300 s off-peak and leave 110 s. The 60 s
            // rollover stays unused, so June gets 110 + 60 = 170.
            Assert.Equal(170u, DbConn.calculatePeriod(May).displayRemVoice);
            Assert.Equal(170u, june()["VALUE"]);
            // MANUALENTERED keeps this value when May is calculated again.
            Set(new TalleNorRolloverDT(P), (uint)june()["ID"], "VALUE", 600u, "MANUALENTERED", true);
            DbConn.calculatePeriod(May);
            Assert.Equal(600u, june()["VALUE"]);
        }

        [Fact]
        public void SmsAndDataTakeTheirIncludedPartFirstAndDataIsBilledInBlocksWithAFeeADayOrASession()
        {
            // 2 SMS included, an SMS 0.19; GPRS in blocks of 10 KB at 0.05, 20 KB included, 0.10 a day;
            // CSD by time, blocks of 60 s at 0.10, 0.02 a session
            Set(new TalleNorProfileDT(), P, "INCLUSIVESMS", 2u);
            Dest("All Outgoing", "SMS", 1900u);
            Dest("All Incoming", "SMS", 1900u);
            TalleNorDataConnectionDT connections = new TalleNorDataConnectionDT(P, Home);
            connections.ReadDatabaseTable();
            // TYPE 1 and 2 are the GPRS and CSD rows, as the constants GPRS and CSD in Log.
            Set(new TalleNorDataConnectionDT(P, Home), (uint)connections.Select("TYPE = 1")[0]["ID"],
                "INCREMENT", 10240u, "COSTPERINCREMENT", 500u, "INCLUDEDDATA", 20480u, "DAYORSESSION", 1000u, "ISPERDAY", true);
            Set(new TalleNorDataConnectionDT(P, Home), (uint)connections.Select("TYPE = 2")[0]["ID"],
                "BILLINGBYTIME", true, "INCREMENT", 60u, "COSTPERINCREMENT", 1000u, "DAYORSESSION", 200u);
            Log("2024-05-02 10:00", Sms, "089123", 262, false, 3, 0, Out);     // 2 included, 1 charged: 0.19
            Log("2024-05-02 11:00", Sms, "089123", 262, false, 1, 0, In);      // incoming, not from the included: 0.19
            Log("2024-05-03 10:00", Sms, "089123", 262, false, 1, 0, Out);     // 0.19
            // 5000 + 1000 bytes round up to one 10240-byte block from the included data. The first
            // record of the day also carries the day fee.
            Log("2024-05-02 10:00", Data, "", 262, false, 0, 0, 60, 0, 5000, 1000, 0, 0, 0, GPRS);   // 10 KB included; the day: 0.10
            Log("2024-05-02 12:00", Data, "", 262, false, 0, 0, 60, 0, 15000, 0, 0, 0, 0, GPRS);     // 20 KB: 10 KB included, 1 block 0.05
            Log("2024-05-03 10:00", Data, "", 262, false, 0, 0, 60, 0, 100, 0, 0, 0, 0, GPRS);       // 1 block 0.05, the day 0.10
            Log("2024-05-03 11:00", Data, "", 262, false, 0, 0, 90, 0, 100, 0, 0, 0, 0, CSD);        // 120 s: 0.20 + 0.02

            PeriodRecord pr = DbConn.calculatePeriod(May);
            // The data costs are 0.10 day fee, 0.05, 0.05 + 0.10 for the new day, then 2 x 0.10 +
            // 0.02 for CSD: 5200 in all.
            Assert.Equal(new uint[] { 1900, 1900, 1900, 1000, 500, 1500, 2200 }, Read(Cost));
            Assert.Equal(new uint[] { 3, 1, 1 }, Read(Word(1)).Take(3));               // PARTSBILLED
            Assert.Equal(new uint[] { 0, 0, 0, 120 }, Read(Word(3)).Skip(3));          // DURATIONBILLED (CSD)
            Assert.Equal(new uint[] { 10240, 20480, 10240, 0 }, Read(Word(6)).Skip(3)); // BYTESBILLED (GPRS)
            // There are 3 SMS records with 3 + 1 + 1 = 5 parts, and 3 charged parts at 1900 make
            // 5700.
            Assert.Equal(new uint[] { 3, 5, 2, 5700, 2, 0 }, new[] { pr.quantitySms, pr.partsSms, pr.includedSmsUsed, pr.costSms, pr.displayIncSms, pr.displayRemSms });
            // displayTotalData adds the logged bytes of all four records, CSD too: 6000 + 15000 +
            // 100 + 100 = 21200.
            Assert.Equal(new uint[] { 4, 21200, 20480, 0, 5200 }, new[] { pr.quantityData, pr.displayTotalData, pr.displayIncData, pr.displayRemData, pr.costData });
        }
    
        [Fact]
        public void TheBillAddsTheFeeLessTheRebateAtLeastTheMinimumTurnoverAndIsEstimatedForTheWholePeriod()
        {
            // monthly fee 10.00, rebate 2.00, minimum turnover 15.00; a minute 0.60 (off-peak, by the second)
            Set(new TalleNorProfileDT(), P, "MONTHLYFEE", 100000u, "REBATE", 20000u, "MINTURNOVER", 150000u);
            Dest("All Outgoing", "VOICEOFFPEAK", 6000u);
            DateTime today = DateTime.Today;
            Call("2024-05-02 10:00", "089123", 60);
            // This call lies in the current month, so the estimate below has a period still
            // running.
            Log(today.ToString("yyyy-MM-dd") + " 00:01", Voice, "089123", 262, false, 60, 0, Out);

            // May: 10.00 + 0.60 - 2.00 = 8.60, at least 15.00; the period is over, the estimate is the bill
            PeriodRecord pr = DbConn.calculatePeriod(May);
            Assert.Equal(new uint[] { 150000, 150000 }, new[] { pr.costTotal, pr.costEstimated });
            Set(new TalleNorProfileDT(), P, "MINTURNOVER", 0u);
            pr = DbConn.calculatePeriod(May);
            // 100000 fee + 6000 call - 20000 rebate = 86000, above the minimum turnover now set to
            // 0.
            Assert.Equal(new uint[] { 86000, 86000 }, new[] { pr.costTotal, pr.costEstimated });
            // this month, on day d of n days: 0.60 so far, 10.00 + 0.60 x n / d - 2.00 estimated
            pr = DbConn.calculatePeriod(new TalleNorPeriod(today.Year, today.Month));
            Assert.Equal(86000u, pr.costTotal);
            // 80000 is the fee less the rebate. The calls are scaled by whole-number division: on
            // day 10 of 31 this gives 80000 + 186000 / 10 = 98600.
            Assert.Equal(80000 + 6000 * (uint)DateTime.DaysInMonth(today.Year, today.Month) / (uint)today.Day, pr.costEstimated);

            // billing day 15: "May" is 15 April to 14 May; a dirty profile is calculated when read, and the values
            // and costs of the other periods no longer hold
            Set(new TalleNorProfileDT(), P, "BILLINGPERIODSTART", 15u);
            // Both the profile row and AppSettings carry the new billing day.
            AppSettings.CurrentProfileBillingPeriodStart = 15;
            // This call is the first minute of the period that now ends on 14 May. The call below
            // is the first minute after it.
            Call("2024-04-15 00:00", "089123", 60);
            Call("2024-05-15 00:00", "089123", 60);
            AppSettings.CurrentProfileDirtyFlag = true;
            // The calls of 2 May and 15 April add 2 x 6000.
            Assert.Equal(92000u, DbConn.readPeriod(May, true).costTotal);   // 10.00 + 2 x 0.60 - 2.00
            Assert.False(AppSettings.CurrentProfileDirtyFlag);
            // In order added: 2 May and 15 April are in the period, while today and 15 May are not
            // calculated.
            Assert.Equal(new uint[] { 1, 0, 1, 0 }, Read(p => All(p).isCalculated ? 1u : 0u));
            Assert.Equal(DbConn.ERROR_NO_MORE_ITEMS, DbConn.tallenor_getPeriodByDate(P, (uint)today.Month, (uint)today.Year, Marshal.AllocHGlobal(200)));
        }

        [Fact]
        public void ACallIsRatedInTheLocationOfItsNetworkAndTheHomeZoneTariffHoldsOnlyAtHome()
        {
            // home zone on: All Outgoing 0.60, in the home zone 0.12; All Incoming 0.06
            Set(new TalleNorProfileDT(), P, "USEHOMEZONE", true);
            Dest("All Outgoing", "VOICEOFFPEAK", 6000u, "VOICEOFFPEAK_HZ", 1200u);
            Dest("All Incoming", "VOICEOFFPEAK", 600u);
            // abroad (network 232/3), all incoming calls free: All Outgoing 0.90, All Incoming 0.06
            uint abroad = Set(new TalleNorLocationDT(P), -1, "NAME", "Abroad", "ALLCALLSFREE", true);
            // This MCC/MNC pair is what Call logs for mcc 232, which is how those calls find this
            // location.
            Set(new TalleNorLocationNetworkDT(P, abroad), -1, "MCC", (ushort)232, "MNC", (ushort)3);
            Set(Dests(abroad, Out), -1, "NAME", "All Outgoing", "ISDEFAULT", true, "VOICEOFFPEAK", 9000u);
            Set(Dests(abroad, In), -1, "NAME", "All Incoming", "ISDEFAULT", true, "VOICEOFFPEAK", 600u);
            Call("2024-05-02 10:00", "089123", 60, Out, 262, true);     // home zone: 0.12
            Call("2024-05-02 11:00", "089123", 60);    // 0.60
            Call("2024-05-02 12:00", "089123", 60, In);     // 0.06
            // The home-zone flag is set, but abroad the location's plain tariff of 0.90 applies.
            Call("2024-05-03 10:00", "089123", 60, Out, 232, true);     // roaming, no home zone: 0.90
            Call("2024-05-03 11:00", "089123", 60, In, 232);     // roaming incoming, free and not billed

            DbConn.calculatePeriod(May);
            Assert.Equal(new uint[] { 1200, 6000, 600, 9000, 0 }, Read(Cost));
            Assert.Equal(new uint[] { 60, 60, 60, 60, 0 }, Read(Word(1)));
            // Only the calls on network 232 are marked roaming.
            Assert.Equal(new uint[] { 0, 0, 0, 1, 1 }, Read(p => All(p).roaming ? 1u : 0u));
        }
    }
}
