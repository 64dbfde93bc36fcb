/*
 * Plots live accelerometer readings from gsen as three scrolling line graphs, X in red, Y in green
 * and Z in blue, inside a white panel. A play, a record and a help button sit at the panel's right
 * side. A 100 ms timer, switched on by play or record, runs SensorUpdate: it shifts each 100-point
 * array one slot to the right, clamps the new reading to ±9.8, maps it to a pixel row and, while
 * both play and record are on, appends a line to a daily log file. Layout must run before the Load
 * handler and the first tick, because both read _rect_background. EVT_UP hit-tests a small square
 * at the release point against the buttons, and disposal releases the sensor, the timer and the
 * bitmap.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Text;

namespace mToolbox
{
    public class SHOCK_SENSOR : BASE_FORM
    {
        private System.ComponentModel.IContainer components;

        private sensor gsen = new sensor();

        /// <summary>
        /// This mirrors tmrUpdate.Enabled: every place that changes one also changes the other.
        /// </summary>
        private Boolean _b_play;
        /// <summary>
        /// Logging happens only while both this flag and _b_play are set. Stopping play therefore
        /// stops writing even though this flag and the pressed record button stay on.
        /// </summary>
        private Boolean _b_record;
        /// <summary>
        /// This chooses between overwriting and appending when the log file is opened. Once set
        /// true, it stays true for the life of the form.
        /// </summary>
        private Boolean _b_alreadyRecorded;

        private System.Windows.Forms.Timer tmrUpdate = new System.Windows.Forms.Timer();

        /// <summary>
        /// This is the number of samples kept per axis and the length of each point array; index 0
        /// holds the newest sample.
        /// </summary>
        private static int _CONST_POINTS = 100;
        /// <summary>
        /// This is both the clamp bound and full scale: a reading of ±9.8 is drawn 5 * _d_factor
        /// inside the panel's top or bottom edge.
        /// </summary>
        private static double _CONST_SENSOR = 9.8;

        private Point[] _p_xPoints = new Point[_CONST_POINTS];
        private Point[] _p_yPoints = new Point[_CONST_POINTS];
        private Point[] _p_zPoints = new Point[_CONST_POINTS];

        private Rectangle _rect_background;
        private Rectangle _rect_play, _rect_record, _rect_help;

        /// <summary>
        /// Six slots are allocated, but Layout and EVT_DRAW use only the first three, one per axis.
        /// </summary>
        private System.Drawing.Rectangle[] _rect_helpText = new System.Drawing.Rectangle[6];
        private string[] _s_helpText = new string[6];

        private Object _o_drawLock = new Object();

        public SHOCK_SENSOR()
        {
            InitializeComponent();

            // Unlike the info screen, the buffer here covers the whole primary screen from the
            // origin.
            _DBFR = new _DOUBLEBUFFER(
                0, 0,
                    Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            _bForm_previousScreen = Program.SELECTION;
            
            //
            // load background
            //
            try
            {
                // If loading fails, the exception is swallowed and EVT_DRAW skips the bitmap
                // whenever _bmp_background is null.
                this._bmp_background = new Bitmap(path + @"/gfx/background.png");
            }
            catch (Exception)
            {
            }

            //
            // timer
            //
            Timer();

            //
            // Layout
            //
            Layout();

            //
            // Form Title
            //
            this.Text += BASE_FORM.GetValueFromIni("mtb_shocksensor");

            // The Load handler seeds the point arrays and depends on Layout having already set
            // _rect_background.
            this.Load += new EventHandler(SHOCK_SENSOR_Load);
            this.Disposed += new EventHandler(SHOCK_SENSOR_Disposed);
            this.Resize += new EventHandler(SHOCK_SENSOR_Resize);
        }

        private void SHOCK_SENSOR_Load(object sender, EventArgs e)
        {
            // Every point starts at the panel's left edge on its centre line, so DrawLines has a
            // flat, valid line to draw before the first timer tick.
            for (int i = 0; i < _CONST_POINTS; i++)
            {
                _p_xPoints[i].X = _rect_background.X;
                _p_xPoints[i].Y = _rect_background.Y + (_rect_background.Height / 2);

                _p_yPoints[i].X = _rect_background.X;
                _p_yPoints[i].Y = _rect_background.Y + (_rect_background.Height / 2);

                _p_zPoints[i].X = _rect_background.X;
                _p_zPoints[i].Y = _rect_background.Y + (_rect_background.Height / 2);
            }
        }

        private void SHOCK_SENSOR_Disposed(object sender, System.EventArgs e)
        {
            // sensor
            gsen.Sensor_Dispose();

            // timer
            tmrUpdate.Dispose();
            // The timer field is cleared, so nothing may start it after disposal.
            tmrUpdate = null;

            // bmp
            if (_bmp_background != null)
            {
                _bmp_background.Dispose();
                _bmp_background = null;
            }
        }

        private void SHOCK_SENSOR_Resize(object sender, EventArgs e)
        {
            // Layout is redone only when the stored screen size differs from the primary screen.
            // Points already in the arrays keep their old Y values until they scroll out.
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width ||
                _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }

        private void Layout()
        {
            //
            // background
            //
            _rect_background = new Rectangle(
                    _i_regionStartX + _i_itemOffsetX, _i_regionStartY,
                    _i_regionWidth, _i_regionHeight - _i_bottomBarHeight - _i_regionStartY);

            //
            // play + record
            //
            _rect_play = new Rectangle(
                    _rect_background.Right - (_i_itemSize / 8 * 6) + _i_itemOffsetX, _rect_background.Y + (_rect_background.Height / 2) + _i_itemSize / 8,
                    _i_itemSize / 8 * 5, _i_itemSize / 8 * 5);
            // Button sizes use integer division before multiplying. With _i_itemSize 96, for
            // example, 96 / 8 = 12, so each button is 60 square, sits 72 left of the panel's right
            // edge, and is separated from the next by 12. Play starts 12 below the panel's
            // vertical middle, and record and help follow beneath it.
            _rect_record = new Rectangle(
                    _rect_background.Right - (_i_itemSize / 8 * 6) + _i_itemOffsetX, _rect_play.Bottom + _i_itemSize / 8,
                    _i_itemSize / 8 * 5, _i_itemSize / 8 * 5);
            _rect_help = new Rectangle(
                    _rect_background.Right - (_i_itemSize / 8 * 6) + _i_itemOffsetX, _rect_record.Bottom + _i_itemSize / 8,
                    _i_itemSize / 8 * 5, _i_itemSize / 8 * 5);

            //
            // help
            //
            _s_helpText[0] = "X: 9.99";
            _s_helpText[1] = "Y: 9.99";
            _s_helpText[2] = "Z: 9.99";

            // The sample strings have the widest shape a clamped value takes with the F2 format
            // used in EVT_DRAW, so the measured heights fit the live readouts.
            Size[] helpSize = new Size[3];
            for (int i = 0; i <= 2; i++)
            {
                helpSize[i] = utilities.GetStringRectangle(this, _s_helpText[i], tinyRegF);
            }

            // The three readouts stack at the top of the button column, 5 * _d_factor apart, each
            // 6/8 of an item wide (72 when _i_itemSize is 96).
            _rect_helpText[0] = new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_background.Y + (int)(5 * _d_factor), _i_itemSize / 8 * 6, helpSize[0].Height);
            _rect_helpText[1] = new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_helpText[0].Bottom + (int)(5 * _d_factor), _i_itemSize / 8 * 6, helpSize[1].Height);
            _rect_helpText[2] = new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_helpText[1].Bottom + (int)(5 * _d_factor), _i_itemSize / 8 * 6, helpSize[2].Height);
        }

        /// <summary>
        /// Because this adds a Tick handler, calling it more than once would run SensorUpdate
        /// several times per tick. It is called once, from the constructor.
        /// </summary>
        private void Timer()
        {
            // checking sensor
            tmrUpdate.Interval = 100;
            // The timer stays off until play or record turns it on.
            tmrUpdate.Enabled = false;
            tmrUpdate.Tick += new EventHandler(SensorUpdate);
        }

        public override void EVT_DOWN(int MouseX, int MouseY)
        {
            // A 4x4 square at the pointer stands in for the touch point in every IntersectsWith
            // test.
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_MOVE(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_UP(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);

            //
            // user action
            //
            {
                if (rect.IntersectsWith(_rect_back))
                {
                    // The previous screen slides in from the right before this form hides.
                    _ANIMATEOPEN(_bForm_previousScreen, SLIDEDIRECTION.Right);
                    this.Hide();
                }
                else if (rect.IntersectsWith(_rect_exit))
                {
                    Application.Exit();
                }
            }

            //
            // play?
            //
            if (rect.IntersectsWith(_rect_play))
            {
                // Play toggles the flag and the timer together. Stopping play also stops logging,
                // because SensorUpdate needs both flags.
                if (!_b_play)
                {
                    _b_play = true;
                    tmrUpdate.Enabled = true;
                }
                else
                {
                    _b_play = false;
                    tmrUpdate.Enabled = false;
                }
            }

            //
            // record?
            //
            if (rect.IntersectsWith(_rect_record))
            {
                if (!_b_record)
                {
                    // Starting a recording also turns on play and the timer, since samples arrive
                    // only on timer ticks.
                    _b_record = true;

                    _b_play = true;
                    tmrUpdate.Enabled = true;
                }
                else
                {
                    // Stopping a recording leaves play and the timer running, so the graphs keep
                    // scrolling.
                    _b_record = false;
                }
            }

            //
            // help?
            //
            if (rect.IntersectsWith(_rect_help))
            {
                // The help window gets five lines from the ini file, with an empty string between
                // the axis names and the note.
                HELP newHelp = new HELP(
                   new string[] {
                        BASE_FORM.GetValueFromIni("mtb_xaxis"),
                        BASE_FORM.GetValueFromIni("mtb_yaxis"),
                        BASE_FORM.GetValueFromIni("mtb_zaxis"),
                        "",
                        BASE_FORM.GetValueFromIni("mtb_note_axis")
                    }
                );

                //
                // user action
                //
                newHelp.Show();
            }

            // This repaints after every release, so button states change even when no button was
            // hit.
            Invalidate();
        }

        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                //
                // draw background
                //
                if (_bmp_background != null)
                {
                    // The bitmap is stretched from its full size to the whole screen, shifted by
                    // _i_itemOffsetX.
                    g.DrawImage(_bmp_background, new Rectangle(
                             _i_itemOffsetX, 0,
                             _i_screenWidth, _i_screenHeight),
                             new Rectangle(
                             0, 0,
                             _bmp_background.Width, _bmp_background.Height),
                             GraphicsUnit.Pixel);
                }

                //
                // back
                //
                g.FillRectangle(whiteBrush, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));
                DrawText(BASE_FORM.GetValueFromIni("mtb_back"), new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height), smallBF, blackBrush, TextDirection.Center, g);
                g.DrawRectangle(options._blackPen, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));

                //
                // exit
                //
                g.FillRectangle(whiteBrush, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));
                DrawText(BASE_FORM.GetValueFromIni("mtb_exit"), new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height), smallBF, blackBrush, TextDirection.Center, g);
                g.DrawRectangle(options._blackPen, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));

                //
                // background
                //
                g.FillRectangle(whiteBrush, new Rectangle(_rect_background.X + _i_itemOffsetX, _rect_background.Y, _rect_background.Width, _rect_background.Height));
                g.DrawRectangle(options._blackLinePen_2, new Rectangle(_rect_background.X + _i_itemOffsetX, _rect_background.Y, _rect_background.Width, _rect_background.Height));
                // This horizontal line at half the panel height is the zero line that SensorUpdate
                // maps a reading of 0 onto.
                g.DrawLine(options._blackLinePen_2,
                    _rect_background.X + _i_itemOffsetX, _rect_background.Y + (_rect_background.Height / 2), _rect_background.Right + _i_itemOffsetX, _rect_background.Y + (_rect_background.Height / 2));

                // The graphs and readouts are drawn only while _i_itemOffsetX is 0. The point
                // arrays carry no draw-time offset, while every other element here adds one.
                if (_i_itemOffsetX == 0)
                {
                    // x-axis
                    using (Pen pen = new Pen(Color.Red, 2.0f)) { g.DrawLines(pen, _p_xPoints); }
                    // gvec has already been clamped in place by SensorUpdate, so the readout shows
                    // the clamped value that was plotted.
                    DrawText("X: " + gsen.gvec.X.ToString("F2"), new Rectangle(_rect_helpText[0].X + _i_itemOffsetX, _rect_helpText[0].Y, _rect_helpText[0].Width, _rect_helpText[0].Height), tinyRegF, redBrush, TextDirection.Left, g);

                    // y-axis
                    using (Pen pen = new Pen(Color.Green, 2.0f)) { g.DrawLines(pen, _p_yPoints); }
                    DrawText("Y: " + gsen.gvec.Y.ToString("F2"), new Rectangle(_rect_helpText[1].X + _i_itemOffsetX, _rect_helpText[1].Y, _rect_helpText[1].Width, _rect_helpText[1].Height), tinyRegF, greenBrush, TextDirection.Left, g);

                    // z-axis
                    using (Pen pen = new Pen(Color.Blue, 2.0f)) { g.DrawLines(pen, _p_zPoints); }
                    DrawText("Z: " + gsen.gvec.Z.ToString("F2"), new Rectangle(_rect_helpText[2].X + _i_itemOffsetX, _rect_helpText[2].Y, _rect_helpText[2].Width, _rect_helpText[2].Height), tinyRegF, blueBrush, TextDirection.Left, g);
                }
         
                //
                // play
                //
                if (this._b_play)
                {
                    // background
                    utilities.DrawRoundedRectangle(g,
                        options._blackPen, options._itemColorPressed,
                        new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_play.Y, _rect_play.Width, _rect_play.Height),
                        new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, "",
                        hugeBF, options._itemFontColorPressed, utilities.TextDirection.Center);

                    // While playing, the button is drawn pressed with a black square inset 8 *
                    // _d_factor on each side. Otherwise it is drawn unpressed with a green
                    // right-pointing triangle.
                    g.FillRectangle(blackBrush, new Rectangle(_rect_play.X + (int)(8 * _d_factor) + _i_itemOffsetX, _rect_play.Y + (int)(8 * _d_factor),
                            _rect_play.Width - (int)(16 * _d_factor), _rect_play.Height - (int)(16 * _d_factor)));
                }
                // play
                else
                {
                    // background
                    utilities.DrawRoundedRectangle(g,
                        options._blackPen, options._itemColor,
                        new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_play.Y, _rect_play.Width, _rect_play.Height),
                        new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, "",
                        hugeBF, options._itemFontColor, utilities.TextDirection.Center);

                    utilities.DrawTriangle(g, options._blackPen, Color.Green,
                        new Rectangle(_rect_play.X + _i_itemOffsetX, _rect_play.Y,
                            _rect_play.Width, _rect_play.Height),
                            (int)(8 * _d_factor), utilities.TriangleDirection.Right);
                }

                //
                // record
                //
                if (!this._b_record)
                {
                    // background
                    utilities.DrawRoundedRectangle(g,
                        options._blackPen, options._itemColor,
                        new Rectangle(_rect_record.X + _i_itemOffsetX, _rect_record.Y, _rect_record.Width, _rect_record.Height),
                        new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, "",
                        hugeBF, options._itemFontColor, utilities.TextDirection.Center);
                }
                else
                {
                    // background
                    utilities.DrawRoundedRectangle(g,
                        options._blackPen, options._itemColorPressed,
                        new Rectangle(_rect_record.X + _i_itemOffsetX, _rect_record.Y, _rect_record.Width, _rect_record.Height),
                        new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, "",
                        hugeBF, options._itemFontColorPressed, utilities.TextDirection.Center);
                }

                // The red circle is drawn in both record states; only the button background colour
                // shows whether recording is on.
                g.FillEllipse(redBrush, new Rectangle(_rect_record.X + (int)(8 * _d_factor) + _i_itemOffsetX, _rect_record.Y + (int)(8 * _d_factor),
                            _rect_record.Width - (int)(16 * _d_factor), _rect_record.Height - (int)(16 * _d_factor)));
                g.DrawEllipse(options._blackPen, new Rectangle(_rect_record.X + (int)(8 * _d_factor) + _i_itemOffsetX, _rect_record.Y + (int)(8 * _d_factor),
                            _rect_record.Width - (int)(16 * _d_factor), _rect_record.Height - (int)(16 * _d_factor)));

                //
                // ?
                //
                utilities.DrawRoundedRectangle(g,
                    options._blackPen, options._itemColor,
                    new Rectangle(_rect_help.X + _i_itemOffsetX, _rect_help.Y, _rect_help.Width, _rect_help.Height),
                    new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, "?",
                    hugeBF, options._itemFontColor, utilities.TextDirection.Center);
            }
        }

        private void SensorUpdate(Object sender, EventArgs e)
        {
            gsen.gvec = gsen.HTCSensor.GetGVector();

            int iSize = _p_xPoints.Length;
            double dStep = (double)_rect_background.Width / iSize;
            // The pixels per unit of reading are half the panel height minus a 5 * _d_factor
            // margin, divided by 9.8. The half height uses integer division before the
            // subtraction.
            double dGRatio = ((_rect_background.Height / 2) - (5 * _d_factor)) / _CONST_SENSOR;
            int iCenter = _rect_background.Height / 2;
            // Layout sets _rect_background.Y to _i_regionStartY, so adding this offset places
            // values relative to the panel's top.
            int iMenuOffset = _i_regionStartY;

            //
            // update
            //
            for (int i = iSize - 1; i > 0; i--)
            {
                _p_xPoints[i].X = (int)(_rect_background.X + dStep * i);
                _p_xPoints[i].Y = _p_xPoints[i - 1].Y;

                _p_yPoints[i].X = (int)(_rect_background.X + dStep * i);
                _p_yPoints[i].Y = _p_yPoints[i - 1].Y;

                _p_zPoints[i].X = (int)(_rect_background.X + dStep * i);
                _p_zPoints[i].Y = _p_zPoints[i - 1].Y;
            }

            // x-axis
            _p_xPoints[0].X = (int)(_rect_background.X + dStep);
            if (gsen.gvec.X > _CONST_SENSOR)
            {
                // Clamping writes back into gsen.gvec, so the readouts and the log both see the
                // clamped value.
                gsen.gvec.X = _CONST_SENSOR;
            }
            if (gsen.gvec.X < (-_CONST_SENSOR))
            {
                gsen.gvec.X = (-_CONST_SENSOR);
            }
            // The reading is negated because screen Y grows downward. For example, with a panel
            // height of 300, a factor of 1.6 and a start Y of 32, the ratio is 142 / 9.8. A
            // reading of 9.8 then gives -142 + 150 = 8, plus 32 = 40, which is 8 pixels below the
            // panel's top.
            _p_xPoints[0].Y = (int)((-gsen.gvec.X * dGRatio) + iCenter) + iMenuOffset;

            // y-axis
            _p_yPoints[0].X = (int)(_rect_background.X + dStep);
            if (gsen.gvec.Y > _CONST_SENSOR)
            {
                gsen.gvec.Y = _CONST_SENSOR;
            }
            if (gsen.gvec.Y < (-_CONST_SENSOR))
            {
                gsen.gvec.Y = (-_CONST_SENSOR);
            }
            _p_yPoints[0].Y = (int)((-gsen.gvec.Y * dGRatio) + iCenter) + iMenuOffset;

            // z-axis
            _p_zPoints[0].X = (int)(_rect_background.X + dStep);
            if (gsen.gvec.Z > _CONST_SENSOR)
            {
                gsen.gvec.Z = _CONST_SENSOR;
            }
            if (gsen.gvec.Z < (-_CONST_SENSOR))
            {
                gsen.gvec.Z = (-_CONST_SENSOR);
            }
            _p_zPoints[0].Y = (int)((-gsen.gvec.Z * dGRatio) + iCenter) + iMenuOffset;

            //
            // record log
            //
            if (_b_play && _b_record)
            {
                if (!Directory.Exists(path + @"/logfiles/"))
                {
                    Directory.CreateDirectory(path + @"/logfiles/");
                }

                // The log file is named by today's date in yyyyMMdd form under path/logfiles.
                // Finding it already present switches the writer to append, so an earlier
                // session's file is not overwritten.
                if (File.Exists(path + "/logfiles/" + DateTime.Now.Date.ToString("yyyyMMdd") + "_sensor.log"))
                {
                    _b_alreadyRecorded = true;
                }

                // The file is opened and closed on every 100 ms tick, using the 1252 code page.
                StreamWriter sw_Log = new StreamWriter(path + "/logfiles/" + DateTime.Now.Date.ToString("yyyyMMdd") + "_sensor.log", _b_alreadyRecorded, System.Text.Encoding.GetEncoding(1252));

                try
                {
                    // Each line holds the time of day and the three clamped values in the default
                    // ToString format for the current culture.
                    sw_Log.WriteLine(
                        DateTime.Now.TimeOfDay.ToString()
                        + " | [Axis X] " + gsen.gvec.X.ToString()
                        + " | [Axis Y] " + gsen.gvec.Y.ToString()
                        + " | [Axis Z] " + gsen.gvec.Z.ToString());
                }
                finally
                {
                    if (sw_Log != null)
                        sw_Log.Dispose();
                }

                // From here on, every tick appends, including writes to a file for a later date.
                _b_alreadyRecorded = true;
            }

            this.Invalidate();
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

        /// <summary>
        /// The title set here ends with a separator, and the constructor appends the ini-file name
        /// to it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;

            // 
            // SHOCK_SENSOR
            // 
            this.Text = "mToolbox - ";
            this.AutoScroll = true;
        }
        #endregion
    }
}
