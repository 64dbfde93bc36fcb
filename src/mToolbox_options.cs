/*
 * Static layout metrics, each chosen by the form's height in four bands: up to 320, 321 to 400,
 * 401 to 640, and above 640. A fixed value is returned per band, and the region width and height
 * are derived from the start offsets. The colours, pens and brushes are static and shared by every
 * caller, so a caller that disposes one breaks drawing for all the others.
 */
using System.Drawing;

namespace mToolbox
{
    static class options
    {
		/// <summary>
		/// This is the scale factor for the height band. Most other metrics here equal their
		/// middle-band value times this factor, for example 60 * 1.6 = 96 for the item height at a
		/// form height of 480. The large corner radius is only roughly proportional.
		/// </summary>
		public static double _factor(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 0.8;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 1.0;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 1.6;
			}

			// Heights above 640 fall through every test to the largest values.
			return 2.0;
		}

		public static int _itemHeight(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 48;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 60;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 96;
			}

			return 120;
		}

		public static int _viewRegionStartX(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 4;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 5;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 8;
			}

			return 10;
		}

		public static int _viewRegionStartY(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 16;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 20;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 32;
			}

			return 40;
		}

		public static int _viewRegionWidth(BASE_FORM frm)
		{
			// The start offset is removed from both sides. A form 480 wide and 640 high, for
			// example, gets 480 - 8 * 2 = 464.
			return frm.Width - _viewRegionStartX(frm) * 2;
		}

		public static int _viewRegionHeight(BASE_FORM frm)
		{
			// Only the top offset is removed, so a form 640 high gets 640 - 32 = 608. Callers such
			// as SHOCK_SENSOR subtract the bottom bar themselves.
			return frm.Height - _viewRegionStartY(frm);
		}

		public static int _bottomBarHeight(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 20;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 25;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 40;
			}

			return 50;
		}

		public static int _cornorsBig(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 14;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 17;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 27;
			}

			return 35;
		}

		public static int _cornorsSmall(BASE_FORM frm)
		{
			if (frm.Height <= 320)
			{
				return 8;
			}
			else if (frm.Height > 320 && frm.Height <= 400)
			{
				return 10;
			}
			else if (frm.Height > 400 && frm.Height <= 640)
			{
				return 16;
			}

			return 20;
		}

		public static Color _backgroundColor = Color.White;
		public static Color _itemColor = Color.LightGray;
		public static Color _itemColor_2 = Color.LightGreen;
		public static Color _itemColor_3 = Color.IndianRed;
		public static Color _itemColorPressed = Color.DarkGray;
		public static Pen _blackPen = new Pen(Color.Black);
		public static Pen _grayPen = new Pen(Color.Gray);
		public static Pen _whitePen = new Pen(Color.White);
		public static Pen _blackLinePen_2 = new Pen(Color.Black, 2.0f);
		public static Pen _blackLinePen_3 = new Pen(Color.Black, 3.0f);
		public static Pen _blackLinePen_4 = new Pen(Color.Black, 4.0f);
		public static Pen _redLinePen_3 = new Pen(Color.Red, 3.0f);
		public static SolidBrush _itemFontColor = new SolidBrush(Color.White);
		public static SolidBrush _itemFontColorPressed = new SolidBrush(Color.Black);
	}
}
