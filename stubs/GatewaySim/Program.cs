// Stand-in for the gateways (the devices the program finds and commissions). A plain console
// program that plays one or more gateways, each bound to its own loopback address, serving what
// the program asks of a gateway: CoAP on 5683, UDP text commands on 9760 (replies to the sender's
// address at 9761), TCP JSON group commands on 9760, the server announcement on 127.0.0.1:55234
// and firmware loading by TFTP. State lives in memory; every command received is printed.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GatewaySim
{
    /// <summary>
    /// Entry point: <c>GatewaySim.exe [count | ip ip ...]</c>. The default plays 3 gateways on
    /// 127.0.0.2, 127.0.0.3 and 127.0.0.4. Runs until Ctrl+C.
    /// </summary>
    static class Program
    {
        const int AnnouncementPort = 55234;

        static readonly object consoleLock = new object();
        static readonly List<SimGateway> gateways = new List<SimGateway>();

        static int Main(string[] args)
        {
            List<IPAddress> addresses = new List<IPAddress>();
            int count = args.Length == 0 ? 3 : 0;
            IPAddress ip;
            if (args.Length == 1 && int.TryParse(args[0], out count))
                args = new string[0];
            for (int i = 0; i < count; i++)
                addresses.Add(IPAddress.Parse("127.0.0." + (2 + i)));
            foreach (string a in args)
            {
                if (!IPAddress.TryParse(a, out ip) || !IPAddress.IsLoopback(ip))
                {
                    Console.WriteLine("usage: GatewaySim.exe [count | ip ip ...]  (loopback addresses only)");
                    return 1;
                }
                addresses.Add(ip);
            }

            for (int i = 0; i < addresses.Count; i++)
            {
                SimGateway g = new SimGateway(addresses[i], i);
                try
                {
                    g.Start();
                    gateways.Add(g);
                    Log(g.Ip, "up: label '" + g.Label + "', firmware " + g.Firmware + ", " + g.Motors.Count + " motors");
                }
                catch (SocketException ex)
                {
                    Log(addresses[i], "cannot bind: " + ex.Message);
                }
            }

            Thread listener = new Thread(AnnouncementListener);
            listener.IsBackground = true;
            listener.Start();

            Console.WriteLine("GatewaySim running; Ctrl+C to quit.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Prints one line "[ip] text".
        /// </summary>
        internal static void Log(IPAddress ip, string text)
        {
            lock (consoleLock)
            {
                Console.WriteLine("[" + ip + "] " + text);
            }
        }

        /// <summary>
        /// Hears "/server/address/&lt;ip&gt;" on 127.0.0.1:55234 (one listener for all gateways) and
        /// gives that server address to every gateway.
        /// </summary>
        static void AnnouncementListener()
        {
            IPAddress local = IPAddress.Loopback;
            UdpClient udp;
            try
            {
                udp = new UdpClient(new IPEndPoint(local, AnnouncementPort));
            }
            catch (SocketException ex)
            {
                Log(local, "announcements: cannot bind port " + AnnouncementPort + " (" + ex.Message + "), going on without");
                return;
            }
            while (true)
            {
                IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                string text = Encoding.ASCII.GetString(udp.Receive(ref remote)).Trim('\0', ' ', '\r', '\n');
                Log(local, "announcement from " + remote.Address + ": " + text);
                const string prefix = "/server/address/";
                if (text.StartsWith(prefix))
                {
                    foreach (SimGateway g in gateways)
                        g.ServerAddress = text.Substring(prefix.Length);
                }
            }
        }
    }
}
