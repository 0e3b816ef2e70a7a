using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Windows.Forms;
using BelbeZo;
using BelbeZo.Devices;
using BelbeZo.Dispatcher;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CoAP.Server.Resources;
using CoAP.Server;
using CoAP;
using PeterO.Cbor;

namespace BelbeZo
{
    /// <summary>
    /// One gateway found at an IPv4 address, with the lights, motors and sensors discovered behind
    /// it. CoAP polling fills its identity and status (GatewayManager); UDP text commands go to
    /// the gateway through UdpDispatch on UdpCommandPort, and the gateway's UDP replies reach this
    /// object through MessageProcessor.
    /// </summary>
    public class gateway
    {
        /// <summary>
        /// UDP port the gateway takes text commands on; also its TCP port for group_tcp_command.
        /// </summary>
        public const int UdpCommandPort = 9760;

        /// <summary>
        /// Reply wait of one power-recycle check, in milliseconds.
        /// </summary>
        private const int PowerRecycleReplyTimeout = 5000;

        /// <summary>
        /// Resets re-sent by the power-recycle check before the gateway is reported as not back.
        /// </summary>
        private const int MaxResetRetriesAfterIpChange = 3;

        /// <summary>
        /// Reply wait of group_tcp_command, in milliseconds.
        /// </summary>
        private const int TcpReplyTimeout = 5000;

        private const string ResetCommand = "/fw/reset";
        private const string ForceResetCommand = "/fw/reset/force";
        private const string PingCommand = "/fw/ping";

        private MessageProcessor msgProcessor = null;
        private volatile bool isPowerRecycleCheckRunning = false;

        #region Identity

        public string IPv4Address { get; set; }

        /// <summary>
        /// "CoAPv1" or "PrirotecUDPv1".
        /// </summary>
        public string Protocol { get; set; }
        public GatewayType Class { get; set; }
        public int ContentType { get; set; }
        public string Version { get; set; }
        public string UUID { get; set; }
        public string GatewayLabel { get; set; }
        public string MACAddress { get; set; }

        /// <summary>
        /// Server address the gateway reports (e.madr of /prirotec/network).
        /// </summary>
        public string transcendServer { get; set; }
        public Zone ParentZone { get; set; }

        #endregion

        #region Status

        /// <summary>
        /// Offline until the first CoAP reply.
        /// </summary>
        public GatewayStatus endpointStatus { get; private set; }
        public UpgradeStatus FirmwareUpgradeStatus { get; set; }

        #endregion

        #region IP configuration

        /// <summary>
        /// "Static", "Dynamic", or "Waiting" while a new configuration is being applied.
        /// </summary>
        public string IP_Type = "";
        public bool isNeedTogetIpCOnfiguration = false;
        public bool isForceResetIpConfigBtn = false;
        public bool isStaticIpConfigurtion = false;

        /// <summary>
        /// 1 hides the gateway's row, 2 shows it again.
        /// </summary>
        public int isHideGateway = 0;
        public bool isPowerRecycled = false;
        public DateTime ipCOngigurationChangedtime;
        public string newIpAddres_afterIpChange = "";
        public string OldIpAddres_beforeIpChange = "";
        public int Reset_Retries_afterIpChange = 0;

        /// <summary>
        /// Set to 1 by Reset; Home sets it back to -1 once every gateway has been reset.
        /// </summary>
        public int isRestCommandSend = 0;

        /// <summary>
        /// Callback given to the last check_for_powerRecycle_After_NewIpConfig.
        /// </summary>
        public Action<string> powerRecycle_statuscallback = null;

        #endregion

        #region Devices and counters

        public List<CoapActuator> CoapLights = new List<CoapActuator>();
        public List<CoapMotor> CoapMotors = new List<CoapMotor>();
        public List<CoapSensor> CoapSensors = new List<CoapSensor>();

        public int CounterPIR = 0;
        public int CounterAL = 0;
        public int CounterAQ = 0;
        public int CounterCT = 0;
        public int CounterTEMP = 0;
        public int CounterHUM = 0;
        public int CounterPWR = 0;
        public int CounterSW = 0;

        #endregion

        #region Sensor values received over UDP

        private sensor PIR = new sensor();
        private sensor AL = new sensor();
        private sensor AQ = new sensor();
        private sensor PWR = new sensor();
        private sensor Temp = new sensor();
        private sensor Hum = new sensor();
        public sensor CT = new sensor();

        #endregion

        #region Motor groups and firmware

        /// <summary>
        /// Names of motor groups 1 to 5; index 0 is group 1.
        /// </summary>
        public string[] arrGroupNameLabel = new string[] { "", "", "", "", "" };

