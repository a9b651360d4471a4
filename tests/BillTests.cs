/*
 * Works the program through its main window as a user would, on My bill, the status display and
 * the five preference screens, and checks the figures shown and the values stored in the registry.
 * Where a test needs calls, it writes the phone log before Ui; inside Ui it starts the main window
 * and changes rates through RatingTests. Money is an integer in which 6000 is 0.60 and 100000 is
 * 10.00.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // My bill, the status display and the preferences, through the forms as the main window joins them.
    public class BillTests : MainWindow
    {
        // the preferences' screen i: after-call display, status display, recalculate, call log options, alerts
        static TalleNorSubForm Prefs(FrmTalleNorMain main, int i)
        {
            // The preference list is opened first so the click labels found are its own; i counts
            // them in the order Find returns them, and the screen the click opens is returned.
            main.openFrmPrefs();
            Find<TalleNorClickLabel>(main.ActiveSubForm)[i].doClick();
            return main.ActiveSubForm;
        }

        static void Menu(FrmTalleNorMain main, int i)
        {
            // Clicks the i-th top-level menu item: here 0 confirms a screen or goes back from the
            // preference list, and 1 cancels.
            main.Menu.MenuItems[i].PerformClick();
        }

        [Fact]
        public void MyBillShowsTheChosenPeriodCalculatedAgainAfterARatePlanChange()
        {
            PhoneLog("CALL {0}-01 10:00:00 OUT 0891234 90");   // this month: 90 s
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                DateTime today = DateTime.Today;
                // Dated the 15th of last month, so only the period list's choice of last month
                // brings it into My bill.
                RatingTests.Call(today.AddMonths(-1).ToString("yyyy-MM") + "-15 10:00", "0891234", 120);   // last month: 120 s
                // 1 min anytime; All Outgoing 0.60 a minute, by the second, from the included minutes
                RatingTests.Set(new TalleNorProfileDT(), AppSettings.CurrentProfileID, "USEANYTIME", true, "INCLUDEDVOICEANYTIME", 60u);
                RatingTests.Dest("All Outgoing", "VOICEOFFPEAK", 6000u, "USEINCLUDED", true);
                // Marks the rate plan as changed so that My bill calculates again; the last
                // assertion checks the flag is cleared afterwards.
                AppSettings.CurrentProfileDirtyFlag = true;

                main.openFrmMyBill();
                // Worked through: 90 s less 60 included leave 30 s, charged by the second at 6000
                // a minute, 6000 x 30 / 60 = 3000; the estimate is integer arithmetic, e.g. 3000 x
                // 31 / 10 = 9300 on the 10th of a 31-day month.
                TalleNorMyBill bill = Find<TalleNorMyBill>(main.ActiveSubForm)[0];
                // this month: 60 of 90 s included, 30 s: 0.30; estimated 0.30 x days of the month / days so far
                Assert.Equal(new uint[] { 90, 60, 0, 3000, 3000 * (uint)DateTime.DaysInMonth(today.Year, today.Month) / (uint)today.Day },
                             new[] { bill.fTotalMin, bill.fIncludedMin, bill.fRemainingMin, bill.fTotalBill, bill.fEstimatedBill });
                // Index 1 selects last month here: 120 s less 60 included leave 60 s, a full 6000.
                Find<ComboBox>(main.ActiveSubForm)[0].SelectedIndex = 1;
                Assert.Equal(6000u, bill.fTotalBill);   // last month: 60 of 120 s charged
                // 1.20 a minute: back from another screen, My bill calculates again
                RatingTests.Dest("All Outgoing", "VOICEOFFPEAK", 12000u);
                AppSettings.CurrentProfileDirtyFlag = true;
                // Leaving My bill for the preference list and coming back with the first menu item
                // makes it calculate again: 60 charged seconds at 12000 a minute give 12000.
                main.openFrmPrefs();
                Menu(main, 0);
                Assert.Equal(12000u, bill.fTotalBill);
                Assert.False(AppSettings.CurrentProfileDirtyFlag);
            });
        }

        [Fact]
        public void RecalculateImportsThePhoneLogAndCalculatesThePeriods()
        {
            PhoneLog("CALL {0}-01 10:00:00 OUT 0891234 60");
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                RatingTests.Dest("All Outgoing", "VOICEOFFPEAK", 6000u);   // 0.60 a minute
                AppSettings.CurrentProfileDirtyFlag = true;
                // Written after the start, so only the recalculation can bring this 30 s call into
                // the call log.
                PhoneLog("CALL {0}-01 11:00:00 OUT 0891234 30");           // a call the call log does not hold yet
                // Screen 2 is the recalculate screen; with its box ticked, confirming brings in
                // the 30 s call and prices both, 6000 for 60 s and 3000 for 30 s at 0.60 a minute,
                // then returns to the preference list.
                TalleNorSubForm form = Prefs(main, 2);
                Assert.StartsWith("Your rate plan has changed", Find<AutoSizeLabel>(form)[0].Text);
                Assert.Equal(new[] { "All", "Current" }, Find<ComboBox>(form)[0].Items.Cast<object>().Select(p => p.ToString()));
                Find<CheckBox>(form)[0].Checked = true;
                Menu(main, 0);
                Assert.IsType<FrmTalleNorPrefs>(main.ActiveSubForm);
                Assert.Equal(new uint[] { 6000, 3000 }, RatingTests.Read(RatingTests.Cost));
                Assert.False(AppSettings.CurrentProfileDirtyFlag);
            });
        }

        [Fact]
        public void TheStatusDisplayShowsTheCurrentPeriodAsItsPreferencesChooseWithoutTakingTheFocus()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                TalleNorStatusDisplay status = Find<TalleNorStatusDisplay>(main)[0];
                string cf = " " + AppSettings.CurrencySymbol, line1 = "Default Profile - " + AppSettings.CurrentLocatioName + "\n";
                Assert.Equal(line1 + "Current: 0.00" + cf + ", est. 0.00" + cf, status.Text);
                // CanSelect false is how the test checks that the display never takes the focus.
                Assert.False(status.CanSelect);

                // a monthly fee of 10.00 makes the profile dirty: the display keeps the values calculated, until
                // My bill calculates the period again
                RatingTests.Set(new TalleNorProfileDT(), AppSettings.CurrentProfileID, "MONTHLYFEE", 100000u);
                AppSettings.CurrentProfileDirtyFlag = true;
                main.openFrmPrefs();
                Menu(main, 0);
                // The display still ends in 0.00 after the fee; only opening My bill and
                // confirming brings 10.00 in as both current and estimate.
                Assert.EndsWith("Current: 0.00" + cf + ", est. 0.00" + cf, status.Text);
                main.openFrmMyBill();
                Menu(main, 0);
                Assert.Equal(line1 + "Current: 10.00" + cf + ", est. 10.00" + cf, status.Text);

                // minutes and SMS left, with a bar up to 20.00
                FrmTalleNorStatusDisplay form = Assert.IsType<FrmTalleNorStatusDisplay>(Prefs(main, 1));
                // The second radio button, stored as StatusDisplayType 1, switches the display
                // from money to minutes and SMS left; the box turns the bar on and 20 becomes its
                // maximum, stored as a float.
                Find<RadioButton>(form)[1].Checked = true;
                Find<CheckBox>(form)[0].Checked = true;
                Find<TalleNorTextBox>(form)[0].Text = "20";
                Menu(main, 0);
                Assert.IsType<FrmTalleNorPrefs>(main.ActiveSubForm);
                Assert.Equal(1, Registry.CC_2_0_RegGetValue("StatusDisplayType", 0));
                Assert.Equal(1, Registry.CC_2_0_RegGetValue("StatusDisplayBar", 0));
                Assert.Equal(20f, Registry.CC_2_0_RegGetValue("StatusDisplayBarMaxTotal", 0f));
                Menu(main, 0);
                Assert.Equal(line1 + "Current: 0:00 min, 0 SMS left", status.Text);
            });
        }

        [Fact]
        public void TheAfterCallDisplayPreferencesAreStoredWithOkAndLeftWithCancel()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                FrmTalleNorAfterCallDisplay form = Assert.IsType<FrmTalleNorAfterCallDisplay>(Prefs(main, 0));
                CheckBox[] boxes = Find<CheckBox>(form).ToArray();
                Assert.True(boxes[0].Checked);   // the start shows it
                boxes[1].Checked = false;
                Find<TalleNorTextBox>(form)[0].Text = "9";
                boxes[2].Checked = true;
                // Confirming stores the cleared second box, the 9 and the ticked third box as
                // AcdCountDown false, AcdCountDownSeconds 9 and AcdLastCallInfo 1.
                Menu(main, 0);
                Assert.False(Registry.CC_2_0_RegGetValue("AcdCountDown", true));
                Assert.Equal(9, Registry.CC_2_0_RegGetValue("AcdCountDownSeconds", 0));
                Assert.Equal(1, Registry.CC_2_0_RegGetValue("AcdLastCallInfo", 0));

                // a new start keeps them
                Restart();
                // The same three values are read again after Restart and a new Start.
                main = Start();
                Assert.False(Registry.CC_2_0_RegGetValue("AcdCountDown", true));
                Assert.Equal(9, Registry.CC_2_0_RegGetValue("AcdCountDownSeconds", 0));
                Assert.Equal(1, Registry.CC_2_0_RegGetValue("AcdLastCallInfo", 0));

                // off, then Cancel: nothing changes
                form = Assert.IsType<FrmTalleNorAfterCallDisplay>(Prefs(main, 0));
                Find<CheckBox>(form)[0].CheckState = CheckState.Unchecked;   // as a tap does (Mono: not Checked)
                Assert.False(Find<CheckBox>(form)[1].Enabled);
                Menu(main, 1);
                // Cancel keeps AcdAppearance at 1, so switching the display off was not stored.
                Assert.Equal(1, Registry.CC_2_0_RegGetValue("AcdAppearance", 0));
            });
        }

        [Fact]
        public void TheCallLogOptionHidesZeroSecondCalls()
        {
            PhoneLog("CALL {0}-01 08:00:00 OUT 01 60", "CALL {0}-02 08:00:00 MISSED 02 0", "CALL {0}-03 08:00:00 OUT 03 0",
                     "SMS {0}-04 08:00:00 IN 04 1", "DATA {0}-05 08:00:00 GPRS 10 10 0");
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                main.openFrmCallLog();
                TalleNorSubForm log = main.ActiveSubForm;
                // The call log is opened before the preferences, so the second confirm leads back
                // to that same form.
                Find<CheckBox>(Prefs(main, 3))[0].Checked = true;
                Menu(main, 0);
                Assert.True(Registry.CC_2_0_RegGetValue("HideZeroSecondCalls", false));
                Menu(main, 0);   // back to the call log
                Assert.Same(log, main.ActiveSubForm);
                // Only the SMS and the 60 s call remain, newest first; the missed call, the 0 s
                // outgoing call and the data record whose last field is 0 are hidden.
                Assert.Equal("04, 01", CallLogTests.Shown("NUMBER"));
            });
        }

        [Fact]
        public void TheAlertsAreStored()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                TalleNorSubForm form = Prefs(main, 4);
                Find<CheckBox>(form).ForEach(box => box.Checked = true);
                Find<TalleNorMultilineCheckBox>(form)[0].Checked = true;
                TalleNorTextBox[] texts = Find<TalleNorTextBox>(form).ToArray();
                // As the assertions read them back, the three boxes feed AlertMonthlyEstimated,
                // AlertMonthlyBill and AlertMinutes; 25.5 shows that decimals are kept.
                texts[0].Text = "25.5";
                texts[1].Text = "40";
                texts[2].Text = "30";
                Menu(main, 0);
                Assert.Equal(15, Registry.CC_2_0_RegGetValue("AlertsActive", 0));
                Assert.Equal(30, Registry.CC_2_0_RegGetValue("AlertMinutes", 0));
                Assert.Equal(40f, Registry.CC_2_0_RegGetValue("AlertMonthlyBill", 0f));
                Assert.Equal(25.5f, Registry.CC_2_0_RegGetValue("AlertMonthlyEstimated", 0f));
            });
        }
    }
}
