/*
 * Test helpers that reach the program's forms through reflection and play input into them. Field
 * access walks up the base classes, and Call runs instance or static methods by name. Tap, Mouse
 * and Paint call a form's own handlers directly instead of sending window messages. Sensor writes
 * the files the sensors read, Pump and AnswerDialogs keep the message loop turning while a test
 * waits, and Stacking asks X11 where a window sits.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NUnit.Framework;
using mToolbox;

namespace mToolbox.Tests
{
    // Reaches the forms' private parts and plays the stylus and the sensors.
    static class Ui
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static FieldInfo FieldOf(Type t, string name)
        {
            // GetField does not return private fields declared on a base class, so each class up
            // the chain is asked for its own fields until one declares the name; if none does,
            // MissingFieldException is thrown.
            for (; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            throw new MissingFieldException(name);
        }

        public static T Get<T>(object o, string name)
        {
            return (T)FieldOf(o.GetType(), name).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            FieldOf(o.GetType(), name).SetValue(o, value);
        }

        public static object Call(object o, string name, params object[] args)
        {
            // A Type argument means a static method, invoked with no target. GetMethod matches by
            // name only, so an overloaded name throws AmbiguousMatchException.
            Type t = o as Type ?? o.GetType();
            return t.GetMethod(name, All).Invoke(o is Type ? null : o, args);
        }

        public static void Tap(BASE_FORM form, string rectangle)
        {
            // Taps the rectangle's centre through a stylus-up event, with integer halves: (35,
            // 147, 71, 12) is tapped at (70, 153).
            Rectangle r = Get<Rectangle>(form, rectangle);
            form.EVT_UP(r.X + r.Width / 2, r.Y + r.Height / 2);
        }

        public static void Paint(BASE_FORM form)
        {
            // The form paints into a bitmap of its own size, so painting needs no visible window.
            using (Bitmap screen = new Bitmap(form.Width, form.Height))
            using (Graphics g = Graphics.FromImage(screen))
                Call(form, "OnPaint", new PaintEventArgs(g, form.ClientRectangle));
        }

        public static void Mouse(BASE_FORM form, string what, MouseButtons button, int x, int y)
        {
            // what is Down, Move or Up, which picks OnMouseDown, OnMouseMove or OnMouseUp; the
            // click count and wheel delta are zero.
            Call(form, "OnMouse" + what, new MouseEventArgs(button, 0, x, y, 0));
        }

        // the ruler's setup screen, as "calculation" leaves it, given the input and Calculate tapped
        public static void RulerSetup(RULER r, string input)
        {
            // DeleteValue with false does not throw when the value is absent, so the setup starts
            // with nothing stored whatever an earlier test left.
            Program.SELECTION.mTB.DeleteValue("PixelPerInch", false);
            Set(r, "_b_screen", false);
            r.tbTextInput.Text = input;
            Tap(r, "_rect_calculate");
        }

        // the ruler once set up, after the paint that picks up the stored value
        public static RULER SetUpRuler(int pixelPerInch)
        {
            RULER r = Program.RULER;
            // Storing the value and clearing _b_screen together make the ruler take exactly this
            // number, whatever an earlier test stored.
            Program.SELECTION.mTB.SetValue("PixelPerInch", pixelPerInch);
            Set(r, "_b_screen", false);
            BASE_FORM._DOUBLEBUFFER buffer = r._DBFR;
            r.EVT_DRAW(buffer._G);
            Assert.IsTrue(Get<bool>(r, "_b_screen"));
            return r;
        }

        // Record on the shock sensor for the readings, then Record and Play off: the day's fresh log
        public static string[] Record(SHOCK_SENSOR s, int readings, out bool playing)
        {
            string log = Path.Combine(BASE_FORM.path, "logfiles", DateTime.Now.ToString("yyyyMMdd") + "_sensor.log");
            if (File.Exists(log)) File.Delete(log);
            Tap(s, "_rect_record");
            try
            {
                // playing is read right after the first tap. The finally taps Record and Play off
                // even if an update throws.
                playing = Get<Timer>(s, "tmrUpdate").Enabled;
                for (int i = 0; i < readings; i++)
                    Call(s, "SensorUpdate", null, EventArgs.Empty);
            }
            finally
            {
                Tap(s, "_rect_record");
                Tap(s, "_rect_play");
            }
            return File.ReadAllLines(log);
        }

        [DllImport("libX11")]
        static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        // the place of the form's X window among the screen's windows, the bottom one first
        public static int Stacking(Form form)
        {
            // DisplayHandle is a private static field of the WinForms X11 driver, so this works
            // only where WinForms runs on X11.
            IntPtr display = (IntPtr)FieldOf(typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11"), "DisplayHandle").GetValue(null);
            IntPtr root, window, children;
            int count;
            // The first query puts the form window's parent into window. The index returned is
            // that parent's place among the root's children, not the form window's own.
            XQueryTree(display, form.Handle, out root, out window, out children, out count);
            XQueryTree(display, root, out root, out root, out children, out count);
            for (int i = 0; i < count; i++)
                if (Marshal.ReadIntPtr(children, i * IntPtr.Size) == window) return i;
            throw new ArgumentException(form.Name);
        }

        public static void Sensor(string file, string text)
        {
            // BaseDirectory is where the stubbed sensors look for their files at every call, so
            // the next reading sees this text.
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), text);
        }

        public static void Pump(int milliseconds)
        {
            // Calling DoEvents in a busy loop runs WinForms timer ticks and queued messages until
            // the time is up.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
                Application.DoEvents();
        }

        // answers every modal dialog (the MessageBoxes) with OK while the test waits; Tag counts them
        public static Timer AnswerDialogs()
        {
            // A WinForms timer ticks on the UI thread, so it answers only while messages are
            // pumped, for example by Pump or a modal dialog's own loop. Setting DialogResult
            // closes the modal form, and the caller must dispose the timer to stop it.
            Timer t = new Timer();
            t.Interval = 100;
            t.Tag = 0;
            t.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                {
                    f.DialogResult = DialogResult.OK;
                    t.Tag = (int)t.Tag + 1;
                }
            };
            t.Start();
            return t;
        }
    }
}