        /// <summary>
        /// The open rename dialog of one of this gateway's groups, if any.
        /// </summary>
        public GroupNamePopup groupNamePopupObj = null;

        /// <summary>
        /// The open groups window of this gateway, if any.
        /// </summary>
        public frmGroupsPopup groupinfoPopupObj = null;

        public bool isNewFirmwareLoaded = false;
        public bool isTFTP_FW_LOG_VERBOSE = false;
        public bool isTFTP_ip_command_sent = false;
        public bool isTFTP_Filename_Sent = false;
        public bool isTFTP_Load_sent = false;
        public bool isTFTP_install_command_sent = false;
        public int firmware_info_commands_retry = 0;

        #endregion

        /// <summary>
        /// Raised with each sensor value MessageProcessor parses from this gateway's datagrams.
        /// </summary>
        public event NewSensorValueEventHandler gwNewSensorValueReceivedFromMsgProcessor;

        /// <summary>
        /// Creates the gateway at ipv4 and listens to mp for the sensor values and firmware states
        /// this gateway sends.
        /// </summary>
        /// <param name="ipv4">Gateway address, compared exactly with reply sources</param>
        /// <param name="mp">The program's message processor</param>
        public gateway(string ipv4, MessageProcessor mp)
        {
            IPv4Address = ipv4;
            GatewayLabel = "N/A";
            Version = "";
            UUID = "";
            MACAddress = "";
            transcendServer = "";
            endpointStatus = GatewayStatus.Offline;

            msgProcessor = mp;
            msgProcessor.OnNewSensorValueParsed += MsgProcessor_OnNewSensorValueParsed;
            msgProcessor.OnStatusMessage += MsgProcessor_OnStatusMessage;
        }

        private void MsgProcessor_OnNewSensorValueParsed(object sender, SensorEventArgs e)
        {
            if (e.ipAddress != IPv4Address)
            {
                return;
            }

            if (gwNewSensorValueReceivedFromMsgProcessor != null)
            {
                gwNewSensorValueReceivedFromMsgProcessor(this, e);
            }
        }

        private void MsgProcessor_OnStatusMessage(object sender, StatusEventArgs e)
        {
            if (e.ipAddress != IPv4Address)
            {
                return;
            }

            setStatusOfEndpoint(e.status);
        }

        #region Status

        public void setStatusOfEndpoint(GatewayStatus status)
        {
            endpointStatus = status;
        }

        public GatewayStatus getStatusOfEndpoint()
        {
            return endpointStatus;
        }

        public bool isConnected()
        {
            return endpointStatus == GatewayStatus.Online;
        }

        /// <summary>
        /// The gateway reported that it is provisioned ("prov"), so it leaves the Commissioning
        /// state.
        /// </summary>
        public void StopCommissioning()
        {
            if (endpointStatus == GatewayStatus.Commissioning)
            {
                setStatusOfEndpoint(GatewayStatus.Online);
            }
        }

        #endregion

        #region Devices

        /// <summary>
        /// Adds the light unless one with the same url is already listed.
        /// </summary>
        public void AddCoapLight(CoapActuator light)
        {
            lock (CoapLights)
            {
                if (IsLightAlreadyInGateway(light.url))
                {
                    return;
                }
                CoapLights.Add(light);
            }
        }

        /// <summary>
        /// Adds the motor unless one with the same url is already listed. Discovery replies arrive on
        /// several threads, so the check and the add are one step under the list's lock.
        /// </summary>
        public void AddCoapMotor(CoapMotor motor)
        {
            lock (CoapMotors)
            {
                if (IsLightAlreadyInGateway(motor.url))
                {
                    return;
                }
                CoapMotors.Add(motor);
            }
        }

        /// <summary>
        /// Adds the sensor unless one with the same url is already listed.
        /// </summary>
        public void AddCoapSensor(CoapSensor coapSensor)
        {
            lock (CoapSensors)
            {
                if (IsSensorAlreadyInGateway(coapSensor.url))
                {
                    return;
                }
                CoapSensors.Add(coapSensor);
            }
        }

