/*
 * Drives the rate plan's settings screens of FrmTalleNorMain on the UI thread and checks what they
 * store in the profile database. Each fact opens a screen from a started main window, sets the
 * screen's private controls through reflection, and clicks menu items by index path, as a user
 * would, to save and step back. Most facts first clear the profile's dirty flag so that a later
 * check of the flag shows the screen's own edits set it. Restarted then starts the program again,
 * and the stored rows are read back from DbConn's tables. Some facts follow this with a second UI
 * pass that checks the screen shows the stored values again.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // The rate plan's settings screens as FrmTalleNorMain opens them: data connections, home zone, peak times,
    // holidays, included and rollover minutes, billing preferences; what they store, seen again after a restart.
    public class RatePlanSettingsTests : MainWindow
    {
        // a control (private field) of a form
        static T C<T>(object form, string name)
        {
            // GetField looks only at the form's own runtime type with NonPublic|Instance, so a
            // control declared private in a base form is not found. A wrong name gives a null
            // FieldInfo whose GetValue throws, and the cast throws when the control is of another
            // type.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // the main window, the dirty flag of the first start cleared
        static FrmTalleNorMain Clean()
        {
            FrmTalleNorMain main = Start();
            // With the flag cleared here, a later Assert.True on it shows that the screen's
            // changes set it, not the start.
            AppSettings.CurrentProfileDirtyFlag = false;
            return main;
        }

        /// <summary>
        /// Walks main.Menu down the given indexes and clicks the item reached, where 0 is the first
        /// top item, Done on these screens. At least one index is needed, since main.Menu itself is
        /// not a MenuItem. For example, Menu(main, 1, 0) clicks the first entry under the second
        /// top item.
        /// </summary>
        static void Menu(FrmTalleNorMain main, params int[] path)
        {
            Menu menu = main.Menu;
            foreach (int i in path)
                menu = menu.MenuItems[i];
            ((MenuItem)menu).PerformClick();
        }

        // taps a row of a list
        static void Row(TalleNorSubForm list, string grid, int row)
        {
            C<TalleNorDataGrid>(list, grid).SelectedRow = row;
            // Enter on the selected row opens that row's edit screen as the main window's
            // ActiveSubForm, which the callers read right after.
            C<TalleNorDataGrid>(list, grid).send_OnKeyDown(new KeyEventArgs(Keys.Enter));
        }

        /// <summary>
        /// Opens the data connections list and then the edit screen of the given row. In the facts
        /// below, row 1 is GSM-Modem and row 0 is GPRS/UMTS.
        /// </summary>
        static FrmTalleNorEditDataConnection EditDataConnection(FrmTalleNorMain main, int row)
        {
            main.openFrmDataConnections();
            Row(main.ActiveSubForm, "dgrdDataConnections", row);
            return (FrmTalleNorEditDataConnection)main.ActiveSubForm;
        }

        // a new start of the program; returns the profile as stored
        static DataRow Restarted()
        {
            // Restart is followed by Start on the UI thread. The profile row is then looked up by
            // the current profile ID, and [0] throws when no row matches.
            Restart();
            Ui(delegate { Start(); });
            return DbConn.CurrentProfilesDT.Select("ID = " + AppSettings.CurrentProfileID)[0];
        }

        static object[] Values(DataRow dr, params string[] columns)
        {
            // Keeps the column order, so Assert.Equal against an object array compares each column
            // with its expected boxed value, type included: 15000 as an int would not equal a
            // stored 15000u.
            return columns.Select(c => dr[c]).ToArray();
        }

        [Fact]
        public void DataConnectionsAreBilledByTimeOrByDataWithIncludedDataKeptInBytesAndUnlimitedBesideIt()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Clean();
                FrmTalleNorEditDataConnection edit = EditDataConnection(main, 1);
                Assert.Equal("GSM-Modem", edit.Text);
                // Billing by time makes the increment list offer time steps, as the next check
                // shows.
                C<RadioButton>(edit, "rdoBillingTime").Checked = true;
                Assert.Equal("1 s|10 s|1 min|10 min|1 h", string.Join("|", C<ComboBox>(edit, "cbobxPerIncrement").Items.Cast<object>()));
                // Index 2, "1 min", is stored as 60 in INCREMENT. Index 1 of the per session/day
                // list stores ISPERDAY true.
                C<ComboBox>(edit, "cbobxPerIncrement").SelectedIndex = 2;
                C<ComboBox>(edit, "cbobxPerSessionDay").SelectedIndex = 1;
                // Money is stored in ten-thousandths, so 1.5 becomes 15000 in DAYORSESSION and
                // 0.05 becomes 500 in COSTPERINCREMENT, as the stored row below shows.
                C<TextBox>(edit, "tboPerSessionDay").Text = "1.5";
                C<TextBox>(edit, "tboPerIncrement").Text = "0.05";
                // With the unit left as shown, 30 is stored as 1800 in INCLUDEDDATA, that is 30 ×
                // 60.
                C<TextBox>(edit, "tboFreeTraffic").Text = "30";
                // Done saves the edit and returns to the connections list, which the next Row call
                // taps.
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);

                Row(main.ActiveSubForm, "dgrdDataConnections", 0);
                edit = (FrmTalleNorEditDataConnection)main.ActiveSubForm;
                // GPRS/UMTS bills by data, so the increment steps are sizes. Index 2, "10 KB", is
                // stored as 10240.
                Assert.Equal("1 B|1 KB|10 KB|100 KB|1 MB", string.Join("|", C<ComboBox>(edit, "cbobxPerIncrement").Items.Cast<object>()));
                C<ComboBox>(edit, "cbobxPerIncrement").SelectedIndex = 2;
                // Changing the unit converts the amount already typed. 5 entered under unit index
                // 1 reads 5120 once unit index 0 is chosen, i.e. 5 × 1024. It is stored as 5242880
                // bytes, 5 × 1024 × 1024.
                C<ComboBox>(edit, "cbobxFreeTrafficUnit").SelectedIndex = 1;
                C<TextBox>(edit, "tboFreeTraffic").Text = "5";
                C<ComboBox>(edit, "cbobxFreeTrafficUnit").SelectedIndex = 0;
                Assert.Equal("5120", C<TextBox>(edit, "tboFreeTraffic").Text);
                C<CheckBox>(edit, "chkbxUnlimitedData").Checked = true;
                Menu(main, 0);
            });
            Restarted();
            DbConn.readCurrentDataConnectionsDT();
            string[] columns = { "BILLINGBYTIME", "ISPERDAY", "DAYORSESSION", "INCREMENT", "COSTPERINCREMENT", "INCLUDEDDATA", "UNLIMITEDDATA" };
            Assert.Equal(new object[] { true, true, 15000u, 60u, 500u, 1800u, false }, Values(DbConn.CurrentDataConnectionsDT.Select("NAME = 'GSM-Modem'")[0], columns));
            // Values never touched on GPRS/UMTS come back as false and 0, beside the 10240
            // increment, 5242880 included bytes and the unlimited flag.
            Assert.Equal(new object[] { false, false, 0u, 10240u, 0u, 5242880u, true }, Values(DbConn.CurrentDataConnectionsDT.Select("NAME = 'GPRS/UMTS'")[0], columns));
            Ui(delegate
            {
                FrmTalleNorEditDataConnection edit = EditDataConnection(Start(), 0);
                // After the restart, the 5242880 stored bytes are shown again as 5 with the MB
                // unit, and the increment as 10 KB.
                Assert.Equal(new[] { "10 KB", "MB", "5" }, new[] { "cbobxPerIncrement", "cbobxFreeTrafficUnit", "tboFreeTraffic" }.Select(c => C<Control>(edit, c).Text));
                Assert.True(C<CheckBox>(edit, "chkbxUnlimitedData").Checked);
                // by time, the same amounts count as seconds
                C<RadioButton>(edit, "rdoBillingTime").Checked = true;
                Assert.Equal(new[] { "1 h", "h" }, new[] { "cbobxPerIncrement", "cbobxFreeTrafficUnit" }.Select(c => C<Control>(edit, c).Text));
            });
        }

        [Fact]
        public void TheHomeZoneIsStoredAndAppliesToTheProfile()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Clean();
                main.openFrmHomeZone();
                C<CheckBox>(main.ActiveSubForm, "chkbxHomeZone").Checked = true;
                // Opened straight from the main window, the screen is closed by Done, so no
                // sub-form stays active. The checkbox is applied to CurrentProfileUseHomezone at
                // that point.
                Menu(main, 0);
                Assert.Null(main.ActiveSubForm);
                Assert.True(AppSettings.CurrentProfileUseHomezone && AppSettings.CurrentProfileDirtyFlag);
            });
            // USEHOMEZONE is read from the profile row stored before the restart.
            Assert.True((bool)Restarted()["USEHOMEZONE"]);
        }

        [Fact]
        public void PeakTimesAreStoredAsSecondsAfterMidnightAndShownAgain()
        {
            // Seconds after midnight: 25200 is 07:00, 70200 is 19:30, 86340 is 23:59 and 64859 is
            // 18:00:59, so seconds within a minute are kept too.
            uint[] times = { 7 * 3600, 19 * 3600 + 30 * 60, 86340, 18 * 3600 + 59 };
            Ui(delegate
            {
                FrmTalleNorMain main = Clean();
                main.openFrmPeakTimes();
                TalleNorSubForm peak = main.ActiveSubForm;
                C<TimeInterval>(peak, "tiMondayToThursday").Start.TimeInSeconds = times[0];
                C<TimeInterval>(peak, "tiMondayToThursday").End.TimeInSeconds = times[1];
                C<TimeInterval>(peak, "tiSunday").End.TimeInSeconds = times[2];
                // Weekend start index 0 is shown as Friday after the restart and stored as 5 in
                // WEEKENDSTARTDAY. Index 1 of the end list is stored as 1, and the weekend end
                // time, never set, stays 0.
                C<ComboBox>(peak, "cbobxWeekendStarts").SelectedIndex = 0;
                C<NativeDateTimePicker>(peak, "dtpWeekendStarts").TimeInSeconds = times[3];
                C<ComboBox>(peak, "cbobxWeekendEnds").SelectedIndex = 1;
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
            });
            Restarted();
            // Only the first row of the peak times table is compared.
            DbConn.readCurrentPeakTimesDT();
            Assert.Equal(new object[] { times[0], times[1], times[2], 5u, times[3], 1u, 0u }, Values(DbConn.CurrentPeakTimesDT.Rows[0],
                "MONTHUSTART", "MONTHUEND", "SUNEND", "WEEKENDSTARTDAY", "WEEKENDSTART", "WEEKENDENDDAY", "WEEKENDEND"));
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                main.openFrmPeakTimes();
                Assert.Equal(times[1], C<TimeInterval>(main.ActiveSubForm, "tiMondayToThursday").End.TimeInSeconds);
                Assert.Equal(times[3], C<NativeDateTimePicker>(main.ActiveSubForm, "dtpWeekendStarts").TimeInSeconds);
                Assert.Equal("Friday", C<ComboBox>(main.ActiveSubForm, "cbobxWeekendStarts").Text);
                // unchanged, Done leaves the profile clean
                AppSettings.CurrentProfileDirtyFlag = false;
                Menu(main, 0);
                Assert.False(AppSettings.CurrentProfileDirtyFlag);
            });
        }

        [Fact]
        public void HolidaysAreAddedChangedAndDeletedAndBilledAsWeekend()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Clean();
                main.openFrmHolidays();
                TalleNorSubForm holidays = main.ActiveSubForm;
                // Each pass opens a new-holiday screen through the first item under Menu, and Done
                // returns to the same holidays form, as checked after the loop.
                for (int day = 25; day <= 26; day++)
                {
                    Menu(main, 1, 0);
                    C<TextBox>(main.ActiveSubForm, "tboDescription").Text = day == 25 ? "Christmas" : "Boxing Day";
                    C<NativeDateTimePicker>(main.ActiveSubForm, "DTP").Value = new DateTime(2026, 12, day);
                    Menu(main, 0);
                }
                Assert.Same(holidays, main.ActiveSubForm);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
                // Choosing the weekend option and pressing Done stores HOLIDAYISOFFPEAK false on
                // the current location, checked after the restart.
                C<RadioButton>(holidays, "rdoWeekend").Checked = true;
                Menu(main, 0);

                main.openFrmHolidays();
                // Row 0 opens the first holiday, Christmas. On that screen the first item under
                // Menu deletes it, which leaves one row in the list.
                Row(main.ActiveSubForm, "dgrdHolidays", 0);
                Assert.Equal("Christmas", C<TextBox>(main.ActiveSubForm, "tboDescription").Text);
                Menu(main, 1, 0);
                Assert.Equal(1, C<TalleNorDataGrid>(main.ActiveSubForm, "dgrdHolidays").RowCount);
                Menu(main, 0);
            });
            Restarted();
            DbConn.readCurrentHolidaysDT();
            DataRow holiday = DbConn.CurrentHolidaysDT.Rows.Cast<DataRow>().Single();
            // HOLIDAY holds a file time. Read back as UTC, it must equal midnight of the picked
            // day, and only the second holiday remains.
            Assert.Equal(new object[] { "Boxing Day", new DateTime(2026, 12, 26) }, new object[] { holiday["NAME"], DateTime.FromFileTimeUtc((long)holiday["HOLIDAY"]) });
            Assert.False((bool)DbConn.CurrentLocationsDT.Select("ID = " + AppSettings.CurrentLocationID)[0]["HOLIDAYISOFFPEAK"]);
        }

        [Fact]
        public void AHolidayKeepsTheDatePickedInAnyTimeZone()
        {
            // TZ is saved so the finally block can put it back. ClearCachedData makes
            // TimeZoneInfo.Local read the zone again. Asia/Tokyo is ahead of UTC, so a local
            // midnight falls on the previous day in UTC.
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                Ui(delegate
                {
                    FrmTalleNorMain main = Clean();
                    main.openFrmHolidays();
                    Menu(main, 1, 0);
                    // a new holiday shows today; the picker holds the local date picked
                    DateTimePicker picker = C<NativeDateTimePicker>(main.ActiveSubForm, "DTP");
                    Assert.Equal(DateTime.Today, picker.Value.Date);
                    // The picked value is local midnight, yet the stored value, read as UTC, must
                    // give that same calendar date rather than the day before.
                    picker.Value = new DateTime(2026, 12, 25, 0, 0, 0, DateTimeKind.Local);
                    Menu(main, 0);
                });
                Restarted();
                DbConn.readCurrentHolidaysDT();
                Assert.Equal(new DateTime(2026, 12, 25), DateTime.FromFileTimeUtc((long)DbConn.CurrentHolidaysDT.Rows[0]["HOLIDAY"]));
            }
            finally
            {
                // Restores the earlier TZ, or clears it when it was unset, and drops the cached
                // zone so later facts use it.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void IncludedMinutesAndTheRolloverOfTheCurrentPeriodAreStored()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Clean();
                main.openFrmIncludedMinutes();
                TalleNorSubForm included = main.ActiveSubForm;
                // 200 minutes is stored as 12000 seconds in INCLUDEDMINPEAK. The SMS count 50 is
                // kept as is.
                C<TextBox>(included, "tboVoicePeak").Text = "200";
                C<CheckBox>(included, "chkbxUnlimitedVoiceOffpeak").Checked = true;
                C<TextBox>(included, "tboSMS").Text = "50";
                // The first item under Menu opens the rollover list, whose row 0 is the current
                // period. 45 minutes is stored as 2700 seconds, and the Fixed box stores
                // MANUALENTERED true.
                Menu(main, 1, 0);
                Row(main.ActiveSubForm, "dgrdRollover", 0);
                C<TextBox>(main.ActiveSubForm, "tboRollover").Text = "45";
                C<CheckBox>(main.ActiveSubForm, "chkbxFixed").Checked = true;
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
                // The second Done leaves the rollover list and returns to the same
                // included-minutes form.
                Menu(main, 0);
                Assert.Same(included, main.ActiveSubForm);
                Menu(main, 1, 0);
                // Reopening the list still shows one row: saving the edit added no second period.
                Assert.Equal(1, C<TalleNorDataGrid>(main.ActiveSubForm, "dgrdRollover").RowCount);
                Menu(main, 0);
                Menu(main, 0);
            });
            // USEANYTIME false and INCLUDEDVOICEANYTIME 0 are values the screen never touched.
            Assert.Equal(new object[] { false, 12000u, true, 0u, 50u }, Values(Restarted(), "USEANYTIME", "INCLUDEDMINPEAK", "UNLIMITEDOFFPEAK", "INCLUDEDVOICEANYTIME", "INCLUSIVESMS"));
            DbConn.readCurrentRolloverDT();
            // the current period (billing day 1: this month)
            Assert.Equal(new object[] { (uint)DateTime.Now.Year, (uint)DateTime.Now.Month, 2700u, true },
                Values(DbConn.CurrentRolloverDT.Rows.Cast<DataRow>().Single(), "YEAR", "MONTH", "VALUE", "MANUALENTERED"));
        }

        [Fact]
        public void BillingPreferencesAreStoredAndAChangedBillingDayUnfixesTheRollover()
        {
            Ui(delegate
            {
                // Start rather than Clean, because the flag is cleared only after the rollover row
                // is marked Fixed, so the later check covers just the billing changes.
                FrmTalleNorMain main = Start();
                main.openFrmRolloverMinutes();
                // Marks the current rollover row Fixed so that the billing day change below can be
                // seen clearing MANUALENTERED.
                Row(main.ActiveSubForm, "dgrdRollover", 0);
                C<CheckBox>(main.ActiveSubForm, "chkbxFixed").Checked = true;
                Menu(main, 0);
                Menu(main, 0);
                AppSettings.CurrentProfileDirtyFlag = false;

                main.openFrmBillingPreferences();
                TalleNorSubForm billing = main.ActiveSubForm;
                C<TextBox>(billing, "tboMonthlyFee").Text = "24.95";
                C<TextBox>(billing, "tboMinimumTurnover").Text = "10";
                C<TextBox>(billing, "tboBillingDate").Text = "15";
                // Typing another currency selects the Other option by itself. Done then makes the
                // typed text the CurrencySymbol.
                C<TextBox>(billing, "tboCurrencyOther").Text = "CHF";
                Assert.True(C<RadioButton>(billing, "rdoCurrencyOther").Checked);
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
                Assert.Equal("CHF", AppSettings.CurrencySymbol);
            });
            // 24.95 and 10 are stored in ten-thousandths, as 249500 and 100000. The billing day 15
            // is stored as typed.
            Assert.Equal(new object[] { 249500u, 100000u, 15u, "CHF" }, Values(Restarted(), "MONTHLYFEE", "MINTURNOVER", "BILLINGPERIODSTART", "CURRENCY"));
            DbConn.readCurrentRolloverDT();
            // The billing day changed, so the Fixed mark set at the start of this fact is cleared
            // in the stored rollover row.
            Assert.False((bool)DbConn.CurrentRolloverDT.Rows[0]["MANUALENTERED"]);
        }

        [Fact]
        public void TheBillingDayIsADayFrom1To28()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                // The screen is opened again for each value, and Done clamps the day into 1 to 28:
                // 0 becomes 1 and 40 becomes 28.
                foreach (string day in new[] { "0", "40" })
                {
                    main.openFrmBillingPreferences();
                    C<TextBox>(main.ActiveSubForm, "tboBillingDate").Text = day;
                    Menu(main, 0);
                    Assert.Equal(day == "0" ? 1u : 28u, AppSettings.CurrentProfileBillingPeriodStart);
                }
            });
            // The last clamped value, 28, is what the profile keeps.
            Assert.Equal(28u, Restarted()["BILLINGPERIODSTART"]);
        }
    }
}
