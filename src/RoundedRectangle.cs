using System.Drawing;
using System.Drawing.Drawing2D;

namespace BelbeZo
{
    /// <summary>
    /// Every method builds the same clockwise outline: four corner arcs joined by straight edges.
    /// </summary>
    class RoundedRectangle
    {

        /// <summary>
        /// Creates a GraphicsPath containing a rounded rectangle
        /// </summary>
        /// <param name="rect">Bounds of the rounded rect</param>
        /// <param name="radius">Radius of the rounded corners.</param>
        /// <returns>GraphicsPath containing rounded rectangle</returns>										  
        public static GraphicsPath DrawRoundedRectanglePath(Rectangle rect, int radius)
        {
            return DrawRoundedRectanglePath(rect, radius, false);
        }
        /// <summary>
        /// Creates a GraphicsPath containing a rounded rectangle
        /// </summary>
        /// <param name="rect">Bounds of the rounded rect</param>
        /// <param name="radius">Radius of the rounded corners.</param>
        /// <param name="dropStyle">True to add a drop-style effect</param>
        /// <returns>GraphicsPath containing rounded rectangle</returns>
        public static GraphicsPath DrawRoundedRectanglePath(Rectangle rect, int radius, bool dropStyle)
        {
            int left = rect.X, top = rect.Y,
                width = rect.Width, height = rect.Height;
            // Example: rect (0,0,200,100) with radius 10 gives right 200, bottom 100, innerRight
            // 190 and innerBottom 90.
            int right = left + width, bottom = top + height;
            int innerRight = right - radius, innerBottom = bottom - radius;
            int innerLeft = left + radius, innerTop = top + radius;
            int edgeLength = radius * 2;
            // These are the origins of the corner arcs' bounding boxes on the right and bottom.
            // With the example above, innerLengthWidth is 180, so the top-right arc spans x 180 to
            // 200.
            int innerLengthWidth = right - edgeLength, innerLengthHeight = bottom - edgeLength;
            // This is the Bezier control point for the drop style. With the example above it is
            // (100, 95), so the bottom edge bows in by about a twentieth of the height.
            int consoleX = left + (width / 2), consoleY = bottom - (height / 20);

            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            // A radius of zero or less skips every arc, and the straight edges then meet at square
            // corners.
            if (edgeLength > 0)
                path.AddArc(left, top, edgeLength, edgeLength,
                            180, 90);
            path.AddLine(innerLeft, top, innerRight, top);
            if (edgeLength > 0)
                path.AddArc(innerLengthWidth, top,
                            edgeLength, edgeLength, 270, 90);
            path.AddLine(right, innerTop, right, innerBottom);
            if (edgeLength > 0)
                path.AddArc(innerLengthWidth, innerLengthHeight,
                            edgeLength, edgeLength, 0, 90);
            // The curve has the same end points as the straight line, so the figure stays
            // connected either way.
            if (dropStyle)
                path.AddBezier(new Point(innerRight, bottom),
                               new Point(consoleX, consoleY),
                               new Point(consoleX, consoleY),
                               new Point(innerLeft, bottom));
            else
                path.AddLine(innerRight, bottom, innerLeft, bottom);
            if (edgeLength > 0)
                path.AddArc(left, innerLengthHeight, edgeLength,
                            edgeLength, 90, 90);
            path.AddLine(left, innerBottom, left, innerTop);
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Draws a filled rounded rectangle
        /// </summary>
        /// <param name="graphics">Graphics context to draw on</param>
        /// <param name="rectBrush">Brush to fill with</param>
        /// <param name="rect">Boundaries of the rectangle to draw </param>
        /// <param name="radius">Radius of corners</param>
        /// <returns>The drawn GraphicsPath</returns>
        public static GraphicsPath DrawFilledRoundedRectangle(Graphics graphics, Brush rectBrush, Rectangle rect, int radius)
        {
            GraphicsPath path = DrawRoundedRectanglePath(rect, radius);
            // The caller's smoothing mode is restored afterwards, so this call leaves the Graphics
            // state as it found it.
            SmoothingMode oldSmoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.FillPath(rectBrush, path);
            graphics.SmoothingMode = oldSmoothing;
            // The path is returned undisposed, so the caller owns it.
            return path;
        }
        /// <summary>
        /// Draws a rounded rect with a given pen. Please not that some pen settings
        /// like Alignment and width aren't respected due to the nature of the rounded
        /// corners.
        /// </summary>
        /// <param name="graphics">Graphics to draw on</param>
        /// <param name="pen">Pen to draw with</param>
        /// <param name="rect">Rectangle to draw</param>
        /// <param name="radius">Radius of the corners</param>
        /// <returns>The drawn GraphicsPath</returns>
        public static GraphicsPath DrawRoundedRectangle(Graphics graphics, Pen pen,
                                                        Rectangle rect, int radius)
        {
            GraphicsPath path = DrawRoundedRectanglePath(rect, radius);
            SmoothingMode oldSmoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.DrawPath(pen, path);
            graphics.SmoothingMode = oldSmoothing;
            return path;
        }
    }
}
