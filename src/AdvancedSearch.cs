/*
 * Shows a modal search dialog over a half-transparent black overlay, with a white 550 x 300 panel
 * holding a gold header, an address box and a Search button. The constructor loads the two Karla
 * fonts, and Load then builds the address box and lays out every control in code, replacing the
 * sizes set in InitializeComponent. Search passes the cleaned address to the parent Home and
 * closes with OK. The close icon closes with Cancel and sends nothing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Asks for one address or a range in the last octet and hands it to Home.DoAdvancedSearch.
    /// Home lays the form over itself and shows it with ShowDialog.
    /// </summary>
    public class AdvancedSearch : Form
    {
        /// <summary>
        /// Set once from the constructor argument and not checked for null; Search_Click calls it.
        /// </summary>
        private Home parentHome;
        /// <summary>
        /// Created in Load, not in InitializeComponent, so it is null until Load has run;
        /// ShowDialog runs Load before any click can reach Search_Click.
        /// </summary>
        private BorderedMaskedTextBox txtAddress;

        System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();

        public AdvancedSearch(Home parentHome)
        {
            this.parentHome = parentHome;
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
        /// The masked text keeps a space for every empty digit and the "-" literal, so
        /// "127.0  .0  .2-4" becomes "127.0.0.2-4" and a single address "127.0  .0  .2-" becomes
        /// "127.0.0.2". Home validates the address itself and shows its own message when it is
        /// not valid; the dialog closes either way.
        /// </summary>
        private void Search_Click(object sender, EventArgs e)
        {
            string address = txtAddress.Text.Replace(" ", "").TrimEnd('-');
            parentHome.DoAdvancedSearch(address);
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void AdvancedSearch_Load(object sender, EventArgs e)
        {
            pnlContent.Size = new Size(550, 300);
            pnlContent.BackColor = Color.White;
            // Centres the panel in the overlay: a 932 x 484 client gives ((932 - 550) / 2, (484 -
            // 300) / 2) = (191, 92).
            pnlContent.Location = new Point((this.Width - pnlContent.Width) / 2, (this.Height - pnlContent.Height) / 2);

            pnlHeader.Height = 80;
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new Point(30, 25);

            // The 32-pixel close icon sits 65 pixels from the header's right edge, at x 485, level
            // with the title at y 25.
            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(picClose, "Close");

            // Alpha 185 of 255 gives the partly transparent black used by the other popups.
            pnlOverlay.Width = this.ClientRectangle.Width;
            // Stretches the overlay from its designer size of 743 x 408 to the whole client area,
            // so the centred panel falls inside it.
            pnlOverlay.Height = this.ClientRectangle.Height;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);

            addressLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            addressLabel.ForeColor = Color.Black;
            addressLabel.Left = lblTitle.Left + 5;
            addressLabel.Top = lblTitle.Top + 110;

            // The label sits at (35, 135), so the box goes at (185, 125), ten pixels higher to
            // centre its 40-pixel height on the label's text. BringToFront keeps it drawn over the
            // designer controls.
            txtAddress = new BorderedMaskedTextBox(320);
            txtAddress.Top = addressLabel.Top - 10;
            txtAddress.Left = addressLabel.Left + 150;
            txtAddress.Width = 320;
            txtAddress.Height = 40;
            pnlContent.Controls.Add(txtAddress);
            txtAddress.BringToFront();

            Search.FlatStyle = FlatStyle.Flat;
            Search.BackColor = Color.FromArgb(72, 92, 116);
            Search.ForeColor = Color.White;
            Search.Width = 120;
            Search.Height = 40;
            Search.FlatAppearance.BorderSize = 0;
            Search.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            // Centred horizontally: ((550 - 120) / 2, 300 - 80) = (215, 220).
            Search.Location = new Point((pnlContent.Width - Search.Width) / 2, pnlContent.Height - 80);
            Search.FlatAppearance.MouseDownBackColor = Color.Black;
            Search.Cursor = Cursors.Hand;

            // Enter in the address box clicks Search. Focus goes to the inner text box so typing
            // starts there.
            this.AcceptButton = Search;
            txtAddress.textBox.Focus();
        }

        /// <summary>
        /// No background is painted, since the overlay covers the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        private void picClose_Click(object sender, EventArgs e)
        {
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
                // components owns toolTip1, which was created with it, so the tooltip is disposed
                // here.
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
            this.Search = new System.Windows.Forms.Button();
            this.addressLabel = new System.Windows.Forms.Label();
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
            // Search
            // 
            this.Search.Name = "Search";
            this.Search.Text = "Search";
            this.Search.UseVisualStyleBackColor = false;
            this.Search.Click += new System.EventHandler(this.Search_Click);
            // 
            // addressLabel
            // 
            this.addressLabel.AutoSize = true;
            this.addressLabel.Name = "addressLabel";
            this.addressLabel.Text = "IP Address:";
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
            this.pnlContent.Controls.Add(this.addressLabel);
            this.pnlContent.Controls.Add(this.Search);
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
            this.lblTitle.Text = "Advanced Search";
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
            // AdvancedSearch
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(932, 484);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "AdvancedSearch";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AdvancedSearch";
            this.Load += new System.EventHandler(this.AdvancedSearch_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button Search;
        private System.Windows.Forms.Label addressLabel;
        private System.Windows.Forms.Panel pnlOverlay;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.ToolTip toolTip1;
        #endregion
    }
}
