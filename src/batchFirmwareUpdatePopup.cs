/*
 * Runs a batch firmware update for gateways from a borderless popup. A background timer keeps one
 * panelGateway per gateway address in pnlGatewaysSelector. The user ticks panels and then picks a
 * .bin file, which is copied to a fixed folder. gatewayFirmwareUpgrade_Click then starts the
 * Windows service TFTPServer and sends each gateway a load command. From then on the 500 ms
 * tmr_GatewayStatus tick moves each panel through loading, file transfer and install, reading
 * endpoint status and the TFTP server's daily log. It files each address into a success or failure
 * list. When no panel is left selected, showUpdateSummary logs and shows the results.
 */
using log4net;
using BelbeZo.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using System.Timers;

namespace BelbeZo
{
    public partial class batchFirmwareUpdatePopup : Form
    {
        /// <summary>
        /// Path box built in Load rather than by the designer. It holds the chosen file name
        /// without its folder and is cleared when a run ends or fails to start.
        /// </summary>
        BorderedTextBox txtFileName;

        /// <summary>
        /// System.Timers timer that re-runs loadGateways every 2 s from construction on. Its
        /// Elapsed event runs off the UI thread, which is why the panel lookups in loadGateways go
        /// through ThreadSafeFormControlHelper.
        /// </summary>
        System.Timers.Timer updateGatewayViewTimer = null;
        private int StatusTimeout = 0;

        /// <summary>
        /// Per-run address lists keyed by the panel's IP label text. They stay null until
        /// gatewayFirmwareUpgrade_Click creates them. The timer handlers read them only while
        /// isFirmwareUpgradeClick is true, and that flag is set after the lists exist.
        /// installedGatewayIp holds successes, timoutGatewayIp holds transfer or install failures,
        /// and notLoadedGatewayIp holds gateways that never loaded or never got the file; these
        /// three feed the summary.
        /// </summary>
        List<string> installedGatewayIp;
        /// <summary>
        /// Addresses whose install command has been sent after the file was served. processTFTPLog
        /// checks this list so the install goes out once per run.
        /// </summary>
        List<string> servedGatewayIp;
        List<string> loadededGatewayIp;
        /// <summary>
        /// Addresses whose log showed Blocks Served. processTFTPLog then treats the transfer as
        /// done without reading the log again.
        /// </summary>
        List<string> blocksServerdGatewayIp;
        List<string> timoutGatewayIp;
        List<string> notLoadedGatewayIp;

        /// <summary>
        /// Panels handed to Tftp_StopService while other panels were still loading. It is emptied
        /// whenever the service is started or stopped.
        /// </summary>
        private List<panelGateway> firmwareUpdateCompletedGateways;
        /// <summary>
        /// True while a run is active. It gates both timer handlers and blocks select-all and a new
        /// file pick until showUpdateSummary or a failed service start clears it.
        /// </summary>
        public bool isFirmwareUpgradeClick = false;
        /// <summary>
        /// Becomes true once the first load command has gone to the last selected panel, and is
        /// reset when a run ends or fails to start.
        /// </summary>
        bool isInitialLoadCmdSend = false;

        /// <summary>
        /// File name and TFTP server address of the current run, kept so the status tick can resend
        /// load commands with the same values.
        /// </summary>
        string firmwareFileName = "";
        string firmwareTFTPAddress = "";

        public Home parentHome;

        /// <summary>
        /// Panels currently ticked. The select-all handler keeps it in step, and the run ends when
        /// it becomes empty (see showUpdateSummary).
        /// </summary>
        public List<panelGateway> selectedPanelGateways = new List<panelGateway>();

        /// <summary>
        /// Snapshot of the selection taken at run start, in reverse order. Both timers iterate this
        /// list, so a panel unticked when it finishes stays tracked until the summary.
        /// </summary>
        private List<panelGateway> tempselectedPanelGateways = new List<panelGateway>();

        /// <summary>
        /// Private font collections. pfc supplies the regular face used for every font set in Load.
        /// </summary>
        private System.Drawing.Text.PrivateFontCollection pfc = new System.Drawing.Text.PrivateFontCollection();
        private System.Drawing.Text.PrivateFontCollection pfcBold = new System.Drawing.Text.PrivateFontCollection();
        private System.Drawing.Text.PrivateFontCollection pfcItalic = new System.Drawing.Text.PrivateFontCollection();

        /// <summary>
        /// Controller for the TFTPServer Windows service, created in Load. Every start and stop
        /// goes through it.
        /// </summary>
        private ServiceController TptpService;

        /// <summary>
        /// Start time of the current run. Tftp_ParseLogFile ignores log lines stamped earlier than
        /// this.
        /// </summary>
        private DateTime StartDateTime;

        /// <summary>
        /// Builds the designer controls, loads the bundled fonts, creates empty selection lists and
        /// starts the 2 s gateway refresh timer. Everything else is sized and placed in Load.
        /// </summary>
        public batchFirmwareUpdatePopup(Home parentHome)
        {
            this.parentHome = parentHome;


            InitializeComponent();

            // AddFontFile fails if the font file is missing next to the executable. Family() is
            // used throughout Load.
            pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));


            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            ShowIcon = false;

            selectedPanelGateways = new List<panelGateway>();
            tempselectedPanelGateways = new List<panelGateway>();

            firmwareUpdateCompletedGateways = new List<panelGateway>();