        /// <summary>
        /// True when a light or a motor of this gateway has this url, e.g.
        /// "coap://10.0.0.5:5683/prirotec/actuators/1A".
        /// </summary>
        public bool IsLightAlreadyInGateway(string fullUrl)
        {
            foreach (CoapActuator light in CoapLights)
            {
                if (light.url == fullUrl)
                {
                    return true;
                }
            }
            foreach (CoapMotor motor in CoapMotors)
            {
                if (motor.url == fullUrl)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a sensor of this gateway has this url.
        /// </summary>
        public bool IsSensorAlreadyInGateway(string fullUrl)
        {
            foreach (CoapSensor s in CoapSensors)
            {
                if (s.url == fullUrl)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Sensor values

        public void setPIR(int value) { PIR.setValue1(value); }
        public void setAL(int value) { AL.setValue1(value); }
        public void setCT(int value) { CT.setValue1(value); }
        public void setPWR(int value) { PWR.setValue1(value); }
        public void setTemp(int value) { Temp.setValue1(value); }
        public void setHum(int value) { Hum.setValue1(value); }

        public void setAQ(int value1, int value2)
        {
            AQ.setValue1(value1);
            AQ.setValue2(value2);
        }

        public double getPIR() { return PIR.getValue1(); }
        public double getAL() { return AL.getValue1(); }
        public double getCT() { return CT.getValue1(); }
        public double getAQ() { return AQ.getValue1(); }
        public double getPWR() { return PWR.getValue1(); }
        public double getTemp() { return Temp.getValue1(); }
        public double getHum() { return Hum.getValue1(); }

        #endregion

        #region Commands

        /// <summary>
        /// Queues a text command for this gateway on UdpDispatch, e.g. "motorgroup/list".
        /// </summary>
        /// <param name="cmd">Command text, sent as ASCII to UdpCommandPort</param>
        /// <param name="callback">Called with cmd once it is queued; every caller passes null</param>
        public void insertCommand(string cmd, Action<string> callback = null)
        {
            sendCommand(IPv4Address, cmd);

            if (callback != null)
            {
                callback(cmd);
            }
        }

        private void sendCommand(string ipAddress, string cmd)
        {
            message msg = new message();
            msg.msgType = message.messageType.UDP;
            msg.udpcmd = cmd;
            msg.ipEndPoint = new IPEndPoint(IPAddress.Parse(ipAddress), UdpCommandPort);

            UdpDispatch.Instance.Store(msg);
        }

        /// <summary>
        /// Sends the JSON object over TCP to UdpCommandPort, one line out and one line back, off
        /// the calling thread. The callback gets (true, reply line) or (false, error text).
        /// </summary>
        public void group_tcp_command(JObject command, Action<bool, string> callback)
        {
            Task.Run(() =>
            {
                bool isSent;
                string reply;

                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        client.Connect(IPv4Address, UdpCommandPort);
                        client.ReceiveTimeout = TcpReplyTimeout;

                        NetworkStream stream = client.GetStream();
                        byte[] data = Encoding.ASCII.GetBytes(command.ToString(Formatting.None) + "\n");
                        stream.Write(data, 0, data.Length);

                        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                        reply = reader.ReadLine();
                        isSent = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Logger.Error("group_tcp_command " + IPv4Address + ": " + ex.Message);
                    reply = ex.Message;
                    isSent = false;
                }

                callback(isSent, reply);
            });
        }

        public void Reset()
        {
            insertCommand(ResetCommand);
            isRestCommandSend = 1;
        }

        public void ForceReset()
        {
            insertCommand(ForceResetCommand);
        }

        public void Ping()
        {
            insertCommand(PingCommand);
        }

        /// <summary>
        /// Switches each of the gateway's lights on or off (CoapActuator.Toggle).
        /// </summary>
        public void Toggle()
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.Toggle();
            }
        }

        public void enablePIR() { insertCommand("/fw/setting/pr/1"); }
        public void disablePIR() { insertCommand("/fw/setting/pr/0"); }
        public void enableAL() { insertCommand("/fw/setting/al/1"); }
        public void disableAL() { insertCommand("/fw/setting/al/0"); }
        public void enableAQ() { insertCommand("/fw/setting/aq/1"); }
        public void disableAQ() { insertCommand("/fw/setting/aq/0"); }
        public void enableCT() { insertCommand("/fw/setting/ct/1"); }
        public void disableCT() { insertCommand("/fw/setting/ct/0"); }

        /// <summary>
        /// Sets the gateway's label; the next /prirotec/identity reply shows it.
        /// </summary>
        public void AssignLabel(string label)
        {
            insertCommand("gateway/set/label/" + label);
        }

        #endregion

        #region Motors

        /// <summary>
        /// Moves up every motor of group groupId, or every motor of the gateway when groupId is 0.
        /// </summary>
        public void AllMotorsOpen(int groupId)
        {
            insertCommand(motorCommand("up", groupId));
        }

        /// <summary>
        /// Moves down every motor of group groupId, or every motor when groupId is 0.
        /// </summary>
        public void AllMotorsClose(int groupId)
        {
            insertCommand(motorCommand("down", groupId));
        }

        /// <summary>
        /// Stops every motor of group groupId, or every motor when groupId is 0.
        /// </summary>
        public void AllMotorsStop(int groupId)
        {
            insertCommand(motorCommand("stop", groupId));
        }

        /// <summary>
        /// Stops and aligns every motor of group groupId, or every motor when groupId is 0.
        /// </summary>
        public void AllMotorsStopandAlign(int groupId)
        {
            insertCommand(motorCommand("stopalign", groupId));
        }

        /// <summary>
        /// Sends every motor of the gateway to position percent.
        /// </summary>
        public void AllMotorsGotoPosition(int position)
        {
            insertCommand("motor/goto/all/" + position);
        }

        /// <summary>
        /// "motor/&lt;action&gt;/all" for group 0, otherwise "motorgroup/&lt;action&gt;/&lt;groupId&gt;".
        /// </summary>
        private string motorCommand(string action, int groupId)
        {
            if (groupId == 0)
            {
                return "motor/" + action + "/all";
            }
            return "motorgroup/" + action + "/" + groupId;
        }

        /// <summary>
        /// Each motor winks in turn (CoapMotor.Wink).
        /// </summary>
        public void WinkAllMotors()
        {
            foreach (CoapMotor motor in CoapMotors)
            {
                motor.Wink();
            }
        }

        /// <summary>
        /// Names motor group groupId (1 to 5); the gateway's "Group ID .. is named as" reply
        /// confirms it.
        /// </summary>
        public void SetGroupLabel(int groupId, string label)
        {
            insertCommand("motorgroup/set/label/" + groupId + "/" + label);
        }

        #endregion

        #region Lights

        public void Red(int val, int ft)
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.setRedBeacon(val, ft);
            }
        }

