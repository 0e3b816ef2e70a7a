/*
 * Builds and drives the main window: the constructor picks the local network address from the
 * control-server multicast setting, runs the general, module and GUI initialisers and the
 * persistence and monitoring singletons, and adds the hidden drop-down panels. The Load handler
 * then loads the bundled fonts and lays out the custom title bar, left menu, search bar and
 * progress spinners by hand. Clicks, scrolls and wheel events on the main panels, and the menu
 * buttons, close the gateway settings popup. LoadProject turns a JSON project file into zones and
 * gateway devices. The search button clears the device list, recreates devices from the default IP
 * address setting and starts multicast discovery.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using BelbeZo.Models;

namespace BelbeZo
{
    public partial class Home : Form
    {
        private int LED_BAR_MAX_VAL = 20;
        private int LED_MAX30_LIMIT = 160;

        /// <summary>
        /// Written by LoadProject with the name of the last space it processed. The sensor-average
        /// handler compares against it, and btnSearch_Click passes it to getSelectedZone.
        /// </summary>
        private string LastSelectedZone = "";
        private string LastSelectedGateway = "";

        private string mcastAddress = "";
        /// <summary>
        /// Listens on every local address at multicastPort, which must be static, since a field
        /// initializer cannot read instance members.
        /// </summary>
        System.Net.IPEndPoint LocalEndPoint = new System.Net.IPEndPoint(System.Net.IPAddress.Any, multicastPort);

        int test4Cool = 100;         //test variables
        int test4Warm = 100;

        int aqBlinkRate = 500;
        int pirBlinkRate = 200;
        int alBlinkRate = 500;
        int fade_time = 120;
        int white_dim_value = 250;

        /// <summary>
        /// Null means no state recorded yet. frmMain_Resize uses it to spot a restore from
        /// Maximized to Normal.
        /// </summary>
        FormWindowState? LastWindowState = null;
        /// <summary>
        /// Starts at HOME and is the value hideAllUiPanels switches on.
        /// </summary>
        UIViewState UIState = UIViewState.HOME;

        public int GATEWAY_HEADER_HEIGHT = 83;
        public int GATEWAY_MOTORS_TITLE_HEIGHT = 43;
        public int GATEWAY_MOTORS_INFO_HEIGHT = 64;

        /// <summary>
        /// Filled from .ttf files in frmMain_Load. The bold collection is public so other code can
        /// build fonts from the same family.
        /// </summary>
        PrivateFontCollection pfc = new PrivateFontCollection();
        public PrivateFontCollection pfcBold = new PrivateFontCollection();
        PrivateFontCollection pfcItalic = new PrivateFontCollection();

        /// <summary>
        /// Both drop-down panels exist from construction, but they join the form's Controls only in
        /// the constructor, hidden.
        /// </summary>
        pnDropDownlList pnDropDownlList = new pnDropDownlList(false);
        pnSortDropDownlList pnSortDropDownlList = new pnSortDropDownlList();

        bool isPopupShow = true;

        /// <summary>
        /// Order matters: the IP setup and the settings, module and GUI initialisers run before the
        /// persistence and monitoring singletons and CreateTasks, so those steps start on
        /// configured state.
        /// </summary>
        public Home()
        {
            // Only FileNotFoundException is caught below. Any later step is skipped when it
            // throws, and any other exception type leaves the constructor.
            try
            {
                InitializeComponent();

                this.Resize += new EventHandler(frmMain_Resize);

                //Optional debug window (a Windows console only)
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                if (BelbeZo.Properties.Settings.Default.ViewDebugWindow == true )
                {
                    // The else below belongs to the inner settings check, not to the platform
                    // check, so the console window is shown (1) or hidden (0) only on Win32NT.
                    int iHandle = GetConsoleWindow();
                    ShowWindow(iHandle, 1);
                }
                else
                {
                    int iHandle = GetConsoleWindow();
                    ShowWindow(iHandle, 0);
                }

                // With no control-server multicast address configured, setLocalIp gets null.
                // Otherwise getLocalIp is called with this form and 1000.
                if(Properties.Settings.Default.ControlServerMulticastIPAddress.ToString().Length == 0)
                {
                    setLocalIp(null);
                }
                else
                {
                    getLocalIp(this, 1000);
                }

                        //Default setting file to both controller server and BelbeZo
                InitializeGeneralSettings();

                //Initialise local variables and models
                InitializeModules();

                //Initialize GUI components
                InitializeGUIComponents();

                // Both singletons are initialised after the GUI components exist and before
                // CreateTasks starts work that may use them.
                SingletonBase<GatewayPersistence.GatewayPersistenceManager>.Instance.Init();

                SingletonBase<MonitorManager.MonitoringQueue>.Instance.Init();

                CreateTasks();

                InitializeDiagnosticsToolSystemEvents();

                pnlSettings.Paint += new PaintEventHandler(pnlSettings_Paint);
                pnlSettings2.Paint += new PaintEventHandler(pnlSettings2_Paint);

                // The panels stay hidden until a drop-down opens them. Adding them to the form
                // itself lets them draw over the inner panels.
                pnDropDownlList.Visible = false;
                this.Controls.Add(pnDropDownlList);

                pnSortDropDownlList.Visible = false;
                this.Controls.Add(pnSortDropDownlList);
            }
            catch (FileNotFoundException eX)
            {
                // The error is shown to the user with the full exception text and also logged with
                // the exception.
                MessageBox.Show(this, "ERROR: CAN't FIND FILE EXCEPTION " + eX.ToString(), "ERROR", MessageBoxButtons.OK);
                SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(eX.Message, eX);
            }
        }
        /// <summary>
        /// Keeps the version label pinned near the right edge and re-runs setScroll after size or
        /// state changes, except on the step back from Maximized.
        /// </summary>
        private void frmMain_Resize(object sender, EventArgs e)
        {
            int appTitleX = 0;
            // Above 1000 px the title sits 150 px from the right edge (1360 wide gives 1210).
            // Narrower windows use a fixed 780.
            if (this.Width > 1000)
            {
                appTitleX = this.Width - 150;
            }
            else
            {
                appTitleX = 780;
            }

            lblAppTitle.Location = new System.Drawing.Point(appTitleX, 30);

            // On restore from Maximized to Normal, the recorded state is cleared and the method
            // returns without setScroll. The next Normal resize records Normal and scrolls again.
            // A null LastWindowState never equals Maximized, so it falls through.
            if (this.WindowState == FormWindowState.Normal)
            {
                if (LastWindowState == FormWindowState.Maximized)
                {
                    LastWindowState = null;

                    return;
                }
            }
            LastWindowState = this.WindowState;
            this.setScroll();
        }

        //Load initial conditions
        private void frmMain_Load(object sender, EventArgs e)
        {
            // The Log folder sits beside the executable and is created on first run.
            if (!Directory.Exists(Path.Combine(Application.StartupPath, "Log")))
            {
                Directory.CreateDirectory(Path.Combine(Application.StartupPath, "Log"));
            }

            pnlSettingsContent.Visible = false;

            // The font files must exist next to the executable; pfcBold.Family() is read below
            // and fails if the bold font did not load.
            pfc.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Regular.ttf"));
            pfcBold.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Bold.ttf"));
            pfcItalic.AddFontFile(Path.Combine(Application.StartupPath, "Karla_Italic.ttf"));

            // The start size is 1360 x 725, and the window cannot shrink below 345 x 615.
            this.MinimumSize = new Size(345, 615);
            this.Width = 1360;
            this.Height = 725;
            CenterToScreen();

            //the title is application version
            lblAppTitle.Text = "version: " + Application.ProductVersion;
            lblAppTitle.Font = new Font(pfcBold.Family(), 10, FontStyle.Bold);
            lblAppTitle.ForeColor = Color.FromArgb(137, 150, 164);
            lblAppTitle.BackColor = Color.FromArgb(243, 244, 246);
            // 1360 - 150 = 1210, the same position frmMain_Resize computes for widths above 1000.
            lblAppTitle.Location = new System.Drawing.Point(this.Width - 150, 30);
            lblAppTitle.Visible = true;

            btnAppMinimize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAppMinimize.Image = Properties.Resources.minimize2;
            btnAppMinimize.Width = 25;
            btnAppMinimize.Height = 25;
            btnAppMinimize.FlatAppearance.BorderSize = 0;
            btnAppMinimize.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnAppMinimize.FlatAppearance.MouseOverBackColor = Color.Transparent;
            // The three title-bar buttons sit at width-104, -77 and -50, so the 25 px buttons are
            // 27 px apart. All three are hidden at the end of their setup.
            btnAppMinimize.Location = new System.Drawing.Point(this.Width - 104, 20);
            btnAppMinimize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAppMinimize_MouseDown);
            btnAppMinimize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnAppMinimize_MouseUp);
            toolTip1.SetToolTip(btnAppMinimize, "Minimize");
            btnAppMinimize.Visible = false;

            btnAppMaximize.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAppMaximize.Image = Properties.Resources.maximize2;
            btnAppMaximize.Width = 25;
            btnAppMaximize.Height = 25;
            btnAppMaximize.FlatAppearance.BorderSize = 0;
            btnAppMaximize.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnAppMaximize.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnAppMaximize.Location = new System.Drawing.Point(this.Width - 77, 20);
            btnAppMaximize.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAppMaximize_MouseDown);
            btnAppMaximize.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnAppMaximize_MouseUp);
            toolTip1.SetToolTip(btnAppMaximize, "Maximize");
            btnAppMaximize.Visible = false;

            btnAppClose.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            btnAppClose.Image = Properties.Resources.close_window1;
            btnAppClose.Width = 25;
            btnAppClose.Height = 25;
            btnAppClose.FlatAppearance.BorderSize = 0;
            btnAppClose.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnAppClose.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnAppClose.Location = new System.Drawing.Point(this.Width - 50, 20);
            btnAppClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnAppClose_MouseDown);
            btnAppClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnAppClose_MouseUp);
            toolTip1.SetToolTip(btnAppClose, "Exit");
            btnAppClose.Visible = false;

            btnSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnSearch_MouseDown);
            btnSearch.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnSearch_MouseUp);
            btnSearch.Cursor = Cursors.Hand;
            toolTip1.SetToolTip(btnSearch, "Search");
            toolTip1.SetToolTip(btnHeaderHelp, "Help");

            pnlLeftMenu.BackColor = Color.FromArgb(21, 28, 36);
            pnlLeftMenu.Width = LEFT_MENU_WIDTH;
            pnlLeftMenu.Location = new System.Drawing.Point(0, 0);
            pnlLeftMenu.Height = this.Height;

            pnlLogo.Width = LEFT_MENU_WIDTH;
            pnlLogo.Height = LEFT_MENU_BTN_WIDTH;

            pnlLogo.BackColor = Color.FromArgb(250, 184, 0);
            pnlLogo.Location = new System.Drawing.Point(0, 0);
            pnlLogo.BackgroundImageLayout = ImageLayout.Center;

            imgLogo.Width = 140;
            imgLogo.Height = 38;
            // The logo is centred horizontally in the left menu. It is centred vertically in the
            // logo panel, then raised 6 px.
            imgLogo.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - imgLogo.Width) / 2 + pnlLogo.Location.X, (pnlLogo.Height - imgLogo.Height) / 2 + pnlLeftMenu.Location.Y - 6);
            imgLogo.BackgroundImageLayout = ImageLayout.None;

            btnDevices.Width = LEFT_MENU_BTN_WIDTH;
            btnDevices.Height = LEFT_MENU_BTN_HEIGHT;
            btnDevices.Text = "Devices";
            btnDevices.Font = new Font(pfcBold.Family(), 13, FontStyle.Bold);
            btnDevices.ForeColor = Color.White;
            // Each menu button is centred with (LEFT_MENU_WIDTH - width) / 2. The first sits 30 px
            // below the logo panel.
            btnDevices.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - btnDevices.Width) / 2 + pnlLogo.Location.X, pnlLogo.Height + 30);

            btnSettings.Width = LEFT_MENU_BTN_WIDTH;
            btnSettings.Height = LEFT_MENU_BTN_HEIGHT;
            btnSettings.Text = "Settings";
            btnSettings.Font = new Font(pfcBold.Family(), 13, FontStyle.Bold);
            btnSettings.ForeColor = Color.White;
            // Each next button starts 45 px below the bottom of the one above, so moving or
            // resizing one button shifts all those after it.
            btnSettings.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - btnSettings.Width) / 2 + pnlLogo.Location.X, btnDevices.Location.Y + btnDevices.Height + 45);

            btnReports.Width = LEFT_MENU_BTN_WIDTH;
            btnReports.Height = LEFT_MENU_BTN_HEIGHT;
            btnReports.Text = "Reports";
            btnReports.Font = new Font(pfcBold.Family(), 13, FontStyle.Bold);
            btnReports.ForeColor = Color.White;
            btnReports.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - btnReports.Width) / 2 + pnlLogo.Location.X, btnSettings.Location.Y + btnSettings.Height + 45);

            btnHelp.Width = LEFT_MENU_BTN_WIDTH;
            btnHelp.Height = LEFT_MENU_BTN_HEIGHT;
            btnHelp.Text = "Help";
            btnHelp.Font = new Font(pfcBold.Family(), 13, FontStyle.Bold);
            btnHelp.ForeColor = Color.White;
            btnHelp.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - btnHelp.Width) / 2 + pnlLogo.Location.X, btnReports.Location.Y + btnReports.Height + 45);

            imgUser.Width = 62;
            imgUser.Height = 62;
            // The user image is anchored 25 px above the bottom of the left menu, using the menu
            // height set from the form height above.
            imgUser.Location = new System.Drawing.Point((LEFT_MENU_WIDTH - imgUser.Width) / 2 + pnlLogo.Location.X, pnlLeftMenu.Height - imgUser.Height - 25);
            imgUser.Visible = false;

            // Both content panels start right after the left menu at the top, and
            // showScreenContent decides which one shows.
            pnlDevicesContent.Location = new System.Drawing.Point(pnlLeftMenu.Location.X + LEFT_MENU_WIDTH, 0);
            pnlSettingsContent.Location = new System.Drawing.Point(pnlLeftMenu.Location.X + LEFT_MENU_WIDTH, 0);

            lblDeviceCount.Text = "";
            // Devices is the screen shown first. lblDeviceCount is blanked until a search fills
            // it.
            currentScreen = SCREEN.Devices;
            showScreenContent(currentScreen);

            btnAdvancedSearch.Font = new Font(pfcItalic.Family(), 12, FontStyle.Italic);
            btnAdvancedSearch.ForeColor = Color.FromArgb(0, 0, 0);
            btnAdvancedSearch.BackColor = Color.FromArgb(243, 244, 246);
            btnAdvancedSearch.Text = "Advanced Search";
            btnAdvancedSearch.Cursor = Cursors.Hand;

            // The sort drop-down is placed relative to the search button: 130 px to the right and
            // 10 px higher.
            btnGatewaySort = new CustomDropdown(this, true);
            btnGatewaySort.Location = new Point(btnSearch.Location.X + 130, btnSearch.Location.Y - 10);
            btnGatewaySort.Height = 40;
            btnGatewaySort.Width = 180;
            btnGatewaySort.Visible = true;
            // Every change of the label text re-sorts the gateways through btnGatewaySortChanged.
            btnGatewaySort.lblText.TextChanged += btnGatewaySortChanged;
            pnlDeviceSearch.Controls.Add(btnGatewaySort);
            if (btnGatewaySort.Text == "") { btnGatewaySort.Text = "Sort By"; }

            // The three settings text boxes are built here in code, not in the designer, and go
            // into pnlSettings.
            txtSettings_LLDP = new BorderedTextBox(330, 40, 10);
            txtSettings_IP = new BorderedTextBox(330, 40, 10);
            txtSettings_MulticastIP = new BorderedTextBox(180, 40, 10);
            pnlSettings.Controls.Add(txtSettings_LLDP);
            pnlSettings.Controls.Add(txtSettings_IP);
            pnlSettings.Controls.Add(txtSettings_MulticastIP);

            // imgProgress gets no parent here. btnSearch_Click adds it to pnlDeviceList before
            // centring it.
            imgProgress = new PictureBox();
            imgProgress.Image = Properties.Resources.imgProgress1;
            imgProgress.Name = "imgProgress";
            imgProgress.Size = new Size(64, 64);
            imgProgress.Visible = false;

            imgDeviceCountProgress = new PictureBox();
            imgDeviceCountProgress.Image = Properties.Resources.imgProgress3;
            imgDeviceCountProgress.Name = "imgDeviceCountProgress";
            imgDeviceCountProgress.Size = new Size(20, 20);
            imgDeviceCountProgress.Visible = false;
            // With the 20 px spinner, X is the count label's X plus 20 + 10 + 16 = 46 px, with Y 1
            // px lower than the label.
            imgDeviceCountProgress.Location = new Point(lblDeviceCount.Location.X + imgDeviceCountProgress.Width + 10 + 16, lblDeviceCount.Location.Y + 1);
            imgDeviceCountProgress.BackColor = Color.Red;
            pnlDeviceSearch.Controls.Add(imgDeviceCountProgress);

            // Any click on these background panels closes the gateway settings popup.
            pnlLeftMenu.Click += new System.EventHandler(this.pnlHomeClicked);
            pnlDevicesContent.Click += new System.EventHandler(this.pnlHomeClicked);
            pnlDeviceList.Click += new System.EventHandler(this.pnlHomeClicked);
            pnlDeviceListHeader.Click += new System.EventHandler(this.pnlHomeClicked);
            pnlDeviceSearch.Click += new System.EventHandler(this.pnlHomeClicked);
            // The Scroll and MouseWheel events can share pnlHomeClicked because ScrollEventArgs
            // and MouseEventArgs derive from EventArgs.
            pnlDeviceList.Scroll += new System.Windows.Forms.ScrollEventHandler(this.pnlHomeClicked);
            pnlDeviceList.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.pnlHomeClicked);
        }

        /// <summary>
        /// Sets the image, then centres the box on the image size inside its parent, 35 px above
        /// true centre. The box must already have a parent.
        /// </summary>
        private void CenterPictureBox(PictureBox picBox, Bitmap picImage)
        {
            picBox.Image = picImage;
            // In a 800 x 600 client area with a 64 x 64 image: X = 400 - 32 = 368 and Y = 300 - 32
            // - 35 = 233.
            picBox.Location = new Point(picBox.Parent.ClientSize.Width / 2 - picImage.Width / 2, picBox.Parent.ClientSize.Height / 2 - picImage.Height / 2 - 35);
            picBox.Refresh();
        }

        /// <summary>
        /// Returns the whole file text, or an empty string on an empty name or a read failure.
        /// Callers treat an empty result as nothing to load.
        /// </summary>
        private string ReadJsonProject(string fileName)
        {
            string strJsonProject = "";

            // An empty name returns at once without touching the disk or showing a message.
            if (fileName == "") { return strJsonProject; }

            try
            {
                using (StreamReader streamReader = new StreamReader(fileName))
                {
                    strJsonProject = streamReader.ReadToEnd();
                }
            }
            catch (Exception eX)
            {
                // FileNotFoundException and DirectoryNotFoundException derive from IOException, so
                // they are tested first. Other IOExceptions get the in-use message. Any other
                // exception type shows nothing, and the empty string is returned.
                if (eX is ArgumentException || eX is ArgumentNullException || eX is FileNotFoundException || eX is DirectoryNotFoundException)
                {
                    MessageBox.Show(this, "Can't find or invalide file", "error", MessageBoxButtons.OK);
                }
                else if (eX is IOException)
                {
                    MessageBox.Show(this, "File in use by another process", "error", MessageBoxButtons.OK);
                }
            }

            // An existing but empty file also yields the empty string, which LoadProject handles
            // the same as a failed read.
            return strJsonProject;
        }

        /// <summary>
        /// Resets the system modules, then builds one zone per space in the JSON. Each listed
        /// fixture and sensor becomes a gateway device in that zone, and each accepted zone is
        /// added to the manager and the view. The file path is saved as the last loaded project
        /// only if the loop ends normally.
        /// </summary>
        private void LoadProject(string projectFile)
        {
            string zoneName = "";
            string zoneType = "General";
            string strJsonProject;
            int iNumSpaces;

            // The reset runs first, so even a failed or empty load leaves no previous zones
            // behind.
            ResetSystemModules();

            strJsonProject = ReadJsonProject(projectFile);
            if (strJsonProject == "")
            {
                return;
            }
            Utils.ProjectParser.getFloorCount(strJsonProject);
            iNumSpaces = Utils.ProjectParser.getSpaceCount(strJsonProject);
            // The whole project is rejected, before any zone is made, if its space count exceeds
            // MAX_ZONE_COUNT.
            if (iNumSpaces > MAX_ZONE_COUNT)
            {
                MessageBox.Show(this, "Maximum of " + MAX_ZONE_COUNT + " zones allowed reached", "error", MessageBoxButtons.OK);
                return;
            }

            BelbeZo.Devices.Space[] listofspaces = new BelbeZo.Devices.Space[iNumSpaces];
            listofspaces = Utils.ProjectParser.getProjectSpaces(strJsonProject);

            // The loop runs to iNumSpaces, so the array from getProjectSpaces must hold at least
            // that many spaces.
            for (int i = 0; i < iNumSpaces; i++)
            {
                zoneName = listofspaces[i].name;
                zoneType = listofspaces[i].type;
                Zone newZone = Utils.Helpers.CreateZone(zoneName, zoneType, this.zoneManager, GwManager, this); 
                // A zone that cannot be created aborts the whole load. ResetSystemModules discards
                // the zones already built, and the project path is not saved.
                if (newZone == null)
                {
                    MessageBox.Show(this, "Unable to create zones", "error", MessageBoxButtons.OK);
                    ResetSystemModules();
                    return;
                }

                if (listofspaces[i].activeFixtures != null)
                {
                    foreach (string fixtureName in listofspaces[i].activeFixtures)
                    {
                        BelbeZo.Devices.BelbeZoFixture fixture = Utils.ProjectParser.getProjectFixtureDetails(strJsonProject, fixtureName);

                        // A fixture name with no details is reported and skipped. Loading
                        // continues with the next fixture.
                        if (fixture == null)
                        {
                            Utils.Helpers.ERROR_MESSAGE("something went wrong\n");
                        }
                        else
                        {
                            gateway gw = Utils.Helpers.AddNewGatewayDevice(fixture.address, msgProcessor, newZone, GwManager);
                            // A failed gateway aborts and resets everything, as a failed zone
                            // does.
                            if (gw == null)
                            {
                                MessageBox.Show(this, "Unable to load project file", "error", MessageBoxButtons.OK);
                                ResetSystemModules();
                                return;
                            }
                            // The protocol is set to CoAPv1 only for fixtures of type
                            // PrirotecTroffer that declare it. Sensors below need only the
                            // protocol.
                            if (fixture.type == "PrirotecTroffer")
                            {
                                if (fixture.protocol == "CoAPv1")
                                {
                                    gw.Protocol = "CoAPv1";
                                }
                            }
                        }
                    }
                }

                if (listofspaces[i].activeSensors != null)
                {
                    foreach (string sensorName in listofspaces[i].activeSensors)
                    {
                        BelbeZo.Devices.BelbeZoSensor sensor = Utils.ProjectParser.getProjectSensorDetails(strJsonProject, sensorName);

                        if (sensor == null)
                        {
                            Utils.Helpers.ERROR_MESSAGE("something went wrong\n");
                        }
                        else
                        {
                            gateway gw = Utils.Helpers.AddNewGatewayDevice(sensor.address, msgProcessor, newZone, GwManager);
                            if (gw == null)
                            {
                                MessageBox.Show(this, "Unable to load project file", "error", MessageBoxButtons.OK);
                                ResetSystemModules();
                                return;
                            }
                            if (sensor.protocol == "CoAPv1")
                            {
                                gw.Protocol = "CoAPv1";
                            }
                        }
                    }
                }

                // A duplicate zone name is reported, and that space gets no view entry. The loop
                // then goes on with the next space.
                if (!zoneManager.addZone(newZone))
                {
                    MessageBox.Show(this, "Unable to add zone - duplicate name", "error", MessageBoxButtons.OK);
                    continue;
                }

                AddItemToZoneView(newZone);
            }
            // The last space processed wins, even if its zone was rejected as a duplicate. With
            // zero spaces, this stays an empty string.
            LastSelectedZone = zoneName;
            // Save persists the path in the user settings, so it survives restarts.
            Properties.Settings.Default.LastLoadedProject = projectFile;
            Properties.Settings.Default.Save();
            return;
        }

        /// <summary>
        /// Only averages for the zone named in LastSelectedZone get past the first check. The
        /// switch below takes no action for any type.
        /// </summary>
        private void zoneNewSensorAverageReceived(object sender, SensorAveEventArgs e)
        {
            string zoneName = e.zoneName;
            string type = e.type;
            string value = e.value;

            if (LastSelectedZone == zoneName)
            {
                switch (type)
                {
                    case "aq":
                        break;
                    case "al":
                        break;
                    case "ct":
                        break;
                    case "temp":
                        break;
                    case "pir":
                        break;
                    case "hum":
                        break;
                    case "pw":
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Rejects the request with a message when the current zone count plus newZoneCount would
        /// exceed MAX_ZONE_COUNT.
        /// </summary>
        private void UIAddZoneToViewList(int newZoneCount, string zoneType, string zoneName)
        {
            string selectedImg = "";
            int noImageCount = 1;

            noImageCount = newZoneCount;

            // Example: with a limit of 20, 18 current zones and 3 new ones give 21, so nothing
            // more happens.
            if((currentZoneCount + noImageCount) > MAX_ZONE_COUNT)
            {
                MessageBox.Show(this, "Maximum of 20 zones allowed","error", MessageBoxButtons.OK);
                return;
            }
            LastSelectedZone = selectedImg;
        }

        /// <summary>
        /// True when the text starts with lowercase 'e'. Null or empty gives false.
        /// </summary>
        private bool IsEnoceanSensor(string listViewSubItem)
        {
            if (String.IsNullOrEmpty(listViewSubItem))
            { return false; }
            else
            {
                // The check is case sensitive: "e12" gives true, but "E12" gives false.
                Char firstChar = listViewSubItem.First();
                if (firstChar == 'e') { return true; }
                else { return false; }
            }
        }

        private void hideAllUiPanels()
        {
            switch (UIState)
            {
                case UIViewState.WIRELESS_PAIRING:
                    break;
                case UIViewState.LOGS:
                    break;
                case UIViewState.DASHBOARD:
                    break;
                case UIViewState.DEVICEFINDER:
                    break;
                case UIViewState.WIRELESSDEVICEFINDER:
                    break;
                case UIViewState.GWFIRMWAREUPGRADE:
                    break;
                case UIViewState.CONTROLLERFIRMWAREUPGRADE:
                    break;
                case UIViewState.DEVICES:
                    break;
                case UIViewState.HOME:
                    break;
                case UIViewState.SETTINGS:
                    break;
            }
        }

        /// <summary>
        /// Creates the BelbeZo folder under the common application data folder if it is missing.
        /// Returns the CSV path inside it without creating the file.
        /// </summary>
        private static string GetFilePath()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\BelbeZo";
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
            // The path is built with backslash separators.
            return folderPath + "\\GatewayDetails.csv";
        }

        #region topbar
        /// <summary>
        /// EndProgram runs before the message loop is told to exit.
        /// </summary>
        private void btnAppClose_Click(object sender, EventArgs e)
        {
            EndProgram();

            Application.Exit();
            // Environment.Exit(0) ends the process even if foreground threads still run after
            // Application.Exit.
            System.Environment.Exit(0); //safeguard
        }

        /// <summary>
        /// Toggles between Normal and Maximized. Setting WindowState raises Resize, so
        /// frmMain_Resize re-lays out the window.
        /// </summary>
        private void btnAppMaximize_Click(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                btnAppMaximize.Image = Properties.Resources.restore;
                this.WindowState = FormWindowState.Maximized;
                // The tooltip is hidden before its text changes, so the old text does not stay on
                // screen.
                toolTip1.Hide(btnAppMaximize);
                toolTip1.SetToolTip(btnAppMaximize, "Restore Down");
            }
            else
            {
                btnAppMaximize.Image = Properties.Resources.maximize2;
                this.WindowState = FormWindowState.Normal;
                toolTip1.Hide(btnAppMaximize);
                toolTip1.SetToolTip(btnAppMaximize, "Maximize");
            }
        }

        /// <summary>
        /// The pressed icon follows the current state: the restore icon when maximized, the
        /// maximize icon otherwise. MouseUp puts back the matching normal icon.
        /// </summary>
        private void btnAppMaximize_MouseDown(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                btnAppMaximize.Image = Properties.Resources.restoreC;
            }
            else
            {
                btnAppMaximize.Image = Properties.Resources.maximizeC2;
            }
        }

        private void btnAppMaximize_MouseUp(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Maximized)
            {
                btnAppMaximize.Image = Properties.Resources.restore;
            }
            else
            {
                btnAppMaximize.Image = Properties.Resources.maximize2;
            }
        }

        private void btnAppMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void btnAppMinimize_MouseDown(object sender, EventArgs e)
        {
            btnAppMinimize.Image = Properties.Resources.minimizeC1;
        }

        private void btnAppMinimize_MouseUp(object sender, EventArgs e)
        {
            btnAppMinimize.Image = Properties.Resources.minimize2;
        }

        private void btnAppClose_MouseDown(object sender, EventArgs e)
        {
            btnAppClose.Image = Properties.Resources.close_windowC1;
        }

        private void btnAppClose_MouseUp(object sender, EventArgs e)
        {
            btnAppClose.Image = Properties.Resources.close_window1;
        }

        private void btnSearch_MouseDown(object sender, EventArgs e)
        {
            btnSearch.Image = Properties.Resources.search;
        }

        private void btnSearch_MouseUp(object sender, EventArgs e)
        {
            btnSearch.Image = Properties.Resources.searchN;
        }

        #endregion

        #region left
        private void btnDevices_Click(object sender, EventArgs e)
        {
            selectMenu(btnDevices);
            currentScreen = SCREEN.Devices;
            showScreenContent(currentScreen);
            // Scrolling is recomputed after switching, since the device list may have changed
            // while another screen showed.
            setScroll();
        }

        /// <summary>
        /// Switching to Settings also closes any open gateway settings popup.
        /// </summary>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            selectMenu(btnSettings);
            currentScreen = SCREEN.Settings;
            showScreenContent(currentScreen);
            closeGatewaySettingsPopup();
        }

        /// <summary>
        /// Lets the user save a copy of the gateway details CSV to a place of their choice. Nothing
        /// is offered if that CSV does not exist yet.
        /// </summary>
        private void btnReports_Click(object sender, EventArgs e)
        {
            string sourePath = GetFilePath();

            if(File.Exists(sourePath) == false)
            {
                MessageBox.Show("File does not exist. Configure devices to create a GatewayDetails.csv file", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            SaveFileDialog fd = new SaveFileDialog();
            fd.DefaultExt = ".csv";
            fd.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
            fd.FileName = "GatewayIntegrationReport.csv";
            DialogResult dr = fd.ShowDialog();
            if (dr == DialogResult.OK)
            {
                try
                {
                    // The third argument overwrites an existing file at the chosen path. A failed
                    // copy shows the message, disposes the dialog and returns before the popup is
                    // closed.
                    File.Copy(sourePath, fd.FileName, true);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("Unable to save the report in the path. Please make sure the file is not opened already and try again. ", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    fd.Dispose();
                    return;
                }
            }
            fd.Dispose();

            closeGatewaySettingsPopup();
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            // Process.Start opens the PDF with the system's default handler and throws if the file
            // is missing or no handler is registered. Mono does not hand a document to a handler
            // (it throws "Access denied"), so off Windows the desktop's opener is started with it.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                Process.Start(System.IO.Path.Combine(Application.StartupPath, "PoEGateway.pdf"));
            }
            else
            {
                Process.Start("xdg-open", System.IO.Path.Combine(Application.StartupPath, "PoEGateway.pdf"));
            }
        }

        #endregion

        #region devices
        /// <summary>
        /// Shared handler for clicks, scrolls and wheel events on the background panels.
        /// </summary>
        public void pnlHomeClicked(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
        }

        /// <summary>
        /// Clears the firmware-update flag, then does all list and device work through Invoke,
        /// which runs it on the UI thread and waits for it.
        /// </summary>
        public void btnSearch_Click(object sender, EventArgs e)
        {
            Utils.Utilities.isFirmwareUpdateisON = false;
            this.Invoke(new Action(() =>
            {
                bool isValid = Utils.Helpers.IsIPAddressValid(Properties.Settings.Default.SettingsDefaultIPAddress, true);
                // An invalid default IP address leaves only the delegate. The list, the gateways
                // and the spinners stay untouched.
                if (isValid == false) { return; }

                // Old list entries and gateways are removed before new devices are created, so a
                // repeated search starts from an empty list.
                BelbeZo.Utils.Utilities.clearListView(pnlDeviceList);
                GwManager.removeAll();
                GwManager.frmMainHome = this;
                GwManager.isShowCountSpinner = true;

                // The spinner must be parented before CenterPictureBox, which reads
                // Parent.ClientSize.
                pnlDeviceList.Controls.Add(imgProgress);
                CenterPictureBox(imgProgress, Properties.Resources.imgProgress1); // center on form
                imgProgress.BringToFront();
                imgProgress.Visible = true;

                lblDeviceCount.Text = "0";
                imgDeviceCountProgress.Visible = true;
                imgDeviceCountProgress.BringToFront();

                DeviceCreation deviceCreator;

                // New devices go into the zone named by LastSelectedZone, as getSelectedZone
                // resolves it.
                Zone loadZone = getSelectedZone(LastSelectedZone);

                deviceCreator = new DeviceCreation(this, msgProcessor, GwManager, loadZone);
                bool created = deviceCreator.CreateDevices(Properties.Settings.Default.SettingsDefaultIPAddress);

                // On failure both spinners are hidden, but multicast discovery below still starts
                // and the scroll is still set.
                if (created != true)
                {
                    MessageBox.Show(this, "Failed to create devices in zone", "error", MessageBoxButtons.OK);
                    imgProgress.Visible = false;
                    imgDeviceCountProgress.Visible = false;
                }

                // The self-discovery flag is set before the multicast manager starts.
                Utils.Utilities.MulticastControlServerSelfDiscoveryEnabled = true;

                BelbeZo.Utils.MulticastManager.Instance.Start();

                bScroll = true;
                setScroll();

            }));

            return;
        }

        /// <summary>
        /// Opens the advanced search as a modal window that covers the main form exactly.
        /// </summary>
        private void btnAdvancedSearch_Click(object sender, EventArgs e)
        {
            AdvancedSearch advancedSearch = new AdvancedSearch(this);
            advancedSearch.Width = this.Width;
            advancedSearch.Height = this.Height;
            // Manual start position makes the form use the Top and Left values below, not its
            // default placement.
            advancedSearch.StartPosition = FormStartPosition.Manual;
            advancedSearch.Top = this.Top;
            advancedSearch.Left = this.Left;

            advancedSearch.ShowDialog();
            // A form shown with ShowDialog is not disposed when it closes, so it is disposed here.
            advancedSearch.Dispose();
        }

        /// <summary>
        /// Runs on every text change of the sort drop-down's label: it closes the popup and
        /// re-sorts the gateway list.
        /// </summary>
        private void btnGatewaySortChanged(object sender, EventArgs e)
        {
            closeGatewaySettingsPopup();
            SortGateways();
        }
        #endregion

    }
}
