using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CoAP;
using BelbeZo.Models;
using BelbeZo.MonitorManager;
using BelbeZo.Utils;
using System.Diagnostics;
using System.Net.NetworkInformation;

namespace BelbeZo
{
    /// <summary>
    /// MessageProcessor class is the core of the Gateway Status Monitoring system.  It maintains two threads – one to receive UDP messages and one to process
    /// this messages.  The receive thread receives the UDP messages and adds them to a message queue, while the 
    /// parser timer task dequeues the messages and processes them.
    /// 
    /// There are two different kinds of UDP messages it can receive:
    ///     • Status commands, details of which can be found under GatewayManager.HandleCommandReceived()
    ///     • Sensor Updates, details of which can be found under Home.SensorValueReceivedHandler()
    /// </summary>
    public class MessageProcessor
    {
        /// <summary>
        /// Delegate for MessageProcessor class to trigger whenever new CoAP message is received.
        /// All the CoAP Client requests are routed here for further processing.
        /// </summary>
        /// <param name="message">Complete response message to the request</param>        
        public delegate void MessageReceived(string message);

        /// <summary>
        /// CoAP Clients shol add a event handler when they are created.
        /// This shall return the response message right after it is received.
        /// MessageProcessor class shall use this callback and update the response to respected classes.
        /// </summary>
        public static event MessageReceived OnMessageReceived;

        /// <summary>
        /// parserError means parseMessage did not recognise the packet, and parserTimerTask then
        /// hands it to parseGroupedMotorMessage.
        /// </summary>
        private enum parserResultType { parserError, parserSensor, parserCommand };

        /// <summary>
        /// Port that the message processor listens for UDP messages
        /// </summary>
        private const int listeningPort = 9761;

        /// <summary>
        /// Reference to the parent Form
        /// </summary>
        private Home parent = null;

        /// <summary>
        /// Reference to the Gateway Manager
        /// </summary>
        private GatewayManager gwManager = null;

        /// <summary>
        /// Timer that dequeues messages from the message queue and selectively updates the main Form
        /// </summary>
        private System.Timers.Timer praserTaskTimer = null;

        /// <summary>
        /// Boolean flag used for controlling execution of receiver thread
        /// </summary>
        private volatile bool receiverThreadStarted = false;

        /// <summary>
        /// Thread receives messages over the network 
        /// </summary>
        private Thread receiverThread = null;

        /// <summary>
        /// Queue containing received messages that are to be processed
        /// </summary>
        private Queue messageQueue = null;

        /// <summary>
        /// The receiver's socket, closed by Terminate so that the waiting receive ends and the port is freed
        /// </summary>
        private UdpClient receiverClient = null;

        /// <summary>
        /// Shared scratch text for log lines, written from the constructor, the timer callbacks and
        /// the parsers.
        /// </summary>
        private string msgText = "";

        public event StatusUpdateReceivedEventHandler OnStatusMessage;
        public event SensorValueReceivedEventHandler OnNewSensorValueParsed;
        public event DispenserEventReceivedHandler onDispenserEventRscvd;
        
        /// <summary>
        /// Initialize variables and start the parser task
        /// </summary>
        private void InitializeMessageProcessor()
        {
            // The synchronized wrapper lets the receive task enqueue while timer callbacks dequeue
            // on other threads. It starts with room for 2000 items and doubles when full, so 2000
            // becomes 4000.
            messageQueue = Queue.Synchronized(new Queue(2000, 2.0f));
            // Set before the thread starts so the receive loop's first check of the flag passes.
            receiverThreadStarted = true;
            // The thread is only created here and is started by Start(). A started Thread cannot
            // be started again, so every re-initialisation builds a new one.
            receiverThread = new Thread(receiverTask);
            if (receiverThread != null)
                receiverThread.Name = "MsgProcReceiver";
            // Elapsed fires on thread pool threads every 50 ms. A pass that runs longer than one
            // interval can overlap the next tick, so two callbacks may drain the queue at once.
            praserTaskTimer = new System.Timers.Timer(50);
            praserTaskTimer.Elapsed += parserTimerTask;
            praserTaskTimer.Start();
        }
        /// <summary>
        /// Stop parserTaskTimer and receiver thread and close the message queue            
        /// </summary>
        public void Terminate()
        {
            // Pending packets are dropped so nothing queued before termination gets parsed
            // afterwards.
            if (messageQueue != null)
                messageQueue.Clear();
            
            // Cleared before the socket is closed so the receive task's fault continuation sees
            // false and does not report the closing as an error.
            receiverThreadStarted = false;
            if(receiverThread != null)
                receiverThread.Abort();
            // Closing the socket ends the pending ReceiveAsync and frees the port, so the
            // UdpClient built after re-initialisation can bind the same port again.
            if (receiverClient != null)
                receiverClient.Close();
            if (praserTaskTimer != null)
                praserTaskTimer.Close();
            // Gives a timer callback that is already running time to finish before the queue
            // reference is dropped.
            Thread.Sleep(100);

            messageQueue = null;
        }

