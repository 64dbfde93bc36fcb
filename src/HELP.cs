/*
 * Shows a help page of stacked text blocks and closes on any touch release. The constructor
 * creates a double buffer inset from the screen edges. Layout then fills six slots: the heading
 * read with key "mtb_help" and up to five caller lines. It measures each slot and stacks their
 * rectangles top to bottom. EVT_DRAW paints each slot in its rectangle, shifted sideways by
 * _i_itemOffsetX.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace mToolbox
{
    public class HELP : BASE_FORM
    {
        #region variables
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Slot 0 holds the heading and slots 1 to 5 the caller lines; all three arrays share these
        /// indices.
        /// </summary>
        private Rectangle[] _rect_helpText = new Rectangle[6];
        private string[] _s_helpText = new string[6];
        private Size[] _size_helpText = new Size[6];
        #endregion

        /// <summary>
        /// text needs at least five elements, since Layout reads indices 0 to 4; a null entry
        /// leaves its slot unset.
        /// </summary>
        public HELP(string[] text)
        {
            InitializeComponent();
       
            // The buffer starts 20 scaled units from the left and top and is 40 scaled units
            // smaller than the screen width and working-area height, leaving a margin on each
            // side.
            _DBFR = new _DOUBLEBUFFER((int)(20 * _d_factor),
                                        (int)(20 * _d_factor),
                                        Screen.PrimaryScreen.Bounds.Width - (int)(40 * _d_factor),
                                        Screen.PrimaryScreen.WorkingArea.Height - (int)(40 * _d_factor));

            _b_showAlphaBackground = true;

            this.Text += GetValueFromIni("mtb_help");

            // Must run after _DBFR exists, because rectangle widths come from its bitmap width.
            Layout(text);

            this.Disposed += new EventHandler(HELP_Disposed);
        }

        #region disposed
        void HELP_Disposed(object sender, EventArgs e)
        {
        }
        #endregion

        private void Layout(string[] text)
        {
            _s_helpText[0]= GetValueFromIni("mtb_help");
            if(text[0] != null) _s_helpText[1] = text[0];
            if(text[1] != null) _s_helpText[2] = text[1];
            if(text[2] != null) _s_helpText[3] = text[2];
            if(text[3] != null) _s_helpText[4] = text[3];
            if(text[4] != null) _s_helpText[5] = text[4];

            _size_helpText[0] = utilities.GetStringRectangle(this, _s_helpText[0], smallBF);
      
            // Caller lines are measured in tinyRegF, the same font EVT_DRAW uses for them, so the
            // measured heights fit.
            for (int i = 1; i < 6; i++) _size_helpText[i] = utilities.GetStringRectangle(this, _s_helpText[i], tinyRegF);
      
            _rect_helpText[0] = new Rectangle(  (int)(10 * _d_factor),
                                                (int)(5 * _d_factor),
                                                _DBFR._BI.Width - (int)(10 * _d_factor),
                                                _size_helpText[0].Height);

            // Each block starts 5 scaled units below the previous one and is twice its measured
            // height, so DrawString can wrap onto a second line. Example at _d_factor 1 with a
            // heading 20 high: the heading spans 5 to 25, and slot 1 starts at 30.
            for (int i = 1; i < 6; i++)
            {
                _rect_helpText[i] = new Rectangle(  (int)(10 * _d_factor),
                                                    _rect_helpText[i-1].Bottom + (int)(5 * _d_factor),
                                                    _DBFR._BI.Width - (int)(20 * _d_factor),
                                                    _size_helpText[i].Height*2);
            }
        }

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
            // Down and move only record the touch point; the release ends the page.
            Close();
        }
        #endregion

        public override void EVT_DRAW(Graphics g)
        {
            if (g != null)
            { 
                g.DrawString(_s_helpText[0], smallBF, blackBrush,
                    new RectangleF(_rect_helpText[0].X + _i_itemOffsetX, _rect_helpText[0].Y,
                                   _rect_helpText[0].Width, _rect_helpText[0].Height));
                 
                for (int i = 1; i < 6; i++)
                    g.DrawString(_s_helpText[i], tinyRegF, blackBrush,
                                                 new RectangleF(_rect_helpText[i].X + _i_itemOffsetX,
                                                                _rect_helpText[i].Y,
                                                                _rect_helpText[i].Width,
                                                                _rect_helpText[i].Height));              
            }
        }

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Text = "mToolbox - ";
            this.AutoScroll = true;
        }


        private object _o_drawLock = new object();
    }
}
