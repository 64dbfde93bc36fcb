/*
 * Static drawing and lookup helpers for Windows CE forms. DrawRoundedRectangle builds a box from
 * per-corner arcs or square corners plus an inner polygon fill, then hands any caption to
 * DrawText. DrawAlpha and CloneImage call coredll's AlphaBlend and BitBlt with raw device
 * contexts, using the enums and BlendFunction struct at the end for the native arguments.
 * GetValueFromIni reads lang.ini from the path in langINI and reopens the file on every call.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Microsoft.WindowsCE.Forms;

namespace mToolbox
{
    class utilities
    {
        /// <summary>
        /// Evaluated once at type initialisation from the assembly's folder, so lang.ini is
        /// expected next to the executable.
        /// </summary>
        public static string langINI = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"/lang.ini";

		[DllImport("coredll.dll")]
        public static extern int AlphaBlend(IntPtr hdcDest, int xDest, int yDest, int cxDest, int cyDest, IntPtr hdcSrc, int xSrc, int ySrc, int cxSrc, int cySrc, BlendFunction blendFunction);

        /// <summary>
        /// Flags: each corner owns one bit and the named combinations OR them, e.g. NoTopLeft = 0x2
        /// | 0x4 | 0x8 = 0x0E; DrawRoundedRectangle tests each corner bit on its own.
        /// </summary>
        public enum RectangleCorners
        {
            None = 0,
            TopLeft = 0x1,
            TopRight = 0x2,
            BottomLeft = 0x4,
            BottomRight = 0x8,
            All = 0x0F,

            TopAll = TopLeft | TopRight,
            BottomAll = BottomLeft | BottomRight,

            LeftAll = TopLeft | BottomLeft,
            RightAll = TopRight | BottomRight,

            NoTopLeft = TopRight | BottomAll,
            NoTopRight = TopLeft | BottomAll,
            NoBottomLeft = TopAll | BottomRight,
            NoBottomRight = TopAll | BottomLeft,
        }
        /// <summary>
        /// Right is 0, so a bitwise test for it would always pass; DrawText compares it with ==
        /// instead.
        /// </summary>
        public enum TextDirection
        {
            Right = 0,
            Left = 1,
            Center = 2,
            None = 4
        }
        /// <summary>
        /// Not flags: the values run 0 to 3, so Buttom (3) carries the bits of Left (1) and Top
        /// (2), which DrawTriangle handles through the order of its checks.
        /// </summary>
        public enum TriangleDirection
        {
            Right,
            Left,
            Top,
            Buttom
        }
		
        /// <summary>
        /// Each corner is either rounded with an ellipse of the given size or left square, filled
        /// with backColor and outlined with p. Each corner branch draws its half of the two
        /// adjacent edges, so the four branches together outline the whole box; the background
        /// brush is created and disposed here, while pen, font and text brush stay with the caller.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, 
                                                Pen p,
                                                Color backColor,
                                                Rectangle rc, 
                                                Size size,
                                                RectangleCorners corners,
                                                string t,
                                                Font f,
                                                SolidBrush sb,
                                                TextDirection td)
        {
            // The eight points form an octagon inset by half the corner size. For rc =
            // (0,0,100,40) and size 10×10 they are (5,1), (95,1), (100,5), (100,35), (95,40),
            // (5,40), (1,35), (1,5); the top and left points sit one pixel in, off the top and
            // left border rows.
            Point[] pt = new Point[8];
            pt[0].X = rc.Left + size.Width / 2; pt[0].Y = rc.Top + 1;
            pt[1].X = rc.Right - size.Width / 2; pt[1].Y = rc.Top + 1;
            pt[2].X = rc.Right; pt[2].Y = rc.Top + size.Height / 2;
            pt[3].X = rc.Right; pt[3].Y = rc.Bottom - size.Height / 2;
            pt[4].X = rc.Right - size.Width / 2; pt[4].Y = rc.Bottom;
            pt[5].X = rc.Left + size.Width / 2; pt[5].Y = rc.Bottom;
            pt[6].X = rc.Left + 1; pt[6].Y = rc.Bottom - size.Height / 2;
            pt[7].X = rc.Left + 1; pt[7].Y = rc.Top + size.Height / 2;
            
            Brush sbBack = new SolidBrush(backColor);

            if ((RectangleCorners.TopRight & corners) == RectangleCorners.TopRight)
            {
                g.DrawLine(p, rc.Left + rc.Width / 2, rc.Top, rc.Right - size.Width / 2, rc.Top);
                g.DrawLine(p, rc.Right, rc.Top + size.Height / 2, rc.Right, rc.Top + rc.Height / 2);
                g.FillEllipse(sbBack, 
                              rc.Right - size.Width,
                              rc.Top,
                              size.Width,
                              size.Height);
                g.DrawEllipse(p, 
                              rc.Right - size.Width,
                              rc.Top,
                              size.Width,
                              size.Height);
            }
            else
            {
                // A square corner: its cell is filled with the background, then two lines run
                // straight to the corner point itself.
                g.FillRectangle(sbBack, new Rectangle(rc.Right - size.Width, 
                                                      rc.Top, 
                                                      size.Width, 
                                                      size.Height));
                g.DrawLine(p, rc.Left + rc.Width / 2, rc.Top, rc.Right, rc.Top);
                g.DrawLine(p, rc.Right, rc.Top, rc.Right, rc.Top + rc.Height / 2);
            }

            if ((RectangleCorners.BottomRight & corners) == RectangleCorners.BottomRight)
            {
                g.DrawLine(p, rc.Left + rc.Width / 2, rc.Bottom, rc.Right - size.Width / 2, rc.Bottom);
                g.DrawLine(p, rc.Right, rc.Top + rc.Height / 2, rc.Right, rc.Bottom - size.Height / 2);
                g.FillEllipse(sbBack, 
                              rc.Right - size.Width,
                              rc.Bottom - size.Height,
                              size.Width,
                              size.Height);
                g.DrawEllipse(p,
                              rc.Right - size.Width,
                              rc.Bottom - size.Height,
                              size.Width,
                              size.Height);
            }
            else
            {
                g.FillRectangle(sbBack, new Rectangle(rc.Right - size.Width, 
                                                     rc.Bottom - size.Height, 
                                                     size.Width, 
                                                     size.Height));
                g.DrawLine(p, rc.Left + rc.Width / 2, rc.Bottom, rc.Right, rc.Bottom);
                g.DrawLine(p, rc.Right, rc.Top + rc.Height / 2, rc.Right, rc.Bottom);
            }

            if ((RectangleCorners.BottomLeft & corners) == RectangleCorners.BottomLeft)
            {
                g.DrawLine(p, rc.Left + size.Width / 2, rc.Bottom, rc.Left+ rc.Width / 2, rc.Bottom);
                g.DrawLine(p, rc.Left, rc.Top + rc.Height / 2, rc.Left, rc.Bottom - size.Height / 2);
                g.FillEllipse(sbBack,
                              rc.Left,
                              rc.Bottom - size.Height,
                              size.Width,
                              size.Height);
                g.DrawEllipse(p,
                              rc.Left,
                              rc.Bottom - size.Height,
                              size.Width,
                              size.Height);
            }
            else
            {
                g.FillRectangle(sbBack, new Rectangle(rc.Left,
                                                     rc.Bottom - size.Height,
                                                     size.Width,
                                                     size.Height));
                g.DrawLine(p, rc.Left, rc.Bottom, rc.Left + rc.Width / 2, rc.Bottom);
                g.DrawLine(p, rc.Left, rc.Top + rc.Height / 2, rc.Left, rc.Bottom);
            }

            if ((RectangleCorners.TopLeft & corners) == RectangleCorners.TopLeft)
            {
                g.DrawLine(p, rc.Left + size.Width / 2, rc.Top, rc.Left + rc.Width / 2, rc.Top);
                g.DrawLine(p, rc.Left, rc.Top + size.Height / 2, rc.Left, rc.Top + rc.Height / 2);
                g.FillEllipse(sbBack,
                              rc.Left,
                              rc.Top,
                              size.Width,
                              size.Height);
                g.DrawEllipse(p,
                              rc.Left,
                              rc.Top,
                              size.Width,
                              size.Height);
            }
            else
            {
                g.FillRectangle(sbBack, new Rectangle(rc.Left,
                                                     rc.Top,
                                                     size.Width,
                                                     size.Height));
                g.DrawLine(p, rc.Left, rc.Top, rc.Left + rc.Width / 2,rc.Top);
                g.DrawLine(p, rc.Left, rc.Top, rc.Left, rc.Top + rc.Height / 2);
            }

            // Runs after all corner drawing on purpose: it paints over the inner three quarters of
            // each corner ellipse outline, so only the outer quarter arcs remain as the rounded
            // border.
            g.FillPolygon(sbBack, pt);
            sbBack.Dispose();

            // Text goes inside a 5-pixel margin, e.g. rc (0,0,100,40) gives (5,5,90,30); a null
            // caption skips text entirely.
            if (t != null)
            {
				// Text Rendering

				DrawText(t,
                    new RectangleF(rc.X + 5, rc.Y + 5, rc.Width - 10, rc.Height - 10), 
                    f,
                    sb,
                    td,
                    g);
            }
        }

        /// <summary>
        /// Starts with a right-pointing triangle inset by space on every side; the direction checks
        /// below may replace all three points.
        /// </summary>
        public static void DrawTriangle(Graphics g,
                                        Pen p,
                                        Color backColor,
                                        Rectangle rc,
                                        int space,
                                        TriangleDirection td)
        {
            Point[] pt = new Point[3];
            pt[0].X = rc.X + space; pt[0].Y = rc.Y + space;
            pt[1].X = rc.X + rc.Width - space; pt[1].Y = rc.Y + rc.Height / 2;
            pt[2].X = rc.X + space; pt[2].Y = rc.Y + rc.Height - space;

            // These are bit tests on a non-flag enum, so order matters: Buttom (3) passes all
            // three and its branch, last, overwrites the others; Top and Left each pass only their
            // own; Right (0) passes none and keeps the default points.
            if ((TriangleDirection.Left & td) == TriangleDirection.Left)
            {
                pt[0].X = rc.X + rc.Width - space; pt[0].Y = rc.Y + space;
                pt[1].X = rc.X + rc.Width - space; pt[1].Y = rc.Y + rc.Height - space;
                pt[2].X = rc.X + space; pt[2].Y = rc.Y + rc.Height / 2;
            }
            if ((TriangleDirection.Top & td) == TriangleDirection.Top)
            {
                pt[0].X = rc.X + rc.Width / 2; pt[0].Y = rc.Y + space;
                pt[1].X = rc.X + rc.Width - space; pt[1].Y = rc.Y + rc.Height - space;
                pt[2].X = rc.X + space; pt[2].Y = rc.Y + rc.Height - space;
            }
            if ((TriangleDirection.Buttom & td) == TriangleDirection.Buttom)
            {
                pt[0].X = rc.X + space; pt[0].Y = rc.Y + space;
                pt[1].X = rc.X + rc.Width - space; pt[1].Y = rc.Y + space;
                pt[2].X = rc.X + rc.Width / 2; pt[2].Y = rc.Y + rc.Height - space;
            }
            
            // The outline is drawn after the fill so the fill does not cover it.
            using (SolidBrush sb = new SolidBrush(backColor)) { g.FillPolygon(sb, pt); }
            g.DrawPolygon(p, pt);
        }

        /// <summary>
        /// Blends the whole bitmap onto graphics at (x, y) with one constant opacity: transparency
        /// 0 leaves the target unchanged and 255 copies the bitmap opaquely. AlphaFormat 0 means
        /// per-pixel alpha in the bitmap is ignored.
        /// </summary>
        public static void DrawAlpha(Graphics graphics, Bitmap image, byte transparency, int x, int y)
        {
            using (Graphics buffer = Graphics.FromImage(image))
            {
                // Both device contexts are held only around the native call and released before
                // the using block disposes buffer; AlphaBlend's return value is not checked.
                IntPtr hdc = graphics.GetHdc();
                IntPtr hdcSrc = buffer.GetHdc();

                BlendFunction BlendFunction = new BlendFunction();
                BlendFunction.BlendOp = (byte)BlendOperation.AC_SRC_OVER;
                BlendFunction.BlendFlags = (byte)BlendFlags.Zero;
                BlendFunction.SourceConstantAlpha = transparency;
                BlendFunction.AlphaFormat = 0;

                AlphaBlend(hdc, x, y, image.Width, image.Height, hdcSrc, 0, 0, image.Width, image.Height, BlendFunction);
                graphics.ReleaseHdc(hdc);
                buffer.ReleaseHdc(hdcSrc);
            }
        }

        /// <summary>
        /// Truncates the measured size to whole pixels (42.7 × 15.9 becomes 42 × 15); any exception
        /// from MeasureString yields a fixed 20 × 20 instead of propagating.
        /// </summary>
        public static Size GetStringRectangle(Form sender, string source, Font font)
        {
            using (Graphics g = sender.CreateGraphics())
            {
                try
                {
                    SizeF si = g.MeasureString(source, font);
                    return new Size((int)si.Width, (int)si.Height);
                }
                catch
                {
                    return new Size(20, 20);
                }
            }
        }

        /// <summary>
        /// When the size already matches, the argument itself is returned, so result and input can
        /// be one object; otherwise a new bitmap gets the whole source stretched over it and the
        /// input is left as it was.
        /// </summary>
        public static Bitmap ResizeBitmap(Bitmap bitmap, Size size)
        {
            if (bitmap.Width == size.Width && bitmap.Height == size.Height)
                return bitmap;

            Bitmap b = new Bitmap(size.Width, size.Height);
            Graphics g = Graphics.FromImage(b);
            g.DrawImage(bitmap, 
                        new Rectangle(0, 0, size.Width, size.Height),
                        new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                        GraphicsUnit.Pixel);

            g.Dispose();
            return b;
        }

        /// <summary>
        /// The standard Win32 raster code for copying source pixels straight to the destination.
        /// </summary>
        private const int SRCCOPY = 0xCC0020;
        [DllImport("coredll.dll")]
        public static extern int BitBlt(IntPtr hdcDest, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hdcSrc,
            int nXSrc, int nYSrc, uint dwRop);

        /// <summary>
        /// Copies the nWidth × nHeight block at the source's top-left to the destination's top-left
        /// and returns BitBlt's result, which Win32 makes zero on failure.
        /// </summary>
        public static int CloneImage(IntPtr hdcDest, int nWidth, int nHeight, IntPtr hdcSrc)
        {
            return BitBlt(hdcDest, 0, 0, nWidth, nHeight, hdcSrc, 0, 0, SRCCOPY);
        }

        /// <summary>
        /// Returns the value for key, or null when no line matches; a missing file surfaces as the
        /// FileStream exception. Code page 1252 is only the fallback: detection is on, so a
        /// byte-order mark in the file selects its encoding.
        /// </summary>
        public static string GetValueFromIni(string key)
        {
            string sValue = null;
            string sTemp = null;
            
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(1252);
            using (FileStream fs = new FileStream(utilities.langINI, FileMode.Open, FileAccess.Read))
            {
				using (StreamReader sr = new StreamReader(fs, enc, true))
				{
                    while (!sr.EndOfStream)
                    {
                        sTemp = sr.ReadLine();
                        // Splitting into at most two parts keeps any further '=' in the value,
                        // e.g. a=b=c yields key a and value b=c.
                        string[] keyvalue = sTemp.Split(new char[] { '=' }, 2);
                        // StartsWith plus equal length means an exact match, so key title does not
                        // match a line for title2. The loop does not stop on a match, so when a
                        // key appears twice the later line wins.
                        if (keyvalue[0].StartsWith(key) && keyvalue[0].Length == key.Length)
                        {
                            // A literal backslash followed by n in the file becomes a real
                            // newline, letting one ini line hold several lines of text.
                            if (keyvalue[1].Contains("\\n"))
                            {
                                sValue = keyvalue[1].Replace("\\n", "\n");
                            }
                            else
                                sValue = keyvalue[1];
                        }
                    }
                }
            }
            return sValue;
        }

        public static string GetVersionNumber()
        {
            string strVersion = "";

            // System.Reflection.Assembly Build version
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            AssemblyName name = asm.GetName();

            strVersion = name.Version.Major.ToString();
            strVersion = strVersion + "." + name.Version.Minor.ToString();
            strVersion = strVersion + "." + name.Version.Build.ToString();
            strVersion = strVersion + " built " + name.Version.Revision.ToString();

            return strVersion;
        }

        /// <summary>
        /// Centres text vertically in all but the last branch and picks horizontal alignment from
        /// td. Left is checked first, so a value with both Left and Center bits is drawn
        /// left-aligned; None draws with default layout, and a value matching no branch, such as 8,
        /// draws nothing.
        /// </summary>
        public static void DrawText( string tText, RectangleF tRect, 
                                     Font fontT, SolidBrush sb, 
                                     TextDirection td, Graphics gx)
        {
            using (StringFormat format = new StringFormat())
            {
                format.LineAlignment = StringAlignment.Center;
                if ((TextDirection.Left & td) == TextDirection.Left)
                {
                    format.Alignment = StringAlignment.Near;
                    gx.DrawString(tText, fontT, sb, tRect, format);
                }
                else if ((TextDirection.Center & td) == TextDirection.Center)
                {
                    format.Alignment = StringAlignment.Center;
                    gx.DrawString(tText, fontT, sb, tRect, format);
                }
                else if (td == TextDirection.Right)
                {
                    format.Alignment = StringAlignment.Far;
                    gx.DrawString(tText, fontT, sb, tRect, format);
                }
                else if ((TextDirection.None & td) == TextDirection.None)
                {
                    gx.DrawString(tText, fontT, sb, tRect);
                }
            }
        }
		
		/// <summary>
		/// Unlike the other helpers this is an instance method, so it needs a utilities object; the
		/// font keeps f's face and takes its height from measuring s.
		/// </summary>
		public Font CreateRotatedFont(Graphics g, Font f, string s, int angleInDegrees)
        {
            LogFont lf = new LogFont();

            // DpiX is a float, so this is not integer division: 0.5 at 96 DPI and 1 at 192 DPI,
            // e.g. a 20-pixel measured height becomes 10 at 96 DPI.
            float density = g.DpiX / 192;

            // the height of the LogFont is calculated in this manner :
            SizeF size = g.MeasureString(s, f);

            // we rotate the text 
            lf.Height = (int)(size.Height * density);
            // Escapement is in tenths of a degree and negated, so 90 becomes −900; Orientation
            // matches it so each glyph turns with the baseline.
            lf.Escapement = -(angleInDegrees * 10);
            lf.Orientation = lf.Escapement;
            lf.FaceName = f.Name + "\0";
            lf.CharSet = LogFontCharSet.Default;
            lf.OutPrecision = LogFontPrecision.Default;
            lf.ClipPrecision = LogFontClipPrecision.Default;
            lf.Quality = LogFontQuality.ClearType;
            lf.PitchAndFamily = LogFontPitchAndFamily.Default;
            return Font.FromLogFont(lf);
        }
    }

    /// <summary>
    /// These byte enums mirror the native AlphaBlend constants; Transparent and Opaque mark the
    /// ends of the 0 to 255 range DrawAlpha accepts.
    /// </summary>
    public enum BlendOperation : byte
    {
        AC_SRC_OVER = 0x00,
    }

    public enum BlendFlags : byte
    {
        Zero = 0x00,
    }

    public enum SourceConstantAlpha : byte
    {
        Transparent = 0x00,
        Opaque = 0xFF
    }

    public enum AlphaFormat : byte
    {
        AC_SRC_ALPHA = 0x01,
    }

    /// <summary>
    /// Field order and byte size must stay as declared, since AlphaBlend receives this struct by
    /// value as its final argument.
    /// </summary>
    public struct BlendFunction
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }
}
