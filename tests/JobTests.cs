/*
 * Drives each of the program's jobs end to end through the shared forms that Program holds,
 * reaching private fields and handlers through Ui and feeding sensor readings through the files
 * the sensors read. Tests call timer handlers directly instead of waiting for the timers, and tap
 * areas by their stored rectangles. All tests share those forms and the registry key in flags, so
 * what one test changes can carry into the next. For that reason several tests put back timers,
 * flags, offsets or the calibration in finally blocks or at their end.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NUnit.Framework;
using mToolbox;

namespace mToolbox.Tests
{
    // The program as Program joins it: the forms are Program's own, the menu is loaded.
    [SetUpFixture]
    public class Start
    {
        /// <summary>
        /// Pumping messages for 200 ms lets queued messages and timer ticks run before the tests
        /// start, so the tests find the menu shown; the Start test expects the splash to be
        /// disposed by then.
        /// </summary>
        [SetUp]
        public void ShowMenu()
        {
            Program.SELECTION.Show();
            Ui.Pump(200);
        }
    }

    // One test a job of shared/JOBS.md.
    [TestFixture]
    public class JobTests
    {
        /// <summary>
        /// The registry key that the menu form keeps its flags in; tests read and write its values
        /// directly, so values left there are seen by later tests.
        /// </summary>
        RegistryKey flags = Program.SELECTION.mTB;

        [Test]
        public void Start_SplashGivesWayToTheMenuOfEveryTool()
        {
            // The splash must already be disposed and the menu enabled and shown. Its five entries
            // must come in this order, with the first opening the shared water-level form. The
            // menu must sit at the screen's corner, and the exit area must end at the client
            // area's bottom edge.
            Assert.IsTrue(Ui.Get<SPLASH_SCREEN>(Program.SELECTION, "SPLASH").IsDisposed);
            Assert.IsTrue(Program.SELECTION.Enabled && Program.SELECTION.Visible);
            CollectionAssert.AreEqual(new[] { "Water Level", "Ruler", "Light Sensor", "Shock Sensor", "Settings" },
                SELECTION._MENU.Select(m => m._s_text).ToArray());
            Assert.AreSame(Program.WATER_LEVEL, SELECTION._MENU[0]._frm_form);
            Assert.AreEqual(Point.Empty, Program.SELECTION.Location);
            Assert.AreEqual(Program.SELECTION.ClientSize.Height, Ui.Get<Rectangle>(Program.SELECTION, "_rect_exit").Bottom);
        }

        [Test]
        public void SingleInstance_ASecondHolderOfTheMutexIsToldItIsRunning()
        {
            // A fresh GUID name is held by nothing else, so the first call must report false. The
            // second call, from the same process, must report true, which holds only if the first
            // call keeps the mutex.
            string name = "mToolbox.Tests." + Guid.NewGuid();
            Assert.IsFalse((bool)Ui.Call(typeof(SELECTION), "IsInstanceRunning", name));
            Assert.IsTrue((bool)Ui.Call(typeof(SELECTION), "IsInstanceRunning", name));
        }

        [Test]
        public void WaterLevel_ShowsTheTiltOfTheGSensorAndHoldFreezesIt()
        {
            WATER_LEVEL w = Program.WATER_LEVEL;
            // The stubbed sensor rereads this file at every call, and calling the timer handler
            // directly makes exactly one update.
            Ui.Sensor("gsensor.txt", "4.9 -2.5 8.1");
            Ui.Call(w, "WaterlevelUpdate", null, EventArgs.Empty);
            double[] angle = Ui.Get<sensor>(w, "gsen").PointerPosition();
            // Checked to 0.05 degree: angle[0] must be about 27.0 and angle[1] about -14.2.
            Assert.AreEqual(-27.0, -angle[0], 0.05);
            Assert.AreEqual(-14.2, angle[1], 0.05);
            // Painting twice into an offscreen bitmap only checks that drawing with these readings
            // throws nothing.
            Ui.Paint(w);
            Ui.Paint(w);

            // The hold area toggles: the first tap stops the update timer and the second starts it
            // again, leaving the form as it was.
            Ui.Tap(w, "_rect_hold");
            Assert.IsFalse(Ui.Get<Timer>(w, "tmrUpdate").Enabled);
            Ui.Tap(w, "_rect_hold");
            Assert.IsTrue(Ui.Get<Timer>(w, "tmrUpdate").Enabled);
        }

        [Test]
        public void Calibrate_StoresTheGVectorAndLaterReadingsAreRelativeToIt()
        {
            WATER_LEVEL w = Program.WATER_LEVEL;
            sensor gsen = Ui.Get<sensor>(w, "gsen");
            // CreateSubKey opens the key if it already exists, so this reads what the calibration
            // stored.
            RegistryKey stored = Registry.CurrentUser.CreateSubKey(@"Software\exampledev\mToolbox");
            Ui.Sensor("gsensor.txt", "0.5 -0.25 9.5");
            // Any modal dialog opened while the pump runs is answered with OK; 2.6 s of pumping is
            // how long the test waits before it reads the stored vector.
            Timer answer = Ui.AnswerDialogs();
            try
            {
                Ui.Tap(w, "_rect_calibrate");
                Ui.Pump(2600);
                Assert.AreEqual(0.5, Convert.ToDouble(stored.GetValue("CalibrateX")), 1e-9);
                Assert.AreEqual(-0.25, Convert.ToDouble(stored.GetValue("CalibrateY")), 1e-9);
                Assert.AreEqual(9.5, Convert.ToDouble(stored.GetValue("CalibrateZ")), 1e-9);

                // Later readings must be the raw vector minus the stored one: 1.5 - 0.5 = 1.0 and
                // -1.25 - (-0.25) = -1.0.
                Ui.Sensor("gsensor.txt", "1.5 -1.25 9.5");
                Ui.Call(w, "WaterlevelUpdate", null, EventArgs.Empty);
                Assert.AreEqual(1.0, gsen.gvec.X, 1e-9);
                Assert.AreEqual(-1.0, gsen.gvec.Y, 1e-9);
            }
            finally
            {
                // The answerer is stopped and a zero calibration is written back, so later tilt
                // tests get raw readings.
                answer.Dispose();
                gsen.Calibration = new Sensors.GVector();
                gsen.GSensor_Save();
            }
        }

        [Test]
        public void RulerSetup_CalculateStoresThePixelsPerInchOfTheDiagonal()
        {
            RULER r = Program.RULER;
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            // Example: on a 480 by 640 screen the diagonal is 800 pixels, and 800 / 2.8 = 285.7,
            // which rounds to 286.
            Ui.RulerSetup(r, "2.8");
            Assert.AreEqual((int)Math.Round(Math.Sqrt(screen.Width * screen.Width + screen.Height * screen.Height) / 2.8),
                flags.GetValue("PixelPerInch"));
        }

        [Test]
        public void Ruler_SwapsItsScalesHidesTheBarAndCalculationReturnsToSetup()
        {
            // Starts from a ruler set up at 143 pixels per inch, with _b_ruler set directly. The
            // inch and cm taps must set and clear _b_inch, and the hide area toggles _b_hide back
            // to false.
            RULER r = Ui.SetUpRuler(143);
            Ui.Set(r, "_b_ruler", true);
            Ui.Tap(r, "_rect_inch");
            Assert.IsTrue(Ui.Get<bool>(r, "_b_inch"));
            Ui.Tap(r, "_rect_cm");
            Assert.IsFalse(Ui.Get<bool>(r, "_b_inch"));

            Ui.Tap(r, "_rect_hide");
            Assert.IsTrue(Ui.Get<bool>(r, "_b_hide"));
            Ui.Tap(r, "_rect_hide");
            Assert.IsFalse(Ui.Get<bool>(r, "_b_hide"));

            // Tapping calculation must delete the stored PixelPerInch and clear _b_screen, which
            // returns the ruler to its setup screen.
            Ui.Tap(r, "_rect_calculation");
            Assert.IsNull(flags.GetValue("PixelPerInch"));
            Assert.IsFalse(Ui.Get<bool>(r, "_b_screen"));
        }

        [Test]
        public void AngleMeter_ShowsTheGSensorAnglesBesideItsCentreAndHolds()
        {
            RULER r = Ui.SetUpRuler(143);
            Ui.Set(r, "_b_ruler", true);
            // With _b_hold false, tapping the angle area must start the update timer.
            Ui.Set(r, "_b_hold", false);
            Ui.Tap(r, "_rect_angle");
            Assert.IsTrue(Ui.Get<Timer>(r, "tmrUpdate").Enabled);
            // With 143 the expected box is (35, 147, 71, 12), because 143 / 4 and 143 / 2 drop
            // their fractions.
            Assert.AreEqual(new Rectangle(143 / 4, 163 - 16, 143 / 2, 12), Ui.Get<Rectangle>(r, "_rect_xAngle"));

            // These are the water-level test's readings with X and Y negated, and both expected
            // angles change sign with them.
            Ui.Sensor("gsensor.txt", "-4.9 2.5 8.1");
            Ui.Call(r, "SensorUpdate", null, EventArgs.Empty);
            double[] angle = Ui.Get<sensor>(r, "gsen").PointerPosition();
            Assert.AreEqual(27.0, -angle[0], 0.05);
            Assert.AreEqual(14.2, angle[1], 0.05);

            // Hold stops the timer. A second hold tap followed by the ruler tap must still leave
            // it stopped, so leaving the angle meter ends the updates.
            Ui.Tap(r, "_rect_hold");
            Assert.IsFalse(Ui.Get<Timer>(r, "tmrUpdate").Enabled);
            Ui.Tap(r, "_rect_hold");
            Ui.Tap(r, "_rect_ruler");
            Assert.IsFalse(Ui.Get<Timer>(r, "tmrUpdate").Enabled);
        }

        [Test]
        public void LightSensor_ShowsTheBrightnessLevelAndTheLumens()
        {
            // 500.25 lumens is at least 100 and under 1000, so the stubbed sensor reports Normal,
            // shown as "normal"; the form must also keep the raw lumens.
            Ui.Sensor("lightsensor.txt", "500.25");
            Ui.Call(Program.LIGHT_SENSOR, "tmrLightSensor_Tick", null, EventArgs.Empty);
            Assert.AreEqual(500.25, Ui.Get<double>(Program.LIGHT_SENSOR, "_d_lumens"));
            Assert.AreEqual("normal", Ui.Get<string>(Program.LIGHT_SENSOR, "_s_brightness"));
        }

        [Test]
        public void ShockSensor_RecordAppendsTheAxesToTheDaysLog()
        {
            SHOCK_SENSOR s = Program.SHOCK_SENSOR;
            bool playing;
            Ui.Sensor("gsensor.txt", "4.9 -2.5 8.1");
            // Two updates must give two log lines. The timer must run while recording and be
            // stopped once Record and Play are tapped off.
            string[] lines = Ui.Record(s, 2, out playing);
            Assert.IsTrue(playing);
            Assert.AreEqual(2, lines.Length);
            // Only the tail is compared; the axis values must appear as written in the sensor
            // file.
            StringAssert.EndsWith(" | [Axis X] 4.9 | [Axis Y] -2.5 | [Axis Z] 8.1", lines[1]);
            Assert.IsFalse(Ui.Get<Timer>(s, "tmrUpdate").Enabled);
        }

        [Test]
        public void Help_OpensOverTheShockSensorAndATapClosesIt()
        {
            // Single fails unless exactly one help form is open. text[1] and text[5] must equal
            // the language file's mtb_xaxis and mtb_note_axis entries.
            Ui.Tap(Program.SHOCK_SENSOR, "_rect_help");
            HELP help = Application.OpenForms.OfType<HELP>().Single();
            string[] text = Ui.Get<string[]>(help, "_s_helpText");
            Assert.AreEqual("Help", text[0]);
            Assert.AreEqual(BASE_FORM.GetValueFromIni("mtb_xaxis"), text[1]);
            Assert.AreEqual(BASE_FORM.GetValueFromIni("mtb_note_axis"), text[5]);
            // A tap anywhere on the help must close and dispose it.
            help.EVT_UP(50, 50);
            Assert.IsTrue(help.IsDisposed);
        }

        [Test]
        public void Settings_ATapFlipsTheFlagOfItsRow()
        {
            SETTINGS st = Program.SETTINGS;
            // The menu list is static, so it is cleared before Menu_Load and Single then finds one
            // ShockSensor row.
            SETTINGS._MENU.Clear();
            Ui.Call(st, "Menu_Load", null, EventArgs.Empty);
            SETTINGS.MENU row = SETTINGS._MENU.Single(m => m._s_regKey == "ShockSensor");
            // The tap's Y is the row's middle on screen: its position plus the scroll offset plus
            // half its height.
            int y = row._i_positionY + st._i_itemOffsetY + row._i_itemHeight / 2;
            st.EVT_UP(20, y);
            // Two taps flip the stored flag from 1 to 0 and back, which leaves it as it was.
            Assert.AreEqual(0, flags.GetValue("ShockSensor"));
            st.EVT_UP(20, y);
            Assert.AreEqual(1, flags.GetValue("ShockSensor"));
        }

        [Test]
        public void About_OpensFromTheMenuWithItsTexts()
        {
            // On the menu the back area must open About in its place, with the translator and
            // visit areas laid out at a nonzero width. About's own back area returns to the menu.
            Ui.Tap(Program.SELECTION, "_rect_back");
            Assert.IsTrue(Program.ABOUT.Visible);
            Assert.IsFalse(Program.SELECTION.Visible);
            Assert.Greater(Ui.Get<Rectangle>(Program.ABOUT, "_rect_translator").Width, 0);
            Assert.Greater(Ui.Get<Rectangle>(Program.ABOUT, "_rect_visit").Width, 0);
            Ui.Tap(Program.ABOUT, "_rect_back");
            Assert.IsTrue(Program.SELECTION.Visible);
        }

        [Test]
        public void Links_OpenTheBrowserWithTheSiteOrTheDonationAddress()
        {
            // A shell script named IExplorer.exe in a fresh temp folder appends each address it is
            // started with to opened.txt. chmod makes the script runnable, so this test needs a
            // Unix system.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string opened = Path.Combine(folder, "opened.txt");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "IExplorer.exe"), "#!/bin/sh\necho \"$@\" >> opened.txt\n");
            Process.Start("chmod", "+x " + Path.Combine(folder, "IExplorer.exe")).WaitForExit();
            string here = Environment.CurrentDirectory;
            // The working directory is the folder while the links are tapped, so opened.txt, which
            // the script writes by relative path, lands there. The directory is restored in
            // finally.
            Environment.CurrentDirectory = folder;
            try
            {
                foreach (string link in new[] { "_rect_url", "_rect_donationEUR", "_rect_donationUSD" })
                    Ui.Tap(Program.ABOUT, link);
                // Pumps messages in 100 ms steps, at most 50 times (5 s), until opened.txt holds
                // three lines.
                for (int i = 0; i < 50 && (!File.Exists(opened) || File.ReadAllLines(opened).Length < 3); i++)
                    Ui.Pump(100);
            }
            finally
            {
                Environment.CurrentDirectory = here;
            }
            // Sorting by length makes the order of arrival irrelevant: the site address must be
            // the shortest line, and each donation line is picked by its currency.
            string[] lines = File.ReadAllLines(opened).OrderBy(l => l.Length).ToArray();
            Assert.AreEqual("http://www.toolbox-site.example", lines[0]);
            StringAssert.Contains("currency_code=EUR", lines.Single(l => l.Contains("EUR")));
            StringAssert.Contains("currency_code=USD", lines.Single(l => l.Contains("USD")));
        }

        [Test]
        public void Info_OpensFromTheLogoOnAboutWithItsListsAndATapReturns()
        {
            // The logo on About must open Info with its changelog and to-do lists filled in. A tap
            // anywhere closes Info and shows About again, and About is hidden at the end.
            Ui.Tap(Program.ABOUT, "_rect_logo");
            Assert.IsTrue(Program.INFO.Visible);
            Assert.AreEqual("[FIXED] resolution problems", Ui.Get<string[]>(Program.INFO, "_s_changelog")[1]);
            Assert.AreEqual("bugfixes", Ui.Get<string[]>(Program.INFO, "_s_todo")[2]);
            Assert.Greater(Ui.Get<Rectangle[]>(Program.INFO, "_rect_todo")[2].Width, 0);
            Program.INFO.EVT_UP(50, 50);
            Assert.IsFalse(Program.INFO.Visible);
            Assert.IsTrue(Program.ABOUT.Visible);
            Program.ABOUT.Hide();
        }

        [Test]
        public void BackAndSlide_BackTapsAndRightDragsReturnToTheMenu()
        {
            LIGHT_SENSOR l = Program.LIGHT_SENSOR;
            SELECTION menu = Program.SELECTION;
            // Back from the light sensor must show the menu and hide the form.
            menu.Hide();
            l.Show();
            Ui.Tap(l, "_rect_back");
            Assert.IsTrue(menu.Visible);
            Assert.IsFalse(l.Visible);

            // The slide is tried with animations off and then on. The setting is saved and put
            // back afterwards, and the X offset is reset each round, so both rounds start from the
            // form at rest.
            bool setting = l._b_animations;
            foreach (bool animations in new[] { false, true })
            {
                l._b_animations = animations;
                l._i_itemOffsetX = 0;
                menu.Hide();
                l.Show();
                l.BringToFront();
                // A left-button drag from x 10 to 210 in 10 px steps, then a release, must show
                // the menu and stack its X window above the light-sensor form's.
                Ui.Mouse(l, "Down", MouseButtons.Left, 10, 100);
                for (int x = 10; x <= 210; x += 10)
                    Ui.Mouse(l, "Move", MouseButtons.Left, x, 100);
                Ui.Mouse(l, "Up", MouseButtons.Left, 210, 100);
                Assert.IsTrue(menu.Visible);
                Assert.Greater(Ui.Stacking(menu), Ui.Stacking(l), "the menu in front, animations " + animations);
                l.Hide();
            }
            l._b_animations = setting;
        }

        [Test]
        public void BackAndSlide_TheMenuScrollsOnADragOnlyAndSpringsBack()
        {
            SELECTION menu = Program.SELECTION;
            menu._bForm_previousScreen = null;
            // Moves with no button held must not scroll: the offset stays at the region start.
            for (int y = 100; y <= 200; y += 10)
                Ui.Mouse(menu, "Move", MouseButtons.None, 100, y);
            Assert.AreEqual(menu._i_regionStartY, menu._i_itemOffsetY);

            // An 80 px drag moves the items; the release must spring them back to the region
            // start.
            Ui.Mouse(menu, "Down", MouseButtons.Left, 100, 100);
            for (int y = 100; y <= 180; y += 5)
                Ui.Mouse(menu, "Move", MouseButtons.Left, 100, y);
            Assert.Greater(menu._i_itemOffsetY, menu._i_regionStartY);
            Ui.Mouse(menu, "Up", MouseButtons.Left, 100, 180);
            Assert.AreEqual(menu._i_regionStartY, menu._i_itemOffsetY);

            // a screen without items has nothing to spring back: the release ends there
            LIGHT_SENSOR l = Program.LIGHT_SENSOR;
            l._i_itemOffsetX = 0;
            bool spinning = false;
            // A 2 s WinForms timer acts as a watchdog: its tick marks the release as spinning and
            // puts the offset back at the region start. It can only tick if something pumps
            // messages before the using block ends.
            using (Timer stop = new Timer())
            {
                stop.Interval = 2000;
                stop.Tick += delegate { spinning = true; l._i_itemOffsetY = l._i_regionStartY; };
                stop.Start();
                Ui.Mouse(l, "Down", MouseButtons.Left, 100, 100);
                for (int y = 100; y <= 180; y += 5)
                    Ui.Mouse(l, "Move", MouseButtons.Left, 100, y);
                Ui.Mouse(l, "Up", MouseButtons.Left, 100, 180);
            }
            Assert.IsFalse(spinning);
        }

        [Test]
        public void Exit_DisposingAFormTwiceThrowsNothing()
        {
            // A second Dispose on a disposed form must not throw.
            LIGHT_SENSOR l = new LIGHT_SENSOR();
            l.Dispose();
            Assert.DoesNotThrow(l.Dispose);
        }
    }
}
