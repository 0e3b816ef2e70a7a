/*
 * Main window of a gateway diagnostics tool. InitializeModules starts the zone manager, the CoAP
 * and UDP dispatchers, the gateway manager and the message processor. It also starts the multicast
 * manager when that setting is on. InitializeDiagnosticsToolSystemEvents then hooks
 * network-address changes and status messages, and starts a 2000 ms timer that redraws the gateway
 * panel. It relies on msgProcessor, so InitializeModules must run first. Background threads poll
 * sensors, send multicast announcements or run a PIR hold counter, each looping while a shared
 * bool flag stays true. On close, EndProgram stops the timer and managers, and TerminateTasks
 * clears those flags, aborts threads and shuts down the dispatchers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;

using System.Threading;
using BelbeZo.Utils;
using JCS;
using System.Timers;
using BelbeZo.Properties;
using Newtonsoft.Json;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System.Net;
using System.Data;
using CoAP.Log;
using System.Net.Sockets;
using System.Threading.Tasks;
using BelbeZo.Models;
using System.Net.NetworkInformation;
using System.Drawing;
using System.Net.Mail;



namespace BelbeZo
{
    public partial class Home : Form
    {
        /// <summary>
        /// Win32 ShowWindow is imported with the window handle typed as int, matching the int that
        /// GetConsoleWindow returns, so the console handle can be passed straight in with a
        /// show-state code.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int ShowWindow(int Handle, int showState);

        [DllImport("kernel32.dll")]
        public static extern int GetConsoleWindow();
        private const string version = "1.0.0.0";
        private const string author = "Alverio";

        private const int MAX_GATEWAYS = 251;

        //Variables related to blinking colors.
        private const double STEP = 2.55;
        
        // Used to move panel and fortam
        [DllImport("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        
        /// <summary>
        /// Moving a borderless window: calling ReleaseCapture and then SendMessage with
        /// WM_NCLBUTTONDOWN and HT_CAPTION makes Windows treat a mouse drag on any control as a
        /// drag on the title bar.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ReleaseCapture();

       
        /// <summary>
        /// WM_NCLBUTTONDOWN is the non-client left-button-down message, and HT_CAPTION is the
        /// hit-test code for the caption area that goes in wParam.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;


        /// <summary>
        /// Loop flag read across threads, hence volatile; TerminateTasks clears it and then pauses
        /// 100 ms.
        /// </summary>
        volatile bool demoThreadStarted = false;

        //Variables related to upgrade firmware popup
        public UpgradeFirmware upgradeFirmwareView;

        //Variables related to testsetup.
        private const int testListeningPort = 55000;
        private const int udpClientPort = 9760;

        private const int LEFT_MENU_WIDTH = 200;
        private const int LEFT_MENU_BTN_WIDTH = 90;
        private const int LEFT_MENU_BTN_HEIGHT = 78;
        private const int MAIN_FROM_BORDER = 0;
        //GUI update loop

        private System.ComponentModel.BackgroundWorker GwListViewBackgroundWorker;
        private System.Timers.Timer updateGatewayViewTimer;

         /// <summary>
         /// Null until InitializeModules creates it, which is why injectCommand checks for null
         /// before forwarding.
         /// </summary>
         public GatewayManager GwManager;
        private ZoneManager zoneManager;
        private MessageProcessor msgProcessor;

        volatile bool pirThreadStarted = false;


        //Sensor reporting thread and task
        private Thread diagSensorThread;
        /// <summary>
        /// Set true in CreateTasks before the sensor thread is built; TerminateTasks aborts
        /// diagSensorThread only when this is true.
        /// </summary>
        volatile bool diagSenThreadStarted = false;
        /// <summary>
        /// Loop condition of SensorTask. The thread itself sets it true on entry, and it is cleared
        /// by TerminateTasks or by the ThreadAbortException handler inside the loop.
        /// </summary>
        bool sensorTaskRunning = false;

        //Multicast task thread
        bool multicastTaskRunning = false;
        /// <summary>
        /// multicastTask calls Send(bytes, length) with no endpoint. UdpClient needs a default
        /// remote host for that (set by Connect or the constructor) and otherwise throws
        /// InvalidOperationException, which the first send catches.
        /// </summary>
        private UdpClient multicastUDPClient = null;

        //Variables realted to test task,
        bool test1Started = false;
        bool test2Started = false;
        bool test3Started = false;
        bool test4Started = false;

        bool test4Lightson = false;
        bool lttOn = false;

        volatile bool testThreadStarted = false;

        int cmdSeqNum = 0;
        int sendSize = 0;
        int sendCount = 0;
        int ExpectedCount = 0;

        // Air Qulity is a continious test
        public AirQualityTestcase airQualityTestcase;
        public PirTestcase pirTestcase;
        public AlTestcase alTestcase;

        bool pirChangeDetected = false;

        /// <summary>
        /// sensor_mesg and sensor_label check this before marshaling to the UI thread, so updates
        /// from worker threads are dropped once closing has begun.
        /// </summary>
        private bool appClosing = false;
        string cmd = "";

        private bool demoEnabled = false;
        private bool DisableLogs = false;
        private int linearWalk = 0;

        private string upgradeLogFileName = null;

        private DataSet ds = null;
        private DataRow dRow = null;
        private int MaxRows = 0;
        private int inc = 0;

        public CustomDropdown btnGatewaySort = null;
        public frmGroupsPopup grpPopup = null;
        public batchFirmwareUpdatePopup batchUpdatePopup = null;
        public Loading loadingPopup = null;

        Thread gatewayresetThread = null;


        bool bScroll = false;
        Home.SCREEN currentScreen;

        /// <summary>
        /// Attached to msgProcessor.OnStatusMessage. While the worker is still busy with an earlier
        /// message, any new status message is dropped instead of queued.
        /// </summary>
        private void GUIAliveMessageHandler(object source, StatusEventArgs e)
        {
            //Asynchronously call the RunWorkerAsync method of GwListViewBackgroundWorker, unless
            //the previous run's completion is still pending
            if (!GwListViewBackgroundWorker.IsBusy)
                GwListViewBackgroundWorker.RunWorkerAsync(e);
        }


        /// <summary>
        /// Runs on a thread-pool thread and only hands the StatusEventArgs through. Whatever is
        /// stored in e.Result arrives in RunWorkerCompleted on the thread that started the worker.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            //Get the StatusEventArgs
            StatusEventArgs statusArgs = (StatusEventArgs)e.Argument;
            e.Result = statusArgs;
        }

        //Handles completion of bg work
        private void gwListViewBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            //DO NOTHING AT THE MOMENT
        }


        // PanelHEADER
        PnlGatewayHeader pnlSettingsmenu = null;
        int SettingsPopupYPostion = 0;
        PanelWithShadow pnlSettingsmenuShadow = null;

        AdvancedPanel shadowPanel = null;

        public PictureBox imgProgress = null;
        public PictureBox imgDeviceCountProgress = null;
        private int CompletedCount = 0;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnlLeftMenu;
        private System.Windows.Forms.Panel pnlLogo;
        private System.Windows.Forms.PictureBox imgLogo;
        private System.Windows.Forms.Button btnDevices;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnReports;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.PictureBox imgUser;
        private System.Windows.Forms.Panel pnlDevicesContent;
        private System.Windows.Forms.Panel pnlSettingsContent;
        private System.Windows.Forms.Panel pnlSettingsHeader;
        private System.Windows.Forms.Label lblSettingsHeader;
        private System.Windows.Forms.Panel pnlSettings;
        private System.Windows.Forms.Button btnSaveSettings;
        private System.Windows.Forms.Button btnChangeComputeriP;
        private System.Windows.Forms.Label lblSettings_60;
        private System.Windows.Forms.Label lblSettings_LLDP;
        private System.Windows.Forms.Label lblSettings_IP;
        private System.Windows.Forms.Label lblDisable_60;
        private System.Windows.Forms.Label lblEnable_60;
        private JCS.ToggleSwitch btnEnableDisable_60;
        private System.Windows.Forms.Label lblSettings_Multicast;
        private System.Windows.Forms.Label lblDisable__Multicast;
        private System.Windows.Forms.Label lblEnable__Multicast;
        private JCS.ToggleSwitch btnEnableDisable__Multicast;
        private BorderedTextBox txtSettings_MulticastIP;
        private BorderedTextBox txtSettings_LLDP;
        private BorderedTextBox txtSettings_IP;
        private System.Windows.Forms.Panel pnlDeviceSearch;
        private System.Windows.Forms.Panel pnlDeviceListHeader;
        public System.Windows.Forms.Panel pnlDeviceList;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnHeaderHelp;
        private System.Windows.Forms.Label lblHeaderControl;
        private System.Windows.Forms.Label lblHeaderIP;
        private System.Windows.Forms.Panel pnlGroupmenu;
        private System.Windows.Forms.Button btnAppClose;
        private System.Windows.Forms.Button btnAppMinimize;
        private System.Windows.Forms.Label lblAppTitle;
        public System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Button btnAppMaximize;
        private System.Windows.Forms.PictureBox pbSearchHighlight;
        private System.Windows.Forms.Button btnAdvancedSearch;
        private System.Windows.Forms.Label lblComputerIP;
        private JCS.ToggleSwitch btnEnableDisable_DebugWindow;
        private System.Windows.Forms.Label lblSettings_DebugWindow;
        private System.Windows.Forms.Label lblDisable__DebugWindow;
        private System.Windows.Forms.Label lblEnable__DebugWindow;
        private System.Windows.Forms.Button btnBatchFirmwareUpdate;
        private System.Windows.Forms.Panel pnlSettings2;
        private System.Windows.Forms.Label lblBatchFirmwareUpdate;
        private System.Windows.Forms.Timer tmrResetCheck;
        public System.Windows.Forms.Label lblDeviceCount;

        private void InitializeDataVisualization()
        {

        }

        /// <summary>
        /// Builds the three sensor test-case objects and reads the wattage and power-reporting
        /// settings. The only state it changes besides the test cases is LED_BAR_MAX_VAL.
        /// </summary>
        private void InitializeTestCases()
        {
           
            airQualityTestcase = new AirQualityTestcase("AIR QUAILITY TEST CASE");
            pirTestcase = new PirTestcase("PIR TEST CASE");
            alTestcase = new AlTestcase("AMBIENT LIGHT TEST CASE");

            // The 60 W flag chooses the LED bar ceiling: 51 when it is set and 20 otherwise. Each
            // branch then writes the same value back to the setting.
            if (BelbeZo.Properties.Settings.Default.Enable60WattSupport == true)
            {
                LED_BAR_MAX_VAL = 51;
                BelbeZo.Properties.Settings.Default.Enable60WattSupport = true;
                Helpers.INFO_MESSAGE("60 Watts support enabled\n");
            }
            else
            {
                BelbeZo.Properties.Settings.Default.Enable60WattSupport = false;
                LED_BAR_MAX_VAL = 20;
                Helpers.INFO_MESSAGE("60 Watts support disabled\n");
            }

            // This only logs the flag. SensorTask re-reads EnablePwrReporting on every pass to
            // decide whether to poll /sensor/pw.
            if (BelbeZo.Properties.Settings.Default.EnablePwrReporting == true)
            {
                Helpers.INFO_MESSAGE("Power Reporting enabled \n");
            }
            else
            {
                Helpers.INFO_MESSAGE("Power Reporting disabled\n");
            }
        }

        private void InitializeGUIComponents()
        {

            // GUIAliveMessageHandler calls IsBusy on this worker, so the worker has to be created
            // before InitializeDiagnosticsToolSystemEvents subscribes that handler.
            GwListViewBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            GwListViewBackgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(gwListViewBackgroundWorker_RunWorkerCompleted);
            GwListViewBackgroundWorker.DoWork += new DoWorkEventHandler(worker_DoWork);

            this.AutoSize = false;

            // On FormClosed, guiClosed empties the gateway manager's list.
            this.FormClosed += new FormClosedEventHandler(guiClosed);
        }

        /// <summary>
        /// Order matters here. Both dispatchers are initialised before the gateway manager starts
        /// its threads, and the message processor takes the already-built GwManager in its
        /// constructor.
        /// </summary>
        private void InitializeModules()
        {
            this.zoneManager = new ZoneManager();
            this.zoneManager.startThread();

            Models.SingletonBase<BelbeZo.Dispatcher.CoapDispatch>.Instance.Init();
            Models.SingletonBase<BelbeZo.Dispatcher.UdpDispatch>.Instance.Init();

            //Create gateway manager object
            this.GwManager = new GatewayManager();

            //Start Coap Listeners
            this.GwManager.startThreads();

            //Create message dispatcher object passing current object
            this.msgProcessor = new MessageProcessor(this, GwManager);

            // Once started, the message processor raises OnStatusMessage and exposes
            // AddressChangedCallback, both of which are wired up later in
            // InitializeDiagnosticsToolSystemEvents.
            this.msgProcessor.Start();

            if (Properties.Settings.Default.MulticastControlServerSelfDiscoveryEnabled == true)
            {
                // The flag is copied into Utilities so that code without access to Settings sees
                // the same choice.
                Utilities.MulticastControlServerSelfDiscoveryEnabled = true;
                //start multicast manager
                BelbeZo.Utils.MulticastManager.Instance.Start();
            }
        }

        /// <summary>
        /// Runs a console command on a separate thread and copies every line it writes to standard
        /// output into the logger.
        /// </summary>
        private void getResponseFromExe()
        {
            // In cmd syntax, & chains the cd with the second command, and the leading @ stops cmd
            // from echoing that command.
            string command = @"cd C:\ProgramData\BelbeZo\& @ConsoleApp -v";
            
            ThreadStart childref = new ThreadStart(() =>
            {
                // Start the child process.  
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // Redirect the output stream of the child process.  
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = true;
                // Because cmd.exe is started with /c, it exits after the command ends, which
                // closes standard output and lets the EndOfStream loop below finish.
                p.StartInfo.FileName = "cmd.exe";  
                
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.Arguments = "/c " + command;
                p.StartInfo.RedirectStandardOutput = true;
                p.Start();
                Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Info("Get Response from another exe");

                string content;
                // ReadLine blocks until a line or end of stream arrives, so this thread lives as
                // long as the child keeps output open.
                while (!p.StandardOutput.EndOfStream)
                {
                    content = p.StandardOutput.ReadLine();
                    Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Info(content);
                }
                p.Dispose();

                return;
            });

            Thread childThread = new Thread(childref);
            childThread.Name = "TFTPServerThread";
            
            // Start the new thread.  
            childThread.Start();

            // This line is logged right after the thread starts, before the child has produced any
            // output.
            BelbeZo.Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Info("Response completed");
        }

        private void InitializeGeneralSettings()
        {
            // Turns off the CoAP library's own logging for the whole process.
            CoAP.Log.LogManager.Level = CoAP.Log.LogLevel.None;
        }
 
        /// <summary>
        /// Subscribes four handlers to NetworkAddressChanged and one to status messages, then
        /// starts the refresh timer. msgProcessor must already exist, or this throws
        /// NullReferenceException.
        /// </summary>
        private void InitializeDiagnosticsToolSystemEvents()
        {
            //Set up network address change handler
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(Models.SingletonBase<BelbeZo.Dispatcher.UdpDispatch>.Instance.AddressChangedCallback);
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(Models.SingletonBase<BelbeZo.Dispatcher.CoapDispatch>.Instance.AddressChangedCallback);

            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(msgProcessor.AddressChangedCallback);
            System.Net.NetworkInformation.NetworkChange.NetworkAddressChanged += new System.Net.NetworkInformation.NetworkAddressChangedEventHandler(AddressChangedCallback);

            //Attach to GUI alive message handler
            msgProcessor.OnStatusMessage += new StatusUpdateReceivedEventHandler(GUIAliveMessageHandler);
            
            // System.Timers.Timer raises Elapsed on thread-pool threads and auto-resets by
            // default. DetailedUserInterfaceTimerTask stops it on entry and restarts it in finally
            // to prevent overlapping ticks.
            this.updateGatewayViewTimer = new System.Timers.Timer(2000);
            this.updateGatewayViewTimer.Elapsed += new System.Timers.ElapsedEventHandler(DetailedUserInterfaceTimerTask);
            this.updateGatewayViewTimer.Start();
            
        }

        /// <summary>
        /// Starts SensorTask on a named thread. The started flag is raised before the thread
        /// exists, so TerminateTasks will try to abort it even if Start had not run.
        /// </summary>
        private void CreateTasks()
        {
            diagSenThreadStarted = true;
            diagSensorThread = new Thread(new ThreadStart(SensorTask));
            if (diagSensorThread != null)
            {
                Helpers.INFO_MESSAGE("Starting sensors thread \n");
                diagSensorThread.Name = "diagSensor";
                diagSensorThread.Start();
            }

            
        }

        /**
            Get a gateway using its IPV4 address 
          */
        public gateway getGatewayByAddress(string address)
        {
           
            // Forwards the call to GwManager, so it throws NullReferenceException if called before
            // InitializeModules.
            return GwManager.getGatewayByAddress(address);
            
        }

        /// <summary>
        /// Builds a CredentialCache holding a Basic credential for a local HTTP endpoint.
        /// </summary>
        System.Net.CredentialCache GetCredential()
        {
            string uri = "http://127.0.0.1:81/transcend/api/v1/projects";

            // ServicePointManager.SecurityProtocol is process-wide, so this setting applies to
            // every later HTTPS connection made through ServicePointManager, not only this URI.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12 | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls;

            System.Uri myUri = new System.Uri(uri);

            System.Net.CredentialCache credentialCache = new System.Net.CredentialCache();
            // CredentialCache matches requests by URI prefix and auth scheme, so this entry is
            // used only for Basic challenges on this address and paths beneath it.
            credentialCache.Add(myUri, "Basic", new System.Net.NetworkCredential("admin", "<ADMIN_PASSWORD>"));

            return credentialCache;
        }



        /// <summary>
        /// Does nothing for a null list or one with no items. Otherwise the clear runs as an Action
        /// passed to ThreadSafeFormControlHelper.ControlInvoke instead of being called directly.
        /// </summary>
        public static void GUIclearListView(ListView lv)
        {
            if (lv != null && lv.Items != null)
            {
                if (lv.Items.Count > 0)
                {
                    ThreadSafeFormControlHelper.ControlInvoke(lv, new Action(() => lv.Items.Clear()));
                }
            }
        }

        /// <summary>
        /// updateView starts true, so each call hands the full gateway list from GwManager to
        /// Utilities.updateGatewayListView and returns at the first branch.
        /// </summary>
        private void updateGatewaysTabView(Panel lv)
        {
            bool updateView = true;
            bool updateAQView = false;
            bool updatePIRView = false;
            
            //First check menu item state before updating list view
            if (updateView)
            {
                Utilities.updateGatewayListView(lv, GwManager.getGatewayList(), this);
                return;
            }

            if (updatePIRView)
            {
                // Zone-filtered path: an empty LastSelectedZone or an unknown zone name leaves the
                // panel unchanged.
                if (LastSelectedZone != "")
                {
                    Zone z = getSelectedZone(LastSelectedZone);

                    //Get a list of Gateways currently in this Zone
                    if (z != null)
                    {
                        List<gateway> gatewayList = z.getGatewayList();

                        //Call our utility function to display these Gateways in a ListView
                        Utilities.updateGatewayListView(lv, gatewayList, this);
                        return;
                    }
                    return;
                }

            }
        }

 
        /// <summary>
        /// Timer callback on a thread-pool thread. The timer is stopped first so a slow refresh
        /// cannot overlap the next tick. When a refresh is already in progress, this tick is
        /// skipped and the timer started again. Otherwise it is restarted once the view update
        /// ends, whether it returned normally or threw one of the caught exceptions.
        /// </summary>
        private void DetailedUserInterfaceTimerTask(object sender, ElapsedEventArgs e)
        {
            //If the previous iteration is still in progress, return
            updateGatewayViewTimer.Stop();
            
            // A refresh running elsewhere (the Remove handler's, or another panel's) only skips
            // this tick; the 2000 ms cycle goes on.
            if ( Utilities.IsInRefresh() == true)
            {
                updateGatewayViewTimer.Start();
                return;
            }
            try
            {
                // The whole device panel is redrawn from GwManager's current list on every tick
                // that is not skipped.
                this.updateGatewaysTabView(pnlDeviceList);
            }
            catch (System.InvalidOperationException ex)
            {
                // Only InvalidOperationException and NullReferenceException are logged and
                // swallowed here; other exceptions leave the handler after finally restarts the
                // timer.
                Utilities.DEBUG_MSG(BelbeZo.Utils.LogLevel.None, MethodBase.GetCurrentMethod().Name + " InvalidOperation Exception thrown" + ex.ToString(), true);
                Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
            }
            catch (NullReferenceException ex)
            {
                Utilities.DEBUG_MSG(BelbeZo.Utils.LogLevel.None, MethodBase.GetCurrentMethod().Name + " Null reference exception thrown" + ex.ToString(), true);
                Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
            }
            finally
            {
                // Restart happens only here, after updateGatewaysTabView ends, so at most one
                // refresh runs at a time.
                updateGatewayViewTimer.Start();
            }
        }

        /// <summary>
        /// The sender is cast straight to gateway, so raising this event with any other sender
        /// throws InvalidCastException.
        /// </summary>
        private void GatewayConnected(object sender, EventArgs e)
        {
            gateway gw = (gateway)sender;
            Helpers.INFO_MESSAGE("<< " + gw.IPv4Address + " GATEWAY CONNECTED >>\n" );
        }

        /// <summary>
        /// NetworkAddressChanged fires on a background thread, so getLocalIp runs off the UI thread
        /// each time an address changes.
        /// </summary>
        private void AddressChangedCallback(object sender, EventArgs e)
        {
                getLocalIp(this, 10);
          
        }



        /*
         * Get a count of all Gateways that are visible in the Gateway screen
         */
         public int getVisibleGatewayCount()
         {
            
            // Counts pnlGateway children whose Height is above 0, treating a collapsed panel as
            // hidden. For example, three gateway panels with heights 40, 0 and 40 give 2. Other
            // control types are ignored.
            int visibleCounter = 0;
            foreach (Control c in pnlDeviceList.Controls)
            {
                if (c is pnlGateway)
                {
                    pnlGateway pnl = (pnlGateway)c;
                    if (pnl.Height > 0)
                    {
                        visibleCounter++;
                    }
                }
            }
            return visibleCounter;
         }


         /// <summary>
         /// These setters change only fields on this form. loadGlobalSettingsToGateways later
         /// overwrites linearWalk, fade_time and white_dim_value from Settings.
         /// </summary>
         public void setLinearWalk(int linearW)
         {
             linearWalk = linearW;
         }

         public void setGlobalFade(int fadeTime)
         {
             fade_time = fadeTime;
         }


         public void setTargetDimLevel(int TargetDim)
         {
             white_dim_value = TargetDim;
         }

         /// <summary>
         /// Pushes each sensor enable flag to GwManager, then sends a firmware log-level command
         /// and loads the numeric globals from Settings.
         /// </summary>
         private void loadGlobalSettingsToGateways()
         {

             Helpers.INFO_MESSAGE("Current Global Settings:\n");

             if (Properties.Settings.Default.EnablePirSupport == true)
             {
                 this.GwManager.enablePIR(true);
                 Helpers.INFO_MESSAGE("PIR Sensor enabled \n");
             }
             else
             {
                 this.GwManager.enablePIR(false);
                 Helpers.INFO_MESSAGE("PIR Sensor disabled\n");
             }

             if (Properties.Settings.Default.EnableAQSupport == true)
             {
                 this.GwManager.enableAQ(true);
                 Helpers.INFO_MESSAGE("AQ Sensor enabled \n");
             }
             else
             {
                 this.GwManager.enableAQ(false);
                 Helpers.INFO_MESSAGE("AQ Sensor disabled\n");
             }

             if (Properties.Settings.Default.EnableALSupport == true)
             {
                 this.GwManager.enableAL(true);
                 Helpers.INFO_MESSAGE("Ambient light Sensor enabled \n");
             }
             else
             {
                 this.GwManager.enableAL(false);
                 Helpers.INFO_MESSAGE("Ambient light Sensor disabled\n");
             }

             if (Properties.Settings.Default.EnableCTSupport == true)
             {
                 this.GwManager.enableCT(true);
                 Helpers.INFO_MESSAGE("Color Temperature Sensor enabled \n");
             }
             else
             {
                 this.GwManager.enableCT(false);
                 Helpers.INFO_MESSAGE("Color Temperature Sensor disabled\n");
             }

             // The log level defaults to error. For example, DisplayReceivedCmd true with logLevel
             // "info" sends /fw/log/level/info, while DisplayReceivedCmd false, or any
             // unrecognised level, sends /fw/log/level/error.
             string coapCommand = "/fw/log/level/error";

             if (Properties.Settings.Default.DisplayReceivedCmd == true)
             {
                 if (Properties.Settings.Default.logLevel == "error")
                 {
                     coapCommand = "/fw/log/level/error";
                 }
                 else if (Properties.Settings.Default.logLevel == "info")
                 {
                     coapCommand = "/fw/log/level/info";
                 }
                 else if (Properties.Settings.Default.logLevel == "verbose")
                 {
                     coapCommand = "/fw/log/level/verbose";
                 }
             }

             // If GwManager is still null, injectCommand drops this command without an error.
             injectCommand(coapCommand);

             // Values loaded here replace any that setLinearWalk, setGlobalFade or
             // setTargetDimLevel stored earlier.
             linearWalk = Properties.Settings.Default.LinearWalk;

             fade_time = Properties.Settings.Default.GlobalFade;

             white_dim_value = Properties.Settings.Default.TargetDimLevel;

             upgradeLogFileName = Properties.Settings.Default.UpgradeLogFileName;
         }


         protected override void OnFormClosing(FormClosingEventArgs e)
         {
             // The base call raises the FormClosing event for any other subscribers.
             base.OnFormClosing(e);

             var cr = e.CloseReason;

         }


        /// <summary>
        /// Always writes msg to the console without a timestamp. It also appends a timestamped copy
        /// to the log file, but only when both DisplayReceivedCmd and LogToFile are on and
        /// LogFileName is neither null nor empty.
        /// </summary>
        public void debug_message(string msg)
        {
            string ts = Utilities.GetTimestamp(DateTime.Now);
            Console.Write(msg);
            if (Properties.Settings.Default.DisplayReceivedCmd == true)
            {
                if (Properties.Settings.Default.LogToFile == true)
                {

                    string out_log_file = Properties.Settings.Default.LogFileName;
                    if (out_log_file != null && out_log_file != "")
                    {
                        // AppendAllText creates the file if it does not exist and adds no newline,
                        // so msg must carry its own line break.
                        File.AppendAllText(out_log_file, (ts + ": " + msg));
                    }
                }
            }
        }

 
        /*
         * Thread safe update of a sensor text box
         * 
         * @param mesg message to assign to displayed text
         */
        private void sensor_mesg(RichTextBox richTextBox, string mesg)
        {
            // From a worker thread, the method re-enters itself through this.Invoke, which blocks
            // the caller until the UI thread runs it. During closing it returns instead, and the
            // text is lost.
            if (richTextBox.InvokeRequired)
            {
                // Closing app
                if (this.appClosing == true)
                    return;

                SensorSetTextCallback d = new SensorSetTextCallback(sensor_mesg);
                this.Invoke(d, new object[] { richTextBox, mesg });
            }
            else
            {
                richTextBox.Text = mesg;
            }
        }


        private void sensor_label(Label l, string mesg)
        {
            if (l.InvokeRequired)
            {
                // Closing app
                if (this.appClosing == true)
                    return;

                // Same marshaling pattern as sensor_mesg, applied to a Label.
                SensorSetLabelCallback d = new SensorSetLabelCallback(sensor_label);
                this.Invoke(d, new object[] { l, mesg });
            }
            else
            {
                l.Text = mesg;
            }
        }

        private double getAverageALSensorValues()
        {
            return 0;
        }

        private double getAverageAQSensorValues()
        {
            return 0;
        }

        private double getAverageCTSensorValues()
        {
            return 0;
        }

        private double getAveragePWRSensorValues()
        {
            return 0;
        }


        /**
         Notificaation posted from a delegate thread when the gui window is closed
         * @param sender callback object
         * @param e description of event
         */
        private void guiClosed(object sender, FormClosedEventArgs e)
        {
            //Tell our gw manager to clear the gw list
            this.GwManager.removeAll();

        }


        /**
          Destroy this object and release gateway persistence and monitoring queue
         */
        ~Home()
        {
            // A finalizer runs on the finalizer thread at a time the GC chooses, so these two
            // singletons are shut down only when the form is collected.
            GatewayPersistence.GatewayPersistenceManager gwPersistenceMgr = BelbeZo.Models.SingletonBase<BelbeZo.GatewayPersistence.GatewayPersistenceManager>.Instance;
            gwPersistenceMgr.DeInit();

            MonitorManager.MonitoringQueue monitoringQueueMgr = BelbeZo.Models.SingletonBase<BelbeZo.MonitorManager.MonitoringQueue>.Instance;
            monitoringQueueMgr.DeInit();
        }

        /// <summary>
        /// Single entry point that sensor polling and log-level setup use to send a command path to
        /// the gateways.
        /// </summary>
        public void injectCommand(string cmd)
        {
            if (this.GwManager != null)
            {
                this.GwManager.injectCommand(cmd);
            }
        }

        private void lightsOff()
        {
        }

        private void lightsOn()
        {
        }

        /// <summary>
        /// Builds a fixed message and sends it synchronously over SMTP on port 587 with SSL
        /// enabled. SmtpClient.Send blocks until the server replies and throws SmtpException on
        /// failure.
        /// </summary>
        private void sendEmailNotification()
        {
            MailMessage mail = new MailMessage();
            mail.To.Add("diag.recipient@example.com");
            mail.From = new MailAddress("diag.sender@example.com");
            mail.Subject = "What Up, Dog?";
            mail.Body = "Why you gotta be all up in my grill?";

            SmtpClient smtp = new SmtpClient();
            smtp.Host = "smtp.gmail.com";
            smtp.Port = 587;
            smtp.EnableSsl = true;

            System.Net.NetworkCredential n = new System.Net.NetworkCredential();
            n.UserName = "diag.sender@example.com";
            n.Password = "<SMTP_PASSWORD>";
            smtp.Credentials = n;

            smtp.Send(mail);




        }

        /// <summary>
        /// Hold-timer loop that keeps a zone on for a while after motion. It runs only while
        /// pirThreadStarted is true and only acts when the PIR test case is disabled.
        /// </summary>
        private void pirTask()
        {
            bool isZoneON = false;
            // The counter starts at 15, so the zone-off branch is reached about 15 one-second
            // ticks after start if nothing is detected.
            pirCounter = 15;
            while (this.pirThreadStarted == true)
            {
                if(this.pirTestcase.isTestCaseEnabled()==false)
                {
                    if (pirChangeDetected == true)
                    {
                        if (isZoneON == false)
                        {
                            isZoneON = true;
                        }

                        // A detection reloads the counter to 20 and consumes the flag, so repeated
                        // detections keep extending the hold.
                        pirCounter = 20;

                        pirChangeDetected = false;
                    }
                    else if (pirCounter > 0)
                    {
                        // Drops by one per second. For example, after a detection sets it to 20,
                        // it reaches 0 about 20 seconds later if there is no further motion.
                        pirCounter--;
                        Helpers.INFO_MESSAGE("PIR_COUNTER = " + pirCounter.ToString() + "\n");
                    }

                    // At 0 the zone flag is cleared. The counter stays at 0 until the next
                    // detection, because the decrement branch requires a value above 0.
                    if(pirCounter<=0)
                    {
                        if(isZoneON==true)
                        {
                            isZoneON = false;
                        }
                       
                        Thread.Sleep(50);

                    }

                    System.Threading.Thread.Sleep(1000);

                }
            }
        }

        private void testReceiverTask()
        {
            // Task.Run queues the lambda on the thread pool and the method returns at once without
            // awaiting it.
            Task.Run(async () =>
            {
                try
                {
                    int i = 0;
                }
                catch (Exception ex)
                {
                    Helpers.INFO_MESSAGE("<< testReceiverTask UdpClient Interrupt exception thrown\n" + ex.ToString());
                    BelbeZo.Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
                }
            });


        }

        /// <summary>
        /// Announcement loop. Each cycle sends "/server/address/" plus the configured
        /// control-server address and, if enabled, "/dashboard/address/" plus the dashboard
        /// address. Both go as ASCII over multicastUDPClient, followed by a 6000 ms pause.
        /// </summary>
        private void multicastTask()
        {
            String multicastMessage = string.Empty;
            multicastTaskRunning = true;

            while (multicastTaskRunning == true)
            {
                try
                {
                    string multicastCommand;

                    /*
                     * Send out multicast messages in Transcend mode
                     */
                    ASCIIEncoding asciiEncoder = new ASCIIEncoding();
                    Int32 sentBytes = 0;
                    // Settings are re-read on every cycle, so turning either discovery option on
                    // or off takes effect at the next pass.
                    if (Properties.Settings.Default.MulticastControlServerSelfDiscoveryEnabled == true)
                    {
                        multicastCommand = "/server/address/" + Properties.Settings.Default.ControlServerMulticastIPAddress.ToString();
                        byte[] sendBytes = asciiEncoder.GetBytes(multicastCommand);
                        Helpers.INFO_MESSAGE("server discovery using " + Properties.Settings.Default.ControlServerMulticastIPAddress.ToString() + "\n");      

                        try
                        {
                            sentBytes = multicastUDPClient.Send(sendBytes, sendBytes.Length);
                        }
                        catch (InvalidOperationException ex)
                        {
                            Helpers.INFO_MESSAGE("<< MulticastTask InvalidOperationException thrown and no one is there to catch it\n" + ex.ToString());
                            BelbeZo.Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
                        }

                        // sentBytes stays 0 when the send threw, so a failed send is also reported
                        // here as a length mismatch.
                        if (sentBytes != sendBytes.Length)
                        {
                            Helpers.INFO_MESSAGE(multicastCommand + " problem with announcement sent using " + mcastAddress + "\n");
                        }
                    }

                    if (Properties.Settings.Default.MulticasDashboardServerSelfDiscoveryEnabled == true)
                    {
                        // Puts a 1 s gap between the two announcements, making a full cycle about
                        // 7 s when both are enabled.
                        Thread.Sleep(1000);
                        multicastCommand = "/dashboard/address/" + Properties.Settings.Default.DashboardServerMulticastIPAddress.ToString();

                        byte[] sendBytes = asciiEncoder.GetBytes(multicastCommand);
                        Helpers.INFO_MESSAGE("Dashboard discovery using " + Properties.Settings.Default.DashboardServerMulticastIPAddress.ToString() + "\n");
                        sentBytes = multicastUDPClient.Send(sendBytes, sendBytes.Length);

                        if (sentBytes != sendBytes.Length)
                        {
                            Helpers.INFO_MESSAGE(multicastCommand + " problem with announcement sent using " + mcastAddress + "\n");
                        }
               
                    }
                }
                catch (ThreadAbortException ex)
                {
                    // The runtime re-raises ThreadAbortException at the end of this catch block,
                    // so the thread ends regardless. Clearing the flag keeps multicastTaskRunning
                    // in step with that.
                    multicastTaskRunning = false;
                    Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
                }
                Thread.Sleep(6000);
            }
        }

        //Read some information for dashboard
        private void SensorTask()
        {
            sensorTaskRunning = true;

            string cmd;
            while (sensorTaskRunning == true)
            {
                //Ask any gateway for Pir data
                try
                {
                    #region Async inject coap command
                    if (Properties.Settings.Default.EnablePirSupport == true)
                    {
                        cmd = "/sensor/pr";
                        //Call Gateway Manager to inject cmd to all gateways in the background:
                        injectCommand(cmd);
                    }

                    //Ask any gateway for Air Quality data
                    if (Properties.Settings.Default.EnableAQSupport == true)
                    {
                        cmd = "/sensor/aq";
                        injectCommand(cmd);
                    }

                    //Ask any gateway for Ambient Light data
                    if (Properties.Settings.Default.EnableALSupport == true)
                    {
                        //Call Gateway Manager to inject cmd to all gateways in the background:
                        cmd = "/sensor/al";
                        injectCommand(cmd);
                    }
                    //Ask any gateway for Color Tempreature Sensor Ambient Light data
                    if (Properties.Settings.Default.EnableCTSupport == true)
                    {
                        cmd = "/sensor/ct";
                        injectCommand(cmd);
                    }
                    //Ask any gateway for power data
                    if (Properties.Settings.Default.EnablePwrReporting == true)
                    {
                        cmd = "/sensor/pw";
                        injectCommand(cmd);
                    }
                    #endregion
                }
                catch (ThreadAbortException ex)
                {
                    // After this catch the runtime re-raises the abort, so the thread stops even
                    // though the loop would check the flag again.
                    sensorTaskRunning = false;
                    Models.SingletonBase<BelbeZo.LogManager.Log>.Instance.Logger.Error(ex.Message, ex);
                }
                Thread.Sleep(1000);
            }
        }

        public void setPirTestCaseBlinkRate(int v)
        {
            pirBlinkRate = v;
        }
 
        public void setAqTestCaseBlinkRate(int v)
        {
            aqBlinkRate = v;
        }

        public void setAlTestCaseBlinkRate(int v)
        {
            alBlinkRate = v;
        }

        /// <summary>
        /// Shutdown sequence: abort the sensor thread, wait 500 ms, clear each loop flag with a 100
        /// ms pause for the loop to notice, shut down both dispatchers, then abort the gateway
        /// reset thread if one exists.
        /// </summary>
        private void TerminateTasks()
        {
            if (diagSenThreadStarted == true)
            {

                Helpers.INFO_MESSAGE("Terminating sensors thread\n");

                // Abort raises ThreadAbortException inside SensorTask, which logs it and clears
                // sensorTaskRunning.
                diagSensorThread.Abort();
            }

            if(this.multicastTaskRunning==true)
            {
                Helpers.INFO_MESSAGE("Terminating multicast thread\n");
            }
          
            //Set stop flags to terminate sanity checks

            Thread.Sleep(500);

            // Usually already false by now because of the abort above. It is cleared here again in
            // case the abort had not taken effect.
            if (sensorTaskRunning == true)
            {
                sensorTaskRunning = false;
                Thread.Sleep(100);
            }

            if (multicastTaskRunning == true)
            {
                multicastTaskRunning = false;
                Thread.Sleep(100);
            }

            if (demoThreadStarted)
            {
                demoThreadStarted = false;
                Thread.Sleep(100);
            }


            //Tell dispatcher to terminate


            Models.SingletonBase<BelbeZo.Dispatcher.CoapDispatch>.Instance.DeInit();
            // The dispatchers are shut down only after the sensor, multicast and demo loops have
            // been told to stop.
            Models.SingletonBase<BelbeZo.Dispatcher.UdpDispatch>.Instance.DeInit();

            if(this.gatewayresetThread!=null)
            {
                gatewayresetThread.Abort();
            }
        }


        /// <summary>
        /// Stops the refresh timer first, then the gateway manager, message processor and zone
        /// manager, and finally the background loops and dispatchers.
        /// </summary>
        private void EndProgram()
        {

            updateGatewayViewTimer.Stop();
            
            //GUI updates are stopped

            //No more coaps
            this.GwManager.Terminate();
            
            msgProcessor.Terminate();

            zoneManager.Terminate();

            //No more sensor reports and multicast developer server announce
            TerminateTasks();

            Helpers.INFO_MESSAGE("terminating threads now\n");
        }


        /**
          Our application close callback, deal with cleaning up open threads

          Note: This callback is blocking!
         */
        private void Home_FormClosed(object sender, FormClosedEventArgs e)
        {
            // EndProgram runs on the UI thread and can sleep up to 800 ms inside TerminateTasks
            // (500 + 100 + 100 + 100). Environment.Exit(0) then ends the process even if
            // foreground threads are still running.
            EndProgram();

            Application.Exit();
            Environment.Exit(0);
        }

        /// <summary>
        /// Lists installed .NET Framework versions from the NDP setup key under HKLM. It prints
        /// each version subkey, and for keys without a Version value it searches their subkeys.
        /// </summary>
        private void GetVersionFromRegistry()
        {
            Helpers.INFO_MESSAGE("Windows Version: \n");
            using (RegistryKey ndpKey = RegistryKey.OpenRemoteBaseKey(
                RegistryHive.LocalMachine, "").OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\"))
            {
                foreach (string versionKeyName in ndpKey.GetSubKeyNames())
                {
                    // Only subkeys whose names begin with "v" are treated as versions; any others
                    // are skipped.
                    if (versionKeyName.StartsWith("v"))
                    {
                        RegistryKey versionKey = ndpKey.OpenSubKey(versionKeyName);
                        string name = (string)versionKey.GetValue("Version", "");
                        string sp = versionKey.GetValue("SP", "").ToString();
                        string install = versionKey.GetValue("Install", "").ToString();
                        // A key with no Install value has its name and Version printed as they
                        // are. A key with Install = 1 and a service pack value is printed with
                        // "SP" and that value.
                        if (install == "") //no install info, must be later.
                            Console.WriteLine(versionKeyName + "  " + name);
                        else
                        {
                            if (sp != "" && install == "1")
                            {
                                Console.WriteLine(versionKeyName + "  " + name + "  SP" + sp);
                            }

                        }
                        if (name != "")
                        {
                            // A key with its own Version value is finished; only keys without one
                            // fall through to the subkey scan below.
                            continue;
                        }
                        foreach (string subKeyName in versionKey.GetSubKeyNames())
                        {
                            RegistryKey subKey = versionKey.OpenSubKey(subKeyName);
                            name = (string)subKey.GetValue("Version", "");
                            if (name != "")
                                sp = subKey.GetValue("SP", "").ToString();
                            install = subKey.GetValue("Install", "").ToString();
                            if (install == "") //no install info, must be later.
                                Console.WriteLine(versionKeyName + "  " + name);
                            else
                            {
                                if (sp != "" && install == "1")
                                {
                                    Helpers.INFO_MESSAGE(subKeyName + "  " + name + "  SP" + sp + "\n");
                                }
                                else if (install == "1")
                                {
                                    Helpers.INFO_MESSAGE(subKeyName + "  " + name + "\n");
                                }

                            }

                        }
                    }
                }
            }
        }



        private void GetVersionFromEnvironment()
        {
            // Environment.Version reports the runtime version of the running CLR, not the list of
            // installed frameworks.
            Helpers.INFO_MESSAGE("Version: " + Environment.Version.ToString());
        }


        /// <summary>
        /// Reads the row at index inc of the first table. It needs ds to be loaded and inc to lie
        /// between 0 and the row count minus one; otherwise it throws.
        /// </summary>
        private void NavigateRecords()
        {
            dRow = ds.Tables[0].Rows[inc];
            dRow.ItemArray.GetValue(1).ToString();
            dRow.ItemArray.GetValue(2).ToString();
            dRow.ItemArray.GetValue(3).ToString();
            dRow.ItemArray.GetValue(4).ToString();
            dRow.ItemArray.GetValue(5).ToString();
            dRow.ItemArray.GetValue(6).ToString();
        }

        /*
         Remove a zone from the ZoneView list
         */
        private void RemoveZoneFromZoneView(Zone z)
        {
        }

        /*
         Add a zone to the ZoneView list
         */
        private void AddItemToZoneView(Zone z)
        {

            //Bind zone type to image index
            int imageIndex = 0;
            // Maps the zone type string to an image index: Desk 0, Meeting 1, Lab 2, Breakout 3.
            // Unmatched types keep 0.
            if (z.type == "Desk")
            {
                imageIndex = 0;
            }
            else if (z.type == "Meeting")
            {
                imageIndex = 1;
            }
            else if (z.type == "Lab")
            {
                imageIndex = 2;
            }
            else if (z.type == "Breakout")
            {
                imageIndex = 3;
            }


            imageIndex = 2;

            //Create new item for this Zone
            ListViewItem item = new ListViewItem(z.name, imageIndex);
            item.Font = new Font("Century Gothic", 8, FontStyle.Bold);
            item.ForeColor = Color.White;
            item.Text = z.name;
        }

        private void addNewZoneTileButton(Zone z)
        {
        }

        private void SizeLastColumn(ListView lv)
        {
            // In WinForms a column width of -2 auto-sizes that column, and for the last column it
            // stretches to fill the remaining width. The list needs at least one column, or the
            // index becomes -1 and throws.
            lv.Columns[lv.Columns.Count - 1].Width = -2;
        }

        /**
         Return reference to the Zone with the given name or null
         */
        private Zone getSelectedZone(string zoneName)
        {

            // Returns null for an empty name without asking the zone manager.
            Zone z = null;
            if (zoneName != "")
            {
                z = this.zoneManager.getZoneByName(zoneName);
            }

            return z;
        }

        public Zone getLastSelectedZone()
        {
            // Resolves the stored LastSelectedZone name, so it returns null when no zone has been
            // selected.
            return getSelectedZone(LastSelectedZone);
        }

        /**
         Reset all modules except the Multicast manager and Upgrade manager
        */
        private void ResetSystemModules()
        {
            // Empties the zone and gateway managers and resets the zone count and the nextX/nextY
            // layout position to 5. The multicast and upgrade managers are left running.
            this.zoneManager.removeAll();
            this.GwManager.removeAll();
            currentZoneCount = 0;
            nextX = 5;
            nextY = 5;
        }
    }

   
}
