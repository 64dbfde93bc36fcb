/*
 * Renders the about screen as a hand-drawn form: the constructor loads bitmaps and computes fixed
 * rectangles, EVT_DRAW paints text and images into those rectangles, and EVT_UP hit-tests a small
 * box at the pointer against them. Layout measures each string with its font and stacks the
 * rectangles from top to bottom, using _d_factor for spacing and the screen width for centred or
 * right-aligned items. Layout must run after _bmp_donate is assigned, and again when the screen
 * size changes. Taps can open web pages in a browser process, open Program.INFO, return to the
 * previous screen or exit.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace mToolbox
{
    public class ABOUT : BASE_FORM
    {
        //------------------------------------------------------------

        public Bitmap _bmp_logo;

        /// <summary>
        /// A single bitmap drawn twice, once above each currency label; Layout takes both donation
        /// button sizes from its width and height times _d_factor, so it must be loaded before
        /// Layout runs.
        /// </summary>
        public Bitmap _bmp_donate;

        //------------------------------------------------------------

        private Rectangle _rect_mtoolbox;

        /// <summary>
        /// Like the other _rect_ fields, this is filled only by Layout; EVT_DRAW shifts each one
        /// right by _i_itemOffsetX when painting, while EVT_UP compares the pointer box with the
        /// rectangles as stored.
        /// </summary>
        private Rectangle _rect_versionnumber;

        private Rectangle _rect_copyright;

        private Rectangle _rect_logo;

        private Rectangle _rect_language;

        private Rectangle _rect_translator;

        private Rectangle _rect_donation;

        private Rectangle _rect_donationEUR;

        private Rectangle _rect_currencyEUR;

        private Rectangle _rect_donationUSD;

        private Rectangle _rect_currencyUSD;

        private Rectangle _rect_visit;

        private Rectangle _rect_url;

        //------------------------------------------------------------

        private IContainer components;

        private object _o_drawLock = new object();

        //------------------------------------------------------------

        public ABOUT()
        {
            // Runs first so that the title prefix it sets is in place before the localized about
            // text is appended below.
            InitializeComponent();

            // The off-screen buffer covers the whole primary screen, regardless of the form's own
            // size.
            _DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

            // Back returns to the menu form unless something later overwrites
            // _bForm_previousScreen.
            _bForm_previousScreen = Program.SELECTION;

            // A missing or unreadable background image is tolerated: the exception is dropped, and
            // EVT_DRAW paints the background only when _bmp_background is not null.
            try
            {
                _bmp_background = new Bitmap(BASE_FORM.path + @"/gfx/background.png");
            }
            catch (Exception ex_background)
            {

            }

            _bmp_donate = mToolbox.Properties.Resources.donate;

            _bmp_logo = mToolbox.Properties.Resources.mToolbox;

            // Must follow the two bitmap assignments above, because the donation rectangles read
            // _bmp_donate.Width and Height.
            Layout();

            this.Text += GetValueFromIni("mtb_about");

            // Disposal releases the bitmaps, and resizing recomputes the layout only when the
            // screen size has changed.
            this.Disposed += new EventHandler(ABOUT_Disposed);

            this.Resize += new EventHandler(ABOUT_Resize);
        }

        /// <summary>
        /// Disposes and clears the logo and donate bitmaps without a check, since the constructor
        /// assigns both from resources, but tests the background first because its load may have
        /// failed.
        /// </summary>
        private void ABOUT_Disposed(object sender, EventArgs e)
        {
            _bmp_logo.Dispose(); _bmp_logo = null;

            _bmp_donate.Dispose(); _bmp_donate = null;

            if (_bmp_background != null)
            {
                _bmp_background.Dispose();

                _bmp_background = null;
            }
        }

        /// <summary>
        /// Recomputes rectangles only when the primary screen bounds differ from the cached
        /// _i_screenWidth and _i_screenHeight, so a resize with the same screen size keeps the
        /// current layout.
        /// </summary>
        private void ABOUT_Resize(object sender, EventArgs e)
        {
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width
                || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }

        /// <summary>
        /// Measures every string first, then builds each rectangle from the one above it, so the
        /// order of the assignments matters. Left-column items start at 10 * _d_factor plus
        /// _i_itemOffsetX; with _d_factor 2 that margin is 20 pixels.
        /// </summary>
        private void Layout()
        {
            Size size_mtoolbox = utilities.GetStringRectangle(this, "mToolbox", hugeBF);

            Size size_versionnumber = utilities.GetStringRectangle(this, utilities.GetVersionNumber(), smallBF);

            Size size_copyright = utilities.GetStringRectangle(this, "Copyright '09 by jdoe", tinyRegF);

            Size size_language = utilities.GetStringRectangle(this, GetValueFromIni("mtb_language"), tinyRegF);

            Size size_translator = utilities.GetStringRectangle(this, GetValueFromIni("mtb_translator"), tinyRegF);

            Size size_donation = utilities.GetStringRectangle(this, GetValueFromIni("mtb_donation"), smallRF);

            Size size_currencyEUR = utilities.GetStringRectangle(this, "EUR", smallBF);

            Size size_currencyUSD = utilities.GetStringRectangle(this, "USD", smallBF);

            Size size_visit = utilities.GetStringRectangle(this, GetValueFromIni("mtb_visit"), smallBF);

            Size size_url = utilities.GetStringRectangle(this, "http://www.toolbox-site.example", smallULF);

            _rect_mtoolbox = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                this._i_regionStartX,

                size_mtoolbox.Width,

                size_mtoolbox.Height);

            _rect_versionnumber = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                _rect_mtoolbox.Bottom,

                size_versionnumber.Width,

                size_versionnumber.Height);

            _rect_copyright = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                _rect_versionnumber.Bottom + (int)(10 * _d_factor),

                size_copyright.Width,

                size_copyright.Height);

            // A square of 75 scaled units, kept 10 units from the right edge: with _i_screenWidth
            // 480 and _d_factor 2 it gives X = 480 - 150 - 20 = 310 and width 150, so it ends at
            // 460.
            _rect_logo = new Rectangle(_i_screenWidth -

                    (int)(75 * _d_factor) -

                    (int)(10 * _d_factor) +

                    _i_itemOffsetX,

                    _i_regionStartX +

                    (int)(5 * _d_factor),

                    (int)(75 * _d_factor),

                    (int)(75 * _d_factor));

            _rect_language = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                _rect_copyright.Bottom +

                    (int)(35 * _d_factor),

                    size_language.Width,

                    size_language.Height);

            _rect_translator = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                _rect_language.Bottom +

                    (int)(10 * _d_factor),

                    size_translator.Width,

                    size_translator.Height);

            // Centred horizontally: with _i_screenWidth 480 and a measured width of 200, X = 240 -
            // 100 = 140.
            _rect_donation = new Rectangle(_i_screenWidth / 2 - size_donation.Width / 2 + _i_itemOffsetX,

                _rect_translator.Bottom +

                    (int)(35 * _d_factor),

                    size_donation.Width,

                    size_donation.Height);

            // The two donation buttons are centred on the quarter and three-quarter points of the
            // screen width. For 480 pixels those centres are 120 and 360, and each button sits 10
            // scaled units below the donation text.
            _rect_donationEUR = new Rectangle((_i_screenWidth / 4) - ((int)(_bmp_donate.Width * _d_factor) / 2) + _i_itemOffsetX,

                _rect_donation.Bottom +

                    (int)(10 * _d_factor),

                    (int)(_bmp_donate.Width * _d_factor),

                    (int)(_bmp_donate.Height * _d_factor));

            // Currency labels sit directly beneath their buttons, centred on the same quarter
            // points.
            _rect_currencyEUR = new Rectangle((_i_screenWidth / 4) - (size_currencyUSD.Width / 2) + _i_itemOffsetX,

                _rect_donationEUR.Bottom,

                size_currencyEUR.Width,

                size_currencyEUR.Height);

            _rect_donationUSD = new Rectangle((_i_screenWidth - (_i_screenWidth / 4)) - ((int)(_bmp_donate.Width * _d_factor) / 2) + _i_itemOffsetX,

                _rect_donation.Bottom +

                    (int)(10 * _d_factor),

                    (int)(_bmp_donate.Width * _d_factor),

                    (int)(_bmp_donate.Height * _d_factor));

            _rect_currencyUSD = new Rectangle((_i_screenWidth / 2 + _i_screenWidth / 4) - (size_currencyUSD.Width / 2),

                _rect_donationUSD.Bottom,

                size_currencyUSD.Width,

                size_currencyUSD.Height);

            // The visit text and the address are pinned to the bottom rather than stacked. Their Y
            // is _i_regionEndY minus the bottom bar height, their own height and 5 scaled units,
            // so they stay above the bar whatever the content above them.
            _rect_visit = new Rectangle((int)(10 * _d_factor) + _i_itemOffsetX,

                this._i_regionEndY -

                    this._i_bottomBarHeight -

                    size_visit.Height -

                    (int)(5 * _d_factor),

                    size_visit.Width,

                    size_visit.Height);

            // Right-aligned with the same 10-unit margin as the logo: X is the screen width minus
            // the measured width minus 10 * _d_factor.
            _rect_url = new Rectangle(_i_screenWidth -

                    size_url.Width -

                    (int)(10 * _d_factor) +

                    _i_itemOffsetX,

                    this._i_regionEndY -

                    this._i_bottomBarHeight -

                    size_url.Height -

                    (int)(5 * _d_factor),

                    size_url.Width,

                    size_url.Height);
        }

        //------------------------------------------------------------

        public override void EVT_DOWN(int MouseX, int MouseY)
        {
            // Each pointer event replaces rect with a 4 by 4 box whose top-left corner is the
            // pointer; only EVT_UP acts on it.
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_MOVE(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);
        }

        public override void EVT_UP(int MouseX, int MouseY)
        {
            rect = new Rectangle(MouseX, MouseY, 4, 4);

            string
            openBrowser;

            // Looks for an alternative browser executable at this relative path and launches it if
            // the file exists; otherwise the default executable name is used. The choice is made
            // on every release, even when nothing is hit.
            if (File.Exists(@"Windows\OperaL.exe"))
            {
                openBrowser = @"OperaL.exe";
            }
            else
            {
                openBrowser = @"IExplorer.exe";
            }

            // --- Visit Project Web Site

            if (rect.IntersectsWith(_rect_url))
            {
                Process.Start(openBrowser, @"http://www.toolbox-site.example");
            }

            // --- Donate

            else if (rect.IntersectsWith(_rect_donationEUR))
            {
                // The two donation links differ only in currency_code. The EUR and USD buttons
                // share one else-if chain with the address link, so at most one of these three
                // pages opens per release.
                Process.Start(openBrowser, @"https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=jdoe%40mail%2eexample&item_name=Donation_mToolbox&item_number=donation&no_shipping=1&no_note=1&tax=0&currency_code=EUR&lc=EN&bn=PP%2dDonationsBF&charset=UTF%2d8");
            }
            else if (rect.IntersectsWith(_rect_donationUSD))
            {
                Process.Start(openBrowser, @"https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=jdoe%40mail%2eexample&item_name=Donation_mToolbox&item_number=donation&no_shipping=1&no_note=1&tax=0&currency_code=USD&lc=EN&bn=PP%2dDonationsBF&charset=UTF%2d8");
            }

            // This is a separate if, not part of the chain above, so a box overlapping both the
            // logo and a link triggers both. Tapping the logo opens Program.INFO without a slide
            // and hides this form.
            if (rect.IntersectsWith(_rect_logo))
            {
                _ANIMATEOPEN(Program.INFO, SLIDEDIRECTION.None);

                this.Hide();
            }

            // Back and exit form their own chain. Back slides to _bForm_previousScreen from the
            // right, while exit ends the application without hiding anything.
            if (rect.IntersectsWith(_rect_back))
            {
                _ANIMATEOPEN(_bForm_previousScreen, SLIDEDIRECTION.Right);

                this.Hide();
            }

            else if (rect.IntersectsWith(_rect_exit))
            {
                Application.Exit();
            }
        }

        //------------------------------------------------------------

        public override void EVT_DRAW(Graphics g)
        {
            // A null Graphics draws nothing. Painting order matters: the background goes first so
            // that every later item lands on top of it.
            if (g != null)
            {
                #region Draw background

                if (_bmp_background != null)
                {
                    g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX, 0, _i_screenWidth, _i_screenHeight), new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel);
                }

                #endregion

                // The back and exit buttons are each drawn as a white fill, then a centred label,
                // then a black outline, so the outline is not covered by the fill.
                g.FillRectangle(whiteBrush, new Rectangle(

                    _rect_back.X + _i_itemOffsetX,

                    _rect_back.Y,

                    _rect_back.Width,

                    _rect_back.Height));

                DrawText(GetValueFromIni("mtb_back"), new Rectangle(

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

                // Each text block is drawn in the rectangle that Layout measured with the same
                // string and font; both places must change together to keep the sizes matched.
                DrawText("mToolbox", new Rectangle(

                    this._rect_mtoolbox.X + _i_itemOffsetX,

                    this._rect_mtoolbox.Y,

                    this._rect_mtoolbox.Width,

                    this._rect_mtoolbox.Height),

                    hugeBF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                DrawText(utilities.GetVersionNumber(), new Rectangle(

                    this._rect_versionnumber.X + _i_itemOffsetX,

                    this._rect_versionnumber.Y,

                    this._rect_versionnumber.Width,

                    this._rect_versionnumber.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                DrawText("Copyright '09 by jdoe", new Rectangle(

                    this._rect_copyright.X + _i_itemOffsetX,

                    this._rect_copyright.Y,

                    this._rect_copyright.Width,

                    this._rect_copyright.Height),

                    tinyRegF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                // The logo's top-left pixel colour is passed as both bounds of iA's colour key
                // before the logo is drawn through iA.
                iA.SetColorKey(_bmp_logo.GetPixel(0, 0), _bmp_logo.GetPixel(0, 0));

                g.DrawImage(_bmp_logo, new Rectangle(

                    this._rect_logo.X + _i_itemOffsetX,

                    this._rect_logo.Y,

                    this._rect_logo.Width,

                    this._rect_logo.Height),

                    0, 0,

                    _bmp_logo.Width,

                    _bmp_logo.Height,

                    GraphicsUnit.Pixel,

                    iA);

                DrawText(GetValueFromIni("mtb_language"), new Rectangle(

                    this._rect_language.X + _i_itemOffsetX,

                    this._rect_language.Y,

                    this._rect_language.Width,

                    this._rect_language.Height),

                    tinyRegF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                DrawText(GetValueFromIni("mtb_translator"), new Rectangle(

                    this._rect_translator.X + _i_itemOffsetX,

                    this._rect_translator.Y,

                    this._rect_translator.Width,

                    this._rect_translator.Height),

                    tinyRegF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                DrawText(GetValueFromIni("mtb_donation"), new Rectangle(

                    this._rect_donation.X + _i_itemOffsetX,

                    this._rect_donation.Y,

                    this._rect_donation.Width,

                    this._rect_donation.Height),

                    smallRF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                // The key is set once from the donate bitmap's corner pixel and reused for both
                // the EUR and the USD button images.
                iA.SetColorKey(_bmp_donate.GetPixel(0, 0), _bmp_donate.GetPixel(0, 0));

                g.DrawImage(_bmp_donate, new Rectangle(

                    this._rect_donationEUR.X + _i_itemOffsetX,

                    this._rect_donationEUR.Y,

                    this._rect_donationEUR.Width,

                    this._rect_donationEUR.Height),

                    0, 0,

                    _bmp_donate.Width,

                    _bmp_donate.Height,

                    GraphicsUnit.Pixel,

                    iA);

                DrawText("EUR", new Rectangle(

                    this._rect_currencyEUR.X + _i_itemOffsetX,

                    this._rect_currencyEUR.Y,

                    this._rect_currencyEUR.Width,

                    this._rect_currencyEUR.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                g.DrawImage(_bmp_donate, new Rectangle(

                    this._rect_donationUSD.X + _i_itemOffsetX,

                    this._rect_donationUSD.Y,

                    this._rect_donationUSD.Width,

                    this._rect_donationUSD.Height),

                    0, 0,

                    _bmp_donate.Width,

                    _bmp_donate.Height,

                    GraphicsUnit.Pixel,

                    iA);

                DrawText("USD", new Rectangle(

                    this._rect_currencyUSD.X + _i_itemOffsetX,

                    this._rect_currencyUSD.Y,

                    this._rect_currencyUSD.Width,

                    this._rect_currencyUSD.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Center,

                    g);

                DrawText(GetValueFromIni("mtb_visit"), new Rectangle(

                    this._rect_visit.X + _i_itemOffsetX,

                    this._rect_visit.Y,

                    this._rect_visit.Width,

                    this._rect_visit.Height),

                    smallBF,

                    blackBrush,

                    TextDirection.Left,

                    g);

                // The address drawn here is the same literal that Layout measures and EVT_UP
                // opens; keep all three in step.
                DrawText(@"http://www.toolbox-site.example", new Rectangle(

                    this._rect_url.X + _i_itemOffsetX,

                    this._rect_url.Y,

                    this._rect_url.Width,

                    this._rect_url.Height),

                    smallULF,

                    blackBrush,

                    TextDirection.Left,

                    g);
            }
        }

        /// <summary>
        /// Releases the designer container when disposing explicitly; the bitmaps are freed
        /// separately by the Disposed handler.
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
        /// Sets a title prefix that the constructor completes with the localized about text.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "mToolbox - ";
            this.AutoScroll = true;
        }
    }
}
