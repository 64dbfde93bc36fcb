/*
 * Shows the light sensor's reading as a brightness word in the top half of the screen and a lumen
 * value in the bottom half, over a background with Back and Exit buttons. Both the sensor's
 * BrightnessChanged event and a one-second timer refresh the brightness text. The timer also reads
 * lumens and invalidates the form so EVT_DRAW repaints. Layout builds the two text areas from the
 * base class's screen size and runs again on resize when that size differs from the primary
 * screen. Disposed releases the sensor, the timer and the background.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace mToolbox{
	public class LIGHT_SENSOR : BASE_FORM{
		/// <summary>
		/// Created when the form is constructed and disposed in LIGHT_SENSOR_Disposed.
		/// </summary>
		Sensors.ILightSensor mySensor = Sensors.LightSensorFactory.CreateLightSensor();
		/// <summary>
		/// Holds the localized brightness word, or the raw enum name when no mapping exists.
		/// </summary>
		string _s_brightness;
		double _d_lumens;
		Rectangle _rect_brightness;
		Rectangle _rect_lumens;
		Timer tmrLightSensor = new Timer();
		private System.ComponentModel.IContainer components;
		
		object _o_drawLock = new object();
		
		public LIGHT_SENSOR()
		{
			InitializeComponent();
			
			_DBFR = new _DOUBLEBUFFER(0, 0, Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Height);
			_bForm_previousScreen = Program.SELECTION;
			
			//set background
			try
			{
				_bmp_background = new Bitmap(path+@"/gfx/background.png");
			}catch(Exception){}
			
			mySensor.BrightnessChanged += new Sensors.BrightnessChangedHandler(mySensor_BrightnessChanged);
			
			// Called once by hand so the text is filled before the first event or tick.
			mySensor_BrightnessChanged(mySensor);
			// Layout runs after the timer starts. Its rectangles are empty until then, but no
			// paint can happen inside the constructor.
			Timer();
			Layout();
			
			//augment title
			this.Text += GetValueFromIni("mtb_lightsensor");
			
			this.Disposed += new EventHandler(LIGHT_SENSOR_Disposed);
			this.Resize += new EventHandler(LIGHT_SENSOR_Resize);
		}
		
		void LIGHT_SENSOR_Disposed(object sender, EventArgs e){
			mySensor.Dispose();
			mySensor = null;
			tmrLightSensor.Dispose();
			tmrLightSensor = null;
			
			if(_bmp_background != null){
				_bmp_background.Dispose();
				_bmp_background = null;
			}
		}
		
		/// <summary>
		/// The timer is enabled before Tick is attached. That is harmless because ticks are only
		/// delivered through the message loop.
		/// </summary>
		void Timer(){
			tmrLightSensor.Interval = 1000;
			tmrLightSensor.Enabled = true;
			tmrLightSensor.Tick += new EventHandler(tmrLightSensor_Tick);
		}
		
		void LIGHT_SENSOR_Resize(object sender, EventArgs e){
			// The layout is rebuilt only when the stored screen size no longer matches the primary
			// screen, so a resize at the same size costs nothing.
			if(_i_screenWidth != Screen.PrimaryScreen.Bounds.Width || _i_screenHeight != Screen.PrimaryScreen.Bounds.Height){
				Layout();
			}
		}
		
		void Layout(){
			// On a 240x320 screen with no offset, brightness gets (0, 0, 240, 160) and lumens gets
			// (0, 160, 240, 160).
			_rect_brightness = new Rectangle(_i_itemOffsetX, 0, _i_screenWidth, _i_screenHeight/2);
			_rect_lumens = new Rectangle(_i_itemOffsetX, _i_screenHeight/2, _i_screenWidth, _i_screenHeight/2);
		}
		
		public override void EVT_DOWN(int MouseX, int MouseY){
			rect = new Rectangle(MouseX, MouseY, 4, 4);
		}

		public override void EVT_MOVE(int MouseX, int MouseY){
			rect = new Rectangle(MouseX, MouseY, 4, 4);
		}

		public override void EVT_UP(int MouseX, int MouseY){
			
			rect = new Rectangle(MouseX, MouseY, 4, 4);
			// _rect_back and _rect_exit come from the base class. Back is tested first, so a touch
			// overlapping both goes back.
			if(rect.IntersectsWith(_rect_back))
			{
				_ANIMATEOPEN(_bForm_previousScreen,SLIDEDIRECTION.Right);
				this.Hide();
			}else if(rect.IntersectsWith(_rect_exit))
			{
				Application.Exit();
			}
		}

		public override void EVT_DRAW(Graphics g){
			if(g == null) return;
			
			if(_bmp_background != null){
				g.DrawImage(_bmp_background, new Rectangle(_i_itemOffsetX,0 , _i_screenWidth, _i_screenHeight), new Rectangle(0,0, _bmp_background.Width, _bmp_background.Height), GraphicsUnit.Pixel);
			}
			
			// The offset is added only when drawing; the hit test in EVT_UP uses the unshifted
			// rectangles.
			g.FillRectangle(whiteBrush, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));
			DrawText(GetValueFromIni("mtb_back"),new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height), smallBF, blackBrush, TextDirection.Center,g);
			g.DrawRectangle(options._blackPen, new Rectangle(_rect_back.X + _i_itemOffsetX, _rect_back.Y, _rect_back.Width, _rect_back.Height));

			g.FillRectangle(whiteBrush, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));
			DrawText(GetValueFromIni("mtb_exit"),new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height), smallBF, blackBrush, TextDirection.Center,g);
			g.DrawRectangle(options._blackPen, new Rectangle(_rect_exit.X + _i_itemOffsetX, _rect_exit.Y, _rect_exit.Width, _rect_exit.Height));

			DrawText(GetValueFromIni("mtb_brightness") + " " + _s_brightness, new Rectangle(_rect_brightness.X + _i_itemOffsetX, _rect_brightness.Y, _rect_brightness.Width, _rect_brightness.Height),bigBF, blackBrush, TextDirection.Center,g);
			// The value uses three decimals, so 12.5 becomes "12.500". It is drawn only in the
			// upper half of the lumen area.
			DrawText(_d_lumens.ToString("F3") + " "+GetValueFromIni("mtb_lumens"), new Rectangle(_rect_lumens.X + _i_itemOffsetX, _rect_lumens.Y, _rect_lumens.Width, _rect_lumens.Height/2), bigBF, blackBrush, TextDirection.Center, g);
		}

		void mySensor_BrightnessChanged(Sensors.ILightSensor sender)
		{
			_s_brightness = mySensor.Brightness.ToString();
			// Each known enum name is replaced by its INI text; any other name is left as it is.
			switch (_s_brightness){
				case "Dark" :
					_s_brightness = GetValueFromIni("mtb_dark");
					break;
				
				case "Dim" :
					_s_brightness = GetValueFromIni("mtb_dim");
					break;
				
				case "Normal" :
					_s_brightness = GetValueFromIni("mtb_normal");
					break;
				
				case "Bright" :
					_s_brightness = GetValueFromIni("mtb_bright");
					break;
			}
		}
		
		void tmrLightSensor_Tick(object sender, EventArgs e)
		{
			// Lumens are read only here, so the displayed value can be up to one second old.
			_d_lumens = mySensor.GetLumens();
			mySensor_BrightnessChanged(mySensor);
			
			this.Invalidate();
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
			this.AutoScroll = true;
		}
		#endregion
	}
}
