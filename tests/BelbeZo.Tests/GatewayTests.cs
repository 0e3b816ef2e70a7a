using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelbeZo.Devices;
using BelbeZo.Utils;
using CoAP;
using CoAP.Server;
using CoAP.Server.Resources;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// gateway and the dispatchers against peers on this helper's loopback addresses:
    /// 127.0.0.31 plays a gateway's UDP/TCP side, 127.0.0.32 a gateway's CoAP side.
    /// </summary>
    [Collection("Program")]
    public class GatewayTests
    {
        /// <summary>
        /// The address the UDP and TCP peers use, standing for a gateway's command side.
        /// </summary>
        private const string GatewayIp = "127.0.0.31";
        /// <summary>
        /// A separate address for the CoAP server, so its port 5683 does not clash with the other
        /// peers.
        /// </summary>
        private const string CoapGatewayIp = "127.0.0.32";

        /// <summary>The running program: its dispatchers, GatewayManager and MessageProcessor.</summary>
        private readonly ProgramFixture fixture;

        public GatewayTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Answers GET on "ping" with the text "pong", so a test can check both the status and the
        /// payload that reach the handler.
        /// </summary>
        private class PingResource : Resource
        {
            public PingResource() : base("ping")
            {
            }

            protected override void DoGet(CoapExchange exchange)
            {
                exchange.Respond(StatusCode.Content, "pong", MediaType.TextPlain);
            }
        }

        /// <summary>
        /// Records the content format of the PUT it receives.
        /// </summary>
        private class PutResource : Resource
        {
            /// <summary>
            /// Set from the server's thread and awaited by the test's thread; TrySetResult keeps
            /// only the first request's value.
            /// </summary>
            public readonly TaskCompletionSource<int> ContentType = new TaskCompletionSource<int>();

            public PutResource() : base("put")
            {
            }

            protected override void DoPut(CoapExchange exchange)
            {
                ContentType.TrySetResult(exchange.Request.ContentType);
                // Changed is sent so that the client's request completes.
                exchange.Respond(StatusCode.Changed);
            }
        }

        [Fact]
        public void PutCarryingCborIsLabelledCbor()
        {
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse(CoapGatewayIp), 5683));
            PutResource put = new PutResource();
            server.Add(put);
            server.Start();
            try
            {
                // The payload bytes are sent as given; the check below concerns only the content
                // format that DoPutRequest attaches.
                Helpers.DoPutRequest(Encoding.ASCII.GetBytes(",1,vs,sdn.move.stop"), "coap://" + CoapGatewayIp + ":5683/put", 0);

                // Waits up to five seconds, so a request that never arrives fails the test instead
                // of hanging it.
                Assert.True(put.ContentType.Task.Wait(5000));
                Assert.Equal(MediaType.ApplicationCbor, put.ContentType.Task.Result);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void GetThroughCoapDispatchIsAnsweredToItsHandler()
        {
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse(CoapGatewayIp), 5683));
            server.Add(new PingResource());
            server.Start();
            try
            {
                TaskCompletionSource<Response> replied = new TaskCompletionSource<Response>();
                // The handler passes the response on to the test's thread through the
                // TaskCompletionSource.
                Helpers.DoGetRequest("coap://" + CoapGatewayIp + ":5683/ping", true, (s, e) => replied.TrySetResult(e.Response));

                Assert.True(replied.Task.Wait(5000));
                Assert.Equal(StatusCode.Content, replied.Task.Result.StatusCode);
                Assert.Equal("pong", replied.Task.Result.PayloadString);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void TftpEchoSetsTheGatewaysFlag()
        {
            GatewayManager gm = fixture.Home.GwManager;
            // AddNewGatewayDevice runs on the UI thread and registers the gateway in the shared
            // manager.
            gateway g = fixture.Ui(() => Helpers.AddNewGatewayDevice(GatewayIp, fixture.Processor, null, gm));
            try
            {
                // Port 0 takes any free port, but binding to GatewayIp makes the datagram come
                // from the gateway's address, which is what ties the echo to g.
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 0)))
                {
                    byte[] echo = Encoding.ASCII.GetBytes("GW got /tftp/127.0.0.1");
                    // Port 9761 is where the program listens for gateway replies.
                    peer.Send(echo, echo.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                    // Polls for up to five seconds.
                    for (int i = 0; i < 50 && !g.isTFTP_ip_command_sent; i++)
                    {
                        Thread.Sleep(100);
                    }
                }
                Assert.True(g.isTFTP_ip_command_sent);
                // A /tftp echo sets only the IP flag; the load flag stays false.
                Assert.False(g.isTFTP_Load_sent);
            }
            finally
            {
                fixture.Ui(() => gm.removeGateway(g));
            }
        }

        [Fact]
        public void BurstOfMessagesIsHandledWithoutWaitingATickForEach()
        {
            GatewayManager gm = fixture.Home.GwManager;
            gateway g = fixture.Ui(() => Helpers.AddNewGatewayDevice(GatewayIp, fixture.Processor, null, gm));
            try
            {
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 0)))
                {
                    byte[] echo = Encoding.ASCII.GetBytes("GW got /tftp/127.0.0.1");
                    // Two hundred copies of the same echo queue up ahead of the last message.
                    for (int i = 0; i < 200; i++)
                    {
                        peer.Send(echo, echo.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                    }
                    // A load echo sent last sets the flag that the test waits on, so that flag
                    // shows when the whole burst has been worked through.
                    byte[] last = Encoding.ASCII.GetBytes("GW got /fw/file/load/x.bin");
                    peer.Send(last, last.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                    // One message per 50 ms tick would take ten seconds.
                    for (int i = 0; i < 30 && !g.isTFTP_Load_sent; i++)
                    {
                        Thread.Sleep(100);
                    }
                }
                // The poll allows only three seconds, against the ten seconds the burst would take
                // at one message per tick.
                Assert.True(g.isTFTP_Load_sent);
            }
            finally
            {
                fixture.Ui(() => gm.removeGateway(g));
            }
        }

        [Fact]
        public void GatewaysAddedAndRemovedWhileTheListIsWalkedLeaveTheWalkWhole()
        {
            GatewayManager gm = fixture.Home.GwManager;
            // These gateways are built directly rather than through Helpers, so no UI thread is
            // involved.
            gateway first = new gateway("127.0.0.33", fixture.Processor);
            gateway second = new gateway("127.0.0.34", fixture.Processor);
            gm.addGateway(first);
            try
            {
                // As the poll timer walks the list while the window adds or removes a gateway.
                foreach (gateway g in gm.getGatewayList())
                {
                    // The list changes while the walk is still running; the walk must finish
                    // without an exception.
                    if (g == first)
                    {
                        gm.addGateway(second);
                        gm.removeGateway(first);
                    }
                }
                // The removal takes effect: the first gateway is no longer found by its address.
                Assert.Null(gm.getGatewayByAddress("127.0.0.33"));
                Assert.Same(second, gm.getGatewayByAddress("127.0.0.34"));
            }
            finally
            {
                // Removing again covers a failure before the walk's own removal and leaves the
                // shared manager without either gateway.
                gm.removeGateway(first);
                gm.removeGateway(second);
            }
        }

        [Fact]
        public void GroupTcpCommandHandsTheReplyLineToItsCallback()
        {
            // Plays the gateway's TCP command port; it is started before the command is sent, so
            // the connection waits in the listener's queue.
            TcpListener listener = new TcpListener(IPAddress.Parse(GatewayIp), 9760);
            listener.Start();
            try
            {
                gateway g = new gateway(GatewayIp, fixture.Processor);
                TaskCompletionSource<string> replied = new TaskCompletionSource<string>();
                // The callback receives the success flag and the reply line, joined into one
                // string for the check below.
                g.group_tcp_command(JObject.Parse("{\"id\":\"1\",\"method\":\"sdn.group.move.stop\"}"), (ok, reply) => replied.TrySetResult(ok + " " + reply));

                Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
                Assert.True(accepted.Wait(5000));
                using (TcpClient client = accepted.Result)
                {
                    // Bounds ReadLine, so a command that never arrives fails the test instead of
                    // blocking it.
                    client.ReceiveTimeout = 5000;
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    // The command arrives as one line of JSON.
                    Assert.Equal("sdn.group.move.stop", (string)JObject.Parse(reader.ReadLine())["method"]);
                    // The reply ends in a newline so that it is read as one complete line.
                    byte[] reply = Encoding.ASCII.GetBytes("{\"result\":\"ok\"}\n");
                    client.GetStream().Write(reply, 0, reply.Length);

                    Assert.True(replied.Task.Wait(5000));
                    // The reply reaches the callback without its newline, with the flag True.
                    Assert.Equal("True {\"result\":\"ok\"}", replied.Task.Result);
                }
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
