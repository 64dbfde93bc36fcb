using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace mToolbox
{
    public class SELECTION : BASE_FORM
    {
        //------------------------------------------------------------

        public struct MENU
        {
            /// <summary>
            /// EVT_UP uses this as an index into _MENU to find the target form.
            /// </summary>
            public int _i_id;

            public string _s_text;

            /// <summary>
            /// Positions are unscrolled: drawing and hit testing add _i_itemOffsetX and
            /// _i_itemOffsetY to them.
            /// </summary>
            public int _i_positionX;

            public int _i_positionY;

            public int _i_itemWidth;

            public int _i_itemHeight;

            /// <summary>
            /// The screen opened when this entry is tapped.
            /// </summary>
            public BASE_FORM _frm_form;
        }

        //------------------------------------------------------------

        public static List<MENU> _MENU = new List<MENU>();

        //------------------------------------------------------------

        private const int NATIVE_ERROR_ALREADY_EXISTS = 183;

        //------------------------------------------------------------

        private Rectangle _rect_copyright;

        //------------------------------------------------------------

        private IContainer components;

        //------------------------------------------------------------

        private SPLASH_SCREEN SPLASH = new SPLASH_SCREEN();

        private object _o_drawLock = new object();

        private BASE_FORM[] forms = new BASE_FORM[10];

        //------------------------------------------------------------

        [DllImport("coredll.dll", EntryPoint = "CreateMutex", SetLastError = true)]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool InitialOwner, string MutexName);

        [DllImport("coredll.dll", EntryPoint = "BitBlt")]
        public static extern bool BitBlt(IntPtr dest, int xdest, int ydest, int width, int height, IntPtr src, int xsrc, int ysrc, uint op);

        [DllImport("coredll.dll", EntryPoint = "GetDC")]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("coredll.dll", EntryPoint = "ReleaseDC")]
        internal static extern IntPtr ReleaseDC(IntPtr hWnd, IntPtr hDC);

        //------------------------------------------------------------

        public SELECTION()
        {
            // --- Splash screen

            SPLASH.Owner = this;

            // The splash is shown and messages are pumped once so that it can paint before the
            // set-up below runs on the same thread.
            SPLASH.Show();

            Application.DoEvents();

            // --- Disable form

            this.Enabled = false;

            InitializeComponent();

            // As in the about screen, the off-screen buffer matches the whole primary screen.
            _DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

            // A failed background load is ignored; EVT_DRAW skips the background while
            // _bmp_background is null.
            try
            {
                _bmp_background = new Bitmap(BASE_FORM.path + @"/gfx/background.png");
            }
            catch (Exception ex_background)
            {

            }

            // The executable name serves as the mutex name. If another instance already created
            // it, a warning is shown and Application.Exit is called.
            IsRunning(@"mToolbox.exe");

            // --- Layout stuff

            Layout();

            // --- Register event handlers

            this.Load += new System.EventHandler(this.Menu_Load);

            // Disposal frees only the background bitmap, and resizing re-runs Layout only when the
            // primary screen size differs from the cached one.
            this.Disposed += new EventHandler(SELECTION_Disposed);

            this.Resize += new EventHandler(SELECTION_Resize);
        }

        private void SELECTION_Disposed(object sender, EventArgs e)
        {
            if (_bmp_background != null)
            {
                _bmp_background.Dispose();
                _bmp_background = null;
            }
        }

        private void SELECTION_Resize(object sender, EventArgs e)
        {
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width
                || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }

        private void Layout()
        {
            _rect_copyright = new Rectangle(0, _rect_back.Y - _i_bottomBarHeight, _i_screenWidth, (int)(15 * _d_factor));
        }

        private void IsRunning(string name)
        {
            if (IsInstanceRunning(name) == true)
            {
                MessageBox.Show("mToolbox" +

                    GetValueFromIni("mtb_isRunning") +

                    "\n" +

                    GetValueFromIni("mtb_closing"),

                    "mToolbox - " +

                    GetValueFromIni("mtb_error"),

                    MessageBoxButtons.OK,

                    MessageBoxIcon.Warning,

                    MessageBoxDefaultButton.Button1);

                Application.Exit();
            }
        }

        /// <summary>
        /// Menu entries are built at Load rather than in the constructor. Each tool entry is added
        /// only when mTB.GetValue for its key, called with 1 as the second argument, yields 1. The
        /// settings entry is always added, so the menu is never empty.
        /// </summary>
        private void Menu_Load(object sender, EventArgs e)
        {
            _i_itemCount = 0;

            if ((int)mTB.GetValue("WaterLevel", 1) == 1)
            {
                AddMenuItem(GetValueFromIni("mtb_waterlevel"), Program.WATER_LEVEL);
            }

            if ((int)mTB.GetValue("Ruler", 1) == 1)
            {
                AddMenuItem(GetValueFromIni("mtb_ruler"), Program.RULER);
            }

            if ((int)mTB.GetValue("LightSensor", 1) == 1)
            {
                AddMenuItem(GetValueFromIni("mtb_lightsensor"), Program.LIGHT_SENSOR);
            }

            if ((int)mTB.GetValue("ShockSensor", 1) == 1)
            {
                AddMenuItem(GetValueFromIni("mtb_shocksensor"), Program.SHOCK_SENSOR);
            }

            AddMenuItem(GetValueFromIni("mtb_settings"), Program.SETTINGS);

            // The form is enabled and shown only after the entries exist, and the splash closes
            // last.
            this.Enabled = true;

            this.Visible = true;

            this.SPLASH.Close();
        }

        /// <summary>
        /// Entries stack vertically with no gap: each entry's Y is _i_itemSize times the number of
        /// entries added before it, so with _i_itemSize 60 the third entry starts at 120. Every
        /// entry shares the region's start X and full width.
        /// </summary>
        private void AddMenuItem(string Name, BASE_FORM frm)
        {
            _MENU.Add(new MENU {

                _i_id = _i_itemCount,

                _s_text = Name,

                _i_positionX = _i_regionStartX,

                _i_positionY = _i_itemSize * _i_itemCount,

                _i_itemWidth = _i_regionWidth,

                _i_itemHeight = _i_itemSize,

                _frm_form = frm,
            });

            _i_itemCount++;
        }

        //------------------------------------------------------------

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
            rect = new Rectangle(MouseX, MouseY, 4, 4);

            // Taps at or above _i_regionStartY are ignored entirely, including taps on the about
            // and exit buttons.
            if (MouseY > _i_regionStartY)
            {
                #region MENU

                // Only entries on screen after scrolling are tested. An entry's shifted top must
                // be below _i_regionStartY minus one item height, so a partly hidden entry still
                // counts, and above _i_regionEndY.
                _MENU.Where(_M => _M._i_positionY + _i_itemOffsetY > _i_regionStartY - _i_itemSize &&

                             _M._i_positionY + _i_itemOffsetY < _i_regionEndY)

                .ToList()

                .ForEach(_M =>
                    {
                        // The test includes the right and bottom edges, so a tap exactly on the
                        // border between two adjacent entries matches both.
                        if (methode.Mouse.IsAreaClicked(MouseX, MouseY,

                            _M._i_positionX + _i_itemOffsetX,

                            _M._i_positionY + _i_itemOffsetY,

                            _M._i_itemWidth,

                            _M._i_itemHeight))
                        {
                            // This form is recorded as the previous screen, then the entry's form
                            // slides in from the left and this form is hidden.
                            _bForm_previousScreen = this;

                            _bForm_nextScreen = _MENU[_M._i_id]._frm_form;

                            _ANIMATEOPEN(_bForm_nextScreen, SLIDEDIRECTION.Left);

                            this.Hide();
                        }
                    });

                #endregion

                // --- About

                if (rect.IntersectsWith(_rect_back))
                {
                    // _rect_back serves as the about button on this screen, matching the label
                    // drawn on it; the about form slides in and this form hides.
                    _ANIMATEOPEN(Program.ABOUT, SLIDEDIRECTION.Left);

                    this.Hide();
                }




                // --- Exit

                else if (rect.IntersectsWith(_rect_exit))
                {
                    Application.Exit();
                }
            }
        }

        //------------------------------------------------------------

        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                #region Draw background

                if (_bmp_background != null)
                {
                    g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX, 0, _i_screenWidth, _i_screenHeight), new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel);
                }

                #endregion

                DrawText("Copyright '09 by jdoe", new RectangleF(

                    _rect_copyright.X + _i_itemOffsetX,

                    _rect_copyright.Y,

                    _rect_copyright.Width,

                    _rect_copyright.Height),

                    tinyRegF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                // Corner rounding depends on position in the list. A single entry is rounded on
                // all corners. With two or more, middle entries are square, the first is rounded
                // at the top and the last at the bottom. For four entries, indexes 1 and 2 are
                // square, 0 is rounded on top and 3 on the bottom.
                for (int i_menu_item = 0; i_menu_item <= _MENU.Count - 1; i_menu_item++)
                {
                    if (_MENU.Count == 1)
                    {
                        utilities.DrawRoundedRectangle(g,

                            options._blackPen,

                            options._itemColor,

                            new Rectangle(

                                _MENU[i_menu_item]._i_positionX + _i_itemOffsetX,

                                _MENU[i_menu_item]._i_positionY + _i_itemOffsetY,

                                _MENU[i_menu_item]._i_itemWidth,

                                _MENU[i_menu_item]._i_itemHeight),

                                new Size(_i_cornerBig, _i_cornerBig),

                                utilities.RectangleCorners.All,

                                _MENU[i_menu_item]._s_text,

                                bigBF,

                                blackBrush,

                                utilities.TextDirection.Center);
                    }
                    else if (_MENU.Count >= 2)
                    {
                        if (i_menu_item > 0 && i_menu_item < _MENU.Count - 1)
                        {
                            utilities.DrawRoundedRectangle(g,

                                options._blackPen,

                                options._itemColor,

                                new Rectangle(

                                    _MENU[i_menu_item]._i_positionX + _i_itemOffsetX,

                                    _MENU[i_menu_item]._i_positionY + _i_itemOffsetY,

                                    _MENU[i_menu_item]._i_itemWidth,

                                    _MENU[i_menu_item]._i_itemHeight),

                                    new Size(_i_cornerBig, _i_cornerBig),

                                    utilities.RectangleCorners.None,

                                    _MENU[i_menu_item]._s_text,

                                    bigBF,

                                    blackBrush,

                                    utilities.TextDirection.Center);
                        }

                        // The first and last entries are drawn inside the loop on every pass,
                        // after any middle entry of that pass.
                        utilities.DrawRoundedRectangle(g,

                            options._blackPen,

                            options._itemColor,

                            new Rectangle(

                                _MENU[0]._i_positionX + _i_itemOffsetX,

                                _MENU[0]._i_positionY + _i_itemOffsetY,

                                _MENU[0]._i_itemWidth,

                                _MENU[0]._i_itemHeight),

                                new Size(_i_cornerBig, _i_cornerBig),

                                utilities.RectangleCorners.TopAll,

                                _MENU[0]._s_text,

                                bigBF,

                                blackBrush,

                                utilities.TextDirection.Center);

                        utilities.DrawRoundedRectangle(g,

                            options._blackPen,

                            options._itemColor,

                            new Rectangle(

                                _MENU[_MENU.Count - 1]._i_positionX + _i_itemOffsetX,

                                _MENU[_MENU.Count - 1]._i_positionY + _i_itemOffsetY,

                                _MENU[_MENU.Count - 1]._i_itemWidth,

                                _MENU[_MENU.Count - 1]._i_itemHeight),

                                new Size(_i_cornerBig, _i_cornerBig),

                                utilities.RectangleCorners.BottomAll,

                                _MENU[_MENU.Count - 1]._s_text,

                                bigBF,

                                blackBrush,

                                utilities.TextDirection.Center);
                    }
                }

                // The back slot is labelled with the about text here; each button is filled white,
                // then labelled, then outlined.
                g.FillRectangle(whiteBrush, new Rectangle(

                    _rect_back.X + _i_itemOffsetX,

                    _rect_back.Y,

                    _rect_back.Width,

                    _rect_back.Height));

                DrawText(GetValueFromIni("mtb_about"), new Rectangle(

                    _rect_back.X + _i_itemOffsetX,

                    _rect_back.Y,

                    _rect_back.Width,

                    _rect_back.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                g.DrawRectangle(options._blackPen, new Rectangle(

                    _rect_back.X + _i_itemOffsetX,

                    _rect_back.Y,

                    _rect_back.Width,

                    _rect_back.Height));

                g.FillRectangle(whiteBrush, new Rectangle(

                    _rect_exit.X + _i_itemOffsetX,

                    _rect_exit.Y,

                    _rect_exit.Width,

                    _rect_exit.Height));

                DrawText(GetValueFromIni("mtb_exit"), new Rectangle(

                    _rect_exit.X + _i_itemOffsetX,

                    _rect_exit.Y,

                    _rect_exit.Width,

                    _rect_exit.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                g.DrawRectangle(options._blackPen, new Rectangle(

                    _rect_exit.X + _i_itemOffsetX,

                    _rect_exit.Y,

                    _rect_exit.Width,

                    _rect_exit.Height));
            }
        }

        //------------------------------------------------------------

        private static bool IsInstanceRunning(string name)
        {
            // Creates or opens a mutex with the given name. A zero handle counts as not running.
            // Otherwise the last Win32 error tells whether the name already existed, with error
            // 183 meaning that another instance made it first.
            IntPtr r = CreateMutex(IntPtr.Zero, true, name);

            if (r == IntPtr.Zero)
            {
                return false;
            }

            if (Marshal.GetLastWin32Error() == NATIVE_ERROR_ALREADY_EXISTS)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Disposes the designer container when disposing explicitly; the background bitmap is
        /// freed by the Disposed handler.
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
        /// Designer-style set-up: a white 240 by 294 client area, scaled by DPI.
        /// </summary>
        private void InitializeComponent()
        {
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "frmMain";
            this.Text = "mToolbox";
            this.ResumeLayout(false);
        }
    }
}
