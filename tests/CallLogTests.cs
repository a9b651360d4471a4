/*
 * Writes phone log lines, lets the program import them, then checks the call log screen, call
 * details, the CSV export and billing periods against what is shown or stored. Shown reads what
 * the open call log displays after its filters and sort, while Stored reads the database rows of
 * all periods, so a test can compare the screen with the records. Most tests open the screen
 * through OpenCallLog inside Ui; the repeated-import test calls the import directly without any
 * form.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // The call log: the phone's log (device.txt) imported at the first start, the call log screen, call details, export.
    public class CallLogTests : MainWindow
    {
        // the columns of the rows the call log shows
        internal static string Shown(string columns)
        {
            // Rows follow the view's filter and sort and are joined with commas; a row's named
            // columns are joined with spaces, so an empty value leaves two spaces, as in 4
            // 170000.
            return string.Join(", ", DbConn.CurrentCallLogDT.DefaultView.Cast<DataRowView>().Select(r => string.Join(" ", columns.Split(' ').Select(c => r[c]))));
        }

        static DataRow[] Stored()
        {
            // The period (-1, -1) yields the rows of every month, as the import test finds both
            // March and April records through it.
            TalleNorCallLogDT all = new TalleNorCallLogDT(new TalleNorPeriod(-1, -1));
            all.ReadDatabaseTable();
            return all.Rows.Cast<DataRow>().ToArray();
        }

        // the first start, then the call log button of the main screen
        static FrmTalleNorCallLog OpenCallLog(out FrmTalleNorMain main)
        {
            main = Start();
            Find<TalleNorGraphicButton>(Find<TalleNorPanel>(main)[0])[2].doClick();
            return Assert.IsType<FrmTalleNorCallLog>(main.ActiveSubForm);
        }

        [Fact]
        public void TheCallLogShowsTheMonthsPhoneLogNewestFirstWithTheContactsNames()
        {
            PhoneLog("CALL {0}-01 08:15:00 OUT 0301234567 125", "CALL {0}-02 12:00:30 IN 00491701112223 42",
                     "SMS {0}-05 10:10:10 OUT +491701112223 2", "DATA {0}-07 07:30:00 GPRS 150000 20000 600",
                     "CALL 2001-01-01 08:00:00 OUT 0301234567 10", "CONTACT +491701112223 Anna");
            Ui(delegate
            {
                FrmTalleNorMain main;
                FrmTalleNorCallLog log = OpenCallLog(out main);
                ComboBox period = Find<ComboBox>(log)[0];
                Assert.Equal(new[] { "All", "Current" }, period.Items.Cast<object>().Select(p => p.ToString()).ToArray());
                Assert.Equal(1, period.SelectedIndex);
                // Newest first: the data record (type 4, 150000 + 20000 = 170000 bytes), the SMS
                // and the incoming call, both named Anna though one number starts with + and the
                // other with 00, then the outgoing call; the 2001 call lies outside the current
                // period.
                Assert.Equal("4  170000, 2 Anna 0, 1 Anna 0, 1 0301234567 0", Shown("TYPE WHO BYTES"));

                // period "All", then a click on the graph tab: it stays marked, and the graph paints a bar for the
                // outgoing and the incoming call (it paints "All" too, as the current period), and back to the table
                period.SelectedIndex = 0;
                TalleNorDataGraph graph = Find<TalleNorDataGraph>(log)[0];
                // The graph is painted once before the tab click and again after it, and only the
                // second painting is searched for the bar colours.
                System.Drawing.Bitmap painted = new System.Drawing.Bitmap(graph.Width, graph.Height);
                graph.DrawToBitmap(painted, new System.Drawing.Rectangle(0, 0, graph.Width, graph.Height));
                TalleNorTabButton[] tabs = Find<TalleNorTabButton>(Find<TalleNorTabControl>(log)[0]).ToArray();
                // Down, click and up in turn, as a tap sends them; the tapped tab must end marked
                // and the other not.
                tabs[1].doMouseDown(); tabs[1].doClick(); tabs[1].doMouseUp();
                Assert.True(tabs[1].BtnState && !tabs[0].BtnState);
                graph.DrawToBitmap(painted, new System.Drawing.Rectangle(0, 0, graph.Width, graph.Height));
                Func<System.Drawing.Color, bool> drawn = color => Enumerable.Range(0, graph.Width).Any(x => Enumerable.Range(0, graph.Height).Any(y => painted.GetPixel(x, y).ToArgb() == color.ToArgb()));
                Assert.True(drawn(globals.ColorBarOut) && drawn(globals.ColorBarIn));
                tabs[0].doMouseDown(); tabs[0].doClick(); tabs[0].doMouseUp();
                Assert.True(tabs[0].BtnState && !tabs[1].BtnState);
                Assert.Equal("All", period.Items[0].ToString());

                // a modal dialog disables and enables the tabs: the current page's tab stays marked
                Find<TalleNorTabControl>(log)[0].Enabled = false;
                Find<TalleNorTabControl>(log)[0].Enabled = true;
                Assert.True(tabs[0].BtnState && !tabs[1].BtnState);
            });
        }

        [Fact]
        public void AcdCommand4ReloadsTheOpenCallLogWithTheCallsImportedMeanwhile()
        {
            PhoneLog("CALL {0}-01 08:15:00 OUT 0301234567 125");
            Ui(delegate
            {
                FrmTalleNorMain main;
                OpenCallLog(out main);
                PhoneLog("CALL {0}-02 09:00:00 IN 0891234567 42");
                // The import with the check against the call log stores the new call, yet the open
                // table still holds one row until the program reloads it.
                DbConn.tallenor_importPhoneLogIntoCallLog(AppSettings.CurrentProfileID, AppSettings.ImsiMCC, AppSettings.ImsiMNC, true, DateTime.Now.Month, DateTime.Now.Year);
                Assert.Equal(1, DbConn.CurrentCallLogDT.RowCount);

                Registry.CC_2_0_RegSetValue("AcdCommand", 4);
                // AcdCommand 4 makes the main window reload the open call log, two rows now, and
                // reset the value to 0; the default of -1 tells a missing value from that 0.
                main.checkAcdCommandChange();
                Assert.Equal(2, DbConn.CurrentCallLogDT.RowCount);
                Assert.Equal(0, Registry.CC_2_0_RegGetValue("AcdCommand", -1));
            });
        }

        [Fact]
        public void CallDetailsGoToTheNextAndPreviousCallMoveTheNumberToAnotherDestinationSetHomeZoneAndDelete()
        {
            PhoneLog("CALL {0}-01 08:15:00 OUT 0301234567 125", "CALL {0}-02 12:00:30 IN 0891234567 42", "DATA {0}-03 07:30:00 GPRS 1000 2000 60");
            Ui(delegate
            {
                FrmTalleNorMain main;
                FrmTalleNorCallLog log = OpenCallLog(out main);
                TalleNorDataGrid grid = Find<TalleNorDataGrid>(log)[0];
                // Row 0 is the newest record, the data connection of the 3rd, and Enter opens its
                // details.
                grid.SelectedRow = 0;
                grid.send_OnKeyDown(new KeyEventArgs(Keys.Enter));
                FrmTalleNorCallDetails details = Assert.IsType<FrmTalleNorCallDetails>(main.ActiveSubForm);
                Assert.Equal("Data connection", details.Text);
                Assert.Contains(Find<AutoSizeLabel>(details), l => l.Text == "GPRS/UMTS");

                TalleNorButton[] downUp = Find<TalleNorButton>(details).ToArray();
                // The first button steps to older records, the incoming then the outgoing call,
                // and is disabled at the oldest.
                downUp[0].doClick();
                Assert.Equal("Incoming call", details.Text);
                downUp[0].doClick();
                Assert.Equal("Outgoing call", details.Text);
                Assert.False(downUp[0].Enabled);

                // Choosing Landline and ticking the first box set the destination and the home
                // zone for this number.
                ComboBox destination = Find<ComboBox>(details).First(c => c.Items.Count > 0 && c.Items[0] is TalleNorDestinationLI);
                TalleNorDestinationLI landline = destination.Items.Cast<TalleNorDestinationLI>().First(d => d.Name == "Landline");
                destination.SelectedItem = landline;
                Find<CheckBox>(details)[0].CheckState = CheckState.Checked;
                uint dest = 0;
                // The lookup takes the number as a native string, allocated and freed around the
                // call; for outgoing calls to it, it must now find Landline.
                IntPtr number = Memory.StringAlloc("0301234567");
                DbConn.tallenor_getDestinationIDByNumber(ref dest, AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, (uint)LogDirectionType.directionOut, number);
                Memory.StringFree(number);
                Assert.Equal(landline.DestinationID, dest);
                DataRow call = Stored().Single(r => (string)r["NUMBER"] == "0301234567");
                // The stored call takes the new destination and the home zone, while its
                // 125-second duration is unchanged.
                Assert.Equal(landline.DestinationID, call["FK_BILLINGBASEID"]);
                Assert.Equal(true, call["HOMEZONE"]);
                Assert.Equal(125u, call["DURATION"]);

                downUp[1].doClick();
                Assert.Equal(AppSettings.CurrencySymbol + " 0.00", Find<AutoSizeLabel>(details)[0].Text);   // the cost stored, while the profile is dirty
                // The second button went back to the incoming call, and the second menu's first
                // entry deletes it: the data record's empty number and the outgoing call remain.
                main.Menu.MenuItems[1].MenuItems[0].PerformClick();
                Assert.Equal(new[] { "", "0301234567" }, Stored().Select(r => (string)r["NUMBER"]).OrderBy(n => n).ToArray());
            });
        }

        [Fact]
        public void ExportWritesTheCallLogToTheFileChosenAndInGermanWithSemicolonsAndADecimalComma()
        {
            PhoneLog("CALL {0}-01 08:15:00 MISSED 0891234567 0", "SMS {0}-02 10:10:10 OUT +49891234567 2",
                     "DATA {0}-03 07:30:00 CSD 1000 2000 60", "CONTACT 0891234567 Bob \"B\" Miller");
            string file = Path.Combine(AppSettings.FileLocation, "export.csv");
            File.Delete(file);
            Ui(delegate
            {
                FrmTalleNorMain main;
                FrmTalleNorCallLog log = OpenCallLog(out main);
                BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
                // A Windows Forms timer ticks on the UI thread, so its tick runs inside the save
                // dialog's modal loop once Export opens it; it stops itself first so the dialog is
                // filled only once.
                Timer user = new Timer();   // types the file name into the save dialog of Export and saves
                user.Tick += delegate
                {
                    user.Stop();
                    FileDialog dialog = (FileDialog)typeof(FrmTalleNorCallLog).GetField("saveCSV", hidden).GetValue(log);
                    ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", hidden).GetValue(dialog)).Text = file;
                    ((Button)typeof(FileDialog).GetField("openSaveButton", hidden).GetValue(dialog)).PerformClick();
                };
                user.Start();
                main.Menu.MenuItems[1].MenuItems[0].PerformClick();
            });
            string month = DateTime.Now.ToString("yyyy-MM");
            // Comma-separated, the contact's quotes doubled inside the quoted name, no direction
            // or number for data, costs with four decimals.
            Assert.Equal(new[] { month + "-01,08:15:00,CALL,MISSED,0891234567,\"Bob \"\"B\"\" Miller\",0,0,0,0,0.0000",
                                 month + "-02,10:10:10,SMS,OUT,+49891234567,\"\",0,2,0,0,0.0000",
                                 month + "-03,07:30:00,DATA,,,\"\",60,0,1000,2000,0.0000" }, File.ReadAllLines(file));
            IntPtr name = Memory.StringAlloc(file);
            // With 1 as its last argument the export overwrites the file in the German form:
            // semicolons, and 0,0000 as the cost.
            DbConn.tallenor_writeCallLogToCSV(AppSettings.CurrentProfileID, name, 1);
            Memory.StringFree(name);
            Assert.Equal(month + "-03;07:30:00;DATA;;;\"\";60;0;1000;2000;0,0000", File.ReadAllLines(file)[2]);
            File.Delete(file);
        }

        static void Import(int month, int year, bool checkAgainstCallLog)
        {
            // Imports one month of the phone log as in network 262 1, with or without the check
            // against records already stored.
            Assert.Equal(DbConn.ERROR_SUCCESS, DbConn.tallenor_importPhoneLogIntoCallLog(AppSettings.CurrentProfileID, 262, 1, checkAgainstCallLog, month, year));
        }

        [Fact]
        public void WithABillingDayOtherThan1APeriodRunsFromItInTheMonthBeforeToTheDayBeforeIt()
        {
            PhoneLog("CALL 2024-11-04 23:59:59 OUT 01 1", "CALL 2024-11-05 00:00:00 OUT 02 1", "CALL 2024-12-04 23:59:59 OUT 03 1",
                     "CALL 2024-12-05 00:00:00 OUT 04 1", "CALL 2025-01-04 23:59:59 OUT 05 1", "CALL 2025-01-05 00:00:00 OUT 06 1");
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                Import(11, 2024, true);
                Import(12, 2024, true);
                Import(1, 2025, true);
                AppSettings.CurrentProfileBillingPeriodStart = 5;
                main.openFrmCallLog();
                ComboBox period = Find<ComboBox>(main.ActiveSubForm)[0];
                // From the 5th on, today lies in the period named after next month; before it, in
                // this month's.
                DateTime now = DateTime.Now.AddMonths(DateTime.Now.Day >= 5 ? 1 : 0);   // the current period
                // After All, the periods run from the current one back to November 2024: (year*12
                // + month) - (2024*12 + 11) + 1 items, newest first.
                Assert.Equal(Enumerable.Range(2024 * 12 + 11, now.Year * 12 + now.Month - 2024 * 12 - 10).Reverse(),
                             period.Items.Cast<object>().Skip(1).Cast<TalleNorPeriod>().Select(p => p.Year * 12 + p.Month));
                string[] numbers = { "06", "05, 04", "03, 02", "01" };
                for (int i = 0; i < 4; i++)
                {
                    // Count - 4 is February 2025, running 5 January to 4 February and holding only
                    // 06; January holds 05 and 04, December 03 and 02, November 2024 only 01 of 4
                    // November.
                    period.SelectedIndex = period.Items.Count - 4 + i;
                    Assert.Equal(numbers[i], Shown("NUMBER"));
                }
            });
        }

        [Fact]
        public void ARepeatedImportAddsNoRecordTwiceAndEachRecordHasTheNetworkItWasMadeIn()
        {
            PhoneLog("CALL 2025-03-01 08:00:00 OUT 0301234567 60", "SMS 2025-03-02 09:00:00 IN 0891234567 1 208 10",
                     "CALL 2025-04-01 08:00:00 OUT 0301234567 60");
            Import(3, 2025, true);
            // Two more March imports, one of them without the check, still leave one record per
            // phone log line.
            Import(3, 2025, true);
            Import(3, 2025, false);
            Import(4, 2025, true);
            // The SMS names network 208 10 and is stored with it and as roaming; the calls name
            // none, get the 262 1 Import passes and are not roaming.
            Assert.Equal(new[] { "2025-04 1 262 1 False", "2025-03 2 208 10 True", "2025-03 1 262 1 False" },
                         Stored().Select(r => DateTime.FromFileTimeUtc((long)r["DATETIME"]).ToString("yyyy-MM") + " " + r["TYPE"] + " " + r["MCC"] + " " + r["MNC"] + " " + r["ROAMING"]).ToArray());
        }

        [Fact]
        public void TheTypeAndDirectionFiltersAndTheColumnSort()
        {
            PhoneLog("CALL {0}-01 08:00:00 OUT 01 60", "CALL {0}-02 08:00:00 IN 02 30", "CALL {0}-03 08:00:00 MISSED 03 0",
                     "CALL {0}-04 08:00:00 OUT 04 0", "SMS {0}-05 08:00:00 IN 05 1", "DATA {0}-06 08:00:00 GPRS 10 10 0");
            Ui(delegate
            {
                FrmTalleNorMain main;
                FrmTalleNorCallLog log = OpenCallLog(out main);
                ComboBox[] box = Find<ComboBox>(log).ToArray();   // period, type, direction
                box[2].SelectedIndex = 1;   // incoming
                // Incoming also lists the missed call and the data record, whose number is empty.
                Assert.Equal(", 05, 03, 02", Shown("NUMBER"));
                box[1].SelectedIndex = 1;   // voice
                Assert.Equal("02", Shown("NUMBER"));
                box[2].SelectedIndex = 3;   // missed
                Assert.Equal("03", Shown("NUMBER"));
                box[2].SelectedIndex = 2;   // outgoing
                Assert.Equal("04, 01", Shown("NUMBER"));
                // The 60 s call 01 now comes before the 0 s call 04.
                Find<TalleNorDataGrid>(log)[0].setSortOrder(3, 2);   // duration, descending
                Assert.Equal("01, 04", Shown("NUMBER"));
            });
        }
    }
}
