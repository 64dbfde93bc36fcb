/*
 * A spirit-level screen for a touch device. A 100 ms timer reads the gravity vector from `gsen`
 * and subtracts the stored calibration. It invalidates the form only when either axis has changed
 * by more than 0.1. `EVT_DRAW` paints into the back buffer in layers: background, buttons, tube
 * and compass images, then pointers and a bubble displaced by the gravity vector, then marker
 * lines and angle text. `Layout` derives every rectangle from the cached screen size and
 * `_d_factor`; it runs from the constructor and again on resize when the primary screen size
 * differs. Touch-up events toggle hold (which stops the timer), trigger sensor calibration, slide
 * back to the previous screen, or exit.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace mToolbox
{
	public class WATER_LEVEL : BASE_FORM
	{
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Windows Forms timer, so its ticks run on the UI thread alongside drawing. Hold toggles
		/// its Enabled flag.
		/// </summary>
		private Timer tmrUpdate = new Timer();
		
		private sensor gsen = new sensor();
		
		private Image _img_horiTube;
		private Image _img_veriTube;
		private Image _img_horiPointer;
		private Image _img_veriPointer;
		private Image _img_compass;

		private Rectangle _rect_horiTube;
		private Rectangle _rect_veriTube;
		private Rectangle _rect_horiPointer;
		private Rectangle _rect_veriPointer;
		private Rectangle _rect_compass;
		private Rectangle _rect_hold;
		private Rectangle _rect_calibrate;

		/// <summary>
		/// Two angles from the sensor: index 0 is shown negated under the horizontal tube, index 1
		/// beside the vertical tube. `drawText` replaces the array on every draw.
		/// </summary>
		private double[] _d_angleOffset = new double[2];

		private bool _b_hold = false;

		private Pen line = new Pen(Color.Blue,3);
		private Pen redLine = new Pen(Color.Red,1);
		private Pen smallline = new Pen(Color.Blue,2);
		
		private object _o_drawLock = new Object();
		
#region constructor and destructor

		public WATER_LEVEL()
		{

			InitializeComponent();

			
			// The back buffer covers the whole primary screen, not just the client area.
			this._DBFR = new _DOUBLEBUFFER(0,0,Screen.PrimaryScreen.Bounds.Width,Screen.PrimaryScreen.Bounds.Height);
			
			// Remembered so the back button can slide to the screen that was showing before this
			// one.
			_bForm_previousScreen = Program.SELECTION;

			// The background is optional: a load failure is swallowed, and `EVT_DRAW` skips the
			// image while the field is null.
			try
			{
				_bmp_background = new Bitmap(path+"/gfx/background.png");
			}catch(Exception){}
			
			// These images are loaded without a guard, so a missing file throws out of the
			// constructor. They must exist before `Layout` runs, because `Layout` reads the
			// pointer image sizes.
			_img_horiTube = new Bitmap(path+"/gfx/horizontaltube.png");
			_img_veriTube = new Bitmap(path+"/gfx/verticaltube.png");
			_img_horiPointer = new Bitmap(path+"/gfx/pointer.png");
			_img_veriPointer = new Bitmap(path+"/gfx/veripointer.png");
			_img_compass = new Bitmap(path+"/gfx/waterlevel_round.png");

			WaterLevel_Timer();
			_d_angleOffset = gsen.PointerPosition();

			Layout();
			
			smallline.DashStyle = DashStyle.Dash;
			
			this.Text += GetValueFromIni("mtb_waterlevel");
			
			// The Disposed handler releases the sensor, the timer, every image and the three pens.
			this.Disposed += new EventHandler(WATER_LEVEL_Disposed);
			this.Resize += new EventHandler(WATER_LEVEL_Resize);
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		
		private void WATER_LEVEL_Disposed(object sender, EventArgs e)
		{
			gsen.Sensor_Dispose();
			tmrUpdate.Dispose();tmrUpdate = null;
			
			if(_img_compass!=null){_img_compass.Dispose();_img_compass=null;}
			if(_img_horiPointer!=null){_img_horiPointer.Dispose();_img_horiPointer=null;}
			if(_img_horiTube!=null){_img_horiTube.Dispose();_img_horiTube=null;}
			if(_img_veriPointer!=null){_img_veriPointer.Dispose();_img_veriPointer=null;}
			if(_img_veriTube!=null){_img_veriTube.Dispose();_img_veriTube=null;}
			if(_bmp_background!=null){_bmp_background.Dispose();_bmp_background=null;}
			if(line!=null){line.Dispose();line=null;}
			if(smallline!=null){smallline.Dispose();smallline=null;}
			if(redLine!=null){redLine.Dispose();redLine=null;}

		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Text = "mToolbox - ";
			this.AutoScroll = true;
		}
		

		
#endregion
#endregion constructor and destructor
		
#region water level timer function
		/// <summary>
		/// starts the timer that updates the screen every 100 milliseconds
		/// </summary>
		public void WaterLevel_Timer()
		{
			// The constructor calls this once; each call attaches another Tick handler.
			tmrUpdate.Interval = 100;
			tmrUpdate.Enabled = true;
			tmrUpdate.Tick+=new EventHandler(WaterlevelUpdate);
		}
		
		private void WATER_LEVEL_Resize(object sender, EventArgs e)
		{
			// Re-layout happens only when the primary screen size no longer matches the cached
			// width and height, for example after a rotation.
			if(_i_screenWidth != Screen.PrimaryScreen.Bounds.Width || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height)
			{
				Layout();
			}
		}
		
		/// <summary>
		/// With `_d_factor` 1, the horizontal tube spans the full width at `_i_regionStartY` and is
		/// 35 high. The vertical tube sits 30 below it and is 35 wide and 240 high. The compass is
		/// a 175 square at the right edge, its bottom level with the vertical tube.
		/// </summary>
		private void Layout()
		{
			_rect_horiTube = new Rectangle(0, _i_regionStartY, 
			                               _i_screenWidth ,(int)(35*_d_factor));
			_rect_veriTube = new Rectangle(0, _rect_horiTube.Bottom + (int)(30*_d_factor), 
			                               (int)(35*_d_factor), (int)(240*_d_factor));
			// Pointer size is the image size divided by the truncated integer `2/_d_factor`.
			// Factor 1 gives divisor 2 (half size), and factor 1.5 gives 2/1.5 = 1.33, so divisor
			// 1 (full size). The rectangle starts centred in its tube; `drawBars` overwrites X and
			// Y on every draw.
			_rect_horiPointer = new Rectangle(_rect_horiTube.X + _rect_horiTube.Width / 2 - _img_horiPointer.Width/(int)(2/_d_factor) / 2, 
			                                  _rect_horiTube.Y + _rect_horiTube.Height / 2 - _img_horiPointer.Height/(int)(2/_d_factor) / 2, 
			                                  _img_horiPointer.Width/(int)(2/_d_factor), _img_horiPointer.Height/(int)(2/_d_factor));
			_rect_veriPointer = new Rectangle(_rect_veriTube.X + _rect_veriTube.Width / 2 - _img_veriPointer.Width/(int)(2/_d_factor) / 2, _rect_veriTube.Y + _rect_veriTube.Height / 2 - _img_veriPointer.Height/(int)(2/_d_factor) / 2,
			                                  _img_veriPointer.Width/(int)(2/_d_factor), _img_veriPointer.Height/(int)(2/_d_factor));
			_rect_compass = new Rectangle(_i_screenWidth - (int)(175*_d_factor), _rect_veriTube.Bottom - (int)(175*_d_factor), 
			                              (int)(175*_d_factor), (int)(175*_d_factor));
			// Button widths and heights use integer division first. With `_i_itemSize` 48: width
			// 48/4*6 = 72 and height 48/8*5 = 30. The hold button's right edge sits near the
			// centre of the area right of the vertical tube, and calibrate follows directly to its
			// right.
			_rect_hold = new Rectangle(_rect_veriTube.Right + (_i_screenWidth - _rect_veriTube.Width) / 2  - _i_itemSize/4*6 + _i_itemOffsetX, _rect_veriTube.Y, 
			                           _i_itemSize/4*6, _i_itemSize/8*5);
			_rect_calibrate = new Rectangle(_rect_hold.X + _rect_hold.Width + _i_itemOffsetX, _rect_veriTube.Y, 
			                                _i_itemSize/4*6, _i_itemSize/8*5);
		}
#endregion
#region public functions
		/// <summary>
		/// drag event for touch screen
		/// here for getting the coordinates while mouse / pen button down on screen only
		/// </summary>
		public override void EVT_DOWN(int MouseX, int MouseY)
		{
			// A 4×4 hit box at the touch point; `EVT_UP` tests it against the button rectangles.
			this.rect = new Rectangle(MouseX,MouseY, 4,4);
		}
		
		/// <summary>
		/// drag event for touch screen
		/// for live dragging for example
		/// </summary>
		public override void EVT_MOVE(int MouseX, int MouseY)
		{
			this.rect = new Rectangle(MouseX,MouseY, 4,4);
		}
		
		/// <summary>
		/// up event on touch screen, here the operations are called
		/// </summary>
		public override void EVT_UP(int MouseX, int MouseY)
		{
			
			this.rect = new Rectangle(MouseX,MouseY, 4,4);

			// Hold flips state and disables the timer while held, so the gravity vector and the
			// picture freeze. `Invalidate` repaints the button in its pressed colours.
			if(this.rect.IntersectsWith(this._rect_hold))
			{

				if(!this._b_hold)
				{
					_b_hold = true;
				}
				else
				{
					_b_hold = false;
				}

				this.tmrUpdate.Enabled = !this._b_hold;
				this.Invalidate();

			}
			
			if(this.rect.IntersectsWith(this._rect_calibrate))
			{

				this.gsen.GSensor_Calibration();

			}
			
			// Back slides to the previous screen moving right, hides this form and returns, so the
			// exit test is skipped.
			if(this.rect.IntersectsWith(this._rect_back))
			{
				
				_ANIMATEOPEN(_bForm_previousScreen, BASE_FORM.SLIDEDIRECTION.Right);
				// always hide yourself at the end
				
				Hide();
				return;
			}
			
			if(this.rect.IntersectsWith(this._rect_exit))
			{
				
				Application.Exit();
			}
			
		}
		
		/// <summary>
		/// Layers are drawn in order, so later calls paint over earlier ones. `_i_itemOffsetX` is
		/// added to every X coordinate, shifting the whole screen sideways.
		/// </summary>
		public override void EVT_DRAW(Graphics g)
		{
			// the graphics "g" is the backbuffer
			if(g != null)
			{
				
				
#region draw background

			if (this._bmp_background != null)
			{
				g.DrawImage(this._bmp_background, new Rectangle(this._i_itemOffsetX, 0, this._i_screenWidth, _i_screenHeight), new Rectangle(0, 0, this._bmp_background.Width, this._bmp_background.Height), GraphicsUnit.Pixel);
			}
#endregion

#region draw buttons

				g.FillRectangle(whiteBrush, new Rectangle(this._rect_back.X+this._i_itemOffsetX, this._rect_back.Y, this._rect_back.Width, this._rect_back.Height));		
				DrawText(BASE_FORM.GetValueFromIni("mtb_back"), new Rectangle(this._rect_back.X+this._i_itemOffsetX, this._rect_back.Y, this._rect_back.Width, this._rect_back.Height), smallBF, blackBrush, BASE_FORM.TextDirection.Center, g);
				g.DrawRectangle(options._blackPen, new Rectangle(this._rect_back.X+this._i_itemOffsetX, this._rect_back.Y, this._rect_back.Width, this._rect_back.Height));
				
				g.FillRectangle(whiteBrush, new Rectangle(this._rect_exit.X+this._i_itemOffsetX,this._rect_exit.Y,this._rect_exit.Width,this._rect_exit.Height));
				DrawText(BASE_FORM.GetValueFromIni("mtb_exit"), new Rectangle(this._rect_exit.X+this._i_itemOffsetX, this._rect_exit.Y, this._rect_exit.Width, this._rect_exit.Height), smallBF, blackBrush, BASE_FORM.TextDirection.Center, g);
				g.DrawRectangle(options._blackPen, new Rectangle(this._rect_exit.X+this._i_itemOffsetX,this._rect_exit.Y,this._rect_exit.Width,this._rect_exit.Height));

				// The hold button's fill and font colours show whether hold is active.
				if(!_b_hold)
				{
					utilities.DrawRoundedRectangle(g,options._blackPen,options._itemColor,new Rectangle(_rect_hold.X+this._i_itemOffsetX,this._rect_hold.Y,this._rect_hold.Width,this._rect_hold.Height),
					                         new Size(this._i_cornerSmall,this._i_cornerSmall),utilities.RectangleCorners.LeftAll, BASE_FORM.GetValueFromIni("mtb_hold"),
					                         smallBF,options._itemFontColor, utilities.TextDirection.Center);
				}
				else
				{
					utilities.DrawRoundedRectangle(g,options._blackPen,options._itemColorPressed,new Rectangle(_rect_hold.X+this._i_itemOffsetX,this._rect_hold.Y,this._rect_hold.Width,this._rect_hold.Height),
					                         new Size(this._i_cornerSmall,this._i_cornerSmall),utilities.RectangleCorners.LeftAll, BASE_FORM.GetValueFromIni("mtb_hold"),
					                         smallBF,options._itemFontColorPressed, utilities.TextDirection.Center);
				}
				
				utilities.DrawRoundedRectangle(g,options._blackPen,options._itemColor,new Rectangle(_rect_calibrate.X+this._i_itemOffsetX,this._rect_calibrate.Y,this._rect_calibrate.Width,this._rect_calibrate.Height),
				                         new Size(this._i_cornerSmall,this._i_cornerSmall),utilities.RectangleCorners.RightAll, BASE_FORM.GetValueFromIni("mtb_calibrate"),
				                         smallBF,options._itemFontColor, utilities.TextDirection.Center);
#endregion
				
				// Pure magenta is keyed out, so magenta pixels in images drawn with `iA` are
				// transparent.
				iA.SetColorKey(Color.FromArgb(255, 0, 255), Color.FromArgb(255, 0, 255));

				drawContainers(g);
		        drawBars(g);
		        drawLines(g);
		        drawText(g);
			}
		}
		
		#endregion
		
		
		#region draw functions

		private void drawBars(Graphics g)			
		{			
			
			// X is the tube centre minus half the pointer width, plus the scaled gravity X,
			// reversed in sign. With factor 1 and gvec.X 0.4: (int)(0.4·-1·50) = -20, /4 = -5, so
			// the pointer moves 5 px left. `Math.Min` caps only the upper side, at the tube's
			// right edge, and the cap is applied before `_i_itemOffsetX` is added.
			this._rect_horiPointer.X = Math.Min(_rect_horiTube.Right, _rect_horiTube.Right - _rect_horiTube.Width / 2 - (_img_horiPointer.Width / (int)(2/_d_factor)) / 2 + (int)(gsen.gvec.X * -1 * (int)(50 * _d_factor))/4)+ _i_itemOffsetX;
			this._rect_horiPointer.Y = _rect_horiTube.Bottom - _rect_horiTube.Height / 2 - (_img_horiPointer.Height / (int)(2/_d_factor)) / 2;
			
			g.DrawImage(_img_horiPointer, _rect_horiPointer, 0, 0, _img_horiPointer.Width, _img_horiPointer.Height, GraphicsUnit.Pixel, iA);


			this._rect_veriPointer.X = _rect_veriTube.Right - _rect_veriTube.Width / 2 - (_img_veriPointer.Width / (int)(2/_d_factor)) / 2 + _i_itemOffsetX;
			// Same scheme vertically: X stays centred in the vertical tube, and Y moves against
			// gravity Y, capped at the tube's bottom.
			this._rect_veriPointer.Y = Math.Min(_rect_veriTube.Bottom, _rect_veriTube.Bottom - _rect_veriTube.Height / 2 - (_img_veriPointer.Height / (int)(2/_d_factor)) / 2 + (int)(gsen.gvec.Y * -1 * (int)(50 * _d_factor))/4);
			
			g.DrawImage(_img_veriPointer, _rect_veriPointer, 0, 0, _img_veriPointer.Width, _img_veriPointer.Height, GraphicsUnit.Pixel, iA);


		    // The bubble is a 15·factor circle centred on the compass, moved by gvec times
		    // -(int)(6.5·factor). Factor 1 gives a multiplier of 6, so gvec.X 2 shifts it 12 px
		    // left. No cap is applied.
		    g.FillEllipse(greenBrush, _rect_compass.Right - _rect_compass.Width/2 - (int)(7.5*_d_factor) + (int)(gsen.gvec.X * -(int)(6.5 * _d_factor)) + _i_itemOffsetX,
		                   _rect_compass.Bottom - _rect_compass.Height/2 - (int)(7.5*_d_factor) + (int)(gsen.gvec.Y * -(int)(6.5 * _d_factor)),
		                   (int)(15*_d_factor),(int)(15*_d_factor));
		    
			// Concentric guide rings with diameters 1/10, 1/4, 1/2 and 3/4 of the compass size.
			g.DrawEllipse(redLine,_rect_compass.X + _rect_compass.Width/2 - _rect_compass.Width / 20 + _i_itemOffsetX,
		    	_rect_compass.Y + _rect_compass.Height / 2 - _rect_compass.Height / 20,
		       _rect_compass.Width / 10 , _rect_compass.Height / 10);	
			
			g.DrawEllipse(redLine,_rect_compass.X + _rect_compass.Width/2 - _rect_compass.Width / 8 + _i_itemOffsetX,
		    	_rect_compass.Y + _rect_compass.Height / 2 - _rect_compass.Height / 8,
		       _rect_compass.Width / 4 , _rect_compass.Height / 4);	
			
			g.DrawEllipse(redLine,_rect_compass.X + _rect_compass.Width/2 - _rect_compass.Width / 4 + _i_itemOffsetX,
		    	_rect_compass.Y + _rect_compass.Height / 2 - _rect_compass.Height / 4,
		       _rect_compass.Width / 2, _rect_compass.Height / 2);	
			
			g.DrawEllipse(redLine,_rect_compass.X + _rect_compass.Width/2 - _rect_compass.Width / 4 * 3 / 2 + _i_itemOffsetX,
		    	_rect_compass.Y + _rect_compass.Height / 2 - _rect_compass.Height / 4 * 3 / 2,
		       _rect_compass.Width / 4 * 3, _rect_compass.Height / 4 * 3);	

			 		// The crosshair lines span exactly the diameter of the 3/4 ring.
			 		g.DrawLine(redLine, this._rect_compass.X + _rect_compass.Width/2 - _rect_compass.Width / 4 * 3 / 2  + _i_itemOffsetX, _rect_compass.Y + _rect_compass.Height/2,
		    	_rect_compass.X + _rect_compass.Width/2 + _rect_compass.Width / 4 * 3 / 2 + _i_itemOffsetX , _rect_compass.Y + _rect_compass.Height/2);
		    
		    g.DrawLine(redLine, this._rect_compass.X + _rect_compass.Width/2+ _i_itemOffsetX, _rect_compass.Y + _rect_compass.Height/2 - _rect_compass.Height / 4 * 3 / 2,
		    	_rect_compass.X + _rect_compass.Width/2+ _i_itemOffsetX, _rect_compass.Y + _rect_compass.Height/2 + _rect_compass.Height / 4 * 3 / 2);
		       

		}			
		
		private void drawText(Graphics g)
		{
			
			// Angles are fetched fresh on every paint, so the text matches the sensor at draw
			// time, not at the last tick.
			this._d_angleOffset = gsen.PointerPosition();
			
			String _s_x = (this._d_angleOffset[0] * -1).ToString("F1");
			String _s_y = this._d_angleOffset[1].ToString("F1");

			SizeF _size_x = g.MeasureString(_s_x, this.smallRF);
			SizeF _size_y = g.MeasureString(_s_y, this.smallRF);

			// The X angle is centred horizontally just below the horizontal tube. The Y angle sits
			// right of the vertical tube, centred on its midpoint.
			g.DrawString(_s_x + '°', smallRF, blackBrush, (this._i_screenWidth / 2 - _size_x.Width / 2)+ _i_itemOffsetX, this._rect_horiTube.Bottom);
		    g.DrawString(_s_y + '°', smallRF, blackBrush, (this._rect_veriTube.Right)+ _i_itemOffsetX, this._rect_veriTube.Y + _rect_veriTube.Height / 2 - _size_y.Height / 2);
		}

		
		private void drawLines(Graphics g)
		{
			// Two vertical marks 15·factor apart, either side of the horizontal tube's centre,
			// inset 5·factor from its top and bottom. They frame the pointer's level position.
			g.DrawLine(redLine, _rect_horiTube.Right - _rect_horiTube.Width / 2 - (int)(7.5*_d_factor)+ _i_itemOffsetX, _rect_horiTube.Bottom - _rect_horiTube.Height + (int)(5*_d_factor),
		    	_rect_horiTube.Right - _rect_horiTube.Width / 2 - (int)(7.5*_d_factor)+ _i_itemOffsetX , _rect_horiTube.Bottom - (int)(5*_d_factor) );
		       
		    g.DrawLine(redLine, _rect_horiTube.Right - _rect_horiTube.Width / 2 + (int)(7.5*_d_factor)+ _i_itemOffsetX, _rect_horiTube.Bottom - _rect_horiTube.Height + (int)(5*_d_factor),
		    	_rect_horiTube.Right - _rect_horiTube.Width / 2 + (int)(7.5*_d_factor)+ _i_itemOffsetX , _rect_horiTube.Bottom - (int)(5*_d_factor) );

		    // Two matching horizontal marks across the vertical tube, 7.5·factor above and below
		    // its midpoint.
		    g.DrawLine(redLine, _rect_veriTube.Right - _rect_veriTube.Width + (int)(5*_d_factor)+ _i_itemOffsetX, _rect_veriTube.Bottom - _rect_veriTube.Height / 2 + (int)(7.5*_d_factor),
		    	_rect_veriTube.Right - (int)(7*_d_factor)+ _i_itemOffsetX, _rect_veriTube.Bottom - _rect_veriTube.Height / 2 + (int)(7.5*_d_factor));
		       
		    g.DrawLine(redLine, _rect_veriTube.Right - _rect_veriTube.Width + (int)(5*_d_factor)+ _i_itemOffsetX, _rect_veriTube.Bottom - _rect_veriTube.Height / 2 - (int)(7.5*_d_factor),
		    	_rect_veriTube.Right - (int)(7*_d_factor)+ _i_itemOffsetX, _rect_veriTube.Bottom - _rect_veriTube.Height / 2 - (int)(7.5*_d_factor));
		}
		private void drawContainers(Graphics g)
		{
			// Each image is stretched from its full source size into its layout rectangle, with
			// the magenta key applied.
			g.DrawImage(_img_horiTube, new Rectangle(this._rect_horiTube.X+ _i_itemOffsetX, this._rect_horiTube.Y, _rect_horiTube.Width, _rect_horiTube.Height), 0, 0, this._img_horiTube.Width, this._img_horiTube.Height, GraphicsUnit.Pixel, iA);
		    g.DrawImage(_img_veriTube, new Rectangle(this._rect_veriTube.X+ _i_itemOffsetX, this._rect_veriTube.Y, _rect_veriTube.Width, _rect_veriTube.Height), 0, 0, this._img_veriTube.Width, this._img_veriTube.Height, GraphicsUnit.Pixel, iA);
		    g.DrawImage(_img_compass, new Rectangle(this._rect_compass.X+ _i_itemOffsetX, this._rect_compass.Y, _rect_compass.Width, _rect_compass.Height), 0, 0, this._img_compass.Width, this._img_compass.Height, GraphicsUnit.Pixel, iA);

		}
		#endregion
		
		#region Timer
		
		private void WaterlevelUpdate(object sender , EventArgs e)
		{
			// The sensor is read only while `_i_itemOffsetX` is zero.
			if(_i_itemOffsetX == 0)
			{
				// The raw vector is corrected by subtracting the stored calibration offsets.
				this.gsen.gvec = this.gsen.HTCSensor.GetGVector();
				gsen.gvec.X -= gsen.calibration.X;
				gsen.gvec.Y -= gsen.calibration.Y;

				// A redraw happens only when X or Y moved more than 0.1 since the previous tick.
				// `lastGvec` is updated on every tick, so the change is measured per tick, not
				// against the last drawn value.
				if (Math.Abs(gsen.gvec.X - gsen.lastGvec.X) > 0.1 || Math.Abs(gsen.gvec.Y - gsen.lastGvec.Y) > 0.1)
				{

					Invalidate();
				}
				gsen.lastGvec = gsen.gvec;
			}
		}
		
		#endregion
	}
}
