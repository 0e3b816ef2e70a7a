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
        private const string GatewayIp = "127.0.0.31";
        private const string CoapGatewayIp = "127.0.0.32";

        /// <summary>The running program: its dispatchers, GatewayManager and MessageProcessor.</summary>
        private readonly ProgramFixture fixture;

        public GatewayTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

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

        [Fact]
        public void GetThroughCoapDispatchIsAnsweredToItsHandler()
        {
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse(CoapGatewayIp), 5683));
            server.Add(new PingResource());
            server.Start();
            try
            {
                TaskCompletionSource<Response> replied = new TaskCompletionSource<Response>();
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
            gateway g = fixture.Ui(() => Helpers.AddNewGatewayDevice(GatewayIp, fixture.Processor, null, gm));
            try
            {
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 0)))
                {
                    byte[] echo = Encoding.ASCII.GetBytes("GW got /tftp/127.0.0.1");
                    peer.Send(echo, echo.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                    for (int i = 0; i < 50 && !g.isTFTP_ip_command_sent; i++)
                    {
                        Thread.Sleep(100);
                    }
                }
                Assert.True(g.isTFTP_ip_command_sent);
                Assert.False(g.isTFTP_Load_sent);
            }
            finally
            {
                fixture.Ui(() => gm.removeGateway(g));
            }
        }

        [Fact]
        public void GroupTcpCommandHandsTheReplyLineToItsCallback()
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(GatewayIp), 9760);
            listener.Start();
            try
            {
                gateway g = new gateway(GatewayIp, fixture.Processor);
                TaskCompletionSource<string> replied = new TaskCompletionSource<string>();
                g.group_tcp_command(JObject.Parse("{\"id\":\"1\",\"method\":\"sdn.group.move.stop\"}"), (ok, reply) => replied.TrySetResult(ok + " " + reply));

                Task<TcpClient> accepted = listener.AcceptTcpClientAsync();
                Assert.True(accepted.Wait(5000));
                using (TcpClient client = accepted.Result)
                {
                    client.ReceiveTimeout = 5000;
                    StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                    Assert.Equal("sdn.group.move.stop", (string)JObject.Parse(reader.ReadLine())["method"]);
                    byte[] reply = Encoding.ASCII.GetBytes("{\"result\":\"ok\"}\n");
                    client.GetStream().Write(reply, 0, reply.Length);

                    Assert.True(replied.Task.Wait(5000));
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
