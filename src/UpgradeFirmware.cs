/*
 * Runs a firmware upgrade for one gateway from a borderless popup window. Load looks up the
 * gateway by its address and lays out the controls. A file picked in OpenFileBrowserButton_Click
 * is copied to the TFTP folder and handed to gatewayFirmwareUpgrade, which resets the gateway's
 * and the form's run state, starts the TFTP service, sends the load command and enables the 500 ms
 * timer. tmr_GatewayStatus_Tick then moves from waiting for Loading, to transfer, to install. It
 * ends through finishUpgrade, which stops the timer, while picClose_Click stops the service and
 * closes the window.
 */
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Windows.Forms;

namespace BelbeZo
{
    /// <summary>
    /// Upgrades the firmware of one gateway, the single-gateway counterpart of
    /// batchFirmwareUpdatePopup. Picking a .bin file starts the run: the file is copied to the
    /// TFTP folder, the TFTP service is started, and the load and install commands go out through
    /// the same Utilities calls the batch popup uses. Progress is followed from the gateway's
    /// status (Loading, LoadingCompleted, Online), its isTFTP_* flags and its Version.
    /// </summary>
    public class UpgradeFirmware : Form
    {
        /// <summary>
        /// Supplies GwManager for the gateway lookup in Load, and its upgradeFirmwareView reference
        /// is cleared when the window closes.
        /// </summary>
        public Home parentHome;

        /// <summary>
        /// Key for getGatewayByAddress, and the address shown in the title, the log lines and the
        /// summary box.
        /// </summary>
        private string gatewayIp;
        /// <summary>
        /// Set in Load and read on every tick; its endpointStatus, isTFTP_* flags,
        /// isNewFirmwareLoaded and Version are the only progress signals this form uses.
        /// </summary>
        private gateway currentGateway;
        private BorderedTextBox txtFileName;
        private ServiceController TptpService;

        /// <summary>
        /// File name and server address are kept so the load retries in the tick send the same
        /// values as the first command.
        /// </summary>
        string firmwareFileName = "";
        string firmwareTFTPAddress = "";
        /// <summary>
        /// Version read just before the load command; a different Version while Online counts as a
        /// successful update.
        /// </summary>
        string oldfirmwareversion = "";

        /// <summary>
        /// True from the load command until the run has finished.
        /// </summary>
        bool isFirmwareUpgradeClick = false;
        /// <summary>
        /// Set the first time Loading or LoadingCompleted is seen; it separates waiting for the
        /// gateway to start loading from the file transfer stage.
        /// </summary>
        bool isLoadedStatus = false;
        /// <summary>
        /// Once true, every later tick goes to the install stage and the load branch is never
        /// entered again in this run.
        /// </summary>
        bool isInstallCommandCalled = false;
        /// <summary>
        /// Counts 500 ms status ticks in the current stage; the 240-tick limits (about 120 s)
        /// are the batch popup's.
        /// </summary>
        int StatusTimeout = 0;
        /// <summary>
        /// Number of load resends in this run, passed as the last argument of each resend.
        /// </summary>
        int retryLoad = 0;
        int retryInstall = 0;

        /// <summary>
        /// The fonts built in Load come from these families, so the collections live as long as the
        /// form does.
        /// </summary>
        System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();

