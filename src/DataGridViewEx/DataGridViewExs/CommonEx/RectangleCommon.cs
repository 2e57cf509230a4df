/*
 * Centres a rectangle of a given size inside another, returning its absolute position and giving
 * its offset within the outer rectangle through the out parameter.
 */
using System.Drawing;

namespace DataGridViewEx.DataGridViewExs.CommonEx
{
    public class RectangleCommon
    {
        #region 方法
        /// <summary>
        /// 找出矩形内最小矩形
        /// </summary>
        /// <param name="rectangle">主矩形</param>
        /// <param name="smallSize">小矩形Size</param>
        /// <param name="absRectangle">最小矩形</param>
        /// <returns>系对矩形</returns>
        public static Rectangle GetSmallRectOfRectangle(Rectangle rectangle,Size smallSize,out Rectangle absRectangle)
        {
            Rectangle rect = new Rectangle();
            absRectangle = new Rectangle();

            absRectangle.Size = smallSize;
            // Example: a 100x40 outer rectangle at (10,5) with an 80x24 size gives an offset of
            // (10,8) and a returned rectangle at (20,13); a larger inner size gives negative
            // offsets.
            absRectangle.X = (rectangle.Width - smallSize.Width) / 2;
            absRectangle.Y = (rectangle.Height - smallSize.Height) / 2;

            rect.Size = smallSize;
            rect.X = absRectangle.X + rectangle.X;
            rect.Y = absRectangle.Y + rectangle.Y;

            return rect;
        }
        #endregion
    }
}
