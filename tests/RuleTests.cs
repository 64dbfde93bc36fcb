/*
 * Checks the rules that the jobs rest on: menu entries dropped by zero flags, the language-file
 * lookup, sign symmetry of the angles, how the ruler setup reads diagonal input, the lumen
 * thresholds and the clipping of shock readings. It uses the same shared forms and registry key as
 * JobTests.
 */
using System;
using System.Linq;
using System.Windows.Forms;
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

        [Test]
        public void Menu_AFlagAtZeroDropsItsEntryAndSettingsStays()
        {
            // With Ruler and LightSensor at zero, the rebuilt menu must keep the other three
            // entries in order. The second entry's Y equal to one item size shows that the rows
            // close up with no gap.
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
                // Deleting both values and rebuilding lets later tests see all five entries again,
                // as they do with these flags absent.
                flags.DeleteValue("Ruler");
                flags.DeleteValue("LightSensor");
                SELECTION._MENU.Clear();
                Ui.Call(Program.SELECTION, "Menu_Load", null, EventArgs.Empty);
            }
        }

        [Test]
        public void LangIni_ValuesLineBreaksMissingKeysAndKeysThatBeginOthers()
        {
            // mtb_calibration is a prefix of mtb_calibration_done, so the lookup must match the
            // whole key. A \n in a value must become a real line break, and an unknown key gives
            // null.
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
            // Reversing the signs of X and Y must reverse both angles: (2, -1) gives about 11.17
            // and -5.58, and (-2, 1) gives their negatives.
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
            // The value stored for 2.8 is the reference: 0.28 and 28 must store the same value,
            // and the trailing text in "2.8 inch" must not change it.
            Ui.RulerSetup(r, "2.8");
            object expected = flags.GetValue("PixelPerInch");
            foreach (string input in new[] { "0.28", "28", "2.8 inch" })
            {
                Ui.RulerSetup(r, input);
                Assert.AreEqual(expected, flags.GetValue("PixelPerInch"), input);
            }
            // Input without digits must raise exactly one dialog (counted in Tag), restore the
            // default cursor, store nothing and leave _b_screen false.
            foreach (string input in new[] { "", "abc" })
            {
                using (Timer answer = Ui.AnswerDialogs())
                {
                    Ui.RulerSetup(r, input);
                    Assert.AreEqual(1, answer.Tag, "the error shown for " + input);
                }
                Assert.AreEqual(Cursors.Default, Cursor.Current, input);
                Assert.IsNull(flags.GetValue("PixelPerInch"), input);
                Assert.IsFalse(Ui.Get<bool>(r, "_b_screen"), input);
            }
        }

        [Test]
        public void LightSensor_EachBrightnessLevelHasItsText()
        {
            // One reading per level: 5 is under 10 (dark), 50 is under 100 (dim) and 5000 is at
            // least 1000 (bright), matching the stubbed sensor's thresholds.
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
            bool playing;
            // X 12 and Y -15 lie beyond 9.8 either way and are logged as 9.8 and -9.8; Z 3 is
            // within range and kept.
            Ui.Sensor("gsensor.txt", "12 -15 3");
            StringAssert.EndsWith(" | [Axis X] 9.8 | [Axis Y] -9.8 | [Axis Z] 3", Ui.Record(Program.SHOCK_SENSOR, 1, out playing).Single());
        }
    }
}
