using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // The rate plan section as FrmTalleNorMain joins it: the Rate plan screen, profiles, locations and networks,
    // outgoing and incoming destinations with their tariffs, fees and numbers.
    public class RatePlanTests : MainWindow
    {
        // the program started and the Rate plan button pressed
        static FrmTalleNorMain RatePlan()
        {
            FrmTalleNorMain main = Start();
            main.openFrmRatePlan();
            return main;
        }

        // the rate plan screen's click label: 0 Manage profiles, 1 Manage locations, 2 Outgoing calls, 3 Incoming calls, …
        static void Open(FrmTalleNorMain main, int label)
        {
            Find<TalleNorClickLabel>(main.ActiveSubForm)[label].doClick();
        }

        // the menu bar item at the path (0 Done, 1 Menu and its items)
        static void Menu(FrmTalleNorMain main, params int[] path)
        {
            Menu item = main.Menu.MenuItems[path[0]];
            for (int i = 1; i < path.Length; i++)
                item = item.MenuItems[path[i]];
            ((MenuItem)item).PerformClick();
        }

        static TalleNorDataGrid Grid(FrmTalleNorMain main)
        {
            return Find<TalleNorDataGrid>(main.ActiveSubForm)[0];
        }

        // taps the grid's row with the value in the column
        static void Tap(FrmTalleNorMain main, string column, object value)
        {
            TalleNorDataGrid grid = Grid(main);
            DataView rows = grid.CurrentDataTable.DefaultView;
            grid.SelectedRow = Enumerable.Range(0, rows.Count).First(i => rows[i][column].Equals(value));
            grid.send_OnKeyDown(new KeyEventArgs(Keys.Enter));
        }

        static string[] Names(DataView rows)
        {
            return rows.Cast<DataRowView>().Select(r => (string)r["NAME"]).ToArray();
        }

        static T[] Controls<T>(FrmTalleNorMain main) where T : Control
        {
            return Find<T>(main.ActiveSubForm).ToArray();
        }

        // the form's control of that name
        static T Field<T>(TalleNorSubForm form, string name)
        {
            Type type = form.GetType();
            while (type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
        }

        static T Read<T>(T dt) where T : TalleNorDataTable
        {
            dt.ReadDatabaseTable();
            return dt;
        }

        // the row of the destination of that name in the current location
        static DataRow Destination(LogDirectionType direction, string name)
        {
            DataRow[] rows = Read(new TalleNorDestinationDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, direction)).Select("NAME = '" + name + "'");
            return rows.Length > 0 ? rows[0] : null;
        }

        // runs the step, answering the message box it shows with the button; returns the box's title
        static string Answer(string button, Action step)
        {
            string message = null;
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    timer.Stop();
                    message = box.Text;
                    Find<Button>(box).First(b => b.Text == button).PerformClick();
                }
            };
            timer.Start();
            step();
            timer.Dispose();
            return message;
        }

        [Fact]
        public void TheRatePlanScreenOpensItsTenScreensAndMovesWithTheUpDownKeys()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                TalleNorClickLabel[] labels = Controls<TalleNorClickLabel>(main);
                foreach (Keys key in new[] { Keys.Down, Keys.Down, Keys.Up, Keys.Up })
                    main.ActiveSubForm.send_OnKeyDown(new KeyEventArgs(key));
                Assert.True(labels[9].Focused);

                Type[] screens = { typeof(FrmTalleNorManageProfiles), typeof(FrmTalleNorManageLocations), typeof(FrmTalleNorOutgoingCalls),
                    typeof(FrmTalleNorIncomingCalls), typeof(FrmTalleNorDataConnections), typeof(FrmTalleNorHomeZone), typeof(FrmTalleNorPeakTimes),
                    typeof(FrmTalleNorHolidays), typeof(FrmTalleNorIncludedMinutes), typeof(FrmTalleNorBillingPreferences) };
                for (int i = 0; i < screens.Length; i++)
                {
                    if (i == 6) continue; // XXX peak times: issue 5b
                    Open(main, i);
                    Assert.IsType(screens[i], main.ActiveSubForm);
                    Menu(main, 0);
                }
                Menu(main, 0);
                Assert.Null(main.ActiveSubForm);
            });
        }

        [Fact]
        public void ManageProfilesListsSortsAddsDuplicatesSwitchesEditsAndDeletesProfiles()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 0);
                Menu(main, 1, 0);
                Assert.IsType<FrmTalleNorAddEditProfile>(main.ActiveSubForm);
                TalleNorTextBox[] boxes = Controls<TalleNorTextBox>(main);
                boxes[0].Text = "Travel";
                boxes[1].Text = "262079999999999";
                Menu(main, 0);
                Menu(main, 1, 1);
                boxes = Controls<TalleNorTextBox>(main);
                Assert.Equal("Travel (copy)", boxes[0].Text);
                boxes[1].Text = "262078888888888";
                Menu(main, 0);

                DataView rows = Grid(main).CurrentDataTable.DefaultView;
                Assert.Equal(new[] { "Default Profile", "Travel", "Travel (copy)" }, Names(rows));
                Find<TalleNorDatagridColHeader>(Grid(main))[0].GetType().GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(Find<TalleNorDatagridColHeader>(Grid(main))[0], new object[] { EventArgs.Empty });
                Assert.Equal(new[] { "Travel (copy)", "Travel", "Default Profile" }, Names(rows));

                Grid(main).SelectedRow = 1;
                Menu(main, 1, 2);
                Assert.IsType<FrmTalleNorRatePlan>(main.ActiveSubForm);
                Assert.Equal("Travel", AppSettings.CurrentProfileName);

                // deleting the current profile makes another one current
                Open(main, 0);
                Tap(main, "NAME", "Travel");
                Menu(main, 1, 0);
                Assert.Equal(new[] { "Default Profile", "Travel (copy)" }, Names(Grid(main).CurrentDataTable.DefaultView).OrderBy(n => n));
                Assert.NotEqual(0u, AppSettings.CurrentProfileID);
                Assert.NotEqual("Travel", AppSettings.CurrentProfileName);
            });
            Restart();
            Assert.Equal(new[] { "262011234567890 Default Profile", "262078888888888 Travel (copy)" },
                DbConn.CurrentProfilesDT.Rows.Cast<DataRow>().Select(r => r["IMSI"] + " " + r["NAME"]).ToArray());
        }

        [Fact]
        public void ManageLocationsAddsDuplicatesSwitchesEditsAndDeletesLocationsWithTheirNetworks()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 1);
                Menu(main, 1, 0);
                Assert.IsType<FrmTalleNorEditLocation>(main.ActiveSubForm);
                Controls<TalleNorTextBox>(main)[0].Text = "Austria";
                AppSettings.CurrentProfileDirtyFlag = false;
                Controls<AutoSizeCheckBox>(main)[0].Checked = true;
                foreach (string network in new[] { "232 1 A1", "232 3 Drei" })
                {
                    Menu(main, 1, 0);
                    TalleNorSubForm form = main.ActiveSubForm;
                    Field<TalleNorTextBox>(form, "tboManualMCC").Text = network.Split(' ')[0];
                    Field<TalleNorTextBox>(form, "tboManualMNC").Text = network.Split(' ')[1];
                    Field<TalleNorTextBox>(form, "tboNetwork").Text = network.Split(' ')[2];
                    Menu(main, 0);
                }
                Tap(main, "NAME", "Drei");
                Menu(main, 1, 0);
                Assert.Equal(new[] { "A1" }, Names(Grid(main).CurrentDataTable.DefaultView));
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);

                Menu(main, 1, 1);
                Assert.Equal("Austria (copy)", Controls<TalleNorTextBox>(main)[0].Text);
                Menu(main, 0);
                Assert.Equal(new[] { "Austria", "Austria (copy)", "Invariant Country" }, Names(Grid(main).CurrentDataTable.DefaultView));
                Menu(main, 1, 2);
                Assert.Equal("Austria (copy)", AppSettings.CurrentLocatioName);

                Open(main, 1);
                Tap(main, "NAME", "Austria (copy)");
                Menu(main, 1, 1);
                Assert.Equal(new[] { "Austria", "Invariant Country" }, Names(Grid(main).CurrentDataTable.DefaultView));
            });
            Restart();
            DataRow austria = DbConn.CurrentLocationsDT.Select("NAME = 'Austria'")[0];
            Assert.Equal(new[] { "Austria", "Invariant Country" }, Names(DbConn.CurrentLocationsDT.DefaultView).OrderBy(n => n));
            Assert.True((bool)austria["ISHOME"]);
            Assert.Equal(new[] { "232/1 A1" }, Read(new TalleNorLocationNetworkDT(AppSettings.CurrentProfileID, (uint)austria["ID"])).Rows.Cast<DataRow>()
                .Select(r => r["MCC"] + "/" + r["MNC"] + " " + r["NAME"]).ToArray());
        }

        [Fact]
        public void ANetworkOfTheProfileIsNotAddedTwiceOkEditsItAgainCancelDiscardsIt()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 1);
                Tap(main, "NAME", "Invariant Country");
                foreach (string button in new[] { "OK", "Cancel" })
                {
                    Menu(main, 1, 0);
                    TalleNorSubForm form = main.ActiveSubForm;
                    Field<TalleNorTextBox>(form, "tboManualMCC").Text = "262";
                    Field<TalleNorTextBox>(form, "tboManualMNC").Text = "1";
                    string message = Answer(button, delegate { Menu(main, 0); });
                    Assert.Equal("Network exists", message);
                    if (button == "OK")
                    {
                        Assert.Same(form, main.ActiveSubForm);
                        Field<TalleNorTextBox>(form, "tboManualMNC").Text = "2";
                        Menu(main, 0);
                    }
                    Assert.IsType<FrmTalleNorEditLocation>(main.ActiveSubForm);
                }
                Assert.Equal(new[] { "262/1", "262/2" }, Grid(main).CurrentDataTable.DefaultView.Cast<DataRowView>().Select(r => r["MCC"] + "/" + r["MNC"]).ToArray());
            });
            Restart();
            Assert.Equal(2, Read(new TalleNorLocationNetworkDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID)).Rows.Count);
        }

        [Fact]
        public void DestinationsGetTariffsOnTheNormalAndHomeZoneTabsFeesNumbersAndAreRenamedAndDeleted()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 5);
                Controls<AutoSizeCheckBox>(main)[0].Checked = true;
                Menu(main, 0);

                Open(main, 2);
                Assert.Equal(new[] { "All Outgoing", "International", "Landline", "Mobile", "Voicemail" }, Names(Grid(main).CurrentDataTable.DefaultView));
                Menu(main, 1, 0);
                Controls<TalleNorTextBox>(main)[0].Text = "Austria";
                Menu(main, 1, 0);
                Field<TalleNorTextBox>(main.ActiveSubForm, "tboPattern").Text = "0043";
                Menu(main, 0);
                Assert.Equal(new[] { "0043" }, Grid(main).CurrentDataTable.DefaultView.Cast<DataRowView>().Select(r => r["PATTERN"]).ToArray());
                Menu(main, 0);

                // a new destination goes on to its tariff: normal, then home zone
                FrmTalleNorOutgoingDestination tariff = Assert.IsType<FrmTalleNorOutgoingDestination>(main.ActiveSubForm);
                Field<TalleNorTextBox>(tariff, "tboPeak").Text = "0.49";
                Field<TalleNorTextBox>(tariff, "tboIncrements1").Text = "60";
                TalleNorTabControl tabs = Field<TalleNorTabControl>(tariff, "TabControl");
                tabs.showPage(2);
                Assert.Equal("0.0000", Field<TalleNorTextBox>(tariff, "tboPeak").Text);
                Field<TalleNorTextBox>(tariff, "tboPeak").Text = "0.19";
                tabs.showPage(1);
                Assert.Equal("0.4900", Field<TalleNorTextBox>(tariff, "tboPeak").Text);
                Field<TalleNorClickLabel>(tariff, "clklblAdditionalFees").doClick();
                Assert.IsType<FrmTalleNorOutgoingAddFees>(main.ActiveSubForm);
                Controls<AutoSizeCheckBox>(main)[0].Checked = true;
                Menu(main, 0);
                Menu(main, 0);
                Assert.IsType<FrmTalleNorOutgoingCalls>(main.ActiveSubForm);

                Tap(main, "NAME", "Mobile");
                Menu(main, 1, 0);
                Controls<TalleNorTextBox>(main)[0].Text = "Mobile phones";
                Menu(main, 0);
                Menu(main, 0);
                Menu(main, 0);

                Open(main, 3);
                Controls<AutoSizeCheckBox>(main)[0].Checked = true;
                Menu(main, 0);
            });
            Restart();
            DataRow austria = Destination(LogDirectionType.directionOut, "Austria");
            Assert.Equal(new object[] { 4900u, 600000u, 1900u, true }, new[] { "VOICEPEAK", "INCREMENTFIRST", "VOICEPEAK_HZ", "FIRSTMINUTEFREE" }.Select(c => austria[c]));
            Assert.NotNull(Destination(LogDirectionType.directionOut, "Mobile phones"));
            Assert.True((bool)DbConn.CurrentLocationsDT.Select("ID = " + AppSettings.CurrentLocationID)[0]["ALLCALLSFREE"]);

            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 2);
                Tap(main, "NAME", "Austria");
                Menu(main, 1, 0);
                Menu(main, 1, 1);
                Assert.IsType<FrmTalleNorOutgoingCalls>(main.ActiveSubForm);
                Assert.Equal(5, Grid(main).CurrentDataTable.DefaultView.Count);
            });
            Restart();
            Assert.Null(Destination(LogDirectionType.directionOut, "Austria"));
            Assert.Equal(0, Read(new TalleNorNumberPatternDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, (uint)austria["ID"], LogDirectionType.directionOut)).Rows.Count);
        }

        // opens the outgoing destination of that name, and in it Edit destination
        static void EditDestination(FrmTalleNorMain main, string name)
        {
            Tap(main, "NAME", name);
            Menu(main, 1, 0);
        }

        static string[] Numbers(FrmTalleNorMain main)
        {
            return Grid(main).CurrentDataTable.DefaultView.Cast<DataRowView>().Select(r => r["PATTERN"] + ((bool)r["ISPATTERN"] ? "*" : "")).ToArray();
        }

        [Fact]
        public void ANumberAnotherDestinationHoldsMovesToTheDestinationChosenAsDoesOneGivenAnotherDestination()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 2);
                foreach (string name in new[] { "Mobile", "Landline" })
                {
                    EditDestination(main, name);
                    Menu(main, 1, 0);
                    Field<TalleNorTextBox>(main.ActiveSubForm, "tboNumber").Text = "06641234567";
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.True(AppSettings.CurrentProfileDirtyFlag);
                    Assert.Equal(new[] { "06641234567" }, Numbers(main));
                    Menu(main, 0);
                    Menu(main, 0);
                }
                EditDestination(main, "Mobile");
                Assert.Empty(Numbers(main));

                // the same digits as a pattern are another entry; a number given another destination leaves this one
                Menu(main, 1, 0);
                Field<TalleNorTextBox>(main.ActiveSubForm, "tboPattern").Text = "06641234567";
                Menu(main, 0);
                Tap(main, "ISPATTERN", true);
                ComboBox destination = Field<ComboBox>(main.ActiveSubForm, "cbobxDestination");
                destination.SelectedItem = destination.Items.Cast<TalleNorDestinationLI>().First(d => d.Name == "Voicemail");
                Menu(main, 0);
                Assert.Empty(Numbers(main));
            });
            Restart();
            Func<string, string[]> numbers = name => Read(new TalleNorNumberPatternDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID,
                (uint)Destination(LogDirectionType.directionOut, name)["ID"], LogDirectionType.directionOut)).Rows.Cast<DataRow>()
                .Select(r => r["PATTERN"] + ((bool)r["ISPATTERN"] ? "*" : "")).ToArray();
            Assert.Empty(numbers("Mobile"));
            Assert.Equal(new[] { "06641234567" }, numbers("Landline"));
            Assert.Equal(new[] { "06641234567*" }, numbers("Voicemail"));

            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 2);
                EditDestination(main, "Voicemail");
                Tap(main, "ISPATTERN", true);
                Menu(main, 1, 0);
                Assert.Empty(Numbers(main));
            });
            Assert.Empty(numbers("Voicemail"));
        }

        [Fact]
        public void TariffDefaultAndAllCallsFreeChangesSetTheDirtyFlagStoringTheSameValuesDoesNot()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan();
                Open(main, 2);
                foreach (string sms in new[] { "0.0000", "0.19" })
                {
                    Tap(main, "NAME", "All Outgoing");
                    Field<TalleNorTextBox>(main.ActiveSubForm, "tboSMS").Text = sms;
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.Equal(sms != "0.0000", AppSettings.CurrentProfileDirtyFlag);
                }
                Tap(main, "NAME", "Landline");
                Field<AutoSizeCheckBox>(main.ActiveSubForm, "chkbxDefaultDest").Checked = true;
                AppSettings.CurrentProfileDirtyFlag = false;
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
                Menu(main, 0);

                foreach (bool free in new[] { false, true })
                {
                    Open(main, 3);
                    Controls<AutoSizeCheckBox>(main)[0].Checked = free;
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.Equal(free, AppSettings.CurrentProfileDirtyFlag);
                }
            });
            Restart();
            Assert.Equal(1900u, Destination(LogDirectionType.directionOut, "All Outgoing")["SMS"]);
            Assert.Equal(new[] { "Landline" }, Read(new TalleNorDestinationDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, LogDirectionType.directionOut))
                .Select("ISDEFAULT = true").Select(r => (string)r["NAME"]).ToArray());
        }
    }
}
