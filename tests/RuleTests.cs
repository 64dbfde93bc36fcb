using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using NUnit.Framework;
using mToolbox;

namespace mToolbox.Tests
{
    // The rules and error paths that the jobs rest on.
    [TestFixture]
    public class RuleTests
    {
        static RegistryKey flags = Program.SELECTION.mTB;

        // the ruler's setup screen, as "calculation" leaves it, given the input and Calculate tapped
        public static void Setup(RULER r, string input)
        {
            flags.DeleteValue("PixelPerInch", false);
            Ui.Set(r, "_b_screen", false);
            r.tbTextInput.Text = input;
            Ui.Tap(r, "_rect_calculate");
        }

        public static RULER SetUpRuler(int pixelPerInch)
        {
            RULER r = Program.RULER;
            flags.SetValue("PixelPerInch", pixelPerInch);
            Ui.Set(r, "_b_screen", false);
            BASE_FORM._DOUBLEBUFFER buffer = r._DBFR;
            r.EVT_DRAW(buffer._G);
            Assert.IsTrue(Ui.Get<bool>(r, "_b_screen"));
            return r;
        }

        public static string FreshLog()
        {
            string log = Path.Combine(BASE_FORM.path, "logfiles", DateTime.Now.ToString("yyyyMMdd") + "_sensor.log");
            if (File.Exists(log)) File.Delete(log);
            return log;
        }

        [Test]
        public void Menu_AFlagAtZeroDropsItsEntryAndSettingsStays()
        {
            flags.SetValue("Ruler", 0);
            flags.SetValue("LightSensor", 0);
            try
            {
                SELECTION._MENU.Clear();
                Ui.Call(Program.SELECTION, "Menu_Load", null, EventArgs.Empty);
                CollectionAssert.AreEqual(new[] { "Water Level", "Shock Sensor", "Settings" },
                    SELECTION._MENU.Select(m => m._s_text).ToArray());
                Assert.AreEqual(Program.SELECTION._i_itemSize, SELECTION._MENU[1]._i_positionY);
            }
            finally
            {
                flags.DeleteValue("Ruler");
                flags.DeleteValue("LightSensor");
                SELECTION._MENU.Clear();
                Ui.Call(Program.SELECTION, "Menu_Load", null, EventArgs.Empty);
            }
        }

        [Test]
        public void LangIni_ValuesLineBreaksMissingKeysAndKeysThatBeginOthers()
        {
            Assert.AreEqual("Back", BASE_FORM.GetValueFromIni("mtb_back"));
            string setup = BASE_FORM.GetValueFromIni("mtb_ruler_setup");
            StringAssert.StartsWith("Ruler setup\nThe ruler", setup);
            StringAssert.DoesNotContain(@"\n", setup);
            Assert.IsNull(BASE_FORM.GetValueFromIni("mtb_nothing"));
            Assert.AreEqual("Calibration", BASE_FORM.GetValueFromIni("mtb_calibration"));
            Assert.AreEqual("Calibration done.", BASE_FORM.GetValueFromIni("mtb_calibration_done"));
        }

        [Test]
        public void Angle_BothSignsOfXAndYTakeTheirSideOfTheOffsetTable()
        {
            sensor s = new sensor();
            s.gvec.X = 2.0;
            s.gvec.Y = -1.0;
            double[] angle = s.PointerPosition();
            Assert.AreEqual(11.17, angle[0], 0.01);
            Assert.AreEqual(-5.58, angle[1], 0.01);

            s.gvec.X = -2.0;
            s.gvec.Y = 1.0;
            angle = s.PointerPosition();
            Assert.AreEqual(-11.17, angle[0], 0.01);
            Assert.AreEqual(5.58, angle[1], 0.01);
        }

        [Test]
        public void RulerSetup_DiagonalsScaleIntoOneToTenInchesAndInputsWithoutDigitsStoreNothing()
        {
            RULER r = Program.RULER;
            Setup(r, "2.8");
            object expected = flags.GetValue("PixelPerInch");
            foreach (string input in new[] { "0.28", "28", "2.8 inch" })
            {
                Setup(r, input);
                Assert.AreEqual(expected, flags.GetValue("PixelPerInch"), input);
            }
            foreach (string input in new[] { "", "abc" })
            {
                Setup(r, input);
                Assert.IsNull(flags.GetValue("PixelPerInch"), input);
                Assert.IsFalse(Ui.Get<bool>(r, "_b_screen"), input);
            }
        }

        [Test]
        public void LightSensor_EachBrightnessLevelHasItsText()
        {
            foreach (string[] level in new[] { new[] { "5", "dark" }, new[] { "50", "dim" }, new[] { "5000", "bright" } })
            {
                Ui.Sensor("lightsensor.txt", level[0]);
                Ui.Call(Program.LIGHT_SENSOR, "tmrLightSensor_Tick", null, EventArgs.Empty);
                Assert.AreEqual(level[1], Ui.Get<string>(Program.LIGHT_SENSOR, "_s_brightness"), level[0]);
            }
        }

        [Test]
        public void ShockSensor_ReadingsBeyondTheSensorsRangeAreClipped()
        {
            SHOCK_SENSOR s = Program.SHOCK_SENSOR;
            string log = FreshLog();
            Ui.Sensor("gsensor.txt", "12 -15 3");
            Ui.Tap(s, "_rect_record");
            try
            {
                Ui.Call(s, "SensorUpdate", null, EventArgs.Empty);
            }
            finally
            {
                Ui.Tap(s, "_rect_record");
                Ui.Tap(s, "_rect_play");
            }
            StringAssert.EndsWith(" | [Axis X] 9.8 | [Axis Y] -9.8 | [Axis Z] 3", File.ReadAllLines(log).Single());
        }
    }
}
