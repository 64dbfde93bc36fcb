/*
 * Provides the abstract full-screen form that the app's screens derive from. It holds shared
 * fonts, brushes, layout metrics and a double buffer, and it turns raw mouse input into either a
 * click or a drag with momentum. Subclasses supply EVT_DRAW and the EVT_DOWN/EVT_UP/EVT_MOVE
 * hooks, and they must assign _DBFR before the first paint. OnPaint clears that buffer, calls
 * EVT_DRAW, adds the previous screen while a swipe-back is in progress, and then blits the buffer.
 * Mouse up either forwards a click or runs _VALIDATEMENUSCROLL, which settles momentum, snaps the
 * list into range and finishes or cancels the swipe. _ANIMATEOPEN slides one screen out and
 * another in.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Text;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace mToolbox
{
    #region Base Form
    public abstract class BASE_FORM : Form
    {
        #region register
        /// <summary>
        /// Opens or creates the application's key under the current user; the resize handler reads
        /// the "Animations" value from it.
        /// </summary>
        public RegistryKey mTB = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"Software\Ridgeway\mToolbox");
        #endregion
        #region variables
        #region uses for mToolbox in general
        /// <summary>
        /// The screen that a rightward swipe reveals. It is drawn into this form's buffer while
        /// _i_itemOffsetX is positive, and its own offset is moved in step with this one.
        /// </summary>
        public BASE_FORM _bForm_previousScreen;
        public BASE_FORM _bForm_nextScreen;

        public static string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        /// <summary>
        /// lang.ini is expected beside the executable; GetValueFromIni opens it on every call.
        /// </summary>
        public static string langINI = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"/lang.ini";
        #endregion
        #region ints & objects for managing drawing
        public object _o_itemIsType;
        public int _i_screenWidth;
        public int _i_screenHeight;
        /// <summary>
        /// Counts move events since the last press; once it passes 6, the gesture is treated as a
        /// drag rather than a click.
        /// </summary>
        public int _i_clickTimeout;
        /// <summary>
        /// Signed pointer delta between the last two move events.
        /// </summary>
        public int _i_mouseOffsetX;
        public int _i_mouseOffsetY;
        /// <summary>
        /// Horizontal shift of this screen's content: 0 means in place, positive while dragged
        /// right, and ±screen width once slid off by _ANIMATEOPEN.
        /// </summary>
        public int _i_itemOffsetX;
        /// <summary>
        /// Vertical position of the first list item. It is kept between _i_regionStartY and the
        /// lowest offset allowed by _i_itemCount and _i_itemSize.
        /// </summary>
        public int _i_itemOffsetY;
        public int _i_itemSize;
        public int _i_itemCount;
        /// <summary>
        /// Vertical scroll velocity in pixels per step. Drags build it up; each settle pass adds it
        /// to _i_itemOffsetY and moves it one pixel toward 0.
        /// </summary>
        public int _i_scrollY;
        /// <summary>
        /// Last pointer position; the move handler uses it to compute the deltas.
        /// </summary>
        public int _i_mouseX;
        public int _i_mouseY;
        public int _i_regionStartY;
        public int _i_regionStartX;
        public int _i_regionEndY;
        public int _i_regionEndX;
        public int _i_regionHeight;
        public int _i_regionWidth;
        public int _i_bottomBarHeight;
        public int _i_cornerBig;
        public int _i_cornerSmall;
        /// <summary>
        /// Scale factor from options. Fixed pixel amounts such as 15 or 20 are multiplied by it.
        /// </summary>
        public double _d_factor;
        public MENUSNAPTO __MSNP = MENUSNAPTO.None;
        #endregion
        #region Fonts and Brushes
        public Font tinyBF = new Font("Tahoma", 8, FontStyle.Bold);
        public Font tinyRegF = new Font("Tahoma", 8, FontStyle.Regular);
        public Font smallRF = new Font("Tahoma", 10, FontStyle.Regular);
        public Font mediumRF = new Font("Tahoma", 12, FontStyle.Regular);
        public Font smallBF = new Font("Tahoma", 10, FontStyle.Bold);
        public Font mediumBF = new Font("Tahoma", 12, FontStyle.Bold);
        public Font bigBF = new Font("Tahoma", 14, FontStyle.Bold);
        public Font hugeBF = new Font("Tahoma", 20, FontStyle.Bold);
        public Font smallULF = new Font("Tahoma", 10, FontStyle.Underline);

        public SolidBrush whiteBrush = new SolidBrush(Color.White);
        public SolidBrush grayBrush = new SolidBrush(Color.Gray);
        public SolidBrush blackBrush = new SolidBrush(Color.Black);
        public SolidBrush redBrush = new SolidBrush(Color.Red);
        public SolidBrush greenBrush = new SolidBrush(Color.Green);
        public SolidBrush blueBrush = new SolidBrush(Color.Blue);

        #endregion
        #region Colors
        public Color _c_bgColor = new Color();
        #endregion
        #region images
        /// <summary>
        /// Full-screen bitmap cleared to black in the constructor; OnPaint passes it to
        /// utilities.DrawAlpha when _b_showAlphaBackground is set.
        /// </summary>
        public Bitmap _bmp_alphaBackground;
        public Bitmap _bmp_background;
        /// <summary>
        /// Shared ImageAttributes; subclasses may set a colour key on it before drawing images.
        /// </summary>
        public ImageAttributes iA = new ImageAttributes();
        #endregion
        #region mouse, input and animation
        public InputPanel ip = new InputPanel();
        public bool _b_isClick;
        public bool _b_showAlphaBackground;
        public bool _b_isAnimating;
        public bool _b_animations;
        public byte[] b = new byte[64];
        #endregion
        #region rectangle
        public Rectangle rect;
        public Rectangle _rect_backgroundDest;
        public Rectangle _rect_backgroundSource;
        public Rectangle _rect_back;
        public Rectangle _rect_exit;
        public Rectangle _rect_hide;
        #endregion
        #region double buffer
        /// <summary>
        /// Off-screen surface. All drawing goes through _G into _BI, and OnPaint copies _BI to the
        /// form at (_i_X, _i_Y) in a single call.
        /// </summary>
        public struct _DOUBLEBUFFER
        {
            public Bitmap _BI;
            public Graphics _G;
            public int _i_X;
            public int _i_Y;
            /// <summary>
            /// Allocates a Width × Height bitmap and a Graphics bound to it. X and Y are stored
            /// only as the blit position.
            /// </summary>
            public _DOUBLEBUFFER(int X, int Y, int Width, int Height)
            {
                _BI = new Bitmap(Width, Height);
                _G = Graphics.FromImage(_BI);
                _i_X = X;
                _i_Y = Y;
            }
        }
        public _DOUBLEBUFFER _DBFR;
        #endregion
        #region designer
        private System.ComponentModel.IContainer components;
        public TextBox tbTextInput;
        #endregion
        #endregion
        #region animations
        /// <summary>
        /// Left slides the current screen off to the left while the new one enters from the right
        /// edge. Right moves the current screen rightward, and the screen being opened keeps
        /// whatever offset the caller gave it.
        /// </summary>
        public enum SLIDEDIRECTION
        {
            Left = 1,
            Right = 2,
            None = 3,
        }
        #endregion
        #region abstract voids
        /// <summary>
        /// Subclass hooks: EVT_DRAW renders into the given Graphics, and the others receive pointer
        /// coordinates after the base bookkeeping has run.
        /// </summary>
        public abstract void EVT_DRAW(Graphics g);
        public abstract void EVT_DOWN(int _i_mouseX, int _i_mouseY);
        public abstract void EVT_UP(int _i_mouseX, int _i_mouseY);
        public abstract void EVT_MOVE(int _i_mouseX, int _i_mouseY);
        #endregion
        #region DRAWTEXT_direction
        /// <summary>
        /// DrawText tests these values with bitwise AND before equality, so the numeric values
        /// decide which branch is taken.
        /// </summary>
        public enum TextDirection
        {
            Right = 0,
            Left = 1,
            Center = 2,
            None = 4,
        }
        #endregion
        public enum MENUSNAPTO
        {
            None = 1,
            Top = 2,
            Bottom = 3,
        }

        #region constructor
        public BASE_FORM()
        {
            // Creates the hidden text box before the mouse handlers are attached.
            InitializeComponent();
            //add lil events for mouse events
            MouseUp += new MouseEventHandler(EVT_MOUSEUP);
            MouseDown += new MouseEventHandler(EVT_MOUSEDOWN);
            MouseMove += new MouseEventHandler(EVT_MOUSEMOVE);
            _bmp_alphaBackground = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            using (Graphics g = Graphics.FromImage(_bmp_alphaBackground))
            { g.Clear(Color.Black); }
            // Called directly so the metrics are filled before a subclass constructor runs. The
            // Resize event is only hooked afterward, at the end of this constructor.
            BASE_FORM_Resize(this, null);
            //set background color
            _c_bgColor = options._backgroundColor;

            this.Disposed += new System.EventHandler(BASE_FORM_Disposed);
            this.Resize += new System.EventHandler(this.BASE_FORM_Resize);
        }
        #endregion
        #region events
        #region resolution change
        /// <summary>
        /// Recomputes every layout metric from options for the current form size. It also resets
        /// _i_itemOffsetY to the region start, so any scroll position is lost on resize.
        /// </summary>
        private void BASE_FORM_Resize(object sender, System.EventArgs e)
        {
            _d_factor = options._factor(this);
            _i_screenWidth = Width;
            _i_screenHeight = Height;
            _i_itemOffsetY = options._viewRegionStartY(this);
            _i_itemSize = options._itemHeight(this);
            _i_regionStartX = options._viewRegionStartX(this);
            _i_regionStartY = options._viewRegionStartY(this);
            // End coordinates are start plus size; for example, a start of 10 and a width of 220
            // give an end of 230.
            _i_regionEndX = options._viewRegionWidth(this) + _i_regionStartX;
            _i_regionEndY = options._viewRegionHeight(this) + _i_regionStartY;
            _i_regionWidth = options._viewRegionWidth(this);
            _i_regionHeight = options._viewRegionHeight(this);
            _i_bottomBarHeight = options._bottomBarHeight(this);
            _i_cornerBig = options._cornorsBig(this);
            _i_cornerSmall = options._cornorsSmall(this);
            // If the value is missing, the default of 1 applies, so animations are on.
            if ((int)mTB.GetValue("Animations", 1) == 1)
            { _b_animations = true; }
            else
            { _b_animations = false; }
            // The bottom bar is split into halves: back on the left and exit on the right, with
            // the right half one pixel narrower.
            _rect_back = new Rectangle(0, _i_screenHeight - _i_bottomBarHeight, _i_screenWidth / 2, _i_bottomBarHeight);
            _rect_exit = new Rectangle(_i_screenWidth / 2, _i_screenHeight - _i_bottomBarHeight, _i_screenWidth / 2 - 1, _i_bottomBarHeight);
            // A 15 × 15 square scaled by _d_factor, centred horizontally and 20 scaled pixels
            // above the bottom, shifted by _i_itemOffsetX. At factor 2 on a 480-wide screen it
            // starts at x = 225 + offset and is 30 pixels wide.
            _rect_hide = new Rectangle(_i_screenWidth / 2 - (int)(7.5 * _d_factor) + _i_itemOffsetX, _i_screenHeight - (int)(20 * _d_factor), (int)(15 * _d_factor), (int)(15 * _d_factor));
            // Only runs when a background is already loaded. During the base constructor that is
            // usually not yet the case, so the background rectangles are set on a later resize.
            if (_bmp_background != null)
            {
                _rect_backgroundDest = new Rectangle(0, 0, _i_screenWidth, _i_screenHeight);
                _rect_backgroundSource = new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height);
            }
        }
        #endregion
        #region dispose
        /// <summary>
        /// Releases every shared font, brush, bitmap and the ImageAttributes when the form is
        /// disposed, and nulls each field afterward.
        /// </summary>
        private void BASE_FORM_Disposed(object sender, System.EventArgs e)
        {
            tinyBF.Dispose(); tinyBF = null;
            tinyRegF.Dispose(); tinyRegF = null;
            smallRF.Dispose(); smallRF = null;
            mediumRF.Dispose(); mediumRF = null;
            smallBF.Dispose(); smallBF = null;
            mediumBF.Dispose(); mediumBF = null;
            bigBF.Dispose(); bigBF = null;
            hugeBF.Dispose(); hugeBF = null;
            smallULF.Dispose(); smallULF = null;
            whiteBrush.Dispose(); whiteBrush = null;
            grayBrush.Dispose(); grayBrush = null;
            blackBrush.Dispose(); blackBrush = null;
            redBrush.Dispose(); redBrush = null;
            greenBrush.Dispose(); greenBrush = null;
            blueBrush.Dispose(); blueBrush = null;
            _bmp_alphaBackground.Dispose(); _bmp_alphaBackground = null;
            if (_bmp_background != null)
            { _bmp_background.Dispose(); _bmp_background = null; }
            iA.Dispose(); iA = null;
        }
        protected override void Dispose(bool disposing)
        {
            // Returns early once the form reports itself disposed.
            if (IsDisposed) { return; }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region draw
        /// <summary>
        /// While _b_isAnimating is set, _ANIMATEOPEN has already rendered the frame into the
        /// buffer, so this method only copies the buffer to the screen.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (!_b_isAnimating)
            {
                if (_b_showAlphaBackground) { mToolbox.utilities.DrawAlpha(e.Graphics, _bmp_alphaBackground, 127, 0, 0); }
                // The whole buffer is repainted each time, so EVT_DRAW implementations must draw
                // everything they show.
                _DBFR._G.Clear(_c_bgColor);

                EVT_DRAW(_DBFR._G);
                // During a swipe-back, the previous screen draws into this buffer. Its negative
                // offset places it to the left of this screen's content.
                if (_bForm_previousScreen != null && _i_itemOffsetX > 0 && _b_animations)
                { _bForm_previousScreen.EVT_DRAW(_DBFR._G); }
            }
            e.Graphics.DrawImage(_DBFR._BI, _DBFR._i_X, _DBFR._i_Y);
        }
        /// <summary>
        /// Left empty so the background is not erased separately; the full-buffer blit in OnPaint
        /// covers the form.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }
        /// <summary>
        /// Draws text centred vertically in tRect, with horizontal alignment chosen from loc. Right
        /// (0) fails both AND tests and maps to Far. Center (2) maps to Center. None (4) falls
        /// through to a plain DrawString with no StringFormat, so it is not centred at all. A
        /// combined value such as 3 takes the Left branch.
        /// </summary>
        public void DrawText(string tText, RectangleF tRect, Font fontT, SolidBrush sb, TextDirection loc, Graphics gx)
        {
            using (StringFormat sf = new StringFormat())
            {
                sf.LineAlignment = StringAlignment.Center;
                if ((loc & TextDirection.Left) == TextDirection.Left)
                {
                    sf.Alignment = StringAlignment.Near;
                    gx.DrawString(tText, fontT, sb, tRect, sf);
                }
                else if ((loc & TextDirection.Center) == TextDirection.Center)
                {
                    sf.Alignment = StringAlignment.Center;
                    gx.DrawString(tText, fontT, sb, tRect, sf);
                }
                else if (loc == TextDirection.Right)
                {
                    sf.Alignment = StringAlignment.Far;
                    gx.DrawString(tText, fontT, sb, tRect, sf);
                }
                else if (loc == TextDirection.None)
                {
                    gx.DrawString(tText, fontT, sb, tRect);
                }
            }
        }
        #endregion
        #region mouse events
        /// <summary>
        /// Starts a gesture. If the list is still coasting (_i_scrollY is non-zero), the press
        /// counts as a drag from the start and is never forwarded as a click.
        /// </summary>
        private void EVT_MOUSEDOWN(object sender, MouseEventArgs e)
        {
            _i_clickTimeout = 0;
            _i_mouseX = e.X;
            _i_mouseY = e.Y;
            _i_mouseOffsetX = 0;
            _i_mouseOffsetY = 0;
            if (_i_scrollY == 0) { _b_isClick = true; }
            else
            {
                _b_isClick = false;
            }
            EVT_DOWN(e.X, e.Y);
        }
        /// <summary>
        /// Clears the stored pointer position. A click is forwarded to EVT_UP; otherwise the settle
        /// loop runs synchronously before this method returns.
        /// </summary>
        public void EVT_MOUSEUP(object sender, MouseEventArgs e)
        {
            _i_mouseX = 0;
            _i_mouseY = 0;
            if (_b_isClick) { EVT_UP(e.X, e.Y); }
            else
            {
                _VALIDATEMENUSCROLL();
            }
        }
        /// <summary>
        /// Loops until momentum is zero, no swipe offset remains, and the list is within bounds.
        /// Each pass pumps messages through Application.DoEvents so the screen repaints between
        /// steps, and any exception ends the loop.
        /// </summary>
        public void _VALIDATEMENUSCROLL()
        {
            try
            {
                // A list is treated as longer than the view when _i_itemCount exceeds
                // _i_regionEndY / _i_itemSize + 1. With item size 30, region end 270 and 20 items,
                // that threshold is 10 items, and the lowest allowed offset is -600 + 270 = -330.
                while (_i_scrollY != 0 || _i_itemOffsetX > 0 || (_i_itemCount > 0 && _i_itemOffsetY > _i_regionStartY) || (_i_itemCount > _i_regionEndY / _i_itemSize + 1 && _i_itemOffsetY < -(_i_itemSize * _i_itemCount) + (_i_regionEndY) || (_i_itemCount > _i_regionEndY / _i_itemSize + 1 && _i_itemOffsetY < _i_regionStartY)))
                {
                    if (_i_itemCount > 0)
                    {
                        // Overshoot at the top: velocity becomes more negative by 15 × factor per
                        // pass, and the list snaps to the start once the next step would reach it.
                        if (_i_itemOffsetY > _i_regionStartY)
                        {
                            _i_scrollY -= (int)(15 * _d_factor);
                            if (_i_itemOffsetY + _i_scrollY <= _i_regionStartY)
                            {
                                _i_itemOffsetY = _i_regionStartY;
                                _i_scrollY = 0;
                            }
                        }
                        if (_i_itemCount > _i_regionEndY / _i_itemSize + 1)
                        {
                            // Overshoot past the bottom: velocity grows by 5 × factor per pass
                            // until the next step would cross the bound, and the offset then snaps
                            // exactly to the bound.
                            if (_i_itemOffsetY < -(_i_itemSize * _i_itemCount) + (_i_regionEndY))
                            {
                                _i_scrollY += (int)(5 * _d_factor);
                                if (_i_itemOffsetY + _i_scrollY > -(_i_itemSize * _i_itemCount) + (_i_regionEndY))
                                {
                                    _i_itemOffsetY = -(_i_itemSize * _i_itemCount) + (_i_regionEndY);
                                    _i_scrollY = 0;
                                }
                            }
                        }
                        else
                        {
                            // A list that fits in the view is pulled back to the region start
                            // whenever it sits above it.
                            if (_i_itemOffsetY < _i_regionStartY)
                            {
                                _i_scrollY += (int)(5 * _d_factor);
                                if (_i_itemOffsetY + _i_scrollY < _i_regionStartY)
                                {
                                    _i_itemOffsetY = _i_regionStartY;
                                    _i_scrollY = 0;
                                }
                            }
                        }
                    }
                    if (_i_itemOffsetX > 0 && _b_animations)
                    {
                        #region move on if offsetX pulled off entirely
                        // A swipe released beyond a third of the screen width completes: the
                        // previous screen slides in and the loop stops.
                        if (_i_itemOffsetX > Screen.PrimaryScreen.Bounds.Width / 3)
                        {
                            _ANIMATEOPEN(_bForm_previousScreen, SLIDEDIRECTION.Right);
                            break;
                        }
                        #endregion
                        // Otherwise both screens slide back left by 15 × factor per pass. When
                        // this one reaches 0, the previous screen is parked one full width to the
                        // left.
                        _i_itemOffsetX -= (int)(15 * _d_factor);
                        if (_bForm_previousScreen != null)
                        { _bForm_previousScreen._i_itemOffsetX -= (int)(15 * _d_factor); }
                        if (_i_itemOffsetX < 0)
                        {
                            _i_itemOffsetX = 0;
                            if (_bForm_previousScreen != null)
                            { _bForm_previousScreen._i_itemOffsetX = -(Screen.PrimaryScreen.Bounds.Width); }
                        }
                    }
                    _i_itemOffsetY += _i_scrollY;
                    Invalidate();
                    if (_bForm_previousScreen != null) { _bForm_previousScreen.Invalidate(); }
                    Application.DoEvents();
                    // Applies friction after each step by moving the velocity one pixel toward 0.
                    if (_i_scrollY < 0) { _i_scrollY += 1; }
                    if (_i_scrollY > 0) { _i_scrollY -= 1; }
                }
            }
            catch { }
        }
        /// <summary>
        /// Handles drags only; moves with no button pressed are ignored.
        /// </summary>
        private void EVT_MOUSEMOVE(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None) { return; }
            _i_clickTimeout++;
            if (_i_clickTimeout > 6) { _b_isClick = false; }
            // Every 15th move the counter drops back to 7 and 5 × factor is taken off the
            // velocity. A long, slow drag therefore loses momentum instead of only building it.
            if (_i_clickTimeout == 15)
            {
                _i_clickTimeout = 7;
                if (_i_scrollY < 0)
                {
                    _i_scrollY += (int)(5 * _d_factor);
                    if (_i_scrollY > 0) { _i_scrollY = 0; }
                }
                if (_i_scrollY > 0)
                {
                    _i_scrollY -= (int)(5 * _d_factor);
                    if (_i_scrollY < 0) { _i_scrollY = 0; }
                }
            }
            if (!_b_isClick)
            {
                // Both branches produce the same signed difference, e.X minus the previous X.
                if (e.X < _i_mouseX) { _i_mouseOffsetX = -_i_mouseX + e.X; }
                else { _i_mouseOffsetX = e.X - _i_mouseX; }
                if (e.Y < _i_mouseY) { _i_mouseOffsetY = -_i_mouseY + e.Y; }
                else { _i_mouseOffsetY = e.Y - _i_mouseY; }
                _i_mouseX = e.X;
                _i_mouseY = e.Y;
                // Adds a fifth of the vertical delta to the velocity; for example, a 40-pixel move
                // adds 8, which carries on after release.
                _i_scrollY += _i_mouseOffsetY / 5;
                #region running animations
                if (_b_animations)
                {
                    // A rightward drag with a previous screen, or one that is already offset,
                    // moves both screens together. Pulling back left past 0 re-parks the previous
                    // screen off-screen.
                    if (_i_mouseOffsetX > 0 && _bForm_previousScreen != null || _i_itemOffsetX > 0)
                    {
                        _i_itemOffsetX += _i_mouseOffsetX;
                        _bForm_previousScreen._i_itemOffsetX += _i_mouseOffsetX;
                        if (_i_itemOffsetX < 0)
                        {
                            _i_itemOffsetX = 0;
                            _bForm_previousScreen._i_itemOffsetX = -(Screen.PrimaryScreen.Bounds.Width);
                        }
                    }
                }
                else if (_bForm_previousScreen != null)
                {
                    _bForm_previousScreen.Show();
                    _bForm_previousScreen.BringToFront();
                }
                #endregion
                // The content follows the finger directly while dragging; the velocity only
                // matters after release.
                _i_itemOffsetY += _i_mouseOffsetY;
                // A screen whose previous screen is itself never takes a horizontal offset.
                if (_bForm_previousScreen == this) { _i_itemOffsetX = 0; }
                Invalidate();
                Application.DoEvents();
                EVT_MOVE(e.X, e.Y);
            }
        }
        #endregion
        #region _ANIMATEOPEN
        /// <summary>
        /// Slides this screen off and FormToOpen in, in steps of a third of the screen width, so a
        /// full slide takes about three frames. On a 480-wide screen going Left, this screen moves
        /// 0 → -160 → -320 → -480 and FormToOpen moves 480 → 320 → 160 → 0.
        /// </summary>
        public void _ANIMATEOPEN(BASE_FORM FormToOpen, SLIDEDIRECTION Direction)
        {
            int i_incrementBy = -(Screen.PrimaryScreen.Bounds.Width / 3);
            if (this._b_animations)
            {
                if (Direction == SLIDEDIRECTION.Left)
                { FormToOpen._i_itemOffsetX = Screen.PrimaryScreen.Bounds.Width; }
                else { i_incrementBy = +(Screen.PrimaryScreen.Bounds.Width / 3); }
                // The incoming screen always starts at the top of its list.
                FormToOpen._i_itemOffsetY = FormToOpen._i_regionStartY;
                // Stops OnPaint from redrawing so the frames composed in the loop below are
                // blitted unchanged.
                _b_isAnimating = true;

                while ((Direction == SLIDEDIRECTION.Left && _i_itemOffsetX > -(Screen.PrimaryScreen.Bounds.Width)) || (Direction == SLIDEDIRECTION.Right && _i_itemOffsetX < (Screen.PrimaryScreen.Bounds.Width)))
                {
                    _i_itemOffsetX += i_incrementBy;
                    FormToOpen._i_itemOffsetX += i_incrementBy;
                    if (Direction == SLIDEDIRECTION.Left)
                    {
                        if (_i_itemOffsetX < -(Screen.PrimaryScreen.Bounds.Width))
                        {
                            _i_itemOffsetX = -(Screen.PrimaryScreen.Bounds.Width);
                            FormToOpen._i_itemOffsetX = 0;
                        }
                    }
                    if (Direction == SLIDEDIRECTION.Right)
                    {
                        // If an earlier drag left an offset such as 200, stepping by 160 gives 360
                        // and then 520. The value is clamped to 480 and the incoming screen is set
                        // to 0.
                        if (_i_itemOffsetX > (Screen.PrimaryScreen.Bounds.Width))
                        {
                            _i_itemOffsetX = (Screen.PrimaryScreen.Bounds.Width);
                            FormToOpen._i_itemOffsetX = 0;
                        }
                    }
                    // Both screens draw into this form's buffer, each placed by its own
                    // _i_itemOffsetX.
                    _DBFR._G.Clear(_c_bgColor);
                    EVT_DRAW(_DBFR._G);
                    FormToOpen.EVT_DRAW(_DBFR._G);
                    Invalidate();
                    Application.DoEvents();
                }
            }
            // Runs even with animations off, so FormToOpen is always reset to 0, shown and brought
            // to front. This form keeps its off-screen offset.
            _b_isAnimating = false;
            FormToOpen._i_itemOffsetX = 0;
            FormToOpen.Show();
            FormToOpen.BringToFront();
            FormToOpen.Invalidate();
            Application.DoEvents();
        }
        #endregion
        #endregion
        #region language
        /// <summary>
        /// Scans the whole file for key=value lines and returns the value, or null if the key is
        /// not found. It splits only at the first '=' so values may contain '='. The key must match
        /// exactly (prefix plus equal length). A later matching line overrides an earlier one
        /// because the scan does not stop early. A literal \n is turned into a newline.
        /// </summary>
        public static string GetValueFromIni(string key)
        {
            string readLine = null;
            string ret = null;
            using (FileStream fs = new FileStream(langINI, FileMode.Open, FileAccess.Read))
            {
                // Code page 1252 is the fallback; a byte-order mark in the file overrides it.
                using (StreamReader sr = new StreamReader(fs, Encoding.GetEncoding(1252), true))
                {
                    while (sr.EndOfStream != true)
                    {
                        readLine = sr.ReadLine();
                        string[] split = readLine.Split(new char[] { '=' }, 2);
                        if (split[0].StartsWith(key) && split[0].Length == key.Length)
                        {
                            if (split[1].Contains(@"\n"))
                            { ret = split[1].Replace(@"\n", "\n"); }
                            else
                            { ret = split[1]; }
                        }
                    }
                }
            }
            return ret;
        }
        #endregion
        #region InitializeComponent
        /// <summary>
        /// The text box is created and parked at (-100, -100), outside the visible area.
        /// </summary>
        private void InitializeComponent()
        {
            this.tbTextInput = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            this.tbTextInput.BackColor = System.Drawing.Color.White;
            this.tbTextInput.ForeColor = System.Drawing.Color.Black;
            this.tbTextInput.Location = new System.Drawing.Point(-100, -100);
            this.tbTextInput.Name = "tbTextInput";
            this.tbTextInput.Size = new System.Drawing.Size(100, 21);
            this.tbTextInput.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Controls.Add(this.tbTextInput);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "BASE_FORM";
            this.Text = "mToolbox";
            this.ResumeLayout(false);
        }
        #endregion
    }
    #endregion
}