        public void Green(int val, int ft)
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.setGreenBeacon(val, ft);
            }
        }

        public void Blue(int val, int ft)
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.setBlueBeacon(val, ft);
            }
        }

        public void White(int val, int ft)
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.setWhiteBeacon(val, ft);
            }
        }

        public void setCoolWarm(int c, int w, double lw, double wd, double ft)
        {
            foreach (CoapActuator light in CoapLights)
            {
                light.setCoolWarm(c, w, lw, wd, ft);
            }
        }

        #endregion

        #region IP configuration

        /// <summary>
        /// Asks for the IP configuration: GatewayManager sends "ipconfig/get" while the flag is
        /// set and the gateway is Online.
        /// </summary>
        public void getIpConfig()
        {
            isNeedTogetIpCOnfiguration = true;
        }

        /// <summary>
        /// Sends the reset command to ipAddress, where the gateway may already be after an IP
        /// change.
        /// </summary>
        public void Reset_after_newipChange(string ipAddress)
        {
            sendCommand(ipAddress, ResetCommand);
        }

        /// <summary>
        /// Checks in the background whether the gateway answers CoAP at its new address
        /// (newIpAddres_afterIpChange, or IPv4Address when that is empty). While it does not, the
        /// reset is sent there again, up to MaxResetRetriesAfterIpChange times. The callback then
        /// gets a status text. A call while a check is running only replaces the callback.
        /// </summary>
        public void check_for_powerRecycle_After_NewIpConfig(Action<string> statusCallback)
        {
            powerRecycle_statuscallback = statusCallback;

            if (isPowerRecycleCheckRunning)
            {
                return;
            }
            isPowerRecycleCheckRunning = true;

            string address = String.IsNullOrEmpty(newIpAddres_afterIpChange) ? IPv4Address : newIpAddres_afterIpChange;

            Task.Run(() =>
            {
                string status;

                while (true)
                {
                    Request request = new Request(Method.GET, true);
                    request.URI = new Uri("coap://" + address + ":5683/.well-known/core");

                    message msg = new message();
                    msg.msgType = message.messageType.COAP;
                    msg.coapcmd = request;
                    msg.priority = message.messagePriority.HIGH;
                    CoapDispatch.Instance.Store(msg);

                    if (request.WaitForResponse(PowerRecycleReplyTimeout) != null)
                    {
                        isPowerRecycled = true;
                        status = "Gateway is back at " + address;
                        break;
                    }

                    if (Reset_Retries_afterIpChange >= MaxResetRetriesAfterIpChange)
                    {
                        status = "Gateway did not come back at " + address;
                        break;
                    }

                    Reset_Retries_afterIpChange++;
                    Reset_after_newipChange(address);
                }

                isPowerRecycleCheckRunning = false;

                if (powerRecycle_statuscallback != null)
                {
                    powerRecycle_statuscallback(status);
                }
            });
        }

        #endregion
    }
}
