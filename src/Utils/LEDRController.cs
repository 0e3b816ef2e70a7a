/*
 * CoAP actuator for LEDR devices, chosen by Helpers.CreateCoapActuatorInstance when the URI
 * contains "LEDR". Toggle flips a local flag and then, in either branch, runs get. get sends a
 * blocking GET through Helpers.DoGetRequest and copies the reply's RSSI and RSSI timestamp into
 * inherited fields. SetPresentValue only stores the value as intensity.
 */
using CoAP;
using BelbeZo.Devices;
using Newtonsoft.Json.Linq;
using PeterO.Cbor;
using BelbeZo.LogManager;

namespace BelbeZo.Utils
{
    using System;
    using System.Linq;

    class LEDRController : CoapActuator
    {

        /// <summary>
        /// Local on/off flag flipped by Toggle; nothing here sends it to the device.
        /// </summary>
        private bool toggle = false;

        #region constructors
        public LEDRController() : base()
        {
        }

        public LEDRController(string _name, string _class, string _uuid, string ipAddress, gateway _gateway, string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        #endregion

        #region control APIs

        public override void Toggle()
        {
            if (toggle == true)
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

        public void get()
        {
            Response response = null;

            response = Helpers.DoGetRequest(url, false, null);

            // A timeout (null) or a MethodNotAllowed reply leaves rssi and rssiTmvl unchanged.
            if (response == null )
            {
                return;
            }

            if (response.StatusCode == StatusCode.MethodNotAllowed)
            {
                return;
            }

            if (response.ContentType == MediaType.ApplicationCbor)
            {
                string payload;
                CBORObject cborres = CBORObject.DecodeFromBytes(response.Payload);

                if (cborres == null)
                    return;

                payload = cborres.ToJSONString();

                try
                {
                    JObject obj = JObject.Parse(payload);

                    // Get RSSI
                    rssi = Helpers.ExtractSensorRssi(obj);

                    // Get RSSI Time stamp
                    rssiTmvl = Helpers.ExtractSensorRssiTmvl(obj);
                }
                catch (Newtonsoft.Json.JsonReaderException exception)
                {
                    Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway ", exception);
                }
            }
            else if (response.ContentType == MediaType.TextPlain)
            {
                string payload = response.PayloadString;

                string[] parsedPayload = payload.Split(',');

                // Plain text is alternating key,value tokens, so "rssi,-60,rssi tmvl,1234" sets
                // rssi to -60 and rssiTmvl to 1234.
                for (int i = 0; i < parsedPayload.Length; i++)
                {
                    if (parsedPayload[i] == "rssi")
                    {
                        rssi=Convert.ToInt32(parsedPayload[i + 1]); // deviceRSSI
                    }
                    if (parsedPayload[i] == "rssi tmvl")
                    {
                        rssiTmvl = Convert.ToInt64(parsedPayload[i + 1]); // device RSSI timestamp
                    }
                }
            }
        }

        internal override void SetPresentValue<T>(T value)
        {
            // Convert.ToInt32 accepts any convertible T and rounds, so 42.6 becomes 43.
            intensity = Convert.ToInt32(value);
        }
        #endregion
    }
}
