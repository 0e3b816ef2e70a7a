using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Panel of the gateway settings popup: a rounded body filled from StartColor to EndColor,
    /// edged in FlatBorderColor, inside a shadow of ShadowColor. The shapes come from
    /// RoundedRectangle.
    /// </summary>
    public class AdvancedPanel : Panel
    {
        /// <summary>
        /// Surrounded: the shadow shows ShadowShift pixels wide on every side of the body.
        /// </summary>
        public enum ShadowMode
        {
            Surrounded
        }

        /// <summary>
        /// Flat: the body's edge is a plain line of FlatBorderColor, EdgeWidth pixels wide.
        /// </summary>
        public enum BevelStyle
        {
            Flat
        }

        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
        public Color FlatBorderColor { get; set; }
        public Color ShadowColor { get; set; }
        /// <summary>
        /// Width of the edge line; 0 draws none.
        /// </summary>
        public int EdgeWidth { get; set; }
        public int ShadowShift { get; set; }
        public int RectRadius { get; set; }
        public ShadowMode ShadowStyle { get; set; }
        public BevelStyle Style { get; set; }
        /// <summary>
        /// Row of the gateway the popup was opened for; its buttons' handlers act on this one.
        /// </summary>
        public pnlGateway currentGateway;

        public AdvancedPanel()
        {
            // Outside the rounded shadow the form shows through.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.Transparent;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            SmoothingMode oldSmoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;

            // Example: 280 x 257 with ShadowShift 7 gives a shadow over the whole panel and a
            // body at (7, 7) of 265 x 242.
            Rectangle shadowRect = new Rectangle(0, 0, Width - 1, Height - 1);
            Rectangle bodyRect = new Rectangle(ShadowShift, ShadowShift, Width - 2 * ShadowShift - 1, Height - 2 * ShadowShift - 1);

            using (GraphicsPath shadowPath = RoundedRectangle.DrawRoundedRectanglePath(shadowRect, RectRadius + ShadowShift))
            using (SolidBrush shadowBrush = new SolidBrush(ShadowColor))
            {
                g.FillPath(shadowBrush, shadowPath);
            }

            using (GraphicsPath bodyPath = RoundedRectangle.DrawRoundedRectanglePath(bodyRect, RectRadius))
            {
                using (LinearGradientBrush bodyBrush = new LinearGradientBrush(bodyRect, StartColor, EndColor, LinearGradientMode.Vertical))
                {
                    g.FillPath(bodyBrush, bodyPath);
                }
                if (EdgeWidth > 0)
                {
                    using (Pen edgePen = new Pen(FlatBorderColor, EdgeWidth))
                    {
                        g.DrawPath(edgePen, bodyPath);
                    }
                }
            }

            g.SmoothingMode = oldSmoothing;
        }
    }
}
