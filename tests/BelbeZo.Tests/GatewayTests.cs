using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelbeZo.Devices;
using BelbeZo.Dispatcher;
using BelbeZo.Models;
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

        /// <summary>
        /// Home.InitializeModules starts both dispatchers once per process; a test run may have
        /// started them already.
        /// </summary>
        private static void StartDispatchers()
        {
            try { SingletonBase<CoapDispatch>.Instance.Init(); } catch (ThreadStateException) { }
            try { SingletonBase<UdpDispatch>.Instance.Init(); } catch (ThreadStateException) { }
        }

        /// <summary>
        /// MessageProcessor the way Home builds it. Its only use of Home is debug_message, which
        /// reads no instance state, so an unconstructed Home (no window) stands in for the form.
        /// Its finalizer is suppressed: Home's would stop the program's shared monitoring queue.
        /// </summary>
        private static MessageProcessor NewMessageProcessor(GatewayManager gm)
        {
            Home home = (Home)FormatterServices.GetUninitializedObject(typeof(Home));
            GC.SuppressFinalize(home);
            return new MessageProcessor(home, gm);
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
            StartDispatchers();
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
            GatewayManager gm = new GatewayManager();
            MessageProcessor mp = NewMessageProcessor(gm);
            gateway g = Helpers.AddNewGatewayDevice(GatewayIp, mp, null, gm);
            mp.Start();
            try
            {
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 0)))
                {
                    byte[] echo = Encoding.ASCII.GetBytes("GW got /tftp/127.0.0.1");
                    for (int i = 0; i < 50 && !g.isTFTP_ip_command_sent; i++)
                    {
                        // Resent until seen: the receiver starts on a pool thread after Start returns.
                        if (i % 10 == 0)
                        {
                            peer.Send(echo, echo.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                        }
                        Thread.Sleep(100);
                    }
                }
                Assert.True(g.isTFTP_ip_command_sent);
                Assert.False(g.isTFTP_Load_sent);
            }
            finally
            {
                gm.removeGateway(g);
                mp.Terminate();
            }
        }

        [Fact]
        public void GroupTcpCommandHandsTheReplyLineToItsCallback()
        {
            TcpListener listener = new TcpListener(IPAddress.Parse(GatewayIp), 9760);
            listener.Start();
            try
            {
                gateway g = new gateway(GatewayIp, NewMessageProcessor(new GatewayManager()));
                TaskCompletionSource<string> replied = new TaskCompletionSource<string>();
                g.group_tcp_command(JObject.Parse("{\"id\":\"1\",\"method\":\"sdn.group.move.stop\"}"), (ok, reply) => replied.TrySetResult(ok + " " + reply));

                using (TcpClient client = listener.AcceptTcpClient())
                {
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
