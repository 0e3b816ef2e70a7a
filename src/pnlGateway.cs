/*
 * Builds and maintains one gateway row in the device list: a header strip showing the gateway's
 * address, MAC, label, IP mode toggle, firmware version and motor control buttons, plus a body
 * panel that holds the gateway's motor tiles. The constructor lays out the header controls left to
 * right and routes most clicks to handlers on the parent Home form. updatepnlGateway is then
 * called with fresh gateway data. It shows or hides the row, enables or disables controls for
 * offline gateways, refreshes the texts and syncs each motor tile. GetGatewayPostion computes
 * where a gateway belongs among the other rows under the sort order chosen on the parent form.
 */
using JCS;
using BelbeZo.Devices;
using BelbeZo.Properties;
using BelbeZo.Utils;
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Media;
using System.Timers;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// A Panel for a single gateway. It holds a header and a body, shares its gateway object with
    /// the header through PnlGatewayHeader.pnlGateway, and depends on the parent form for sizes,
    /// fonts, tooltips and click handlers.
    /// </summary>
    public class pnlGateway : Panel
    {
        /// <summary>
        /// Owning form; supplies GATEWAY_HEADER_HEIGHT, the device list width, the bold font
        /// family, the tooltip component and the click handlers wired in the constructor.
        /// </summary>
        public Home parentForm;
        public PnlGatewayHeader pnlGatewayHeader;
        public Panel pnlGatewayBody;
        public Label lblTopBorder;
        public Label lblBottomBorder;
        public Button btnExpand;
        /// <summary>
        /// A read-only, borderless TextBox used as a label, so the address can be selected and
        /// copied but not edited.
        /// </summary>
        public TextBox lblIPAddress;
        public TextBox txtMACAddress;
        public TextBox txtGatewayname;
        public Label lblStatic;
        /// <summary>
        /// Shows the IP configuration mode. Checked means dynamic and unchecked means static, as
        /// set in updatepnlGateway.
        /// </summary>
        public ToggleSwitch btnToggle;
        public Label lblDynamic;
        public Button btnCtrlUp;
        public Button btnCtrlDown;
        public Button btnCtrlClose;
        public Button btnCtrlPercentage;
        public Button btnCtrlStopAllign;
        public Button btnGroups;
        public Label lblFirmwareVersion;
        public Button btnGWSettings;
        public int gateWayIndex;
        public int motorsCount;
        public gateway gateWay;
        public Panel pnlmotortileLabels;
        /// <summary>
        /// Set once the row has been expanded automatically for a gateway that has motors, so the
        /// automatic expand and re-sort happen only once.
        /// </summary>
        public bool isIntiallyOpened;
        /// <summary>
        /// Read when the gateway comes back online, to pick the expanded or collapsed arrow image.
        /// </summary>
        public bool isGateWayOpen = true;
        /// <summary>
        /// The IPv4 address packed into one number so that addresses sort numerically rather than
        /// as text. It is used as the sort key in GetGatewayPostion.
        /// </summary>
        public long gatewayIPInNumber;

        /// <summary>
        /// Taken from the gateway label in the constructor. updatepnlGateway refreshes the name
        /// text box but not this field.
        /// </summary>
        public string gatewayName = "";

        /// <summary>
        /// Becomes true on the first updatepnlGateway call, so that the first-load re-sort of the
        /// gateways runs only once.
        /// </summary>
        public bool isIntiallyNotLoad;

        /// <summary>
        /// Builds the header controls in a fixed left-to-right chain, where each X is the previous
        /// control's X plus its width plus a gap. Each Y centres the control vertically as header
        /// height / 2 minus control height / 2.
        /// </summary>
        public pnlGateway(gateway g, Home parentForm)
        {
            this.gateWay = g;
            this.parentForm = parentForm;
            Dock = DockStyle.Top;
            // Starts at header height, so a new row shows only its header until it is expanded.
            Width = parentForm.pnlDeviceList.Width;
            BackColor = Color.Empty;
            Height = parentForm.GATEWAY_HEADER_HEIGHT;
            // The control name is the IPv4 address, so the row can be identified by its address.
            Name = g.IPv4Address;
            // Folds the octets as n * 256 + octet. Octets 1, 2, 3 and 4 give
            // ((1*256+2)*256+3)*256+4 = 16909060. A long is used because a first octet above 127
            // exceeds the int range. An octet that is not numeric makes Convert.ToInt64 throw
            // FormatException.
            gatewayIPInNumber = g.IPv4Address.Split('.').Aggregate(0L, (n, octet) => n * 256 + Convert.ToInt64(octet));
            gatewayName = g.GatewayLabel;
            pnlGatewayHeader = new PnlGatewayHeader();
            pnlGatewayHeader.Height = parentForm.GATEWAY_HEADER_HEIGHT;
            pnlGatewayHeader.Dock = DockStyle.Top;
            pnlGatewayHeader.BackColor = Color.FromArgb(246, 246, 246);
            pnlGatewayHeader.pnlGateway = this;
            // The header always gets index 0 here; the row's own position is computed separately
            // by GetGatewayPostion.
            pnlGatewayHeader.gateWayIndex = 0;
            lblTopBorder = new Label();
            lblTopBorder.Text = "";
            lblTopBorder.Height = 2;
            lblTopBorder.BackColor = Color.FromArgb(236, 237, 239);
            lblTopBorder.Anchor = AnchorStyles.Right;
            // Docking at the top and bottom stretches the two 2-pixel border labels across the
            // header width once it is laid out, whatever Width was set beforehand.
            lblTopBorder.Dock = DockStyle.Top;
            lblTopBorder.Width = pnlGatewayHeader.Width;
            pnlGatewayHeader.Controls.Add(lblTopBorder);
            lblBottomBorder = new Label();
            lblBottomBorder.Text = "";
            lblBottomBorder.Height = 2;
            lblBottomBorder.BackColor = Color.FromArgb(236, 237, 239);
            lblBottomBorder.Width = pnlGatewayHeader.Width;
            lblBottomBorder.Dock = DockStyle.Bottom;
            pnlGatewayHeader.Controls.Add(lblBottomBorder);
            btnExpand = new Button();
            btnExpand.FlatStyle = FlatStyle.Flat;
            btnExpand.Image = Resources.online_collapse;
            btnExpand.Width = 19;
            btnExpand.Height = 16;
            btnExpand.FlatAppearance.BorderSize = 0;
            btnExpand.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnExpand.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // With the header still at location 0, the expand arrow sits 23 px from the left edge.
            // Its Y value centres the 16 px image vertically.
            btnExpand.Location = new Point(pnlGatewayHeader.Location.X + 23, pnlGatewayHeader.Height / 2 - btnExpand.Height / 2);
            pnlGatewayHeader.Controls.Add(btnExpand);
            btnExpand.Click += new System.EventHandler(parentForm.btnExpandClicked);
            btnExpand.Cursor = System.Windows.Forms.Cursors.Hand;
            // The Tag records whether the arrow shows its online or offline state.
            // updatepnlGateway switches it to "offline" and compares against it to detect a
            // gateway coming back online.
            btnExpand.Tag = "online";
            lblIPAddress = new TextBox();
            lblIPAddress.ReadOnly = true;
            lblIPAddress.BorderStyle = BorderStyle.None;
            lblIPAddress.BackColor = pnlGatewayHeader.BackColor;
            lblIPAddress.TabStop = false;
            lblIPAddress.Text = g.IPv4Address;
            lblIPAddress.AutoSize = false;
            lblIPAddress.Width = 150;
            lblIPAddress.Font = new Font(parentForm.pfcBold.Family(), 13, FontStyle.Bold);
            // X is 23 + 19 + 23 = 65 with the header at location 0. The MAC and name boxes share
            // this X and differ only in Y: the IP is centred, the MAC sits 25 px lower and the
            // name is fixed at 7 px from the top.
            lblIPAddress.Location = new Point(btnExpand.Location.X + btnExpand.Width + 23, pnlGatewayHeader.Height / 2 - lblIPAddress.Height / 2);
            pnlGatewayHeader.Controls.Add(lblIPAddress);
            txtMACAddress = new TextBox();
            txtMACAddress.ReadOnly = true;
            txtMACAddress.BorderStyle = BorderStyle.None;
            txtMACAddress.BackColor = pnlGatewayHeader.BackColor;
            txtMACAddress.TabStop = false;
            txtMACAddress.Text = "MAC: " + g.MACAddress;
            txtMACAddress.AutoSize = false;
            txtMACAddress.Width = 190;
            txtMACAddress.Font = new Font(parentForm.pfcBold.Family(), 13, FontStyle.Bold);
            txtMACAddress.Location = new Point(btnExpand.Location.X + btnExpand.Width + 23, pnlGatewayHeader.Height / 2 - txtMACAddress.Height / 2 + 25);
            pnlGatewayHeader.Controls.Add(txtMACAddress);
            txtGatewayname = new TextBox();
            txtGatewayname.BringToFront();
            txtGatewayname.ReadOnly = true;
            txtGatewayname.BorderStyle = BorderStyle.None;
            txtGatewayname.TabStop = false;
            txtGatewayname.Width = 300;
            txtGatewayname.Text = g.GatewayLabel;
            txtGatewayname.BackColor = Color.FromArgb(246, 246, 246);
            txtGatewayname.Font = new Font(parentForm.pfcBold.Family(), 13, FontStyle.Bold);
            txtGatewayname.Location = new Point(btnExpand.Location.X + btnExpand.Width + 23, 7);
            pnlGatewayHeader.Controls.Add(txtGatewayname);
            // Clicking the gateway name opens the rename popup.
            txtGatewayname.Click += txtGatewayname_Click;
            //
            // lblStatic
            //
            lblStatic = new Label();
            lblStatic.Text = "Static";
            lblStatic.AutoSize = true;
            lblStatic.Font = new Font(parentForm.pfcBold.Family(), 12, FontStyle.Bold);
            lblStatic.ForeColor = Color.FromArgb(137, 150, 164);
            // Placed 65 px to the right of the 150 px wide IP box. The toggle and the "Dynamic"
            // label then follow it in the chain.
            lblStatic.Location = new Point(lblIPAddress.Location.X + lblIPAddress.Width + 65, pnlGatewayHeader.Height / 2 - lblStatic.Height / 2);
            pnlGatewayHeader.Controls.Add(lblStatic);
            //
            // btnToggle
            //
            this.btnToggle = new ToggleSwitch();
            this.btnToggle.Style = ToggleSwitch.ToggleSwitchStyle.BrushedMetal;
            this.btnToggle.Height = 18;
            this.btnToggle.Width = 44;
            this.btnToggle.Location = new Point(lblStatic.Location.X + lblStatic.Width + 14, pnlGatewayHeader.Height / 2 - btnToggle.Height / 2);
            pnlGatewayHeader.Controls.Add(btnToggle);
            btnToggle.Cursor = System.Windows.Forms.Cursors.Hand;
            // 
            // lblDynamic
            // 
            lblDynamic = new System.Windows.Forms.Label();
            lblDynamic.Text = "Dynamic";
            lblDynamic.AutoSize = true;
            lblDynamic.Font = new System.Drawing.Font(parentForm.pfcBold.Family(), 12, System.Drawing.FontStyle.Bold);
            // Dynamic starts dark and Static grey. updatepnlGateway swaps these two colours to
            // show which mode is active.
            lblDynamic.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            lblDynamic.Location = new System.Drawing.Point(btnToggle.Location.X + btnToggle.Width + 14, pnlGatewayHeader.Height / 2 - lblDynamic.Height / 2);
            pnlGatewayHeader.Controls.Add(lblDynamic);

            //
            // btnCtrlUp
            //
            btnCtrlUp = new Button();
            btnCtrlUp.FlatStyle = FlatStyle.Flat;
            btnCtrlUp.Image = Resources.up;
            btnCtrlUp.Width = 29;
            btnCtrlUp.Height = 29;
            btnCtrlUp.FlatAppearance.BorderSize = 0;
            btnCtrlUp.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnCtrlUp.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnCtrlUp.Location = new Point(lblDynamic.Location.X + lblDynamic.Width + 30, pnlGatewayHeader.Height / 2 - btnCtrlUp.Height / 2);
            pnlGatewayHeader.Controls.Add(btnCtrlUp);
            btnCtrlUp.Click += new System.EventHandler(parentForm.moveUpToolStripMenuItem_Click);
            // Each control button swaps to its pressed image on MouseDown and back on MouseUp. The
            // click action itself is handled by the parent form.
            btnCtrlUp.MouseDown += btnCtrlUp_MouseDown;
            btnCtrlUp.MouseUp += btnCtrlUp_MouseUp;
            btnCtrlUp.Cursor = System.Windows.Forms.Cursors.Hand;
            parentForm.toolTip1.SetToolTip(this.btnCtrlUp, "Move Up");
            //
            // btnCtrlDown
            //
            btnCtrlDown = new Button();
            btnCtrlDown.FlatStyle = FlatStyle.Flat;
            btnCtrlDown.Image = Resources.down;
            btnCtrlDown.Width = 29;
            btnCtrlDown.Height = 29;
            btnCtrlDown.FlatAppearance.BorderSize = 0;
            btnCtrlDown.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnCtrlDown.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnCtrlDown.Location = new Point(btnCtrlUp.Location.X + btnCtrlUp.Width + 10, pnlGatewayHeader.Height / 2 - btnCtrlDown.Height / 2);
            pnlGatewayHeader.Controls.Add(btnCtrlDown);
            btnCtrlDown.Click += new System.EventHandler(parentForm.moveDownToolStripMenuItem_Click);
            btnCtrlDown.MouseDown += btnCtrlDown_MouseDown;
            btnCtrlDown.MouseUp += btnCtrlDown_MouseUp;
            btnCtrlDown.Cursor = System.Windows.Forms.Cursors.Hand;
            parentForm.toolTip1.SetToolTip(this.btnCtrlDown, "Move Down");
            //
            // btnCtrlClose
            //
            btnCtrlClose = new Button();
            btnCtrlClose.FlatStyle = FlatStyle.Flat;
            btnCtrlClose.Image = Resources.close;
            btnCtrlClose.Width = 29;
            btnCtrlClose.Height = 29;
            btnCtrlClose.FlatAppearance.BorderSize = 0;
            btnCtrlClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnCtrlClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnCtrlClose.Location = new Point(btnCtrlDown.Location.X + btnCtrlDown.Width + 10, pnlGatewayHeader.Height / 2 - btnCtrlClose.Height / 2);
            pnlGatewayHeader.Controls.Add(btnCtrlClose);
            btnCtrlClose.Click += new System.EventHandler(parentForm.btnCtrlCloseClicked);
            btnCtrlClose.MouseDown += btnCtrlClose_MouseDown;
            btnCtrlClose.MouseUp += btnCtrlClose_MouseUp;
            btnCtrlClose.Cursor = System.Windows.Forms.Cursors.Hand;
            parentForm.toolTip1.SetToolTip(this.btnCtrlClose, "Stop");
            //
            // btnCtrlStopAllign
            //
            btnCtrlStopAllign = new Button();
            btnCtrlStopAllign.FlatStyle = FlatStyle.Flat;
            btnCtrlStopAllign.Image = Resources.stop_align;
            btnCtrlStopAllign.Width = 29;
            btnCtrlStopAllign.Height = 29;
            btnCtrlStopAllign.FlatAppearance.BorderSize = 0;
            btnCtrlStopAllign.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnCtrlStopAllign.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnCtrlStopAllign.Location = new Point(btnCtrlClose.Location.X + btnCtrlClose.Width + 10, pnlGatewayHeader.Height / 2 - btnCtrlStopAllign.Height / 2);
            pnlGatewayHeader.Controls.Add(btnCtrlStopAllign);
            btnCtrlStopAllign.Click += new System.EventHandler(parentForm.stopalignStripMenuItem_Click);
            btnCtrlStopAllign.MouseDown += btnStopAlign_MouseDown;
            btnCtrlStopAllign.MouseUp += btnStopAligne_MouseUp;
            btnCtrlStopAllign.Cursor = System.Windows.Forms.Cursors.Hand;
            // Created hidden, in the slot right after the stop button.
            btnCtrlStopAllign.Visible = false;
            parentForm.toolTip1.SetToolTip(this.btnCtrlStopAllign, "Stop and Align");
            //
            // btnCtrlPercentage
            //
            btnCtrlPercentage = new Button();
            btnCtrlPercentage.FlatStyle = FlatStyle.Flat;
            btnCtrlPercentage.Image = Resources.percentage;
            btnCtrlPercentage.Width = 29;
            btnCtrlPercentage.Height = 29;
            btnCtrlPercentage.FlatAppearance.BorderSize = 0;
            btnCtrlPercentage.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnCtrlPercentage.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // Uses the same X as the stop-and-align button, placing it directly after the stop
            // button. The Groups button and firmware label chain from this button.
            btnCtrlPercentage.Location = new Point(btnCtrlClose.Location.X + btnCtrlClose.Width + 10, pnlGatewayHeader.Height / 2 - btnCtrlPercentage.Height / 2);
            pnlGatewayHeader.Controls.Add(btnCtrlPercentage);
            btnCtrlPercentage.Click += new System.EventHandler(parentForm.goToToolStripMenuItem_Click);
            btnCtrlPercentage.MouseDown += btnCtrlPercentage_MouseDown;
            btnCtrlPercentage.MouseUp += btnCtrlPercentage_MouseUp;
            btnCtrlPercentage.Cursor = System.Windows.Forms.Cursors.Hand;
            parentForm.toolTip1.SetToolTip(this.btnCtrlPercentage, "Go To Position");
            //
            //btnGroups
            //
            btnGroups = new Button();
            btnGroups.FlatStyle = FlatStyle.Flat;
            btnGroups.Text = "Groups";
            btnGroups.BackColor = Color.FromArgb(72, 92, 116);
            btnGroups.ForeColor = Color.White;
            btnGroups.Width = 107;
            btnGroups.Height = 31;
            btnGroups.FlatAppearance.BorderSize = 0;
            btnGroups.FlatAppearance.MouseDownBackColor = Color.Black;
            btnGroups.Font = new Font(parentForm.pfcBold.Family(), 11, FontStyle.Bold);
            btnGroups.Location = new Point(btnCtrlPercentage.Location.X + btnCtrlPercentage.Width + 20, pnlGatewayHeader.Height / 2 - btnGroups.Height / 2);
            pnlGatewayHeader.Controls.Add(btnGroups);
            btnGroups.Click += new System.EventHandler(parentForm.btnGroupsClicked);
            btnGroups.Cursor = System.Windows.Forms.Cursors.Hand;
            //
            //lblFirmwareVersion
            //
            lblFirmwareVersion = new Label();
            lblFirmwareVersion.Text = g.Version;
            lblFirmwareVersion.AutoSize = false;
            lblFirmwareVersion.Font = new Font(parentForm.pfcBold.Family(), 12, FontStyle.Bold);
            lblFirmwareVersion.ForeColor = Color.FromArgb(0, 0, 0);
            // Fixed at 150 px wide and not auto-sized, so long version strings are clipped rather
            // than shifting other controls.
            lblFirmwareVersion.Anchor = AnchorStyles.Left;
            lblFirmwareVersion.Width = 150;
            lblFirmwareVersion.Location = new Point(btnGroups.Location.X + btnGroups.Width + 10, pnlGatewayHeader.Height / 2 - lblFirmwareVersion.Height / 2);
            pnlGatewayHeader.Controls.Add(lblFirmwareVersion);
            //
            //btnGWSettings
            //
            btnGWSettings = new Button();
            btnGWSettings.FlatStyle = FlatStyle.Flat;
            btnGWSettings.Image = Resources.settings;
            btnGWSettings.Width = 26;
            btnGWSettings.Height = 26;
            btnGWSettings.FlatAppearance.BorderSize = 0;
            btnGWSettings.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnGWSettings.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // Anchored right and placed 50 px in from the header's right edge, so it follows that
            // edge when the header is resized.
            btnGWSettings.Anchor = AnchorStyles.Right;
            btnGWSettings.Location = new Point(pnlGatewayHeader.Location.X + pnlGatewayHeader.Width - 50, pnlGatewayHeader.Height / 2 - btnGWSettings.Height / 2 - 1);
            pnlGatewayHeader.Controls.Add(btnGWSettings);
            btnGWSettings.Click += new System.EventHandler(parentForm.btnGWSettingsClicked);
            btnGWSettings.MouseDown += btnGWSettings_MouseDown;
            btnGWSettings.MouseUp += btnGWSettings_MouseUp;
            btnGWSettings.Cursor = System.Windows.Forms.Cursors.Hand;
            parentForm.toolTip1.SetToolTip(this.btnGWSettings, "Gateway Settings");
            //
            // pnlGatewayBody
            //
            pnlGatewayBody = new Panel();
            pnlGatewayBody.AutoSize = false;
            pnlGatewayBody.Width = parentForm.pnlDeviceList.Width;
            // Placed directly below the header and not docked. Motor tiles are added to it later;
            // updatepnlGateway reads them back from its Controls list.
            pnlGatewayBody.Location = new Point(0, parentForm.GATEWAY_HEADER_HEIGHT);
            //
            // Panel
            //
            Controls.Add(pnlGatewayHeader);
            Controls.Add(pnlGatewayBody);
            pnlGatewayHeader.Click += parentForm.pnlHomeClicked;
            pnlGatewayBody.Click += parentForm.pnlHomeClicked;
            // Clicks on empty parts of the header, body or panel all go to the parent's
            // pnlHomeClicked.
            Click += parentForm.pnlHomeClicked;
            this.parentForm.imgProgress.Visible = false;
        }

        /// <summary>
        /// This handler and the ones below swap between the normal and the pressed ("C") images,
        /// giving press feedback on the flat buttons.
        /// </summary>
        private void btnCtrlUp_MouseDown(object sender, EventArgs e)
        {
            btnCtrlUp.Image = Resources.upC;
        }

        private void btnCtrlUp_MouseUp(object sender, EventArgs e)
        {
            btnCtrlUp.Image = Resources.up;
        }

        private void btnCtrlDown_MouseDown(object sender, EventArgs e)
        {
            btnCtrlDown.Image = Resources.downC;
        }

        private void btnCtrlDown_MouseUp(object sender, EventArgs e)
        {
            btnCtrlDown.Image = Resources.down;
        }

        private void btnCtrlClose_MouseDown(object sender, EventArgs e)
        {
            btnCtrlClose.Image = Resources.closeC;
        }

        private void btnCtrlClose_MouseUp(object sender, EventArgs e)
        {
            btnCtrlClose.Image = Resources.close;
        }

        private void btnStopAlign_MouseDown(object sender, EventArgs e)
        {
            btnCtrlStopAllign.Image = Resources.stop_alignC;
        }

        private void btnStopAligne_MouseUp(object sender, EventArgs e)
        {
            btnCtrlStopAllign.Image = Resources.stop_align;
        }

        private void btnCtrlPercentage_MouseDown(object sender, EventArgs e)
        {
            btnCtrlPercentage.Image = Resources.percentageC;
        }

        private void btnCtrlPercentage_MouseUp(object sender, EventArgs e)
        {
            btnCtrlPercentage.Image = Resources.percentage;
        }

        private void btnGWSettings_MouseDown(object sender, EventArgs e)
        {
            btnGWSettings.Image = Resources.settingsC;
        }

        private void btnGWSettings_MouseUp(object sender, EventArgs e)
        {
            btnGWSettings.Image = Resources.settings;
        }

        /// <summary>
        /// Finds the gateway through the sender's parent header rather than this panel's field, so
        /// it works for any name box placed inside a PnlGatewayHeader. The popup is given the
        /// current label, is sized and placed to cover the parent form exactly, and is shown
        /// modally, so this call blocks until it closes.
        /// </summary>
        public void txtGatewayname_Click(object sender, EventArgs e)
        {
            var txtGatewayname = sender as TextBox;
            PnlGatewayHeader pnl = txtGatewayname.Parent as PnlGatewayHeader;
            gateway gw = pnl.pnlGateway.gateWay;
            MotorNamePopup p = new MotorNamePopup(gw, gw.GatewayLabel);
            p.Width = parentForm.Width;
            p.Height = parentForm.Height;
            p.StartPosition = FormStartPosition.Manual;
            p.Top = parentForm.Top;
            p.Left = parentForm.Left;
            p.homeClass = this.parentForm;
            p.pnlGateway = pnl.pnlGateway;
            p.ShowDialog();
        }

        /// <summary>
        /// Returns the zero-based slot for the gateway with currentIP or currentName among the
        /// pnlGateway rows in gatewayListPanel, in the order selected on btnGatewaySort. Only exact
        /// pnlGateway types are counted.
        /// </summary>
        public int GetGatewayPostion(Home frm, Panel gatewayListPanel, long currentIP, string currentName = "", bool isinitialRender = false)
        {
            // 1 = IP order, 2 = name order, 3 = motor order. "Sort By", "Motors" and any other
            // caption all fall back to 3.
            int sortIndex = 3;
            if (frm.btnGatewaySort.lblText.Text == "Sort By")
            {
                sortIndex = 3;
            }
            else if (frm.btnGatewaySort.lblText.Text == "IP Address")
            {
                sortIndex = 1;
            }
            else if (frm.btnGatewaySort.lblText.Text == "Gateway Name")
            {
                sortIndex = 2;
            }
            else if (frm.btnGatewaySort.lblText.Text == "Motors")
            {
                sortIndex = 3;
            }
            int positionIndex = 0;
            ArrayList arrKeysWithMotors = new ArrayList();
            ArrayList arrKeys = new ArrayList();
            bool isCurrentWithMotors = false;
            foreach (Control x in gatewayListPanel.Controls)
            {
                if (x.GetType() == typeof(pnlGateway))
                {
                    pnlGateway pnlGatewaytile = ((pnlGateway)x);
                    if (sortIndex == 1)
                    {
                        arrKeys.Add(pnlGatewaytile.gatewayIPInNumber);
                    }
                    else if (sortIndex == 2)
                    {
                        // In name order the keys are labels and are compared against currentName.
                        // With duplicate names, IndexOf returns the first match.
                        arrKeys.Add(pnlGatewaytile.gateWay.GatewayLabel.ToString());
                    }
                    else
                    {
                        // In the motor order, gateways with at least one motor go to
                        // arrKeysWithMotors and gateways without motors go to arrKeys.
                        if (pnlGatewaytile.gateWay.CoapMotors.Count > 0)
                        {
                            arrKeysWithMotors.Add(pnlGatewaytile.gatewayIPInNumber);
                            if (currentIP == pnlGatewaytile.gatewayIPInNumber)
                            {
                                isCurrentWithMotors = true;
                            }
                        }
                        else
                        {
                            arrKeys.Add(pnlGatewaytile.gatewayIPInNumber);
                        }
                    }
                }
            }
            if (sortIndex == 1 || sortIndex == 2)
            {
                arrKeys.Sort();
            }
            else
            {
                // Both lists hold packed IP numbers, so within each group the rows are ordered by
                // address.
                arrKeys.Sort();
                arrKeysWithMotors.Sort();
            }

            if (sortIndex == 1)
            {
                // If the current key is not among the collected rows, IndexOf gives -1.
                positionIndex = arrKeys.IndexOf(currentIP);
            }
            else if (sortIndex == 2)
            {
                positionIndex = arrKeys.IndexOf(currentName);
            }
            else
            {
                if (isCurrentWithMotors)
                {
                    // Gateways with motors come after all motorless ones. For example, with 2
                    // motorless gateways and the current one at sorted index 1 of those with
                    // motors, the result is 1 + 2 = 3.
                    positionIndex = arrKeysWithMotors.IndexOf(currentIP) + arrKeys.Count;
                }
                else
                {
                    // A motorless gateway keeps its plain index among the motorless rows, except
                    // on the initial render. There it is offset by the count of gateways with
                    // motors: index 0 with 3 such gateways gives 3.
                    if (isinitialRender)
                    {
                        positionIndex = arrKeys.IndexOf(currentIP) + arrKeysWithMotors.Count;
                    }
                    else
                    {
                        positionIndex = arrKeys.IndexOf(currentIP);
                    }
                }
            }
            return positionIndex;
        }

        /// <summary>
        /// Refreshes this row from gateway data. It runs in this order: visibility, forced IP-mode
        /// reset, offline/online state, texts, one-time expand and sorts, motor tile sync, and the
        /// group popup refresh. The offline branch returns early and skips everything after it.
        /// </summary>
        public void updatepnlGateway(gateway g, Home parentForm)
        {
            // isHideGateway 1 collapses the row to zero height; once the gateway is back after
            // its power recycle it becomes 2, which restores the header height once and is then
            // cleared to 0 so the next call leaves the height alone.
            if (g.isHideGateway == 1 && g.isPowerRecycled)
            {
                g.isPowerRecycled = false;
                g.isHideGateway = 2;
            }
            // Checked after the block above, so a recycled gateway moves from 1 to 2 and has its
            // height restored in this same call.
            if (g.isHideGateway == 1)
            {
                this.Height = 0;
            }
            else if (g.isHideGateway == 2)
            {
                this.Height = this.parentForm.GATEWAY_HEADER_HEIGHT;
                g.isHideGateway = 0;
            }
            if (g.isForceResetIpConfigBtn)
            {
                // The parent's CheckedChanged handler is detached while Checked is set in code, so
                // this sync does not run it. It is reattached afterwards.
                btnToggle.CheckedChanged -= this.parentForm.btnStaticnToggl_CheckedChanged;  //unbind
                if (g.isStaticIpConfigurtion == true)
                {

                    // Name is set to "Initial" only when the assignment below will actually flip
                    // the toggle.
                    if (this.btnToggle.Checked == true)
                    {
                        this.btnToggle.Name = "Initial";
                    }
                    // A static configuration shows as unchecked with "Static" dark. The else
                    // branch shows dynamic as checked with "Dynamic" dark.
                    this.btnToggle.Checked = false; // turn toggle button off
                    this.lblStatic.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                    this.lblDynamic.ForeColor = System.Drawing.Color.FromArgb(137, 150, 164);
                }
                else
                {
                    if (this.btnToggle.Checked == false)
                    {
                        this.btnToggle.Name = "Initial";
                    }
                    this.btnToggle.Checked = true; // turn toggle button on
                    this.lblStatic.ForeColor = System.Drawing.Color.FromArgb(137, 150, 164);
                    this.lblDynamic.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                }
                btnToggle.CheckedChanged += this.parentForm.btnStaticnToggl_CheckedChanged;  //rebind
                // Both flags are cleared, so the forced reset happens once per request.
                g.isForceResetIpConfigBtn = false;
                g.isNeedTogetIpCOnfiguration = false;
            }
            if (g.endpointStatus == GatewayStatus.Offline)
            {
                // A row taller than its header is showing its body. Clicking the arrow through the
                // parent's handler runs before the arrow is marked offline.
                if (this.Height > this.parentForm.GATEWAY_HEADER_HEIGHT)
                {
                    this.btnExpand.PerformClick();
                }
                btnExpand.Image = Resources.offlline_collapse;
                btnExpand.Tag = "offline";
                btnExpand.Cursor = System.Windows.Forms.Cursors.Default;
                // Every header control is disabled while offline. The return below leaves the
                // texts and motor tiles as they were until the gateway is back.
                lblBottomBorder.Enabled = false;
                lblIPAddress.Enabled = false;
                txtGatewayname.Enabled = false;
                txtMACAddress.Enabled = false;
                lblStatic.Enabled = false;
                btnToggle.Enabled = false;
                lblDynamic.Enabled = false;
                btnCtrlUp.Enabled = false;
                btnCtrlDown.Enabled = false;
                btnCtrlClose.Enabled = false;
                btnCtrlPercentage.Enabled = false;
                btnGroups.Enabled = false;
                lblFirmwareVersion.Enabled = false;
                btnGWSettings.Enabled = false;
                return;
            }
            else
            {
                // The "offline" tag means this is the first update since the gateway went offline.
                // The arrow image is restored from isGateWayOpen, and the row is clicked open
                // again if this panel's gateway has motors.
                if (this.btnExpand.Tag.ToString() == "offline")
                {
                    if (isGateWayOpen)
                    {
                        btnExpand.Image = Resources.online_expand; ;
                    }
                    else
                    {
                        btnExpand.Image = Resources.online_collapse;
                    }
                    btnExpand.Tag = "online";
                    if (gateWay.CoapMotors.Count > 0)
                    {
                        btnExpand.PerformClick();
                    }
                }
                lblBottomBorder.Enabled = true;
                lblIPAddress.Enabled = true;
                txtGatewayname.Enabled = true;
                txtMACAddress.Enabled = true;
                lblStatic.Enabled = true;
                btnToggle.Enabled = true;
                lblDynamic.Enabled = true;
                btnCtrlUp.Enabled = true;
                btnCtrlDown.Enabled = true;
                btnCtrlClose.Enabled = true;
                btnCtrlPercentage.Enabled = true;
                btnGroups.Enabled = true;
                lblFirmwareVersion.Enabled = true;
                btnGWSettings.Enabled = true;
            }
            lblIPAddress.Text = g.IPv4Address;
            lblFirmwareVersion.Text = g.Version;
            txtMACAddress.Text = "MAC: " + g.MACAddress;
            txtGatewayname.Text = g.GatewayLabel;
            // Reads the motor count from this panel's own gateway field. The first time motors
            // appear, the row is expanded and the parent re-sorts the gateways.
            if (!isIntiallyOpened && gateWay.CoapMotors.Count > 0)
            {
                this.btnExpand.PerformClick();
                isIntiallyOpened = true;
                this.parentForm.SortGateways();
            }
            if (!isIntiallyNotLoad)
            {
                isIntiallyNotLoad = true;
                this.parentForm.SortGateways();
            }
            // Starts at index 1, so the first control in the body is skipped. Every later control
            // is treated as a PnlMotor tile.
            for (int j = 1; j < pnlGatewayBody.Controls.Count; j++)
            {
                PnlMotor pnlMotorTile = pnlGatewayBody.Controls[j] as PnlMotor;
                BelbeZo.Devices.CoapMotor curCoapMotor = null;
                // Finds the motor with the tile's node address. There is no break, so if addresses
                // repeat, the last match wins.
                for (int k = 0; k < g.CoapMotors.Count; k++)
                {
                    Devices.CoapMotor tempCoapMotor = g.CoapMotors[k];
                    if (pnlMotorTile.motor.NodeAddress == tempCoapMotor.NodeAddress)
                    {
                        curCoapMotor = tempCoapMotor;
                    }
                }
                if (curCoapMotor != null)
                {

                    string priorityText = pnlMotorTile.btnMotorPriority.Text;
                    // Group key 0 holds the motor's priority value; without that key the tile's
                    // current text is kept as the comparison value.
                    if (curCoapMotor.Groups.ContainsKey(0))
                    {
                        priorityText = curCoapMotor.Groups[0].ToString();
                    }
                    // Updates only when the button is empty or shows a different priority. For
                    // example, a button showing "3" with group 0 = 5 becomes "5" and is given this
                    // motor. An empty button with no key 0 shows "-".
                    if (curCoapMotor.Groups != null && (pnlMotorTile.btnMotorPriority.Text == "" || priorityText != pnlMotorTile.btnMotorPriority.Text))
                    {
                        if (curCoapMotor.Groups.ContainsKey(0))
                        {
                            pnlMotorTile.btnMotorPriority.Text = curCoapMotor.Groups[0].ToString();
                        }
                        else
                        {
                            if (pnlMotorTile.btnMotorPriority.Text == "")
                            {
                                pnlMotorTile.btnMotorPriority.Text = "-";
                            }
                        }
                        pnlMotorTile.btnMotorPriority.motor = curCoapMotor;
                    }
                    else
                    {
                        if (pnlMotorTile.btnMotorPriority.Text == "")
                        {
                            pnlMotorTile.btnMotorPriority.Text = "-";
                        }
                    }
                    // The address and name labels are rewritten on every update, whatever happened
                    // to the priority.
                    pnlMotorTile.lblMotor1ID.Text = curCoapMotor.NodeAddress;
                    pnlMotorTile.btnMotorNameUpdate.Text = curCoapMotor.name;
                }
            }
            // The group popup is refreshed only when it is showing this gateway's groups.
            if (this.parentForm != null && this.parentForm.grpPopup != null && this == parentForm.grpPopup.pnlgateway)
            {
                this.parentForm.grpPopup.updateGroups();
            }
            // Lets pending window messages, such as repaints queued by the changes above, run
            // before returning.
            Application.DoEvents();
        }

    }
}
