/*
 * Shows a static information page with two text blocks, a change log and a to-do list. Each block
 * has a heading read from the ini file and five fixed lines. Layout measures every string and
 * stacks the rectangles downward, and EVT_DRAW paints each string into its rectangle. Layout runs
 * once in the constructor and again on a resize that changes the primary screen size. Releasing
 * the mouse anywhere on the form returns to the about screen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace mToolbox
{
    public class INFO : BASE_FORM
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// These arrays run in parallel: slot 0 of each holds a section heading and slots 1 to 5
        /// hold that section's lines. Layout fills the strings, then the sizes, then the
        /// rectangles, and EVT_DRAW reads them back by the same index.
        /// </summary>
        private System.Drawing.Rectangle[] _rect_changelog = new System.Drawing.Rectangle[6];
        private System.Drawing.Rectangle[] _rect_todo = new System.Drawing.Rectangle[6];

        private string[] _s_changelog = new string[6];
        private string[] _s_todo = new string[6];

        private Size[] _size_changelog = new Size[6];
        private Size[] _size_todo = new Size[6];

        private Object _o_drawLock = new Object();

        public INFO()
        {
            InitializeComponent();

            // The buffer is inset 20 * _d_factor from the top-left corner and is 40 * _d_factor
            // narrower and shorter than the screen. For example, with a factor of 1.0 and a
            // 480-pixel-wide screen, it starts at x = 20 and is 440 wide.
            _DBFR = new _DOUBLEBUFFER(
                  (int)(20 * _d_factor), (int)(20 * _d_factor),
                  Screen.PrimaryScreen.Bounds.Width - (int)(40 * _d_factor), Screen.PrimaryScreen.WorkingArea.Height - (int)(40 * _d_factor));
            // The previous screen is fixed to the about form, which EVT_UP also reopens directly.
            _bForm_previousScreen = Program.ABOUT;

            _b_showAlphaBackground = true;

            // EVT_DRAW reads the rectangle arrays, so they have to be filled here before the first
            // paint.
            Layout();

            //
            // Form Title
            //
            this.Text = "mToolbox - Info";

            this.Disposed += new EventHandler(INFO_Disposed);
            this.Resize += new EventHandler(INFO_Resize);
        }

        private void INFO_Disposed(object sender, EventArgs e)
        {
        }

        private void INFO_Resize(object sender, EventArgs e)
        {
            // Layout is redone only when the stored screen size no longer matches the primary
            // screen, so plain form resizes don't remeasure the text.
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width ||
                _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }

        private void Layout()
        {
            //
            // change log
            //
            _s_changelog[0] = BASE_FORM.GetValueFromIni("mtb_changelog");
            _s_changelog[1] = "[FIXED] resolution problems";
            _s_changelog[2] = "[ADDED] settings";
            _s_changelog[3] = "...";
            _s_changelog[4] = "...";
            _s_changelog[5] = "...";

            // The heading is measured in smallBF and the lines in tinyRegF, matching the fonts
            // EVT_DRAW uses, so each rectangle fits its text.
            _size_changelog[0] = utilities.GetStringRectangle(this, _s_changelog[0], smallBF);
            for (int i = 1; i < 6; i++)
            {
                _size_changelog[i] = utilities.GetStringRectangle(this, _s_changelog[i], tinyRegF);
            }

            _rect_changelog[0] = new Rectangle((int)(5 * _d_factor), (int)(10 * _d_factor), _size_changelog[0].Width, _size_changelog[0].Height);
            for (int i = 1; i < 6; i++)
            {
                // Each line is placed 5 * _d_factor below the bottom of the previous one, so slots
                // have to be built in index order. With a factor of 1.6, the heading sits at (8,
                // 16) and the lines sit at x = 16, each 8 pixels lower than the one before.
                _rect_changelog[i] = new Rectangle((int)(10 * _d_factor), _rect_changelog[i-1].Bottom + (int)(5 * _d_factor), _size_changelog[i].Width, _size_changelog[i].Height);
            }

            //
            // todo
            //
            _s_todo[0] = BASE_FORM.GetValueFromIni("mtb_todo");
            _s_todo[1] = "more features";
            _s_todo[2] = "bugfixes";
            _s_todo[3] = "...";
            _s_todo[4] = "...";
            _s_todo[5] = "...";

            _size_todo[0] = utilities.GetStringRectangle(this, _s_todo[0], smallBF);
            for (int i = 1; i < 6; i++)
            {
                _size_todo[i] = utilities.GetStringRectangle(this, _s_todo[i], tinyRegF);
            }

            // The to-do heading starts 10 * _d_factor below the last change-log line, so the
            // change-log block must be laid out first.
            _rect_todo[0] = new Rectangle((int)(5 * _d_factor), _rect_changelog[5].Bottom + (int)(10 * _d_factor), _size_todo[0].Width, _size_todo[0].Height);
            for (int i = 1; i < 6; i++)
            {
                _rect_todo[i] = new Rectangle((int)(10 * _d_factor), _rect_todo[i - 1].Bottom + (int)(5 * _d_factor), _size_todo[i].Width, _size_todo[i].Height);
            }
        }

        public override void EVT_DOWN(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_MOVE(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_UP(int MouseX, int MouseY)
        {
            // The release point is not tested against any rectangle, so a release anywhere
            // switches back to the about screen.
            rect = new Rectangle(MouseX, MouseY, 4, 4);

            //
            // user action
            //
            Program.ABOUT.Show();
            this.Hide();
        }

        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                //
                // change log
                //
                DrawText(_s_changelog[0], new Rectangle(_rect_changelog[0].X + _i_itemOffsetX, _rect_changelog[0].Y, _rect_changelog[0].Width, _rect_changelog[0].Height), smallBF, blackBrush, TextDirection.Left, g);
                // Every rectangle is shifted right by _i_itemOffsetX at draw time; the stored
                // layout itself never includes that offset.
                DrawText(_s_todo[0], new Rectangle(_rect_todo[0].X + _i_itemOffsetX, _rect_todo[0].Y, _rect_todo[0].Width, _rect_todo[0].Height), smallBF, blackBrush, TextDirection.Left, g);

                for (int i = 1; i < 6; i++)
                {
                    DrawText(_s_changelog[i], new Rectangle(_rect_changelog[i].X + _i_itemOffsetX, _rect_changelog[i].Y, _rect_changelog[i].Width, _rect_changelog[i].Height), tinyRegF, blackBrush, TextDirection.Left, g);
                    DrawText(_s_todo[i], new Rectangle(_rect_todo[i].X + _i_itemOffsetX, _rect_todo[i].Y, _rect_todo[i].Width, _rect_todo[i].Height), tinyRegF, blackBrush, TextDirection.Left, g);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            // 
            // INFO
            // 
            this.Text = "INFO";
            this.AutoScroll = true;
        }
        #endregion
    }
}
