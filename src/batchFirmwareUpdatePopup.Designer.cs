namespace BelbeZo
{
    partial class batchFirmwareUpdatePopup
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pnlOverlay = new System.Windows.Forms.Panel();
            this.pnlbatchUpdate = new System.Windows.Forms.Panel();
            this.updateHeader = new System.Windows.Forms.Panel();
            this.pnlFirmwareSelector = new System.Windows.Forms.Panel();
            this.pnlGatewaysSelector = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.picClose = new System.Windows.Forms.PictureBox();
            this.lblFirmwareFileName = new System.Windows.Forms.Label();
            this.OpenFileBrowserButton = new System.Windows.Forms.Button();
            this.openFileDialogProject = new System.Windows.Forms.OpenFileDialog();
            this.tmr_TftpLogReader = new System.Windows.Forms.Timer(this.components);
            this.tmr_GatewayStatus = new System.Windows.Forms.Timer(this.components);
            this.gatewaySelectAllBox = new CustomCheckBox();
            this.pnlOverlay.SuspendLayout();
            this.pnlbatchUpdate.SuspendLayout();
            this.updateHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Controls.Add(this.pnlbatchUpdate);
            this.pnlOverlay.Location = new System.Drawing.Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new System.Drawing.Size(841, 491);
            this.pnlOverlay.TabIndex = 9;
            // 
            // pnlbatchUpdate
            // 
            this.pnlbatchUpdate.BackColor = System.Drawing.Color.White;
            this.pnlbatchUpdate.Controls.Add(this.updateHeader);
            this.pnlbatchUpdate.Controls.Add(this.pnlFirmwareSelector);
            this.pnlbatchUpdate.Controls.Add(this.pnlGatewaysSelector);
            this.pnlbatchUpdate.Location = new System.Drawing.Point(263, 66);
            this.pnlbatchUpdate.Name = "pnlbatchUpdate";
            this.pnlbatchUpdate.Size = new System.Drawing.Size(290, 293);
            this.pnlbatchUpdate.TabIndex = 7;
            // 
            // updateHeader
            // 
            this.updateHeader.BackColor = System.Drawing.Color.FromArgb(230, 210, 157);
            this.updateHeader.Controls.Add(this.picClose);
            this.updateHeader.Controls.Add(this.lblTitle);
            this.updateHeader.Location = new System.Drawing.Point(0, 0);
            this.updateHeader.Name = "updateHeader";
            this.updateHeader.Size = new System.Drawing.Size(290, 81);
            this.updateHeader.TabIndex = 9;
            // 
            // pnlFirmwareSelector
            // 
            this.pnlFirmwareSelector.BackColor = System.Drawing.Color.LightGray;
            this.pnlFirmwareSelector.Location = new System.Drawing.Point(0, 81);
            this.pnlFirmwareSelector.Name = "pnlFirmwareSelector";
            this.pnlFirmwareSelector.Size = new System.Drawing.Size(290, 81);
            this.pnlFirmwareSelector.TabIndex = 9;
            // 
            // pnlGatewaysSelector
            // 
            this.pnlGatewaysSelector.BackColor = System.Drawing.Color.LightYellow;
            this.pnlGatewaysSelector.Location = new System.Drawing.Point(0, 160);
            this.pnlGatewaysSelector.Name = "pnlGatewaysSelector";
            this.pnlGatewaysSelector.Size = new System.Drawing.Size(290, 81);
            this.pnlGatewaysSelector.TabIndex = 9;
            // 
            // lblFirmwareFileName
            // 
            this.lblFirmwareFileName.AutoSize = true;
            this.lblFirmwareFileName.Location = new System.Drawing.Point(260, 33);
            this.lblFirmwareFileName.Size = new System.Drawing.Size(100, 13);
            this.lblFirmwareFileName.TabIndex = 4;
            this.lblFirmwareFileName.Text = "File Name:";
            this.pnlFirmwareSelector.Controls.Add(this.lblFirmwareFileName);
            // 
            // OpenFileBrowserButton
            // 
            this.OpenFileBrowserButton.BackgroundImage = global::BelbeZo.Properties.Resources.FileBrowse;
            this.OpenFileBrowserButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.OpenFileBrowserButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.OpenFileBrowserButton.Location = new System.Drawing.Point(510, 119);
            this.OpenFileBrowserButton.Name = "OpenFileBrowserButton";
            this.OpenFileBrowserButton.Size = new System.Drawing.Size(31, 27);
            this.OpenFileBrowserButton.TabIndex = 188;
            this.OpenFileBrowserButton.UseVisualStyleBackColor = true;
            this.OpenFileBrowserButton.Click += new System.EventHandler(this.OpenFileBrowserButton_Click);
            this.pnlFirmwareSelector.Controls.Add(this.OpenFileBrowserButton);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(123, 34);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(70, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Batch Firmware Update";
            // 
            // toolTip1
            // 
            this.toolTip1.BackColor = System.Drawing.Color.DimGray;
            this.toolTip1.ForeColor = System.Drawing.Color.White;
            // 
            // picClose
            // 
            this.picClose.Image = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.InitialImage = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.Location = new System.Drawing.Point(223, 15);
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(32, 32);
            this.picClose.TabIndex = 2;
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // tmr_TftpLogReader
            // 
            this.tmr_TftpLogReader.Interval = 1000;
            this.tmr_TftpLogReader.Tick += new System.EventHandler(this.tmr_TftpLogReader_Tick);
            // 
            // tmr_GatewayStatus
            // 
            this.tmr_GatewayStatus.Interval = 500;
            this.tmr_GatewayStatus.Tick += new System.EventHandler(this.tmr_GatewayStatus_Tick);
            // 
            // batchFirmwareUpdatePopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(843, 494);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "batchFirmwareUpdatePopup";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "BatchFirmwareUpdate";
            this.Load += new System.EventHandler(this.batchFirmwareUpdatePopup_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlbatchUpdate.ResumeLayout(false);
            this.updateHeader.ResumeLayout(false);
            this.updateHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel pnlbatchUpdate;
        private System.Windows.Forms.Panel updateHeader;
        private System.Windows.Forms.Panel pnlOverlay;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlFirmwareSelector;
        private System.Windows.Forms.Panel pnlGatewaysSelector;
        private System.Windows.Forms.Label lblFirmwareFileName;
        private System.Windows.Forms.Button OpenFileBrowserButton;
        private System.Windows.Forms.OpenFileDialog openFileDialogProject;
        public System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.Timer tmr_TftpLogReader;
        private System.Windows.Forms.Timer tmr_GatewayStatus;
        private CustomCheckBox gatewaySelectAllBox;
    }
}
