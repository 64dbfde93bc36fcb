/*
 * Shows either an on-screen ruler in centimetres and inches or a tilt gauge fed by a G-sensor,
 * both scaled by a pixels-per-inch value. Until that value exists, the screen asks for the display
 * diagonal. CalculateResolution filters the typed text, derives the value from the primary
 * screen's pixel diagonal and stores it under "PixelPerInch". Ruler reads the stored value on a
 * later paint. Touch events only record a small hit rectangle; EVT_UP changes the mode flags and
 * invalidates, and EVT_DRAW repaints from those flags using rectangles computed by Layout. While
 * the angle view is shown and not held, a 100 ms timer polls the sensor and forces repaints.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using System.Drawing;
#endregion

namespace mToolbox
{
    /// <summary>
    /// The mode comes from five flags. _b_screen chooses between setup and measuring, _b_ruler
    /// between ruler and angle view, and _b_inch decides which scale sits at the left edge. _b_hold
    /// freezes the angle reading, and _b_hide collapses the menu.
    /// </summary>
    public class RULER : BASE_FORM
    {
        #region Constructor

        /// <summary>
        /// The order matters. The TextChanged handler is attached before Text is assigned, Timer
        /// only configures the timer, and Layout needs the screen metrics before the first paint.
        /// </summary>
        public RULER()
        {
            InitializeComponent();
            // The double buffer is sized to the full primary screen bounds, not to the form.
            _DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            // The screen that was active when this one was built is remembered, so Back can slide
            // to it again.
            _bForm_previousScreen = Program.SELECTION;

            try
            {
                // If the image cannot be loaded, the exception is swallowed and _bmp_background
                // stays null. EVT_DRAW checks for null and then simply draws no background.
                _bmp_background = new Bitmap(path + "/gfx/background.png");
            }
            catch (Exception) { }

            // Because the handler is attached first, assigning Text on the next line already runs
            // OnTextChange. That sets _s_input to the prompt string, which the setup view shows
            // inside the input box.
            tbTextInput.TextChanged += new EventHandler(OnTextChange);
            tbTextInput.Text = GetValueFromIni("mtb_insert");

            // The tick handler is attached but the timer stays disabled. Since _b_ruler starts
            // true, sensor polling begins only when the user switches to the angle view.
            Timer();
            Layout();
            // The localized text is appended to the "mToolBox - " title set in
            // InitializeComponent.
            this.Text += GetValueFromIni("mtb_rulerangle");

            this.Disposed += new EventHandler(RULER_Disposed);
            this.Resize += new EventHandler(RULER_Resize);
        }

        /// <summary>
        /// Releases the sensor, the update timer and the background bitmap once the form raises
        /// Disposed. The bitmap is null-checked because its load may have failed in the
        /// constructor.
        /// </summary>
        private void RULER_Disposed(object sender, EventArgs e)
        {
            this.gsen.Sensor_Dispose();

            this.tmrUpdate.Dispose();
            this.tmrUpdate = null;

            if (_bmp_background != null)
            {
                _bmp_background.Dispose();
                _bmp_background = null;
            }
        }

        private void RULER_Resize(object sender, EventArgs e)
        {
            // Layout is rerun only when the cached screen size differs from the current primary
            // screen bounds. A resize that keeps the screen size leaves all rectangles unchanged.
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Computes every hit and draw rectangle from _i_itemSize, _d_factor, the screen size and
        /// _i_ppi. The rectangles are kept in unshifted coordinates: drawing adds _i_itemOffsetX to
        /// X, while EVT_UP tests taps against them directly. Most terms divide before multiplying,
        /// so remainders are dropped. With _i_itemSize 100, _i_itemSize / 8 * 3 is 12 * 3 = 36, not
        /// 37. Layout must run again whenever _i_ppi changes, because the angle labels depend on
        /// it.
        /// </summary>
        private void Layout()
        {
            Size _s_setup = utilities.GetStringRectangle(this, GetValueFromIni("mtb_ruler_setup"), this.smallRF);
            Size _s_screen = utilities.GetStringRectangle(this, GetValueFromIni("mtb_screendiagonal"), this.smallBF);
            Size _s_input = utilities.GetStringRectangle(this, GetValueFromIni("mtb_insert"), this.smallBF);
            // The setup text block starts at the region origin, spans the region width and is 150
            // scaled pixels tall.
            _rect_setup = new Rectangle(_i_regionStartX, _i_regionStartY, _i_regionWidth, (int)(150 * _d_factor));

            // The diagonal label sits 12.5 scaled pixels below the setup block. It is as wide as
            // its text and 10 scaled pixels taller than it.
            _rect_screen = new Rectangle(_i_regionStartX, _rect_setup.Bottom + (int)(12.5 * _d_factor), _s_screen.Width, _s_screen.Height + (int)(10 * _d_factor));
            // The input box is right-aligned on the same row. Its right edge lies _i_regionStartX
            // from the screen edge, and its width is the prompt text width plus 15 scaled pixels.
            _rect_input = new Rectangle(_i_screenWidth - (_i_regionStartX) - (_s_input.Width + (int)(15 * _d_factor)), _rect_setup.Bottom + (int)(12.5 * _d_factor), _s_input.Width + (int)(15 * _d_factor), _s_screen.Height + (int)(10 * _d_factor));
            _rect_calculate = new Rectangle(_i_regionStartX, _rect_input.Bottom + (int)(12.5 * _d_factor), _i_regionWidth, _i_itemSize);
            
            // The ruler tab and the angle tab form a stack of equal size. The angle tab's Y is the
            // ruler tab's Y plus its height, so the two touch. EVT_DRAW gives them top and bottom
            // rounded corners to match. With _i_itemSize 96, the ruler tab is X = width - 168, Y
            // 36, 144 wide and 60 tall.
            _rect_ruler = new Rectangle(_i_screenWidth - ((_i_itemSize / 4) * 7), _i_itemSize / 8 * 3, (_i_itemSize / 4) * 6, (_i_itemSize / 8) * 5);
            _rect_angle = new Rectangle(_i_screenWidth - ((_i_itemSize / 4) * 7), _i_itemSize / 8 * 3 + ((_i_itemSize / 8) * 5), (_i_itemSize / 4) * 6, (_i_itemSize / 8) * 5);

            // cm, inch and hold share the row below the tabs. With _i_itemSize 96, cm spans
            // width-168 to width-96 and inch spans width-96 to width-24, so they join edge to
            // edge. Hold spans width-120 to width-24. Hold is only active in the angle view, where
            // cm and inch are hidden.
            _rect_cm = new Rectangle(_i_screenWidth - (_i_itemSize / 8 * 12) - (_i_itemSize / 4), (_i_itemSize / 8 * 3) + (_i_itemSize / 8 * 10) + (int)(25 * _d_factor), (_i_itemSize / 8) * 6, (_i_itemSize / 8) * 5);
            _rect_inch = new Rectangle(_i_screenWidth - (_i_itemSize / 8 * 6) - (_i_itemSize / 4), (_i_itemSize / 8 * 3) + (_i_itemSize / 8 * 10) + (int)(25 * _d_factor), (_i_itemSize / 8) * 6, (_i_itemSize / 8) * 5);
            _rect_hold = new Rectangle(_i_screenWidth - (_i_itemSize / 8 * 8) - (_i_itemSize / 4), (_i_itemSize / 8 * 3) + (_i_itemSize / 8 * 10) + (int)(25 * _d_factor), (_i_itemSize / 8) * 8, (_i_itemSize / 8) * 5);

            // Calibrate and calculation are stacked 35 scaled pixels above the bottom edge. They
            // start 10/8 and 5/8 of an item above it and are 4/8 tall, which leaves a 1/8 gap
            // between them.
            _rect_calibrate = new Rectangle(_i_screenWidth - (_i_itemSize / 4 * 7), _i_screenHeight - (int)(35 * _d_factor) - (_i_itemSize / 8 * 10), (_i_itemSize / 4) * 6, (_i_itemSize / 8) * 4);
            _rect_calculation = new Rectangle(_i_screenWidth - (_i_itemSize / 4 * 7), _i_screenHeight - (int)(35 * _d_factor) - (_i_itemSize / 8 * 5), (_i_itemSize / 4) * 6, (_i_itemSize / 8) * 4);

            // The X and Y readouts sit just above and just below the protractor pivot at y = 25
            // scaled + _i_ppi, so they follow the radius whenever _i_ppi changes.
            _rect_xAngle = new Rectangle(_i_ppi / 4, (int)(25 * _d_factor) + _i_ppi - (int)(20 * _d_factor), _i_ppi / 2, (int)(15 * _d_factor));
            _rect_yAngle = new Rectangle(_i_ppi / 4, (int)(25 * _d_factor) + _i_ppi + (int)(5 * _d_factor), _i_ppi / 2, (int)(15 * _d_factor));
        }

        /// <summary>
        /// Ticks come about ten times a second on the UI thread and start disabled; EVT_UP toggles
        /// Enabled. Each call adds another Tick subscription, so this is called once, from the
        /// constructor.
        /// </summary>
        public void Timer()
        {
            tmrUpdate.Interval = 100;
            tmrUpdate.Enabled = false;
            tmrUpdate.Tick += new EventHandler(SensorUpdate);
        }

        #region Events

        /// <summary>
        /// Press and move only track a 4x4 hit rectangle at the pointer; every action happens on
        /// release.
        /// </summary>
        public override void EVT_DOWN(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_MOVE(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        /// <summary>
        /// The checks below are separate if-groups tested in sequence against one tap, so a later
        /// group sees flags changed by an earlier one. For example, a tap on the ruler tab sets
        /// _b_ruler true, and the hold group, which needs _b_ruler false, is then skipped for that
        /// same tap.
        /// </summary>
        public override void EVT_UP(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);

            // The input box and the calculate button react only while no pixels-per-inch value is
            // known.
            if (!_b_screen && rect.IntersectsWith(_rect_input))
            {
                tbTextInput.Focus();
                tbTextInput.SelectAll();
                // The ip component is enabled and focus is set again after it, with the text fully
                // selected so typing replaces it.
                this.ip.Enabled = true;
                tbTextInput.Focus();
            }
            else if (!_b_screen && rect.IntersectsWith(_rect_calculate))
            {
                // Only a fixed band is invalidated here. CalculateResolution invalidates the whole
                // form once it succeeds.
                this.Invalidate(new Rectangle(_i_itemSize / 6, 500, this.Width - (_i_itemSize / 3), _i_itemSize));
                CalculateResolution();
            }

            // The ruler and angle tabs react even in setup mode, although they are drawn only when
            // _b_screen is true. Switching to the ruler stops sensor polling.
            if (!_b_ruler && rect.IntersectsWith(_rect_ruler))
            {
                _b_ruler = true;
                tmrUpdate.Enabled = false;
                this.Invalidate();
            }
            else if (_b_ruler && rect.IntersectsWith(_rect_angle))
            {
                _b_ruler = false;
                // Returning to the angle view resumes polling only when hold is off, so a held
                // reading stays frozen.
                if (!_b_hold)
                {
                    tmrUpdate.Enabled = true;
                }
                this.Invalidate();
            }

            // Each branch needs the opposite unit to be selected, so tapping the unit already
            // chosen changes nothing and causes no repaint.
            if (_b_ruler && _b_inch && rect.IntersectsWith(_rect_cm))
            {
                _b_inch = false;
                this.Invalidate();
            }
            else if (_b_ruler && !_b_inch && rect.IntersectsWith(_rect_inch))
            {
                _b_inch = true;
                this.Invalidate();
            }

            // Hold flips its state on each tap in the angle view.
            if (!_b_ruler && rect.IntersectsWith(_rect_hold))
            {
                if (!_b_hold)
                {
                    _b_hold = true;
                }
                else
                {
                    _b_hold = false;
                }
                // The timer runs exactly when hold is off: this assigns the negation of _b_hold.
                tmrUpdate.Enabled =! _b_hold;
                this.Invalidate();
            }

            if (_b_screen && !_b_ruler && rect.IntersectsWith(_rect_calibrate))
            {
                // Calibration is offered only in the angle view once the pixels-per-inch value is
                // known, which matches where the button is drawn.
                gsen.GSensor_Calibration();
            }
            // Deletes the stored pixels-per-inch value and returns to setup. Resetting Text fires
            // OnTextChange, so the input box shows the prompt again.
            if (_b_screen && rect.IntersectsWith(_rect_calculation))
            {
                _b_screen = false;
                mTB.DeleteValue("PixelPerInch");
                tbTextInput.Text = GetValueFromIni("mtb_insert");
                this.Invalidate();
            }

            // With the menu shown, the hide, back and exit areas react. With it hidden, only the
            // hide toggle does.
            if (!_b_hide)
            {
                if (rect.IntersectsWith(_rect_hide))
                {
                    _b_hide = true;
                    this.Invalidate();
                }
                else if (rect.IntersectsWith(_rect_back))
                {
                    // Back slides the remembered previous screen in from the right and hides this
                    // form without disposing it.
                    _ANIMATEOPEN(_bForm_previousScreen, SLIDEDIRECTION.Right);
                    this.Hide();
                }
                else if (rect.IntersectsWith(_rect_exit))
                {
                    Application.Exit();
                }
            }
            else
            {
                if (rect.IntersectsWith(_rect_hide))
                {
                    _b_hide = false;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Paints in layers: the background stretched to the screen, then either the setup view or
        /// a measuring view, then the menu on top. Every rectangle is shifted by _i_itemOffsetX, so
        /// the whole screen can be drawn with a horizontal offset.
        /// </summary>
        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                if (_bmp_background != null)
                {
                    g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX, 0, _i_screenWidth, _i_screenHeight), new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel);
                }

                #region Drawing Touch Items
                // Ruler draws the setup view. If it finds a stored value, it switches to a
                // measuring view and requests another paint.
                if (!_b_screen)
                {
                    Ruler(g);
                }
                else
                {
                    // In both measuring views, the selected tab uses the pressed colours and the
                    // other tab the normal colours.
                    utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_calculation.X + _i_itemOffsetX, _rect_calculation.Y, _rect_calculation.Width, _rect_calculation.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, GetValueFromIni("mtb_calculation"), tinyRegF, options._itemFontColor, utilities.TextDirection.Center);

                    if (_b_ruler)
                    {
                        utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColorPressed, new Rectangle(_rect_ruler.X + _i_itemOffsetX, _rect_ruler.Y, _rect_ruler.Width, _rect_ruler.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.TopAll, GetValueFromIni("mtb_ruler"), smallBF, options._itemFontColorPressed, utilities.TextDirection.Center);
                        utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_angle.X + _i_itemOffsetX, _rect_angle.Y, _rect_angle.Width, _rect_angle.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.BottomAll, GetValueFromIni("mtb_angle"), smallBF, options._itemFontColor, utilities.TextDirection.Center);

                        if (!_b_inch)
                        {
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColorPressed, new Rectangle(_rect_cm.X + _i_itemOffsetX, _rect_cm.Y, _rect_cm.Width, _rect_cm.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.LeftAll, GetValueFromIni("mtb_cm"), smallBF, options._itemFontColorPressed, utilities.TextDirection.Center);
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_inch.X + _i_itemOffsetX, _rect_inch.Y, _rect_inch.Width, _rect_inch.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.RightAll, GetValueFromIni("mtb_inch"), smallBF, options._itemFontColor, utilities.TextDirection.Center);
                        }
                        else
                        {
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_cm.X + _i_itemOffsetX, _rect_cm.Y, _rect_cm.Width, _rect_cm.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.LeftAll, GetValueFromIni("mtb_cm"), smallBF, options._itemFontColor, utilities.TextDirection.Center);
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColorPressed, new Rectangle(_rect_inch.X + _i_itemOffsetX, _rect_inch.Y, _rect_inch.Width, _rect_inch.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.RightAll, GetValueFromIni("mtb_inch"), smallBF, options._itemFontColorPressed, utilities.TextDirection.Center);
                        }

                        // The scales are drawn after the buttons of the ruler view.
                        DrawRules(g);
                    }
                    else
                    {
                        utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_ruler.X + _i_itemOffsetX, _rect_ruler.Y, _rect_ruler.Width, _rect_ruler.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.TopAll, GetValueFromIni("mtb_ruler"), smallBF, options._itemFontColor, utilities.TextDirection.Center);
                        utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColorPressed, new Rectangle(_rect_angle.X + _i_itemOffsetX, _rect_angle.Y, _rect_angle.Width, _rect_angle.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.BottomAll, GetValueFromIni("mtb_angle"), smallBF, options._itemFontColorPressed, utilities.TextDirection.Center);

                        utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_calibrate.X + _i_itemOffsetX, _rect_calibrate.Y, _rect_calibrate.Width, _rect_calibrate.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, GetValueFromIni("mtb_calibrate"), tinyRegF, options._itemFontColor, utilities.TextDirection.Center);
                        // The protractor is drawn between the calibrate button and the hold
                        // button.
                        DrawAngle(g);

                        // The hold button uses the pressed colours while a reading is frozen.
                        if (!_b_hold)
                        {
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_hold.X + _i_itemOffsetX, _rect_hold.Y, _rect_hold.Width, _rect_hold.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, GetValueFromIni("mtb_hold"), smallBF, options._itemFontColor, utilities.TextDirection.Center);
                        }
                        else
                        {
                            utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColorPressed, new Rectangle(_rect_hold.X + _i_itemOffsetX, _rect_hold.Y, _rect_hold.Width, _rect_hold.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, GetValueFromIni("mtb_hold"), smallBF, options._itemFontColorPressed, utilities.TextDirection.Center);
                        }
                    }
                }
                #endregion

                #region Drawing Menu
                // Back and exit are drawn as plain white boxes with black outlines and centred
                // text.
                if (!_b_hide)
                {
                    g.FillRectangle(whiteBrush, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));
                    DrawText(GetValueFromIni("mtb_back"), new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height), smallBF, blackBrush, TextDirection.Center, g);
                    g.DrawRectangle(options._blackPen, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));

                    g.FillRectangle(whiteBrush, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));
                    DrawText(GetValueFromIni("mtb_exit"), new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height), smallBF, blackBrush, TextDirection.Center, g);
                    g.DrawRectangle(options._blackPen, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));
                }

                // The hide toggle is a red triangle pointing down while the menu shows and a green
                // one pointing up while it is hidden.
                if (!_b_hide)
                {
                    utilities.DrawTriangle(g, options._blackPen, Color.Red, new Rectangle(_rect_hide.X + _i_itemOffsetX, _rect_hide.Y, _rect_hide.Width, _rect_hide.Height), 0, utilities.TriangleDirection.Buttom);
                }
                else
                {
                    utilities.DrawTriangle(g, options._blackPen, Color.Green, new Rectangle(_rect_hide.X + _i_itemOffsetX, _rect_hide.Y, _rect_hide.Width, _rect_hide.Height), 0, utilities.TriangleDirection.Top);
                }

                #endregion
            }
        }

        /// <summary>
        /// Without a stored "PixelPerInch" value, this draws the setup form. With one, it loads the
        /// value, switches to a measuring view, relays out and invalidates, so a value saved in an
        /// earlier session takes effect on the first paint. The (int) cast unboxes the stored
        /// object, which CalculateResolution writes as an int.
        /// </summary>
        private void Ruler(Graphics g)
        {
            if (mTB.GetValue("PixelPerInch") == null)
            {
                g.DrawString(GetValueFromIni("mtb_ruler_setup"), this.smallRF, blackBrush, new Rectangle(_rect_setup.X + _i_itemOffsetX, _rect_setup.Y, _rect_setup.Width, _rect_setup.Height));

                DrawText(GetValueFromIni("mtb_screendiagonal"), new Rectangle(_rect_screen.X + _i_itemOffsetX, _rect_screen.Y, _rect_screen.Width, _rect_screen.Height), smallBF, blackBrush, TextDirection.Left, g);
                utilities.DrawRoundedRectangle(g, options._blackPen, Color.LightGray, new Rectangle(_rect_input.X + _i_itemOffsetX, _rect_input.Y, _rect_input.Width, _rect_input.Height), new Size(_i_cornerSmall, _i_cornerSmall), utilities.RectangleCorners.All, null, null, null, utilities.TextDirection.None);
                // _s_input holds the live textbox text, mirrored by OnTextChange, so the box shows
                // what the user types.
                DrawText(_s_input, new Rectangle(_rect_input.X + _i_itemOffsetX, _rect_input.Y, _rect_input.Width, _rect_input.Height), smallBF, blackBrush, TextDirection.Center, g);
                utilities.DrawRoundedRectangle(g, options._blackPen, options._itemColor, new Rectangle(_rect_calculate.X + _i_itemOffsetX, _rect_calculate.Y, _rect_calculate.Width, _rect_calculate.Height), new Size(_i_cornerBig, _i_cornerBig), utilities.RectangleCorners.All, GetValueFromIni("mtb_calculate"), bigBF, options._itemFontColor, utilities.TextDirection.Center);
            }
            else
            {
                _b_screen = true;
                _i_ppi = (int)mTB.GetValue("PixelPerInch");
                Layout();
                this.Invalidate();
            }
        }

        /// <summary>
        /// Builds _s_result by dropping every character of the input that matches one of the first
        /// 96 characters of ignoredChars; everything else passes unchanged. The period is not in
        /// that list, so "3.5in" becomes "3.5". The comma is in the list, so "3,5" becomes "35".
        /// </summary>
        private void CheckInput()
        {
            _s_result = "";
            string ignoredChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZäüöÄÜÖ!\"§$%&/()=?°^`´²³{[]}\\+#,-~*';:_<>|@€µ ";
            bool isIgnored = false;

            foreach (char c in tbTextInput.Text)
            {
                isIgnored = false;

                // Substring(i, 1) requires ignoredChars to have at least 96 characters. The scan
                // continues after a match, which does not change the result.
                for (int i = 0; i != 96; i++)
                {
                    if (c == Convert.ToChar(ignoredChars.Substring(i, 1)))
                    {
                        isIgnored = true;
                    }
                }

                if (!isIgnored)
                {
                    _s_result += c;
                }
                else
                {
                    _s_result = _s_result ?? "";
                }
            }
        }

        /// <summary>
        /// Mirrors the textbox into _s_input and repaints everything, so the drawn box follows
        /// every keystroke.
        /// </summary>
        private void OnTextChange(object sender, EventArgs e)
        {
            _s_input = tbTextInput.Text;
            this.Invalidate();
        }

        /// <summary>
        /// Pixels per inch is the pixel length of the screen diagonal divided by the entered
        /// diagonal in inches. For an 800x480 screen and an entry of 2.8, sqrt(640000 + 230400) =
        /// 932.95, and 932.95 / 2.8 = 333.2, so 333 is stored. Any exception, including one from
        /// parsing, is caught and shown in a message box, and nothing is stored.
        /// </summary>
        private void CalculateResolution()
        {
            Cursor.Current = Cursors.WaitCursor;
            CheckInput();

            double width, height, digits;
            width = Screen.PrimaryScreen.Bounds.Width;
            height = Screen.PrimaryScreen.Bounds.Height;

            try
            {
                if (_s_result != "")
                {
                    // Parsing uses the current culture, so whether "." acts as the decimal
                    // separator depends on the device settings. A string like "1.2.3" throws and
                    // is reported by the catch.
                    digits = Convert.ToDouble(_s_result);

                    // The entry is normalised into the range 1 to 10 inches. Values below 1 are
                    // multiplied by ten once, and values above 10 are divided by ten until they
                    // fit: "28" and "280" both become 2.8, and "0.28" becomes 2.8. An entry of 0
                    // stays 0, the division yields infinity, and Convert.ToInt32 throws, which the
                    // catch reports.
                    if (digits < 1)
                    {
                        digits *= 10;
                    }

                    while (digits > 10)
                    {
                        digits /= 10;
                    }

                    _i_ppi = Convert.ToInt32(Math.Sqrt((width * width) + (height * height)) / (digits));
                    // Persisting the value lets Ruler restore it the next time the screen is
                    // shown.
                    mTB.SetValue("PixelPerInch", _i_ppi);
                    // Layout runs before _b_screen is set because the angle readout rectangles
                    // depend on the new _i_ppi.
                    Layout();
                    _b_screen = true;

                    Cursor.Current = Cursors.Default;
                }
                else
                {
                    // An entry with nothing left after filtering raises the localized error, which
                    // the catch below displays.
                    throw new Exception(GetValueFromIni("mtb_insert_error"));
                }
                Cursor.Current = Cursors.Default;
                this.Invalidate();
            }
            catch (Exception ex)
            {
                Cursor.Current = Cursors.Default;
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Draws two vertical scales, each starting at a quarter of _i_regionStartY. The selected
        /// unit sits at the left edge and the other at a quarter of the screen width. Each whole
        /// unit gets a thick tick with its number. Between whole units come four short tenth ticks,
        /// a longer half tick and four more tenth ticks.
        /// </summary>
        private void DrawRules(Graphics g)
        {
            int x = (_i_screenWidth / 4);
            int y = (_i_regionStartY / 4);
            int height = _i_screenHeight;

            #region Centimeter Rules
            if (!_b_inch)
            {
                x = 0;
            }
            else
            {
                x = (_i_screenWidth / 4);
            }
            
            // Pixels per centimetre is truncated: 333 / 2.54 = 131.1 becomes 131. The integer
            // division on the next line needs this to be above zero, which means _i_ppi must be at
            // least 3.
            _i_ppcm = (int)(this._i_ppi / _CONST_INCH);
            // Enough tick pairs are made to cover the screen height plus two. On a 480-pixel-high
            // screen with 131 px/cm, (480/131 + 2) * 2 = 10 points, giving major ticks 0 to 4.
            int _i_points = (height / _i_ppcm + 2) * 2;
            Point[] _points = GetPoints(x, y, _i_ppcm, _i_points);

            for(int i = 0; i < ((_i_points) / 2); i++)
            {
                g.DrawLine(options._blackLinePen_4, _points[i * 2].X, _points[i * 2].Y, _points[i * 2 + 1].X, _points[i * 2 + 1].Y);
                DrawText(i.ToString(), new Rectangle(_points[i * 2 + 1].X + (int)(5 * _d_factor), _points[i * 2 + 1].Y - (int)(10 * _d_factor), (int)(15 * _d_factor), (int)(20 * _d_factor)), smallBF, blackBrush, TextDirection.Center, g);
            }

            // The subdivision loop stops one unit early, so no tenth ticks hang below the last
            // numbered tick.
            for(int i = 0; i < ((_i_points) / 2 - 1); i++)
            {
                for(int j = 0; j < 4; j++)
                {
                    // Tenth ticks sit at ppcm/10 * (j + 1) + 2 pixels below the unit tick and end
                    // 17.5 scaled pixels short of it. With 131 px/cm they fall at 15, 28, 41 and
                    // 54 pixels.
                    g.DrawLine(options._blackLinePen_2, _points[i * 2].X, _points[i * 2].Y + (_i_ppcm / 10 * j) + (_i_ppcm / 10) + 2, _points[i * 2 + 1].X - (int)(17.5 * _d_factor), _points[i * 2 + 1].Y + (_i_ppcm / 10 * j) + (_i_ppcm / 10) + 2);
                }

                // The half tick at ppcm/2, which is 65 for 131 px/cm, ends only 10 scaled pixels
                // short, so it is longer than the tenth ticks.
                g.DrawLine(options._blackLinePen_2, _points[i * 2].X, _points[i * 2].Y + (_i_ppcm / 2), _points[i * 2 + 1].X - (int)(10 * _d_factor), _points[i * 2 + 1].Y + (_i_ppcm / 2));
                for (int j = 0; j < 4; j++)
                {
                    // The second group repeats the tenth offsets starting from the half mark. With
                    // 131 px/cm they fall at 80, 93, 106 and 119, before the next unit at 131.
                    g.DrawLine(options._blackLinePen_2, _points[i * 2].X, _points[i * 2].Y + ((_i_ppcm / 2) + (_i_ppcm / 10 * j)) + (_i_ppcm / 10) + 2, _points[i * 2 + 1].X - (int)(17.5 * _d_factor), _points[i * 2 + 1].Y + (_i_ppcm / 2) + (_i_ppcm / 10 * j) + (_i_ppcm / 10) + 2);
                }
            }
            #endregion
            #region Inch Rules
            if (_b_inch)
            {
                x = 0;
            }
            else
            {
                x = (_i_screenWidth / 4);
            }

            // The inch scale uses one spare unit instead of two. With 333 px/in on a
            // 480-pixel-high screen, (1 + 1) * 2 = 4 points give ticks 0 and 1.
            _i_points = (height / _i_ppi + 1) * 2;
            Point[] _inches = GetPoints(x, y, _i_ppi, _i_points);

            for (int i = 0; i < ((_i_points) / 2); i++)
            {
                g.DrawLine(options._blackLinePen_4, _inches[i * 2].X, _inches[i * 2].Y, _inches[i * 2 + 1].X, _inches[i * 2 + 1].Y);
                DrawText(i.ToString(), new Rectangle(_inches[i * 2 + 1].X + (int)(5 * _d_factor), _inches[i * 2 + 1].Y - (int)(10 * _d_factor), (int)(15 * _d_factor), (int)(20 * _d_factor)), smallBF, blackBrush, TextDirection.Center, g);
            }

            for (int i = 0; i < ((_i_points) / 2 - 1); i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    // Inches use the same tenth pattern as centimetres, with _i_ppi as the unit
                    // length.
                    g.DrawLine(options._blackLinePen_2, _inches[i * 2].X, _inches[i * 2].Y + (_i_ppi / 10 * j) + (_i_ppi / 10) + 2, _inches[i * 2 + 1].X - (int)(17.5 * _d_factor), _inches[i * 2 + 1].Y + (_i_ppi / 10 * j) + (_i_ppi / 10) + 2);
                }

                g.DrawLine(options._blackLinePen_2, _inches[i * 2].X, _inches[i * 2].Y + (_i_ppi / 2), _inches[i * 2 + 1].X - (int)(10 * _d_factor), _inches[i * 2 + 1].Y + (_i_ppi / 2));
                for (int j = 0; j < 4; j++)
                {
                    g.DrawLine(options._blackLinePen_2, _inches[i * 2].X, _inches[i * 2].Y + ((_i_ppi / 2) + (_i_ppi / 10 * j)) + (_i_ppi / 10) + 2, _inches[i * 2 + 1].X - (int)(17.5 * _d_factor), _inches[i * 2 + 1].Y + (_i_ppi / 2) + (_i_ppi / 10 * j) + (_i_ppi / 10) + 2);
                }
            }
            #endregion
        }

        /// <summary>
        /// Returns the endpoints of horizontal tick lines: even indexes are the left ends and odd
        /// indexes the right ends, 25 scaled pixels further right, with tick i at offsetY + pixel *
        /// i. An odd count is rounded up so every pair is complete. With offsets (0, 30), pixel
        /// 131, count 4, factor 1 and no item offset, the ticks run from (0,30) to (25,30) and from
        /// (0,161) to (25,161).
        /// </summary>
        private Point[] GetPoints(int _i_offsetX, int _i_offsetY, int _i_pixel, int _i_point_count)
        {
            if ((_i_point_count % 2) != 0)
            {
                _i_point_count += 1;
            }
            
            Point[] tmpPoint = new Point[_i_point_count];

            for (int i = 0; i < _i_point_count / 2; i++)
            {
                tmpPoint[i * 2].X = _i_offsetX + _i_itemOffsetX;
                tmpPoint[i * 2].Y = _i_offsetY + (_i_pixel * i);
                tmpPoint[i * 2 + 1].X = _i_offsetX + (int)(25 * _d_factor) + _i_itemOffsetX;
                tmpPoint[i * 2 + 1].Y = _i_offsetY + (_i_pixel * i);
            }
            return tmpPoint;
        }

        /// <summary>
        /// Draws a half-circle protractor of radius _i_ppi around a pivot at the left screen edge,
        /// 25 scaled pixels plus _i_ppi down. 0° lies straight up, 90° to the right and 180°
        /// straight down. Ticks run from an inner radius out to _i_ppi. Ordinary marks are black
        /// and start at 0.9 of the radius, and the multiples of 45 are red and start at 0.2 of the
        /// radius.
        /// </summary>
        private void DrawAngle(Graphics g)
        {
              int[] marks = new int[21] {0, 10, 20, 30, 40, 45, 50, 60, 70, 80, 90, 100, 110, 120, 130, 135, 140, 150, 160, 170, 180};
              Point[] _points_gray = new Point[marks.Length];
              Point[] _points_black = new Point[marks.Length];
              Size _string_size = new Size();

              for (int i = 0; i < marks.Length; i++)
              {
                  _points_gray[i] = GetPoints(_i_ppi - (_i_ppi * 0.1), marks[i]);
                  _points_black[i] = GetPoints(_i_ppi, marks[i]);
                  _string_size = utilities.GetStringRectangle(this, marks[i].ToString(), smallBF);

                  if (marks[i] == 0 || marks[i] == 45 || marks[i] == 90 || marks[i] == 135 || marks[i] == 180)
                  {
                      _points_gray[i] = GetPoints(_i_ppi - (_i_ppi * 0.8), marks[i]);
                      // The GetPoints circle has its centre one radius below the top. A smaller
                      // inner circle therefore needs shifting down by _i_ppi minus its radius,
                      // here 0.8 of _i_ppi, to share the pivot.
                      g.DrawLine(options._redLinePen_3, _points_gray[i].X + _i_itemOffsetX, _points_gray[i].Y + (int)(25 * _d_factor) + (int)(_i_ppi * 0.8), _points_black[i].X + _i_itemOffsetX, _points_black[i].Y + (int)(25 * _d_factor));
                  }
                  else
                  {
                      // The same centring rule applies here: for the 0.9 inner radius, the shift
                      // is 0.1 of _i_ppi.
                      g.DrawLine(options._blackLinePen_3, _points_gray[i].X + _i_itemOffsetX, _points_gray[i].Y + (int)(25 * _d_factor) + (int)(_i_ppi * 0.1), _points_black[i].X + _i_itemOffsetX, _points_black[i].Y + (int)(25 * _d_factor));
                  }
              }
              // The pointer is drawn over the ticks and under the hub disc.
              DrawPointer(g);

              _string_size = utilities.GetStringRectangle(this, marks[0].ToString(), smallBF);
              // A gray hub of diameter 0.4 * _i_ppi is centred on the pivot, so half of it lies
              // beyond the left edge.
              g.FillEllipse(grayBrush, new Rectangle(0 - (int)(_i_ppi * 0.2) + _i_itemOffsetX, (int)(25 * _d_factor) + (int)(_i_ppi * 0.8), (int)(_i_ppi * 0.4), (int)(_i_ppi * 0.4)));
              // The only label drawn is "0", placed 10 pixels past the 90° tick. This matches
              // DrawPointer, which draws a zero reading at the 90° position.
              DrawText(marks[0].ToString(), new Rectangle(10 + _i_ppi + _i_itemOffsetX, _i_ppi + (int)(25 * _d_factor) - _string_size.Height / 2, _string_size.Width, _string_size.Height), smallBF, blackBrush, TextDirection.Center, g);
        }

        /// <summary>
        /// Draws the X and Y readings as two lines from the pivot. Each angle is offset by 90 so
        /// that a zero reading points horizontally right. A reading of -30 is drawn at 60°, which
        /// is (0.87r, 0.5r), above the horizontal. The X text shows the negated value and the Y
        /// text the value as read, both rounded to whole degrees.
        /// </summary>
        private void DrawPointer(Graphics g)
        {
            _d_angleOffset = gsen.PointerPosition();
            Point _point_angleX = GetPoints(_i_ppi, _d_angleOffset[0] + 90);
            Point _point_angleY = GetPoints(_i_ppi, _d_angleOffset[1] + 90);

            DrawText("X: ", new Rectangle(_rect_xAngle.X + _i_itemOffsetX, _rect_xAngle.Y, _rect_xAngle.Width, _rect_xAngle.Height), bigBF, greenBrush, TextDirection.Left, g);
            DrawText((_d_angleOffset[0]*-1).ToString("F0") + "°", new Rectangle(_rect_xAngle.X + _i_itemOffsetX, _rect_xAngle.Y, _rect_xAngle.Width, _rect_xAngle.Height), mediumBF, greenBrush, TextDirection.Right, g);

            DrawText("Y: ", new Rectangle(_rect_yAngle.X + _i_itemOffsetX, _rect_yAngle.Y, _rect_yAngle.Width, _rect_yAngle.Height), bigBF, blueBrush, TextDirection.Left, g);
            DrawText(_d_angleOffset[1].ToString("F0") + "°", new Rectangle(_rect_yAngle.X + _i_itemOffsetX, _rect_yAngle.Y, _rect_yAngle.Width, _rect_yAngle.Height), mediumBF, blueBrush, TextDirection.Right, g);

            // The pens are created and disposed on every paint by the using blocks.
            using (Pen pen = new Pen(Color.Green, 5)) { g.DrawLine(pen, _i_itemOffsetX, (int)(_i_ppi + (25 * _d_factor)), _point_angleX.X + _i_itemOffsetX, _point_angleX.Y + (int)(25 * _d_factor)); }
            using (Pen pen = new Pen(Color.Blue, 5)) { g.DrawLine(pen, _i_itemOffsetX, (int)(_i_ppi + (25 * _d_factor)), _point_angleY.X + _i_itemOffsetX, _point_angleY.Y + (int)(25 * _d_factor)); }
            
        }

        /// <summary>
        /// Converts degrees to radians and returns a point on a circle whose centre is (0, radius):
        /// 0° gives (0, 0), 90° gives (radius, radius) and 180° gives (0, 2 * radius). Both
        /// coordinates are truncated toward zero. For radius 100 and 45°, sin gives 70.7, so the
        /// point is (70, 29).
        /// </summary>
        private Point GetPoints(double radius, double angle)
        {
            Point _point = new Point();
            angle = Math.PI * angle / 180.0;

            _point.X = (int)(Math.Sin(angle) * radius);
            _point.Y = (int)(radius - (Math.Cos(angle) * radius));
            return _point;
        }

        /// <summary>
        /// Returns the truncated half-width of a circle at vertical distance y from its centre.
        /// With radius 5 and y 3, the result is 4.
        /// </summary>
        private int GetAngles(double radius, int y)
        {
            return (int)(Math.Sqrt((radius * radius) - (y * y)));
        }

        /// <summary>
        /// On each tick, reads the sensor vector and subtracts the stored calibration from X and Y;
        /// Z stays uncorrected. The result is stored on gsen. DrawPointer reads the angles through
        /// gsen.PointerPosition during the repaint.
        /// </summary>
        private void SensorUpdate(object sender, EventArgs e)
        {
            gsen.gvec = gsen.HTCSensor.GetGVector();
            gsen.gvec.X -= gsen.calibration.X;
            gsen.gvec.Y -= gsen.calibration.Y;

            // A change of more than 0.1 on any axis since the previous tick requests a repaint.
            if (Math.Abs(gsen.gvec.X - gsen.lastGvec.X) > 0.1 || Math.Abs(gsen.gvec.Y - gsen.lastGvec.Y) > 0.1 || Math.Abs(gsen.gvec.Z - gsen.lastGvec.Z) > 0.1)
            {
                this.Invalidate();
            }

            // The vector is saved so the next tick can compare against it.
            gsen.lastGvec = gsen.gvec;
            this.Invalidate();
        }
        #endregion

        #endregion

        #region Variables

        #region Private
        /// <summary>
        /// The form opens in the ruler view, which is also why the timer starts disabled.
        /// </summary>
        private bool _b_ruler = true;
        /// <summary>
        /// Centimetres per inch, used to derive pixels per centimetre from _i_ppi.
        /// </summary>
        private readonly double _CONST_INCH = 2.54;
        /// <summary>
        /// The raw textbox text, kept for drawing the input box.
        /// </summary>
        private string _s_input; 
        /// <summary>
        /// The filtered text produced by CheckInput and parsed by CalculateResolution.
        /// </summary>
        private string _s_result;
        
        /// <summary>
        /// Becomes true once a pixels-per-inch value is known and switches the screen from setup to
        /// a measuring view.
        /// </summary>
        private bool _b_screen;
        /// <summary>
        /// When true, the inch scale is at the left edge and the centimetre scale at a quarter of
        /// the width; when false, the two swap.
        /// </summary>
        private bool _b_inch;
        /// <summary>
        /// While true, the timer stays off and the drawn angles keep their last values.
        /// </summary>
        private bool _b_hold;
        private bool _b_hide;

        /// <summary>
        /// Recomputed from _i_ppi each time the scales are drawn.
        /// </summary>
        private int _i_ppcm;
        /// <summary>
        /// Pixels per inch of the screen. It comes from the calculation or from the stored value,
        /// and it is also the protractor radius.
        /// </summary>
        private int _i_ppi;

        /// <summary>
        /// Holds the latest sensor angles in degrees: index 0 is X and index 1 is Y. It is replaced
        /// on each pointer draw.
        /// </summary>
        private double[] _d_angleOffset = new double[2];
        #endregion 

        #region GUI Components
         /// <summary>
         /// Tap targets in unshifted screen coordinates, all assigned by Layout.
         /// </summary>
         private Rectangle _rect_ruler;
        private Rectangle _rect_angle;
        private Rectangle _rect_cm;
        private Rectangle _rect_inch;
        private Rectangle _rect_calibrate;
        private Rectangle _rect_calculate;
        private Rectangle _rect_xAngle;
        private Rectangle _rect_yAngle;
        private Rectangle _rect_input;
        private Rectangle _rect_calculation;
        private Rectangle _rect_hold;

        private Rectangle _rect_setup;
        private Rectangle _rect_screen;
        #endregion

        #region Objects
        /// <summary>
        /// The sensor wrapper that supplies readings and calibration and is disposed with the form.
        /// </summary>
        private sensor gsen = new sensor();
        /// <summary>
        /// Drives SensorUpdate while the angle view is shown and hold is off.
        /// </summary>
        private Timer tmrUpdate = new Timer();
        #endregion

        #region Locks
        private Object _o_drawLock = new Object();
        #endregion

        #endregion

        #region Components
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Disposing the container and then the base raises Disposed, which runs RULER_Disposed to
        /// release the sensor, timer and bitmap.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the title prefix that the constructor completes with the localized angle text.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "mToolBox - ";
            this.AutoScroll = true;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
