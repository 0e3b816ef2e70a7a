/*
 * Builds the main form's gateway action popup and its settings page. A gear click on a gateway
 * header calls settingsPopup, which creates or toggles a floating panel and records that gateway
 * in shadowPanel.currentGateway. Each popup button's handler then reads that field to act on one
 * gateway. The settings page moves values between its controls and Settings.Default, sends log and
 * LLDP commands, and resets gateways. Local IP discovery lists connected IPv4 interfaces; when the
 * saved address is not among them, a background task polls a chooser until a row is picked and
 * passes that address to setLocalIp, which also derives the default device address.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;
using System.Linq;
using BelbeZo.Devices;
using System.Net.NetworkInformation;
using BelbeZo.Utils;
using BelbeZo.Properties;
using System.Threading.Tasks;
using JCS;

namespace BelbeZo
{
    public partial class Home : Form
    {
        // Exposure the settings panel from a button instead...
        private void settingsPopup(Button btnGWSettings, PnlGatewayHeader headerpanel)
        {
            // Converts the gear button's location into form client coordinates, so the popup can
            // be placed on the form however deeply the button is nested. targetPoint.Y also serves
            // as the key that tells one gateway row from another.
            Point parentPoint = btnGWSettings.Parent.PointToScreen(btnGWSettings.Location); // get absolute position of the panel's upper left corner
            Point targetPoint = btnGWSettings.FindForm().PointToClient(parentPoint); // get parent form relative to this absolute position

            // Toggle rules when a panel already exists. A visible panel is hidden and dropped, and
            // a click at the same Y returns there, so a second click on the same gear closes the
            // popup. A hidden panel is shown again; at the same Y it is only rebound to this
            // header's gateway. At a different Y the code falls through and builds a new panel for
            // the new row.
            if (this.shadowPanel != null)
            {
                if (shadowPanel.Visible == true)
                {
                    shadowPanel.Visible = false;
                    shadowPanel = null;
                }
                else
                {
                    shadowPanel.Visible = true;
                    if (this.SettingsPopupYPostion == targetPoint.Y)
                    {
                        shadowPanel.currentGateway = headerpanel.pnlGateway;
                        return;
                    }
                }
                if (this.SettingsPopupYPostion == targetPoint.Y)
                    return;
            }
            // Remembers the row this panel belongs to, for the same-row test above on the next
            // click.
            this.SettingsPopupYPostion = targetPoint.Y;
            shadowPanel = new AdvancedPanel();

            // A size of 280 by 257 leaves room for five 30-pixel buttons, placed 41 pixels apart
            // from y 32 down to y 196, plus margins.
            shadowPanel.Width = 280;
            shadowPanel.Height = 257;
            shadowPanel.StartColor = Color.White;
            shadowPanel.EndColor = Color.White;
            shadowPanel.FlatBorderColor = Color.White;
            shadowPanel.EdgeWidth = 0;
            shadowPanel.ShadowColor = Color.FromArgb(90, Color.Black);
            shadowPanel.ShadowStyle = AdvancedPanel.ShadowMode.Surrounded;
            shadowPanel.ShadowShift = 7;
            shadowPanel.RectRadius = 1;
            shadowPanel.Style = AdvancedPanel.BevelStyle.Flat;
            // Every button handler below reads currentGateway rather than its sender, so this
            // assignment decides which gateway they act on.
            shadowPanel.currentGateway = headerpanel.pnlGateway;

            // Rows in the upper part of the form get the popup below the gear; lower rows get it
            // above, so it does not run off the bottom. Example: a gear at (600, 200) gives (340,
            // 230). A gear at (600, 500) gives (340, 238), which is 262 pixels up, just over the
            // panel's 257 height. In both cases the panel starts 260 pixels left of the gear, so
            // its right end sits near the gear.
            if (targetPoint.Y < 375)
            {
                shadowPanel.Location = new Point(targetPoint.X - 260, targetPoint.Y + 30);
            }
            else
            {
                shadowPanel.Location = new Point(targetPoint.X - 260, targetPoint.Y - 262);
            }

            // The five buttons are built the same way and differ only in name, text, Y position
            // and Click handler. Remove, Restart, Wink, Control Grouped Motors and Upgrade
            // Firmware go to the remove, reset, wink, grouped motor and firmware handlers below.
            Button btnRemove = new Button();
            btnRemove.Name = "btnRemove";
            btnRemove.Width = 230;
            btnRemove.Height = 30;
            btnRemove.Location = new Point(27, 32);
            btnRemove.Text = "Remove";
            btnRemove.ForeColor = Color.Black;
            btnRemove.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            btnRemove.TextAlign = ContentAlignment.TopLeft;
            btnRemove.BackColor = Color.White;
            btnRemove.TabStop = false;
            btnRemove.FlatStyle = FlatStyle.Flat;
            btnRemove.FlatAppearance.BorderSize = 0;
            shadowPanel.Controls.Add(btnRemove);
            btnRemove.Click += new System.EventHandler(removeToolStripMenuItem_Click);

            Button btnReset = new Button();
            btnReset.Name = "btnReset";
            btnReset.Width = 230;
            btnReset.Height = 30;
            btnReset.Location = new Point(27, 73);
            btnReset.Text = "Restart";
            btnReset.ForeColor = Color.Black;
            btnReset.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            btnReset.TextAlign = ContentAlignment.TopLeft;
            btnReset.BackColor = Color.White;
            btnReset.TabStop = false;
            btnReset.FlatStyle = FlatStyle.Flat;
            btnReset.FlatAppearance.BorderSize = 0;
            shadowPanel.Controls.Add(btnReset);
            btnReset.Click += new System.EventHandler(gwResettoolStripMenuItem_Click);

            Button btnWink = new Button();
            btnWink.Name = "btnWink";
            btnWink.Width = 230;
            btnWink.Height = 30;
            btnWink.Location = new Point(27, 114);
            btnWink.Text = "Wink";
            btnWink.ForeColor = Color.Black;
            btnWink.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            btnWink.TextAlign = ContentAlignment.TopLeft;
            btnWink.BackColor = Color.White;
            btnWink.TabStop = false;
            btnWink.FlatStyle = FlatStyle.Flat;
            btnWink.FlatAppearance.BorderSize = 0;
            shadowPanel.Controls.Add(btnWink);
            btnWink.Click += new System.EventHandler(winkToolStripMenuItem_Click);

            Button btnControl = new Button();
            btnControl.Name = "btnControl";
            btnControl.Width = 230;
            btnControl.Height = 30;
            btnControl.Location = new Point(27, 155);
            btnControl.Text = "Control Grouped Motors";
            btnControl.ForeColor = Color.Black;
            btnControl.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            btnControl.TextAlign = ContentAlignment.TopLeft;
            btnControl.BackColor = Color.White;
            btnControl.TabStop = false;
            btnControl.FlatStyle = FlatStyle.Flat;
            btnControl.FlatAppearance.BorderSize = 0;
            shadowPanel.Controls.Add(btnControl);
            btnControl.Click += new System.EventHandler(controlGroupedMotorsToolStripMenuItem_Click);

            Button btnUpgradeFirmware = new Button();

            btnUpgradeFirmware.Name = "btnUpgradeFirmware";
            btnUpgradeFirmware.Width = 230;
            btnUpgradeFirmware.Height = 30;
            btnUpgradeFirmware.Location = new Point(27, 196);
            btnUpgradeFirmware.Text = "Upgrade Firmware";
            btnUpgradeFirmware.ForeColor = Color.Black;
            btnUpgradeFirmware.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
            btnUpgradeFirmware.TextAlign = ContentAlignment.TopLeft;
            btnUpgradeFirmware.BackColor = Color.White;
            btnUpgradeFirmware.TabStop = false;
            btnUpgradeFirmware.FlatStyle = FlatStyle.Flat;
            btnUpgradeFirmware.FlatAppearance.BorderSize = 0;
            shadowPanel.Controls.Add(btnUpgradeFirmware);
            btnUpgradeFirmware.Click += new System.EventHandler(upgradeFirmwareToolStripMenuItem_Click);


            // Adding the panel to the form itself, not to the gateway list, lets it overlap other
            // rows. BringToFront keeps it above controls added earlier.
            Controls.Add(shadowPanel);
            shadowPanel.BringToFront();
        }
        /// <summary>
        /// Even will be run when a menu item is clicked..
        /// </summary>
        private void btnSettingsMenuClicked(object sender, EventArgs e)
        {
            // Assumes the sender is a Button sitting directly in a PnlGatewayHeader. For any other
            // parent, headerpanel stays null and reading gateWayIndex in the message below throws
            // a NullReferenceException.
            Button buttonClicked = sender as Button;
            PnlGatewayHeader headerpanel = null;
            if (buttonClicked.Parent is PnlGatewayHeader)
            {
                headerpanel = buttonClicked.Parent as PnlGatewayHeader;
            }
            MessageBox.Show("btnSettingsMenuClicked for GATEWAY " + headerpanel.gateWayIndex + " " + buttonClicked.Name);

            // The shared settings menu is hidden before the clicked button's name picks a branch.
            pnlSettingsmenu.Hide();
            if (buttonClicked.Name == "btnOnOff")
            {

            }
            else if (buttonClicked.Name == "btnUnicastIp")
            {

            }
            else if (buttonClicked.Name == "btnRemove")
            {

            }
            else if (buttonClicked.Name == "btnReset")
            {

            }
            else if (buttonClicked.Name == "btnPing")
            {

            }
            else if (buttonClicked.Name == "btnWink")
            {

            }
            else if (buttonClicked.Name == "btnControl")
            {

            }
            else
            {

            }
        }

        #region Handle Gateway Setting when user wants to change setting
        /// <summary>
        /// Precondition for this and the other popup handlers: shadowPanel exists and settingsPopup
        /// has set its currentGateway. If the popup was never built, shadowPanel is null and this
        /// line throws. The one gateway is wrapped in a list, so the loop toggles it once and the
        /// popup is then closed.
        /// </summary>
        private void OnOfftoolStripMenuItem_Click(object sender, EventArgs e)
        {

            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            selectedGateways.Add(sender_pnlgateway.gateWay);
            foreach (var gateway in selectedGateways)
            {
                gateway.Toggle();

            }
            closeGatewaySettingsPopup();
        }

        /// <summary>
        /// Opens the address dialog for the popup's gateway with the path prefix fw/server/address/
        /// and the gateway's current IPv4 address. The popup is closed first so it does not stay
        /// over the dialog. If the panel holds no gateway, nothing happens.
        /// </summary>
        private void setTranscendToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;
            List<gateway> selectedGateways = new List<gateway>();
            var fwset = "fw/server/address/";
            var selected = sender_pnlgateway.gateWay;
            if (selected != null)
            {
                closeGatewaySettingsPopup();
                selectedGateways.Add(selected);
                IPConfigView ipConfigView = new IPConfigView(selectedGateways, fwset, selected.IPv4Address, false);
                // The dialog gets the main form's size and position so it covers it exactly;
                // ShowDialog blocks this handler until the dialog closes.
                ipConfigView.Width = this.Width;
                ipConfigView.Height = this.Height;
                ipConfigView.StartPosition = FormStartPosition.Manual;
                ipConfigView.Top = this.Top;
                ipConfigView.Left = this.Left;
                ipConfigView.ShowDialog();
            }
        }

        /// <summary>
        /// Redraws every gateway panel in the device list whose gateway has the same IPv4 address
        /// as the one passed in. Matching is by address, so a different gateway object for the same
        /// device still finds its panel.
        /// </summary>
        public void refreshMotorGroupPriority(gateway gateway)
        {
            // MessageProcessor calls this from its timer thread; the panels are redrawn on the
            // window's thread, where the list refresh and the gear popup change them too.
            if (pnlDeviceList.InvokeRequired)
            {
                // Hands a call of this same method to the helper along with the list control. It
                // then returns, so the loop never runs on a thread where InvokeRequired was true.
                ThreadSafeFormControlHelper.ControlInvoke(pnlDeviceList, new Action(() => refreshMotorGroupPriority(gateway)));
                return;
            }
            // Only pnlGateway controls are compared; other controls in the list are skipped by the
            // type test.
            foreach (var control in pnlDeviceList.Controls)
            {
                if (control is pnlGateway)
                {
                    pnlGateway pnl = (pnlGateway)control;
                    if (pnl.gateWay.IPv4Address == gateway.IPv4Address)
                    {
                        pnl.updatepnlGateway(gateway, this);
                    }
                }
            }
        }

        /// <summary>
        /// Hiding sets a flag on the gateway instead of removing anything: isHideGateway is set to
        /// 1 and the panel is redrawn from its own gateway, leaving both in place. Taking the panel
        /// out of the list is done by updateRemovedeGateEayFromList below.
        /// </summary>
        public void removeGateEayFromList(gateway gateway, pnlGateway pnlGateway)
        {
            gateway.isHideGateway = 1;
            pnlGateway.updatepnlGateway(pnlGateway.gateWay, this);
        }


        /// <summary>
        /// Removes the panel from the device list first, so updateGatewaysTabView receives the list
        /// as it is after the removal.
        /// </summary>
        public void updateRemovedeGateEayFromList(gateway gateway, pnlGateway pnlGateway)
        {

            Utilities.RemoveItemFromListView(pnlDeviceList, pnlGateway);
            updateGatewaysTabView(pnlDeviceList);
        }

        /// <summary>
        /// Removal happens in two places: the gateway is removed from GwManager and its panel from
        /// the device list. Only then is the tab view updated, so it works from the shortened list.
        /// The list holds only the popup's gateway, so the loop runs once.
        /// </summary>
        private void removeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            selectedGateways.Add(sender_pnlgateway.gateWay);
            foreach (var gateway in selectedGateways)
            {
                GwManager.removeGateway(gateway);
                Utilities.RemoveItemFromListView(pnlDeviceList, sender_pnlgateway);
            }
            updateGatewaysTabView(pnlDeviceList);

            closeGatewaySettingsPopup();
        }

        /// <summary>
        /// Restarts only the popup's gateway through Reset, then closes the popup.
        /// </summary>
        private void gwResettoolStripMenuItem_Click(object sender, EventArgs e)
        {

            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            var selected = sender_pnlgateway.gateWay;
            selectedGateways.Add(selected);

            selected.Reset();
            closeGatewaySettingsPopup();


        }

        /// <summary>
        /// Pings the popup's gateway; the popup is closed once Ping returns.
        /// </summary>
        private void pingToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            var selected = sender_pnlgateway.gateWay;
            selectedGateways.Add(selected);

            selected.Ping();



            closeGatewaySettingsPopup();

        }

        /// <summary>
        /// A gateway with a null or empty CoapMotors collection never enters the list, so the loop
        /// does nothing and only the popup closes. Otherwise WinkAllMotors runs once for it.
        /// </summary>
        private void winkToolStripMenuItem_Click(object sender, EventArgs e)
        {

            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            var selected = sender_pnlgateway.gateWay;
            if (selected.CoapMotors != null && selected.CoapMotors.Any())
            {
                selectedGateways.Add(selected);
            }

            foreach (var gateway in selectedGateways)
            {
                gateway.WinkAllMotors();

            }
            closeGatewaySettingsPopup();

        }
        /// <summary>
        /// Opens the grouped motor window for a given gateway panel and address, sized and placed
        /// over this form. isFromControlledGroups, parentHome and gwmanager are all set before
        /// ShowDialog(this), which makes this form the owner and blocks until the window closes.
        /// </summary>
        public void ShowControlGroupedMotorsWindow(pnlGateway pnlGateway, string IPv4Address)
        {
            grpPopup = new frmGroupsPopup(pnlGateway, IPv4Address);
            grpPopup.isFromControlledGroups = true;
            grpPopup.parentHome = this;
            grpPopup.Width = this.Width;
            grpPopup.Height = this.Height;
            grpPopup.StartPosition = FormStartPosition.Manual;
            grpPopup.Top = this.Top;
            grpPopup.Left = this.Left;
            grpPopup.gwmanager = this.GwManager; // Needed for Force reset func to call all exisitng actions.
            grpPopup.ShowDialog(this);

        }

        /// <summary>
        /// Opens the same window as ShowControlGroupedMotorsWindow, but from the popup and only
        /// when the gateway has at least one CoapMotor; without motors the click just closes the
        /// popup. closeGatewaySettingsPopup runs before the dialog so the popup is not left over
        /// it, and runs again at the end on both paths.
        /// </summary>
        private void controlGroupedMotorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;

            List<gateway> selectedGateways = new List<gateway>();
            var selected = sender_pnlgateway.gateWay;
            if (selected.CoapMotors != null && selected.CoapMotors.Any())
            {
                closeGatewaySettingsPopup();
                grpPopup = new frmGroupsPopup(sender_pnlgateway, selected.IPv4Address);

                grpPopup.isFromControlledGroups = true;
                grpPopup.parentHome = this;

                grpPopup.Width = this.Width;
                grpPopup.Height = this.Height;
                grpPopup.StartPosition = FormStartPosition.Manual;
                grpPopup.Top = this.Top;
                grpPopup.Left = this.Left;
                grpPopup.gwmanager = this.GwManager; // Needed for Force reset func to call all exisitng actions.
                grpPopup.ShowDialog(this);
            }
            closeGatewaySettingsPopup();
        }

        public void refreshgatewayInfo(gateway gateWay, pnlGateway pnlGateway)
        {
            // We just pass the same gateway as we modifed its pointer in place.
            pnlGateway.updatepnlGateway(pnlGateway.gateWay, this);
        }
        /// <summary>
        /// A motor change redraws the whole gateway panel the motor belongs to, found through the
        /// motor panel's pnlGateway reference. If that reference is not a pnlGateway, the as-cast
        /// gives null and the next line throws.
        /// </summary>
        public void refreshmotorInfo(CoapMotor motor, PnlMotor pnlmotor)
        {
            pnlGateway currentgateway = pnlmotor.pnlGateway as pnlGateway;
            currentgateway.updatepnlGateway(currentgateway.gateWay, this);
        }



        /// <summary>
        /// Closes the popup, then opens the firmware window for the gateway's IPv4 address, which
        /// blocks until it is closed. Afterwards the gateway panel is redrawn from the same gateway
        /// object, so any state the upgrade changed on it shows up, and the popup close is
        /// repeated.
        /// </summary>
        private void upgradeFirmwareToolStripMenuItem_Click(object sender, EventArgs e)
        {
            pnlGateway sender_pnlgateway = shadowPanel.currentGateway;
            var selected = sender_pnlgateway.gateWay;



            closeGatewaySettingsPopup();
            upgradeFirmwareView = new UpgradeFirmware(this, selected.IPv4Address);

            upgradeFirmwareView.Width = this.Width;
            upgradeFirmwareView.Height = this.Height;
            upgradeFirmwareView.StartPosition = FormStartPosition.Manual;
            upgradeFirmwareView.Top = this.Top;
            upgradeFirmwareView.Left = this.Left;
            upgradeFirmwareView.ShowDialog();
            sender_pnlgateway.updatepnlGateway(selected, this);
            closeGatewaySettingsPopup();
        }
        #endregion

        /// <summary>
        /// Paint handler that draws a three-pixel shadow under each child Panel of the painted
        /// panel, one horizontal line per pixel row. Example: a child at (10, 20) sized 100 by 50
        /// gets lines from x 10 to x 109 at y 70, 71 and 72. All three entries of colors are black,
        /// so the rows look the same; changing an entry changes that row of the shadow.
        /// </summary>
        private void settingsPaneldropShadow(object sender, PaintEventArgs e)
        {
            var panel = (Panel)sender;

            Color[] colors = { Color.Black, Color.Black, Color.Black };

            // One pen is reused for every line and disposed by the using block; only its Color
            // changes between rows.
            using (var p = new Pen(colors[0]))
            {
                foreach (var ctrl in panel.Controls.OfType<Panel>())
                {
                    var bottomLeft = ctrl.Location;
                    bottomLeft.Y += ctrl.Height;
                    for (int i = 0; i < 3; ++i)
                    {
                        p.Color = colors[i];
                        e.Graphics.DrawLine(p, bottomLeft.X, bottomLeft.Y,
                                               bottomLeft.X + ctrl.Width - 1, bottomLeft.Y);
                        ++bottomLeft.Y;
                    }
                }
            }
        }

        /// <summary>
        /// Draws a 5-pixel light gray border around the settings panel. The rectangle is shrunk by
        /// one because DrawRectangle covers Width + 1 by Height + 1 pixels. A 200 by 100 panel is
        /// therefore outlined as 199 by 99 and stays inside the client area. The pen is disposed
        /// right after drawing.
        /// </summary>
        private void pnlSettings_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = this.pnlSettings.ClientRectangle;
            rect.Width -= 1;
            rect.Height -= 1;
            Pen pn = new Pen(Color.FromArgb(236, 237, 239), 5);
            e.Graphics.DrawRectangle(pn, rect);
            pn.Dispose();

        }

        /// <summary>
        /// Draws the same border as pnlSettings_Paint, for the second settings panel.
        /// </summary>
        private void pnlSettings2_Paint(object sender, PaintEventArgs e)
        {
            Rectangle rect = this.pnlSettings2.ClientRectangle;
            rect.Width -= 1;
            rect.Height -= 1;
            Pen pn = new Pen(Color.FromArgb(236, 237, 239), 5);
            e.Graphics.DrawRectangle(pn, rect);
            pn.Dispose();

        }

        /// <summary>
        /// The enable and disable labels mirror the switch: the active side turns black and the
        /// other takes the muted gray 137, 150, 164. loadSettings sets the same colors when it
        /// restores the switch.
        /// </summary>
        private void btnEnableDisable_60_CheckedChanged(object sender, EventArgs e)
        {
            if (btnEnableDisable_60.Checked == true)
            {
                this.lblEnable_60.ForeColor = Color.Black;
                this.lblDisable_60.ForeColor = Color.FromArgb(137, 150, 164);

            }
            else
            {
                this.lblEnable_60.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable_60.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Same label coloring, for the multicast discovery switch.
        /// </summary>
        private void btnEnableDisable__MulticastCheckedChanged(object sender, EventArgs e)
        {
            if (btnEnableDisable__Multicast.Checked == true)
            {
                this.lblEnable__Multicast.ForeColor = Color.Black;
                this.lblDisable__Multicast.ForeColor = Color.FromArgb(137, 150, 164);

            }
            else
            {
                this.lblEnable__Multicast.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable__Multicast.ForeColor = Color.Black;
            }
        }
        /// <summary>
        /// Same label coloring, for the debug console switch. The console itself is shown or hidden
        /// only when saveSettings runs.
        /// </summary>
        private void btnEnableDisable_DebugWindowCheckedChanged(object sender, EventArgs e)
        {
            if (btnEnableDisable_DebugWindow.Checked == true)
            {
                this.lblEnable__DebugWindow.ForeColor = Color.Black;
                this.lblDisable__DebugWindow.ForeColor = Color.FromArgb(137, 150, 164);

            }
            else
            {
                this.lblEnable__DebugWindow.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable__DebugWindow.ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Opens the batch firmware popup over this form at the same size and position.
        /// ShowDialog(this) blocks until it closes, and focus then moves to the settings header
        /// label instead of staying on the button.
        /// </summary>
        public void btnBatchFirmwareUpdate_Click(object sender, EventArgs e)
        {
            batchUpdatePopup = new batchFirmwareUpdatePopup(this);

            batchUpdatePopup.Width = this.Width;
            batchUpdatePopup.Height = this.Height;
            batchUpdatePopup.StartPosition = FormStartPosition.Manual;
            batchUpdatePopup.Top = this.Top;
            batchUpdatePopup.Left = this.Left;

            batchUpdatePopup.ShowDialog(this);
            lblSettingsHeader.Focus();
        }


        #region Settings Panel

        /// <summary>
        /// Passing true forces the interface chooser even when the saved local address matches a
        /// connected interface. The call returns before the user chooses; the background task
        /// applies the choice later.
        /// </summary>
        public void btnChangeComputerIp_Click(object sender, EventArgs e)
        {
            GetIPAddress(this, true);
        }

        public void btnSaveSettings_Click(object sender, EventArgs e)
        {
            SaveAndUpdateSettings();
        }

        /// <summary>
        /// Saves the controls to Settings, sets the log level to verbose and sends that command,
        /// then sends an LLDP value if the field is not empty. Any exception along the way, such as
        /// a non-numeric LLDP text, is written to the debug output and disables tmrResetCheck, and
        /// the remaining steps are skipped.
        /// </summary>
        public void SaveAndUpdateSettings()
        {
            try
            {
                saveSettings();
                string command = "/fw/log/level/error";
                command = "/fw/log/level/verbose";
                Settings.Default.logLevel = "verbose";
                if (this != null)
                {
                    injectCommand(command);
                }

                // LLDP limit: the whole-number part is capped at 55 when 60 watt support is on and
                // at 30 otherwise. Example: the text 45 gives /lldp/set/30 with support off and
                // /lldp/set/45 with support on. Dividing by 1 and rounding leave the integer
                // unchanged.
                if (txtSettings_LLDP.Text != "")
                {
                    char[] delimiter = new char[] { '.' };
                    int llldValue = 0;
                    // saveSettings has already converted this same text, so by this point it
                    // parsed as a whole number. Input such as 12.5 throws there and reaches the
                    // catch below.
                    Settings.Default.LLDP = Convert.ToInt32(txtSettings_LLDP.Text);

                    string[] lldpInput = txtSettings_LLDP.Text.Split(delimiter);
                    llldValue = Convert.ToInt32(lldpInput[0]);
                    if (Settings.Default.Enable60WattSupport == true)
                    {
                        if (llldValue > 55)
                        {
                            llldValue = 55;
                        }
                    }
                    else
                    {
                        if (llldValue > 30)
                        {
                            llldValue = 30;
                        }
                    }

                    // Example of the command built here: a capped value of 30 becomes
                    // /lldp/set/30, which is sent and echoed to the debug output.
                    command = "/lldp/set/" + (Math.Round((double)llldValue / 1)).ToString();
                    injectCommand(command);
                    debug_message("sending lldp " + command + "\n");
                }
            }
            catch (Exception ex)
            {
                debug_message(ex.Message);
                tmrResetCheck.Enabled = false;
            }
        }


        /// <summary>
        /// Calls ForceReset on every gateway GwManager returns, in list order, with no popup or
        /// settings step around it.
        /// </summary>
        private void forceresetGateway()
        {
            List<gateway> selectedGateways = GwManager.getGatewayList();
            foreach (var gateway in selectedGateways)
            {
                gateway.ForceReset();
            }
        }
        /// <summary>
        /// Runs the same save and LLDP steps as SaveAndUpdateSettings, but without the log level
        /// command and without a catch, so a bad LLDP text throws to the caller. Afterwards every
        /// gateway from GwManager is sent Reset. The command is kept in the cmd field rather than
        /// in a local.
        /// </summary>
        private void syderaRequest()
        {
            saveSettings();
            if (txtSettings_LLDP.Text != "")
            {
                char[] delimiter = new char[] { '.' };
                int llldValue = 0;
                Settings.Default.LLDP = Convert.ToInt32(txtSettings_LLDP.Text);

                string[] lldpInput = txtSettings_LLDP.Text.Split(delimiter);
                llldValue = Convert.ToInt32(lldpInput[0]);
                if (Settings.Default.Enable60WattSupport == true)
                {
                    if (llldValue > 55)
                    {
                        llldValue = 55;
                    }
                }
                else
                {
                    if (llldValue > 30)
                    {
                        llldValue = 30;
                    }
                }

                cmd = "/lldp/set/" + (Math.Round((double)llldValue / 1)).ToString();
                injectCommand(cmd);
                debug_message("sending lldp " + cmd + "\n");
            }

            // Reset Gw 
            List<gateway> selectedGateways = GwManager.getGatewayList();
            foreach (var gateway in selectedGateways)
            {
                gateway.Reset();
            }
        }

        /// <summary>
        /// Saves, starts multicast discovery if it is enabled, then sends the verbose log command
        /// and the capped LLDP value. Unlike SaveAndUpdateSettings it has no catch, so a conversion
        /// error propagates.
        /// </summary>
        private void updateSettings()
        {
            saveSettings();

            if (Settings.Default.MulticastControlServerSelfDiscoveryEnabled)
            {
                MulticastManager.Instance.Start();
            }
            else
            {
                Settings.Default.MulticastControlServerSelfDiscoveryEnabled = false;
            }

            string command = "/fw/log/level/error";
            command = "/fw/log/level/verbose";
            Settings.Default.logLevel = "verbose";
            if (this != null)
            {
                injectCommand(command);
            }

            if (txtSettings_LLDP.Text != "")
            {
                char[] delimiter = new char[] { '.' };
                int llldValue = 0;
                Settings.Default.LLDP = Convert.ToInt32(txtSettings_LLDP.Text);

                string[] lldpInput = txtSettings_LLDP.Text.Split(delimiter);
                llldValue = Convert.ToInt32(lldpInput[0]);
                if (Settings.Default.Enable60WattSupport == true)
                {
                    if (llldValue > 55)
                    {
                        llldValue = 55;
                    }
                }
                else
                {
                    if (llldValue > 30)
                    {
                        llldValue = 30;
                    }
                }

                command = "/lldp/set/" + (Math.Round((double)llldValue / 1)).ToString();
                injectCommand(command);
                debug_message("sending lldp " + command + "\n");
            }
        }

        private void saveSettings()
        {
            Settings.Default.SettingsDefaultIPAddress = txtSettings_IP.Text;
            // Throws on text that is not a whole number. SaveAndUpdateSettings catches this;
            // syderaRequest and updateSettings do not.
            Settings.Default.LLDP = Convert.ToInt32(txtSettings_LLDP.Text);
            Settings.Default.Enable60WattSupport = btnEnableDisable_60.Checked;
            Settings.Default.MulticastControlServerSelfDiscoveryEnabled = btnEnableDisable__Multicast.Checked;
            Settings.Default.ControlServerMulticastIPAddress = txtSettings_MulticastIP.Text;

            setLocalIp(txtSettings_MulticastIP.Text);

            Settings.Default.ViewDebugWindow = btnEnableDisable_DebugWindow.Checked;


            Settings.Default.Save();
            // The platform test governs the whole if/else below, so on other platforms the console
            // is neither shown nor hidden. ShowWindow with 1 shows the console window and with 0
            // hides it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT) // a Windows console only
            if (Settings.Default.ViewDebugWindow == true)
            {
                //show debug.
                int hwnd = GetConsoleWindow();
                ShowWindow(hwnd, 1);
            }
            else
            {
                //hide debug.
                int hwnd = GetConsoleWindow();
                ShowWindow(hwnd, 0);
            }
            // Copies the discovery flag into Utilities so code that reads it there sees the saved
            // value.
            if (Settings.Default.MulticastControlServerSelfDiscoveryEnabled == true)
            {
                Utilities.MulticastControlServerSelfDiscoveryEnabled = true;
            }
            else
            {
                Utilities.MulticastControlServerSelfDiscoveryEnabled = false;
            }
        }

        /// <summary>
        /// Name of the interface chosen in the local IP chooser; the key into its address list.
        /// </summary>
        public string chosenInterfaceName;

        /// <summary>
        /// Removes the control named popupName from the form and closes the open
        /// popupNotification windows. The chooser's task calls it from a pool thread, so the
        /// work runs through Invoke.
        /// </summary>
        public void CloseAllOtherPopups(string popupName)
        {
            Invoke(new MethodInvoker(delegate
            {
                // RemoveByKey removes the form's control with that name, if there is one. The open
                // forms are copied with ToList first because closing a form removes it from
                // Application.OpenForms during the loop.
                Controls.RemoveByKey(popupName);
                foreach (popupNotification popup in Application.OpenForms.OfType<popupNotification>().ToList())
                {
                    popup.Close();
                }
            }));
        }

        public string showAvailableiPAddress(Dictionary<string, string> ipinfodict, bool isForceShowAll_ipaddress = false, int ndelay = 50)
        {

            bool noConflictLocalIp = true;
            string currentLocalIp = Settings.Default.ControlServerMulticastIPAddress.ToString();
            {
                if(isForceShowAll_ipaddress == false){
                    foreach (var key in ipinfodict.Keys)
                    {
                        if (ipinfodict[key] == currentLocalIp)
                        {
                            noConflictLocalIp = false;
                            return currentLocalIp;
                        }
                        
                    }
                }
                if (noConflictLocalIp == true || isForceShowAll_ipaddress)
                {

                    // The anonymous object carries the interface map and this form into the task's
                    // closure.
                    var localVar = new { ipinfodict, home = this };
                    int timeToWait = ndelay;

                    // The task body runs on a pool thread. Every control it creates or reads is
                    // reached through Invoke on the form, which blocks the task until the window's
                    // thread has run the delegate.
                    var targetTask = Task.Run(async delegate
                    {

                        int interfaceCount = 0;
                        if (localVar.home != null)
                        {
                            localVar.home.Invoke(new MethodInvoker(delegate
                            {
                                try
                                {
                                    Label lblConflictLocalIp = new Label();
                                    PnlRemIp pnlTmpIp = new PnlRemIp();
                                    // The rows are sized from this width, the popup's 500.
                                    pnlTmpIp.Width = 500;


                                    lblConflictLocalIp.Name = "Title label";
                                    lblConflictLocalIp.Location = new Point(20, 10);
                                    lblConflictLocalIp.Size = new Size(360, 30);
                                    lblConflictLocalIp.Text = "Local IP address does not exist as per Settings";
                                    lblConflictLocalIp.Font = new Font(localVar.home.pfcBold.Family(), 14, FontStyle.Regular);
                                    pnlTmpIp.Controls.Add(lblConflictLocalIp);

                                    Label lblIntroductoryText = new Label();
                                    lblIntroductoryText.Name = "Title label";
                                    lblIntroductoryText.Location = new Point(20, 50);
                                    lblIntroductoryText.Size = new Size(360, 60);
                                    lblIntroductoryText.Text = "The following addresses exist. Please select one to continue using belbezo:";
                                    lblIntroductoryText.Font = new Font(localVar.home.pfcBold.Family(), 12, FontStyle.Regular);
                                    pnlTmpIp.Controls.Add(lblIntroductoryText);

                                    FlowLayoutPanel flPnlInterface = new FlowLayoutPanel();
                                    flPnlInterface.Controls.Clear();
                                    flPnlInterface.AutoSize = true;
                                    flPnlInterface.AutoScroll = true;
                                    // Below the two labels, which would otherwise cover the rows.
                                    flPnlInterface.Location = new Point(0, 100);
                                    flPnlInterface.FlowDirection = FlowDirection.TopDown;
                                    flPnlInterface.ClientSize = new Size(flPnlInterface.ClientSize.Width, 100);

                                    // The inner list panel is 460 wide (500 less 40) and 100 high.
                                    // Each row below is 80 narrower, at 380, and holds a 340-wide
                                    // label.
                                    PanelDoubleBuffered newflPnlInterface = new PanelDoubleBuffered();
                                    newflPnlInterface.Size = new Size(pnlTmpIp.Size.Width - 40, 100);
                                    newflPnlInterface.Controls.Clear();

                                    newflPnlInterface.Location = new Point(20, 100);


                                    foreach (var key in localVar.ipinfodict.Keys)
                                    {
                                        PanelDoubleBuffered pnlCurrentiteration = new PanelDoubleBuffered();


                                        // make the panel accessible for clicks that change its color and selected property.
                                        pnlCurrentiteration.selected = false;
                                        pnlCurrentiteration.Tag = key;

                                        pnlCurrentiteration.BackColor = Settings.Default.normalPanelColor;
                                        pnlCurrentiteration.Width = newflPnlInterface.Size.Width - 80;
                                        pnlCurrentiteration.Height = 40;

                                        pnlCurrentiteration.Margin = new Padding(10, 10, 0, 0);
                                        newflPnlInterface.Controls.Add(pnlCurrentiteration);

                                        Label lblInterface = new Label();
                                        lblInterface.Text = key + " (" + localVar.ipinfodict[key] + ")";
                                        lblInterface.Anchor = AnchorStyles.Left;
                                        lblInterface.Padding = new Padding(5, 5, 0, 0);
                                        lblInterface.Location = new Point(0, 5);
                                        lblInterface.Size = new Size(pnlCurrentiteration.Size.Width - 40, 30);
                                        lblInterface.Name = key;
                                        pnlCurrentiteration.Controls.Add(lblInterface);


                                        // Clicking a row clears selected and resets the normal
                                        // color on every row of this list, then marks the clicked
                                        // row selected and highlighted, so this handler leaves at
                                        // most one row selected. The local function is declared
                                        // after the lambda but can still be called from it, and it
                                        // captures this row list.
                                        pnlCurrentiteration.Click += (se, ev) => updateColorSelected(se as PanelDoubleBuffered);

                                        void updateColorSelected(PanelDoubleBuffered p)
                                        {
                                            foreach (Control pnlitem in newflPnlInterface.Controls)
                                            {
                                                if (pnlitem is PanelDoubleBuffered tmpPanelDb)
                                                {
                                                    tmpPanelDb.selected = false;
                                                    tmpPanelDb.BackColor = Settings.Default.normalPanelColor;
                                                }
                                            }
                                            // Toggle this panel with a helpful clikc function.
                                            p.selected = true;
                                            p.BackColor = Settings.Default.highlightsPanelColor;

                                        }

                                        interfaceCount += 1;
                                    }
                                    flPnlInterface.Controls.Add(newflPnlInterface);

                                    pnlTmpIp.Controls.Add(flPnlInterface);
                                    // pnlTmpIp ends up 500 wide (the 460 list plus 40) and 200
                                    // high. The string afterUpdate passed to the popup is the same
                                    // key the polling loop looks up in Application.OpenForms.
                                    pnlTmpIp.Size = new Size(newflPnlInterface.Size.Width + 40, 200);
                                    pnlTmpIp.BorderColor = Settings.Default.highlightsPanelColor;
                                    popupNotification tmpNoti = new popupNotification(null, pnlTmpIp, "afterUpdate", 100, "Submit", 500, 200, null, 48, -4);
                                    tmpNoti.Location = new Point(tmpNoti.Location.X + 48, tmpNoti.Location.Y + 24);
                                    tmpNoti.gc = localVar.home;
                                    tmpNoti.btnCancel.BackColor = Settings.Default.customGrayColor;
                                    tmpNoti.btnCancel.Text = "Retry";
                                    tmpNoti.btnCancel.Size = new Size(140, 50);
                                    // Centers the two 140-wide buttons on the 500-wide panel with
                                    // a 6-pixel gap: Retry's left edge is 250 - 140 - 3 = 107 and
                                    // Submit's is 253.
                                    tmpNoti.btnCancel.Left = pnlTmpIp.Size.Width / 2 - (tmpNoti.btnCancel.Size.Width) - 3;
                                    tmpNoti.btnYes.Size = new Size(140, 50);
                                    tmpNoti.btnYes.Left = pnlTmpIp.Size.Width / 2 + 3;
                                    tmpNoti.Text = "Error - Local IP address does not exist";
                                    // Retry swaps the popup's own cancel handler for three
                                    // handlers that run in subscription order. They remove
                                    // pnlTmpIp, run the original cancel handler, and then call
                                    // GetIPAddress with forcing on. That lists the interfaces
                                    // again and starts a new chooser and polling task.
                                    tmpNoti.btnCancel.Click -= new EventHandler(tmpNoti.btnCancel_Click);
                                    tmpNoti.btnCancel.Click += (se, ev) => tmpNoti.Controls.RemoveByKey("pnlTmpIp");
                                    tmpNoti.btnCancel.Click += (se, ev) => tmpNoti.btnCancel_Click(null, null);
                                    tmpNoti.btnCancel.Click += (se, ev) => Home.GetIPAddress(tmpNoti.gc, true);
                                    tmpNoti.BringToFront();
                                }
                                catch
                                {
                                }
                            }));
                        }



                        // applyThisipinfodict starts as the captured map and is only ever
                        // reassigned to it, so the final lookup uses the interface map taken at
                        // the start.
                        Dictionary<string, string> applyThisipinfodict = localVar.ipinfodict;
                        bool hasSelectedValues = false;

                        // Loop until we have an update
                        while (true)
                        {
                            // Each pass waits ndelay milliseconds while the popup is checked for
                            // a row selected and submitted.
                            var escapeAmountOfTimeTask = Task.Delay(timeToWait);

                            // See if the selected IP address is empty:
                            hasSelectedValues = false;

                            // Each pass walks the chooser's controls on the window's thread,
                            // following the nesting built above: popup form, PnlRemIp,
                            // FlowLayoutPanel, the inner list panel, then its row panels. If the
                            // popup is not open yet, the lookup yields null, the walk throws, and
                            // the empty catch leaves hasSelectedValues false for this pass.
                            if (localVar.home != null)
                            {
                                localVar.home.Invoke(new MethodInvoker(delegate
                                {
                                    try
                                    {
                                        foreach (Control pnlItem in Application.OpenForms["afterUpdate"].Controls)
                                        {
                                            if (pnlItem is PnlRemIp tempPnlremip)
                                            {
                                                foreach (Control ctrpanel in tempPnlremip.Controls)
                                                {
                                                    if (ctrpanel is FlowLayoutPanel flowlayoutpanel)
                                                    {
                                                        foreach (Control listControl in flowlayoutpanel.Controls)
                                                        {
                                                            if (listControl is PanelDoubleBuffered pnlInterfaceList)
                                                            {
                                                                foreach (Control rowControl in pnlInterfaceList.Controls)
                                                                {
                                                                    // A row counts only when its Tag equals
                                                                    // chosenInterfaceName and it is selected. A
                                                                    // highlighted row whose name has not been written
                                                                    // there, or a chosen name whose row is not selected,
                                                                    // keeps the loop going.
                                                                    if (rowControl is PanelDoubleBuffered pnlRow && pnlRow.Tag.ToString() == localVar.home.chosenInterfaceName)
                                                                    {
                                                                        if (pnlRow.selected)
                                                                        {
                                                                            // The row selected and submitted gives the interface
                                                                            // name, and its address must be non-empty for the
                                                                            // choice to count.
                                                                            string selectedIPAOctet = localVar.ipinfodict[pnlRow.Tag.ToString()];
                                                                            if (selectedIPAOctet != null && selectedIPAOctet.ToString() != "")
                                                                            {
                                                                                hasSelectedValues = true;
                                                                                applyThisipinfodict = localVar.ipinfodict;


                                                                            }
                                                                            else
                                                                            {
                                                                                hasSelectedValues = false;
                                                                            }

                                                                        }

                                                                    }
                                                                }
                                                            }

                                                        }
                                                    }

                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }));
                            }

                            // The delay was started before the check, so a pass lasts about ndelay
                            // milliseconds, or as long as the check if that takes longer. This
                            // method's default of 50 gives about 20 checks a second; GetIPAddress
                            // passes its own default of 10.
                            await escapeAmountOfTimeTask;

                            // The loop ends only on a selected row that matches the chosen name
                            // and has a non-empty address.
                            if (hasSelectedValues == true)
                            {
                                break;
                            }
                        }

                        // If we have a selected value, update :
                        if (hasSelectedValues == true)
                        {
                            // Submit wrote the selected row's tag to chosenInterfaceName.
                            string newlocalip = applyThisipinfodict[localVar.home.chosenInterfaceName];
                            // The settings text boxes belong to the window's thread.
                            localVar.home.Invoke(new MethodInvoker(() => setLocalIp(newlocalip)));
                        }
                        // Removes any control named pnlRemIp from the main form and closes every
                        // open popupNotification, including the chooser.
                        localVar.home.CloseAllOtherPopups("pnlRemIp");


                    });
                    // The method returns here while the task is still running, so the caller gets
                    // the saved address, not the one the user will pick.
                    return Settings.Default.ControlServerMulticastIPAddress;
                }

                return Settings.Default.ControlServerMulticastIPAddress;

            }

        }


        /// <summary>
        /// Lists connected interfaces and hands them to the chooser logic when a form is given.
        /// Only Ethernet variants and Wi-Fi interfaces that are up are kept, keyed by interface
        /// name. An interface with several IPv4 addresses keeps the last one listed, and one with
        /// none is left out. With no form, or with no interfaces and no forcing, the saved address
        /// is returned unchanged.
        /// </summary>
        public static string GetIPAddress(Home homeObj = null, bool isForceShowAll_ipaddress = false, int ndelay = 10)
        {




            Control.CheckForIllegalCrossThreadCalls = false;
            List<Dictionary<string, string>> ipinfo = new List<Dictionary<string, string>>();

            Dictionary<string, string> ipinfodict = new Dictionary<string, string>();


            foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
            {
                // Check if Ethernet or wifi.
                if (n.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                   n.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit ||
                   n.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx ||
                   n.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT ||
                   n.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                {
                    // Check if connected.
                    if (n.OperationalStatus == OperationalStatus.Up)
                    {

                        // Get the associated IPv4 address.
                        var thisIPv4Adress = "";
                        foreach (var i in n.GetIPProperties().UnicastAddresses)
                        {
                            if (i.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                thisIPv4Adress = i.Address.ToString();
                            }
                        }

                        if (thisIPv4Adress.Length > 0)
                        {
                            ipinfodict.Add(n.Name, thisIPv4Adress);
                        }

                    }
                }
            }

            // Forcing shows the chooser even when the map is empty, in which case it has no rows
            // to pick.
            if (ipinfodict.Count > 0 || isForceShowAll_ipaddress == true)
            {

                // We have one or more, call an UI popup..
                if (homeObj != null)
                {

                    return homeObj.showAvailableiPAddress(ipinfodict, isForceShowAll_ipaddress, ndelay);
                }
                else
                {
                    return Settings.Default.ControlServerMulticastIPAddress;
                }

            }

            return Settings.Default.ControlServerMulticastIPAddress;
        }

        /// <summary>
        /// The non-forcing form of GetIPAddress: with a form given, the chooser appears only when
        /// the saved address matches no connected interface.
        /// </summary>
        public static string getLocalIp(Home homeObj = null,int ndelay = 10)
        {

            return GetIPAddress(homeObj, isForceShowAll_ipaddress: false, ndelay: ndelay);

        }
        public void  setLocalIp(string ipaddresstoset = null)
        {
           
            string localIp = "";
            if (ipaddresstoset != null)
            {
                localIp = ipaddresstoset;
            }
            else
            {
                localIp = getLocalIp(this, 10);
            }

            {


        
                //------------------------------------
                Settings.Default.ControlServerMulticastIPAddress = localIp;

                // A well-formed IPv4 address splits into four parts, which the else-if branch
                // below requires.
                string[] localIpParts = localIp.Split(new char[] { '.' });
                string defaultIpAddress = "";



                string gatwayIp = Settings.Default.SettingsDefaultIPAddress.ToString();
                string[] deviceGatewayIPObj = gatwayIp.Split(new char[] { '.' });

                string fourthOctet = ".1-255";
                if (deviceGatewayIPObj.Length == 4)
                {
                    fourthOctet = "." + deviceGatewayIPObj[3];
                }

                // The text boxes are updated only when they exist; the multicast box shows the
                // stored local address right away.
                if (this.txtSettings_MulticastIP != null)
                {
                    this.txtSettings_MulticastIP.Text = Settings.Default.ControlServerMulticastIPAddress.ToString();

                }
                // An empty local address uses the fixed 192.168.128 prefix with the device's last
                // octet, for example 192.168.128.20. A non-empty address that does not split into
                // four parts leaves SettingsDefaultIPAddress as it was.
                if (localIp.Length == 0)
                {
                    // Default to backup.
                    Settings.Default.SettingsDefaultIPAddress = "192.168.128" + fourthOctet;
                    if (this.txtSettings_IP != null)
                    {
                        this.txtSettings_IP.Text = Settings.Default.SettingsDefaultIPAddress.ToString();

                    }
                }
                else if (localIpParts.Length == 4)
                {
                    // Joins octets 0 to 2 with dots; the local address's fourth octet is dropped
                    // and replaced by the device's.
                    for (int i = 0; i < 3; i++)
                    {
                        string octedPart = localIpParts[i];

                        if (defaultIpAddress.Length == 0)
                        {
                            defaultIpAddress = octedPart;
                        }
                        else
                        {
                            defaultIpAddress += "." + octedPart;
                        }

                    }
                    defaultIpAddress += fourthOctet;


                    Settings.Default.SettingsDefaultIPAddress = defaultIpAddress;
                    if (this.txtSettings_IP != null)
                    {
                        this.txtSettings_IP.Text = Settings.Default.SettingsDefaultIPAddress.ToString();
                    }

                }
                // The settings are saved in every case, including when only the local address
                // changed.
                Settings.Default.Save();

            }
        }

        /// <summary>
        /// Copies Settings.Default into the settings controls, the reverse of saveSettings. Each
        /// pair of enable and disable labels is colored the same way the CheckedChanged handlers
        /// color them.
        /// </summary>
        private void loadSettings()
        {
            txtSettings_IP.Text = Settings.Default.SettingsDefaultIPAddress.ToString();
            txtSettings_LLDP.Text = Settings.Default.LLDP.ToString();
            if (Settings.Default.Enable60WattSupport == true)
            {
                btnEnableDisable_60.Checked = true;
                this.lblEnable_60.ForeColor = Color.Black;
                this.lblDisable_60.ForeColor = Color.FromArgb(137, 150, 164);
            }
            else
            {
                btnEnableDisable_60.Checked = false;
                this.lblEnable_60.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable_60.ForeColor = Color.Black;
            }
            txtSettings_MulticastIP.Text = Settings.Default.ControlServerMulticastIPAddress.ToString();
            if (Settings.Default.MulticastControlServerSelfDiscoveryEnabled == true)
            {
                this.btnEnableDisable__Multicast.Checked = true;
                this.lblEnable__Multicast.ForeColor = Color.Black;
                this.lblDisable__Multicast.ForeColor = Color.FromArgb(137, 150, 164);
            }
            else
            {
                this.btnEnableDisable__Multicast.Checked = false;
                this.lblEnable__Multicast.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable__Multicast.ForeColor = Color.Black;
            }
            if (Settings.Default.ViewDebugWindow == true)
            {
                this.btnEnableDisable_DebugWindow.Checked = true;
                this.lblEnable__DebugWindow.ForeColor = Color.Black;
                this.lblDisable__DebugWindow.ForeColor = Color.FromArgb(137, 150, 164);
            }
            else
            {
                this.btnEnableDisable_DebugWindow.Checked = false;
                this.lblEnable__DebugWindow.ForeColor = Color.FromArgb(137, 150, 164);
                this.lblDisable__DebugWindow.ForeColor = Color.Black;
            }
        }
        #endregion

        /// <summary>
        /// Swaps in the pressed image for the dropdown arrow. Because of the as-cast, a sender of
        /// another type makes c null and the image assignment throws.
        /// </summary>
        public void btnArrow_MouseDown(object sender, EventArgs e)
        {
            CustomDropdownArrow c = sender as CustomDropdownArrow;
            c.Image = Properties.Resources.dropdown_arrowC;
        }
        /// <summary>
        /// Restores the normal image once the mouse is released.
        /// </summary>
        public void btnArrow_MouseUp(object sender, EventArgs e)
        {
            CustomDropdownArrow c = sender as CustomDropdownArrow;
            c.Image = Properties.Resources.dropdown_arrow;
        }
        /// <summary>
        /// One dropdown list is shared by all arrows. Its text comes from the clicked arrow, and it
        /// opens below the arrow when it fits within the form's height, otherwise above. Example:
        /// form height 600, an arrow at y 500 that is 20 high, and a list 150 high give 670, which
        /// exceeds 600, so the list goes to y 350. The X position is the arrow's form position
        /// minus its Left, which lines the list up with the left edge of the arrow's parent.
        /// </summary>
        public void btnArrow_Click(object sender, EventArgs e)
        {
            CustomDropdownArrow c = sender as CustomDropdownArrow;
            pnDropDownlList.lblText = c.lblText;
             Point parentPoint = c.Parent.PointToScreen(c.Location); // get absolute position of the panel's upper left corner
             Point targetPoint = c.FindForm().PointToClient(parentPoint); // get parent form relative to this absolute position
            
            int y = targetPoint.Y + c.Height + pnDropDownlList.Height;
            if (this.Height > y)
            {
                pnDropDownlList.Location = new Point(targetPoint.X - c.Left, targetPoint.Y + c.Height);
            }
            else
            {
                pnDropDownlList.Location = new Point(targetPoint.X - c.Left, targetPoint.Y - pnDropDownlList.Height);
            }

            // Visibility toggles, so a second click on an arrow closes the list; BringToFront
            // keeps it above the settings controls.
            if (pnDropDownlList.Visible)
            {
                pnDropDownlList.Visible = false;
            }
            else
            {
                pnDropDownlList.Visible = true;
                pnDropDownlList.BringToFront();
            }


        }
    }
}
