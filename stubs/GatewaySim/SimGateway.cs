// Stand-in for the gateways (devices): the state and the UDP/TCP/firmware behaviour of one
// simulated gateway.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CoAP.Server;
using CoAP.Server.Resources;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GatewaySim
{
    /// <summary>
    /// A motor: hex node id (the program sends it as decimal in UDP commands), name, position in
    /// percent (0 closed .. 100 open), group table (group -> priority), intermediate positions.
    /// </summary>
    class SimMotor
    {
        public string Node;
        public string Name;
        public string Uuid;
        public int Percent;
        public Dictionary<int, int> Groups = new Dictionary<int, int>();
        public Dictionary<int, int> IntermediatePositions = new Dictionary<int, int>();

        public int Id { get { return Convert.ToInt32(Node, 16); } }
    }

    /// <summary>
    /// One gateway on its own loopback address.
    /// </summary>
    class SimGateway
    {
        const int CoapPort = 5683;
        const int CommandPort = 9760;
        const int ReplyPort = 9761;
        const int TftpPort = 69;
        const int RestartMilliseconds = 5000;

        static readonly string[] labels = { "Lobby", "Hallway", "Office", "Kitchen", "Atrium", "Library" };
        // The fourth gateway has no motors (a sensor-only gateway), which the Motors sort sets apart.
        static readonly int[] motorCounts = { 3, 4, 2, 0 };
        static readonly string[] nodes = { "1A", "2B", "3C", "4D" };
        static readonly string[] motorNames = { "East Window", "West Window", "Skylight", "Door Shade" };
        static readonly int[] positions = { 0, 50, 100, 25 };
        static readonly string[] motorActions = { "up", "down", "stop", "stopalign" };

        public readonly IPAddress Ip;
        public readonly string Uuid;
        public readonly string Mac;
        public readonly List<SimMotor> Motors = new List<SimMotor>();
        public readonly bool HasLight;
        public volatile string Label;
        public volatile string Firmware = "1.4.2";
        public volatile string ServerAddress = "0.0.0.0";
        public int LightLevel = 50;
        int lldpWatts;
        string logLevel = "error";

        readonly Dictionary<int, string> groupNames = new Dictionary<int, string>();
        readonly Random random;
        string ipType = "Dynamic";
        string tftpServer;
        string firmwareFile;
        string loadedVersion;
        IPAddress lastSender;
        volatile bool silent;
        Resource resources;
        CoapServer coap;
        UdpClient udp;
        TcpListener tcp;

        public SimGateway(IPAddress ip, int index)
        {
            Ip = ip;
            byte[] b = ip.GetAddressBytes();
            Uuid = string.Format("5410ec{0:x2}{1:x2}{2:x2}{3:x2}", b[0], b[1], b[2], b[3]);
            Mac = string.Format("54:10:EC:{0:X2}:{1:X2}:{2:X2}", b[1], b[2], b[3]);
            Label = index < labels.Length ? labels[index] : "Gateway" + b[3];
            HasLight = index == 0;
            random = new Random(b[3]);
            for (int i = 0; i < motorCounts[index % motorCounts.Length]; i++)
                Motors.Add(new SimMotor { Node = nodes[i], Name = motorNames[i], Uuid = Uuid + "-" + nodes[i], Percent = positions[i] });
            if (Motors.Count > 0)
            {
                Motors[0].Groups[1] = 1;
                Motors[1].Groups[1] = 2;
            }
            if (Motors.Count > 2)
                Motors[2].Groups[2] = 1;
        }

        public void Start()
        {
            resources = SimResources.Build(this);
            StartCoap();
            udp = new UdpClient(new IPEndPoint(Ip, CommandPort));
            tcp = new TcpListener(Ip, CommandPort);
            tcp.Start();
            Run(UdpLoop);
            Run(TcpLoop);
        }

        static void Run(ThreadStart work)
        {
            Thread t = new Thread(work);
            t.IsBackground = true;
            t.Start();
        }

        void StartCoap()
        {
            coap = new CoapServer(new IPEndPoint(Ip, CoapPort));
            coap.Add(resources);
            coap.Start();
        }

        void Log(string text)
        {
            Program.Log(Ip, text);
        }

        /// <summary>
        /// Sends one datagram from this gateway's address to the given address at 9761.
        /// </summary>
        void Reply(IPAddress to, string text)
        {
            if (to == null)
                return;
            byte[] data = Encoding.ASCII.GetBytes(text);
            lock (udp)
            {
                udp.Send(data, data.Length, new IPEndPoint(to, ReplyPort));
            }
        }

        /// <summary>
        /// vs sdn.move.up -> 100 %, sdn.move.down -> 0 %, sdn.move.to -> vi (else percent),
        /// sdn.move.stop keeps the position.
        /// </summary>
        public void MotorPut(SimMotor m, Dictionary<string, string> pairs)
        {
            string vs, vi, percent;
            int value;
            pairs.TryGetValue("vs", out vs);
            pairs.TryGetValue("vi", out vi);
            pairs.TryGetValue("percent", out percent);
            if (vs == "sdn.move.up" || vs == "sdn.move.down")
                m.Percent = vs == "sdn.move.up" ? 100 : 0;
            else if (vs == "sdn.move.to" && (int.TryParse(vi, out value) || int.TryParse(percent, out value)))
                m.Percent = Math.Max(0, Math.Min(100, value));
            Log("coap: PUT actuators/" + m.Node + " " + vs + " -> " + m.Percent + "%");
        }

        public void LightPut(Dictionary<string, string> pairs, string text)
        {
            int pi;
            string s;
            if (pairs.TryGetValue("pi", out s) && int.TryParse(s, out pi))
                LightLevel = Math.Max(0, Math.Min(100, pi));
            Log("coap: PUT actuators/MonoLight1 " + text + " -> pi " + LightLevel);
        }

        void UdpLoop()
        {
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                byte[] datagram;
                try
                {
                    datagram = udp.Receive(ref remote);
                }
                catch (SocketException)
                {
                    continue;
                }
                string cmd = Encoding.ASCII.GetString(datagram).Trim('\0', ' ', '\r', '\n');
                if (silent)
                {
                    Log("udp (restarting, ignored): " + cmd);
                    continue;
                }
                lastSender = remote.Address;
                Log("udp: " + cmd);
                Reply(remote.Address, "GW got " + cmd);
                try
                {
                    if (!Handle(cmd, remote.Address))
                        Log("  unknown command (echoed only)");
                }
                catch (Exception ex)
                {
                    Log("  error: " + ex.Message);
                }
            }
        }

        SimMotor MotorById(string decimalId)
        {
            return Motors.FirstOrDefault(m => m.Id.ToString() == decimalId);
        }

        IEnumerable<SimMotor> GroupMotors(int group)
        {
            return Motors.Where(m => group == 0 || m.Groups.ContainsKey(group)).ToList();
        }

        /// <summary>
        /// Applies one text command; false when it is not understood.
        /// </summary>
        bool Handle(string cmd, IPAddress from)
        {
            string c = cmd.TrimStart('/');
            string[] p = c.Split('/');
            string head = p[0].ToLowerInvariant();
            int n;

            if (c == "ipconfig/get")
                ReplyIpConfig(from);
            else if (c.StartsWith("ipconfig/set/static/") || c == "ipconfig/set/dynamic")
            {
                // A real device would move to the new address (or to DHCP); this one records the
                // type and stays on its loopback address.
                ipType = c == "ipconfig/set/dynamic" ? "Dynamic" : "Static";
                ReplyIpConfig(from);
            }
            else if (head == "tftp" && p.Length > 1)
                tftpServer = p[1];
            else if (c.StartsWith("fw/server/address/"))
                ServerAddress = p[3];
            else if (c.StartsWith("fw/file/set/"))
                firmwareFile = string.Join("/", p.Skip(3));
            else if (c.StartsWith("fw/file/load"))
                LoadFirmware(from);
            else if (c.StartsWith("fw/file/install"))
                Restart(InstallFirmware);
            else if (head == "sensor" && p.Length == 2)
                return ReplySensor(from, p[1]);
            else if (c == "motorgroup/list")
            {
                foreach (SimMotor m in Motors)
                    foreach (KeyValuePair<int, int> gp in m.Groups.ToList())
                        Reply(from, "Group " + gp.Key + " " + m.Node + "h Priority " + gp.Value);
            }
            else if (c.StartsWith("motorgroup/get/label/") && int.TryParse(p[3], out n))
                Reply(from, "[" + Ip + "] Group ID " + n + " is named as " + (groupNames.ContainsKey(n) ? groupNames[n] : "Group " + n));
            else if (c.StartsWith("motorgroup/add/") && p.Length == 5 && MotorById(p[2]) != null)
                MotorById(p[2]).Groups[int.Parse(p[3])] = int.Parse(p[4]);
            else if (c.StartsWith("motorgroup/remove/") && p.Length == 4 && MotorById(p[2]) != null)
                MotorById(p[2]).Groups.Remove(int.Parse(p[3]));
            else if (c.StartsWith("motorgroup/goto/ip/") && p.Length == 5)
            {
                foreach (SimMotor m in GroupMotors(int.Parse(p[3])))
                    GotoIntermediate(m, int.Parse(p[4]));
            }
            else if (head == "motor" && p.Length >= 3 && (p[1] == "wink" || p[2] == "label" || p[2] == "ip") && MotorById(p[p[1] == "wink" ? 2 : 3]) != null)
                HandleMotor(p, from);
            else
                return HandleGateway(c, p);
            return true;
        }

        /// <summary>
        /// motor/wink/&lt;n&gt;, motor/set/label/&lt;n&gt;/&lt;text&gt;, motor/{get|set|goto|reset}/ip/&lt;n&gt;/&lt;k&gt;
        /// (n is the decimal of the hex node id).
        /// </summary>
        void HandleMotor(string[] p, IPAddress from)
        {
            SimMotor m = MotorById(p[p[1] == "wink" ? 2 : 3]);
            Log("  motor " + m.Node + " " + p[1] + " " + p[2]);
            if (p[1] == "wink")
                return;
            if (p[2] == "label")
            {
                m.Name = string.Join("/", p.Skip(4));
                return;
            }
            int k = int.Parse(p[4]), pos;
            if (p[1] == "set")
                m.IntermediatePositions[k] = m.Percent;
            else if (p[1] == "reset")
                m.IntermediatePositions.Remove(k);
            else if (p[1] == "goto")
                GotoIntermediate(m, k);
            else if (p[1] == "get")
                Reply(from, "[" + Ip + "] Motor " + p[3] + " IP " + k + " is "
                    + (m.IntermediatePositions.TryGetValue(k, out pos) ? pos + " percent" : "not set"));
        }

        void GotoIntermediate(SimMotor m, int k)
        {
            int pos;
            if (m.IntermediatePositions.TryGetValue(k, out pos))
                m.Percent = pos;
            Log("  motor " + m.Node + (m.IntermediatePositions.ContainsKey(k) ? " goes to IP " + k + " = " + m.Percent + "%" : " has no IP " + k));
        }

        void ReplyIpConfig(IPAddress from)
        {
            Reply(from, "[" + Ip + "] " + ipType + " IP configuration is set");
        }

        bool ReplySensor(IPAddress from, string kind)
        {
            string value;
            switch (kind)
            {
                case "al": value = (300 + random.Next(50)).ToString(); break;
                case "ct": value = (4000 + random.Next(200)).ToString(); break;
                case "pr": value = random.Next(2).ToString(); break;
                case "pw": value = (12 + random.Next(3)).ToString(); break;
                case "aq": value = (400 + random.Next(50)) + "#" + (10 + random.Next(5)); break;
                default: return false;
            }
            Reply(from, "sensor#" + kind + "#" + value);
            return true;
        }

        /// <summary>
        /// The gateway-wide commands that the program's gateway class and Settings send:
        /// /fw/reset[/force], /fw/ping, /lldp/set/&lt;watts&gt;, /fw/log/level/&lt;level&gt;,
        /// gateway/set/label/&lt;name&gt;, motorgroup/set/label/&lt;g&gt;/&lt;name&gt;, motor/goto/all/&lt;percent&gt;,
        /// and motor/&lt;action&gt;/all or motorgroup/&lt;action&gt;/&lt;g&gt; with action up, down, stop or
        /// stopalign. False for any other command.
        /// </summary>
        bool HandleGateway(string c, string[] p)
        {
            int n = 0;
            if (c == "fw/reset" || c == "fw/reset/force")
                Restart(null);
            else if (c == "fw/ping")
                Log("  ping");
            else if (c.StartsWith("lldp/set/") && p.Length == 3 && int.TryParse(p[2], out n))
                Log("  LLDP power " + (lldpWatts = n) + " W");
            else if (c.StartsWith("fw/log/level/") && p.Length == 4)
                Log("  log level " + (logLevel = p[3]));
            else if (c.StartsWith("gateway/set/label/") && p.Length > 3)
                Label = string.Join("/", p.Skip(3));
            else if (c.StartsWith("motorgroup/set/label/") && p.Length > 4 && int.TryParse(p[3], out n))
                groupNames[n] = string.Join("/", p.Skip(4));
            else if (c.StartsWith("motor/goto/all/") && p.Length == 4 && int.TryParse(p[3], out n))
                MoveMotors(0, "goto", Math.Max(0, Math.Min(100, n)));
            else if (p.Length == 3 && motorActions.Contains(p[1])
                && ((p[0] == "motor" && p[2] == "all") || (p[0] == "motorgroup" && int.TryParse(p[2], out n))))
                MoveMotors(n, p[1], p[1] == "up" ? 100 : p[1] == "down" ? 0 : -1);
            else
                return false;
            return true;
        }

        /// <summary>
        /// Moves the motors of group (0 = every motor) to target percent; -1 leaves them where
        /// they are (stop, stopalign).
        /// </summary>
        void MoveMotors(int group, string action, int target)
        {
            foreach (SimMotor m in GroupMotors(group))
                m.Percent = target >= 0 ? target : m.Percent;
            Log("  " + (group == 0 ? "all motors" : "group " + group) + " " + action + (target >= 0 ? " -> " + target + "%" : ""));
        }

        /// <summary>
        /// Goes silent (no CoAP, UDP or TCP answers) for about 5 s, runs the action, comes back and
        /// sends "[ip] Gateway Info ..." to the last sender.
        /// </summary>
        void Restart(Action whileDown)
        {
            silent = true;
            coap.Stop();
            Log("  restarting (silent for " + RestartMilliseconds / 1000 + " s)");
            Run(() =>
            {
                Thread.Sleep(RestartMilliseconds);
                if (whileDown != null)
                    whileDown();
                StartCoap();
                silent = false;
                Log("back up, firmware " + Firmware);
                Reply(lastSender, "[" + Ip + "] Gateway Info: label " + Label + ", firmware " + Firmware + ", mac " + Mac);
            });
        }

        void InstallFirmware()
        {
            if (loadedVersion == null)
                Log("  install: no firmware loaded, keeping " + Firmware);
            Firmware = loadedVersion ?? Firmware;
            loadedVersion = null;
            Reply(lastSender, "gateway#firmware#Normal#" + Ip);
        }

        /// <summary>
        /// Reports Loading, fetches the file set by /fw/file/set/ from the /tftp/ server, then
        /// reports LoadCompleted or LoadFailed. The new version comes from the file name when it
        /// holds one (e.g. 2.1.0), otherwise the last number of the current version goes up.
        /// </summary>
        void LoadFirmware(IPAddress from)
        {
            Reply(from, "gateway#firmware#Loading#" + Ip);
            string server = tftpServer, file = firmwareFile;
            Run(() =>
            {
                byte[] data = null;
                IPAddress serverIp;
                if (file == null || !IPAddress.TryParse(server, out serverIp))
                    Log("  load: no file or TFTP server set");
                else if (!IsLocal(serverIp))
                    Log("  load: TFTP server " + serverIp + " is not on this machine; refused");
                else
                    data = TftpGet(serverIp, file);
                if (data == null)
                {
                    Reply(from, "gateway#firmware#LoadFailed#" + Ip);
                    return;
                }
                Match match = Regex.Match(Path.GetFileName(file), @"\d+(\.\d+)+");
                if (match.Success)
                    loadedVersion = match.Value;
                else
                {
                    string[] parts = Firmware.Split('.');
                    int last;
                    int.TryParse(parts[parts.Length - 1], out last);
                    parts[parts.Length - 1] = (last + 1).ToString();
                    loadedVersion = string.Join(".", parts);
                }
                Log("  load: " + file + " (" + data.Length + " bytes) loaded, version " + loadedVersion);
                Reply(from, "gateway#firmware#LoadCompleted#" + Ip);
            });
        }

        static bool IsLocal(IPAddress a)
        {
            return IPAddress.IsLoopback(a) || NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(i => i.GetIPProperties().UnicastAddresses).Any(u => u.Address.Equals(a));
        }

        /// <summary>
        /// TFTP read (RFC 1350, octet mode, 512-byte blocks) from server:69; null on error or after
        /// 5 timeouts of 2 s in a row.
        /// </summary>
        byte[] TftpGet(IPAddress server, string file)
        {
            using (UdpClient s = new UdpClient(new IPEndPoint(Ip, 0)))
            {
                s.Client.ReceiveTimeout = 2000;
                MemoryStream rrq = new MemoryStream();
                rrq.Write(new byte[] { 0, 1 }, 0, 2);
                byte[] name = Encoding.ASCII.GetBytes(file + "\0octet\0");
                rrq.Write(name, 0, name.Length);
                byte[] last = rrq.ToArray();
                IPEndPoint peer = new IPEndPoint(server, TftpPort);
                IPEndPoint tid = null;
                MemoryStream data = new MemoryStream();
                ushort expected = 1;
                int timeouts = 0;
                s.Send(last, last.Length, peer);
                while (true)
                {
                    IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                    byte[] pkt;
                    try
                    {
                        pkt = s.Receive(ref remote);
                    }
                    catch (SocketException)
                    {
                        if (++timeouts > 5)
                            return null;
                        Thread.Sleep(200);
                        s.Send(last, last.Length, peer);
                        continue;
                    }
                    if (pkt.Length < 4 || (tid != null && !remote.Equals(tid)))
                        continue;
                    int op = pkt[0] << 8 | pkt[1];
                    if (op == 5)
                    {
                        Log("  tftp error: " + Encoding.ASCII.GetString(pkt, 4, pkt.Length - 4).TrimEnd('\0'));
                        return null;
                    }
                    ushort block = (ushort)(pkt[2] << 8 | pkt[3]);
                    if (op != 3 || (block != expected && (tid == null || block != (ushort)(expected - 1))))
                        continue;
                    tid = peer = remote;
                    last = new byte[] { 0, 4, pkt[2], pkt[3] };
                    s.Send(last, last.Length, peer);
                    if (block != expected)
                        continue;
                    timeouts = 0;
                    expected++;
                    data.Write(pkt, 4, pkt.Length - 4);
                    if (pkt.Length - 4 < 512)
                        return data.ToArray();
                }
            }
        }

        void TcpLoop()
        {
            while (true)
            {
                TcpClient client = tcp.AcceptTcpClient();
                Run(() => Serve(client));
            }
        }

        /// <summary>
        /// Reads JSON objects (one per line, or just back to back) and answers each with one line
        /// {"id":..,"result":"ok"}. sdn.group.move.to moves the motors of params.targetID to
        /// params.position; sdn.group.move.stop leaves them where they are.
        /// </summary>
        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (JsonTextReader reader = new JsonTextReader(new StreamReader(client.GetStream())) { SupportMultipleContent = true })
                {
                    StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    while (reader.Read() && !silent)
                        writer.Write(GroupCommand(JObject.Load(reader)) + "\n");
                }
            }
            catch (Exception ex)
            {
                Log("tcp: " + ex.Message);
            }
        }

        string GroupCommand(JObject o)
        {
            Log("tcp: " + o.ToString(Formatting.None));
            JObject reply = new JObject();
            try
            {
                reply["id"] = o["id"];
                string method = (string)o["method"];
                int group = (int)o["params"]["targetID"];
                if (method == "sdn.group.move.to")
                {
                    int position = Math.Max(0, Math.Min(100, (int)o["params"]["position"]));
                    foreach (SimMotor m in GroupMotors(group))
                        m.Percent = position;
                    Log("  group " + group + " -> " + position + "%");
                }
                else if (method == "sdn.group.move.stop")
                    Log("  group " + group + " stops");
                else
                    throw new InvalidOperationException("unknown method " + method);
                reply["result"] = "ok";
            }
            catch (Exception ex)
            {
                reply["error"] = ex.Message;
            }
            return reply.ToString(Formatting.None);
        }
    }
}
