using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using CoAP;
using CoAP.Server;
using CoAP.Server.Resources;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The CoAP stand-in over loopback, through the members the program and the gateway
    /// stand-in call.
    /// </summary>
    public class CoapTests
    {
        private class EchoResource : Resource
        {
            public byte[] PutPayload;
            public int PutContentType;
            public readonly ManualResetEvent PutReceived = new ManualResetEvent(false);

            public EchoResource(string name) : base(name)
            {
            }

            protected override void DoGet(CoapExchange exchange)
            {
                exchange.Respond(StatusCode.Content, new byte[] { 0xA1, 0x61, 0x65, 0xA0 }, MediaType.ApplicationCbor);
            }

            protected override void DoPut(CoapExchange exchange)
            {
                PutPayload = exchange.Request.Payload;
                PutContentType = exchange.Request.ContentType;
                PutReceived.Set();
                exchange.Respond(StatusCode.Changed);
            }
        }

        private static Response Get(string uri)
        {
            Request request = new Request(Method.GET, true);
            request.URI = new System.Uri(uri);
            request.Send();
            return request.WaitForResponse();
        }

        [Fact]
        public void ConfirmableGetIsAnsweredByResource()
        {
            Resource prirotec = new Resource("prirotec");
            prirotec.Add(new EchoResource("inventory"));
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse("127.0.0.21"), 56830));
            server.Add(prirotec);
            server.Start();
            try
            {
                Request request = new Request(Method.GET, true);
                request.URI = new System.Uri("coap://127.0.0.21:56830/prirotec/inventory");
                object sender = null;
                request.Respond += (s, e) => sender = s;
                request.Send();
                Response response = request.WaitForResponse();

                Assert.Equal(StatusCode.Content, response.StatusCode);
                Assert.Equal(MediaType.ApplicationCbor, response.ContentType);
                Assert.Equal(new byte[] { 0xA1, 0x61, 0x65, 0xA0 }, response.Payload);
                Assert.Equal("127.0.0.21:56830", response.Source.ToString());
                Assert.Same(request, sender);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void NonConfirmablePutReachesResource()
        {
            EchoResource motor = new EchoResource("1A");
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse("127.0.0.22"), 56830));
            server.Add(motor);
            server.Start();
            try
            {
                Request request = new Request(Method.PUT, false);
                request.URI = new System.Uri("coap://127.0.0.22:56830/1A");
                request.ContentType = MediaType.TextPlain;
                request.Payload = Encoding.ASCII.GetBytes("vs,sdn.move.up");
                request.Send();

                Assert.True(motor.PutReceived.WaitOne(5000));
                Assert.Equal("vs,sdn.move.up", Encoding.ASCII.GetString(motor.PutPayload));
                Assert.Equal(MediaType.TextPlain, motor.PutContentType);
                Assert.Equal(StatusCode.Changed, request.WaitForResponse().StatusCode);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void WellKnownCoreListsResourcesAndUnknownPathIsNotFound()
        {
            Resource a = new Resource("a");
            a.Add(new EchoResource("b"));
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse("127.0.0.23"), 56830));
            server.Add(a);
            server.Add(new Resource("c"));
            server.Start();
            try
            {
                Response links = Get("coap://127.0.0.23:56830/.well-known/core");
                Assert.Equal(MediaType.ApplicationLinkFormat, links.ContentType);
                Assert.Equal("</a/b>,</c>", links.PayloadString);

                Assert.Equal(StatusCode.NotFound, Get("coap://127.0.0.23:56830/a/x").StatusCode);
                Assert.Equal(StatusCode.MethodNotAllowed, Get("coap://127.0.0.23:56830/c").StatusCode);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void GetWithNobodyListeningGivesNull()
        {
            Assert.Null(Get("coap://127.0.0.24:56831/prirotec/inventory"));
        }

        [Fact]
        public void LinkFormatGivesTheTextBetweenAngleBrackets()
        {
            Assert.Equal(new[] { "/a/b", "/c" }, LinkFormat.Parse("</a/b>;ct=60,</c>").Select(l => l.Uri));
        }
    }
}
