/*
 * Keeps the program's shared set of gateways and polls them over CoAP. addGateway and
 * removeGateway swap in new lists under a lock. startThreads starts an idle command thread and a
 * 2-second timer, and subscribes to MessageProcessor text messages. Each timer tick sends GET
 * requests for every gateway's discovery, inventory, identity and network resources and for each
 * of its devices. The callbacks hand each response, paired with a processor method, to
 * MonitoringQueue. The processors find the gateway from the response's source address and update
 * it. Discovery also marks gateways Online, queues IP-configuration lookups that the message
 * handler later settles, and requests newly listed actuators and sensors so that their responses
 * add device models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using BelbeZo.Devices;
using BelbeZo.Models;
using BelbeZo.MonitorManager;
using BelbeZo.LogManager;
using BelbeZo.Utils;
using Newtonsoft.Json.Linq;
using CoAP;
using CoAP.Server;

namespace BelbeZo
{
    /// <summary>
    /// Each instance owns its own timer, thread and CoAP server. The gateway lists are static, so
    /// every instance reads and replaces the same two lists.
    /// </summary>
    public class GatewayManager
    {
        #region Fields

        /// <summary>
        /// Read in a loop by commandTask on its own thread and cleared by stopThreads. volatile
        /// makes the loop see the change without caching the value.
        /// </summary>
        volatile bool cmdThreadStarted;
        private Thread commandThread;
        /// <summary>
        /// Written fully qualified because System.Threading, System.Timers and System.Windows.Forms
        /// each declare a Timer type, and all three are imported.
        /// </summary>
        private System.Timers.Timer MonitorTimer;
        /// <summary>
        /// Built in the constructor with a single resource and stopped in stopThreads.
        /// </summary>
        private CoapServer coapServer;

        /// <summary>
        /// Taken by the changes to gatewaysList, which replace the list instead of changing it.
        /// </summary>
        private object gwListLock;
        public int WiredGatewaysCount { get; set; }
        public int WirelessGatewaysCount { get; set; }
        public int OnlineWiredGatewaysCount { get; set; }
        public int OnlineWirelessGatewaysCount { get; set; }
        public int WiredAmbientLightSensorCount { get; set; }
        public int WiredAirQualitySensorCount { get; set; }
        public int WiredOccupancySensorCount { get; set; }
        public int WiredColorTempSensorCount { get; set; }
        public int WiredTemperatureSensorCount { get; set; }
        public int WiredHumiditySensorCount { get; set; }
        public int WiredPowerSensorCount { get; set; }

        public int WirelessAmbientLightSensorCount { get; set; }
        public int WirelessAirQualitySensorCount { get; set; }
        public int WirelessOccupancySensorCount { get; set; }
        public int WirelessColorTempSensorCount { get; set; }
        public int WirelessTemperatureSensorCount { get; set; }
        public int WirelessHumiditySensorCount { get; set; }
        public int WirelessSwitchSensorCount { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// The lock object must exist before addGateway or removeGateway runs, so it is created
        /// first.
        /// </summary>
        public GatewayManager()
        {
            gwListLock = new object();

            coapServer = new CoapServer();

            // Serves the ControllerResource at path "/controller" on this instance's CoAP server.
            coapServer.Add(new ControllerResource("/controller"));
        }

        public void enableGateways()
        {

        }

        #endregion       

        /// <summary>
        /// Returns the list object that is current at the moment of the call. Later changes replace
        /// the static field instead of editing that object, so a caller holding the result keeps a
        /// snapshot that does not show later adds or removes.
        /// </summary>
        public List<gateway> getGatewayList()
        {
            return gatewaysList;
        }

        /// <summary>
        /// Static list of gateways, kept unique by IPv4Address in addGateway. The timer callback,
        /// the message handler and the UI all read or change it: a change puts a new list in its
        /// place, so a loop on another thread goes on over the list it started with.
        /// </summary>
        private static List<gateway> gatewaysList = new List<gateway>();
        /// <summary>
        /// Gateways that ResourceDiscoveryProcessor has marked for an immediate "ipconfig/get".
        /// Each timer tick walks this list. Like gatewaysList, it is replaced instead of changed,
        /// and removeAll empties it.
        /// </summary>
        private static List<gateway> gatewaysList_to_getImmediate_ipconfig = new List<gateway>();

        /// <summary>
        /// Ignores a gateway whose IPv4Address matches one already listed. It still drops the
        /// command thread's delay to 100 ms, even when the gateway is a duplicate.
        /// </summary>
        public void addGateway(gateway gw)
        {            
            CommandTaskSleepDelay = 100;
            lock (gwListLock)
            {
                foreach(gateway g in gatewaysList)
                {
                    if(g.IPv4Address == gw.IPv4Address)
                        return;
                }
                // The list is copied and then extended. A loop on another thread therefore
                // finishes over the old list without an InvalidOperationException from a change
                // during enumeration.
                gatewaysList = new List<gateway>(gatewaysList) { gw };
            }
        }

        /// <summary>
        /// Marks the gateway Offline before removing it, so any code still holding it sees the new
        /// status. Removal compares entries with !=, and the emptiness check runs after the lock is
        /// released.
        /// </summary>
        public void removeGateway(gateway g)
        {
            g.setStatusOfEndpoint(GatewayStatus.Offline);
            lock (gwListLock)
                gatewaysList = gatewaysList.Where(x => x != g).ToList();
            if (gatewaysList.Count == 0)
            {
                // With no gateways left, the command thread goes back to its 5-second sleep.
                CommandTaskSleepDelay = 5000;
            }
        }

        /// <summary>
        /// Marks every listed gateway Offline, then installs a new empty list under the lock. The
        /// pending IP-configuration list is replaced too, so no lookups stay queued.
        /// </summary>
        public void removeAll()
        {
            if (gatewaysList.Count > 0)
            {
                foreach (gateway g in gatewaysList)
                {         
                    g.setStatusOfEndpoint(GatewayStatus.Offline);
                }
                lock (gwListLock)
                    gatewaysList = new List<gateway>();
            }

            if (gatewaysList_to_getImmediate_ipconfig.Count > 0)
            {
                gatewaysList_to_getImmediate_ipconfig = new List<gateway>();
            }            
        }

        public int getCount()
        {
            return gatewaysList.Count;
        }

        /// <summary>
        /// Counts only gateways whose status is Online. A gateway in another state, such as
        /// Loading, is counted neither here nor by GetTotalOfflineCount, so the two totals can add
        /// up to less than getCount.
        /// </summary>
        public int GetTotalOnlineCount()
        {
            int onlineCount = 0;
            foreach (gateway g in gatewaysList)
            {
                if(g.endpointStatus == GatewayStatus.Online)
                {
                    onlineCount++;
                }
            }
            return onlineCount;
        }

        /// <summary>
        /// Sums CounterPIR over the current list. An empty list gives 0, and the sibling
        /// GetTotal…Count methods work the same way for their own counters.
        /// </summary>
        public int GetTotalPIRCount()
        {
            int pirCount = 0;
            foreach (gateway g in gatewaysList)
            {
                pirCount += g.CounterPIR;
            }
            return pirCount;
        }

        public int GetTotalCTCount()
        {
            int ctCount = 0;
            foreach (gateway g in gatewaysList)
            {
                ctCount += g.CounterCT;
            }
            return ctCount;
        }

        public int GetTotalALCount()
        {
            int alCount = 0;
            foreach (gateway g in gatewaysList)
            {
                alCount += g.CounterAL;
            }
            return alCount;
        }

        public int GetTotalAQCount()
        {
            int aqCount = 0;
            foreach (gateway g in gatewaysList)
            {
                aqCount += g.CounterAQ;
            }
            return aqCount;
        }

        public int GetTotalTEMPCount()
        {
            int tempCount = 0;
            foreach (gateway g in gatewaysList)
            {
                tempCount += g.CounterTEMP;
            }
            return tempCount;
        }

        public int GetTotalHUMCount()
        {
            int humCount = 0;
            foreach (gateway g in gatewaysList)
            {
                humCount += g.CounterHUM;
            }
            return humCount;
        }

        public int GetTotalOfflineCount()
        {
            int offlineCount = 0;
            foreach (gateway g in gatewaysList)
            {
                if (g.endpointStatus == GatewayStatus.Offline)
                {
                    offlineCount++;
                }
            }
            return offlineCount;
        }

        /// <summary>
        /// Returns the first gateway whose IPv4Address equals the text exactly, or null when none
        /// does. GetGatewayFromResponse and GetMotorModel depend on this lookup.
        /// </summary>
        public gateway getGatewayByAddress(string address)
        {
            foreach(gateway g in gatewaysList)
            {
                if (g.IPv4Address == address)
                {                    
                    return g;
                }
            }
            return null;
        }

        /// <summary>
        /// True as soon as any gateway reports connected. An empty list gives false.
        /// </summary>
        public bool isGatewayConnected()
        {
            foreach (gateway g in gatewaysList)
            {
                if (g.isConnected() == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The pause of the command thread's loop, in milliseconds. It starts at 5000, addGateway
        /// sets it to 100, and removeGateway restores 5000 once the list is empty.
        /// </summary>
        private int CommandTaskSleepDelay = 5000;

        /// <summary>
        /// Added to 100 to give the pause after each discovery request in a tick. With the value
        /// 100 that pause is 200 ms.
        /// </summary>
        double LastRTT = 100;

        /// <summary>
        /// The flag is set before the thread starts; otherwise commandTask could see false and exit
        /// at once.
        /// </summary>
        public void startThreads()
        {
            cmdThreadStarted = true;

            commandThread = new Thread(commandTask);
            if (commandThread != null)
            {
                commandThread.Name = "commandThread";
                commandThread.Start();
            }


            // Raises Elapsed every 2000 ms on a thread-pool thread, so ticks run beside the UI and
            // the command thread.
            MonitorTimer = new System.Timers.Timer(2000);
            if (MonitorTimer != null)
            {
                MonitorTimer.Elapsed += MonitorTimer_Elapsed;
                MonitorTimer.Start();
            }

            // Removing the handler before adding it means that calling startThreads twice still
            // leaves only one subscription.
            MessageProcessor.OnMessageReceived -= MessageProcessor_OnMessageReceived;
            MessageProcessor.OnMessageReceived += MessageProcessor_OnMessageReceived;
        }

        /// <summary>
        /// Reacts only to messages holding one of three IP-configuration phrases, in any letter
        /// case. The gateway is named by the text before the first ']'. For "[X] Static IP
        /// configuration is set", parts[0] is "[X"; the '[' becomes a space and trimming leaves
        /// "X". That text is compared with each gateway's trimmed address.
        /// </summary>
        private void MessageProcessor_OnMessageReceived(string message)
        {
            try
            {
                if (message.ToLowerInvariant().Contains("static ip configuration is set") 
                    || message.ToLowerInvariant().Contains("dynamic ip configuration is set") 
                    || message.ToLowerInvariant().Contains("ip configuration not set"))
                {
                    string[] parts = message.Split(']');
                    
                    if(parts == null)
                        return;

                    if (parts.Length == 0)
                        return;

                    // Loops over a copy, so a list replaced by another thread does not disturb the
                    // loop.
                    foreach (gateway g in gatewaysList.ToList())
                    {
                        if (g.IPv4Address.ToString().Trim() == parts[0].Replace('[',' ').Trim())
                        {
                            // A gateway whose IP_Type reads "WAITING" in any case is Reset before
                            // its new type is written.
                            if (g.IP_Type.ToUpperInvariant().Trim() == "WAITING")
                            {
                                g.Reset();
                            }

                            // The static phrase is tested first. Both the "dynamic" and the "not
                            // set" messages produce "Dynamic". Either branch clears
                            // isNeedTogetIpCOnfiguration, which stops the timer's repeated
                            // "ipconfig/get" commands for this gateway.
                            if (message.ToLowerInvariant().Contains("static ip configuration is set"))
                            {                                
                                g.IP_Type = "Static";
                                g.isNeedTogetIpCOnfiguration = false;
                                g.isForceResetIpConfigBtn = true;
                                g.isStaticIpConfigurtion = true;

                                LogManager.Log.Instance.Logger.Debug("STATIC IP RECEIVED FOR: " + g.IPv4Address.ToString().Trim());
                            }
                            else if (message.ToLowerInvariant().Contains("dynamic ip configuration is set") 
                                || message.ToLowerInvariant().Contains("ip configuration not set"))
                            {
                                g.IP_Type = "Dynamic";
                                g.isNeedTogetIpCOnfiguration = false;
                                g.isForceResetIpConfigBtn = true;
                                g.isStaticIpConfigurtion = false;

                                LogManager.Log.Instance.Logger.Debug("IP CONFIG RECEIVED FOR: " + g.IPv4Address.ToString().Trim());
                            }                            
                        }
                    }                  
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and the message is dropped. The handler never throws
                // back into MessageProcessor.
                LogManager.Log.Instance.Logger.Error("Gateway MessageDispatch_OnMessageReceived " + ex.Message);
            }
        }
        /// <summary>
        /// Stores the gateway so that the next timer tick requests its identity resource once and
        /// then clears the field.
        /// </summary>
        public void getGatewayUpdatedName(gateway gateway)
        {
            currentNameModifiedGateway = gateway;
        }

        /// <summary>
        /// Set while a tick runs, so a tick that fires while the previous one is still running
        /// returns at once. Ticks can overlap because each gateway's pass sleeps, and a
        /// System.Timers.Timer raises Elapsed on schedule regardless.
        /// </summary>
        private bool IsInProgress { get; set; }

        /// <summary>
        /// Stores the motor so that the next tick requests its actuator resource once, through
        /// PayloadUpdateCallBack, and then clears the field.
        /// </summary>
        public void getAcctuatorInfo(CoapMotor motor)
        {
            currentCoapMotor = motor;
        }
        #region Polling

        /// <summary>
        /// For each gateway, in order: send pending IP-configuration commands, serve one queued
        /// motor or name request, fetch .well-known/core, pause, then fetch inventory, identity and
        /// network data. After that come inventory and data GETs for every light, sensor and motor.
        /// All requests go out with callbacks, so replies arrive later, through the callbacks and
        /// MonitoringQueue.
        /// </summary>
        private void MonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsInProgress)
                return;

            IsInProgress = true;

            String url = String.Empty;
                                  
            try
            {
                gateway g_temp_get_ipconfig;

                // gatewaysList is read once here. A replacement made during the tick takes effect
                // on the next tick.
                foreach (gateway gd in gatewaysList)
                {
                    // Each queued entry is looked up again by address, so an entry whose gateway
                    // has left gatewaysList gives null and is skipped. A command is sent only
                    // while that gateway is Online and still needs its configuration. Because this
                    // inner loop sits inside the gateway loop, it is repeated once for each listed
                    // gateway in the tick.
                    foreach (gateway g_ip_config in gatewaysList_to_getImmediate_ipconfig)
                    {
                        g_temp_get_ipconfig = getGatewayByAddress(g_ip_config.IPv4Address);

                        if (g_temp_get_ipconfig != null && g_temp_get_ipconfig.getStatusOfEndpoint() == GatewayStatus.Online && g_temp_get_ipconfig.isNeedTogetIpCOnfiguration == true)
                        {
                            SendGetGatewayIPTypeCommand(g_temp_get_ipconfig);
                            LogManager.Log.Instance.Logger.Debug("IP CONFIG COMMAND SENT TO: " + g_temp_get_ipconfig.IPv4Address);                            
                        }
                    }

                    // Checked inside the gateway loop, so the request goes out during the first
                    // gateway's pass. With no gateways listed the field stays set until one is
                    // added.
                    if (currentCoapMotor != null)
                    {
                        gateway g = currentCoapMotor.GetParentGateway();

                        url = "coap://" + g.IPv4Address + ":5683/prirotec/actuators/" + currentCoapMotor.NodeAddress;

                        Helpers.DoGetRequest(url, true, PayloadUpdateCallBack);

                        currentCoapMotor = null;
                    }
                    if (currentNameModifiedGateway != null)
                    {
                        url = "coap://" + currentNameModifiedGateway.IPv4Address + ":5683/prirotec/identity";

                        Helpers.DoGetRequest(url, true, GatewayLabelCallback);

                        currentNameModifiedGateway = null;
                    }
                    Console.WriteLine("Starting Device Discovery " + gd.IPv4Address);
                    url = "coap://" + gd.IPv4Address + ":5683/.well-known/core";

                    Helpers.DoGetRequest(url, true, WellKnownResourceDiscoveryCallback);
                   
                    // Convert.ToInt32 rounds the double, so LastRTT at 100 gives a 200 ms sleep
                    // before the inventory request.
                    Thread.Sleep(Convert.ToInt32(LastRTT + 100));
                    url = "coap://" + gd.IPv4Address + ":5683/prirotec/inventory";

                    Helpers.DoGetRequest(url, true, GatewayVersionInfoCallback);
                    GetGatewayLable(gd);

                    url = "coap://" + gd.IPv4Address + ":5683/prirotec/network";

                    Helpers.DoGetRequest(url, true, NetworkInfoCallback);

                    // Each light gets two requests: its inventory goes to
                    // ActuatorVersionInfoCallback and its state goes to ActuatorDataCallback.
                    foreach (CoapActuator a in gd.CoapLights)
                    {
                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/actuators/" + a.NodeAddress + "/inventory";

                        Helpers.DoGetRequest(url, true, ActuatorVersionInfoCallback);

                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/actuators/" + a.NodeAddress;

                        Helpers.DoGetRequest(url, true, ActuatorDataCallback);
                    }

                    // Sensors are addressed by Name in the URL, while actuators are addressed by
                    // NodeAddress.
                    foreach (CoapSensor s in gd.CoapSensors)
                    {
                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/sensors/" + s.Name + "/inventory";

                        Helpers.DoGetRequest(url, true, SensorVersionInfoCallback);

                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/sensors/" + s.Name;

                        Helpers.DoGetRequest(url, true, SensorDataCallback);
                    }

                    // Motor state goes through PayloadUpdateCallBack rather than
                    // ActuatorDataCallback, so each reply refreshes the motor's name as well as
                    // its value.
                    foreach (CoapMotor m in gd.CoapMotors)
                    {
                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/actuators/" + m.NodeAddress + "/inventory";

                        Helpers.DoGetRequest(url, true, ActuatorVersionInfoCallback);

                        url = "coap://" + gd.IPv4Address + ":5683/prirotec/actuators/" + m.NodeAddress;

                        Helpers.DoGetRequest(url, true, PayloadUpdateCallBack);
                    }
                }

                //if all gateways are already counted then stop showing counting icon
                if (isShowCountSpinner == true)
                {
                    isShowCountSpinner = false;
                    // frmMainHome must be assigned before a tick runs with isShowCountSpinner
                    // true.
                    frmMainHome.StopCounterSpinner();
                }

                // Runs once per tick, after every gateway has been polled.
                Utilities.updateOnlineGatewayCount(frmMainHome);
            }
            catch (Exception ex)
            {
                // An exception ends the whole tick, so the remaining gateways wait for the next
                // tick. The flag is cleared here and again below, so later ticks are not blocked.
                IsInProgress = false;

                LogManager.Log.Instance.Logger.Error(ex.Message, ex);
            }

            IsInProgress = false;
        }

        /// <summary>
        /// Requests the identity resource of any gateway that is not Offline. A null gateway is
        /// ignored.
        /// </summary>
        public void GetGatewayLable(gateway g)
        {
            if (g == null)
                return;

            if (g.endpointStatus != GatewayStatus.Offline)
            {
                String url = "coap://" + g.IPv4Address + ":5683/prirotec/identity";

                Helpers.DoGetRequest(url, true, GatewayLabelCallback);
            }
        }

        /// <summary>
        /// Queues the text command "ipconfig/get" on a gateway that is not Offline. Any exception
        /// from insertCommand is ignored. The reply arrives as a message handled by
        /// MessageProcessor_OnMessageReceived.
        /// </summary>
        public void SendGetGatewayIPTypeCommand(gateway g)
        {
            try
            {
                if (g == null)
                    return;

                if (g.endpointStatus != GatewayStatus.Offline)
                {
                    g.insertCommand("ipconfig/get");
                }
            }
            catch (Exception)
            {
                
            }            
        }
        /// <summary>
        /// Unsubscribes first, so no messages are handled while shutting down. The rest runs only
        /// after startThreads, so a second call only repeats the unsubscribe. Order: abort the
        /// command thread, clear the flag, stop and dispose the timer, then stop the CoAP server,
        /// with 50 ms pauses between.
        /// </summary>
        public void stopThreads()
        {
            MessageProcessor.OnMessageReceived -= MessageProcessor_OnMessageReceived;

            if (cmdThreadStarted)
            {
                commandThread.Abort();

                cmdThreadStarted = false;

                Thread.Sleep(50);

                MonitorTimer.Stop();

                MonitorTimer.Dispose();

                Thread.Sleep(50);
                // Terminate CoAP server
                coapServer.Stop();
            }
        }


        /// <summary>
        /// removeAll runs first, so every gateway is marked Offline and the lists are emptied
        /// before the polling stops.
        /// </summary>
        public void Terminate()
        {
            removeAll();

            stopThreads();
        }

        /// <summary>
        /// Queues the same command on every listed gateway, in list order.
        /// </summary>
        public void injectCommand(String cmd)
        {
            foreach (gateway g in gatewaysList)
            {
                g.insertCommand(cmd);
            }
        }

        /// <summary>
        /// Applies enablePIR or disablePIR to every listed gateway. enableAL, enableAQ and enableCT
        /// below follow the same pattern for their own settings.
        /// </summary>
        public void enablePIR(bool enable)
        {
            foreach (gateway g in gatewaysList)
            {
                if (enable)
                    g.enablePIR();
                else
                    g.disablePIR();
            }
        }

        public void enableAL(bool enable)
        {
            foreach (gateway g in gatewaysList)
            {
                if (enable)
                    g.enableAL();
                else
                    g.disableAL();
            }
        }

        public void enableAQ(bool enable)
        {
            foreach (gateway g in gatewaysList)
            {
                if (enable)
                    g.enableAQ();
                else
                    g.disableAQ();
            }
        }
        public void enableCT(bool enable)
        {
            foreach (gateway g in gatewaysList)
            {
                if (enable)
                    g.enableCT();
                else
                    g.disableCT();
            }
        }
        /// <summary>
        /// Queues one command on each gateway with a 100 ms pause after each, so the caller is
        /// blocked about 100 ms per gateway.
        /// </summary>
        public void enableBeaconPings()
        {
            foreach (gateway g in gatewaysList)
            {
                String command = "/fw/setting/A/1";

                g.insertCommand(command);

                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// One-shot request slot filled by getAcctuatorInfo and emptied by the next timer tick. A
        /// second call before that tick replaces the first motor.
        /// </summary>
        public CoapMotor currentCoapMotor;

        /// <summary>
        /// One-shot request slot filled by getGatewayUpdatedName and emptied by the next timer
        /// tick.
        /// </summary>
        public gateway currentNameModifiedGateway;

        #endregion

        #region Background threads        

        /// <summary>
        /// Both branches sleep CommandTaskSleepDelay, so the loop notices a cleared flag within one
        /// delay: 100 ms while gateways exist, 5000 ms otherwise.
        /// </summary>
        private void commandTask()
        {
            while (cmdThreadStarted)
            {
                if (getCount() == 0)
                {
                    Thread.Sleep(CommandTaskSleepDelay);
                    continue;
                }
                Thread.Sleep(CommandTaskSleepDelay);
            }
        }
        #endregion

       

        #region Discovery
        /// <summary>
        /// Reads a link-format discovery reply and requests each actuator and sensor that the
        /// gateway does not already hold. Requests are spaced 100 ms apart, so a long link list
        /// blocks the calling thread for that long.
        /// </summary>
        public void UpdateGatewaysSubDevicesList(CoAP.Response response, gateway g)
        {
            char[] delim = { ':' };
            Zone z = g.ParentZone;

            // A null response or gateway shows a modal error box on the calling thread and stops
            // there.
            if (response == null || g == null)
            {
                MessageBox.Show("Unable to contact gateway", "ERROR", MessageBoxButtons.OK);
                return;
            }

            // Gateways using the "PrirotecUDPv1" protocol do not take part in CoAP sub-device
            // discovery.
            if (g.Protocol == "PrirotecUDPv1")
                return;

            string sourceIp = response.Source.ToString();
            string[] data = sourceIp.Split(delim);
            // Only payloads in CoRE link format are parsed. Any other content type is ignored.
            if (response.ContentType == MediaType.ApplicationLinkFormat)
            {
                IEnumerable<WebLink> weblinks = LinkFormat.Parse(response.PayloadString);
                if (weblinks == null)
                {
                    Console.WriteLine("Failed parsing link format");
                    return;
                }

                // Device IDs already requested in this call. Links such as
                // "/prirotec/actuators/12" and "/prirotec/actuators/12/inventory" both give "12",
                // so only one request goes out for that device.
                List<String> urlActList = new List<String>();
                List<String> urlSenList = new List<String>();
                char[] delim1 = { '/' };
                
      	        foreach (WebLink wl in weblinks)
                {
                    string path = wl.Uri.ToString();
                    // A path such as "/prirotec/actuators/12" splits, without its leading '/', into
                    // "prirotec", "actuators", "12". A link with fewer than two segments throws
                    // IndexOutOfRangeException.
                    string[] parts = path.TrimStart('/').Split(delim1);
                    
                    if (parts[1] == "actuators")
                    {
                        if (!urlActList.Contains(parts[2]))
                        {
                            urlActList.Add(parts[2]);
                            
                            // The URL is rebuilt from the gateway's stored address, not from the
                            // response source, with the first three path segments joined again.
                            string url = "coap://" + g.IPv4Address +":5683/"+ parts[0] + "/" + parts[1] + "/" + parts[2];  

                            // Known devices are skipped, so repeated discovery on later ticks does
                            // not request them again.
                            if (g.IsLightAlreadyInGateway(url) == false)
                            {
                                Helpers.DoGetRequest(url, true, GatewayActuatorsResourceDiscoveryCallback);
                                Thread.Sleep(100);
                            }                            
                        }
                    }
                    else if (parts[1] == "sensors")
                    {
                        if (!urlSenList.Contains(parts[2]))
                        {
                            urlSenList.Add(parts[2]);

                            string url = "coap://" + g.IPv4Address + ":5683/" + parts[0] + "/" + parts[1] + "/" + parts[2];

                            if (g.IsSensorAlreadyInGateway(url) == false)
                            {
                                Helpers.DoGetRequest(url, true, GatewaySensorsResourceDiscoveryCallback);
                                Thread.Sleep(100);
                            }
                        }
                    }
                }
            }          
        }

        /// <summary>
        /// Each callback below only queues the response with its processor. The processing runs
        /// wherever MonitoringQueue runs it, not on the CoAP callback thread.
        /// </summary>
        private void WellKnownResourceDiscoveryCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, ResourceDiscoveryProcessor);
        }

        private void ActuatorVersionInfoCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, ActuatorVersionInfoProcessor);
        }

        private void SensorVersionInfoCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, SensorVersionInfoProcessor);
        }

        private void SensorDataCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, SensorDataProcessor);
        }

        private void GatewayVersionInfoCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, GatewayVersionInfoProcessor);
        }

        private void GatewayLabelCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, GatewayLabelProcessor);
        }
        private void NetworkInfoCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, NetworkInfoProcessor);
        }        

        private void ActuatorDataCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, ActuatorDataProcessor);
        }

        private void PayloadUpdateCallBack(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, PayloadUpdateProcessor);
        }
        
        private void GatewaySensorsResourceDiscoveryCallback(object sender, ResponseEventArgs e)
        {
            MonitoringQueue.Instance.Store(e.Response, GatewaySensorResourceProcessor);
        }
        /// <summary>
        /// A discovery reply marks its gateway as alive. Loading gateways are left as they are.
        /// Otherwise, when no firmware update is running and the gateway was not Online or still
        /// needs its IP configuration, getIpConfig is called and the gateway is queued once for the
        /// timer. The gateway is then set Online. UDPv1 gateways stop before sub-device discovery.
        /// </summary>
        void ResourceDiscoveryProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
                return;
            }

            gateway g = GetGatewayFromResponse(response);

            if (g == null)
                return;            

            if (g.endpointStatus != GatewayStatus.Loading)
            {
                if (Utilities.isFirmwareUpdateisON == false)
                {
                    if (g.endpointStatus != GatewayStatus.Online || g.isNeedTogetIpCOnfiguration == true)
                    {
                        g.getIpConfig();
                        // The list is copied and extended, like gatewaysList, so the timer's loop
                        // over it is not disturbed.
                        if (gatewaysList_to_getImmediate_ipconfig.Contains(g) == false)
                            gatewaysList_to_getImmediate_ipconfig = new List<gateway>(gatewaysList_to_getImmediate_ipconfig) { g };
                    }                    
                }

                g.setStatusOfEndpoint(GatewayStatus.Online);
            }

            if (g.Protocol == "PrirotecUDPv1")
                return;
           
            UpdateGatewaysSubDevicesList(response, g);
        }

        /// <summary>
        /// Applies one inventory reply to every light and every motor whose uuid equals the reply's
        /// uuid. Devices with other uuids are left alone.
        /// </summary>
        void ActuatorVersionInfoProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {             
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

	        foreach (CoapActuator l in g.CoapLights)
            {
                var uuid = Helpers.ExtractUuid(child);
                if(uuid == l.uuid)
                {
                    Helpers.ExtractActuatorInfo(child, l);
                }
            }
	
            foreach (CoapMotor m in g.CoapMotors)
            {
                var uuid = Helpers.ExtractUuid(child);
                if(uuid == m.uuid)
                {
                    Helpers.ExtractActuatorInfo(child, m);
                }
            }
        }

        void SensorVersionInfoProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {             
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

            foreach (CoapSensor s in g.CoapSensors)
            {
                var uuid = Helpers.ExtractUuid(child);
                if(uuid == s.uuid)
                {
                    Helpers.ExtractSensorInfo(child, s);
                }
            }
        }

        /// <summary>
        /// Updates value, RSSI and the RSSI tmvl of each sensor whose uuid matches. The value is
        /// read according to that sensor's own sensorType.
        /// </summary>
        void SensorDataProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {             
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

            foreach (CoapSensor s in g.CoapSensors)
            {
                var uuid = Helpers.ExtractUuid(child);
                if(uuid == s.uuid)
                {
                    s.SetValue(Helpers.ExtractSensorData(child, s.sensorType));
                    s.SetRssi(Helpers.ExtractSensorRssi(child));
                    s.SetRssiTmvl(Helpers.ExtractSensorRssiTmvl(child));
                }
            }
        }

        /// <summary>
        /// Stores the reply's content type, the firmware version and the gateway UUID on the
        /// gateway.
        /// </summary>
        void GatewayVersionInfoProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {               
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

            g.ContentType = response.ContentType;
            g.Version = Helpers.ExtractVersionInfo(child);
            g.UUID = Helpers.ExtractUuid(child);
        }

        /// <summary>
        /// Stores the gateway's label. When the name popup is waiting on a gateway with the same
        /// address, the label is passed to it so the popup can check that the new name was saved.
        /// </summary>
        void GatewayLabelProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {               
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }
           
            g.ContentType = response.ContentType;
            g.GatewayLabel = Helpers.ExtractLabelInfo(child);

            if(gatewaynamePopup != null)
            {
                if(gatewaynamePopup.gatewayNameToUpdate != null)
                {
                    if (gatewaynamePopup.gatewayNameToUpdate.IPv4Address == g.IPv4Address)
                    {
                        gatewaynamePopup.checkGatewayNameSaved(g.GatewayLabel);
                    }
                }
            }
        }
        
        /// <summary>
        /// For a gateway with isHideGateway equal to 1, the power-recycle check runs on every
        /// network reply before the payload is parsed, even if the payload then fails to parse. A
        /// parsed reply sets the server IP and the MAC address.
        /// </summary>
        void NetworkInfoProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }
            
            if (g.isHideGateway == 1)
            {
                g.check_for_powerRecycle_After_NewIpConfig(g.powerRecycle_statuscallback);
            }

            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {
                return;
            }

            g.transcendServer = Helpers.ExtractServerIP(child);

            g.MACAddress = Helpers.ExtractMacAddress(child);
        }
        /// <summary>
        /// Only lights are matched here. The gateway's ContentType changes only when a light's uuid
        /// matches.
        /// </summary>
        void ActuatorDataProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
                return;
            }
           
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {                
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

            foreach (CoapActuator l in g.CoapLights)
            {
                var uuid = Helpers.ExtractUuid(child);
                if(uuid == l.uuid)
                {
                    g.ContentType = response.ContentType;
                    l.SetPresentValue(Helpers.ExtractLightPresentValue(child));
                    l.SetRssi(Helpers.ExtractSensorRssi(child));
                    l.SetRssiTmvl(Helpers.ExtractSensorRssiTmvl(child));
                }
            }

        }
        /// <summary>
        /// Updates the name and present value of each motor whose uuid matches. Replies for lights
        /// are ignored.
        /// </summary>
        void PayloadUpdateProcessor(CoAP.Response response)
        {
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
                return;
            }
            
            JObject child = Helpers.ParseResponse(response);
            if (child == null)
            {
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }

            foreach (CoapMotor m in g.CoapMotors)
            {
                var uuid = Helpers.ExtractUuid(child);
                if (uuid == m.uuid)
                {
                    g.ContentType = response.ContentType;
                    
                    m.SetName(Helpers.ExtractMotorName(child));

                    m.SetPresentValue(Helpers.ExtractMotorPresentValue(child));
                }
            }
        }

        /// <summary>
        /// Adds the sensor built from the reply to both the gateway's zone and the gateway. Nothing
        /// is added when the gateway, its zone or the sensor cannot be found or built.
        /// </summary>
        void GatewaySensorResourceProcessor(CoAP.Response response)
        {
            Zone z = null;

            if (response == null)
            {
                Utilities.DEBUG_MSG(LogLevel.None, "DISCOVERY Request timeout", true);
                return;
            }

            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }
            z = g.ParentZone;
           
            if (z == null)
            {
                return;
            }

            CoapSensor s = Helpers.CreateCoapSensorInstance(response, g);
            if (s == null)
            {
                return;
            }
            Console.WriteLine("-- ADDING ==  " + s.Name + ":" + s.Class + ":" + s.Unit + " to " + z.name + " and gateway " + g.IPv4Address);
            z.addCoapSensor(s);
            g.AddCoapSensor(s);
        }

        /// <summary>
        /// Takes the text before the first ':' in the response's source endpoint, so "host:5683"
        /// gives "host". That text is used as the gateway address.
        /// </summary>
        private gateway GetGatewayFromResponse(CoAP.Response response)
        {
            char[] delim = { ':' };
            string sourceIp = response.Source.ToString();
            string[] data = sourceIp.Split(delim);
            return getGatewayByAddress(data[0]);
        }

        /// <summary>
        /// Unlike the other callbacks, this one works directly on the callback thread without going
        /// through MonitoringQueue. It needs the sender to be the originating Request, whose path
        /// is passed on for building the actuator.
        /// </summary>
        void GatewayActuatorsResourceDiscoveryCallback(object sender, CoAP.ResponseEventArgs e)
        {
            CoAP.Response response = e.Response;
            string URI = ((Request)sender).URI.AbsolutePath;
            Utilities.DEBUG_MSG(LogLevel.None, MethodBase.GetCurrentMethod().Name + response?.ToString(), true);
            if (response == null)
            {
                Console.WriteLine("DISCOVERY Request timeout");
                return;
            }


            gateway g = GetGatewayFromResponse(response);
            if (g == null)
            {
                return;
            }


            CoapActuator actuator = Helpers.CreateCoapActuatorInstance(response, g, URI);
            if (actuator == null)
            {
                return;
            }
            Console.WriteLine("-- adding " + actuator.name + " to default zone and gateway " + g.IPv4Address);

            // A "motor" actuator is stored as a CoapMotor and changes the gateway's Class to
            // MotorGateway. Every other type is stored as a light.
            if (actuator.deviceType == "motor")
            {
                g.AddCoapMotor((CoapMotor)actuator);
                g.Class = GatewayType.MotorGateway;
            }
            else
            {

                g.AddCoapLight(actuator);
            }
        }

        #endregion

        /// <summary>
        /// Queues "motorgroup/get/label/1" through "/5" with a 100 ms pause after each, blocking
        /// the caller for about half a second.
        /// </summary>
        public void FetchGroupLabels(gateway motorGW)
        {
            String command = "motorgroup/get/label/";

            for (int i = 1; i <= 5; i++)
            {
                motorGW.insertCommand(command + i);

                Thread.Sleep(100);
            }
        }


        /// <summary>
        /// Expects a listed gateway with the given address. Returns that gateway's first motor
        /// whose NodeAddress matches, or null when none does.
        /// </summary>
        internal CoapMotor GetMotorModel(string ipAddress, string nodeAddress)
        {
            gateway g = getGatewayByAddress(ipAddress);

            foreach(CoapMotor motor in g.CoapMotors)
            {
                if(motor.NodeAddress == nodeAddress)
                {
                    return motor;
                }
            }
            return null;
        }

        /// <summary>
        /// Home form used by each timer tick to stop the count spinner and update the online
        /// gateway count.
        /// </summary>
        public Home frmMainHome;

        /// <summary>
        /// Set by outside code and cleared by the first tick that runs after it is set.
        /// </summary>
        public bool isShowCountSpinner = false;

        /// <summary>
        /// Name popup that GatewayLabelProcessor notifies when a label arrives for the gateway the
        /// popup is editing.
        /// </summary>
        public MotorNamePopup gatewaynamePopup;
    }
}
