using System;
using System.Linq;
using System.Net;
using BelbeZo.Devices;
using BelbeZo.Utils;
using CoAP;
using CoAP.Server;
using CoAP.Server.Resources;
using PeterO.Cbor;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Helpers' actuator and sensor creation fed with a gateway's discovery reply, served over
    /// CoAP by a gateway played on 127.0.0.42.
    /// </summary>
    [Collection("Program")]
    public class DeviceCreationTests
    {
        private const string GatewayIp = "127.0.0.42";

        private readonly ProgramFixture fixture;

        public DeviceCreationTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Answers GET with a CBOR discovery reply {"e":{...}}.
        /// </summary>
        private class DeviceResource : Resource
        {
            private readonly byte[] reply;

            public DeviceResource(string name, CBORObject e) : base(name)
            {
                reply = CBORObject.NewMap().Add("e", e).EncodeToBytes();
            }

            protected override void DoGet(CoapExchange exchange)
            {
                exchange.Respond(StatusCode.Content, reply, MediaType.ApplicationCbor);
            }
        }

        /// <summary>
        /// Starts a server with the resource at path (e.g. "/prirotec/sensors/PIR1").
        /// </summary>
        private static CoapServer Serve(string path, DeviceResource device)
        {
            string[] segments = path.Trim('/').Split('/');
            Resource node = device;
            foreach (string segment in Enumerable.Reverse(segments).Skip(1))
            {
                Resource parent = new Resource(segment);
                parent.Add(node);
                node = parent;
            }
            CoapServer server = new CoapServer(new IPEndPoint(IPAddress.Parse(GatewayIp), 5683));
            server.Add(node);
            server.Start();
            return server;
        }

        /// <summary>
        /// The discovery GET as GatewayManager sends it; its reply is what Helpers is fed.
        /// </summary>
        private static Response Discover(string path, CBORObject e)
        {
            CoapServer server = Serve(path, new DeviceResource(path.Split('/').Last(), e));
            try
            {
                Request request = new Request(Method.GET, true);
                request.URI = new Uri("coap://" + GatewayIp + ":5683" + path);
                request.Send();
                Response response = request.WaitForResponse(5000);
                Assert.NotNull(response);
                return response;
            }
            finally
            {
                server.Stop();
            }
        }

        private gateway NewGateway()
        {
            return new gateway(GatewayIp, fixture.Processor);
        }

        private static CBORObject Reply(string name, string cls, string unit)
        {
            return CBORObject.NewMap().Add("n", name).Add("cl", cls).Add("u", unit).Add("uuid", "0001-17-5410ec01d6e4");
        }

        [Theory]
        [InlineData("/prirotec/actuators/MonoLight1", typeof(MonoLight), "Light")]
        [InlineData("/prirotec/actuators/RGBW1", typeof(RGBWBeacon), "Beacon")]
        public void ActuatorReplyMakesItsClass(string path, Type expected, string deviceType)
        {
            Response response = Discover(path, Reply("Fixture 1", "light", "I"));

            CoapActuator actuator = Helpers.CreateCoapActuatorInstance(response, NewGateway(), path);

            Assert.IsType(expected, actuator);
            Assert.Equal(deviceType, actuator.deviceType);
        }

        [Theory]
        [InlineData("PIR1", typeof(PIRSensor), SensorType.Occupancy)]
        [InlineData("POWER1", typeof(PowerSensor), SensorType.Power)]
        [InlineData("TEMP1", typeof(TempSensor), SensorType.Temperature)]
        [InlineData("HUM1", typeof(HumSensor), SensorType.Humidity)]
        [InlineData("SW1", typeof(SwitchSensor), SensorType.Switch)]
        public void SensorReplyMakesItsClassAndType(string name, Type expected, SensorType sensorType)
        {
            Response response = Discover("/prirotec/sensors/" + name, Reply(name, "sensor", "u"));

            CoapSensor sensor = Helpers.CreateCoapSensorInstance(response, NewGateway());

            Assert.IsType(expected, sensor);
            Assert.Equal(sensorType, sensor.sensorType);
        }
    }
}
