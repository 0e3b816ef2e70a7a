/*
 * Reads one sensor value from a gateway over CoAP and keeps it, scaled, together with the link's
 * RSSI readings. get sends a GET to the sensor's url through Helpers. It decodes either a CBOR
 * reply, turned into JSON and read by path, or a comma-separated text reply. It then scales the
 * reading by a power of ten taken from the reply and stores it in value. GetValue, GetRssi and
 * GetRssiTmvl return what the last successful get stored, and Toggle only triggers another get.
 * AlsSensor is the same reader tagged as an ambient-light sensor.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Windows.Forms;
using BelbeZo;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using Newtonsoft.Json.Linq;
using CoAP.Server.Resources;
using CoAP.Server;
using CoAP;
using PeterO.Cbor;

namespace BelbeZo.Devices
{
    public class CoapSensor : Interfaces.ISensor
    {

        public string Name { get; set; }
        public string Time { get; set; }
        public string Unit { get; set; }
        public string Ver { get; set; }
        public string Class { get; set; }
        public string url { get; set; }
        public string Version { get; set; }
        public string multiplier { get; set; }
        public string uuid { get; set; }
        public SensorType sensorType { get; set; }
        public string SerialNumber { get; set; }
        public string HardwareVersion { get; set; }

        public string value = "0";

        public int rssi = 0;
        public long rssiTmvl = 0;

        gateway parentGateway = null;

        public CoapSensor(string _name, string _unit, string _class, string _uuid, string ipAddress, gateway _gateway)
        {
            url = "coap://" + ipAddress + ":5683/prirotec/sensors/" + _name;
            Name = _name;
            Unit = _unit;
            Class = _class;
            multiplier = "0";
            uuid = _uuid;
            parentGateway = _gateway;
        }

        public gateway getParentGateway()
        {
            return parentGateway;
        }

        /// <summary>
        /// Flipped by Toggle; no other member reads it.
        /// </summary>
        bool toggle = false;

        /// <summary>
        /// Calls for another sensor's name are ignored. Both branches flip the flag and poll, so
        /// every matching call ends in exactly one new get.
        /// </summary>
        public void Toggle(string _name)
        {
            if (_name != Name)
            {
                return;
            }

            if (toggle)
            {
                toggle = false;
                get();
            }
            else
            {
                toggle = true;
                get();
            }
        }

        public double GetValue()
        {
            return Convert.ToDouble(value);
        }
        
        public int GetRssi()
        {
         return rssi;
        }

        public long GetRssiTmvl()
        {
            return rssiTmvl;
        }

        public virtual void SetValue(string val)
        {
            value = val;
        }

        internal void SetRssi(int rssiValue)
        {
            rssi = rssiValue;
        }

        internal void SetRssiTmvl(long rssiTmvlValue)
        {
            rssiTmvl = rssiTmvlValue;
        }

        /// <summary>
        /// Returns -1 and leaves value as it was when there is no reply or the reply is
        /// MethodNotAllowed. The same happens when the CBOR decodes to null, the JSON cannot be
        /// parsed, or the content type is neither CBOR nor plain text. Otherwise it returns the raw
        /// reading and stores the scaled one in value.
        /// </summary>
        public double get()
        {
            CoAP.Response response = null;

            response = BelbeZo.Utils.Helpers.DoGetRequest(url);

            if (response == null || response.StatusCode == CoAP.StatusCode.MethodNotAllowed)
            {
                return -1;
            }
            String result;
            PeterO.Cbor.CBORObject cbor = null;
            string presentValue = "";
            string multiplierValue = "0";
            if (response.ContentType == CoAP.MediaType.ApplicationCbor)
            {
                cbor = PeterO.Cbor.CBORObject.DecodeFromBytes(response.Payload);
                if (cbor == null)
                {
                    return -1;
                }
                // The CBOR becomes JSON text so fields can be picked by dotted path: e.vi is the
                // reading and e.m the power-of-ten multiplier. A missing e.m yields null, which
                // Convert.ToInt32 turns into 0.
                result = cbor.ToJSONString();
                try
                {
                    JObject json = JObject.Parse(result);
                    String sensorClass = (String)json.SelectToken("e.cl");
                    String sensorName = (String)json.SelectToken("e.n");
                    String sensorUnit = (String)json.SelectToken("e.u");
                    presentValue = (String)json.SelectToken("e.vi");
                    multiplierValue = (String)json.SelectToken("e.m");
                    // Both RSSI values come from the same parsed JSON through Helpers.
                    rssi = Helpers.ExtractSensorRssi(json);
                    rssiTmvl = Helpers.ExtractSensorRssiTmvl(json);
                }
                catch (Newtonsoft.Json.JsonReaderException ex)
                {
                    SingletonBase<Log>.Instance.Logger.Error("Exception caught: INVALID reply from gateway ", ex);
                    return -1;
                }
            }
            else if (response.ContentType == CoAP.MediaType.TextPlain)
            {
                result = response.PayloadString;
                // Plain-text replies are a flat comma list of key,value pairs. Keys are read at
                // every other entry, each with the entry after it as its value, so a value is never
                // taken for a key. A reply without m keeps the multiplier at 0.
                string[] decode = result.Split(',');
                for (int i = 0; i + 1 < decode.Length; i += 2)
                {
                    if (decode[i] == "n")
                    {
                        string sensorName = decode[i + 1];
                    }
                    if (decode[i] == "cl")
                    {
                        string sensorClass = decode[i + 1];
                    }
                    if (decode[i] == "u")
                    {
                        string sensorUnit = decode[i + 1];
                    }
                    if (decode[i] == "vi")
                    {
                        presentValue = decode[i + 1];
                        value = presentValue;
                    }
                    if (decode[i] == "m")
                    {
                        multiplierValue = decode[i + 1];
                    }
                    if (decode[i] == "rssi")
                    {
                        rssi = Convert.ToInt32(decode[i + 1]);
                    }
                    if (decode[i] == "rssi tmvl")
                    {
                        rssiTmvl = Convert.ToInt64(decode[i + 1]);
                    }
                }
            }
            else
            {
                return -1;
            }

            // Multipliers outside -5 to 5 count as 0. Example: vi 123 with m 2 gives value
            // "12300". With m -1 it gives "12", since integer division drops the remainder, and
            // with m 9 it stays "123".
            Int32 mult = Convert.ToInt32(multiplierValue);
            if ((mult > 5) || (mult < -5))
                mult = 0;
            if (mult >= 0)
            {
                Int32 multiply = Convert.ToInt32(presentValue) * ((Int32)Math.Pow(10, mult));
                value = multiply.ToString();
            }
            else
            {
                Int32 devide = Convert.ToInt32(presentValue) / ((Int32)Math.Pow(10, Math.Abs(mult)));
                value = devide.ToString();
            }
            // The return value is the unscaled reading (123 in the example above), not what was
            // stored in value.
            return Convert.ToDouble(presentValue);
        }
    }

    public class AlsSensor : CoapSensor
    {
        public AlsSensor(string _name, string _unit, string _class, string _uuid, string ipAddress, gateway _gateway)
            : base(_name, _unit, _class, _uuid, ipAddress, _gateway)
        {
            sensorType = SensorType.AmbientLight;
        }       
    }
}