        public UpgradeFirmware(Home parentHome, string ip)
        {
            this.parentHome = parentHome;
            this.gatewayIp = ip;
            // InitializeComponent must run first, since it creates the controls that Load and
            // later handlers use.
            InitializeComponent();

            // Load reads Family() from both collections; AddFontFile throws when a file is
            // missing from the startup folder.
            pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));

            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ShowIcon = false;
        }

        private void UpgradeFirmware_Load(object sender, EventArgs e)
        {
            // Looked up on Load rather than in the constructor; Load reads Version from the result
            // straight away.
            currentGateway = parentHome.GwManager.getGatewayByAddress(gatewayIp);
            // Same service name as the batch popup.
            TptpService = new ServiceController("TFTPServer");

            pnlContent.Size = new Size(600, 400);
            pnlContent.BackColor = Color.White;
            // Centres the 600 x 400 content panel; with the 932 x 484 client size this gives (166,
            // 42).
            pnlContent.Location = new Point((this.Width - pnlContent.Width) / 2, (this.Height - pnlContent.Height) / 2);

            pnlHeader.Height = 80;
            pnlHeader.Width = pnlContent.Width;
            pnlHeader.BackColor = Color.FromArgb(223, 201, 138);

            lblTitle.AutoSize = true;
            lblTitle.Font = new Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = Color.Black;
            lblTitle.Location = new Point(30, 25);
            lblTitle.Text = "Gateway:  " + gatewayIp;

            // Keeps the close icon 65 px in from the header's right edge, at x = 535, level with
            // the title.
            picClose.Location = new Point(pnlHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(picClose, "Close");

            // Alpha 185 of 255 gives the partly transparent black used by the other popups.
            pnlOverlay.Width = this.ClientRectangle.Width;
            // The overlay is stretched from its designer size of 743 x 408 to the whole client
            // area, so the darkened backdrop covers the form.
            pnlOverlay.Height = this.ClientRectangle.Height;
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);

            lblVersion.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            lblVersion.Location = new Point(35, 115);
            lblVersionValue.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
            lblVersionValue.Location = new Point(185, 115);
            lblVersionValue.Text = currentGateway.Version;

            lblFirmwareFileName.Font = new Font(pfc.Family(), 12, FontStyle.Regular);
            lblFirmwareFileName.Location = new Point(35, 175);

            // The bordered box is created here and not in the designer, so it has to be added to
            // pnlContent and brought to the front by hand.
            txtFileName = new BorderedTextBox(320, 40, 10);
            // 10 px above the label, so with the label at 175 the box starts at 165.
            txtFileName.Top = lblFirmwareFileName.Top - 10;
            txtFileName.Left = 185;
            txtFileName.Width = 320;
            txtFileName.Height = 40;
            txtFileName.BackColor = Color.White;
            txtFileName.Text = "";
            pnlContent.Controls.Add(txtFileName);
            txtFileName.BringToFront();

            // Sits 7 px below the box top (172) and 10 px to its right (185 + 320 + 10 = 515).
            OpenFileBrowserButton.Top = txtFileName.Top + 7;
            OpenFileBrowserButton.Left = txtFileName.Left + txtFileName.Width + 10;
            OpenFileBrowserButton.BringToFront();

            pgrUpdateProgress.Location = new Point(35, 245);
            // 530 px wide, leaving a 35 px margin on each side of the 600 px panel.
            pgrUpdateProgress.Size = new Size(pnlContent.Width - 70, 20);

            lblGateWayUpdatedStatusValue.Font = new Font(pfcBold.Family(), 12, FontStyle.Bold);
            lblGateWayUpdatedStatusValue.Location = new Point(0, 285);
            // Full panel width; the designer's MiddleCenter alignment centres the status text.
            lblGateWayUpdatedStatusValue.Size = new Size(pnlContent.Width, 40);
        }

        /// <summary>
        /// Picking a file starts the run. As in the batch popup, only a ".bin" extension is
        /// accepted (case-sensitive), and a file of the same name already in the TFTP folder is
        /// kept.
        /// </summary>
        private void OpenFileBrowserButton_Click(object sender, EventArgs e)
        {
            // Blocks a second file pick while a run is in progress; the flag is cleared only by
            // finishUpgrade.
            if (isFirmwareUpgradeClick)
            {
                MessageBox.Show("Please wait previous update process was not finished yet.");
                return;
            }

            DialogResult result = openFileDialogProject.ShowDialog();
            if (result == DialogResult.OK)
            {
                // SafeFileName is the name without its folder, so it is both the name sent to the
                // gateway and the name in the TFTP folder.
                string fileName = openFileDialogProject.SafeFileName;

                if (Path.GetExtension(fileName) != ".bin")
                {
                    MessageBox.Show("Please select the correct firmware file.");
                    return;
                }

                txtFileName.Text = fileName;
                try
                {
                    string destPath = "C:/ProgramData/Sydera/";
                    // The copy is skipped when the picked file already is the one in that folder,
                    // because File.Copy cannot copy a file onto itself; otherwise the overwrite
                    // flag replaces any file of the same name.
                    if (Path.GetFullPath(openFileDialogProject.FileName) != Path.GetFullPath(destPath + fileName))
                    {
                        File.Copy(openFileDialogProject.FileName, destPath + fileName, true);
                    }
                    // The address passed on as the TFTP server is the one Home.getLocalIp returns.
                    gatewayFirmwareUpgrade(fileName, Home.getLocalIp(null, 10));
                }
                catch (IOException IOex)
                {
                    // A red status also sets the bar to 100; the file name stays in the box, and
                    // the flag is untouched so another pick is possible.
                    showTxt("Error accessing the firmware file.", 2);
                    LogManager.Log.Instance.Logger.Info("TFTP - Error accessing the firmware file - " + IOex.Message);
                }
            }
        }

        /// <summary>
        /// Validates, confirms and starts a run; every early return leaves isFirmwareUpgradeClick
        /// false and the timer off, so nothing more happens until the next pick.
        /// </summary>
        private void gatewayFirmwareUpgrade(string FileName, string IpAddress)
        {
            firmwareFileName = FileName;
            firmwareTFTPAddress = IpAddress;

            // The validation failures return with no message shown.
            if (!Helpers.IsFileNameValid(firmwareFileName))
            {
                return;
            }

            if (!Helpers.IsIPAddressValid(firmwareTFTPAddress, true))
            {
                return;
            }

            if (MessageBox.Show("Are you sure you want to continue with firmware loading?",
                "FIRMWARE LOAD", MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }

            // The load command is only sent when the service reports Running, since the gateway
            // fetches the file from this machine.
            int rtn = Tftp_StartService();
            if (rtn != 1)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Service not started, rtn=" + rtn);
                showTxt(rtn == 2 ? "Tftp Service not installed." : "Error in starting Tftp Service.", 2);
                txtFileName.Text = "";
                return;
            }

            // Clears the gateway's TFTP flags and retry count so values left by an earlier run
            // cannot mark this one as sent or loaded.
            oldfirmwareversion = currentGateway.Version;
            currentGateway.isTFTP_ip_command_sent = false;
            currentGateway.isTFTP_Filename_Sent = false;
            currentGateway.isTFTP_Load_sent = false;
            currentGateway.isTFTP_install_command_sent = false;
            currentGateway.firmware_info_commands_retry = 0;
            currentGateway.isNewFirmwareLoaded = false;

            // Resets the form's own stage flags and counters, so a second run in the same window
            // starts from the first stage.
            isLoadedStatus = false;
            isInstallCommandCalled = false;
            StatusTimeout = 0;
            retryLoad = 0;
            retryInstall = 0;

            // Set here but cleared only in picClose_Click, so it stays set after finishUpgrade
            // until the window closes.
            Utilities.isFirmwareUpdateisON = true;
            LogManager.Log.Instance.Logger.Info("----- FIRMWARE UPGRADE STARTED FOR GATEWAY:" + gatewayIp + "  -----");

            // A failed or finished run leaves the bar red or green; the colour is reset before the
            // new run draws on it.
            pgrUpdateProgress.ForeColor = Color.Black;
            pgrUpdateProgress.Value = 10;
            showTxt("Sending Load Command...");

            // The first load goes through upgradeGatewayListNew; the resends in the tick use
            // upgradeGatewayList.
            Utilities.upgradeGatewayListNew(new List<gateway> { currentGateway }, 1, firmwareTFTPAddress, firmwareFileName, 1);

            pgrUpdateProgress.Value = 20;
            showTxt("Load Command Sent");

            // The timer is enabled last, so the first tick comes 500 ms after the load command,
            // with StatusTimeout at 0.
            isFirmwareUpgradeClick = true;
            tmr_GatewayStatus.Enabled = true;
        }

        /// <summary>
        /// Follows the run every 500 ms: Loading (40%, then up to 80% while the file is fetched),
        /// the end of loading (install, 80%), and Online again after the gateway restarts (100%
        /// once isNewFirmwareLoaded is set or the Version has changed). The load is resent every
        /// 50 ticks without Loading, and the install up to three times.
        /// </summary>
        private void tmr_GatewayStatus_Tick(object sender, EventArgs e)
        {
            // The timer stays off during the tick, so the message boxes below cannot let a
            // second tick run.
            tmr_GatewayStatus.Enabled = false;
            try
            {
                // The Utilities calls take a list, so the single gateway is wrapped in one.
                List<gateway> updateGateways = new List<gateway> { currentGateway };
                string status = currentGateway.endpointStatus.ToString();
                lblVersionValue.Text = currentGateway.Version;
                // Counted before any check, so the first tick of a stage sees 1.
                StatusTimeout = StatusTimeout + 1;

                if (isInstallCommandCalled == false)
                {
                    if (status == "Loading" || status == "LoadingCompleted")
                    {
                        if (isLoadedStatus == false)
                        {
                            LogManager.Log.Instance.Logger.Info("Gateway:" + gatewayIp + ";status=" + status);
                            pgrUpdateProgress.Value = 40;
                            // The first Loading or LoadingCompleted restarts the count, so the
                            // 240-tick transfer limit runs from here; when that first status is
                            // LoadingCompleted, the install is sent in this same tick.
                            StatusTimeout = 0;
                        }
                        isLoadedStatus = true;
                    }
                    else if (status == "LoadingFailed" || status == "Unknown")
                    {
                        // The LoadingFailed/Unknown check runs before the stage test, so it also
                        // ends the run during transfer.
                        finishUpgrade("Failed - LoadingFailed Status.", false);
                        return;
                    }

                    if (isLoadedStatus == false)
                    {
                        // The first check passes on tick 241, about 120 s after the load command.
                        if (StatusTimeout > 240)
                        {
                            finishUpgrade("Failed - No Loading Status.", false);
                            return;
                        }
                        // Resends fall on ticks 50, 100, 150 and 200, so at most four resends
                        // before the timeout.
                        if (StatusTimeout % 50 == 0)
                        {
                            retryLoad = retryLoad + 1;
                            Utilities.upgradeGatewayList(updateGateways, 1, firmwareTFTPAddress, firmwareFileName, retryLoad);
                            LogManager.Log.Instance.Logger.Info(gatewayIp + " - TFTP - Load Command Send RETRY=" + retryLoad);
                        }
                        showTxt(currentGateway.isTFTP_Load_sent ? "Waiting for Loading Status..." : "Load Command Sent");
                    }
                    else if (status == "Loading")
                    {
                        // The limit counts from the first Loading, so the file transfer may take
                        // up to about 120 s.
                        if (StatusTimeout > 240)
                        {
                            finishUpgrade("Failed - Fw file not transfered.", false);
                            return;
                        }
                        // Rising one step per tick, the bar goes from 40 to 80 in 40 ticks, about
                        // 20 s.
                        if (pgrUpdateProgress.Value < 80)
                        {
                            pgrUpdateProgress.Value = pgrUpdateProgress.Value + 1;
                        }
                        showTxt("File transferring in progress...");
                    }
                    else
                    {
                        // LoadingCompleted, or Online again: a discovery reply turns any status
                        // but Loading back into Online, so LoadingCompleted may not be seen.
                        currentGateway.firmware_info_commands_retry = 0;
                        // Once loading has been seen, any status other than Loading comes here;
                        // the retry count is cleared before the install goes out.
                        Utilities.installFirmwareNew(updateGateways, 1);
                        isInstallCommandCalled = true;
                        StatusTimeout = 0;
                        pgrUpdateProgress.Value = 80;
                        LogManager.Log.Instance.Logger.Info(gatewayIp + " - TFTP - Install Command Sent - status=" + status);
                        showTxt("Install Command Sent");
                    }
                }
                else
                {
                    // The install is judged after 30 ticks (about 15 s) of Online, which gives
                    // the gateway time to restart and report its firmware.
                    if (status == "Online" && StatusTimeout > 30)
                    {
                        // Either signal is enough; the Version test covers a gateway that reports
                        // its new firmware without isNewFirmwareLoaded being set.
                        if (currentGateway.isNewFirmwareLoaded || currentGateway.Version != oldfirmwareversion)
                        {
                            LogManager.Log.Instance.Logger.Info("----- FIRMWARE UPGRADED FOR GATEWAY:" + gatewayIp + " version=" + currentGateway.Version + " -----");
                            finishUpgrade("Firmware Updated.", true);
                            return;
                        }
                        // Up to three more installs, each only after another 31 ticks of Online,
                        // since every resend sets the count back to 0.
                        if (retryInstall < 3)
                        {
                            retryInstall = retryInstall + 1;
                            Utilities.installFirmware(updateGateways, 1);
                            StatusTimeout = 0;
                            LogManager.Log.Instance.Logger.Info(gatewayIp + " - TFTP - Install Command Sent RETRY=" + retryInstall);
                            showTxt("Retry Installing " + retryInstall + "...");
                            // Re-enabled here because the return skips the re-enable at the end of
                            // the tick.
                            tmr_GatewayStatus.Enabled = true;
                            return;
                        }
                    }

                    // Also reached while Online after the three resends, so a run with an
                    // unchanged Version ends here at tick 241.
                    if (StatusTimeout > 240)
                    {
                        finishUpgrade("Timeout. Please try again.", false);
                        return;
                    }

                    // Progress rises 1% every 8 ticks and stops at 95, so only a confirmed
                    // update shows 100.
                    if (StatusTimeout % 8 == 0 && pgrUpdateProgress.Value < 95)
                    {
                        // From 80, the 15 steps to 95 take 120 ticks, about 60 s.
                        pgrUpdateProgress.Value = pgrUpdateProgress.Value + 1;
                    }
                    showTxt(currentGateway.isTFTP_install_command_sent ? "Installing..." : "Install Command Sent");
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error in tmr_GatewayStatus_Tick - " + ex.Message);
            }

            // The finishUpgrade returns skip this line, so the timer stays off after a run ends;
            // an exception falls through to here and polling goes on.
            tmr_GatewayStatus.Enabled = true;
        }

        /// <summary>
        /// Ends the run with a green or red status and a message box. The TFTP service keeps
        /// running until the window closes, as in the batch popup.
        /// </summary>
        private void finishUpgrade(string status_txt, bool isUpdated)
        {
            // Stopped before the modal box, so no tick runs while the summary is open.
            tmr_GatewayStatus.Enabled = false;
            isFirmwareUpgradeClick = false;
            // Clearing the box together with isFirmwareUpgradeClick lets the next file pick start
            // a new run.
            txtFileName.Text = "";
            showTxt(status_txt, isUpdated ? 1 : 2);
            if (!isUpdated)
            {
                LogManager.Log.Instance.Logger.Info("----- FAILED - " + status_txt + " FOR GATEWAY:" + gatewayIp + " -----");
            }
            // In the failure text, "\n\r" puts the reason on its own line under the address.
            MessageBox.Show(isUpdated ? "Gateway " + gatewayIp + " was successfully updated." : "NOT UPDATED: " + gatewayIp + "\n\r" + status_txt, "UPDATE SUMMARY");
        }

        /// <summary>
        /// nColor 0 shows black text. 1 shows green and 2 shows red, and both set the bar to 100.
        /// </summary>
        private void showTxt(string status_txt, int nColor = 0)
        {
            // Any other nColor value than 1 or 2 takes the black branch and leaves the bar's value
            // and colour as they are.
            lblGateWayUpdatedStatusValue.Text = status_txt;
            if (nColor == 1)
            {
                pgrUpdateProgress.Value = 100;
                pgrUpdateProgress.ForeColor = Color.Green;
                lblGateWayUpdatedStatusValue.ForeColor = Color.Green;
            }
            else if (nColor == 2)
            {
                pgrUpdateProgress.Value = 100;
                pgrUpdateProgress.ForeColor = Color.Red;
                lblGateWayUpdatedStatusValue.ForeColor = Color.Red;
            }
            else
            {
                lblGateWayUpdatedStatusValue.ForeColor = Color.Black;
            }
            // Repaints the bar at once, so the new value shows before blocking calls such as the
            // load command that follows it in gatewayFirmwareUpgrade.
            pgrUpdateProgress.Refresh();
        }

        /// <summary>
        /// Returns 1 when the service is running, 2 when it is not installed, and 0 otherwise,
        /// like the batch popup's Tftp_StartService, whose copy is bound to that popup's fields.
        /// </summary>
        private int Tftp_StartService()
        {
            int rtnVal = 0;
            try
            {
                // Checks the service list first, since reading Status of a service that is not
                // installed throws.
                if (ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals("TFTPServer")))
                {
                    if (TptpService.Status != ServiceControllerStatus.Running)
                    {
                        TptpService.Start();
                        // Waits at most 2 s; if Running is not reached in time, WaitForStatus
                        // throws, and the catch leaves the result 0.
                        TptpService.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(2000));
                    }
                    // Read again after the wait, so a service that was already running also
                    // returns 1.
                    rtnVal = TptpService.Status == ServiceControllerStatus.Running ? 1 : 0;
                }
                else
                {
                    rtnVal = 2;
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error - In Starting Service - " + ex.Message);
            }
            return rtnVal;
        }

        /// <summary>
        /// Stops the service only if it is running; the "stopped" line is logged either way.
        /// </summary>
        private void Tftp_StopService()
        {
            try
            {
                if (TptpService.Status == ServiceControllerStatus.Running)
                {
                    TptpService.Stop();
                    TptpService.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(2000));
                }
                LogManager.Log.Instance.Logger.Info("TFTP - Service Stopped by program");
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error - In Ending Service - " + ex.Message);
            }
        }

        /// <summary>
        /// Left empty so the form paints no background of its own; after Load the overlay panel
        /// fills the whole client area.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e) { }

        /// <summary>
        /// Closing stops the status timer and the TFTP service, even during a run, and clears
        /// the firmware flag that holds back IP configuration requests.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            // The timer is stopped first, so no tick runs against a window that is closing.
            tmr_GatewayStatus.Enabled = false;
            Tftp_StopService();
            Utilities.isFirmwareUpdateisON = false;
            // Clears Home's reference to this window as it closes.
            parentHome.upgradeFirmwareView = null;
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the status timer and the tooltip, so both are disposed here.
            if (disposing && (components != null))
            {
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
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblVersionValue = new System.Windows.Forms.Label();
            this.lblFirmwareFileName = new System.Windows.Forms.Label();
            this.OpenFileBrowserButton = new System.Windows.Forms.Button();
            this.openFileDialogProject = new System.Windows.Forms.OpenFileDialog();
            this.pgrUpdateProgress = new System.Windows.Forms.ProgressBar();
            this.lblGateWayUpdatedStatusValue = new System.Windows.Forms.Label();
            this.tmr_GatewayStatus = new System.Windows.Forms.Timer(this.components);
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
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Text = "Firmware Version:";
            // 
            // lblVersionValue
            // 
            this.lblVersionValue.AutoSize = true;
            this.lblVersionValue.Name = "lblVersionValue";
            this.lblVersionValue.Text = "";
            // 
            // lblFirmwareFileName
            // 
            this.lblFirmwareFileName.AutoSize = true;
            this.lblFirmwareFileName.Name = "lblFirmwareFileName";
            this.lblFirmwareFileName.Text = "File Name:";
            // 
            // OpenFileBrowserButton
            // 
            this.OpenFileBrowserButton.BackgroundImage = global::BelbeZo.Properties.Resources.FileBrowse;
            this.OpenFileBrowserButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.OpenFileBrowserButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.OpenFileBrowserButton.Name = "OpenFileBrowserButton";
            this.OpenFileBrowserButton.Size = new System.Drawing.Size(31, 27);
            this.OpenFileBrowserButton.UseVisualStyleBackColor = true;
            this.OpenFileBrowserButton.Click += new System.EventHandler(this.OpenFileBrowserButton_Click);
            // 
            // pgrUpdateProgress
            // 
            this.pgrUpdateProgress.Name = "pgrUpdateProgress";
            this.pgrUpdateProgress.Minimum = 0;
            this.pgrUpdateProgress.Maximum = 100;
            this.pgrUpdateProgress.Value = 0;
            // 
            // lblGateWayUpdatedStatusValue
            // 
            this.lblGateWayUpdatedStatusValue.Name = "lblGateWayUpdatedStatusValue";
            this.lblGateWayUpdatedStatusValue.Text = "";
            this.lblGateWayUpdatedStatusValue.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // tmr_GatewayStatus
            // 
            this.tmr_GatewayStatus.Interval = 500;
            this.tmr_GatewayStatus.Tick += new System.EventHandler(this.tmr_GatewayStatus_Tick);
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
            this.pnlContent.Controls.Add(this.lblVersion);
            this.pnlContent.Controls.Add(this.lblVersionValue);
            this.pnlContent.Controls.Add(this.lblFirmwareFileName);
            this.pnlContent.Controls.Add(this.OpenFileBrowserButton);
            this.pnlContent.Controls.Add(this.pgrUpdateProgress);
            this.pnlContent.Controls.Add(this.lblGateWayUpdatedStatusValue);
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
            this.lblTitle.Text = "Gateway :";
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
            // UpgradeFirmware
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(932, 484);
            this.Controls.Add(this.pnlOverlay);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "UpgradeFirmware";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UpgradeFirmware";
            this.Load += new System.EventHandler(this.UpgradeFirmware_Load);
            this.pnlOverlay.ResumeLayout(false);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picClose)).EndInit();
            this.ResumeLayout(false);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblVersionValue;
        private System.Windows.Forms.Label lblFirmwareFileName;
        private System.Windows.Forms.Button OpenFileBrowserButton;
        /// <summary>
        /// No filter is set on the dialog, so the ".bin" check in the click handler is the only
        /// file type check.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialogProject;
        private System.Windows.Forms.ProgressBar pgrUpdateProgress;
        private System.Windows.Forms.Label lblGateWayUpdatedStatusValue;
        /// <summary>
        /// Its 500 ms interval is the tick length behind every limit in tmr_GatewayStatus_Tick.
        /// </summary>
        private System.Windows.Forms.Timer tmr_GatewayStatus;
        private System.Windows.Forms.Panel pnlOverlay;
        private System.Windows.Forms.Panel pnlContent;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.PictureBox picClose;
        private System.Windows.Forms.ToolTip toolTip1;
        #endregion
    }
}
