namespace BelbeZo
{
    partial class frmGroupsPopup
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlOverlay = new System.Windows.Forms.Panel();
            this.pnlGroups = new System.Windows.Forms.Panel();
            this.groppHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.picClose = new System.Windows.Forms.PictureBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.pnlOverlay.SuspendLayout();
            this.pnlGroups.SuspendLayout();
            this.groppHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Controls.Add(this.pnlGroups);
            this.pnlOverlay.Location = new System.Drawing.Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new System.Drawing.Size(841, 491);
            this.pnlOverlay.TabIndex = 9;
            // 
            // pnlGroups
            // 
            this.pnlGroups.BackColor = System.Drawing.Color.White;
            this.pnlGroups.Controls.Add(this.groppHeader);
            this.pnlGroups.Location = new System.Drawing.Point(263, 66);
            this.pnlGroups.Name = "pnlGroups";
            this.pnlGroups.Size = new System.Drawing.Size(290, 293);
            this.pnlGroups.TabIndex = 7;
            // 
            // groppHeader
            // 
            this.groppHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(210)))), ((int)(((byte)(157)))));
            this.groppHeader.Controls.Add(this.picClose);
            this.groppHeader.Controls.Add(this.lblTitle);
            this.groppHeader.Location = new System.Drawing.Point(0, 0);
            this.groppHeader.Name = "groppHeader";
            this.groppHeader.Size = new System.Drawing.Size(290, 81);
            this.groppHeader.TabIndex = 9;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(123, 34);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(70, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Group Priority";
            // 
            // toolTip1
            // 
            this.toolTip1.BackColor = System.Drawing.Color.DimGray;
            this.toolTip1.ForeColor = System.Drawing.Color.White;
            // 
            // picClose
            // 
            this.picClose.Image = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.InitialImage =BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.Location = new System.Drawing.Point(223, 15);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(32, 32);
            this.picClose.TabIndex = 2;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(0, 255);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(479, 23);
            this.labelStatus.TabIndex = 10;
            this.labelStatus.Text = "";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelStatus.Visible = true;
            // 
            // frmGroupsPopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(843, 494);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmGroupsPopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Groups";
            this.Load += new System.EventHandler(this.frmPopup_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlGroups.ResumeLayout(false);
            this.groppHeader.ResumeLayout(false);
            this.groppHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);

        }



        #endregion

        private System.Windows.Forms.Panel pnlGroups;

        private System.Windows.Forms.Panel groppHeader;
        private System.Windows.Forms.Panel pnlOverlay;
        private System.Windows.Forms.Label lblTitle;
        public System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.Label labelStatus;
    }
}
