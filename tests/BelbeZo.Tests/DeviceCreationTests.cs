using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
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
    /// Helpers' actuator, sensor and zone creation: devices fed with a gateway's discovery reply
    /// and their commands and readings, served over CoAP by a gateway played on 127.0.0.42.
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
            /// <summary>
            /// Encoded once in the constructor, so every GET answers with the same bytes.
            /// </summary>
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
        /// Answers GET with a plain-text reply and keeps the text of each PUT's "bytes".
        /// </summary>
        private class TextResource : Resource
        {
            private readonly string reply;

            /// <summary>
            /// Each PUT's text is appended in arrival order; tests read the indices in that order
            /// to tell which command came when.
            /// </summary>
            public readonly List<string> Puts = new List<string>();

            public TextResource(string name, string reply) : base(name)
            {
                this.reply = reply;
            }

            protected override void DoGet(CoapExchange exchange)
            {
                exchange.Respond(StatusCode.Content, reply, MediaType.TextPlain);
            }

            protected override void DoPut(CoapExchange exchange)
            {
                lock (Puts)
                {
                    // The payload must be a CBOR map whose "bytes" entry is a byte string; its
                    // ASCII text is what the asserts search, such as ",pi,40,".
                    Puts.Add(Encoding.ASCII.GetString(CBORObject.DecodeFromBytes(exchange.Request.Payload)["bytes"].GetByteString()));
                }
            }
        }

        /// <summary>
        /// Starts a server with the resource at path (e.g. "/prirotec/sensors/PIR1").
        /// </summary>
        private static CoapServer Serve(string path, Resource device)
        {
            // For "/prirotec/sensors/PIR1" the segments are prirotec, sensors, PIR1; the reversed
            // list minus its first item gives sensors then prirotec, so the device ends up under
            // "sensors" under "prirotec". The last segment names nothing here; the device resource
            // must carry that name itself.
            string[] segments = path.Trim('/').Split('/');
            Resource node = device;
            foreach (string segment in Enumerable.Reverse(segments).Skip(1))
            {
                Resource parent = new Resource(segment);
                parent.Add(node);
                node = parent;
            }
            // 5683 is the default CoAP port, which the request URIs below also name.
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
                // A null response means nothing came back within five seconds; the assert fails
                // the test there instead of passing null to Helpers.
                Response response = request.WaitForResponse(5000);
                Assert.NotNull(response);
                return response;
            }
            finally
            {
                // Stopping in finally frees the endpoint even when an assert above fails, so the
                // next server can bind it.
                server.Stop();
            }
        }

        private gateway NewGateway()
        {
            return new gateway(GatewayIp, fixture.Processor);
        }

        private static CBORObject Reply(string name, string cls, string unit)
        {
            // Every reply carries the same uuid, so only the name, class and unit vary between
            // cases.
            return CBORObject.NewMap().Add("n", name).Add("cl", cls).Add("u", unit).Add("uuid", "0001-17-5410ec01d6e4");
        }

        [Theory]
        [InlineData("/prirotec/actuators/MonoLight1", typeof(MonoLight), "Light")]
        [InlineData("/prirotec/actuators/RGBW1", typeof(RGBWBeacon), "Beacon")]
        public void ActuatorReplyMakesItsClass(string path, Type expected, string deviceType)
        {
            // Both cases send the same "light" reply; only the path differs, so the expected class
            // is the one named by the path's last segment.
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
            // The class and unit are the same for all sensors; only the name decides the expected
            // class and SensorType.
            Response response = Discover("/prirotec/sensors/" + name, Reply(name, "sensor", "u"));

            CoapSensor sensor = Helpers.CreateCoapSensorInstance(response, NewGateway());

            Assert.IsType(expected, sensor);
            Assert.Equal(sensorType, sensor.sensorType);
        }

        /// <summary>
        /// Polls every 20 ms, seconds × 50 times, so 5 gives 250 checks over about five seconds;
        /// the closing call reports a condition met during the last sleep too.
        /// </summary>
        private static bool Until(Func<bool> condition, int seconds)
        {
            for (int i = 0; i < seconds * 50 && !condition(); i++)
            {
                Thread.Sleep(20);
            }
            return condition();
        }

        [Fact]
        public void PlainTextReadingWithoutMultiplierIsRead()
        {
            // The reply is name,value pairs with vi 12 and no multiplier field, so the reading is
            // expected as 12 unchanged.
            CoapServer server = Serve("/prirotec/sensors/ALS1", new TextResource("ALS1", "n,ALS1,cl,light,u,lux,vi,12"));
            try
            {
                AlsSensor sensor = new AlsSensor("ALS1", "lux", "light", "uuid-1", GatewayIp, NewGateway());

                Assert.Equal(12, sensor.get());
                Assert.Equal("12", sensor.value);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void MotorsFromDiscoveryRepliesArrivingTogetherAreAllListed()
        {
            gateway g = NewGateway();
            // 2000 adds run on pool threads at once; the count shows whether any was lost.
            System.Threading.Tasks.Parallel.For(0, 2000, i =>
                g.AddCoapMotor(new CoapMotor("Motor " + i, "motor", "uuid-" + i, GatewayIp, g, "/prirotec/actuators/" + i)));
            Assert.Equal(2000, g.CoapMotors.Count);
        }

        [Fact]
        public void ActuatorCommandsCarryAndKeepTheLevelAsked()
        {
            const string path = "/prirotec/actuators/1A";
            TextResource device = new TextResource("1A", "");
            CoapServer server = Serve(path, device);
            try
            {
                gateway g = NewGateway();
                new BlueBeacon("COOL", "color", "uuid-1", GatewayIp, g, null, path).Intensity(40, 0);
                CoapMotor motor = new CoapMotor("Motor 1", "motor", "uuid-2", GatewayIp, g, path);
                motor.Toggle();
                // Waiting for two PUTs fixes their order: Puts[0] is the beacon's intensity and
                // Puts[1] the motor's first toggle, before later commands can interleave.
                Assert.True(Until(() => device.Puts.Count == 2, 5));
                motor.Toggle();
                motor.Open();
                ColorTunable light = new ColorTunable("Troffer", "color", "uuid-3", GatewayIp, g, path);
                light.Intensity(80, 0);
                // Puts[2] is the second toggle, Puts[3] the open and Puts[4] the light's intensity
                // 80; the light's toggle then lands at Puts[5].
                Assert.True(Until(() => device.Puts.Count == 5, 5));
                light.Toggle();
                Assert.True(Until(() => device.Puts.Count == 6, 5));

                Assert.Contains(",pi,40,", device.Puts[0]);
                // The motor's toggle opens, then closes.
                Assert.Contains(",vi,100,", device.Puts[1]);
                Assert.Contains(",vi,0,", device.Puts[2]);
                // After toggling closed and then Open, the motor is expected to hold 100.
                Assert.Equal(100, motor.intensity);
                // The light was on at 80, so its toggle switches it off.
                Assert.Contains(",pi,0,", device.Puts[5]);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void ZoneLightsTimeOutOnceAndUnstartedManagerTerminates()
        {
            ZoneManager zones = new ZoneManager();
            Zone zone = Helpers.CreateZone("Lab", "office", zones, fixture.Home.GwManager, fixture.Home);
            zones.addZone(zone);
            gateway g = NewGateway();
            zone.addGateway(g);
            zone.zLightTimeout = 1000;
            // Called after the timeout is set so the zone uses the 1000 ms value.
            zone.updateTimeOuts();
            zone.zOccupancyEnabled = true;
            try
            {
                // Presence raises the lights to 30; a second after it ends they go to 0, once.
                g.setPIR(1);
                Assert.True(Until(() => zone.zGlobalIntensity == 30, 10));
                g.setPIR(0);
                Assert.True(Until(() => zone.zGlobalIntensity == 0, 10));
                zone.SetIntensity(100, 0);
                // Two and a half seconds exceed two timeouts; a level still at 100 shows the
                // timeout did not fire again after the manual change.
                Thread.Sleep(2500);

                Assert.Equal(100, zone.zGlobalIntensity);
            }
            finally
            {
                // The manager was never started, and Terminate runs in finally whether or not the
                // asserts pass.
                zones.Terminate();
            }
        }
    }
}
