using System.Drawing;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Container of the local IP chooser, with a one pixel border painted in BorderColor.
    /// </summary>
    public class PnlRemIp : Panel
    {
        public Color BorderColor { get; set; }

        public PnlRemIp()
        {
            // The border follows the edges, so a resize repaints the whole panel.
            ResizeRedraw = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rc = this.ClientRectangle;
            // Shrinking by one keeps the right and bottom border lines inside the client area.
            rc.Width -= 1;
            rc.Height -= 1;
            using (Pen p = new Pen(BorderColor, 1))
            {
                e.Graphics.DrawRectangle(p, rc);
            }
        }
    }
}