            // Elapsed fires every 2000 ms on a thread-pool thread. DetailedUserInterfaceTimerTask
            // stops and restarts the timer around each pass.
            updateGatewayViewTimer = new System.Timers.Timer(2000);
            updateGatewayViewTimer.Elapsed += new ElapsedEventHandler(DetailedUserInterfaceTimerTask);
            updateGatewayViewTimer.Start();
        }

        /// <summary>
        /// Leaving the body empty skips the base background paint, so the form erases nothing
        /// behind its child controls.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Sizes and places everything at runtime, overriding most designer geometry. It then fills
        /// the gateway list and puts every gateway in verbose logging. tmr_GatewayStatus is enabled
        /// here, but its tick does no work until isFirmwareUpgradeClick is set.
        /// </summary>
        private void batchFirmwareUpdatePopup_Load(object sender, EventArgs e)
        {
            // Extra horizontal offset for narrow windows. Example: a client width of 700 gives
            // (800 - 700 + 100) / 2 = 100 px, while 800 or wider gives 0.
            int shiftRight = 0;
            if (ClientRectangle.Width < 800)
            {
                shiftRight = (800 - ClientRectangle.Width + 100 ) / 2;
            }

            Label lblSelectAll;

            tmr_GatewayStatus.Enabled = true;
            
            // Bound by service name only. Whether the service exists is checked by
            // Tftp_ServiceExists before each start or stop.
            TptpService = new ServiceController("TFTPServer");

            pnlOverlay.Width = ClientRectangle.Width - 10;
            pnlOverlay.Height = ClientRectangle.Height;
            pnlOverlay.AutoScroll = true;
            // A minimum scroll width of 850 makes the overlay scroll horizontally whenever it is
            // narrower than that.
            pnlOverlay.AutoScrollMinSize = new Size(850, 0);

            // The size is first set to 920 x 575 and the height then raised to 610, so the final
            // panel is 920 x 610. It is centred in the form and moved right by shiftRight.
            pnlbatchUpdate.Size = new System.Drawing.Size(920, 575);
            pnlbatchUpdate.BackColor = System.Drawing.Color.White;
            pnlbatchUpdate.Height = 610;

            pnlbatchUpdate.Location = new Point((Width - pnlbatchUpdate.Width) / 2 + shiftRight, (Height - pnlbatchUpdate.Height) / 2);

            // Alpha 185 of 255 gives a semi-opaque black veil around the white dialog.
            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);

            updateHeader.Height = 80;
            updateHeader.Width = pnlbatchUpdate.Width;
            updateHeader.BackColor = Color.FromArgb(223, 201, 138);

            pnlFirmwareSelector.Height = 80;
            pnlFirmwareSelector.Width = pnlbatchUpdate.Width;


            lblTitle.AutoSize = true;
            lblTitle.Font = new System.Drawing.Font(pfc.Family(), 20, FontStyle.Regular);
            lblTitle.ForeColor = System.Drawing.Color.Black;
            lblTitle.Location = new Point(30, 25);

            // Example: with the header 920 wide, the close icon sits at x = 855, level with the
            // title at y = 25.
            picClose.Location = new Point(updateHeader.Width - 65, lblTitle.Location.Y);
            picClose.Cursor = Cursors.Hand;            
            toolTip1.SetToolTip(picClose, "Close");

            pnlOverlay.BackColor = Color.FromArgb(185, Color.Black);



            // Caption for the select-all box, which sits at x = 30 in the same firmware selector
            // row.
            lblSelectAll = new Label();
            lblSelectAll.Text = "Select All";
            lblSelectAll.Anchor = AnchorStyles.Left;
            lblSelectAll.Width = 125;
            lblSelectAll.Height = 30;
            lblSelectAll.Top = 33;
            lblSelectAll.Left = 100;
            lblSelectAll.Font = new Font(pfc.Family(), 14, System.Drawing.FontStyle.Regular);

            pnlFirmwareSelector.Controls.Add(lblSelectAll);

            // The box is created by the designer, but its handler is attached here, so nothing
            // fires before Load. Its top is 5 px above the file-name label: 33 - 5 = 28 with the
            // designer values.
            gatewaySelectAllBox.Text = "";
            gatewaySelectAllBox.AutoSize = false;
            gatewaySelectAllBox.Location = new System.Drawing.Point(30, lblFirmwareFileName.Top - 5);
            gatewaySelectAllBox.Size = new System.Drawing.Size(50, 50);
            gatewaySelectAllBox.Appearance = Appearance.Normal;
            gatewaySelectAllBox.FlatStyle = FlatStyle.Flat;
            gatewaySelectAllBox.CheckedChanged += new System.EventHandler(gatewaySelectAllBox_changed);
            pnlFirmwareSelector.Controls.Add(gatewaySelectAllBox);


            // Positions derive from the designer label at (260, 33). The box lands at x = 375, y =
            // 23, and the browse button below it at x = 375 + 320 + 10 = 705, y = 30.
            txtFileName = new BorderedTextBox(320, 40, 10);
            txtFileName.Top = lblFirmwareFileName.Top - 10;
            txtFileName.Left = lblFirmwareFileName.Left + 115;
            txtFileName.Width = 320;
            txtFileName.Height = 40;
            txtFileName.BringToFront();
            txtFileName.BackColor = System.Drawing.Color.White;
            txtFileName.Text = "";
            pnlFirmwareSelector.Controls.Add(txtFileName);

            txtFileName.BringToFront();
            txtFileName.textBox.Focus();

            lblFirmwareFileName.Font = new Font(pfc.Family(), 14F, FontStyle.Regular);

            OpenFileBrowserButton.Top = txtFileName.Top + 7;
            OpenFileBrowserButton.Left = txtFileName.Left + txtFileName.Width + 10;
            OpenFileBrowserButton.BringToFront();

            // The gateway list fills the rest of the 610 px panel below the top 160 px, so it is
            // 450 px high and scrolls when panels overflow.
            pnlGatewaysSelector.Height = pnlbatchUpdate.Height - 160;
            pnlGatewaysSelector.Width = pnlbatchUpdate.Width;
            pnlGatewaysSelector.BackColor = System.Drawing.Color.White;
            pnlGatewaysSelector.AutoScroll = true;

            // Runs once here on the UI thread; the 2 s timer repeats it afterwards.
            loadGateways();
            enable_verbosemode();
        }

        /// <summary>
        /// Stops the timer for the duration of a pass so passes never overlap, and restarts it only
        /// when the pass completes. After one of the two caught exception types the timer stays
        /// stopped, so the list is no longer refreshed.
        /// </summary>
        private void DetailedUserInterfaceTimerTask(Object sender, ElapsedEventArgs e)
        {
            updateGatewayViewTimer.Stop();
            try
            {
                loadGateways();
                updateGatewayViewTimer.Start();
            }
            catch (InvalidOperationException invalidException)
            {
                Utils.Utilities.DEBUG_MSG(Utils.LogLevel.None, MethodBase.GetCurrentMethod().Name + " InvalidOperation Exception thrown" + invalidException.ToString(), true);
                Models.SingletonBase<LogManager.Log>.Instance.Logger.Error(invalidException.Message, invalidException);
            }
            catch (NullReferenceException nullException)
            {
                Utils.Utilities.DEBUG_MSG(Utils.LogLevel.None, MethodBase.GetCurrentMethod().Name + " Null reference exception thrown" + nullException.ToString(), true);
                Models.SingletonBase<LogManager.Log>.Instance.Logger.Error(nullException.Message, nullException);
            }
        }
       
        /// <summary>
        /// Adds a panel for each newly seen gateway that is Online, Loading or LoadingCompleted,
        /// and refreshes panels that already exist. Panels are found by control key, so a gateway
        /// matches only the panel whose Name equals its IPv4Address. Gateways are walked in
        /// descending order of CoapMotors count, so new panels are created in that order.
        /// </summary>
        private void loadGateways()
        {
            List<gateway> gateways = parentHome.GwManager.getGatewayList();
            List<gateway> sortedList = gateways.OrderByDescending(o => o.CoapMotors.Count).ToList();

            foreach (gateway g in sortedList)
            {
                // Active gateways: update the panel if it exists, otherwise create one.
                if ((g.endpointStatus == BelbeZo.Utils.GatewayStatus.Online
                    || g.endpointStatus == Utils.GatewayStatus.Loading
                    || g.endpointStatus == Utils.GatewayStatus.LoadingCompleted))
                {
                    if (ThreadSafeFormControlHelper.ControlInvokeWithBoolReturn(pnlGatewaysSelector, () => pnlGatewaysSelector.Controls.ContainsKey(g.IPv4Address)))
                    {
                        Int32 panelIndex = pnlGatewaysSelector.Controls.IndexOfKey(g.IPv4Address);
                        panelGateway pnlGateway = pnlGatewaysSelector.Controls[panelIndex] as panelGateway;
                        UpdateListItem(g, pnlGateway);
                    }
                    else
                    {
                        // renderGateway runs inside the helper's invoke, so the panel is created
                        // and added on the UI thread.
                        ThreadSafeFormControlHelper.ControlInvokeWithIntReturn(pnlGatewaysSelector, () => renderGateway(g));
                    }
                }
                else
                {                    
                    // For any other status, only an existing panel is refreshed, and only when the
                    // status is Unknown. A LoadingFailed gateway, for example, keeps its panel as
                    // last drawn, and no panel is ever created for an inactive gateway.
                    if (ThreadSafeFormControlHelper.ControlInvokeWithBoolReturn(pnlGatewaysSelector, () => pnlGatewaysSelector.Controls.ContainsKey(g.IPv4Address)) && g.endpointStatus == Utils.GatewayStatus.Unknown  )
                    {
                        Int32 panelIndex = pnlGatewaysSelector.Controls.IndexOfKey(g.IPv4Address);
                        panelGateway pnlGateway = pnlGatewaysSelector.Controls[panelIndex] as panelGateway;
                        UpdateListItem(g, pnlGateway);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the verbose log-level command to insertCommand for every gateway in the manager's
        /// list, whatever its status. It is called once, from Load.
        /// </summary>
        private void enable_verbosemode()
        {
            List<gateway> gateways = parentHome.GwManager.getGatewayList();
            List<gateway> sortedList = gateways.OrderByDescending(o => o.CoapMotors.Count).ToList();

            foreach (gateway g in sortedList)
            {
                string strGatewayCommand = "/fw/log/level/verbose";
                g.insertCommand(strGatewayCommand);
            }
        }
        /// <summary>
        /// Wraps a gateway in a new panelGateway, adds it to the list and gives it a back reference
        /// to this popup. The constant return value only fits ControlInvokeWithIntReturn; the
        /// caller ignores it.
        /// </summary>
        private int renderGateway(gateway g)
        {
            panelGateway pnlGateway = new panelGateway(g);

            pnlGatewaysSelector.Controls.Add(pnlGateway);

            pnlGateway.BringToFront();

            pnlGateway.batchFirmwareUpdatePopup = this;

            return 1;
        }

        private void UpdateListItem(gateway g, panelGateway pnlGateway)
        {
            pnlGateway.updatePanleGateway(g);
        }
        /// <summary>
        /// Unlike picClose_Click, this clears Utilities.isFirmwareUpdateisON and leaves both form
        /// timers and the TFTP service as they are.
        /// </summary>
        private void btnPopupClose_Click(object sender, EventArgs e)
        {
            Utils.Utilities.isFirmwareUpdateisON = false;
            parentHome.batchUpdatePopup = null;
            this.Close();
        }
        /// <summary>
        /// Unticks select-all without touching the panels. When the box is checked, the flag makes
        /// the handler swallow the CheckedChanged that the last line raises. When it is already
        /// unchecked, setting Checked to false raises no event, so the flag stays false and a later
        /// real click is not swallowed.
        /// </summary>
        public void unSelectSelectAllBox()
        {
            if (gatewaySelectAllBox.Checked == true)
                gatewaySelectAllBox.isNeedToIgnoreClickEvent = true;
            else if (gatewaySelectAllBox.Checked == false)
                gatewaySelectAllBox.isNeedToIgnoreClickEvent = false;

            gatewaySelectAllBox.Checked = false;
        }
        /// <summary>
        /// Handles select-all. A flagged change is swallowed and the flag reset, which is how
        /// unSelectSelectAllBox avoids unticking every panel.
        /// </summary>
        public void gatewaySelectAllBox_changed(object sender, EventArgs e)
        {

            CustomCheckBox selectCheckBox = (CustomCheckBox)sender;

            if (selectCheckBox.isNeedToIgnoreClickEvent)
            {
                selectCheckBox.isNeedToIgnoreClickEvent = false;
                return;
            }

            // During a run the box is forced back to unchecked and the user is told to wait; the
            // selection stays as it is.
            if (isFirmwareUpgradeClick)
            {
                LogManager.Log.Instance.Logger.Info("Checkbox checked action - isFirmwareUpgradeClick=true");
                selectCheckBox.Checked = false;
                MessageBox.Show("Please wait previous update process was not finished yet.");
                return;
            }
            
            if (selectCheckBox.Checked)
            {
                // Every control in pnlGatewaysSelector is cast to panelGateway. Each panel box that
                // changes is flagged before it is toggled, and this loop keeps
                // selectedPanelGateways up to date itself.
                foreach (var unselectedPanel in pnlGatewaysSelector.Controls)
                {
                    ((panelGateway)unselectedPanel).gatewaySelectBox.isNeedToIgnoreClickEvent = !((panelGateway)unselectedPanel).gatewaySelectBox.Checked;
                    ((panelGateway)unselectedPanel).gatewaySelectBox.Checked = true;
                    // The Contains check keeps the list free of duplicates when a panel was
                    // already ticked.
                    if (!selectedPanelGateways.Contains(((panelGateway)unselectedPanel)))
                    {
                        selectedPanelGateways.Add(((panelGateway)unselectedPanel));
                    }
                }
            }
            else
            {
                // Unticking mirrors the tick path: only panels that are ticked get flagged, then
                // each is removed from selectedPanelGateways if present.
                foreach (var selectedpanel in pnlGatewaysSelector.Controls)
                {
                    ((panelGateway)selectedpanel).gatewaySelectBox.isNeedToIgnoreClickEvent = ((panelGateway)selectedpanel).gatewaySelectBox.Checked;
                    ((panelGateway)selectedpanel).gatewaySelectBox.Checked = false;
                    if (selectedPanelGateways.Contains(((panelGateway)selectedpanel)))
                    {
                        selectedPanelGateways.Remove(((panelGateway)selectedpanel));
                    }
                }
            }

        }

        /// <summary>
        /// Stops all three timers before the service, so no tick sends new commands during
        /// shutdown. Passing null makes Tftp_StopService stop the service without waiting for any
        /// gateway. The popup then drops its parent reference and closes.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {           
            updateGatewayViewTimer.Stop();
            tmr_GatewayStatus.Enabled = false;
            tmr_TftpLogReader.Enabled = false;
            Tftp_StopService(null);
            parentHome.batchUpdatePopup = null;
            this.Close();
        }

        /// <summary>
        /// Gateways must be ticked first and no run may be active. Only then is the file dialog
        /// shown.
        /// </summary>
        private void OpenFileBrowserButton_Click(object sender, EventArgs e)
        {
            if (selectedPanelGateways.Count == 0)
            {
                MessageBox.Show("Please select the gateways to be upgrade and then select the firmware file.");
                return;
            }

            if (isFirmwareUpgradeClick)
            {
                MessageBox.Show("Please wait previous update process was not finished yet.");
                return;
            }

            string fileName = txtFileName.Text;

            DialogResult result = openFileDialogProject.ShowDialog();
            if (result == DialogResult.OK)
            {
                fileName = openFileDialogProject.SafeFileName;

                // The test is case-sensitive: a name ending in .bin passes, but one ending in .BIN
                // is rejected.
                string extension = System.IO.Path.GetExtension(fileName);

                if (extension != ".bin")
                {
                    MessageBox.Show("Please select the correct firmware file.");
                    return;
                }

                txtFileName.Text = fileName;
                try
                {
                    string destPath = "C:/ProgramData/Sydera/";
                    // An older file of the same name in the served folder is overwritten, unless
                    // the picked file is that file itself.
                    if (Path.GetFullPath(openFileDialogProject.FileName) != Path.GetFullPath(destPath + fileName))
                    {
                        File.Copy(openFileDialogProject.FileName, destPath + fileName, true);
                    }                                        
                    // SafeFileName is the bare name, so the run is started with the name only. The
                    // server address comes from Home.getLocalIp, and the list passed is the live
                    // selection.
                    gatewayFirmwareUpgrade_Click(fileName, Home.getLocalIp(null, 10), selectedPanelGateways);
                }
                catch (IOException IOex)
                {
                    // A failed copy marks every selected panel red with its bar at 100, and no run
                    // starts.
                    foreach (panelGateway item in selectedPanelGateways)
                    {
                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Error accessing the firmware file.", 2);
                    }
                    LogManager.Log.Instance.Logger.Info("TFTP - Error accessing the firmware file - " + IOex.Message);
                }
            }
        }
        /// <summary>
        /// Starts a run. An invalid name or address, or a No answer, returns without a message.
        /// Otherwise it clears the TFTP log, starts the service, and resets all per-run lists and
        /// per-panel and per-gateway flags. It then sends each gateway its first load command, and
        /// the status timer carries on from there. Any exception is only logged.
        /// </summary>
        public void gatewayFirmwareUpgrade_Click(string FileName, string IpAddress, List<panelGateway> selectedPanelGateways)
        {
            try
            {
                firmwareFileName = "";
                firmwareTFTPAddress = "";

                DialogResult mbox = DialogResult.No;
                int itemCount = 0;

                firmwareFileName = FileName;
                firmwareTFTPAddress = IpAddress;
                
                if (!Helpers.IsFileNameValid(firmwareFileName))
                {
                    return;
                }

                if (!Helpers.IsIPAddressValid(firmwareTFTPAddress, true))
                {
                    return;
                }
           

                mbox = MessageBox.Show("Are you sure you want to continue with firmware loading?",
                    "FIRMWARE LOAD", MessageBoxButtons.YesNo);
                if (mbox == DialogResult.No)
                {
                    return;
                }

                // The selection passed in is checked only now, after the confirmation.
                if (selectedPanelGateways.Count > 0)
                {
                    // Emptying today's log before the service starts keeps earlier transfers out
                    // of the parse; StartDateTime, set below, filters the rest.
                    Tftp_ClearLogFile();

                    isFirmwareUpgradeClick = false;
                    isInitialLoadCmdSend = false;

                    // Returns 1 when the service is running, 2 when it is not installed and 0 when
                    // it failed to start. The same value then decides every panel's branch in the
                    // loop below.
                    int rtn = Tftp_StartService();

                    List<gateway> updateGateways = new List<gateway>();

                    installedGatewayIp = new List<string>();
                    servedGatewayIp = new List<string>();
                    loadededGatewayIp = new List<string>();
                    blocksServerdGatewayIp = new List<string>();

                    timoutGatewayIp = new List<string>();
                    notLoadedGatewayIp = new List<string>();

                    tmr_TftpLogReader.Enabled = false;

                    // Set before any load command goes out, so every log line of this run is
                    // stamped at or after it.
                    StartDateTime = DateTime.Now;

                    // From here the 500 ms status timer starts working through the snapshot
                    // panels.
                    isFirmwareUpgradeClick = true;
                    tmr_GatewayStatus.Enabled = true;

                    // This first pass resets each panel's flags and progress and copies it into
                    // the snapshot. The loop below resets them again and adds the per-gateway
                    // flags.
                    tempselectedPanelGateways.Clear();
                    foreach (var selectedpanel in selectedPanelGateways)
                    {
                        selectedpanel.pgrUpdateProgress.Visible = true;
                        selectedpanel.pgrUpdateProgress.Value = 0;
                        selectedpanel.pgrUpdateProgress.Update();
                        selectedpanel.pgrUpdateProgress.Refresh();
                        selectedpanel.lblGateWayUpdatedStatusValue.Text = "Firmware Update Started";
                        selectedpanel.lblGateWayUpdatedStatusValue.ForeColor = Color.Black;

                        selectedpanel.isInstallCommandCalled = false;
                        selectedpanel.isFirmwareTransferedStatus = false;
                        selectedpanel.isLoadCommandSent = false;
                        selectedpanel.isLoadedStatus = false;
                        selectedpanel.isLoadProcessComplete = false;
                        selectedpanel.StatusTimeout = 0;
                        selectedpanel.LoadTimeout = 0;
                        selectedpanel.LoadCompleteTimeout = 0;
                        selectedpanel.isInstallSendFromTimeout = false;                        
                        selectedpanel.isInstallSendFromVerCompare = false;
                        Application.DoEvents();

                        tempselectedPanelGateways.Add(selectedpanel);
                    }
                    Application.DoEvents();
                    // Reversing the snapshot makes the run and both timers handle panels in the
                    // reverse of selectedPanelGateways order.
                    tempselectedPanelGateways.Reverse();

                    Utilities.isFirmwareUpdateisON = true;

                    foreach (panelGateway item in tempselectedPanelGateways)
                    {
                        // The panel's IP label text is the lookup key used throughout the run.
                        gateway foundGateway = parentHome.GwManager.getGatewayByAddress(item.lblGateWayIpAddress.Text);

                        // updateGateways holds only this gateway. It is added here and removed at
                        // the end of each pass, so each send below targets one gateway.
                        updateGateways.Add(foundGateway);

                        // The version before the update is kept for the install retry log line.
                        item.oldfirmwareversion = foundGateway.Version;

                        itemCount++;
                        item.lblGateWayFirmwareFilename.Text = foundGateway.Version;
                        item.lblGateWayUpdatedStatusValue.Text = "Firmware Update Started";
                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Firmware Update Started");
                        item.lblFirmwareStatus.Visible = true;
                        item.pgrUpdateProgress.Value = 0;
                        item.pgrUpdateProgress.Visible = true;
                        item.isLoadedStatus = false;
                        item.isFirmwareTransferedStatus = false;
                        item.StatusTimeout = 0;
                        item.LoadTimeout = 0;
                        item.LoadCompleteTimeout = 0;
                        item.isInstallSendFromTimeout = false;
                        item.isInstallCommandCalled = false;
                        item.isLoadCommandSent = false;
                        item.isLoadProcessComplete = false;
                        foundGateway.isTFTP_ip_command_sent = false;
                        foundGateway.isTFTP_Filename_Sent = false;
                        foundGateway.isTFTP_Load_sent = false;
                        foundGateway.isTFTP_install_command_sent = false;
                        foundGateway.firmware_info_commands_retry = 0;
                        foundGateway.isNewFirmwareLoaded = false;

                        LogManager.Log.Instance.Logger.Info("----- FIRMWARE UPGRADE STARTED FOR GATEWAY:" + item.lblGateWayIpAddress.Text + "  -----");

                        item.pgrUpdateProgress.Value = 10;
                        item.pgrUpdateProgress.Update();
                        item.pgrUpdateProgress.Refresh();
                        Application.DoEvents();

                        // With the service running, the load command goes out with the server
                        // address, the file name and this panel's 1-based position in the run.
                        // Example: three panels get positions 1, 2 and 3, and isInitialLoadCmdSend
                        // becomes true at the third.
                        if (rtn == 1)
                        {
                            LogManager.Log.Instance.Logger.Info("TFTP - Service Started");

                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Sending Load Command...");

                            Utilities.upgradeGatewayListNew(updateGateways, 1, firmwareTFTPAddress, firmwareFileName, itemCount);
                            LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Load Command Send;status=" + foundGateway.endpointStatus.ToString());

                            // isLoadCommandSent is what makes tmr_GatewayStatus pick this panel
                            // up.
                            item.isLoadCommandSent = true;
                            item.pgrUpdateProgress.Value = 20;
                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Load Command Sent");

                            if (itemCount >= selectedPanelGateways.Count)
                            {
                                isInitialLoadCmdSend = true;
                            }
                        }
                        else if (rtn == 2)
                        {
                            // Without the service, each panel is marked red and the run flags are
                            // cleared. Since rtn is the same for every panel, all of them end
                            // here.
                            LogManager.Log.Instance.Logger.Info("TFTP - Service not installed");

                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Tftp Service not installed.", 2);
                            tmr_TftpLogReader.Enabled = false;
                            tmr_GatewayStatus.Enabled = false;
                            isFirmwareUpgradeClick = false;
                            isInitialLoadCmdSend = false;
                            txtFileName.Text = "";
                        }
                        else
                        {
                            LogManager.Log.Instance.Logger.Info("TFTP - Error in Starting Tftp Service");
                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Error in starting Tftp Service.", 2);
                            tmr_TftpLogReader.Enabled = false;
                            tmr_GatewayStatus.Enabled = false;
                            isFirmwareUpgradeClick = false;
                            isInitialLoadCmdSend = false;
                            txtFileName.Text = "";
                        }

                        updateGateways.Remove(foundGateway);
                    }
                }
                else
                {
                    MessageBox.Show("Please select atleast one gateway.");
                    return;
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("gatewayFirmwareUpgrade_Click " + ex.Message);
            }
        }



        /// <summary>
        /// Sets a panel's status text and colours and forces the bar to repaint. nColor 1 means
        /// success (green, bar at 100), 2 means failure (red, bar at 100), and anything else gives
        /// black text with the bar untouched. With isFtpStatus true the label and colours are left
        /// alone and only the repaint runs, so the status tick can refresh without overwriting the
        /// text.
        /// </summary>
        public void showTxt(Label lblCurrentStatus, ProgressBar pgrUpdateProgress, string status_txt, int nColor = 0, bool isFtpStatus = false)
        {
            if (isFtpStatus == false)
            {
                lblCurrentStatus.Text = status_txt;
                if (nColor == 1)
                {
                    pgrUpdateProgress.Value = 100;
                    pgrUpdateProgress.ForeColor = Color.Green;
                    lblCurrentStatus.ForeColor = Color.Green;
                }
                else if (nColor == 2)
                {
                    pgrUpdateProgress.Value = 100;
                    pgrUpdateProgress.ForeColor = Color.Red;
                    lblCurrentStatus.ForeColor = Color.Red;
                }
                else
                {
                    lblCurrentStatus.ForeColor = Color.Black;
                }
            }
            pgrUpdateProgress.Update();
            pgrUpdateProgress.Refresh();
            // DoEvents lets the UI paint during long loops. It also lets queued clicks and timer
            // ticks run before this method returns.
            Application.DoEvents();
        }

        #region ========================= TFTP Server =========================================

        /// <summary>
        /// Scans all installed services for the exact name TFTPServer.
        /// </summary>
        private bool Tftp_ServiceExists()
        {
            return ServiceController.GetServices().Any(serviceController => serviceController.ServiceName.Equals("TFTPServer"));
        }

        /// <summary>
        /// Returns 1 when the service ends up running and 2 when it is not installed. It returns 0
        /// when the service does not reach Running within 2 s or when any call throws. It empties
        /// the completed-gateway list first.
        /// </summary>
        private int Tftp_StartService()
        {
            int rtnVal = 0;

            try
            {
                firmwareUpdateCompletedGateways.Clear();

                if (Tftp_ServiceExists())
                {
                    if (TptpService.Status != ServiceControllerStatus.Running)
                    {
                        TimeSpan timeout = TimeSpan.FromMilliseconds(2000);

                        TptpService.Start();
                        // WaitForStatus throws when 2 s pass without Running; the catch then
                        // leaves rtnVal at 0.
                        TptpService.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }

                    if (TptpService.Status == ServiceControllerStatus.Running)
                    {
                        rtnVal = 1;
                        LogManager.Log.Instance.Logger.Info("TFTP - Service Started ");
                    }
                    else
                    {
                        LogManager.Log.Instance.Logger.Info("TFTP - Service Status - " + TptpService.Status);
                        rtnVal = 0;
                    }
                }
                else
                {
                    LogManager.Log.Instance.Logger.Info("TFTP - Service not installed");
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
        /// Stops the service once every selected panel has loaded. Given a panel, it records that
        /// panel and returns 0 while any panel in selectedPanelGateways still has isLoadedStatus
        /// false. Given null, or once all have loaded, it stops the service and returns 1, or 2 if
        /// the service is not installed, or 0 on an exception.
        /// </summary>
        private int Tftp_StopService(panelGateway completedGateway)
        {
            LogManager.Log.Instance.Logger.Info("Tftp_StopService called");

            if (completedGateway != null)
            {
                if (!firmwareUpdateCompletedGateways.Contains(completedGateway))
                    firmwareUpdateCompletedGateways.Add(completedGateway);

                bool isLoadCompleted = true;
                foreach (panelGateway item in selectedPanelGateways)
                {
                    if (item.isLoadedStatus == false)
                        isLoadCompleted = false;
                }
                if (isLoadCompleted == false)
                {
                    return 0;
                }
            }

            // The completed list is emptied before stopping, whatever the outcome.
            firmwareUpdateCompletedGateways.Clear();

            int rtnVal = 0;

            try
            {

                if (Tftp_ServiceExists())
                {
                    if (TptpService.Status == ServiceControllerStatus.Running)
                    {
                        TimeSpan timeout = TimeSpan.FromMilliseconds(2000);

                        TptpService.Stop();
                        TptpService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                    
                    // Also returns 1 when the service was already stopped.
                    rtnVal = 1;
                    LogManager.Log.Instance.Logger.Info("TFTP - Service Stopped by program");
                }
                else
                {
                    LogManager.Log.Instance.Logger.Info("TFTP - Service not installed");
                    rtnVal = 2;
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error - In Ending Service - " + ex.Message);
            }

            return rtnVal;
        }

        /// <summary>
        /// Truncates today's TFTP server log to zero length. FileShare.ReadWrite lets the open
        /// succeed while the server holds the file. A missing file is left alone, and any error is
        /// only logged.
        /// </summary>
        private void Tftp_ClearLogFile()
        {
            try
            {
                // The name follows the local date as yyyyMMdd, the same as in Tftp_ParseLogFile,
                // so both touch the same daily file.
                string fileLocation = Application.StartupPath + "\\Log\\OpenTFTPServerMT" + DateTime.Now.ToString("yyyyMMdd") + ".log";

                if (File.Exists(fileLocation))
                {

                    using (var fs = File.Open(fileLocation, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        fs.SetLength(0);
                        fs.Close();
                        LogManager.Log.Instance.Logger.Info("TFTP - Log file cleared ");
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error in Clearing Log - " + ex.Message);
            }
        }

        /// <summary>
        /// Disables itself for the pass and re-enables at the end, so ticks never stack while
        /// DoEvents pumps messages. For each snapshot panel not yet timed out or served, it parses
        /// the log. On Blocks Served with the gateway's upgrade status LoadCompleted, it sends the
        /// install once; a log timeout fails the panel.
        /// </summary>
        private void tmr_TftpLogReader_Tick(object sender, EventArgs e)
        {
            tmr_TftpLogReader.Enabled = false;

            string strStatus = "";

            try
            {
                int itemCount = 0;

                if (isFirmwareUpgradeClick)
                {

                    List<gateway> updateGateways = new List<gateway>();

                    foreach (panelGateway item in tempselectedPanelGateways)
                    {
                        strStatus = "";
                        gateway foundGateway = parentHome.GwManager.getGatewayByAddress(item.lblGateWayIpAddress.Text);
                        updateGateways.Add(foundGateway);
                        item.lblGateWayFirmwareFilename.Text = foundGateway.Version;
                        itemCount++;

                        // Skips panels that already failed on timeout, then panels whose install
                        // has been sent.
                        if (!(timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1))
                        {
                            if (!(servedGatewayIp.Count > 0 && servedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1))
                            {
                               int rtn = Tftp_ParseLogFile(item, ref strStatus, item.pgrUpdateProgress, item.lblGateWayFirmwareFilename);

                                if (rtn == 1 && foundGateway.FirmwareUpgradeStatus == Utils.UpgradeStatus.LoadCompleted)
                                {
                                    if (servedGatewayIp.Count > 0 && servedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // install command call here
                                        servedGatewayIp.Add(item.lblGateWayIpAddress.Text);

                                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, strStatus);
                                        Utils.Utilities.installFirmware(updateGateways, 1);

                                        item.isInstallCommandCalled = true;
                                        LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress + " - TFTP - Install Command Sent"); 

                                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Installing...");
                                        item.StatusTimeout = 0;
                                        item.pgrUpdateProgress.Value = 80;
                                        item.pgrUpdateProgress.Update();
                                        item.pgrUpdateProgress.Refresh();
                                        item.isFirmwareTransferedStatus = true;
                                        Application.DoEvents();
                                    }
                                }
                                else if (rtn == 1 && item.isInstallCommandCalled == false)
                                {
                                    item.pgrUpdateProgress.Value = 80;
                                    item.pgrUpdateProgress.Update();
                                    item.pgrUpdateProgress.Refresh();
                                    item.isFirmwareTransferedStatus = true;

                                    LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress + " - TFTP - Waiting for LoadingCompleted Status");
                                    showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Waiting for LoadingCompleted...");
                                    Application.DoEvents();
                                }
                                else if (rtn == 2)
                                {
                                    LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress + " - TFTP - Error in Sending File - " + strStatus);
                                    LogManager.Log.Instance.Logger.Info("----- FAILED - Error in Update FOR GATEWAY:" + item.lblGateWayIpAddress.Text + " TimeOut in Sending File -----");

                                    showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Timeout in sending Fw file.", 2);

                                    if (timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        timoutGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                        // The flag is set before unticking, and
                                        // selectedPanelGateways is read right after. When the list
                                        // is empty the summary runs and the status timer is
                                        // switched off.
                                        item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                        item.gatewaySelectBox.Checked = false;
                                        if (selectedPanelGateways.Count == 0)
                                        {
                                            showUpdateSummary();
                                            tmr_GatewayStatus.Enabled = false;
                                            // Returning here skips the re-enable at the end, so
                                            // this timer also stays off.
                                            return;
                                        }
                                    }
                                }
                                else if (rtn == 0)
                                {
                                    showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, strStatus);
                                }
                                updateGateways.Remove(foundGateway);
                            }
                        }

                    }

                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error in Reading File - " + ex.Message);
            }

            tmr_TftpLogReader.Enabled = true;
        }
        /// <summary>
        /// Drives every run once per 500 ms. For each snapshot panel whose load command has gone
        /// out, it reads the gateway's endpoint status, resends load commands on a schedule and
        /// parses the TFTP log via processTFTPLog. It moves the panel through loaded, transferred
        /// and installed, failing it on timeouts. StatusTimeout and LoadTimeout count these ticks,
        /// so 240 ticks are about two minutes.
        /// </summary>
        private void tmr_GatewayStatus_Tick(object sender, EventArgs e)
        {
            // Disabled for the pass and re-enabled at the end so passes never overlap. The early
            // returns after the summary skip the re-enable, which ends the polling.
            tmr_GatewayStatus.Enabled = false;
            try
            {
                int itemCount = 0;

                if (isFirmwareUpgradeClick)
                {
                    foreach (panelGateway item in tempselectedPanelGateways)
                    {
                        if (item.isLoadCommandSent)
                        {
                            itemCount++;
                            gateway foundGateway = parentHome.GwManager.getGatewayByAddress(item.lblGateWayIpAddress.Text);
                            item.lblGateWayFirmwareFilename.Text = foundGateway.Version;

                            // Status is compared by enum name text. Loading or LoadingCompleted
                            // marks the panel loaded and lifts the bar to 40 the first time only.
                            if (foundGateway.endpointStatus.ToString() == "Loading" || (foundGateway.endpointStatus.ToString() == "LoadingCompleted"))
                            {
                                if (item.isLoadedStatus == false)
                                {
                                    item.pgrUpdateProgress.Value = 40;
                                    item.pgrUpdateProgress.Update();
                                    item.pgrUpdateProgress.Refresh();
                                    Application.DoEvents();
                                    LogManager.Log.Instance.Logger.Info("Gateway:" + item.lblGateWayIpAddress.Text.ToString() + ";status=" + foundGateway.endpointStatus.ToString());
                                }
                                item.isLoadedStatus = true;
                            }
                            else if (foundGateway.endpointStatus.ToString() == "LoadingFailed" || (foundGateway.endpointStatus.ToString() == "Unknown"))
                            {
                                // LoadingFailed or Unknown fails the panel once. The notLoaded
                                // list makes later ticks skip it, and isLoadedStatus is set as
                                // well.
                                if (notLoadedGatewayIp.Count > 0 && notLoadedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                {
                                    continue;
                                }
                                else
                                {
                                    LogManager.Log.Instance.Logger.Info("----- FAILED - (LoadingFailed or Unknown Status):" + item.lblGateWayIpAddress.Text.ToString() + ";status=" + foundGateway.endpointStatus.ToString());
                                    item.isLoadedStatus = true;
                                    showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Failed - LoadingFailed Status.", 2);
                                    notLoadedGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                    item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                    item.gatewaySelectBox.Checked = false;
                                    if (selectedPanelGateways.Count == 0)
                                    {
                                        showUpdateSummary();
                                        tmr_GatewayStatus.Enabled = false;
                                        return;
                                    }
                                }
                            }

                            // Load retries at LoadTimeout 50, 100, 150 and 200, roughly every 25
                            // s, while the panel has not loaded. Each retry resets LoadTimeout to
                            // 0, so a panel that never loads is retried every 50 ticks and never
                            // reaches 70 or 240 here.
                            if ((item.LoadTimeout % 50 == 0) && (item.LoadTimeout != 0) && (item.LoadTimeout < 240))
                            {
                                if ((foundGateway.endpointStatus.ToString() != "Loading") || (foundGateway.endpointStatus.ToString() != "LoadingCompleted"))
                                {
                                    if (item.isLoadCommandSent && item.isLoadedStatus == false)
                                    {
                                        List<gateway> updateGateways = new List<gateway>();
                                        updateGateways.Add(foundGateway);
                                        Utils.Utilities.upgradeGatewayList(updateGateways, 1, firmwareTFTPAddress, firmwareFileName, 1);
                                        item.isLoadCommandSent = true;
                                        item.retryLoad = item.retryLoad + 1;
                                        LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Load Command Send FROM tmr_GatewayStatus_Tick RETRY=" + item.retryLoad);
                                        updateGateways.Remove(foundGateway);
                                        item.LoadTimeout = 0;
                                    }
                                   
                                }
                            }
                            // A second retry path covers a gateway that reports Loading while the
                            // log has no line for its address. At 70, 140 and 210 ticks the load
                            // is resent with retryLoad + 1 as the last argument. It can fire only
                            // once the panel has loaded, since before that the branch above resets
                            // LoadTimeout at 50. Example: with retryLoad 0 it sends 1, then
                            // retryLoad becomes 1.
                            if ((item.LoadTimeout % 70 == 0) && (item.LoadTimeout != 0) && (item.LoadTimeout < 240))
                            {
                                LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + ";status=" + foundGateway.endpointStatus.ToString() + " - item.isFirmwareTransferStarted=" + item.isFirmwareTransferStarted.ToString()); 

                                if (foundGateway.endpointStatus.ToString() == "Loading" && item.isFirmwareTransferStarted ==false)
                                {
                                    List<gateway> updateGateways = new List<gateway>();
                                    updateGateways.Add(foundGateway);
                                    Utils.Utilities.upgradeGatewayList(updateGateways, 1, firmwareTFTPAddress, firmwareFileName, item.retryLoad + 1);
                                    item.isLoadCommandSent = true;
                                    item.retryLoad = item.retryLoad + 1;
                                    LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + ";status=" + foundGateway.endpointStatus.ToString() + " - TFTP - Load Command Send FROM tmr_GatewayStatus_Tick RETRY=" + item.retryLoad);
                                    updateGateways.Remove(foundGateway);
                                }
                            }
                            // LoadTimeout counts every tick after the load command, loaded or not.
                            // Beyond 240 no more load retries happen.
                            item.LoadTimeout = item.LoadTimeout + 1;

                            // These flags are joined as text and passed with isFtpStatus true, so
                            // they change nothing on screen; showTxt only repaints.
                            string fwUpdateStatus = item.isLoadedStatus + " " + item.isFirmwareTransferedStatus + " " + item.isInstallCommandCalled + " " + foundGateway.endpointStatus.ToString();

                            bool isPrintDebugMsg = false;
                            // Per-tick state is logged for every panel until it lands in
                            // installedGatewayIp.
                            if (installedGatewayIp.Count > 0)
                            {
                                if (installedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                    isPrintDebugMsg = false;
                                else
                                    isPrintDebugMsg = true;
                            }
                            else
                                isPrintDebugMsg = true;

                            if (isPrintDebugMsg)
                                LogManager.Log.Instance.Logger.Info("Gateway:" + (item.lblGateWayIpAddress.Text.ToString().PadRight(17, ' ')) + ";status=" + foundGateway.endpointStatus.ToString() + ";fwstatus=" + foundGateway.FirmwareUpgradeStatus.ToString()
                                    + ";isLoadedStatus=" + item.isLoadedStatus + ";isFirmwareTransferedStatus=" + item.isFirmwareTransferedStatus 
                                    + ";isInstallCommandCalled=" + item.isInstallCommandCalled + ";statusTimeout=" + item.StatusTimeout.ToString());

                            // processTFTPLog may fail the panel, set isFirmwareTransferedStatus or
                            // send the install, so the state checks below see its result in the
                            // same tick.
                            processTFTPLog(item);
                            
                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, fwUpdateStatus, 0, true);


                            // Loaded and transferred: the panel now waits for the install to take.
                            // Panels already installed or timed out are skipped.
                            if (item.isLoadedStatus && item.isFirmwareTransferedStatus)
                            {
                                if ((installedGatewayIp.Count > 0 && installedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1) || (timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1))
                                {
                                    continue;
                                }
                                else
                                {
                                    // StatusTimeout counts ticks in this stage; the install
                                    // senders reset it to 0.
                                    item.StatusTimeout = item.StatusTimeout + 1;

                                    // The check runs only once the gateway is Online again, the
                                    // install has been sent and more than 30 ticks (about 15 s)
                                    // have passed.
                                    if (foundGateway.endpointStatus.ToString() == "Online" && (item.isInstallCommandCalled) && (item.StatusTimeout > 30))
                                    {
                                        bool isFirmwareUpdated = false;

                                        // A verdict needs five firmware info retries or the
                                        // install-sent flag. Otherwise the panel falls through to
                                        // the timeout check.
                                        if (foundGateway.firmware_info_commands_retry >= 5 || foundGateway.isTFTP_install_command_sent == true)
                                        {
                                            // After an install sent from a timeout, and before the
                                            // new firmware shows up, the check runs only when
                                            // StatusTimeout is a multiple of 40. Example: after a
                                            // reset to 0, ticks 31 to 39 are skipped and tick 40
                                            // is checked.
                                            if (item.isInstallSendFromTimeout && foundGateway.isNewFirmwareLoaded == false && (item.StatusTimeout % 40 != 0))
                                                continue;
                                            
                                            // Allows up to three install retries. Setting the info
                                            // retry count to 5 and the sent flag lets the next
                                            // check qualify without new replies, and the
                                            // StatusTimeout reset starts another wait.
                                            if (foundGateway.isNewFirmwareLoaded == false && item.retryLoad < 3)
                                            {
                                                item.retryLoad = item.retryLoad + 1;
                                                List<gateway> updateGateways = new List<gateway>();
                                                updateGateways.Add(foundGateway);
                                                foundGateway.isTFTP_install_command_sent = true;
                                                foundGateway.firmware_info_commands_retry = 5;
                                                item.isInstallSendFromVerCompare = true;
                                                Utils.Utilities.installFirmware(updateGateways, 1);
                                                item.isInstallCommandCalled = true;
                                                LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Install Command Sent from - item.oldfirmwareversion-" + item.oldfirmwareversion + "current-" + foundGateway.Version + "  - Fwstatus=" + foundGateway.FirmwareUpgradeStatus + " - status=" + foundGateway.endpointStatus.ToString() );
                                                showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Retry Installing " + item.retryLoad + "...");
                                                item.StatusTimeout = 0;
                                                item.pgrUpdateProgress.Value = 80;
                                                item.pgrUpdateProgress.Update();
                                                item.pgrUpdateProgress.Refresh();
                                                item.isFirmwareTransferedStatus = true;
                                                // With isInstallSendFromTimeout set, the next
                                                // verdict comes at StatusTimeout 40, about 20 s
                                                // later.
                                                item.isInstallSendFromTimeout = true;
                                                updateGateways.Remove(foundGateway);
                                                continue;
                                            }
                                            // Reached when isNewFirmwareLoaded is true or
                                            // retryLoad has reached 3. The log line records which
                                            // of the two it was; the latter fails as a timeout.
                                            LogManager.Log.Instance.Logger.Info("----- FIRMWARE UPGRADED FOR GATEWAY:" + item.lblGateWayIpAddress.Text + " isNewFirmwareLoaded= " + foundGateway.isNewFirmwareLoaded + " -----");
                                            item.pgrUpdateProgress.Value = 100;
                                            item.pgrUpdateProgress.Refresh();
                                            item.pgrUpdateProgress.Update();
                                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, foundGateway.isNewFirmwareLoaded ? "Firmware Updated." : "Install failed. Please try again.", foundGateway.isNewFirmwareLoaded ? 1 : 2);
                                            (foundGateway.isNewFirmwareLoaded ? installedGatewayIp : timoutGatewayIp).Add(item.lblGateWayIpAddress.Text);

                                            // The panel is unticked only after its address is
                                            // filed, so the last finished panel triggers the
                                            // summary with complete lists.
                                            item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                            item.gatewaySelectBox.Checked = false;

                                            Application.DoEvents();
                                            if (selectedPanelGateways.Count == 0)
                                            {
                                                showUpdateSummary();
                                                tmr_GatewayStatus.Enabled = false;
                                                return;
                                            }
                                            continue;
                                        }
                                    }

                                    // More than 240 ticks, about two minutes, without a verdict
                                    // fails the panel as a timeout. The list check keeps it from
                                    // being failed twice.
                                    if (item.StatusTimeout > 240)
                                    {
                                        if (timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                            continue;

                                        LogManager.Log.Instance.Logger.Info("----- FAILED - StatusTimeout - Error in Update FOR GATEWAY (no Online status or install command not send):" + item.lblGateWayIpAddress.Text + "   -----");
                                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Timeout. Please try again.", 2);
                                        timoutGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                        item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                        item.gatewaySelectBox.Checked = false;

                                        if (selectedPanelGateways.Count == 0)
                                        {
                                            showUpdateSummary();
                                            tmr_GatewayStatus.Enabled = false;
                                            return;
                                        }
                                        continue;
                                    }

                                    // Every 8 ticks (4 s) the bar creeps up by 1 until it reaches
                                    // 95, so it keeps moving but never shows 100 before a verdict.
                                    // Example: from 80 it reaches 95 after 15 steps, about 60 s.
                                    if (item.StatusTimeout % 8 == 0)
                                    {
                                        if (item.pgrUpdateProgress.Value < 95)
                                        {
                                            item.pgrUpdateProgress.Value = item.pgrUpdateProgress.Value + 1;
                                            item.pgrUpdateProgress.Update();
                                            item.pgrUpdateProgress.Refresh();
                                            Application.DoEvents();
                                        }
                                    }

                                    if (item.isInstallCommandCalled)
                                    {
                                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Installing...");
                                    }

                                }
                            }
                            else if (item.isLoadedStatus)
                            {
                                // Loaded but no file yet: after 240 ticks the panel fails once as
                                // not transferred.
                                item.StatusTimeout = item.StatusTimeout + 1;
                                if (item.StatusTimeout > 240)
                                {
                                    if (notLoadedGatewayIp.Count > 0 && notLoadedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                                        continue;

                                    LogManager.Log.Instance.Logger.Info("----- FAILED - StatusTimeout - Error in Update FOR GATEWAY (Firmware file not transfered):" + item.lblGateWayIpAddress.Text + "  -----");

                                    showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Failed - Fw file not transfered.", 2);

                                    notLoadedGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                    item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                    item.gatewaySelectBox.Checked = false;

                                    if (selectedPanelGateways.Count == 0)
                                    {
                                        showUpdateSummary();
                                        tmr_GatewayStatus.Enabled = false;
                                        return;
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error in tmr_GatewayStatus_Tick - " + ex.Message);
            }

            tmr_GatewayStatus.Enabled = true;
        }

        /// <summary>
        /// Handles one panel's TFTP log state for tmr_GatewayStatus_Tick. It returns early for
        /// panels already timed out, served or not loaded, reuses a past Blocks Served result and
        /// otherwise parses the log. Once the file is served and the gateway reports
        /// LoadingCompleted, it sends the install once. While the file is served but
        /// LoadingCompleted has not arrived, it sends the install anyway on the 8th such call.
        /// </summary>
        private void processTFTPLog(panelGateway item)
        {

            string strStatus = "";

            try
            {
                int itemCount = 0;

                if (isFirmwareUpgradeClick)
                {

                    List<gateway> updateGateways = new List<gateway>();

                        strStatus = "";
                        gateway foundGateway = parentHome.GwManager.getGatewayByAddress(item.lblGateWayIpAddress.Text);
                        updateGateways.Add(foundGateway);
                        item.lblGateWayFirmwareFilename.Text = foundGateway.Version;
                        itemCount++;

                        if (timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                        {
                            updateGateways.Remove(foundGateway);
                            return;
                        }

                        if (servedGatewayIp.Count > 0 && servedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                        {
                            updateGateways.Remove(foundGateway);
                            return;
                        }

                        if (notLoadedGatewayIp.Count > 0 && notLoadedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                        {
                            updateGateways.Remove(foundGateway);
                            return;
                        }


                        int rtn = 0;
                        // Once Blocks Served has been seen for this address, rtn is 1 without
                        // reading the log again.
                        if (blocksServerdGatewayIp.Count > 0 && blocksServerdGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                        {
                            rtn = 1;
                        }
                        if (rtn == 0)
                        {
                            rtn = Tftp_ParseLogFile(item, ref strStatus, item.pgrUpdateProgress, item.lblGateWayFirmwareFilename);
                        }

                        // rtn 1 with LoadingCompleted: the address goes into servedGatewayIp
                        // before the install, so later calls return early and the install is sent
                        // once.
                        if (rtn == 1 && foundGateway.endpointStatus.ToString() == "LoadingCompleted")
                        {
                            if (servedGatewayIp.Count > 0 && servedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                            {
                                updateGateways.Remove(foundGateway);
                                return;
                            }
                            // install command call here
                            servedGatewayIp.Add(item.lblGateWayIpAddress.Text);

                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, strStatus);
                            // firmware_info_commands_retry and retryLoad restart from 0, so
                            // verification in the status tick begins a fresh count.
                            foundGateway.firmware_info_commands_retry = 0;
                            Utils.Utilities.installFirmwareNew(updateGateways, 1);
                            item.retryLoad = 0;
                            item.isInstallCommandCalled = true;
                            LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Install Command Sent - Fwstatus=" + foundGateway.FirmwareUpgradeStatus + " - status=" + foundGateway.endpointStatus.ToString());

                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Installing...");
                            item.StatusTimeout = 0;
                            item.pgrUpdateProgress.Value = 80;
                            item.pgrUpdateProgress.Update();
                            item.pgrUpdateProgress.Refresh();
                            item.isFirmwareTransferedStatus = true;
                            Application.DoEvents();
                        }
                        else if (rtn == 1 && item.isInstallCommandCalled == false)
                        {
                            // Counts calls spent served but not yet LoadingCompleted. Example:
                            // calls 1 to 7 only show the waiting text; the 8th sends the install
                            // and sets isInstallCommandCalled, after which this branch no longer
                            // matches.
                            item.LoadCompleteTimeout = item.LoadCompleteTimeout + 1;

                            item.pgrUpdateProgress.Value = 80;
                            item.pgrUpdateProgress.Update();
                            item.pgrUpdateProgress.Refresh();
                            item.isFirmwareTransferedStatus = true;

                            LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Waiting for LoadingCompleted Status");
                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Waiting for LoadingCompleted...");
                            Application.DoEvents();
                            if (item.LoadCompleteTimeout % 8 == 0)
                            {
                                // install command call here
                                foundGateway.firmware_info_commands_retry = 0;
                                Utils.Utilities.installFirmwareNew(updateGateways, 1);
                                item.retryLoad = 0;
                                item.isInstallCommandCalled = true;
                                LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Install Command Sent from - timeout - Fwstatus=" + foundGateway.FirmwareUpgradeStatus + " - status=" + foundGateway.endpointStatus.ToString());
                                showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Installing...");
                                item.StatusTimeout = 0;
                                item.pgrUpdateProgress.Value = 80;
                                item.pgrUpdateProgress.Update();
                                item.pgrUpdateProgress.Refresh();
                                item.isFirmwareTransferedStatus = true;
                                item.isInstallSendFromTimeout = true;
                            }

                        }
                        else if (rtn == 2)
                        {
                            // rtn 2 fails the panel as a timeout. It means more than three log
                            // lines without Blocks Served, a missing log file or a read error.
                            LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - Error in Sending File - " + strStatus);
                            LogManager.Log.Instance.Logger.Info("----- FAILED - Error in Update FOR GATEWAY:" + item.lblGateWayIpAddress.Text + " TimeOut in Sending File -----");

                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Timeout in sending Fw file.", 2);

                            if (timoutGatewayIp.Count > 0 && timoutGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) != -1)
                            {
                                updateGateways.Remove(foundGateway);
                                return;
                            }
                            else
                            {
                                timoutGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                item.gatewaySelectBox.Checked = false;
                                if (selectedPanelGateways.Count == 0)
                                {
                                    showUpdateSummary();
                                    tmr_GatewayStatus.Enabled = false;
                                    return;
                                }
                            }
                        }
                        else if (rtn == 0)
                        {
                            // rtn 0 shows the parser's progress text. rtn 4 matches no branch,
                            // because the parser has already shown that failure.
                            showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, strStatus);
                        }
                        updateGateways.Remove(foundGateway);
                }
            }
            catch (Exception ex)
            {
                LogManager.Log.Instance.Logger.Info("TFTP - Error in Reading File - " + ex.Message);
            }
        }

        /// <summary>
        /// Reads today's TFTP server log and reports this panel's transfer. It returns 1 when a
        /// line for the address since StartDateTime contains Blocks Served, and 2 when more than
        /// three other such lines exist, the file is missing or reading fails. It returns 4 when
        /// the panel fails for having no Loading status, and 0 otherwise. strStatus carries the
        /// text to show, and the panel's flags and the shared lists are updated along the way.
        /// </summary>
        private int Tftp_ParseLogFile(panelGateway item, ref string strStatus, ProgressBar pgrUpdateProgress, Label lblGateWayFirmwareFilename)
        {
            int rtnVal = 0;
            List<string> checkItems = new List<string>();

            string fileLocation = Application.StartupPath + "\\Log\\OpenTFTPServerMT" + DateTime.Now.ToString("yyyyMMdd") + ".log";

            try
            {
                if (File.Exists(fileLocation))
                {
                    // FileShare.ReadWrite lets the log be read while the server is still writing
                    // it.
                    using (var fs = File.Open(fileLocation, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        StreamReader sReader = new StreamReader(fs);
                        string strLine;
                        while ((strLine = sReader.ReadLine()) != null)
                        {
                            // The trailing colon stops one address from matching a longer address
                            // that begins with it.
                            if (strLine.Contains("Client " + item.lblGateWayIpAddress.Text + ":"))
                            {
                                // Set for any line naming the client, before the date filter. The
                                // status tick reads it to tell whether the transfer has begun.
                                item.isFirmwareTransferStarted = true;

                                // Characters 1 to 18 of the line are parsed as its timestamp. A
                                // line too short, or not a date, throws, and the catch returns 2.
                                string strDate = strLine.Substring(1, 18);
                                DateTime dt = DateTime.Parse(strDate);
                                if (StartDateTime <= dt)
                                {
                                    // The first Blocks Served line since the run began ends the
                                    // scan with 1 and records the address, so processTFTPLog skips
                                    // later parses.
                                    if (strLine.Contains("Blocks Served"))
                                    {
                                        rtnVal = 1;
                                        item.isFirmwareTransferedStatus = true;
                                        item.isLoadedStatus = true;
                                        item.isLoadProcessComplete = true;
                                        strStatus = "Firmware File Transferred";
                                        checkItems.Clear();
                                        sReader.Close();
                                        LogManager.Log.Instance.Logger.Info(item.lblGateWayIpAddress.Text + " - TFTP - File Transfered");

                                        blocksServerdGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                        loadededGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                        return rtnVal;
                                    }
                                    item.isFirmwareTransferedStatus = false;
                                    item.isLoadProcessComplete = false;

                                    LogManager.Log.Instance.Logger.Info("TFTP - File Transfer Log - " + strLine);
                                    // Every other line since the start counts as one attempt.
                                    checkItems.Add(strLine);

                                    loadededGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                }
                            }
                        }
                        sReader.Close();

                        // More than three attempts without Blocks Served counts as a failed
                        // transfer. Example: four lines give rtn 2, and strStatus becomes the
                        // trimmed second comma-separated field of the last line; with no comma,
                        // strStatus keeps its previous text.
                        if (checkItems.Count > 3)
                        {
                            rtnVal = 2;
                            string[] fields = checkItems[checkItems.Count - 1].Split(',');
                            if (fields.Length > 1)
                                strStatus = fields[1].Trim();

                            if (pgrUpdateProgress.Value < 80)
                            {
                                pgrUpdateProgress.Value = pgrUpdateProgress.Value + 1;
                                pgrUpdateProgress.Update();
                                pgrUpdateProgress.Refresh();
                                Application.DoEvents();
                            }

                            // The flags are set even on failure so the status tick moves on from
                            // this panel.
                            item.isLoadProcessComplete = true;
                            item.isLoadedStatus = true;
                            item.isFirmwareTransferedStatus = true;
                            return rtnVal;
                        }
                        else
                        {
                            // Three attempts or fewer means the transfer is still in progress.
                            // Example: two lines show "File transferring, Retry Count=2", while
                            // one line or none shows the plain in-progress text.
                            rtnVal = 0;
                            if (item.isLoadedStatus)
                            {
                                item.isLoadProcessComplete = false;
                                strStatus = "File transferring in progress...";
                                if (checkItems.Count > 1)
                                {
                                    strStatus = "File transferring, Retry Count=" + checkItems.Count;
                                }
                                if (pgrUpdateProgress.Value < 80)
                                {
                                    pgrUpdateProgress.Value = pgrUpdateProgress.Value + 1;
                                    pgrUpdateProgress.Update();
                                    pgrUpdateProgress.Refresh();
                                    Application.DoEvents();
                                }

                            }
                            else
                            {
                                // Not yet loaded: StatusTimeout counts these calls, and after 240
                                // the panel fails once with return 4.
                                item.isLoadProcessComplete = false;
                                strStatus = "Waiting for Loading Status...";
                                item.StatusTimeout = item.StatusTimeout + 1;
                                if (item.StatusTimeout > 240)
                                {
                                    if (notLoadedGatewayIp.IndexOf(item.lblGateWayIpAddress.Text) == -1)
                                    {
                                        LogManager.Log.Instance.Logger.Info("----- FAILED - StatusTimeout - Error in Update FOR GATEWAY (No Loading status):" + item.lblGateWayIpAddress.Text + "  -----");

                                        showTxt(item.lblGateWayUpdatedStatusValue, item.pgrUpdateProgress, "Failed - No Loading Status.", 2);

                                        notLoadedGatewayIp.Add(item.lblGateWayIpAddress.Text);
                                        item.gatewaySelectBox.isCalledAfterUpdateComplete = true;
                                        item.gatewaySelectBox.Checked = false;

                                        // No return follows the summary here, so 4 is still
                                        // returned to the caller.
                                        if (selectedPanelGateways.Count == 0)
                                        {
                                            showUpdateSummary();
                                            tmr_GatewayStatus.Enabled = false;
                                        }
                                        strStatus = "Failed - No Loading Status.";
                                        return 4;
                                    }
                                }
                            }

                        }
                    }
                }
                else
                {
                    // A missing log file for today is treated as the server not running and
                    // returns 2, which fails the panel.
                    item.isLoadProcessComplete = true;
                    rtnVal = 2;
                    strStatus = "TFTP Server not running.";
                    LogManager.Log.Instance.Logger.Info("TFTP - Service Not Running");
                }
            }
            catch (Exception ex)
            {
                rtnVal = 2;
                strStatus = "Error - " + ex.Message;
                LogManager.Log.Instance.Logger.Info("TFTP - Error - " + ex.Message);
            }

            return rtnVal;
        }

        /// <summary>
        /// Ends a run once selectedPanelGateways is empty. It logs the three result lists, clears
        /// the run flags and the file box, sets finished panels' bars to 100 and shows the summary
        /// box. With panels still selected it does nothing.
        /// </summary>
        private void showUpdateSummary()
        {
           
            if (selectedPanelGateways.Count == 0)
            {
                LogManager.Log.Instance.Logger.Info("---------- FIRMWARE UPDATE SUMMARY ----------");

                foreach (string strip in installedGatewayIp)
                {
                    LogManager.Log.Instance.Logger.Info("UPDATED GATEWAY: " + strip);
                }

                foreach (string strip in timoutGatewayIp)
                {
                    LogManager.Log.Instance.Logger.Info("TIMEOUT GATEWAY: " + strip);
                }

                foreach (string strip in notLoadedGatewayIp)
                {
                    LogManager.Log.Instance.Logger.Info("FAILED TO LOAD GATEWAY: " + strip);
                }

                LogManager.Log.Instance.Logger.Info("---------- FIRMWARE UPDATE SUMMARY ----------");

                isFirmwareUpgradeClick = false;
                isInitialLoadCmdSend = false;
                txtFileName.Text = "";

                foreach (panelGateway item in tempselectedPanelGateways)
                {
                    // Matched by status text, so only panels showing "Firmware Updated." are
                    // forced to 100.
                    if (item.lblGateWayUpdatedStatusValue.Text.Contains("Firmware Updated"))
                    {
                        item.pgrUpdateProgress.Value = 100;
                    }
                    item.pgrUpdateProgress.Update();
                    item.pgrUpdateProgress.Refresh();
                    Application.DoEvents();
                }

                showUpdateCompleteMessage();
            }
        }
        /// <summary>
        /// Shows the success message when no panel timed out or failed to load. Otherwise it lists
        /// the updated, timed-out and not-loaded addresses, each group comma-separated and the
        /// groups joined by "\n\r". Example: one updated and one timed-out gateway give two filled
        /// parts followed by an empty third.
        /// </summary>
        private void showUpdateCompleteMessage()
        {
            if (timoutGatewayIp.Count == 0 && notLoadedGatewayIp.Count == 0)
            {
                MessageBox.Show("All selected gateways were successfully updated.", "UPDATE SUMMARY");
            }
            else
            {
                string timeoutText = "";
                foreach (string strip in timoutGatewayIp)
                {
                    if (timeoutText.Length == 0)
                        timeoutText = strip;
                    else
                        timeoutText = timeoutText + ", " + strip;
                }
                if (timoutGatewayIp.Count > 0)
                    timeoutText = "TIME OUT ERROR: " + timeoutText;

                string updatedText = "";
                foreach (string strip in installedGatewayIp)
                {
                    if (updatedText.Length == 0)
                        updatedText = strip;
                    else
                        updatedText = updatedText + ", " + strip;
                }
                if (installedGatewayIp.Count > 0)
                    updatedText = "UPDATED: " + updatedText;

                string notLoadedText = "";
                foreach (string strip in notLoadedGatewayIp)
                {
                    if (notLoadedText.Length == 0)
                        notLoadedText = strip;
                    else
                        notLoadedText = notLoadedText + ", " + strip;
                }
                if (notLoadedGatewayIp.Count > 0)
                    notLoadedText = "NOT LOADED ERROR: " + notLoadedText;

                MessageBox.Show(updatedText + "\n\r" + timeoutText + "\n\r" + notLoadedText, "UPDATE SUMMARY");

            }
            // The log timer is switched off after the message box closes.
            tmr_TftpLogReader.Enabled = false;
        }


        #endregion

    }
}
