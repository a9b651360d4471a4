/*
 * Tests the main window and the screens reachable from every screen by driving the real forms on
 * the single UI thread that the base class provides. Each test opens a fresh window with Start,
 * finds controls by type and position, and clicks them as a user would. Results are checked
 * through the active sub form, the settings, or the lines that started programs print, as captured
 * by Printed. One test instead runs the program as a separate process in a copied folder and reads
 * the registry file it writes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace tallenor.Tests
{
    // The start, the main screen and what is reached from every screen: quick menu, help, about, welcome, ads, share.
    public class MainWindowTests : MainWindow
    {
        // the main screen's buttons: arrow left, arrow right, then the six sections
        static TalleNorGraphicButton[] Buttons(FrmTalleNorMain main)
        {
            // The buttons sit in the window's first panel, and their order of addition gives
            // indexes 0 and 1 for the arrows and 2 to 7 for the sections.
            return Find<TalleNorGraphicButton>(Find<TalleNorPanel>(main)[0]).ToArray();
        }

        // the quick menu of the active sub form: Home, Call log, My bill, Rate plan, Prefs, Setup, Share, Help
        static TalleNorClickLabel[] QuickMenu(FrmTalleNorMain main)
        {
            // Clicking the sub form's btnO opens the quick menu, whose labels are then collected
            // in order.
            main.ActiveSubForm.btnO.doClick();
            TalleNorQuickMenu menu = Find<TalleNorQuickMenu>(main)[0];
            Assert.True(menu.Visible);
            return Find<TalleNorClickLabel>(menu).ToArray();
        }

        [Fact]
        public void TheStartOpensTheAdsAndTheMainScreenWhoseButtonsOpenTheirSections()
        {
            Ui(delegate
            {
                // AdEnabled is cleared first, so the assertion after Start shows that the start
                // itself turns it back on.
                AppSettings.AdEnabled = false;
                FrmTalleNorMain main = Start();
                Assert.True(AppSettings.AdEnabled);
                Assert.False(AppSettings.SomaLauncherWindow.IsError);
                Assert.False(AppSettings.CheckFirstStart());

                Type[] sections = { typeof(FrmTalleNorCallLog), typeof(FrmTalleNorMyBill), typeof(FrmTalleNorRatePlan), typeof(FrmTalleNorPrefs), typeof(FrmTalleNorSetup), typeof(FrmTalleNorShare) };
                for (int i = 0; i < sections.Length; i++)
                {
                    // Section i is button 2 + i; closing all sub forms after each click returns to
                    // the main screen before the next click.
                    Buttons(main)[2 + i].doClick();
                    Assert.IsType(sections[i], main.ActiveSubForm);
                    main.closeAllSubForms();
                }
                Assert.Null(main.ActiveSubForm);
            });
        }

        [Fact]
        public void AShortWindowScrollsTheButtonsWithTheArrowsAndTheArrowKeys()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                TalleNorGraphicButton[] buttons = Buttons(main);
                // At the default size all buttons fit and neither arrow shows; at 240x200 only the
                // right arrow appears.
                Assert.False(buttons[0].Visible || buttons[1].Visible);

                main.ClientSize = new Size(240, 200);
                Assert.True(buttons[1].Visible);
                Assert.False(buttons[0].Visible);
                // Six Right presses move the focus to the last section button, buttons[7], which
                // scrolls the row so that the right arrow hides and the left one shows.
                for (int i = 0; i < 6; i++)
                    Key(main, Keys.Right);
                Assert.True(buttons[7].Focused);
                Assert.False(buttons[1].Visible);
                Assert.True(buttons[0].Visible);

                // Three presses on the left arrow scroll back to the start: the left arrow hides
                // and the first section button lies between the window edge and the right arrow.
                buttons[0].doMouseDown();
                buttons[0].doMouseDown();
                buttons[0].doMouseDown();
                Assert.False(buttons[0].Visible);
                Assert.True(buttons[2].Left > 0 && buttons[2].Right < buttons[1].Left);
            });
        }

        [Fact]
        public void TheQuickMenuOfASubFormGoesHomeAndToTheSections()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                main.openFrmSetup();
                // Index 6 of the quick menu is Share and index 0 is Home; choosing an item also
                // hides the menu.
                QuickMenu(main)[6].doClick();
                Assert.IsType<FrmTalleNorShare>(main.ActiveSubForm);
                Assert.False(Find<TalleNorQuickMenu>(main)[0].Visible);

                QuickMenu(main)[0].doClick();
                Assert.Null(main.ActiveSubForm);
            });
        }

        [Fact]
        public void HelpShowsTheHelpOfTheActiveScreenAndDoneGoesBackToIt()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                main.openFrmSetup();
                TalleNorSubForm setup = main.ActiveSubForm;
                QuickMenu(main)[7].doClick();

                FrmTalleNorHelp help = Assert.IsType<FrmTalleNorHelp>(main.ActiveSubForm);
                Assert.Equal(setup.HelpText, Find<AutoSizeLabel>(help)[0].Text);
                // The first menu item closes help and brings back the same setup instance rather
                // than a new one.
                main.Menu.MenuItems[0].PerformClick();
                Assert.Same(setup, main.ActiveSubForm);
            });
        }

        [Fact]
        public void TheRalvatoLogoOpensAboutWhoseLinksOpenTheWebAddressAndANewEmail()
        {
            // main and about are kept outside the Ui steps because Printed runs its own step and
            // the last step goes on with the same window.
            FrmTalleNorMain main = null;
            FrmTalleNorAbout about = null;
            Ui(delegate
            {
                main = Start();
                main.Controls.OfType<TalleNorGraphicButton>().First().doClick();
                about = Assert.IsType<FrmTalleNorAbout>(main.ActiveSubForm);
                Assert.Contains(Find<AutoSizeLabel>(about), l => l.Text == "Version " + AppSettings.VersionString);
            });
            string printed = Printed(delegate
            {
                Find<TalleNorInetLink>(about).ForEach(link => link.doClick());
            });
            // Each link starts a program whose printed line shows its action: one opens the web
            // address and the other starts a new mail to the support address.
            Assert.Contains("IEXPLORE.EXE: open http://mobile.costapp.example", printed);
            Assert.Contains("TMAIL.EXE: send -TO \"support@costapp.example\"", printed);
            Ui(delegate
            {
                main.Menu.MenuItems[0].PerformClick();
                Assert.Null(main.ActiveSubForm);
            });
        }

        [Fact]
        public void ShareSendsTheRecommendationBySmsAndByEmail()
        {
            FrmTalleNorMain main = null;
            Ui(delegate { main = Start(); Buttons(main)[7].doClick(); });
            string printed = Printed(delegate
            {
                // Every button of the Share screen is clicked, and the output holds one send by
                // SMS and one by e-mail, both with an empty recipient and the same body.
                Find<TalleNorButton>(main.ActiveSubForm).ForEach(button => button.doClick());
            });
            string body = "-BODY \"I keep track of my phone bill with CymeLin. Have a look: http://mobile.costapp.example\"";
            Assert.Contains("TMAIL.EXE: send -SERVICE \"SMS\" -TO \"\" " + body, printed);
            Assert.Contains("TMAIL.EXE: send -SERVICE \"Outlook E-mail\" -TO \"\" " + body, printed);
        }

        [Fact]
        public void TheWelcomeOfAFirstStartWithoutTheAdLibraryRecordsTheFirstStartWhenClosed()
        {
            // the program started in a copy of its folder without the ad library: the ad launcher reports error 4
            string dir = Path.Combine(Path.GetTempPath(), "cymelin-welcome");
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
            Directory.CreateDirectory(dir);
            // The copy leaves out the ad library, the registry and the database files, so the
            // program meets a first start.
            foreach (string file in Directory.GetFiles(AppSettings.FileLocation))
                if (!file.EndsWith("libSomaLibrary.so") && !file.EndsWith("registry.txt") && !Path.GetFileName(file).StartsWith("db_"))
                    File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            Process program = Process.Start(new ProcessStartInfo("mono", "CymeLin.exe") { WorkingDirectory = dir, UseShellExecute = false });
            string registry = "";
            // The registry file is polled every 100 ms for up to 600 tries, about a minute, until
            // Scmode is written; a read that collides with the program's write is simply retried.
            for (int i = 0; i < 600 && !registry.Contains("\"Scmode\""); i++)
            {
                Thread.Sleep(100);
                try { registry = File.ReadAllText(Path.Combine(dir, "registry.txt")); } catch (IOException) { }
            }
            program.Kill();
            // the welcome branch stored the device, and the first start waits for the welcome to close
            Assert.Contains("\"DeviceType\"", registry);
            // Scvalue is a comma-separated byte list after the colon, and every byte at an odd
            // position must be 00.
            string[] scvalue = registry.Split('\n').First(line => line.StartsWith("\"Scvalue\"")).Split(':')[1].Trim().Split(',');
            Assert.All(scvalue.Where((b, i) => i % 2 == 1), b => Assert.Equal("00", b));

            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                // Deleting the registry and running InitFirstStart again makes this process's
                // start a first start, so closing the welcome screen is what records it.
                File.Delete(Path.Combine(AppSettings.FileLocation, "registry.txt"));
                AppSettings.InitFirstStart();
                FrmTalleNorWelcome welcome = new FrmTalleNorWelcome(main);
                welcome.InitializeContent();
                welcome.SetMenu(main.Menu);
                main.Menu.MenuItems[0].PerformClick();
                Assert.False(AppSettings.CheckFirstStart());
            });
        }

        [Fact]
        public void ScmodeOtherThanZeroClosesTheProgram()
        {
            Ui(delegate
            {
                FrmTalleNorMain main = Start();
                // Setting Scmode to 1 must close the window; events are pumped for up to 50 * 50
                // ms = 2.5 s so that the window can react.
                Registry.CC_2_0_RegSetValue("Scmode", 1);
                for (int i = 0; i < 50 && !main.IsDisposed; i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.True(main.IsDisposed);
                // On closing, the window sets Scmode back to 0; if the value were missing, the -1
                // default would come back instead.
                Assert.Equal(0, Registry.CC_2_0_RegGetValue("Scmode", -1));
            });
        }
    }
}
