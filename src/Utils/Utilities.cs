using BelbeZo.GatewayPersistence;
using BelbeZo.LogManager;
using BelbeZo.Models;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BelbeZo.Utils
{
    /// <summary>
    /// Shared helpers of the program: debug logging, the gateway list on the Devices screen, the
    /// online count, and the firmware commands sent to gateways. Flags here are process-wide.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// True makes MulticastManager announce to the multicast group; false makes it broadcast.
        /// </summary>
        public static bool MulticastControlServerSelfDiscoveryEnabled = false;

        /// <summary>
        /// True while the batch firmware update popup is upgrading gateways; a new search or the
        /// popup's close sets it back to false.
        /// </summary>
        public static bool isFirmwareUpdateisON = false;

        /// <summary>
        /// List panels that updateGatewayListView is working on (on their UI thread).
        /// </summary>
        private static readonly List<Panel> panelsInRefresh = new List<Panel>();

        #region logging

        /// <summary>
        /// Writes msg to the program's log at the given level; with bConsole also to the console,
        /// prefixed with a timestamp. A trailing newline in msg is not doubled.
        /// </summary>
        public static void DEBUG_MSG(LogLevel level, string msg, bool bConsole)
        {
            switch (level)
            {
                case LogLevel.Error:
                    SingletonBase<Log>.Instance.Logger.Error(msg);
                    break;
                case LogLevel.Info:
                    SingletonBase<Log>.Instance.Logger.Info(msg);
                    break;
                default:
                    SingletonBase<Log>.Instance.Logger.Debug(msg);
                    break;
            }

            if (bConsole)
            {
                Console.WriteLine(GetTimestamp(DateTime.Now) + ": " + msg.TrimEnd('\r', '\n'));
            }
        }

        /// <summary>
        /// Time stamp used in log lines, e.g. "2024-05-17 14:03:07.123".
        /// </summary>
        public static string GetTimestamp(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        #endregion

        #region gateway list view

        /// <summary>
        /// True while a refresh of the gateway list is running, so the view timer skips its tick.
        /// </summary>
        public static bool IsInRefresh()
        {
            lock (panelsInRefresh)
            {
                return panelsInRefresh.Count > 0;
            }
        }

        /// <summary>
        /// Brings the list panel in line with gatewayList: rows of gateways no longer in the list
        /// are removed, an Online gateway without a row gets a new pnlGateway row, and every row
        /// is then refreshed with updatepnlGateway (which sorts, greys out offline gateways and
        /// collapses hidden ones). Gateways that never came online get no row, so a search over a
        /// whole range lists only the gateways that answered. The list is also handed to
        /// GatewayPersistenceManager for GatewayDetails.csv. Runs on the panel's UI thread; a call
        /// from another thread waits for it there.
        /// </summary>
        public static void updateGatewayListView(Panel lv, List<gateway> gatewayList, Home frm)
        {
            if (lv == null || gatewayList == null)
            {
                return;
            }

            if (lv.InvokeRequired)
            {
                ThreadSafeFormControlHelper.ControlInvoke(lv, new Action(() => updateGatewayListView(lv, gatewayList, frm)));
                return;
            }

            // updatepnlGateway pumps messages (DoEvents), which may run a queued refresh of the
            // same panel inside this one; the inner one is dropped so the rows are not changed
            // under the outer loop.
            lock (panelsInRefresh)
            {
                if (panelsInRefresh.Contains(lv))
                {
                    return;
                }
                panelsInRefresh.Add(lv);
            }

            try
            {
                // GatewayManager changes its list from other threads; work on a copy.
                List<gateway> gateways = new List<gateway>(gatewayList);

                List<pnlGateway> rows = getGatewayRows(lv);
                foreach (pnlGateway row in rows)
                {
                    if (!gateways.Contains(row.gateWay))
                    {
                        RemoveItemFromListView(lv, row);
                    }
                }

                foreach (gateway g in gateways)
                {
                    pnlGateway row = null;
                    foreach (pnlGateway r in rows)
                    {
                        if (r.gateWay == g)
                        {
                            row = r;
                            break;
                        }
                    }

                    if (row == null)
                    {
                        if (g.endpointStatus != GatewayStatus.Online)
                        {
                            continue;
                        }
                        row = new pnlGateway(g, frm);
                        lv.Controls.Add(row);
                        rows.Add(row);
                    }
                    else if (row.pnlmotortileLabels != null && row.pnlGatewayBody.Controls.Count - 1 < g.CoapMotors.Count)
                    {
                        // Motors discovered after the row was opened get their tiles too: the open
                        // row's tiles are built again from the gateway's current motors.
                        row.pnlGatewayBody.Controls.Clear();
                        row.pnlmotortileLabels = null;
                        frm.ExpandGateway(row);
                        row.Height = row.pnlGatewayHeader.gateWayPanelTotalHeight;
                    }

                    row.updatepnlGateway(g, frm);
                }

                SingletonBase<GatewayPersistenceManager>.Instance.Store(gateways);
            }
            finally
            {
                lock (panelsInRefresh)
                {
                    panelsInRefresh.Remove(lv);
                }
            }
        }

        /// <summary>
        /// Removes every gateway row from the list panel; other controls stay.
        /// </summary>
        public static void clearListView(Panel lv)
        {
            if (lv == null)
            {
                return;
            }

            ThreadSafeFormControlHelper.ControlInvoke(lv, new Action(() =>
            {
                foreach (pnlGateway row in getGatewayRows(lv))
                {
                    lv.Controls.Remove(row);
                }
            }));
        }

        /// <summary>
        /// Removes one gateway row from the list panel.
        /// </summary>
        public static void RemoveItemFromListView(Panel lv, pnlGateway item)
        {
            if (lv == null || item == null)
            {
                return;
            }

            ThreadSafeFormControlHelper.ControlInvoke(lv, new Action(() => lv.Controls.Remove(item)));
        }

        /// <summary>
        /// Shows the number of Online gateways in the form's device count label. Does nothing
        /// before the form is known (GatewayManager passes null until the first search).
        /// </summary>
        public static void updateOnlineGatewayCount(Home frm)
        {
            if (frm == null || frm.GwManager == null || frm.lblDeviceCount == null)
            {
                return;
            }

            int count = frm.GwManager.GetTotalOnlineCount();
            ThreadSafeFormControlHelper.ControlInvoke(frm.lblDeviceCount, new Action(() => frm.lblDeviceCount.Text = count.ToString()));
        }

        private static List<pnlGateway> getGatewayRows(Panel lv)
        {
            List<pnlGateway> rows = new List<pnlGateway>();
            foreach (Control c in lv.Controls)
            {
                if (c is pnlGateway)
                {
                    rows.Add((pnlGateway)c);
                }
            }
            return rows;
        }

        #endregion

        #region firmware

        /// <summary>
        /// Sends each gateway the TFTP server address, the firmware file name and the load
        /// command. The gateway echoes each ("GW got ..."), which sets its isTFTP_ip_command_sent,
        /// isTFTP_Filename_Sent and isTFTP_Load_sent flags in MessageProcessor.
        /// </summary>
        /// <param name="gateways">Gateways to load the firmware on</param>
        /// <param name="firmwareType">A FirmwareUpgradeType value; callers pass 1 (gateway)</param>
        /// <param name="tftpIp">Address of this computer's TFTP server</param>
        /// <param name="file">Firmware file name on the TFTP server</param>
        /// <param name="retry">Load attempt number, starting at 1</param>
        public static void upgradeGatewayList(List<gateway> gateways, int firmwareType, string tftpIp, string file, int retry)
        {
            foreach (gateway g in gateways)
            {
                DEBUG_MSG(LogLevel.Info, "Firmware load " + file + " from " + tftpIp + " on " + g.IPv4Address + ", attempt " + retry, true);
                sendLoadCommands(g, tftpIp, file);
            }
        }

        /// <summary>
        /// Same commands as upgradeGatewayList, for the first load of a batch.
        /// </summary>
        /// <param name="firmwareType">A FirmwareUpgradeType value; callers pass 1 (gateway)</param>
        /// <param name="itemCount">Position of the gateway in the batch, starting at 1</param>
        public static void upgradeGatewayListNew(List<gateway> gateways, int firmwareType, string tftpIp, string file, int itemCount)
        {
            foreach (gateway g in gateways)
            {
                DEBUG_MSG(LogLevel.Info, "Firmware load " + file + " from " + tftpIp + " on " + g.IPv4Address + ", gateway " + itemCount + " of the batch", true);
                sendLoadCommands(g, tftpIp, file);
            }
        }

        /// <summary>
        /// Sends each gateway the command to install the firmware it has loaded; the echo sets
        /// isTFTP_install_command_sent.
        /// </summary>
        /// <param name="firmwareType">A FirmwareUpgradeType value; callers pass 1 (gateway)</param>
        public static void installFirmware(List<gateway> gateways, int firmwareType)
        {
            foreach (gateway g in gateways)
            {
                sendInstallCommand(g, firmwareType);
            }
        }

        /// <summary>
        /// Same command as installFirmware, sent once the TFTP log shows the file served.
        /// </summary>
        public static void installFirmwareNew(List<gateway> gateways, int firmwareType)
        {
            foreach (gateway g in gateways)
            {
                sendInstallCommand(g, firmwareType);
            }
        }

        private static void sendLoadCommands(gateway g, string tftpIp, string file)
        {
            g.insertCommand("/tftp/" + tftpIp);
            g.insertCommand("/fw/file/set/" + file);
            g.insertCommand("/fw/file/load/" + file);
        }

        private static void sendInstallCommand(gateway g, int firmwareType)
        {
            DEBUG_MSG(LogLevel.Info, "Firmware install on " + g.IPv4Address, true);
            g.insertCommand("/fw/file/install/" + firmwareType);
        }

        #endregion
    }
}
