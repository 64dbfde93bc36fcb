/*
 * Creates each form once as a public static field, so all code shares the same instances through
 * Program, then Main runs the message loop on SELECTION until that form closes.
 */
using System;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace mToolbox
{
    static class Program
    {
        public static SELECTION SELECTION = new SELECTION();

        public static WATER_LEVEL WATER_LEVEL = new WATER_LEVEL();
        public static RULER RULER = new RULER();
        public static LIGHT_SENSOR LIGHT_SENSOR = new LIGHT_SENSOR();
        public static SHOCK_SENSOR SHOCK_SENSOR = new SHOCK_SENSOR();

        public static SETTINGS SETTINGS = new SETTINGS();
        public static ABOUT ABOUT = new ABOUT();
        public static INFO INFO = new INFO();

        [MTAThread]
        static void Main()
        {
            Application.Run(SELECTION);
        }
    }
}
