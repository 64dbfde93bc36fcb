using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using mToolbox;
using Microsoft.Win32;
using Microsoft.WindowsCE.Forms;

namespace mToolbox
{
    public class SPLASH_SCREEN : BASE_FORM
    {
        private IContainer components;

        private object _o_drawLock = new object();

        private Rectangle _rect_mtoolbox;
        private Rectangle _rect_versionnumber;
        private Rectangle _rect_copyright;
        private Rectangle _rect_logo;

        /// <summary>
        /// Taken from the embedded resources and drawn scaled with a colour key.
        /// </summary>
        private Bitmap _bmp_logo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region InitializeComponent
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.WindowState = FormWindowState.Maximized;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "mToolbox";
            this.AutoScroll = true;
            this.Name = "frmSplash";
        }
        #endregion
        public SPLASH_SCREEN()
        {
            InitializeComponent();
            // OnPaint in the base draws into _DBFR, so the buffer has to exist before the form is
            // first shown.
            _DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
            // A missing or unreadable image leaves _bmp_background null; the drawing code and the
            // base resize handler both check for that.
            try
            { _bmp_background = new Bitmap(path + @"/gfx/background.png"); }
            catch(Exception ex) { }
            _bmp_logo = Properties.Resources.mToolbox;
            // Runs after the base constructor, so the screen size and _d_factor are already set.
            Layout();
            this.Text = "mToolbox";
            this.Disposed += new System.EventHandler(this.SPLASH_SCREEN_Disposed);
            this.Resize += new System.EventHandler(this.SPLASH_SCREEN_Resize);
        }
        /// <summary>
        /// The base Disposed handler was attached first and runs first, disposing and nulling the
        /// background; the null check here then skips it.
        /// </summary>
        private void SPLASH_SCREEN_Disposed(object sender, System.EventArgs e)
        {
            if (_bmp_background != null)
            { _bmp_background.Dispose(); _bmp_background = null; }
            _bmp_logo.Dispose(); _bmp_logo = null;
        }
        /// <summary>
        /// The base Resize handler runs before this one and stores Width and Height. Layout is
        /// redone only when those differ from the primary screen bounds.
        /// </summary>
        private void SPLASH_SCREEN_Resize(object sender, System.EventArgs e)
        {
            if (_i_screenWidth != Screen.PrimaryScreen.Bounds.Width || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
            {
                Layout();
            }
        }
        private void Layout()
        {
            Size s_mToolboxText = mToolbox.utilities.GetStringRectangle(this, "mToolbox", hugeBF);
            Size s_versionText = mToolbox.utilities.GetStringRectangle(this, mToolbox.utilities.GetVersionNumber(), smallBF);
            Size s_copyrightText = mToolbox.utilities.GetStringRectangle(this, "Copyright '09 by Ridgeway", tinyRegF);
            // The title is centred on one fifth of the screen height; the version line sits 20
            // scaled pixels below it.
            _rect_mtoolbox = new Rectangle(_i_itemOffsetX, _i_screenHeight / 5 - (s_mToolboxText.Height / 2), _i_screenWidth, s_mToolboxText.Height);
            _rect_versionnumber = new Rectangle(_i_itemOffsetX, _rect_mtoolbox.Bottom + (int)(20 * _d_factor), _i_screenWidth, s_versionText.Height);
            // The logo is divided by (int)(2 / factor), so it is half size at factor 1 and full
            // size at factor 2, and it is centred horizontally under the version line.
            _rect_logo = new Rectangle(_i_screenWidth / 2 - _bmp_logo.Width / (int)(2 / _d_factor) / 2 + _i_itemOffsetX, _rect_versionnumber.Bottom + (int)(20 * _d_factor), _bmp_logo.Width / (int)(2 / _d_factor), _bmp_logo.Height / (int)(2 / _d_factor));
            _rect_copyright = new Rectangle(_i_itemOffsetX, _i_screenHeight - s_copyrightText.Height - (int)(20 * _d_factor), _i_screenWidth, s_copyrightText.Height);
        }
        public override void EVT_DOWN(int MouseX, int MouseY)
        { rect = new Rectangle(MouseX, MouseY, 4, 4); }
        public override void EVT_MOVE(int MouseX, int MouseY)
        { rect = new Rectangle(MouseX, MouseY, 4, 4); }
        public override void EVT_UP(int MouseX, int MouseY)
        { rect = new Rectangle(MouseX, MouseY, 4, 4); }
        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                if (_bmp_background != null)
                { g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX, 0, _i_screenWidth, _i_screenHeight), new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel); }
                DrawText("mToolbox", new Rectangle(_rect_mtoolbox.X + _i_itemOffsetX, _rect_mtoolbox.Y, _rect_mtoolbox.Width, _rect_mtoolbox.Height), hugeBF, blackBrush, TextDirection.Center, g);
                DrawText(mToolbox.utilities.GetVersionNumber(), new Rectangle(_rect_versionnumber.X + _i_itemOffsetX, _rect_versionnumber.Y, _rect_versionnumber.Width, _rect_versionnumber.Height), smallBF, blackBrush, TextDirection.Center, g);
                // The logo's top-left pixel colour becomes transparent, so its plain background
                // does not cover the image behind it.
                iA.SetColorKey(_bmp_logo.GetPixel(0, 0), _bmp_logo.GetPixel(0, 0));
                g.DrawImage(_bmp_logo, new Rectangle(_rect_logo.X + _i_itemOffsetX, _rect_logo.Y, _rect_logo.Width, _rect_logo.Height), 0, 0, _bmp_logo.Width, _bmp_logo.Height, GraphicsUnit.Pixel, iA);
                DrawText("Copyright '09 by Ridgeway", new Rectangle(_rect_copyright.X + _i_itemOffsetX, _rect_copyright.Y, _rect_copyright.Width, _rect_copyright.Height), tinyRegF, blackBrush, TextDirection.Center, g);
            }
        }
    }
}