    /// <summary>
    /// Initialize message queue, parser thread, and receiver thread
    /// </summary>
    /// <param name="f">Reference to the main Form</param>
    /// <param name="gm">Reference to the Gateway Manager class</param>
        public MessageProcessor(Home f, GatewayManager gm)
        {
            // The timer starts here, before parent and gwManager are assigned. Early ticks are
            // harmless because the queue stays empty until Start() runs the receiver, and
            // parserTimerTask returns on an empty queue before it touches gwManager.
            InitializeMessageProcessor();
            parent = f;
            gwManager = gm;

            msgText = "Message processor starting";
            SingletonBase<LogManager.Log>.Instance.Logger.Info(msgText);
            // parent is dereferenced here without a check, so the form must not be null.
            parent.debug_message(msgText + "\n");
        }       

        /// <summary>
        /// Every 50ms, this parser timer task is called to process messages that have been received since the last execution.  Each
        /// message is dequeued in turn and checked.  If the message could not be parsed as a sensor or command message, it is handed to
        /// parseGroupedMotorMessage.
        /// </summary>
        private void parserTimerTask(object sender, System.Timers.ElapsedEventArgs e)
        {
            // This check must stay ahead of the gwManager call: it is what makes ticks during
            // construction safe.
            if (messageQueue.Count == 0) return;
            
            // With no gateways registered, packets already queued stay in the queue for a later
            // tick.
            if (gwManager.getCount() == 0) return;

            // Only InvalidOperationException is caught here. An exception of another type from the
            // parsers, such as a FormatException from Convert.ToInt32, ends the current pass.
            try
            {
                // Count and Dequeue are separate calls. If an overlapping callback takes the last
                // item between them, Dequeue throws InvalidOperationException, which is caught
                // below.
                while (messageQueue.Count > 0)
                {
                    parserResultType r = parserResultType.parserError;

                    PacketReceived pkt = (PacketReceived)messageQueue.Dequeue();
                    if (pkt == null) return;        // Weird issue... but it can occur sometimes...

                    // Packets that parseMessage rejects, including sensor packets from an unknown
                    // sender, fall through to the free-text parser.
                    r = parseMessage(pkt);
                    if (r == parserResultType.parserError)
                        r = parseGroupedMotorMessage(pkt);
                }
            }
            catch (InvalidOperationException ioe)
            {
                // Very odd bug....occurs when dequeuing from an empty queue.... race condition?
                msgText = "Thread parserTimerTask threw InvalidOperationException";
                SingletonBase<LogManager.Log>.Instance.Logger.Error(msgText + ":", ioe);
            }
        }

