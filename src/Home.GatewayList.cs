/*
 * Manages the gateway list on the Home form: it reorders the gateway panels, starts a device
 * search for one IP address, lays out the Devices and Settings screens, and handles the buttons
 * and toggle on each gateway header. Most handlers start from the clicked control, go up to its
 * PnlGatewayHeader, and from there reach the pnlGateway and its gateway object before sending
 * commands or opening a modal dialog. Many handlers first call closeGatewaySettingsPopup so the
 * shadow panel and drop-down lists are hidden before anything else happens. Switching a gateway to
 * dynamic IP runs a fixed series of resets with sleeps on the calling thread and then starts the
 * power-cycle check.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.LogManager;
using BelbeZo.Models;
using JCS;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections;
using Timer = System.Windows.Forms.Timer;
using BelbeZo.Utils;
using System.Timers;
using System.Diagnostics;
using BelbeZo.Devices;

namespace BelbeZo
{
    public partial class Home : Form
    {

        /// <summary>
        /// Reorders the pnlGateway children of pnlDeviceList. The sort button's label text picks a
        /// mode, a key is collected from each gateway panel, the keys are sorted in descending
        /// order, and each key's panel is moved to that key's index with SetChildIndex. Example for
        /// mode 1 with IP numbers 3, 1 and 2: the sort gives 1,2,3, the reverse gives 3,2,1, so the
        /// panel with 3 goes to index 0, the panel with 2 to index 1, and the panel with 1 to index
        /// 2.
        /// </summary>
        public void SortGateways()
        {
            int position = 0;
            // Mode 3 is used both for "Sort By" and "Motors", and it is also the fallback when the
            // label shows any other text.
            int sortType = 3;
            if (btnGatewaySort.lblText.Text == "Sort By")
            {
                sortType = 3;
            }
            else if (btnGatewaySort.lblText.Text == "IP Address") //#1 ipaddress #2 name #3 controli(gateways with minum 1 motor -dont contorl only sensor gateway)
            {
                sortType = 1;
            }
            else if (btnGatewaySort.lblText.Text == "Gateway Name")
            {
                sortType = 2;
            }
            else if (btnGatewaySort.lblText.Text == "Motors")
            {
                sortType = 3;
            }
            // In mode 3 "sortKeys" gets gateways with no motors, and "motorGatewayKeys" gets
            // gateways with at least one motor. The second list
            // is appended to the first, so gateways with motors end up placed after the others.
            ArrayList sortKeys = new ArrayList();
            ArrayList motorGatewayKeys = new ArrayList();

            // Only controls whose exact type is pnlGateway are keyed. Other children of the list
            // panel, such as the progress image, are skipped here and never get a new index.
            foreach (Control c1 in pnlDeviceList.Controls)
            {
                if (c1.GetType() == typeof(pnlGateway))
                {
                    pnlGateway pnl = (pnlGateway)c1;
                    if (sortType == 1) //#1 ipaddress #2 name #3 controli(gateways with minum 1 motor -dont contorl only sensor gateway)
                    {
                        // Keys are boxed into the ArrayList. The placement loop unboxes IP keys
                        // with a (long) cast, which only succeeds if the boxed value is a long.
                        sortKeys.Add(pnl.gatewayIPInNumber);
                    }
                    else if (sortType == 2) //#1 ipaddress #2 name #3 controli(gateways with minum 1 motor -dont contorl only sensor gateway)
                    {
                        // In name mode the key is the label's string. The placement loop matches
                        // panels by string equality against this same ToString() value.
                        sortKeys.Add(pnl.gateWay.GatewayLabel.ToString());
                    }
                    else
                    {
                        // Motor presence is judged only by CoapMotors.Count, so a gateway with an
                        // empty motor list goes into sortKeys with the gateways that have no
                        // motors.
                        if (pnl.gateWay.CoapMotors.Count > 0)
                        {
                            motorGatewayKeys.Add(pnl.gatewayIPInNumber);
                        }
                        else
                        {
                            sortKeys.Add(pnl.gatewayIPInNumber);
                        }
                    }
                }
            }

            Log.Instance.Logger.Debug("sortType= " + sortType);
            // ArrayList.Sort uses the default comparer, so IP numbers sort numerically and gateway
            // names sort by the current culture's string order. Reverse then turns the result into
            // descending order.
            if (sortType == 1 ||
                sortType == 2)
            {
                sortKeys.Sort();
                sortKeys.Reverse();
            }
            else if (sortType == 3)
            {
                // Example for mode 3: no-motor keys [2,5] become [5,2], motor keys [4,9] become
                // [9,4], and the combined order is [5,2,9,4].
                sortKeys.Sort();
                sortKeys.Reverse();
                motorGatewayKeys.Sort();
                motorGatewayKeys.Reverse();
                position = 0;
                for (position = 0; position < motorGatewayKeys.Count; position++)
                {
                    sortKeys.Add(motorGatewayKeys[position]);
                }
            }
            // For each sorted key, this searches the controls for the first panel with that key.
            // The cost grows with the key count multiplied by the number of controls.
            position = 0;
            for (position = 0; position < sortKeys.Count; position++)
            {
                foreach (Control c1 in pnlDeviceList.Controls)
                {
                    if (c1.GetType() == typeof(pnlGateway))
                    {
                        pnlGateway pnl = (pnlGateway)c1;
                        if (sortType == 1)
                        {
                            if (pnl.gatewayIPInNumber == (long)sortKeys[position])
                            {
                                // The loop breaks right after SetChildIndex, so the foreach never
                                // goes on over a collection whose order has just changed.
                                pnlDeviceList.Controls.SetChildIndex(pnl, position);
                                break;
                            }
                        }
                        else if (sortType == 2)
                        {
                            if (pnl.gateWay.GatewayLabel.ToString() == (string)sortKeys[position])
                            {
                                pnlDeviceList.Controls.SetChildIndex(pnl, position);
                                break;
                            }
                        }
                        else if (sortType == 3)
                        {
                            if (pnl.gatewayIPInNumber == (long)sortKeys[position])
                            {
                                pnlDeviceList.Controls.SetChildIndex(pnl, position);
                                break;
                            }
                        }
                    }
                }
            }
            // Refreshing after all moves repaints the list once in its final order.
            pnlDeviceList.Refresh();
        }

        /// <summary>
        /// Clears the current list and starts discovery for one address through DeviceCreation. If
        /// the address is invalid, it returns without touching the list or showing anything.
        /// </summary>
        public void DoAdvancedSearch(string ipAddress)
        {
            if (!Helpers.IsIPAddressValid(ipAddress, true))
                return;

            // The list panel and the gateway manager are both emptied before the search, and this
            // form is handed to the manager, so no earlier gateways stay on screen or in the
            // manager.
            Utilities.clearListView(pnlDeviceList);
            GwManager.removeAll();
            GwManager.frmMainHome = this;

            //Show Search
            GwManager.isShowCountSpinner = true;
            // The progress image is added inside pnlDeviceList and centred with the imgProgress1
            // resource before it is made visible.
            pnlDeviceList.Controls.Add(imgProgress);
            CenterPictureBox(imgProgress, BelbeZo.Properties.Resources.imgProgress1);
            imgProgress.Visible = true;

            lblDeviceCount.Text = "0";
            imgDeviceCountProgress.Visible = true;

            DeviceCreation deviceCreation;
            Zone z = null;
            // No zone is given (z is null), so DeviceCreation gets only this form, the message
            // processor and the gateway manager as context.
            deviceCreation = new DeviceCreation(this, this.msgProcessor, GwManager, z);

            bool devicesCreated;                                          // create devices
            devicesCreated = deviceCreation.CreateDevices(ipAddress);

            // On success both spinners stay visible and the count stays as it is.
            // StopCounterSpinner is the method that hides the count spinner.
            if (devicesCreated)
                return;

            if (!devicesCreated)
            {
                // On failure the user sees a modal error, and both spinners are hidden here. The
                // device count label keeps the "0" set above.
                MessageBox.Show(this, "Failed to create devices", "error", MessageBoxButtons.OK);
                imgProgress.Visible = false;
                imgDeviceCountProgress.Visible = false;
            }
        }

        /// <summary>
        /// Hides the gateway settings popup. Setting shadowPanel to null makes repeated calls skip
        /// that step.
        /// </summary>
        void closeGatewaySettingsPopup()
        {
            if (shadowPanel != null)
            {
                shadowPanel.Visible = false;
                shadowPanel = null;
            }
            // The sort drop-down is hidden only when the main drop-down is visible. If only the
            // sort list is open, it stays open.
            if (pnDropDownlList.Visible == true)
            {
                pnDropDownlList.Visible = false;
                pnSortDropDownlList.Visible = false;
            }
            Refresh();
        }

        /// <summary>
        /// Resets all four menu buttons to grey text with their normal icons, then marks the given
        /// button with white text and its selected icon. The icon is picked from the button's Text;
        /// any other text only turns the text white.
        /// </summary>
        private void selectMenu(Button btn)
        {
            btnDevices.ForeColor = Color.FromArgb(138, 142, 146);
            btnSettings.ForeColor = Color.FromArgb(138, 142, 146);
            btnReports.ForeColor = Color.FromArgb(138, 142, 146);
            btnHelp.ForeColor = Color.FromArgb(138, 142, 146);

            btnDevices.Image = BelbeZo.Properties.Resources.mnudevice1;
            btnSettings.Image = BelbeZo.Properties.Resources.mnusettings1;
            btnReports.Image = BelbeZo.Properties.Resources.mnureport1;
            btnHelp.Image = BelbeZo.Properties.Resources.mnuhelp1;

            if (btn.Text == "Devices")
                btn.Image = BelbeZo.Properties.Resources.mnudeviceSel1;
            else if (btn.Text == "Settings")
                btn.Image = BelbeZo.Properties.Resources.mnusettingsSel1;
            else if (btn.Text == "Reports")
                btn.Image = BelbeZo.Properties.Resources.mnureportSel1;
            else if (btn.Text == "Help")
                btn.Image = BelbeZo.Properties.Resources.mnuhelpSel1;

            btn.ForeColor = Color.White;
        }

        /// <summary>
        /// Shows either the Devices or the Settings content and places its controls at fixed pixel
        /// positions. Any other SCREEN value only runs setScroll.
        /// </summary>
        private void showScreenContent(SCREEN screen)
        {
            setScroll();
            if (screen == SCREEN.Devices)
            {
                // Entering the Devices screen always clears the shared firmware-update flag in
                // Utilities.
                Utilities.isFirmwareUpdateisON = false;

                pnlDeviceList.AutoScroll = true;
                selectMenu(btnDevices);

                pnlSettingsContent.Visible = false;

                pnlDeviceList.BringToFront();
                pnlDevicesContent.Visible = true;

                pnlDeviceSearch.Height = pnlLogo.Height;

                lblHeaderIP.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                // Header labels sit at fixed X offsets (110 and 557) from the header's left edge
                // and are centred vertically. Example: header height 63 and label height 20 give a
                // Y of 31 - 10 = 21.
                lblHeaderIP.Location = new Point(pnlDeviceListHeader.Location.X + 110, pnlDeviceListHeader.Height / 2 - lblHeaderIP.Height / 2);

                lblHeaderControl.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                lblHeaderControl.Location = new Point(pnlDeviceListHeader.Location.X + 557, pnlDeviceListHeader.Height / 2 - lblHeaderControl.Height / 2);

                // The help button is placed 82 px in from the header's right edge and anchored
                // right, but it is then hidden.
                btnHeaderHelp.Location = new Point(pnlDeviceListHeader.Location.X + pnlDeviceListHeader.Width - 82, pnlDeviceListHeader.Height / 2 - btnHeaderHelp.Height / 2);
                btnHeaderHelp.Anchor = AnchorStyles.Right;
                btnHeaderHelp.Visible = false;

                pnlDeviceListHeader.Height = 63;

                btnSearch.Location = new Point(58, 28);

                btnAdvancedSearch.Location = new Point(btnSearch.Location.X + 84, btnSearch.Location.Y - 10);
                btnAdvancedSearch.Width = 165;
                btnAdvancedSearch.Height = 40;
                btnAdvancedSearch.FlatStyle = FlatStyle.Flat;
                btnAdvancedSearch.Visible = false;
                lblDeviceCount.AutoSize = false;
                lblDeviceCount.TextAlign = ContentAlignment.MiddleCenter;
                lblDeviceCount.Width = 40;
                lblDeviceCount.Height = 20;
                // The count label is 40 px wide with centred text and sits 10 px left of the
                // search button and 28 px below the button's height.
                lblDeviceCount.Location = new Point(btnSearch.Location.X - 10, (btnSearch.Height + 28));
                lblDeviceCount.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                pbSearchHighlight.Location = new Point(21, 3);
            }
            else if (screen == SCREEN.Settings)
            {
                selectMenu(btnSettings);
                pnlDevicesContent.Visible = false;
                pnlSettingsContent.Visible = true;

                pnlSettingsContent.BackColor = Color.White;

                pnlSettingsContent.BringToFront();
                // Each Settings control below is placed relative to the control above it, so
                // moving one row shifts every row after it.
                pnlSettingsHeader.Location = new Point(0, 0);
                pnlSettingsHeader.Height = pnlLogo.Height;
                pnlSettingsHeader.BackColor = Color.FromArgb(243, 244, 246);
                pnlSettingsHeader.Width = pnlSettingsContent.Width;
                lblSettingsHeader.Text = "Settings";

                lblSettingsHeader.Font = new Font(pfcBold.Family(), 25, FontStyle.Bold);
                lblSettingsHeader.ForeColor = Color.FromArgb(137, 150, 164);
                // Vertical centring inside the header: (header height - label height) / 2. For
                // example, (80 - 40) / 2 = 20.
                lblSettingsHeader.Location = new Point((pnlSettingsHeader.Location.X + 13), (pnlSettingsHeader.Height - lblSettingsHeader.Height) / 2);

                pnlSettings.Width = 400;
                pnlSettings.Height = 555;

                pnlSettings.Left = lblSettingsHeader.Left + 10;
                pnlSettings.Top = pnlSettingsHeader.Height + 20;

                lblSettings_IP.Text = "Manually Change IP Address Range";
                lblSettings_IP.ForeColor = Color.FromArgb(137, 150, 164);
                lblSettings_IP.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                lblSettings_IP.Location = new Point((pnlSettingsHeader.Location.X + 30), (pnlSettingsHeader.Location.Y + 25));

                txtSettings_IP.Top = lblSettings_IP.Top + 25;
                txtSettings_IP.Left = lblSettings_IP.Left + 5;
                txtSettings_IP.Width = 330;
                txtSettings_IP.Height = 40;
                txtSettings_IP.BringToFront();

                lblSettings_LLDP.Text = "LLDP (Watts)";
                lblSettings_LLDP.ForeColor = Color.FromArgb(137, 150, 164);
                lblSettings_LLDP.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                lblSettings_LLDP.Top = txtSettings_IP.Top + 55;
                lblSettings_LLDP.Left = lblSettings_IP.Left;

                txtSettings_LLDP.Top = lblSettings_LLDP.Top + 25;
                txtSettings_LLDP.Left = lblSettings_IP.Left + 5;
                txtSettings_LLDP.Width = 330;
                txtSettings_LLDP.Height = 40;
                txtSettings_LLDP.BringToFront();

                lblSettings_60.Text = "Enable 60 Watt Support";
                lblSettings_60.ForeColor = Color.FromArgb(137, 150, 164);
                lblSettings_60.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                lblSettings_60.Top = txtSettings_LLDP.Top + 55;
                lblSettings_60.Left = lblSettings_IP.Left;

                lblDisable_60.Text = "Disable";
                lblDisable_60.ForeColor = Color.Black;
                lblDisable_60.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblDisable_60.Top = lblSettings_60.Top + 25;
                lblDisable_60.Left = lblSettings_IP.Left;

                btnEnableDisable_60.Top = lblSettings_60.Top + 25;
                // The toggle is placed 10 px right of the Disable label, and the Enable label 10
                // px right of the toggle.
                btnEnableDisable_60.Left = lblDisable_60.Left + lblDisable_60.Width + 10;
                // The handler is removed before it is added again, so visiting Settings more than
                // once still leaves exactly one subscription and each change runs the handler
                // once.
                btnEnableDisable_60.CheckedChanged -= new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable_60_CheckedChanged);
                btnEnableDisable_60.CheckedChanged += new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable_60_CheckedChanged);

                lblEnable_60.Text = "Enable";
                lblEnable_60.ForeColor = Color.Black;
                lblEnable_60.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblEnable_60.Top = lblSettings_60.Top + 25;
                lblEnable_60.Left = btnEnableDisable_60.Left + btnEnableDisable_60.Width + 10;


                lblSettings_Multicast.Text = "Multicast Discovery Control";
                lblSettings_Multicast.ForeColor = Color.FromArgb(137, 150, 164);
                lblSettings_Multicast.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                lblSettings_Multicast.Top = lblEnable_60.Top + 45;
                lblSettings_Multicast.Left = lblSettings_IP.Left;

                lblDisable__Multicast.Text = "Disable";
                lblDisable__Multicast.ForeColor = Color.Black;
                lblDisable__Multicast.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblDisable__Multicast.Top = lblSettings_Multicast.Top + 25;
                lblDisable__Multicast.Left = lblSettings_IP.Left;

                btnEnableDisable__Multicast.Top = lblSettings_Multicast.Top + 25;
                // The multicast and debug-window toggles and their Enable labels use the 60 W
                // row's X positions, so all three switch rows line up in one column.
                btnEnableDisable__Multicast.Left = lblDisable_60.Left + lblDisable_60.Width + 10;
                btnEnableDisable__Multicast.CheckedChanged -= new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable__MulticastCheckedChanged);
                btnEnableDisable__Multicast.CheckedChanged += new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable__MulticastCheckedChanged);

                lblEnable__Multicast.Text = "Enable";
                lblEnable__Multicast.ForeColor = Color.Black;
                lblEnable__Multicast.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblEnable__Multicast.Top = lblSettings_Multicast.Top + 25;
                lblEnable__Multicast.Left = btnEnableDisable_60.Left + btnEnableDisable_60.Width + 10;

                lblComputerIP.Text = "Computer's IP Address";
                lblComputerIP.ForeColor = Color.FromArgb(137, 150, 164);
                lblComputerIP.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                // The IP label sits 45 px below the multicast Disable label, and the text box and
                // "Available IP's" button share one row 25 px below it.
                lblComputerIP.Top = lblDisable__Multicast.Top + 45;
                lblComputerIP.Left = lblDisable__Multicast.Left;

                txtSettings_MulticastIP.Top = lblComputerIP.Top + 25;
                txtSettings_MulticastIP.Left = lblComputerIP.Left + 5;
                txtSettings_MulticastIP.Width = 180;
                txtSettings_MulticastIP.Height = 40;
                txtSettings_MulticastIP.BringToFront();

                btnChangeComputeriP.Width = 140;
                btnChangeComputeriP.Height = 40;
                btnChangeComputeriP.BackColor = Color.FromArgb(72, 92, 116);
                btnChangeComputeriP.Text = "Available IP's";

                btnChangeComputeriP.FlatAppearance.MouseDownBackColor = Color.Black;
                btnChangeComputeriP.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                btnChangeComputeriP.Cursor = Cursors.Hand;
                btnChangeComputeriP.Top = txtSettings_MulticastIP.Top;
                btnChangeComputeriP.Left = txtSettings_MulticastIP.Right + 10;

                lblSettings_DebugWindow.Text = "View Debug Window";
                lblSettings_DebugWindow.ForeColor = Color.FromArgb(137, 150, 164);
                lblSettings_DebugWindow.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                // The debug-window row starts 55 px below the IP text box. Its toggle and labels
                // are 25 px lower, at +80.
                lblSettings_DebugWindow.Top = txtSettings_MulticastIP.Top + 55;
                lblSettings_DebugWindow.Left = lblSettings_IP.Left;

                lblDisable__DebugWindow.Text = "Disable";
                lblDisable__DebugWindow.ForeColor = Color.Black;
                lblDisable__DebugWindow.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblDisable__DebugWindow.Top = lblSettings_DebugWindow.Top + 25;
                lblDisable__DebugWindow.Left = lblSettings_IP.Left;

                btnEnableDisable_DebugWindow.Top = lblSettings_DebugWindow.Top + 25;
                btnEnableDisable_DebugWindow.Left = lblDisable_60.Left + lblDisable_60.Width + 10;
                btnEnableDisable_DebugWindow.CheckedChanged -= new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable_DebugWindowCheckedChanged);
                btnEnableDisable_DebugWindow.CheckedChanged += new ToggleSwitch.CheckedChangedDelegate(btnEnableDisable_DebugWindowCheckedChanged);

                lblEnable__DebugWindow.Text = "Enable";
                lblEnable__DebugWindow.ForeColor = Color.Black;
                lblEnable__DebugWindow.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
                lblEnable__DebugWindow.Top = lblSettings_DebugWindow.Top + 25;
                lblEnable__DebugWindow.Left = btnEnableDisable_60.Left + btnEnableDisable_60.Width + 10;

                btnSaveSettings.Width = 330;
                btnSaveSettings.Height = 50;
                btnSaveSettings.BackColor = Color.FromArgb(72, 92, 116);
                btnSaveSettings.Text = "Save";

                btnSaveSettings.FlatAppearance.MouseDownBackColor = Color.Black;
                btnSaveSettings.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                btnSaveSettings.Cursor = Cursors.Hand;
                // Save sits 125 px below the multicast IP text box, which places it below the
                // debug-window toggle at +80.
                btnSaveSettings.Top = txtSettings_MulticastIP.Top + 125;
                btnSaveSettings.Left = txtSettings_MulticastIP.Left;

                pnlSettings2.Width = 400;
                pnlSettings2.Height = 145;

                // The second settings column starts 50 px to the right of the first panel's right
                // edge and has the same top.
                pnlSettings2.Left = pnlSettings.Left + pnlSettings.Width + 50;
                pnlSettings2.Top = pnlSettings.Top;


                lblBatchFirmwareUpdate.Text = "Update Firmware For Multiple Gateways";
                lblBatchFirmwareUpdate.ForeColor = Color.FromArgb(137, 150, 164);
                lblBatchFirmwareUpdate.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
                // The batch-update label's X is pnlSettings right edge + 85, which is 35 px right
                // of pnlSettings2.Left as set above.
                lblBatchFirmwareUpdate.Location = new Point((pnlSettings.Location.X + pnlSettings.Width + 35 + 50), (pnlSettings.Location.Y + 25));

                btnBatchFirmwareUpdate.Width = 330;
                btnBatchFirmwareUpdate.Height = 50;
                btnBatchFirmwareUpdate.BackColor = Color.FromArgb(72, 92, 116);
                btnBatchFirmwareUpdate.Text = "Batch Firmware Update";

                btnBatchFirmwareUpdate.FlatAppearance.MouseDownBackColor = Color.Black;
                btnBatchFirmwareUpdate.Font = new Font(pfcBold.Family(), 11, FontStyle.Bold);
                btnBatchFirmwareUpdate.Cursor = Cursors.Hand;
                btnBatchFirmwareUpdate.Top = pnlSettings.Top + 60;
                btnBatchFirmwareUpdate.Left = (lblBatchFirmwareUpdate.Left);

                // Settings values are loaded only after all controls are laid out, each time the
                // Settings screen is shown.
                loadSettings();
            }
        }

        /// <summary>
        /// check_for_powerRecycle gettting correct spotted ip address
        /// </summary>
        /// <param name="gatewayToCheck"></param>
        public void check_for_powerRecycle(gateway gatewayToCheck)
        {
            Log.Instance.Logger.Debug("check_for_powerRecycle " + gatewayToCheck.IPv4Address);
            // Starts the gateway's post-IP-change power-cycle check and passes a callback that
            // hands its string result to check_PowerCycleStatus, which only logs it.
            gatewayToCheck.check_for_powerRecycle_After_NewIpConfig(result => check_PowerCycleStatus(gatewayToCheck, result));
        }

        /// <summary>
        /// logs the result of the power cycle check for the gateway
        /// </summary>
        /// <param name="gatewayToCheck"></param>
        /// <param name="result"></param>
        private void check_PowerCycleStatus(gateway gatewayToCheck, string result)
        {
            Log.Instance.Logger.Debug("check_PowerCycleStatus " + gatewayToCheck.IPv4Address + " " + result);
        }

        /// <summary>
        /// Application.DoEvents processes pending window messages, so hiding the spinner is painted
        /// even when this is called during work on the UI thread.
        /// </summary>
        public void StopCounterSpinner()
        {
            imgDeviceCountProgress.Visible = false;
            Application.DoEvents();
        }

        /// <summary>
        /// Toggles one gateway panel between collapsed (header height only) and expanded. The Tag
        /// value "offline" and whether the height equals GATEWAY_HEADER_HEIGHT decide which branch
        /// runs.
        /// </summary>
        public void btnExpandClicked(object sender, EventArgs e)
        {
            Button btnExpand = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnExpand.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.pnlGateway;

            if (btnExpand.Tag.ToString() == "offline")
            {
                // An offline gateway is always collapsed: its height is set to the header height,
                // the body is emptied and the motor tile labels are dropped.
                pnlGateway.Height = GATEWAY_HEADER_HEIGHT;
                btnExpand.Image = Properties.Resources.offlline_collapse;
                pnlGateway.pnlGatewayBody.Controls.Clear();
                pnlGateway.pnlmotortileLabels = null;
                pnlGateway.isGateWayOpen = false;
            }
            else
            {
                // A height equal to the header height means the panel is collapsed, so this click
                // expands it.
                if (pnlGateway.Height == GATEWAY_HEADER_HEIGHT)
                {
                    // UPDATE MOTOR STATUS
                    pnlGateway.gateWay.insertCommand("motorgroup/list", null);
                    Thread.Sleep(200);
                    // ExpandGateway must run before the next line because it calculates
                    // gateWayPanelTotalHeight, which the next line reads.
                    ExpandGateway(pnlGateway);
                    pnlGateway.Height = pnlGatewayHeader.gateWayPanelTotalHeight;

                    if (btnExpand.Tag.ToString() == "offline")
                    {
                        btnExpand.Image = Properties.Resources.offline_expand;
                    }
                    else
                    {
                        btnExpand.Image = Properties.Resources.online_expand;
                    }
                    pnlGateway.isGateWayOpen = true;
                }
                else
                {
                    // When isHideGateway is 1, the panel keeps its current height, but the body
                    // controls and tile labels are still cleared.
                    if (pnlGateway.gateWay.isHideGateway != 1)
                    {
                        pnlGateway.Height = GATEWAY_HEADER_HEIGHT;
                    }
                    if (btnExpand.Tag.ToString() == "offline")
                    {
                        btnExpand.Image = Properties.Resources.offlline_collapse;
                    }
                    else
                    {
                        btnExpand.Image = Properties.Resources.online_collapse;
                    }
                    pnlGateway.pnlGatewayBody.Controls.Clear();
                    pnlGateway.pnlmotortileLabels = null;
                    pnlGateway.isGateWayOpen = false;
                }
                // The popup is closed only on the online path. Offline collapses leave it as it
                // is.
                closeGatewaySettingsPopup();
            }
        }

        /// <summary>
        /// Sizes the gateway body for its motors and renders the motor rows. Body height = title
        /// height + row height × motor count, using the constants of the gateway's parentForm.
        /// Example: a title of 40 and rows of 50 with 3 motors give 190; with no motors the body is
        /// only the title height.
        /// </summary>
        public void ExpandGateway(pnlGateway pnlGateway)
        {
            int channelCount = pnlGateway.gateWay.CoapMotors.Count;

            pnlGateway.pnlGatewayBody.Height = pnlGateway.parentForm.GATEWAY_MOTORS_TITLE_HEIGHT + (pnlGateway.parentForm.GATEWAY_MOTORS_INFO_HEIGHT * channelCount);
            // The total height (header + body) is stored on the header, where btnExpandClicked
            // reads it to resize the panel.
            pnlGateway.pnlGatewayHeader.gateWayPanelTotalHeight = (pnlGateway.parentForm.GATEWAY_HEADER_HEIGHT + pnlGateway.pnlGatewayBody.Height);
            renderMotorsTitleLabels(pnlGateway, pnlGateway.gateWayIndex, pnlGateway.pnlGatewayBody, channelCount);
        }


        /// <summary>
        /// Handles the static/dynamic IP toggle on a gateway header. Unchecked means static and
        /// checked means dynamic. The matching label turns black and the other grey before the
        /// handler runs.
        /// </summary>
        public void btnStaticnToggl_CheckedChanged(object sender, EventArgs e)
        {
            
            JCS.ToggleSwitch toggleSwitch = sender as JCS.ToggleSwitch;

            // The name "Initial" works as a one-time guard: the first CheckedChanged only renames
            // the switch to "Dynamic" and returns, so that event never starts an IP change.
            if(toggleSwitch.Name == "Initial")
            {
                toggleSwitch.Name = "Dynamic";
                return;
            }
            PnlGatewayHeader pnlGatewayHeader = toggleSwitch.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.pnlGateway;
            closeGatewaySettingsPopup();
            if (toggleSwitch.Checked == false)
            {
                pnlGateway.lblStatic.ForeColor = Color.FromArgb(0, 0, 0);
                pnlGateway.lblDynamic.ForeColor = Color.FromArgb(137, 150, 164);
                // The same sender is passed on, so both IP handlers depend on it being the
                // ToggleSwitch whose Parent is the PnlGatewayHeader.
                this.setStaticIPToolStripMenuItem_Click(sender, e);
            }
            else
            {
                pnlGateway.lblStatic.ForeColor = Color.FromArgb(137, 150, 164);
                pnlGateway.lblDynamic.ForeColor = Color.FromArgb(0, 0, 0);
                this.setDynamicIPToolStripMenuItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Opens the static IP dialog for this single gateway as a modal window that covers the
        /// Home form exactly, with the same size and position. The header's Parent must be the
        /// pnlGateway.
        /// </summary>
        private void setStaticIPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            JCS.ToggleSwitch toggleSwitch = sender as JCS.ToggleSwitch;
            PnlGatewayHeader pnlGatewayHeader = toggleSwitch.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;

            List<gateway> list = new List<gateway>();
            String URI = "ipconfig/set/static/";

            gateway gateway = pnlGateway.gateWay;

            closeGatewaySettingsPopup();
            list.Add(gateway);

            IPConfigView ipConfigView = new IPConfigView(list, URI, gateway.IPv4Address, true);
            ipConfigView.currentGateway = pnlGateway;
            ipConfigView.Width = this.Width;
            ipConfigView.Height = this.Height;
            ipConfigView.StartPosition = FormStartPosition.Manual;
            ipConfigView.Top = this.Top;
            ipConfigView.Left = this.Left;
            ipConfigView.ShowDialog();

        }
        /// <summary>
        /// Switches the gateway to dynamic IP without a dialog. The steps run in a fixed order with
        /// 3000 ms of sleeps in total (1000 + 1000 + 500 + 500) on the calling thread, so the form
        /// does not respond during that time.
        /// </summary>
        private void setDynamicIPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            JCS.ToggleSwitch toggleSwitch = sender as JCS.ToggleSwitch;
            PnlGatewayHeader pnlGatewayHeader = toggleSwitch.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;

            gateway gateway = pnlGateway.gateWay;
            // IP_Type is set to "Waiting" before the command is queued.
            gateway.IP_Type = "Waiting";
            gateway.insertCommand("ipconfig/set/dynamic", null);
            Thread.Sleep(1000);
            gateway.Reset_after_newipChange(gateway.IPv4Address);
            // The gateway is marked offline and removed from the list before the online count is
            // updated, so the count leaves it out.
            gateway.setStatusOfEndpoint(Utils.GatewayStatus.Offline);
            Thread.Sleep(1000);
            pnlGateway.parentForm.removeGateEayFromList(gateway, pnlGateway);
            Thread.Sleep(500);
            gateway.isNeedTogetIpCOnfiguration = true;
            Utilities.updateOnlineGatewayCount(this);
            Thread.Sleep(500);
            gateway.Reset_after_newipChange(gateway.IPv4Address);
            // The change time, the empty new address, the old address and the zeroed retry count
            // are all set before check_for_powerRecycle starts the check.
            gateway.ipCOngigurationChangedtime = DateTime.Now;
            gateway.newIpAddres_afterIpChange = "";
            gateway.OldIpAddres_beforeIpChange = gateway.IPv4Address;
            gateway.Reset_Retries_afterIpChange = 0;
            check_for_powerRecycle(gateway);
        }


        /// <summary>
        /// Sends AllMotorsOpen(0) to this header's gateway. The gateway is added to the list only
        /// if it has at least one motor, so a null or empty CoapMotors means no command is sent.
        /// </summary>
        public void moveUpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btnMoveUp = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnMoveUp.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;
            List<gateway> list = new List<gateway>();

            gateway gateway = pnlGateway.gateWay;
            if (gateway.CoapMotors != null && gateway.CoapMotors.Any())
            {
                list.Add(gateway);
            }

            foreach (gateway gw in list)
            {
                gw.AllMotorsOpen(0);
            }
        }

        /// <summary>
        /// Same pattern as the open handler, but it sends AllMotorsClose(0) to the gateway when it
        /// has motors.
        /// </summary>
        public void moveDownToolStripMenuItem_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btnMoveDown = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnMoveDown.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;

            List<gateway> list = new List<gateway>();

            gateway gateway = pnlGateway.gateWay;
            if (gateway.CoapMotors != null && gateway.CoapMotors.Any())
            {
                list.Add(gateway);
            }

            foreach (gateway gw in list)
            {
                gw.AllMotorsClose(0);
            }
        }

        /// <summary>
        /// Same pattern again, sending AllMotorsStop(0). Despite its name, this handler sends a
        /// stop command, not a close.
        /// </summary>
        public void btnCtrlCloseClicked(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            Button btnclose = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnclose.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;

            List<gateway> list = new List<gateway>();

            gateway gateway = pnlGateway.gateWay;
            if (gateway.CoapMotors != null && gateway.CoapMotors.Any())
            {
                list.Add(gateway);
            }

            foreach (gateway gw in list)
            {
                gw.AllMotorsStop(0);
            }
        }

        /// <summary>
        /// For a gateway with motors, calls AllMotorsStopandAlign five times with the arguments 1
        /// to 5 in order. Unlike the handlers above, it does not close the settings popup.
        /// </summary>
        public void stopalignStripMenuItem_Click(object sender, EventArgs e)
        {
            Button btnStopAlign = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnStopAlign.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;

            gateway gateway = pnlGateway.gateWay;
            if (gateway.CoapMotors != null && gateway.CoapMotors.Any())
            {
                for (int i = 1; i <= 5; i++)
                {
                    gateway.AllMotorsStopandAlign(i);
                }
            }
        }
        /// <summary>
        /// Opens the MotorPosition dialog over the form, titled with the gateway's IP. The dialog
        /// opens even when the gateway has no motors, and then it gets an empty list.
        /// </summary>
        public void goToToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Button btnGoTo = sender as Button;
            PnlGatewayHeader pnlGatewayHeader = btnGoTo.Parent as PnlGatewayHeader;
            pnlGateway pnlGateway = pnlGatewayHeader.Parent as pnlGateway;
            List<gateway> list = new List<gateway>();

            gateway gateway = pnlGateway.gateWay;
            if (gateway.CoapMotors != null && gateway.CoapMotors.Any())
            {
                list.Add(gateway);
            }

            MotorPosition childform = new MotorPosition(list, "Gateway:  " + gateway.IPv4Address, -1);
            childform.Width = this.Width;
            childform.Height = this.Height;
            childform.StartPosition = FormStartPosition.Manual;
            childform.Top = this.Top;
            childform.Left = this.Left;
            childform.parentForm = this;

            childform.ShowDialog();
        }

        /// <summary>
        /// Opens the rename dialog for one motor, showing its current name. The button's Parent
        /// must be the PnlMotor, and the dialog gets both this form and that panel.
        /// </summary>
        public void updateMotorNameItem_Click(object sender, EventArgs e)
        {
            List<CoapMotor> list = new List<CoapMotor>();

            Button btnNameUpdate = sender as Button;
            PnlMotor pnl = btnNameUpdate.Parent as PnlMotor;
            CoapMotor motor = pnl.motor;

            list.Add(motor);

            MotorNamePopup childform = new MotorNamePopup(list, motor.name);
            childform.Width = this.Width;
            childform.Height = this.Height;
            childform.StartPosition = FormStartPosition.Manual;
            childform.Top = this.Top;
            childform.Left = this.Left;
            childform.homeClass = this;
            childform.pnlmotor = pnl;

            childform.ShowDialog();
        }

    }

}
