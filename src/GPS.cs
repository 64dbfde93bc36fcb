/*
 * Shows a GPS screen with a full-screen background and two buttons across the bottom 50 pixels.
 * The constructor starts a GPSHandler on a serial port and subscribes to its fix event. Disposed
 * stops that handler and frees the bitmap. EVT_UP hit-tests the same two halves that EVT_DRAW
 * paints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using SharpGis.SharpGps;
namespace mToolbox{
	public class GPS : BASE_FORM{
		SharpGis.SharpGps.GPSHandler gpsH;
		private System.ComponentModel.IContainer components;
		
		object _o_drawLock = new object();
		
		public GPS()
		{
			InitializeComponent();
			
			// The buffer is sized to the whole primary screen, not to the form.
			_DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
			// Kept so the Back button can slide back to the screen that opened this one.
			_bForm_previousScreen = Program.SELECTION;
			
			//set background
			try
			{
				// A missing or unreadable image is ignored, and drawing and disposal skip the
				// background while it is null.
				_bmp_background = new Bitmap(path+@"/gfx/background.png");
			}catch(Exception){}
			
			gpsH = new GPSHandler(this);
			
			// The port name and baud rate are fixed here, not read from settings.
			gpsH.Start("COM3",4800);
			
			gpsH.NewGPSFix += new GPSHandler.NewGPSFixHandler(gpsH_NewGPSFix);

			//augment title
			this.Text += GetValueFromIni("mtb_gps");

			this.Disposed += new EventHandler(GPS_Disposed);
		}

		void gpsH_NewGPSFix(object sender, GPSHandler.GPSEventArgs e){
		}
		
		
		void GPS_Disposed(object sender, EventArgs e){
			// Stopping the handler here ties its lifetime to the form's.
			gpsH.Stop();
			if(_bmp_background != null){
				_bmp_background.Dispose();
				_bmp_background = null;
			}
		}
		public override void EVT_DOWN(int MouseX, int MouseY){
			rect = new Rectangle(MouseX, MouseY, 4, 4);
		}

		public override void EVT_MOVE(int MouseX, int MouseY){
			rect = new Rectangle(MouseX, MouseY, 4, 4);
		}

		public override void EVT_UP(int MouseX, int MouseY){
			rect = new Rectangle(MouseX, MouseY, 4, 4);
			
			// Back and Exit split the bottom strip. On a 240x320 form, Back covers x 0 to 119 and
			// Exit covers x 120 to 239, both for y 270 to 319. A 4x4 touch at (118, 300) overlaps
			// both, but Back is tested first, so it wins.
			if(rect.IntersectsWith(new Rectangle(0,this.Height-50,this.Width/2,50))){
				_ANIMATEOPEN(_bForm_previousScreen,SLIDEDIRECTION.Right);
				this.Hide();
			}else if(rect.IntersectsWith(new Rectangle(this.Width/2,this.Height-50,this.Width/2,50))){
				Application.Exit();
			}
		}

		public override void EVT_DRAW(Graphics g){
			if(g == null) return;
			
			if(_bmp_background != null){
				// The whole bitmap is stretched over the form, shifted by _i_itemOffsetX like the
				// buttons.
				g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX,0 , this.Width, this.Height), new Rectangle(0,0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel);
			}
			
			g.FillRectangle(whiteBrush, new Rectangle(_i_itemOffsetX, this.Height - 50, this.Width/2, 50));
			DrawText(GetValueFromIni("mtb_back"), new RectangleF(_i_itemOffsetX, this.Height - 50, this.Width/2, 50),smallBF, blackBrush, TextDirection.Center,g);
			g.DrawRectangle(options._blackPen, new Rectangle(_i_itemOffsetX, this.Height - 50, this.Width/2, 50));

			g.FillRectangle(whiteBrush, new Rectangle(this.Width/2 + _i_itemOffsetX, this.Height - 50, this.Width/2, 50));
			DrawText(GetValueFromIni("mtb_exit"), new RectangleF(this.Width/2 + _i_itemOffsetX, this.Height - 50, this.Width/2, 50), smallBF, blackBrush, TextDirection.Center,g);
			g.DrawRectangle(options._blackPen, new Rectangle(this.Width/2 + _i_itemOffsetX, this.Height - 50, this.Width/2, 50));
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Text = "mToolbox - ";
			AutoScroll = true;
		}
		#endregion
	}
}