        /// <summary>
        /// Parses free-text gateway replies: gateway info, two forms of group-name reply, firmware
        /// transfer progress, and five-token group membership lines. It returns parserError only
        /// for an unknown sender or a failed number parse. Any exception is logged and the method
        /// still returns parserCommand.
        /// </summary>
        private parserResultType parseGroupedMotorMessage(PacketReceived pkt)
        {                                    
            try
            {
                char[] delimiters = new char[] { ' ' };
                // Splitting on single spaces leaves empty entries for runs of spaces. Dropping
                // them keeps token indexes stable: "a  b" gives "a","b" rather than "a","","b".
                string[] lStrMsgs    = pkt.message.Split(delimiters);
                List<string> refinedData = new List<string>();
                foreach (string s in lStrMsgs)
                {
                    if (s != string.Empty)
                        refinedData.Add(s);
                }
                // The branches are checked in order, so a packet that matches "Gateway Info" never
                // reaches the group-name branches.
                if (pkt.message.Contains("Gateway Info"))
                {
                    gateway g = gwManager.getGatewayByAddress(pkt.remoteAddress.ToString());
                    if (g == null) return parserResultType.parserError;
                    g.isNewFirmwareLoaded = true;
                    g.isNeedTogetIpCOnfiguration = true;
                    if (g.isHideGateway == 1)
                    {
                        g.isPowerRecycled = true;
                    }
                }
                else if (pkt.message.Contains("Group Name") && pkt.message.Contains(") is"))
                {
                    SingletonBase<LogManager.Log>.Instance.Logger.Info("Group Name " + pkt.message);
                    gateway g = gwManager.getGatewayByAddress(pkt.remoteAddress.ToString());
                    if (g == null) return parserResultType.parserError;
                    SingletonBase<LogManager.Log>.Instance.Logger.Info("refinedData.Count " + refinedData.Count);
                    // More than six tokens guarantees that index 5 exists.
                    if (refinedData.Count > 6)
                    {
                        // The sixth token carries the group id with a closing parenthesis. For
                        // example "3)" becomes 3, and the 1-based id becomes array index 2.
                        // Int16.Parse throws on non-numeric text, and the catch below logs it.
                        string groupId = refinedData[5];
                        groupId = groupId.Replace(")", "");
                        SingletonBase<LogManager.Log>.Instance.Logger.Info("refinedData.Count groupId" + groupId);
                        Int16 groupIdAsInt = Int16.Parse(groupId);
                        groupIdAsInt -= 1;
                        String updatedName = "";
                        // An id outside the label array stores nothing. updatedName then stays
                        // empty, and the popup below still receives it when its id matches.
                        if ((groupIdAsInt >= 0) && (groupIdAsInt < g.arrGroupNameLabel.Count()))
                        {
                            // The name is the text between the first ") is" and any later
                            // occurrence.
                            String[] nameArray = pkt.message.Split(new string[] { ") is" }, StringSplitOptions.None);

                            if (nameArray.Length >= 2)
                            {
                                // Only the exact sequence "\r\n\n" is removed; Trim then strips
                                // any remaining leading and trailing whitespace.
                                String name = nameArray[1].Replace("\r\n\n", "");
                                updatedName = name.Trim();
                                g.arrGroupNameLabel[groupIdAsInt] = updatedName;
                            }


                        }


                        // The popup's groupid is 1-based, hence the +1.
                        if (g.groupNamePopupObj != null && g.groupNamePopupObj.groupid == (groupIdAsInt + 1))
                        {
                            g.groupNamePopupObj.updatedNameReceived(g, updatedName);
                        }
                        if (g.groupinfoPopupObj != null)
                        {
                            Console.WriteLine("g.groupinfoPopupObj refreshGroupNames called");
                            g.groupinfoPopupObj.refreshGroupNames();
                        }
                    }
                }
                else if (pkt.message.Contains("Group ID") && pkt.message.Contains("is named as"))
                {
                    gateway g = gwManager.getGatewayByAddress(pkt.remoteAddress.ToString());
                    if (g == null) return parserResultType.parserError;
                    if (refinedData.Count > 6)
                    {
                        // In this form the fourth token is the bare 1-based group id, with no
                        // parenthesis to strip.
                        string groupId = refinedData[3];
                        Int16 groupIdAsInt = Int16.Parse(groupId);
                        groupIdAsInt -= 1;
                        String updatedName = "";
                        if ((groupIdAsInt >= 0) && (groupIdAsInt < g.arrGroupNameLabel.Count()))
                        {
                            String[] nameArray = pkt.message.Split(new string[] { "is named as" }, StringSplitOptions.None);

                            if (nameArray.Length >= 2)
                            {
                                String name = nameArray[1].Replace("\r\n\n", "");
                                updatedName = name.Trim();
                                g.arrGroupNameLabel[groupIdAsInt] = updatedName;
                            }


                        }


                        if (g.groupNamePopupObj != null && g.groupNamePopupObj.groupid == (groupIdAsInt + 1))
                        {
                            g.groupNamePopupObj.updatedNameReceived(g, updatedName);
                        }
                        if (g.groupinfoPopupObj != null)
                        {
                            
                            g.groupinfoPopupObj.refreshGroupNames();
                        }
                    }
                }
                else if (!pkt.message.Contains("configuration") && pkt.message.Contains("GW got"))
                {
                    gateway g = gwManager.getGatewayByAddress(pkt.remoteAddress.ToString());
                    if (g == null)
                    {
                        return parserResultType.parserError;
                    }
                    SingletonBase<LogManager.Log>.Instance.Logger.Debug(pkt.message);
                    if (pkt.message.Contains("GW got"))
                        g.isTFTP_FW_LOG_VERBOSE = true;//LOG VERBOSE set
                    // These checks are independent, so a single reply can set several transfer
                    // flags.
                    if (pkt.message.Contains("/tftp/"))
                        g.isTFTP_ip_command_sent = true;//PRI TFTP SVR command sent
                    if (pkt.message.Contains("/fw/file/set"))
                        g.isTFTP_Filename_Sent = true; //File Name Updated
                    if (pkt.message.Contains("/fw/file/load/"))
                        g.isTFTP_Load_sent = true; //FW Load Command sent
                    if (pkt.message.Contains("/fw/file/install/"))
                        g.isTFTP_install_command_sent = true;//FW Install Command sent

                }
                // This is a separate if, not an else-if. Any packet with exactly five tokens is
                // handled here, even if a branch above already matched it. Token 1 is the group
                // id, token 2 the node address and token 4 the priority.
                if (refinedData.Count == 5)
                {
                    

                    gateway g = gwManager.getGatewayByAddress(pkt.remoteAddress.ToString());
                    if (g == null) return parserResultType.parserError;
                    String nodeAdd = string.Empty;
                    // TrimEnd removes every trailing 'h', so "12h" becomes "12". A token with an
                    // 'h' only in the middle is kept unchanged.
                    if (refinedData[2].Contains('h'))
                        nodeAdd = refinedData[2].TrimEnd(new char[] {'h'});

                    if (string.IsNullOrEmpty(nodeAdd)) return parserResultType.parserError;
                    Int32 groupID = 0, grpPriority = 0;
                    // TryParse turns bad numbers into parserError instead of an exception.
                    if (!Int32.TryParse(refinedData[1],out groupID))
                    {
                        msgText = "Failed to parse groupID";
                        return parserResultType.parserError;
                    }
                    if (!Int32.TryParse(refinedData[4], out grpPriority))
                    {
                        msgText = "Failed to parse priority";
                        return parserResultType.parserError;
                    }
                    // Every motor with a matching node address gets the priority, not just the
                    // first one.
                    foreach(Devices.CoapMotor m in g.CoapMotors)
                    {
                        if(m.NodeAddress == nodeAdd)
                        {
                            m.Groups[groupID] = grpPriority;
                        }
                    }
                    if (g.groupinfoPopupObj != null)
                    {
                        g.groupinfoPopupObj.hideLoading();
                        g.groupinfoPopupObj.refreshGroupDetailRow();
                    }
                    if(parent != null)
                    {
                        parent.refreshMotorGroupPriority(g);
                    }
                }



            }
            catch(Exception ex)
            {
                // The exception is only logged, and execution continues to the parserCommand
                // return below.
                SingletonBase<LogManager.Log>.Instance.Logger.Info("parseGroupedMotorMessage ex " + ex.Message);
            }
            // This is reached even when no branch matched.
            return parserResultType.parserCommand;
        }
        /// <summary>
        /// If the local network adapter or ip address changes, call this method to stop and start all threads again.
        /// This method is called from the Transponder class NetworkAddressChanged method.            
        /// </summary>
        public void AddressChangedCallback(object sender, EventArgs e)
        {
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

            foreach (NetworkInterface n in adapters)
            {

            }
            Utilities.DEBUG_MSG(LogLevel.None, "Message Processor: WARNING: Network settings changed.\n", true);

            // Terminate frees the listening port and stops the timer; initialisation then rebuilds
            // the queue, the thread and the timer.
            Terminate();
            Thread.Sleep(100);
            InitializeMessageProcessor();
            // Start() is needed because InitializeMessageProcessor only creates the receiver
            // thread.
            Start();
        }

