// Stand-in for the gateways (devices): the CoAP resources one simulated gateway serves.
using System;
using System.Collections.Generic;
using System.Text;
using CoAP;
using CoAP.Server;
using CoAP.Server.Resources;
using PeterO.Cbor;

namespace GatewaySim
{
    /// <summary>
    /// A resource whose GET answers content-format 60, the CBOR map {"e":{...}} built by the
    /// getter. When a putter is given, PUT takes the CBOR map {"bytes": ASCII comma list} and
    /// hands its key,value pairs to the putter.
    /// </summary>
    class EResource : Resource
    {
        readonly Func<CBORObject> getter;
        readonly Action<Dictionary<string, string>, string> putter;

        public EResource(string name, Func<CBORObject> getter, Action<Dictionary<string, string>, string> putter = null)
            : base(name)
        {
            this.getter = getter;
            this.putter = putter;
        }

        protected override void DoGet(CoapExchange exchange)
        {
            byte[] payload = CBORObject.NewMap().Add("e", getter()).EncodeToBytes();
            exchange.Respond(StatusCode.Content, payload, MediaType.ApplicationCbor);
        }

        protected override void DoPut(CoapExchange exchange)
        {
            if (putter == null)
            {
                base.DoPut(exchange);
                return;
            }
            string text;
            try
            {
                CBORObject bytes = CBORObject.DecodeFromBytes(exchange.Request.Payload)[CBORObject.FromObject("bytes")];
                text = bytes.Type == CBORType.ByteString ? Encoding.ASCII.GetString(bytes.GetByteString()) : bytes.AsString();
            }
            catch (Exception)
            {
                exchange.Respond(StatusCode.BadRequest);
                return;
            }
            putter(Pairs(text), text);
            exchange.Respond(StatusCode.Changed);
        }

        /// <summary>
        /// ",10,uuid,X,vs,sdn.move.up,..." gives uuid=X, vs=sdn.move.up, ... The leading count is
        /// skipped, not trusted (motor commands carry more pairs than it says); the first
        /// occurrence of a key wins.
        /// </summary>
        static Dictionary<string, string> Pairs(string text)
        {
            string[] t = text.Split(',');
            int i = 0;
            int unused;
            if (i < t.Length && t[i].Length == 0)
                i++;
            if (i < t.Length && int.TryParse(t[i], out unused))
                i++;
            Dictionary<string, string> pairs = new Dictionary<string, string>();
            for (; i + 1 < t.Length; i += 2)
            {
                if (!pairs.ContainsKey(t[i]))
                    pairs[t[i]] = t[i + 1];
            }
            return pairs;
        }
    }

    /// <summary>
    /// Builds the resource tree of one gateway:
    /// /prirotec/{inventory,identity,network}, /prirotec/actuators/&lt;node&gt;[/inventory] per motor
    /// and, on the first gateway, /prirotec/actuators/MonoLight1[/inventory].
    /// </summary>
    static class SimResources
    {
        static CBORObject Map(params object[] kv)
        {
            CBORObject m = CBORObject.NewMap();
            for (int i = 0; i + 1 < kv.Length; i += 2)
                m.Add(kv[i], kv[i + 1]);
            return m;
        }

        public static Resource Build(SimGateway g)
        {
            Resource prirotec = new Resource("prirotec");
            prirotec.Add(new EResource("inventory", () => Map("uuid", g.Uuid, "fwrv", g.Firmware, "snum", "SN" + g.Uuid, "hwrv", "B2")));
            prirotec.Add(new EResource("identity", () => Map("label", g.Label)));
            prirotec.Add(new EResource("network", () => Map("madr", g.ServerAddress, "mmac", g.Mac)));

            Resource actuators = new Resource("actuators");
            foreach (SimMotor m in g.Motors)
            {
                SimMotor motor = m;
                EResource r = new EResource(motor.Node,
                    () => Map("uuid", motor.Uuid, "n", motor.Name, "cl", "motor", "u", "percent", "percent", motor.Percent),
                    (pairs, text) => g.MotorPut(motor, pairs));
                r.Add(new EResource("inventory", () => Map("uuid", motor.Uuid, "fwrv", "3.1.4", "snum", "SN" + motor.Node, "hwrv", "M1")));
                actuators.Add(r);
            }
            if (g.HasLight)
            {
                string uuid = g.Uuid + "-L1";
                EResource light = new EResource("MonoLight1",
                    () => Map("uuid", uuid, "n", "MonoLight1", "cl", "light", "u", "%", "pi", g.LightLevel, "rssi", -58, "rssi tmvl", 1000L),
                    (pairs, text) => g.LightPut(pairs, text));
                light.Add(new EResource("inventory", () => Map("uuid", uuid, "fwrv", "1.0.7", "snum", "SNL1", "hwrv", "L1")));
                actuators.Add(light);
            }
            prirotec.Add(actuators);
            return prirotec;
        }
    }
}
