/*
 * Presents a settings page of five on/off switches, each bound to a named value read with
 * mTB.GetValue and written with mTB.SetValue. The Load handler measures the topic rectangle first
 * and then builds the rows into the static _MENU list below it. EVT_UP hit-tests the rows near the
 * visible region against the release point, flips the stored value and asks for a repaint.
 * EVT_DRAW reads each stored value on every paint to choose the switch's look. Back slides to the
 * screen recorded at construction, and Exit ends the application.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using mToolbox;
using mToolbox.methode;

namespace mToolbox
{
    public class SETTINGS : BASE_FORM
    {
        #region variables
        private System.ComponentModel.IContainer components;
        public Rectangle _rect_topic;
        public Rectangle _rect_description;

        /// <summary>
        /// Static, so one list is shared by every SETTINGS instance and outlives the form;
        /// Menu_Load appends to it without clearing it.
        /// </summary>
        public static List<mToolbox.SETTINGS.MENU> _MENU = new List<mToolbox.SETTINGS.MENU>();

        /// <summary>
        /// One row of the page. Its id is also its index in _MENU. Positions are unscrolled;
        /// _i_itemOffsetX and _i_itemOffsetY are added when drawing and hit-testing. _b_visible
        /// holds the stored value only as read at load.
        /// </summary>
        public struct MENU
        {
            public int    _i_id;
            public string _s_text;
            public int    _i_positionX;
            public int    _i_positionY;
            public int    _i_itemWidth;
            public int    _i_itemHeight;
            public bool   _b_visible;
            public string _s_regKey;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "mToolbox - ";
            this.AutoScroll = true;
        }

        #region constructor
        public SETTINGS()
        {
            InitializeComponent();

            // The buffer covers the whole primary screen.
            _DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);

            // Remembered so the back button can return to the screen that was current when this
            // form was built.
            _bForm_previousScreen = Program.SELECTION;

            // A missing or unreadable image leaves _bmp_background null, and EVT_DRAW then skips
            // the background.
            try
            {
                _bmp_background = new Bitmap(path + "/gfx/background.png");
            }
            catch (Exception)
            {
            }

            this.Text += GetValueFromIni("mtb_settings");
            // Rows are built when the form loads rather than here, so _MENU is untouched until
            // then.
            this.Load += new EventHandler(Menu_Load);
            this.Disposed += new EventHandler(SETTINGS_Disposed);
           
        }
        #endregion

        #region disposed
        void SETTINGS_Disposed(object sender, EventArgs e)
        {
            // Setting the field to null after disposing makes EVT_DRAW's null check skip the
            // released bitmap.
            if (_bmp_background != null)
            {
                _bmp_background.Dispose();
                _bmp_background = null;
            }
        }
        #endregion

        #region Menu_Load
        void Menu_Load(object sender, EventArgs e)
        {
            // Restarting the counter gives ids 0 to 4. EVT_UP indexes _MENU by id, so ids equal
            // list positions only when _MENU was empty before this call.
            _i_itemCount = 0;

            // The topic rectangle must be set before the rows are added, because each row's Y
            // starts from its bottom.
            Size helpSize = utilities.GetStringRectangle(this, GetValueFromIni("mtb_settings_topic"), smallRF);
            _rect_topic = new Rectangle(
                0,
                0, 
                _i_screenWidth,
                helpSize.Height);

            // Each stored value is cast to int, and the row counts as visible only when it equals
            // 1.
            AddMenuItem(GetValueFromIni("mtb_waterlevel"), (int) mTB.GetValue("WaterLevel", 1), "WaterLevel");
            AddMenuItem(GetValueFromIni("mtb_ruler"),      (int) mTB.GetValue("Ruler",      1), "Ruler");
            AddMenuItem(GetValueFromIni("mtb_lightsensor"), (int) mTB.GetValue("LightSensor",     1), "LightSensor");
            AddMenuItem(GetValueFromIni("mtb_shocksensor"), (int) mTB.GetValue("ShockSensor",     1), "ShockSensor");
            AddMenuItem(GetValueFromIni("mtb_animations"), (int) mTB.GetValue("Animations", 1), "Animations");

            // The description sits 10 scaled units below the last row; Last needs a non-empty
            // list, which the five adds ensure. Example with _d_factor 1, _i_itemSize 80 and a
            // topic 20 high: rows are 60 high at Y 30, 90, 150, 210 and 270, so the description
            // starts at 270 + 60 + 10 = 340.
            _rect_description = new Rectangle(
                (int)(10 * _d_factor),
                _MENU.Last()._i_positionY + _MENU.Last()._i_itemHeight + (int)(10 * _d_factor),
                _i_screenWidth - (int)(20 * _d_factor),
                (int)(30 * _d_factor));
        }

        /// <summary>
        /// Rows are three quarters of _i_itemSize high and stacked without gaps, starting 10 scaled
        /// units below the topic. The current count becomes the id and is then incremented.
        /// </summary>
        private void AddMenuItem(string Name, int visible, string regKey)
        {
            _MENU.Add(new mToolbox.SETTINGS.MENU()
            {
                _i_id = _i_itemCount,
                _s_text = Name,
                _i_positionX = 0,
                _i_positionY = _rect_topic.Bottom + (int)(10 * _d_factor) + (int)(_i_itemSize*0.75)*_i_itemCount,
                _i_itemWidth = _i_screenWidth,
                _i_itemHeight = (int)(_i_itemSize * 0.75),
                _b_visible = visible == 1,
                _s_regKey  = regKey
            });

            _i_itemCount++;
        }
        #endregion

        #region touchpad functions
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

            // Releases at or above _i_regionStartY are ignored entirely, including over the back
            // and exit buttons.
            if (MouseY > _i_regionStartY)
            {
                // Only rows whose shifted top lies between one item size above the region start
                // and the region end are hit-tested.
                _MENU
                    .Where(_M =>    _M._i_positionY + _i_itemOffsetY > _i_regionStartY - _i_itemSize &&
                                    _M._i_positionY + _i_itemOffsetY < _i_regionEndY)
                    .ToList()
                    .ForEach(_M =>
                    {
                        if (Mouse.IsAreaClicked(MouseX, MouseY, _M._i_positionX + _i_itemOffsetX, _M._i_positionY + _i_itemOffsetY, _M._i_itemWidth, _M._i_itemHeight))
                        {

                            // The entry is looked up by id. A stored 1 becomes 0, and any other
                            // value becomes 1.
                            if ((int)mTB.GetValue(_MENU[_M._i_id]._s_regKey, 1) == 1)
                            {                            
                                mTB.SetValue(_MENU[_M._i_id]._s_regKey, 0);                                
                            }
                            else
                            {
                                mTB.SetValue(_MENU[_M._i_id]._s_regKey, 1);
                             }
                             
                            // Needed because EVT_DRAW rereads the stored value; _b_visible is not
                            // updated by the toggle.
                            Invalidate();
                        }
                    });

                // These hit tests use the unshifted button rectangles. Back is checked first, so
                // it wins if both intersect.
                if (rect.IntersectsWith(_rect_back))
                {
                    // Slides the remembered screen in from the right, then hides this form rather
                    // than closing it.
                    _ANIMATEOPEN(_bForm_previousScreen, BASE_FORM.SLIDEDIRECTION.Right);
                    Hide();
                }
                else if (rect.IntersectsWith(_rect_exit))
                {
                    System.Windows.Forms.Application.Exit();
                }
            }
        }
        #endregion
        private object _o_drawLock = new object();

        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            {
                #region draw main form with custom background

                if (_bmp_background != null)
                {
                    // Stretches the whole bitmap to the screen size; it moves sideways with the X
                    // offset but ignores the Y offset.
                    g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX, 0,
                                                                     _i_screenWidth, _i_screenHeight),
                                                       new Rectangle(0, 0, _bmp_background.Width, _bmp_background.Height),
                                                       GraphicsUnit.Pixel);
                }

                DrawText(GetValueFromIni("mtb_settings_topic"),
                    new Rectangle(_rect_topic.X + _i_itemOffsetX, _rect_topic.Y + _i_itemOffsetY, _rect_topic.Width, _rect_topic.Height),
                                    smallRF,
                                    blackBrush,
                                    TextDirection.Center,
                                    g);

                #endregion

                #region draw settings

                for (int i = 0; i <= _MENU.Count - 1; i++)
                {
                    #region draw menu element
                    // The row fill colour is sampled from buffer pixel (1,1), so rows take
                    // whatever colour is at the buffer's top-left corner. RectangleCorners.None
                    // leaves every corner square.
                    utilities.DrawRoundedRectangle(g,
                                                    options._grayPen,
                                                    _DBFR._BI.GetPixel(1, 1),
                                                    new Rectangle(
                                                            _MENU[i]._i_positionX + _i_itemOffsetX,
                                                            _MENU[i]._i_positionY + _i_itemOffsetY,
                                                            _MENU[i]._i_itemWidth,
                                                            _MENU[i]._i_itemHeight),
                                                    new Size(_i_cornerBig, _i_cornerBig),
                                                    utilities.RectangleCorners.None,
                                                    _MENU[i]._s_text,
                                                    smallBF,
                                                    blackBrush,
                                                    utilities.TextDirection.Left);
                    #endregion

                    #region draw toggle

                    // On state: a 50 by 20 track ending 10 scaled units from the row's right edge,
                    // with the knob over its right half. Off state draws the same track with the
                    // knob over its left half. Both are centred by subtracting 10 from the row's
                    // middle Y. Example at _d_factor 1 with a row 480 wide: the track spans 420 to
                    // 470, the on knob 445 to 470 and the off knob 420 to 445.
                    if ((int)mTB.GetValue(_MENU[i]._s_regKey, 1) == 1)
                    {
                        utilities.DrawRoundedRectangle(g,
                                                        options._blackPen,
                                                        options._itemColor_2,
                                                        new Rectangle(
                                                                _MENU[i]._i_positionX + _MENU[i]._i_itemWidth - (int)(60 * _d_factor) + _i_itemOffsetX,
                                                                _MENU[i]._i_positionY + (_MENU[i]._i_itemHeight / 2) - (int)(10 * _d_factor) + _i_itemOffsetY,
                                                                (int)(50 * _d_factor),
                                                                (int)(20 * _d_factor)),
                                                        new Size(_i_cornerSmall, _i_cornerSmall),
                                                        utilities.RectangleCorners.All,
                                                        " " + GetValueFromIni("mtb_on"),
                                                        tinyBF,
                                                        blackBrush,
                                                        utilities.TextDirection.Left);
                        utilities.DrawRoundedRectangle(g,
                                                        options._blackPen,
                                                        options._itemColorPressed,
                                                        new Rectangle(
                                                                _MENU[i]._i_positionX + _MENU[i]._i_itemWidth - (int)(35 * _d_factor) + _i_itemOffsetX,
                                                                _MENU[i]._i_positionY + (_MENU[i]._i_itemHeight / 2) - (int)(10 * _d_factor) + _i_itemOffsetY,
                                                                (int)(25 * _d_factor),
                                                                (int)(20 * _d_factor)),
                                                        new Size(_i_cornerSmall, _i_cornerSmall),
                                                        utilities.RectangleCorners.All,
                                                        "",
                                                        tinyBF,
                                                        blackBrush,
                                                        utilities.TextDirection.Right);
                    }
                    else
                    {
                        utilities.DrawRoundedRectangle(g,
                                                        options._blackPen,
                                                        options._itemColor_3,
                                                        new Rectangle(
                                                                _MENU[i]._i_positionX + _MENU[i]._i_itemWidth - (int)(60 * _d_factor) + _i_itemOffsetX,
                                                                _MENU[i]._i_positionY + (_MENU[i]._i_itemHeight / 2) - (int)(10 * _d_factor) + _i_itemOffsetY,
                                                                (int)(50 * _d_factor),
                                                                (int)(20 * _d_factor)),
                                                        new Size(_i_cornerSmall, _i_cornerSmall),
                                                        utilities.RectangleCorners.All,
                                                        GetValueFromIni("mtb_off") + " ",
                                                        tinyBF,
                                                        blackBrush,
                                                        utilities.TextDirection.Right);
                        utilities.DrawRoundedRectangle(g,
                                                        options._blackPen,
                                                        options._itemColorPressed,
                                                        new Rectangle(
                                                                _MENU[i]._i_positionX + _MENU[i]._i_itemWidth - (int)(60 * _d_factor) + _i_itemOffsetX,
                                                                _MENU[i]._i_positionY + (_MENU[i]._i_itemHeight / 2) - (int)(10 * _d_factor) + _i_itemOffsetY,
                                                                (int)(25 * _d_factor),
                                                                (int)(20 * _d_factor)),
                                                        new Size(_i_cornerSmall, _i_cornerSmall),
                                                        utilities.RectangleCorners.All,
                                                        "",
                                                        tinyBF,
                                                        blackBrush,
                                                        utilities.TextDirection.Left);
                    }
                    #endregion
                }

                DrawText(GetValueFromIni("mtb_settings_description"),
                    new Rectangle(_rect_description.X + _i_itemOffsetX, _rect_description.Y + _i_itemOffsetY, _rect_description.Width, _rect_description.Height),
                                    tinyRegF,
                                    blackBrush,
                                    TextDirection.Center,
                                    g);

                #region draw control buttons
                // Each button is drawn as a white fill, then a centred label, then a black
                // outline. Y takes no offset, so buttons stay put while rows scroll vertically.
                g.FillRectangle(whiteBrush, new Rectangle(
                                                _rect_back.X + _i_itemOffsetX,
                                                _rect_back.Y,
                                                _rect_back.Width,
                                                _rect_back.Height));

                DrawText(GetValueFromIni("mtb_back"),
                                        new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height),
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

                DrawText(GetValueFromIni("mtb_exit"),
                                        new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height),
                                        smallBF,
                                        blackBrush,
                                        TextDirection.Center,
                                        g);

                g.DrawRectangle(options._blackPen, new Rectangle(
                                                _rect_exit.X + _i_itemOffsetX,
                                                _rect_exit.Y,
                                                _rect_exit.Width,
                                                _rect_exit.Height));
                #endregion

                #endregion
            }
        }
    }
}