        /// <summary>
        /// parser and receiver thread are started            
        /// </summary>
        public void Start()
        {
            if (receiverThread != null)         // Stupid check, maybe remove...
            {
                // Thread.Start throws ThreadStateException on a second call, so Start must be
                // called once per InitializeMessageProcessor.
                receiverThread.Start();
                msgText = "Starting receiver thread";

                SingletonBase<LogManager.Log>.Instance.Logger.Info(msgText);
                parent.debug_message(msgText + "\n");
            }
        }

        /// <summary>
        /// The receiver task receives all messages and adds them to the message queue.            
        /// </summary>
        private void receiverTask()
        {
            // The thread only launches the async loop and then ends; receiving continues on thread
            // pool threads.
            Task.Run(async () =>
            {
                // Storing the client in receiverClient lets Terminate close it. If the port is
                // already in use, the constructor throws, and the task faults into the
                // continuation below.
                using (UdpClient udpClient = receiverClient = new UdpClient(listeningPort))
                {
                    // The flag is only checked between datagrams. A pending receive ends only when
                    // data arrives or the socket is closed.
                    while (receiverThreadStarted)
                    {
                        string receivedMessage = "";
                        // Call the async receive function directly, with no confusing callback...
                        UdpReceiveResult result = await udpClient.ReceiveAsync();

                        // Get the Message and pass it to any interested CoAP clients
                        receivedMessage = Encoding.ASCII.GetString(result.Buffer);
                        // Send the message to the CoAP clients
                        if (OnMessageReceived != null)
                            OnMessageReceived(receivedMessage);
                        // Check to see how the message should be processed
                        PacketReceived message = new PacketReceived(receivedMessage, result.RemoteEndPoint.Address);
                        // Packets arriving while no gateway is known are never queued, although
                        // OnMessageReceived subscribers have already received them.
                        if (gwManager.getCount() > 0)
                        {
                            messageQueue.Enqueue(message);
                        }
                    }
                }
            }).ContinueWith(t =>
            {
                // A receive error or a port already in use ends receiving; it is reported unless Terminate closed the socket
                if (receiverThreadStarted)
                    Utilities.DEBUG_MSG(LogLevel.Error, "Message processor stopped receiving: " + t.Exception.InnerException.Message, true);
            }, TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Called by the parserTimerTask method
        /// Checks to see whether the message is a command or a sensor message.  If a sensor message, the local message is updated.  If it is a command,
        /// any interested client is notified of the message.            
        /// </summary>
        /// <param name="messageReceived">A dequeued message.</param>
        private parserResultType parseMessage(PacketReceived pkt)
        {
            // For example, "sensor#temp#23\n" splits into "sensor","temp","23","". The trailing
            // empty entry counts toward Length.
            char[] delimiters = new char[] { '#', '\n' };
            string[] lStrMsgs;
            gateway g = null;
            parserResultType retType = parserResultType.parserError;
            String messageReceived = pkt.message;
            IPAddress address = pkt.remoteAddress;
            String ipAddress = address.ToString();

            lStrMsgs = messageReceived.Split(delimiters);
            g = gwManager.getGatewayByAddress(ipAddress);

            // Packets whose first token is neither "sensor" nor "gateway" return parserError and
            // go on to the free-text parser.
            if (lStrMsgs[0] == "sensor")
            {
                if (g == null)
                {
                    return parserResultType.parserError;
                }

                if (lStrMsgs.Length < 2)
                    return parserResultType.parserError;
                // Only eocc and elis may arrive without a value; every other sensor needs index 2.
                if (lStrMsgs.Length < 3 && lStrMsgs[1] != "eocc" && lStrMsgs[1] != "elis")
                    return parserResultType.parserError;

                // Set before the subtype is checked, so unknown sensor subtypes still return
                // parserSensor and skip the fallback parser.
                retType = parserResultType.parserSensor;

                if (lStrMsgs[1] == "aq")
                {
                    // aq carries two values, at indexes 2 and 3.
                    if (lStrMsgs.Length < 4)
                        return parserResultType.parserError;
                    if(g != null)
                    {
                        // Convert.ToInt32 throws FormatException on non-numeric text, and nothing
                        // in this method catches it.
                        g.setAQ(Convert.ToInt32(lStrMsgs[2]), Convert.ToInt32(lStrMsgs[3]));
                    }
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2], lStrMsgs[3] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "al")
                {
                    if (g != null)
                    {
                        g.setAL(Convert.ToInt32(lStrMsgs[2]));
                    }
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "ct")
                {
                    if (g != null)
                    {
                        // The value is written both to the CT object and through setCT.
                        g.CT.setValue1(Convert.ToInt32(lStrMsgs[2]));
                        g.setCT(Convert.ToInt32(lStrMsgs[2]));
                    }
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "pr")
                {
                    bool state = (lStrMsgs[2] == "1");
                    Utilities.DEBUG_MSG(LogLevel.None, "PIR EVENT RCVD :" + Convert.ToInt32(lStrMsgs[2]) + " from " + g.IPv4Address, true);                    
                    if (g != null)
                    {
                        g.setPIR(Convert.ToInt32(lStrMsgs[2]));
                    }
                    if (OnNewSensorValueParsed != null)
                    {
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                    }
                }
                else if (lStrMsgs[1] == "pw")
                {
                    if (g != null)
                        g.setPWR(Convert.ToInt32(lStrMsgs[2]));
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "temp")
                {
                    if (g != null)
                    {
                        g.setTemp(Convert.ToInt32(lStrMsgs[2]));
                    }
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "hum")
                {
                    if (g != null)
                    {
                        g.setHum(Convert.ToInt32(lStrMsgs[2]));
                    }
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "tm")
                {
                    // tm is only forwarded to subscribers, not stored on the gateway.
                    if (OnNewSensorValueParsed != null)
                        OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                }
                else if (lStrMsgs[1] == "sw")
                {
                    // A switch value that fails to parse as Int32 is dropped without an event.
                    retType = parserResultType.parserCommand;
                    try
                    {
                        int x = Convert.ToInt32(lStrMsgs[2]);
                        if (OnNewSensorValueParsed != null)
                            OnNewSensorValueParsed(this, new SensorEventArgs(ipAddress, new String[] { lStrMsgs[2] }, lStrMsgs[1]));
                    }
                    catch (OverflowException)
                    {
                    }
                    catch (FormatException)
                    {
                    }
                }
                else if (lStrMsgs[1] == "eocc")
                {
                }
                else if (lStrMsgs[1] == "elis")
                {
                }
            }
            else if (lStrMsgs[0] == "gateway")
            {
                // Any gateway packet with at least two tokens returns parserCommand, even with an
                // unknown subtype.
                retType = parserResultType.parserCommand;
                if (lStrMsgs.Length < 2)
                    return parserResultType.parserError;
                if (lStrMsgs[1] == "test")
                {
                    if (lStrMsgs.Length > 3 && lStrMsgs[2] == "2")
                    {
                        if (lStrMsgs[3] == "start")
                        {
                        }
                    }
                }
                else if (lStrMsgs[1] == "firmware")
                {
                    if (lStrMsgs.Length < 4)
                        return parserResultType.parserError;
                    // The gateway is looked up by the address inside the message (token 3), not by
                    // the sender's address. Status events carry that address.
                    String gatewayAddress = lStrMsgs[3];
                    gateway gw;
                    gw = gwManager.getGatewayByAddress(gatewayAddress);
                    if (gw == null)
                    {
                        return parserResultType.parserError;
                    }
                    if (lStrMsgs[2] == "SettingImage")
                    {
                        if (OnStatusMessage != null)
                        {
                        }
                    }
                    else if (lStrMsgs[2] == "Loading")
                    {
                        SingletonBase<LogManager.Log>.Instance.Logger.Debug(messageReceived);
                        if (OnStatusMessage != null)
                            OnStatusMessage(this, new StatusEventArgs(gatewayAddress, GatewayStatus.Loading));
                    }
                    else if (lStrMsgs[2] == "Normal")
                    {
                        if (OnStatusMessage != null)
                            OnStatusMessage(this, new StatusEventArgs(gatewayAddress, GatewayStatus.Online));
                    }
                    else if (lStrMsgs[2] == "prov")
                    {
                        // prov only stops commissioning and raises no status event.
                        gw.StopCommissioning();
                    }
                    else if (lStrMsgs[2] == "LoadFailed")
                    {
                        // A failed load is reported as Online, the same as Normal.
                        if (OnStatusMessage != null)
                            OnStatusMessage(this, new StatusEventArgs(gatewayAddress, GatewayStatus.Online));
                    }
                    else if (lStrMsgs[2] == "LoadCompleted")
                    {
                        SingletonBase<LogManager.Log>.Instance.Logger.Debug(messageReceived);
                        if (OnStatusMessage != null)
                            OnStatusMessage(this, new StatusEventArgs(gatewayAddress, GatewayStatus.LoadingCompleted));
                    }
                }
            }           

            return retType;
        }
    

        /// <summary>
        /// Pairs the received text with the sender's address, which both parsers use to look up the
        /// gateway.
        /// </summary>
        private class PacketReceived
        {
            public PacketReceived(string msg, IPAddress address)
            {
                message = msg;
                remoteAddress = address;
            }
            public string message { get; set; }
            public IPAddress remoteAddress { get; set; }
        }
    }
}
