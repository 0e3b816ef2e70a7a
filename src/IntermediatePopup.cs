/*
 * Shows a modal dialog for one CoapMotor, from which its intermediate positions 1 to 16 can be
 * read, moved to, saved from the current position, or reset. Each action calls the matching motor
 * method with motor.NodeAddress and the chosen list entry, then writes a green line in
 * labelStatus. The handler writes that text itself; it does not come from the motor's reply. The
 * layout copies the search dialog: overlay, white 550 x 350 panel, gold header showing the motor
 * name. motor must be set before Load, which reads motor.name and, by selecting the first entry,
 * sends the first read.
 */
using BelbeZo.Devices;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Reads, sets, goes to and resets the intermediate positions of one motor. Home assigns motor
    /// after construction and before ShowDialog, so Load is the first place that reads it.
    /// </summary>
    public class IntermediatePopup : Form
    {
        /// <summary>
        /// Number of intermediate positions offered, numbered from 1.
        /// </summary>
        private const int IntermediatePositionCount = 16;

        /// <summary>
        /// Null until Home assigns it. Load and every handler dereference it without a check.
        /// </summary>
        public CoapMotor motor;

        System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();

        public IntermediatePopup()
        {
            InitializeComponent();

            // Load reads Family() from both collections; AddFontFile throws when a file is
            // missing from the startup folder.
            pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));

            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
        }

        /// <summary>
        /// The position currently chosen in the list, 1 to IntermediatePositionCount.
        /// </summary>
        private int selectedPosition()
        {
            // Maps the list index to a position number, for example index 3 to position 4. Load
            // selects index 0, so the handlers never see the -1 of an empty selection.
            return cmbPosition.SelectedIndex + 1;
        }

        /// <summary>
        /// Choosing a position asks the motor for its stored value. Selecting the first item in
        /// Load sends the first request.
        /// </summary>
        private void cmbPosition_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The request goes out before the status text changes, so a request that throws leaves
            // the old text in place.
            motor.GetIPValues(motor.NodeAddress, selectedPosition());
            showStatus("Reading intermediate position " + selectedPosition() + "...");
        }

        private void GoTo_Click(object sender, EventArgs e)
        {
            // Uses the entry chosen in the list, not the value last read for it.
            motor.SendMotortoIP(motor.NodeAddress, selectedPosition());
            showStatus("Moving to intermediate position " + selectedPosition() + ".");
        }

        /// <summary>
        /// Stores the motor's current position as the chosen intermediate position.
        /// </summary>
        private void Set_Click(object sender, EventArgs e)
        {
            motor.IPSettingstoMotorPosition(motor.NodeAddress, selectedPosition());
            showStatus("Current position saved as intermediate position " + selectedPosition() + ".");
        }

        private void Reset_Click(object sender, EventArgs e)
        {
            // Acts only on the chosen position; the other fifteen are left as they are.
            motor.ResetIP(motor.NodeAddress, selectedPosition());
            showStatus("Intermediate position " + selectedPosition() + " reset.");
        }

        private void showStatus(string text)
        {
            // Set on every call, because labelStatus has no colour of its own from the designer.
            labelStatus.ForeColor = Color.Green;
            labelStatus.Text = text;
        }

        private void IntermediatePopup_Load(object sender, EventArgs e)
        {
            pnlContent.Size = new Size(550, 350);
            pnlContent.BackColor = Color.White;
            // Centres the panel: ((932 - 550) / 2, (484 - 350) / 2) = (191, 67).
            pnlContent.Location = new Point((this.Width - pnlContent.Width) / 2, (this.Height - pnlContent.Height) / 2);

            pnlHeader.Height = 80;
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new Point(30, 25);
            // Replaces the designer's placeholder title. This is the first read of motor.
            lblTitle.Text = "Motor:  " + motor.name;

            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(picClose, "Close");

            // Alpha 185 of 255 gives the partly transparent black used by the other popups.
            pnlOverlay.Width = this.ClientRectangle.Width;
            pnlOverlay.Height = this.ClientRectangle.Height;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);

            positionLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            positionLabel.ForeColor = Color.Black;
            positionLabel.Left = lblTitle.Left + 5;
            positionLabel.Top = lblTitle.Top + 110;

            cmbPosition.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            // The label sits at (35, 135), so the list goes at (285, 130).
            cmbPosition.Left = positionLabel.Left + 250;
            cmbPosition.Top = positionLabel.Top - 5;
            cmbPosition.Width = 92;

            // Go To, Set and Reset sit in one row, 120 wide with 45 pixels between them.
            Button[] buttons = { GoTo, Set, Reset };
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].FlatStyle = FlatStyle.Flat;
                buttons[i].BackColor = Color.FromArgb(72, 92, 116);
                buttons[i].ForeColor = Color.White;
                buttons[i].Width = 120;
                buttons[i].Height = 40;
                buttons[i].FlatAppearance.BorderSize = 0;
                buttons[i].Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                // Gives x positions of 50, 215 and 380, all at y 350 - 130 = 220.
                buttons[i].Location = new Point(50 + i * 165, pnlContent.Height - 130);
                buttons[i].FlatAppearance.MouseDownBackColor = Color.Black;
                buttons[i].Cursor = Cursors.Hand;
            }

            // Spans the full panel width so its centred text lines up with the middle of the
            // panel, at y 220 + 60 = 280.
            labelStatus.Size = new Size(550, 40);
            labelStatus.Top = GoTo.Top + 60;
            labelStatus.Left = 0;
            labelStatus.Font = new Font(pfc.Family(), 12, FontStyle.Bold);

            // Set last, so the status label already has its place and font when this raises
            // SelectedIndexChanged, reading position 1 during Load.
            cmbPosition.SelectedIndex = 0;
        }

        /// <summary>
        /// No background is painted, since the overlay covers the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        private void picClose_Click(object sender, EventArgs e)
        {
            // Closing does not undo any request already sent to the motor.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components owns toolTip1, so the tooltip is disposed here.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.GoTo = new System.Windows.Forms.Button();
            this.Set = new System.Windows.Forms.Button();
            this.Reset = new System.Windows.Forms.Button();
            this.positionLabel = new System.Windows.Forms.Label();
            this.cmbPosition = new System.Windows.Forms.ComboBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.pnlOverlay = new System.Windows.Forms.Panel();
            this.pnlContent = new System.Windows.Forms.Panel();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.picClose = new System.Windows.Forms.PictureBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlOverlay.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // GoTo
            // 
            this.GoTo.Name = "GoTo";
            this.GoTo.Text = "Go To";
            this.GoTo.UseVisualStyleBackColor = false;
            this.GoTo.Click += new System.EventHandler(this.GoTo_Click);
            // 
            // Set
            // 
            this.Set.Name = "Set";
            this.Set.Text = "Set";
            this.Set.UseVisualStyleBackColor = false;
            this.Set.Click += new System.EventHandler(this.Set_Click);
            // 
            // Reset
            // 
            this.Reset.Name = "Reset";
            this.Reset.Text = "Reset";
            this.Reset.UseVisualStyleBackColor = false;
            this.Reset.Click += new System.EventHandler(this.Reset_Click);
            // 
            // positionLabel
            // 
            this.positionLabel.AutoSize = true;
            this.positionLabel.Name = "positionLabel";
            this.positionLabel.Text = "Intermediate Position";
            // 
            // cmbPosition
            // 
            this.cmbPosition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPosition.Name = "cmbPosition";
            for (int i = 1; i <= IntermediatePositionCount; i++)
            {
                this.cmbPosition.Items.Add(i.ToString());
            }
            this.cmbPosition.SelectedIndexChanged += new System.EventHandler(this.cmbPosition_SelectedIndexChanged);
            // 
            // labelStatus
            // 
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Text = "";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Controls.Add(this.pnlContent);
            this.pnlOverlay.Location = new System.Drawing.Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new System.Drawing.Size(743, 408);
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = System.Drawing.Color.White;
            this.pnlContent.Controls.Add(this.pnlHeader);
            this.pnlContent.Controls.Add(this.positionLabel);
            this.pnlContent.Controls.Add(this.cmbPosition);
            this.pnlContent.Controls.Add(this.GoTo);
            this.pnlContent.Controls.Add(this.Set);
            this.pnlContent.Controls.Add(this.Reset);
            this.pnlContent.Controls.Add(this.labelStatus);
            this.pnlContent.Name = "pnlContent";
            // 
            // pnlHeader
            // 
            this.pnlHeader.Controls.Add(this.picClose);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Text = "Motor :";
            // 
            // picClose
            // 
            this.picClose.Image = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.InitialImage = global::BelbeZo.Properties.Resources.popupCloseBlack;
            this.picClose.Name = "picClose";
            this.picClose.Size = new System.Drawing.Size(32, 32);
            this.picClose.TabStop = false;
            this.picClose.Click += new System.EventHandler(this.picClose_Click);
            // 
            // IntermediatePopup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(932, 484);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "IntermediatePopup";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "IntermediatePopup";
            this.Load += new System.EventHandler(this.IntermediatePopup_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button GoTo;
        private System.Windows.Forms.Button Set;
        private System.Windows.Forms.Button Reset;
        private System.Windows.Forms.Label positionLabel;
        private System.Windows.Forms.ComboBox cmbPosition;
        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.Panel pnlOverlay;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.ToolTip toolTip1;
        #endregion
    }
}
