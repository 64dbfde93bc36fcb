/*
 * Rectangle hit tests for pointer coordinates.
 */
using System.Drawing;

namespace mToolbox.methode
{
    static class Mouse
    {
        /// <summary>
        /// Edges are inclusive: X 10 and Width 20 accept MouseX from 10 to 30, which is 21 pixels.
        /// </summary>
        public static bool IsAreaClicked(int MouseX, int MouseY, int X, int Y, int Width, int Height)
        {
            if (MouseX >= X &&

                MouseX <= X + Width &&

                MouseY >= Y &&

                MouseY <= Y + Height)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the bitmap's size as the area.
        /// </summary>
        public static bool IsAreaClicked(int MouseX, int MouseY, int X, int Y, Bitmap Bitmap)
        {
            return IsAreaClicked(MouseX, MouseY, X, Y, Bitmap.Width, Bitmap.Height);
        }
    }
}
