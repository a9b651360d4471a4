/*
 * UI tests that drive the setup screens through the base class's Ui, Start and Find helpers, then
 * check the profiles, locations and settings the program stores afterwards. Download tests start a
 * local Python server process on a free loopback port and route the program's web requests to it
 * through the default proxy; a test that starts none still sets the proxy, so downloads fail.
 * MessageBoxes closes modal dialogs from a timer so that steps which show them can return.
 * DeviceEvent rewrites one line of the phone's file, sets the registry command the program
 * watches, and waits for the dialog it opens; Choose then answers that dialog or a wizard.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // Setup: the rate-plan download (tariff server stand-in) and its import, the profile and location wizards,
    // update, and the device events new SIM and new network.
    public class SetupTests : MainWindow
    {
        /// <summary>
        /// Set only when TariffServer starts a process; stays null for tests that call it with
        /// false or not at all, which is why Dispose checks it.
        /// </summary>
        Process m_Server;

        public override void Dispose()
        {
            base.Dispose();
            // The server process is ended after the base cleanup; a second TariffServer(true) call
            // in one test would replace this reference without ending the first process.
            if (m_Server != null)
                m_Server.Kill();
        }

        // the program's proxy: the tariff server stand-in on a free port (its own folder or the one given), or nothing
        void TariffServer(bool start, string folder = null)
        {
            // Port 0 lets the system choose a free port; the listener is stopped again at once so
            // the server, or nothing when start is false, can use it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The script path is resolved from AppSettings.FileLocation, four folders up.
            string script = Path.Combine(AppSettings.FileLocation, "../../../../stubs/tariffs/tariffs.py");
            if (start)
            {
                // A null folder formats as empty text. Standard error is redirected and read
                // asynchronously so the server's error output cannot fill the pipe and stall it.
                m_Server = Process.Start(new ProcessStartInfo("python3", string.Format("\"{0}\" {1} {2}", script, port, folder)) { UseShellExecute = false, RedirectStandardError = true });
                m_Server.BeginErrorReadLine();
                // Waits up to 100 tries of 50 ms, about 5 s, until a connection succeeds; break
                // skips the sleep in the increment, and a server that never answers only ends the
                // loop without failing.
                for (int i = 0; i < 100; i++, Thread.Sleep(50))
                    try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { }
            }
            // Every request the program makes through the default proxy goes to this local port,
            // whatever host it names.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
        }

        // closes the message boxes the step shows; returns how many
        static int MessageBoxes(Action step)
        {
            // The Windows Forms timer ticks on the UI thread while a modal box runs its own
            // message loop inside step, so it can close that box.
            int shown = 0;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 200;
                // ToArray copies the modal forms first, because closing a form changes
                // Application.OpenForms during the loop.
                timer.Tick += delegate { foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray()) { shown++; box.Close(); } };
                timer.Start();
                step();
            }
            return shown;
        }

        static void Select(ComboBox box, string name)
        {
            // A name not among the items gives IndexOf -1, which leaves nothing selected; Choose
            // relies on this when it is given empty text.
            box.SelectedIndex = box.Items.Cast<object>().Select(o => o.ToString()).ToList().IndexOf(name);
        }

        // Setup and one of its links: profile wizard, location wizard, download rate plan, update
        static TalleNorSubForm Setup(FrmTalleNorMain main, int link)
        {
            // The click labels are taken in the order Find returns them, so the link index depends
            // on the layout of the Setup form.
            main.openFrmSetup();
            Find<TalleNorClickLabel>(main.ActiveSubForm)[link].doClick();
            return main.ActiveSubForm;
        }

        // Download rate plan: country, carrier, tariff and data tariff of these names, then Download
        static TalleNorSubForm Download(FrmTalleNorMain main, params string[] names)
        {
            TalleNorSubForm download = Setup(main, 2);
            ComboBox[] boxes = Find<ComboBox>(download).ToArray();	// data tariff, tariff, carrier, country
            for (int i = 0; i < names.Length; i++)
                Select(boxes[3 - i], names[i]);
            Find<TalleNorButton>(download)[0].doClick();
            // Fails unless the download opened the downloaded-rate-plan form; callers then click
            // its button 1 to update the active profile or button 0 to create a new one.
            return Assert.IsType<FrmTalleNorNewRateplanDownloaded>(main.ActiveSubForm);
        }

        // in a wizard or a new SIM/network dialog: the existing item of that name, or else "new" (named so in a wizard); OK
        static void Choose(FrmTalleNorMain main, string existing, string created)
        {
            TalleNorSubForm form = main.ActiveSubForm;
            // Null selects the first radio button, the "new" choice, while empty text selects no
            // item at all.
            if (existing != null)
                Select(Find<ComboBox>(form)[0], existing);
            else
                Find<RadioButton>(form)[0].Checked = true;
            // Every text box gets the created name, even when it is null.
            Find<TalleNorTextBox>(form).ForEach(box => box.Text = created);
            // The first menu item confirms the form.
            main.Menu.MenuItems[0].PerformClick();
        }

        // the phone's file changed in that line, then (once the registry watcher has seen the value of now) AcdCommand
        // set: waits for the dialog it opens
        static void DeviceEvent(FrmTalleNorMain main, string line, int bit)
        {
            // The multiline pattern replaces the whole line that starts with the key before '=';
            // "IMSI=262020000000001" replaces the line beginning "IMSI=".
            File.WriteAllText(Device, Regex.Replace(File.ReadAllText(Device), "^" + line.Split('=')[0] + "=.*$", line, RegexOptions.Multiline));
            // Pumps messages for up to 60 rounds of 50 ms, about 3 s, until a subform opens; the
            // tests use bit 1 for a new SIM and 2 for a new network.
            for (int i = 0; i < 60 && main.ActiveSubForm == null; i++, Thread.Sleep(50))
            {
                Application.DoEvents();
                // The command is set on round 8, about 400 ms in, after the file change.
                if (i == 8)
                    Registry.CC_2_0_RegSetValue("AcdCommand", bit);
            }
        }

        static DataRow[] Profiles()
        {
            DbConn.CurrentProfilesDT = null;
            // Sorted by ID, so the tests' indexes 0 and 1 are the first and second profile
            // created.
            return DbConn.CurrentProfilesDT.Select("", "ID");
        }

        [Fact]
        public void ADownloadedRatePlanWithItsDataTariffUpdatesTheActiveProfile()
        {
            TariffServer(true);
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                Find<TalleNorButton>(Download(main, "Germany", "Telekom", "Call Plus", "Data S"))[1].doClick();

                // Single fails if updating the active profile created another one.
                DataRow profile = Profiles().Single();
                Assert.Equal("Telekom Call Plus", profile["NAME"]);
                Assert.Equal(AppSettings.SimCardIMSI, profile["IMSI"]);
                Assert.Equal(profile["ID"], AppSettings.ActiveProfileID);
                Assert.Equal(profile["ID"], AppSettings.CurrentProfileID);
                // Money is stored times 10^4, so 199500 is 19.95.
                Assert.Equal(199500u, AppSettings.CurrentProfileMonthlyFee);
                Assert.Equal("Germany", AppSettings.CurrentLocatioName);
                DbConn.readCurrentDataConnectionsDT();
                Assert.Equal(49500u, DbConn.CurrentDataConnectionsDT.Select("NAME = 'GPRS/UMTS'").Single()["MONTH"]);
            });
        }

        [Fact]
        public void ANewProfileOfARatePlanTakesTheSimFromTheOldOne()
        {
            TariffServer(true);
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                Find<TalleNorButton>(Download(main, "Austria", "A1", "Smart"))[0].doClick();

                DataRow[] profiles = Profiles();
                // The new profile is added after the Default Profile, and the SIM's IMSI moves to
                // it, leaving the old one empty.
                Assert.Equal(new object[] { "Default Profile", "A1 Smart" }, profiles.Select(p => p["NAME"]));
                Assert.Equal(new object[] { "", AppSettings.SimCardIMSI }, profiles.Select(p => p["IMSI"]));
                Assert.Equal(profiles[1]["ID"], AppSettings.CurrentProfileID);
                Assert.Equal(new object[] { 102400u }, Read(new TalleNorDataConnectionDT(AppSettings.CurrentProfileID, AppSettings.CurrentLocationID)).Rows.Cast<DataRow>().Select(r => r["INCREMENT"]));
            });
        }

        [Fact]
        public void WithoutTheServerTheListsShowTheErrorItemAndAnotherXmlVersionLeadsToUpdate()
        {
            TariffServer(false);
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                TalleNorSubForm download = null;
                // Without a server, opening the download form shows exactly one message box, and
                // the country list holds only the disabled error item.
                Assert.Equal(1, MessageBoxes(delegate { download = Setup(main, 2); }));
                ComboBox country = Find<ComboBox>(download)[3];
                Assert.Equal("No data received", country.Items.Cast<object>().Single().ToString());
                Assert.False(country.Enabled);
            });

            string folder = Path.Combine(Path.GetTempPath(), "cymelin-tariffs");
            Directory.CreateDirectory(folder);
            // A start list with a version the program does not accept leads, after one message
            // box, to the Update form.
            File.WriteAllText(Path.Combine(folder, "start.xml"), "<countries version=\"1.1\"><country id=\"de\" name=\"Germany\"/></countries>");
            TariffServer(true, folder);
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                Assert.Equal(1, MessageBoxes(delegate { Setup(main, 2); }));
                Assert.IsType<FrmTalleNorUpdate>(main.ActiveSubForm);
            });
        }

        [Fact]
        public void TheProfileWizardSwitchesToANewProfileOfItsNameOrToAnExistingOne()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                uint first = AppSettings.CurrentProfileID;
                Setup(main, 0);
                Choose(main, null, "Work");
                Assert.Equal("Work", AppSettings.CurrentProfileName);
                // The wizard changes the profile shown, not the active one.
                Assert.Equal(first, AppSettings.ActiveProfileID);

                Setup(main, 0);
                Choose(main, "Default Profile", null);
                Assert.Equal(first, AppSettings.CurrentProfileID);
                // Choosing an existing profile adds none, so only the two remain.
                Assert.Equal(2, Profiles().Length);
            });
        }

        [Fact]
        public void TheLocationWizardSwitchesToANewLocationWithTheUsualDestinationsOrToAnExistingOne()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                string home = AppSettings.CurrentLocatioName;
                Setup(main, 1);
                Choose(main, null, "Spain");
                Assert.Equal("Spain", AppSettings.CurrentLocatioName);
                Assert.False(AppSettings.CurrentLocationIsHome);
                main.Menu.MenuItems[0].PerformClick();
                DbConn.readCurrentOutgoingDestDT();
                // A new location gets five outgoing destinations.
                Assert.Equal(5, DbConn.CurrentOutgoingDestDT.RowCount);

                Setup(main, 1);
                Choose(main, home, null);
                Assert.True(AppSettings.CurrentLocationIsHome);
                main.Menu.MenuItems[0].PerformClick();
                Assert.StartsWith("Default Profile - " + home + "\n", Find<TalleNorStatusDisplay>(main)[0].Text);
            });
        }

        [Fact]
        public void UpdateShowsTheVersionAndOpensTheUpdatePage()
        {
            FrmTalleNorMain main = null;
            Ui(delegate
            {
                main = Start();
                FrmTalleNorUpdate update = Assert.IsType<FrmTalleNorUpdate>(Setup(main, 3));
                Assert.Contains(Find<AutoSizeLabel>(update), l => l.Text.EndsWith(" " + AppSettings.VersionString));
            });
            // Printed captures what the link click outputs; it runs outside Ui and uses the form
            // left open by the first step.
            string printed = Printed(delegate { Find<TalleNorInetLink>(main.ActiveSubForm)[0].doClick(); });
            Assert.Contains("IEXPLORE.EXE: open " + AppSettings.UpdateLink, printed);
        }

        [Fact]
        public void ANewSimGoesWithAnExistingProfileOrWithANewOneOfTheProfileWizard()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                uint first = AppSettings.CurrentProfileID;
                DeviceEvent(main, "IMSI=262020000000001", 1);
                // With nothing selected, OK closes the dialog and the SIM stays without a profile
                // (ID 0).
                Choose(main, "", null);     // no profile chosen: the SIM stays without one
                Assert.Null(main.ActiveSubForm);
                Assert.Equal(0u, AppSettings.ProfileIDwithIMSI("262020000000001"));
                // The same IMSI raises the dialog again because it was not assigned.
                DeviceEvent(main, "IMSI=262020000000001", 1);
                Assert.IsType<FrmTalleNorNewSimcardDetected>(main.ActiveSubForm);
                Choose(main, "Default Profile", null);
                Assert.Equal(first, AppSettings.ProfileIDwithIMSI("262020000000001"));
                Assert.Null(main.ActiveSubForm);

                DeviceEvent(main, "IMSI=262030000000002", 1);
                // With "new" checked and no name, OK leads on to the profile wizard.
                Choose(main, null, null);
                Assert.IsType<FrmTalleNorProfileSetupWizard>(main.ActiveSubForm);
                Choose(main, null, "Second SIM");
                Assert.Equal("Second SIM", AppSettings.CurrentProfileName);
                Assert.Equal(AppSettings.CurrentProfileID, AppSettings.ProfileIDwithIMSI("262030000000002"));
                Assert.Equal(AppSettings.CurrentProfileID, AppSettings.ActiveProfileID);
                // A value of 0 shows the program cleared the command after handling it.
                Assert.Equal(0, Registry.CC_2_0_RegGetValue("AcdCommand", -1));
                Assert.False(main.inEventNewSimcard);
            });
        }

        [Fact]
        public void ANewNetworkGoesToAnExistingLocationOrToANewOneOfTheLocationWizard()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                uint active = AppSettings.ActiveProfileID;
                uint home = AppSettings.CurrentLocationID;
                DeviceEvent(main, "NETWORK=208 01", 2);
                Choose(main, "", null);     // no location chosen: the network stays without one
                Assert.Null(main.ActiveSubForm);
                DeviceEvent(main, "NETWORK=208 01", 2);
                Assert.IsType<FrmTalleNorNewNetworkDetected>(main.ActiveSubForm);
                Choose(main, AppSettings.CurrentLocatioName, null);
                Assert.Equal(home, AppSettings.ActiveLocationID(active));

                // the profile shown is another one: the wizard works on the SIM's profile, then shows the other again
                long other = -1;
                // Showing another profile while the SIM's profile stays active checks which
                // profile the wizard changes.
                DbConn.CreateNewProfile(ref other, "Other", false);
                AppSettings.SwitchToProfile((uint)other);
                DeviceEvent(main, "NETWORK=214 01", 2);
                Choose(main, null, null);
                Assert.IsType<FrmTalleNorLocationSetupWizard>(main.ActiveSubForm);
                Choose(main, null, "Spain");
                Assert.Equal((uint)other, AppSettings.CurrentProfileID);
                // The new location is stored under the SIM's active profile, while the profile
                // shown is again the other one.
                Assert.Equal("Spain", Read(new TalleNorLocationDT(active)).Select("ID = " + AppSettings.ActiveLocationID(active)).Single()["NAME"]);
                Assert.Equal(0, Registry.CC_2_0_RegGetValue("AcdCommand", -1));
            });
        }
    }
}
