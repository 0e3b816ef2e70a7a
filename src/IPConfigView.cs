/*
 * Two borderless forms, each dimming the window behind it with a semi-transparent overlay.
 * IPConfigView takes one IP address and checks it with Helpers.IsIPAddressValid. On Set, it queues
 * command plus that address on every gateway in the caller's list. When IsResetRequired is true,
 * it also runs a timed sequence per gateway: mark it offline, remove it from the parent Home form,
 * and record the old and new addresses. Loading shows a status label on a dark overlay and polls
 * parentHome.GetCurrentUpdateStatus on a timer that starts in its Load handler.
 */
using BelbeZo.Properties;
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BelbeZo
{
    public class IPConfigView : Form
    {
        /// <summary>
        /// The constructor replaces this initial list with the caller's list reference, so the form
        /// works on that same list object.
        /// </summary>
        private System.Collections.Generic.List<gateway> ListOfGateways = new List<gateway>();
        private Label StaticIPLabel;
        private Button SetButton;

        private string command;
        private BorderedTextBox txtIPAddress;
        /// <summary>
        /// The caller sets this after construction. The reset path reads parentForm from it, and
        /// cancelling with a reset pending re-checks its btnToggle.
        /// </summary>
        public pnlGateway currentGateway;
        /// <summary>
        /// This flag decides whether Set only queues the command or also runs the reset sequence.
        /// It also decides whether cancelling re-checks the toggle.
        /// </summary>
        public bool IsResetRequired
        {
            get;
            set;
        }
        public object GwManager { get; private set; }
        private System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        private System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();

        private IContainer components;
        private Panel pnlOverlay;
        private Panel pnlContent;

        private Panel pnlHeader;
        private Label lblTitle;
        private PictureBox picClose;
        private ToolTip toolTip1;
        /// <summary>
        /// Used only to build the header title in IPConfigView_Load.
        /// </summary>
        private string currentIPAddress = "";

        /// <summary>
        /// Fields are assigned before InitializeComponent and the fonts load after it.
        /// IPConfigView_Load later depends on both.
        /// </summary>
        public IPConfigView(List<gateway> listOfGateways, string cmd, string ipAddress, bool isResetRequired = false)
        {
            ListOfGateways = listOfGateways;
            command = cmd;
            IsResetRequired = isResetRequired;
            currentIPAddress = ipAddress;
            InitializeComponent();
            pfc.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
        }

        /// <summary>
        /// Same cancel behaviour as picClose_Click.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (IsResetRequired && currentGateway != null)
            {
                currentGateway.btnToggle.Checked = true;
            }
            this.Close();
        }

        /// <summary>
        /// An invalid address shows an error and leaves the form open with nothing sent. Otherwise
        /// every gateway gets the command, and the form closes after the loop.
        /// </summary>
        private void SetButton_Click(object sender, EventArgs e)
        {
            if (!BelbeZo.Utils.Helpers.IsIPAddressValid(txtIPAddress.Text, true))
            {
                MessageBox.Show("Invalid IP Address", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            foreach (gateway gw in ListOfGateways)
            {
                gw.insertCommand(command + txtIPAddress.Text, null);
                // Each gateway is marked "Waiting" right after its command is queued, whether or
                // not a reset follows.
                gw.IP_Type = "Waiting";

                if (IsResetRequired)
                {

                    // These sleeps run on the UI thread and total 3000 ms per gateway (1000 + 1000
                    // + 500 + 500). Four gateways therefore freeze the window for about 12
                    // seconds.
                    System.Threading.Thread.Sleep(1000);

                    // The call gets the new address first and then gw.IPv4Address. IPv4Address is
                    // never assigned here, so it still holds the pre-change address. The same pair
                    // repeats after the removal below.
                    gw.Reset_after_newipChange(txtIPAddress.Text);
                    gw.Reset_after_newipChange(gw.IPv4Address);

                    gw.setStatusOfEndpoint(GatewayStatus.Offline);
                    System.Threading.Thread.Sleep(1000);
                    // When a reset is required, currentGateway must already be set, or this
                    // throws partway through the loop.
                    Home parentForm = currentGateway.parentForm;
                    // The same currentGateway is passed as the second argument for every gateway
                    // in the list.
                    parentForm.removeGateEayFromList(gw, currentGateway);
                    System.Threading.Thread.Sleep(500);
                    gw.isNeedTogetIpCOnfiguration = true;
                    Utilities.updateOnlineGatewayCount(parentForm);
                    System.Threading.Thread.Sleep(500);
                    gw.Reset_after_newipChange(txtIPAddress.Text);
                    gw.Reset_after_newipChange(gw.IPv4Address);
                    // These four fields record when the change happened, the new and old
                    // addresses, and a zeroed retry count. They are all set before
                    // check_for_powerRecycle is called for this gateway.
                    gw.ipCOngigurationChangedtime = DateTime.Now;
                    gw.newIpAddres_afterIpChange = txtIPAddress.Text;
                    gw.OldIpAddres_beforeIpChange = gw.IPv4Address;
                    gw.Reset_Retries_afterIpChange = 0;

                    parentForm.check_for_powerRecycle(gw);
                }
            }
            this.Close();
        }

        /// <summary>
        /// The background is never erased; only the child panels paint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        private void IPConfigView_Load(object sender, EventArgs e)
        {
            
            // The margin pushes the content right on narrow forms. With a client width of 400, it
            // is (500 - 400 + 50) / 2 = 75; at 500 or wider, it stays 0.
            int parentMargin = 0;
            if(this.ClientRectangle.Width<500)
            {
                parentMargin = (500 - this.ClientRectangle.Width + 50) / 2;
            }

            // Setup content panel
            pnlContent.Size = new Size(500, 350);
            pnlContent.BackColor = Color.White;
            // The designer client size is 767x447 with no border. That centres the 500x350 panel
            // at (133, 48), plus parentMargin.
            pnlContent.Location = new Point(((this.Width - pnlContent.Width) / 2)+ parentMargin, (this.Height - pnlContent.Height) / 2);

            // Setup header
            pnlHeader.Height = 80;
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            // Family() needs the font file loaded in the constructor. AddFontFile throws there
            // if the file is missing.
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new Point(30, 25);
            lblTitle.Text = "Gateway:  " + this.currentIPAddress;

            // Setup close icon
            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(this.picClose, "Close");


            SetButton.FlatStyle = FlatStyle.Flat;
            SetButton.Text = "Set";
            SetButton.BackColor = Color.FromArgb(72, 92, 116);
            SetButton.ForeColor = Color.White;
            SetButton.Width = 120;
            SetButton.Height = 40;
            SetButton.FlatAppearance.BorderSize = 0;
            SetButton.FlatAppearance.MouseDownBackColor = Color.Black;
            SetButton.Cursor = Cursors.Hand;
            SetButton.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            // Centred horizontally at (500 - 120) / 2 = 190 and placed 100 px above the panel
            // bottom, at Y = 250.
            SetButton.Location = new Point((pnlContent.Width - SetButton.Width) / 2, pnlContent.Height - 100);

            // Setup overlay panel

            pnlOverlay.Width = this.ClientRectangle.Width- 10;
            pnlOverlay.Height = this.ClientRectangle.Height;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);
            pnlOverlay.AutoScroll = true;
            // An overlay narrower than 550 px gets a horizontal scrollbar instead of clipping the
            // content panel.
            pnlOverlay.AutoScrollMinSize = new Size(550, 0);
            // Setup labels
            StaticIPLabel.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            StaticIPLabel.ForeColor = Color.FromArgb(0, 0, 0);
            StaticIPLabel.Left = lblTitle.Left + 5;
            StaticIPLabel.Top = lblTitle.Top + 130;
            // Setup editbox

            txtIPAddress = new BorderedTextBox(320, 40, 10); ;
            txtIPAddress.Top = StaticIPLabel.Top - 10;
            txtIPAddress.Left = StaticIPLabel.Left + 100;
            txtIPAddress.Width = 320;
            txtIPAddress.Height = 40;
            txtIPAddress.BringToFront();
            txtIPAddress.BackColor = Color.White;
            pnlContent.Controls.Add(txtIPAddress);
            txtIPAddress.BringToFront();
            // Focus goes to the inner textBox so typing reaches the input immediately.
            txtIPAddress.textBox.Focus();
            txtIPAddress.textBox.Select();
        }

        /// <summary>
        /// Cancelling sends no command; with a reset pending, it only restores currentGateway's
        /// toggle before closing.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            
            if (IsResetRequired && currentGateway != null)
            {
                currentGateway.btnToggle.Checked = true;
            }

            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Load overrides most of these designer values. For example, pnlContent's 479x293 becomes
        /// 500x350, and the header colour and fonts change.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.StaticIPLabel = new Label();
            this.SetButton = new Button();
            this.pnlOverlay = new Panel();
            this.pnlContent = new Panel();
            this.pnlHeader = new Panel();
            this.lblTitle = new Label();
            this.picClose = new PictureBox();
            this.toolTip1 = new ToolTip(this.components);
            this.pnlOverlay.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            ((ISupportInitialize)(this.picClose)).BeginInit();
            this.SuspendLayout();
            // 
            // StaticIPLabel
            // 
            this.StaticIPLabel.AutoSize = true;
            this.StaticIPLabel.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.StaticIPLabel.Location = new Point(30, 142);
            this.StaticIPLabel.Name = "StaticIPLabel";
            this.StaticIPLabel.Size = new Size(76, 17);
            this.StaticIPLabel.TabIndex = 1;
            this.StaticIPLabel.Text = "IP Address";
            // 
            // SetButton
            // 
            this.SetButton.BackColor = Color.SeaGreen;
            this.SetButton.FlatAppearance.BorderSize = 0;
            this.SetButton.FlatStyle = FlatStyle.Flat;
            this.SetButton.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.SetButton.ForeColor = SystemColors.ButtonHighlight;
            this.SetButton.Location = new Point(112, 208);
            this.SetButton.Name = "SetButton";
            this.SetButton.Size = new Size(81, 34);
            this.SetButton.TabIndex = 4;
            this.SetButton.Text = "Set";
            this.SetButton.UseVisualStyleBackColor = false;
            this.SetButton.Click += new EventHandler(this.SetButton_Click);
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Controls.Add(this.pnlContent);
            this.pnlOverlay.Location = new Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new Size(561, 333);
            this.pnlOverlay.TabIndex = 5;
            // 
            // pnlContent
            // 
            this.pnlContent.BackColor = Color.White;
            this.pnlContent.Controls.Add(this.pnlHeader);
            this.pnlContent.Controls.Add(this.SetButton);
            this.pnlContent.Controls.Add(this.StaticIPLabel);
            this.pnlContent.Location = new Point(30, 20);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Size = new Size(479, 293);
            this.pnlContent.TabIndex = 8;
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = Color.FromArgb(230, 210, 157);
            this.pnlHeader.Controls.Add(this.picClose);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Location = new Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new Size(476, 81);
            this.pnlHeader.TabIndex = 9;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new Point(123, 34);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(55, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Gateway :";
            // 
            // picClose
            // 
            this.picClose.Image = Resources.popupCloseBlack;
            this.picClose.InitialImage = Resources.popupCloseBlack;
            this.picClose.Location = new Point(222, 24);
            this.picClose.Name = "picClose";
            this.picClose.Size = new Size(32, 32);
            this.picClose.TabIndex = 2;
            this.picClose.TabStop = false;
            this.picClose.Click += new EventHandler(this.picClose_Click);
            // 
            // IPConfigView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(767, 447);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "IPConfigView";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "StaticIPConfigView";
            this.Load += new EventHandler(this.IPConfigView_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);
        }

    }

    /// <summary>
    /// An overlay that shows update progress. It has no code path that closes itself.
    /// </summary>
    public class Loading : Form
    {
        public Home parentHome;
        private BorderedTextBox txtFileName;

        private System.Timers.Timer updateGatewayViewTimer;
        public List<panelGateway> selectedPanelGateways;
        private DateTime StartDateTime;
        private int StatusTimeout;

        private List<string> installedGatewayIp;
        private List<string> servedGatewayIp;
        private List<string> loadededGatewayIp;
        private List<string> blocksServerdGatewayIp;
        private List<string> timoutGatewayIp;

        private List<panelGateway> firmwareUpdateCompletedGateways;

        public bool isFirmwareUpgradeClick;

        private IContainer components;
        private Panel pnlbatchUpdate;
        private Panel pnlOverlay;
        private Label lblTitle;
        private OpenFileDialog openFileDialogProject;
        public ToolTip toolTip1;
        private Timer tmrCheck;

        private System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        private System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();
        private System.Drawing.Text.PrivateFontCollection pfcItalic = new System.Drawing.Text.PrivateFontCollection();

        /// <summary>
        /// parentHome must be non-null, because both Loading_Load and every timer tick call into
        /// it.
        /// </summary>
        public Loading(Home parentHome)
        {
            this.parentHome = parentHome;
            InitializeComponent();
            pfc.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(System.IO.Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
            selectedPanelGateways = new List<panelGateway>();
            firmwareUpdateCompletedGateways = new List<panelGateway>();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// The timer starts before SaveAndUpdateSettings runs. As a Windows Forms timer, its Tick
        /// is raised on the UI thread through the message loop.
        /// </summary>
        private void Loading_Load(object sender, EventArgs e)
        {
            
            // Setup overlay panel

            pnlOverlay.Width = this.ClientRectangle.Width+3;
            pnlOverlay.Height = this.ClientRectangle.Height+55;
            pnlbatchUpdate.Size = new Size(920, 575);
            pnlbatchUpdate.BackColor = Color.White;
            pnlbatchUpdate.Height = 610;
            pnlbatchUpdate.Location = new Point(((this.Width - pnlbatchUpdate.Width) / 2), (this.Height-pnlbatchUpdate.Height ) / 2);
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);
            pnlbatchUpdate.BackColor = Color.FromArgb(185, Color.Black);
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            // After the resize above, the overlay is 846x549, so the label starts at ((846 - 300)
            // / 2, (549 - 13) / 2) = (273, 268).
            lblTitle.Location = new Point((pnlOverlay.Size.Width-300) / 2, (pnlOverlay.Size.Height - 13) / 2);
            lblTitle.Text = "Updating Gateways... ";            
            lblTitle.ForeColor = Color.White;
            lblTitle.BackColor = Color.Black;
            pnlOverlay.Controls.Add(lblTitle);
            this.tmrCheck.Enabled = true;
           parentHome.SaveAndUpdateSettings();
        }

       
        /// <summary>
        /// The timer is disabled while the handler works, so the DoEvents call cannot re-enter it.
        /// Exceptions are swallowed and the timer is re-enabled either way, so polling continues
        /// every 300 ms.
        /// </summary>
        private void tmrCheck_Tick(object sender, EventArgs e)
        {
            this.tmrCheck.Enabled = false;
            try
            {
              
                lblTitle.Text = parentHome.GetCurrentUpdateStatus();
                System.Threading.Thread.Sleep(5);
                Application.DoEvents();
            }
            catch (Exception)
            {
            }
            this.tmrCheck.Enabled = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// lblTitle is created here but added to pnlOverlay only in Loading_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.pnlOverlay = new Panel();
            this.pnlbatchUpdate = new Panel();
            this.lblTitle = new Label();
            this.toolTip1 = new ToolTip(this.components);
            this.openFileDialogProject = new OpenFileDialog();
            this.tmrCheck = new Timer(this.components);
            this.SuspendLayout();
            // 
            // pnlOverlay
            // 
            this.pnlOverlay.Location = new Point(0, 0);
            this.pnlOverlay.Name = "pnlOverlay";
            this.pnlOverlay.Size = new Size(841, 491);
            this.pnlOverlay.TabIndex = 9;
            // 
            // pnlbatchUpdate
            // 
            this.pnlbatchUpdate.BackColor = Color.White;
            this.pnlbatchUpdate.Location = new Point(263, 66);
            this.pnlbatchUpdate.Name = "pnlbatchUpdate";
            this.pnlbatchUpdate.Size = new Size(290, 293);
            this.pnlbatchUpdate.TabIndex = 7;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new Point(123, 34);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(300, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Batch Firmware Update";
            this.lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // toolTip1
            // 
            this.toolTip1.BackColor = Color.DimGray;
            this.toolTip1.ForeColor = Color.White;
            // 
            // tmrCheck
            // 
            this.tmrCheck.Interval = 300;
            this.tmrCheck.Tick += new EventHandler(this.tmrCheck_Tick);
            // 
            // Loading
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(843, 494);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Loading";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "BatchFirmwareUpdate";
            this.Load += new EventHandler(this.Loading_Load);
            this.ResumeLayout(false);
        }
    }
}
