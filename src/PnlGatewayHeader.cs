/*
 * Panel subclass holding a gateway reference, index and total height, plus a user picture box that
 * InitializeComponent anchors to bottom, left and right.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeZo
{
    public class PnlGatewayHeader : Panel
    {
        public pnlGateway pnlGateway;
        public int gateWayIndex;
        public int gateWayPanelTotalHeight;
        private PictureBox imgUser;

        private void InitializeComponent()
        {
            imgUser = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.imgUser)).BeginInit();
            this.SuspendLayout();
            // imgUser
            imgUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            imgUser.Location = new System.Drawing.Point(8, 207);
            imgUser.Name = "imgUser";
            imgUser.Size = new System.Drawing.Size(36, 50);
            imgUser.TabIndex = 5;
            imgUser.TabStop = false;
            ((System.ComponentModel.ISupportInitialize)(this.imgUser)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
