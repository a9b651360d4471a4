/*
 * Drives the rate plan section of FrmTalleNorMain on the UI thread. The Rate plan screen's click
 * labels open the sub-screens, grid rows are tapped by the value in a column, and menu items are
 * clicked by index path. The first items under Menu add on list screens and delete on edit
 * screens, and Done saves and steps back one screen. After the UI pass, Restart and tables built
 * for the current profile and location check what was kept. Answer replies to message boxes raised
 * during a step by means of a WinForms timer.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // The rate plan section as FrmTalleNorMain joins it: the Rate plan screen, profiles, locations and networks,
    // outgoing and incoming destinations with their tariffs, fees and numbers.
    public class RatePlanTests : MainWindow
    {
        // the program started, Rate plan pressed, then its click label (0 Manage profiles, 1 locations, 2 Outgoing, 3 Incoming, 5 Home zone)
        static FrmTalleNorMain RatePlan(int label)
        {
            FrmTalleNorMain main = Start();
            main.openFrmRatePlan();
            Open(main, label);
            return main;
        }

        static void Open(FrmTalleNorMain main, int label)
        {
            // Clicks the label at that index among those Find returns for the active sub-form. The
            // indexes match the screen types listed in the first fact.
            Find<TalleNorClickLabel>(main.ActiveSubForm)[label].doClick();
        }

        // the menu bar item at the path (0 Done, 1 Menu and its items)
        static void Menu(FrmTalleNorMain main, params int[] path)
        {
            // path[0] picks the top item, so at least one index is needed; the remaining indexes
            // walk down the submenus.
            Menu item = main.Menu.MenuItems[path[0]];
            foreach (int i in path.Skip(1))
                item = item.MenuItems[i];
            ((MenuItem)item).PerformClick();
        }

        static DataView Rows(FrmTalleNorMain main)
        {
            // Reads the view of the first grid's table, so its order follows the view's sort,
            // which a header click changes.
            return Find<TalleNorDataGrid>(main.ActiveSubForm)[0].CurrentDataTable.DefaultView;
        }

        // taps the grid row with the value in the column
        static void Tap(FrmTalleNorMain main, string column, object value)
        {
            TalleNorDataGrid grid = Find<TalleNorDataGrid>(main.ActiveSubForm)[0];
            // Selects the first view row whose column Equals the value. Equals compares the boxed
            // type too, so the value must have the column's type, such as (ushort)1 for MNC or
            // true for ISPATTERN. First throws when no row matches, and Enter then opens the
            // chosen row's screen.
            grid.SelectedRow = Enumerable.Range(0, Rows(main).Count).First(i => Rows(main)[i][column].Equals(value));
            grid.send_OnKeyDown(new KeyEventArgs(Keys.Enter));
        }

        static string[] Column(DataView rows, string column)
        {
            // Patterns get a trailing "*", so a pattern and an exact number of the same digits can
            // be told apart, for example "0043*".
            return rows.Cast<DataRowView>().Select(r => r[column] + (column == "PATTERN" && (bool)r["ISPATTERN"] ? "*" : "")).ToArray();
        }

        // the active form's control of that name
        static T Field<T>(FrmTalleNorMain main, string name)
        {
            BindingFlags hidden = BindingFlags.NonPublic | BindingFlags.Instance;
            Type type = main.ActiveSubForm.GetType();
            // Climbs the base types until a private instance field of that name turns up, since
            // GetField on a derived type does not return private fields declared in its bases. A
            // name found nowhere runs past object to a null type and throws.
            while (type.GetField(name, hidden) == null)
                type = type.BaseType;
            return (T)type.GetField(name, hidden).GetValue(main.ActiveSubForm);
        }

        static void Enter(FrmTalleNorMain main, string box, string text)
        {
            Field<TalleNorTextBox>(main, box).Text = text;
        }

        static DataView Destinations()
        {
            // Builds an outgoing destination table for the current profile and location and passes
            // it through Read. Destination takes the first row of the given name from it, or null
            // when none has that name.
            return Read(new TalleNorDestinationDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, LogDirectionType.directionOut)).DefaultView;
        }

        static DataRowView Destination(string name)
        {
            return Destinations().Cast<DataRowView>().FirstOrDefault(r => (string)r["NAME"] == name);
        }

        // runs the step, answering the message box it shows with the button; returns the box's title
        static string Answer(string button, Action step)
        {
            string title = null;
            // The tick runs on the UI thread while the step waits in the message box's modal loop.
            // It records the title of each modal form and clicks that form's button with the given
            // text. ToArray takes a snapshot because the click closes a form, and the title stays
            // null if no modal form opens.
            Timer timer = new Timer();
            timer.Interval = 50;
            timer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    // Stopping first keeps later ticks from answering again.
                    timer.Stop();
                    title = box.Text;
                    Find<Button>(box).First(b => b.Text == button).PerformClick();
                }
            };
            timer.Start();
            step();
            timer.Dispose();
            return title;
        }

        [Fact]
        public void TheRatePlanScreenOpensItsTenScreensAndMovesWithTheUpDownKeys()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                main.openFrmRatePlan();
                foreach (Keys key in new[] { Keys.Down, Keys.Down, Keys.Up, Keys.Up })
                    main.ActiveSubForm.send_OnKeyDown(new KeyEventArgs(key));
                Assert.True(Find<TalleNorClickLabel>(main.ActiveSubForm)[9].Focused);

                // Label i opens screens[i], and Done from each returns to the Rate plan screen.
                // The final Done closes that screen too, leaving no active sub-form.
                Type[] screens = { typeof(FrmTalleNorManageProfiles), typeof(FrmTalleNorManageLocations), typeof(FrmTalleNorOutgoingCalls),
                    typeof(FrmTalleNorIncomingCalls), typeof(FrmTalleNorDataConnections), typeof(FrmTalleNorHomeZone), typeof(FrmTalleNorPeakTimes),
                    typeof(FrmTalleNorHolidays), typeof(FrmTalleNorIncludedMinutes), typeof(FrmTalleNorBillingPreferences) };
                for (int i = 0; i < screens.Length; i++)
                {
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
                FrmTalleNorMain main = RatePlan(0);
                // In the profiles list, the first item under Menu adds a profile, the second
                // duplicates the selected one with " (copy)" after its name, and the third makes
                // the selected one current and returns to the Rate plan screen.
                Menu(main, 1, 0);
                Enter(main, "tboProfile", "Travel");
                Enter(main, "tboManual", "262079999999999");
                Menu(main, 0);
                Menu(main, 1, 1);
                Assert.Equal("Travel (copy)", Field<TalleNorTextBox>(main, "tboProfile").Text);
                Enter(main, "tboManual", "262078888888888");
                Menu(main, 0);
                Assert.Equal(new[] { "Default Profile", "Travel", "Travel (copy)" }, Column(Rows(main), "NAME"));
                Control header = Find<TalleNorDatagridColHeader>(main.ActiveSubForm)[0];
                // OnClick is protected, so it is invoked by reflection. Clicking the name header
                // turns the list to descending order.
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(header, new object[] { EventArgs.Empty });
                Assert.Equal(new[] { "Travel (copy)", "Travel", "Default Profile" }, Column(Rows(main), "NAME"));

                // In the descending list, row 1 is Travel.
                Find<TalleNorDataGrid>(main.ActiveSubForm)[0].SelectedRow = 1;
                Menu(main, 1, 2);
                Assert.IsType<FrmTalleNorRatePlan>(main.ActiveSubForm);
                Assert.Equal("Travel", AppSettings.CurrentProfileName);

                // deleting the current profile makes another one current
                Open(main, 0);
                // Tap opens Travel's edit screen, where the first item under Menu deletes the
                // profile and returns to the list.
                Tap(main, "NAME", "Travel");
                Menu(main, 1, 0);
                Assert.Equal(2, Rows(main).Count);
                Assert.NotEqual(0u, AppSettings.CurrentProfileID);
                Assert.NotEqual("Travel", AppSettings.CurrentProfileName);
            });
            Restart();
            // Stored after the restart are the default profile and the copy with its own IMSI, in
            // that order.
            Assert.Equal(new[] { "262011234567890 Default Profile", "262078888888888 Travel (copy)" },
                DbConn.CurrentProfilesDT.Rows.Cast<DataRow>().Select(r => r["IMSI"] + " " + r["NAME"]));
        }

        [Fact]
        public void ManageLocationsAddsDuplicatesSwitchesEditsAndDeletesLocationsWithTheirNetworks()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(1);
                Menu(main, 1, 0);
                Enter(main, "tboLocation", "Austria");
                // Clearing the flag after naming means the later check covers the home box, the
                // network changes and the save.
                AppSettings.CurrentProfileDirtyFlag = false;
                Field<CheckBox>(main, "chkbxLocationIsHome").Checked = true;
                foreach (string[] network in new[] { new[] { "232", "1", "A1" }, new[] { "232", "3", "Drei" } })
                {
                    // On a location screen, the first item under Menu adds a network, with MCC and
                    // MNC typed by hand.
                    Menu(main, 1, 0);
                    Enter(main, "tboManualMCC", network[0]);
                    Enter(main, "tboManualMNC", network[1]);
                    Enter(main, "tboNetwork", network[2]);
                    Menu(main, 0);
                }
                Tap(main, "NAME", "Drei");
                // Tapping Drei opens its network screen, where the first item under Menu deletes
                // it.
                Menu(main, 1, 0);
                Assert.Equal(new[] { "A1" }, Column(Rows(main), "NAME"));
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);

                // As for profiles, the second item duplicates the selected location and the third
                // makes the selected one current.
                Menu(main, 1, 1);
                Assert.Equal("Austria (copy)", Field<TalleNorTextBox>(main, "tboLocation").Text);
                Menu(main, 0);
                Assert.Equal(new[] { "Austria", "Austria (copy)", "Invariant Country" }, Column(Rows(main), "NAME"));
                Menu(main, 1, 2);
                Assert.Equal("Austria (copy)", AppSettings.CurrentLocatioName);

                Open(main, 1);
                Tap(main, "NAME", "Austria (copy)");
                // On the location screen, the second item under Menu deletes the location, here
                // the current one.
                Menu(main, 1, 1);
                Assert.Equal(new[] { "Austria", "Invariant Country" }, Column(Rows(main), "NAME"));
            });
            Restart();
            DataRow austria = DbConn.CurrentLocationsDT.Select("NAME = 'Austria'")[0];
            Assert.Equal(2, DbConn.CurrentLocationsDT.Rows.Count);
            Assert.True((bool)austria["ISHOME"]);
            // Only A1 is stored under Austria, because Drei was deleted before the save.
            Assert.Equal(new[] { "232 1 A1" }, Read(new TalleNorLocationNetworkDT(AppSettings.CurrentProfileID, (uint)austria["ID"]))
                .Rows.Cast<DataRow>().Select(r => r["MCC"] + " " + r["MNC"] + " " + r["NAME"]));
        }

        [Fact]
        public void TheLocationsScrolledDownShowTheFirstAgainWhenADeleteLetsAllFit()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(1);
                TalleNorDataGrid grid = Find<TalleNorDataGrid>(main.ActiveSubForm)[0];
                VScrollBar bar = Find<VScrollBar>(grid).Single();
                // Locations are added until the grid's scroll bar becomes enabled, i.e. until the
                // rows no longer fit.
                for (int i = 0; !bar.Enabled; i++)
                {
                    Menu(main, 1, 0);
                    Enter(main, "tboLocation", "L" + i);
                    Menu(main, 0);
                }
                // Moves the selection to the last row, which scrolls the grid down, and then opens
                // that row.
                while (grid.SelectedRow < grid.RowCount - 1)
                    grid.send_OnKeyDown(new KeyEventArgs(Keys.Down));
                grid.send_OnKeyDown(new KeyEventArgs(Keys.Enter));
                // Deleting that location lets all rows fit again, so the bar returns to 0 and the
                // first row is shown.
                Menu(main, 1, 1);
                Assert.Equal(0, bar.Value);
            });
        }

        [Fact]
        public void ANetworkOfTheProfileIsNotAddedTwiceOkEditsItAgainCancelDiscardsIt()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(1);
                // Invariant Country already holds network 262 1, so entering it again raises the
                // "Network exists" box.
                Tap(main, "NAME", "Invariant Country");
                foreach (string button in new[] { "OK", "Cancel" })
                {
                    Menu(main, 1, 0);
                    TalleNorSubForm network = main.ActiveSubForm;
                    Enter(main, "tboManualMCC", "262");
                    Enter(main, "tboManualMNC", "1");
                    Assert.Equal("Network exists", Answer(button, delegate { Menu(main, 0); }));
                    // OK keeps the same network screen open to change the entry, and an MNC of 2
                    // is then saved. Cancel discards the new network.
                    if (button == "OK")
                    {
                        Assert.Same(network, main.ActiveSubForm);
                        Enter(main, "tboManualMNC", "2");
                        Menu(main, 0);
                    }
                }
                Tap(main, "MNC", (ushort)1);    // Cancel leaves a stored network as it was
                // MNC 2 is now taken by the network saved in the loop, so the box comes up again.
                Enter(main, "tboManualMNC", "2");
                Answer("Cancel", delegate { Menu(main, 0); });
                Assert.Equal(new[] { "262 1", "262 2" }, Rows(main).Cast<DataRowView>().Select(r => r["MCC"] + " " + r["MNC"]));
            });
            Restart();
            // After the restart, the location holds the two networks shown, with no duplicate
            // added.
            Assert.Equal(2, Read(new TalleNorLocationNetworkDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID)).Rows.Count);
        }

        [Fact]
        public void DestinationsGetTariffsOnTheNormalAndHomeZoneTabsFeesNumbersAndAreRenamedAndDeleted()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(5);
                // The home zone is turned on first, so that the tariff screen has a home zone tab.
                Field<CheckBox>(main, "chkbxHomeZone").Checked = true;
                Menu(main, 0);
                Open(main, 2);
                Assert.Equal(new[] { "All Outgoing", "International", "Landline", "Mobile", "Voicemail" }, Column(Rows(main), "NAME"));
                // On the outgoing list, the first item under Menu adds a destination. On the
                // destination screen it adds a number, and tboPattern makes it a pattern entry.
                Menu(main, 1, 0);
                Enter(main, "tboDestination", "Austria");
                Menu(main, 1, 0);
                Enter(main, "tboPattern", "0043");
                Menu(main, 0);
                Assert.Equal(new[] { "0043*" }, Column(Rows(main), "PATTERN"));
                Menu(main, 0);

                // a new destination goes on to its tariff: normal, then home zone
                Assert.IsType<FrmTalleNorOutgoingDestination>(main.ActiveSubForm);
                Enter(main, "tboPeak", "0.49");
                Enter(main, "tboIncrements1", "60");
                // Each tab keeps its own tariff. Page 2, the home zone, starts at 0.0000, while
                // page 1 still shows the typed 0.49, formatted to four places.
                Field<TalleNorTabControl>(main, "TabControl").showPage(2);
                Assert.Equal("0.0000", Field<TalleNorTextBox>(main, "tboPeak").Text);
                Enter(main, "tboPeak", "0.19");
                Field<TalleNorTabControl>(main, "TabControl").showPage(1);
                Assert.Equal("0.4900", Field<TalleNorTextBox>(main, "tboPeak").Text);
                Field<TalleNorClickLabel>(main, "clklblAdditionalFees").doClick();
                Field<CheckBox>(main, "chkbxFirstMinuteFree").Checked = true;
                Menu(main, 0);
                Menu(main, 0);

                DataRowView austria = Destination("Austria");
                // Stored in ten-thousandths: 0.49 as 4900 and 0.19 as 1900. The first increment of
                // 60 is stored as 600000.
                Assert.Equal(new object[] { 4900u, 600000u, 1900u, true }, new[] { "VOICEPEAK", "INCREMENTFIRST", "VOICEPEAK_HZ", "FIRSTMINUTEFREE" }.Select(c => austria[c]));

                // Tap opens Mobile's tariff, and the first item under Menu opens its destination
                // screen for the rename. The two Done presses save and return to the list.
                Tap(main, "NAME", "Mobile");
                Menu(main, 1, 0);
                Enter(main, "tboDestination", "Mobile phones");
                Menu(main, 0);
                Menu(main, 0);
                Tap(main, "NAME", "Austria");
                Menu(main, 1, 0);
                // On the destination screen, the second item deletes the destination along with
                // its number patterns and returns to the outgoing list.
                Menu(main, 1, 1);
                Assert.IsType<FrmTalleNorOutgoingCalls>(main.ActiveSubForm);
                Assert.Equal(new[] { "All Outgoing", "International", "Landline", "Mobile phones", "Voicemail" }, Column(Rows(main), "NAME"));
                Assert.Empty(Read(new TalleNorNumberPatternDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID, (uint)austria["ID"], LogDirectionType.directionOut)).Rows);
            });
            Restart();
            // Sorted with OrderBy, since the stored order is not what is checked.
            Assert.Equal(new[] { "All Outgoing", "International", "Landline", "Mobile phones", "Voicemail" }, Column(Destinations(), "NAME").OrderBy(n => n));
        }

        [Fact]
        public void ANumberAnotherDestinationHoldsMovesToTheDestinationChosenAsDoesOneGivenAnotherDestination()
        {
            // Reads the stored patterns of the named destination, found through its stored ID,
            // with "*" marking patterns.
            Func<string, string[]> numbers = name => Column(Read(new TalleNorNumberPatternDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID,
                (uint)Destination(name)["ID"], LogDirectionType.directionOut)).DefaultView, "PATTERN");
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(2);
                // The same exact number goes to Mobile and then to Landline, and each save sets
                // the flag. Adding it to Landline takes it off Mobile, as the next check shows.
                foreach (string name in new[] { "Mobile", "Landline" })
                {
                    Tap(main, "NAME", name);
                    Menu(main, 1, 0);
                    Menu(main, 1, 0);
                    Enter(main, "tboNumber", "06641234567");
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.True(AppSettings.CurrentProfileDirtyFlag);
                    Assert.Equal(new[] { "06641234567" }, Column(Rows(main), "PATTERN"));
                    Menu(main, 0);
                    Menu(main, 0);
                }
                Tap(main, "NAME", "Mobile");
                Menu(main, 1, 0);
                Assert.Empty(Rows(main));

                // the same digits as a pattern are another entry; one given another destination leaves this one
                Menu(main, 1, 0);
                Enter(main, "tboPattern", "06641234567");
                Menu(main, 0);
                Tap(main, "ISPATTERN", true);
                ComboBox destination = Field<ComboBox>(main, "cbobxDestination");
                // Choosing Voicemail in the combo and pressing Done moves the pattern there, which
                // leaves Mobile with no entries at all.
                destination.SelectedItem = destination.Items.Cast<TalleNorDestinationLI>().First(d => d.Name == "Voicemail");
                Menu(main, 0);
                Assert.Empty(Rows(main));
                Assert.Empty(numbers("Mobile"));
                Assert.Equal(new[] { "06641234567" }, numbers("Landline"));
                Assert.Equal(new[] { "06641234567*" }, numbers("Voicemail"));

                // Back to the list, then Voicemail's pattern is opened and deleted through the
                // first item under Menu.
                Menu(main, 0);
                Menu(main, 0);
                Tap(main, "NAME", "Voicemail");
                Menu(main, 1, 0);
                Tap(main, "ISPATTERN", true);
                Menu(main, 1, 0);
                Assert.Empty(Rows(main));
            });
            Assert.Empty(numbers("Voicemail"));
        }

        [Fact]
        public void TariffDefaultAndAllCallsFreeChangesSetTheDirtyFlagStoringTheSameValuesDoesNot()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = RatePlan(2);
                // 0.0000 matches the stored SMS price, so saving it leaves the flag clear. 0.19 is
                // a change and sets the flag.
                foreach (string sms in new[] { "0.0000", "0.19" })
                {
                    Tap(main, "NAME", "All Outgoing");
                    Enter(main, "tboSMS", sms);
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.Equal(sms != "0.0000", AppSettings.CurrentProfileDirtyFlag);
                }
                Tap(main, "NAME", "Landline");
                // Making Landline the default destination is a change, so Done sets the flag.
                Field<CheckBox>(main, "chkbxDefaultDest").Checked = true;
                AppSettings.CurrentProfileDirtyFlag = false;
                Menu(main, 0);
                Assert.True(AppSettings.CurrentProfileDirtyFlag);
                Menu(main, 0);

                // Saving the unchecked box leaves the flag clear, as it matches what is stored.
                // Checking it sets the flag.
                foreach (bool free in new[] { false, true })
                {
                    Open(main, 3);
                    Field<CheckBox>(main, "chkbxIncomingFree").Checked = free;
                    AppSettings.CurrentProfileDirtyFlag = false;
                    Menu(main, 0);
                    Assert.Equal(free, AppSettings.CurrentProfileDirtyFlag);
                }
            });
            Restart();
            Assert.Equal(1900u, Destination("All Outgoing")["SMS"]);
            // After the restart, only Landline is marked default, and the current location has
            // ALLCALLSFREE set.
            Assert.Equal(new[] { "Landline" }, Destinations().Cast<DataRowView>().Where(r => (bool)r["ISDEFAULT"]).Select(r => r["NAME"]));
            Assert.True((bool)DbConn.CurrentLocationsDT.Select("ID = " + AppSettings.CurrentLocationID)[0]["ALLCALLSFREE"]);
        }
    }
}
