/*
 * Shared static helpers for the device tool: they check typed IP addresses and low-high ranges
 * with optional message boxes, create zones and gateways, and talk CoAP to gateways. GET requests
 * are wrapped in a message and queued on CoapDispatch, then either awaited or delivered to a
 * caller's handler, while PUT requests are sent directly. Replies are either CBOR, converted to
 * JSON and read from its "e" object, or comma-separated plain text read as key,value pairs.
 * CreateCoapActuatorInstance and CreateCoapSensorInstance pick a device class from URI or name
 * substrings, and sensor creation also bumps per-type counters on the gateway.
 */
namespace BelbeZo.Utils
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using BelbeZo.Models;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System.Reflection;
    using System.Diagnostics;
    using CoAP;
    using BelbeZo.Devices;
    using BelbeZo.Dispatcher;
    using System.Net.Sockets;
    using PeterO.Cbor;
    using BelbeZo.LogManager;

    internal static class Helpers
    {
        #region CreationAlgorithm

        /// <summary>
        /// A blank name or type falls back to a fixed default string. A null zone manager, gateway
        /// manager or home makes the method return null instead of building the zone.
        /// </summary>
        public static Zone CreateZone(string zn, string zt, ZoneManager zm, GatewayManager gm, Home f)
        {
          string zone_name, zone_type;

          if (string.IsNullOrEmpty(zn))
            zone_name = "DEF_ZONE_NAME";
          else
            zone_name = zn;

          if (string.IsNullOrEmpty(zt))
            zone_type = "DEF ZONE TYPE";
          else
            zone_type = zt;

          if(zm == null) 
            return null;

          if (gm == null)
            return null;

          if (f == null)
            return null;

          return new Zone(zone_name, zone_type, zm, gm, f);
        }

        #endregion

        #region input functions

        /// <summary>
        /// Accepts text of at most three characters that int.Parse reads as no more than 255. For
        /// example, "255" passes, "256" fails the range test and "0255" fails the length test
        /// before any parsing. Parse failures are logged and turned into false rather than thrown,
        /// so IsIPAddressValid can stop at the first bad octet.
        /// </summary>
        private static Boolean IsOctetValid(String octet) // used internally by IsIPAddressValid
        {
            Int32 octet_number;
            short maxOctet = 255;

            //Handles any element which is more than 3 characters in length
            if (octet.Length > 3)
            {
                return false;
            }

            //parse the string octet to an integer octet_number
            try
            {
                octet_number = int.Parse(octet);
                if (octet_number > maxOctet)
                {
                    return false;
                }

            }
            catch (ArgumentNullException argex)
            {
                Log.Instance.Logger.Error("Exception: " + argex.ToString());
                return false;
            }
            catch (FormatException fex)
            {
                Log.Instance.Logger.Error("Exception: " + fex.ToString());
                return false;
            }
            catch (OverflowException oex)
            {
                Log.Instance.Logger.Error("Exception: " + oex.ToString());
                return false;
            }

            return true;

        }

        /// <summary>
        /// Empty is tested before whitespace-only because IsNullOrWhiteSpace is also true for empty
        /// text, so each case gets its own message box. Any other string passes.
        /// </summary>
        public static Boolean IsFileNameValid(String fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                MessageBox.Show("Firmware file name blank", "ERROR", MessageBoxButtons.OK);
                return false;
            }

            if (String.IsNullOrWhiteSpace(fileName))
            {
                MessageBox.Show("White space only Firmware file name not allowed", "ERROR", MessageBoxButtons.OK);
                return false;
            }

            return true;

        }


        public static Boolean IsIPAddressValid(String ipAddress, Boolean isShowMsgBox = false) // main function to validate format of the IP.Address
        {
            String[] ParsedIpAddresses;

            // Split runs before the empty checks, so the argument must not be null.
            ParsedIpAddresses = ipAddress.Split('.');

            if (String.IsNullOrEmpty(ipAddress))
            {
                if(isShowMsgBox)
                    MessageBox.Show("IP address cannot be empty", "ERROR", MessageBoxButtons.OK);

                return false;
            }

            if (String.IsNullOrWhiteSpace(ipAddress))
            {
                if(isShowMsgBox)
                    MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);

                return false;
            }

            if(ipAddress.Contains(" "))
            {
                if(isShowMsgBox)
                    MessageBox.Show("White space not allowed in IP Address", "ERROR", MessageBoxButtons.OK);

                return false;
            }

            if (ParsedIpAddresses.Length != 4)
            {
                if(isShowMsgBox)
                    MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);

                return false;
            }

            foreach (string str in ParsedIpAddresses)
            {
                String[] RangeElement;

                // A part with two or more dashes, such as "1-2-3", lands in the final else and
                // fails.
                RangeElement = str.Split('-');

                if(RangeElement.Length == 1)
                {
                        if (!IsOctetValid(RangeElement[0])) // Is number between 0-255
                        {
                            if(isShowMsgBox)
                                MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);

                            return false; // Octet invalid
                        }
                }
                else if(RangeElement.Length == 2)
                {
                        if (!IsOctetValid(RangeElement[0])) // Is number between 0-255
                        {
                            if (isShowMsgBox)
                                MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);

                            return false; // Octet invalid
                        }

                        if (!IsOctetValid(RangeElement[1])) // Is number between 0-255
                        {
                            if (isShowMsgBox)
                                MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);

                            return false; // Octet invalid
                        }

                        // Both halves already passed IsOctetValid, so int.Parse accepted them and
                        // these conversions do not throw.
                        if (Convert.ToInt32(RangeElement[1]) < Convert.ToInt32(RangeElement[0]))
                        {
                            if (isShowMsgBox)
                                MessageBox.Show("Invalid IP Address Range", "ERROR", MessageBoxButtons.OK);

                            return false;
                        }
                }
                else
                {
                    if (isShowMsgBox)
                        MessageBox.Show("Invalid IP Address", "ERROR", MessageBoxButtons.OK);
                    return false;
                }


            }

            return true;

        }

        #endregion

        #region solution specific functions

        /// <summary>
        /// Reuses the gateway the manager already holds for this address and constructs a new one
        /// only when none is found; addGateway is called in both cases. A null address, processor
        /// or manager returns null.
        /// </summary>
        public static gateway AddNewGatewayDevice(string address, MessageProcessor msgProcessor, Zone activeZone, GatewayManager gwManager)
        {
            if (address == null || msgProcessor == null || gwManager == null)
                return null;

            gateway g = gwManager.getGatewayByAddress(address);
            if (g == null)
            {
                g = new gateway(address, msgProcessor);
                if (g == null)
                    return null;
            }

            gwManager.addGateway(g);
            return g;
        }

        #endregion

        #region CoAP

        // Below APIs are designed for sync type
        public static void DoPutRequest(byte[] buffer, string resourceURL, Int32 contentType)
        {
            // Non-confirmable PUT whose payload is the buffer wrapped in a CBOR map under the key
            // "bytes", so it is labelled CBOR whatever contentType says. It is sent directly, not
            // through CoapDispatch.
            Request request = new Request(Method.PUT, false);
            request.URI = new Uri(resourceURL);

            if (request == null)
            {
                Log.Instance.Logger.Info("Failed to create CoAP request");
                return;
            }

            // The raw buffer becomes the value of the single "bytes" entry of a CBOR map, and that
            // encoded map is the payload.
            CBORObject cbor = CBORObject.NewMap().Add("bytes", buffer);
            byte[] cborBytes = cbor.EncodeToBytes();

            request.ContentType = MediaType.ApplicationCbor;
            request.URI = new Uri(resourceURL);
            request.Payload = cborBytes;
            // No response is read here; the method returns right after Send.
            request.Send();
        }

        /// <summary>
        /// Builds a confirmable GET and hands it to CoapDispatch as a HIGH-priority COAP message
        /// instead of sending it itself. With aSynchronous true, the method returns null at once
        /// and the reply arrives through handler. Otherwise it blocks in WaitForResponse and
        /// returns the response, or null on timeout or on any exception, which is logged.
        /// </summary>
        public static Response DoGetRequest(string resourceURL, bool aSynchronous = false, EventHandler<ResponseEventArgs> handler = null)
        {
            bool retry = false;
            bool receiveInAsync = aSynchronous;
            Request request = new Request(Method.GET, true);
            Response response = null;

            if (request == null)
            {
                Log.Instance.Logger.Info("DoGatewayGet: Failed to create CoAP request");
                return response;
            }

            request.URI = new Uri(resourceURL);

            message msgq = new message();
            msgq.msgType = message.messageType.COAP;
            msgq.coapcmd = request;
            msgq.priority = message.messagePriority.HIGH;

            try
            {
                if (receiveInAsync == true)
                {
                    // The handler is attached before the message is queued, so a reply that comes
                    // back as soon as the dispatcher sends the request still reaches it.
                    request.Respond += handler;
                    CoapDispatch.Instance.Store(msgq);
                }
                else
                {
                    CoapDispatch.Instance.Store(msgq);
                    do
                    {
                        response = request.WaitForResponse();
                        if (response == null)
                        {
                            Log.Instance.Logger.Info("Request timeout");
                            break;
                        }

                    } while (retry == true);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Logger.Error("Failed executing request: ", ex);
            }

            return response;
        }
        #endregion

        #region Create object instances
        public static CoapActuator CreateCoapActuatorInstance(Response response, gateway g, string uri)
        {
            string payload;
            CBORObject cborres = null;

            string deviceClass = "";
            string name = "";
            string deviceUrl = "";
            string uuid = "";

            // The gateway's ContentType is updated from this reply before parsing, even when the
            // method later returns null.
            g.ContentType = response.ContentType;

            if (response.ContentType == MediaType.ApplicationCbor)
            {
                try
                {
                    cborres = CBORObject.DecodeFromBytes(response.Payload);
                }
                catch (CBORException exception)
                {
                    Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway", exception);
                    return null;
                }

                payload = cborres.ToJSONString();

                try
                {
                    JObject obj = JObject.Parse(payload);
                    // These values sit under the "e" object of the JSON form, and a missing key
                    // gives null.
                    deviceClass = (string)obj.SelectToken("e.cl"); // type
                    name = (string)obj.SelectToken("e.n"); // Name
                    deviceUrl = (string)obj.SelectToken("e.u");
                    uuid = (string)obj.SelectToken("e.uuid");  // uuid
                }
                catch(JsonReaderException exception)
                {
                    Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway", exception);
                    return null;
                }
            }
             else if (response.ContentType == MediaType.TextPlain)
            {
                Utilities.DEBUG_MSG(LogLevel.None, MethodBase.GetCurrentMethod().Name + ": processing PLAIN TEXT", true);

                payload = response.PayloadString;

                // Plain text is read as alternating key,value tokens, so
                // "n,Lamp1,cl,light,uuid,42" sets name Lamp1, class light and uuid 42. A key that
                // is the last token makes i + 1 run past the array and throw
                // IndexOutOfRangeException.
                string[] parsedPayload = payload.Split(',');

                for (int i = 0; i < parsedPayload.Length; i++)
                {
                    if (parsedPayload[i] == "n")
                    {
                        name = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "cl")
                    {
                        deviceClass = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "u")
                    {
                        deviceUrl = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "uuid")
                    {
                        uuid = parsedPayload[i + 1];
                    }
                }
            }

            else
            {
                return null;
            }

            // The device type is chosen by the first matching substring of the URI, in this order;
            // ColorLight and TrofferLight both produce a ColorTunable. The class is examined only
            // when no URI pattern matches, so a URI containing "LEDR" wins over a motor class.
            if (uri.Contains("MonoLight"))
            {
                MonoLight light = new MonoLight(name, deviceClass, uuid, g.IPv4Address, g, uri);
                light.deviceType = "Light";
                light.protocol = "CoAPv1";
                light.ContentType = response.ContentType;
                return light;
            }
            else if (uri.Contains("ColorLight"))
            {
                ColorTunable light = new ColorTunable(name, deviceClass, uuid, g.IPv4Address, g, uri);
                light.deviceType = "Light";
                light.protocol = "CoAPv1";
                light.ContentType = response.ContentType;
                return light;
            }
            else if (uri.Contains("TrofferLight"))
            {
                ColorTunable light = new ColorTunable(name, deviceClass, uuid, g.IPv4Address, g, uri);
                light.deviceType = "Light";
                light.protocol = "CoAPv1";
                light.ContentType = response.ContentType;
                return light;
            }
            else if (uri.Contains("RGBW"))
            {
                RGBWBeacon beacon = new RGBWBeacon(name, deviceClass, uuid, g.IPv4Address, g, uri);
                beacon.deviceType = "Beacon";
                beacon.protocol = "CoAPv1";
                beacon.ContentType = response.ContentType;
                return beacon;
            }
            else if (uri.Contains("LEDR"))
            {
                LEDRController controller = new LEDRController(name, deviceClass, uuid, g.IPv4Address, g, uri);
                controller.deviceType = "LEDR";
                controller.protocol = "CoAPv1";
                controller.ContentType = response.ContentType;
                return controller;
            }
            else if ((!deviceClass.Contains("motorgroup")) && (deviceClass.Contains("motor")))
            {
                CoapMotor motor = new CoapMotor(name, deviceClass, uuid, g.IPv4Address, g, uri);
                motor.deviceType = "motor";
                motor.protocol = "CoAPv1";
                motor.ContentType = response.ContentType;
                return motor;
            }

            return null;
        }

        /// <summary>
        /// Parses the reply the same way as CreateCoapActuatorInstance, but chooses the sensor type
        /// from the device name rather than the URI and leaves the gateway's ContentType alone.
        /// </summary>
        public static CoapSensor CreateCoapSensorInstance(Response response, gateway g)
        {
            string payload;
            CBORObject cborres = null;

            string sensorType = "";
            string name= "";
            string url = "";
            string uuid="";

            if (response.ContentType == MediaType.ApplicationCbor)
            {
                cborres = CBORObject.DecodeFromBytes(response.Payload);
                if (cborres == null)
                {
                    Utilities.DEBUG_MSG(LogLevel.None, "Failed to decode cbor from bytes", true);
                    return null;
                }

                payload = cborres.ToJSONString();

                try
                {
                    JObject obj = JObject.Parse(payload);
                    sensorType = (string)obj.SelectToken("e.cl"); // sensor type
                    name = (string)obj.SelectToken("e.n"); // Name of sensor
                    url = (string)obj.SelectToken("e.u");  // url of sensor
                    uuid = (string)obj.SelectToken("e.uuid");  // uuid of sensor
                }
                catch(JsonReaderException exception)
                {
                    Utilities.DEBUG_MSG(LogLevel.None, "Exception caught: INVALID reply from gateway" + exception.ToString(), true);
                    return null;
                }
                
            }
            else if (response.ContentType == MediaType.TextPlain)
            {
                Utilities.DEBUG_MSG(LogLevel.None, MethodBase.GetCurrentMethod().Name + ": processing PLAIN TEXT", true);

                payload = response.PayloadString;

                string[] parsedPayload = payload.Split(',');

                for (int i = 0; i < parsedPayload.Length; i++)
                {
                    if (parsedPayload[i] == "n")
                    {
                        name = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "cl")
                    {
                        sensorType = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "u")
                    {
                        url = parsedPayload[i + 1];
                    }

                    if (parsedPayload[i] == "uuid")
                    {
                        uuid = parsedPayload[i + 1];
                    }
                }
            }
            else
            {
                return null;
            }

            // The first matching substring in this order decides, so a name containing both "ALS"
            // and "TEMP" becomes an AlsSensor. Each match adds one to a gateway counter; CCT
            // shares CounterAL and ENERGY shares CounterTEMP. No match returns null without
            // touching any counter.
            if (name.Contains("PIR"))
            {
                PIRSensor sensor = new PIRSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterPIR += 1;
                return sensor;
            }
            else if (name.Contains("ALS"))
            {
                AlsSensor sensor = new AlsSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterAL += 1;
                return sensor;
            }
            else if (name.Contains("CCT"))
            {
                CctSensor sensor = new CctSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterAL += 1;
                return sensor;
            }
            else if (name.Contains("POWER"))
            {
                PowerSensor sensor = new PowerSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterPWR += 1;
                return sensor;
            }
            else if (name.Contains("ENERGY"))
            {
                EnergySensor sensor = new EnergySensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterTEMP += 1;
                return sensor;
            }
            else if (name.Contains("TEMP"))
            {
                TempSensor sensor = new TempSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterTEMP += 1;
                return sensor;
            }
            else if (name.Contains("HUM"))
            {
                HumSensor sensor = new HumSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterHUM += 1;
                return sensor;
            }
            else if (name.Contains("SW"))
            {
                SwitchSensor sensor = new SwitchSensor(name, url, sensorType, uuid, g.IPv4Address, g);
                g.CounterSW += 1;
                return sensor;
            }
            return null;
        }

        /// <summary>
        /// Returns a short tag for the first substring of e.n that matches, in this order, or "n/a"
        /// if none does. "SWITCH" is tested before "SW", so "SWITCH_2" gives "SWITCH" while "SW1"
        /// gives "SW".
        /// </summary>
        public static string ExtractSensorType(JObject response)
        {
            string typeInformation = "";
            string deviceType = "n/a";

            typeInformation = (string)response.SelectToken("e.n");

            if (typeInformation.Contains("PIR"))
            {
                return "PIR";
            }
            else if (typeInformation.Contains("ALS"))
            {
                return "ALS";
            }
            else if (typeInformation.Contains("CCT"))
            {
                return "CCT";
            }
            else if (typeInformation.Contains("POWER"))
            {
                return "POWER";
            }
            else if (typeInformation.Contains("ENERGY"))
            {
                return "ENERGY";
            }
            else if (typeInformation.Contains("TEMP"))
            {
                return "TEMP";
            }
            else if (typeInformation.Contains("SWITCH"))
            {
                return "SWITCH";
            }
            else if (typeInformation.Contains("ENERGY"))
            {
                return "ENERGY";
            }
            else if (typeInformation.Contains("AQ"))
            {
                return "AQ";
            }
            else if (typeInformation.Contains("HUM"))
            {
                return "HUM";
            }
            else if (typeInformation.Contains("SW"))
            {
                return "SW";
            }
            else
                return deviceType;
        }

        public static string ExtractVersionInfo(JObject response)
        {
            string fwVersion = "n/a";

            // A missing e.fwrv yields null, because the cast result replaces the initial value.
            fwVersion = (string)response.SelectToken("e.fwrv");

            return fwVersion;
        }

        public static string ExtractLabelInfo(JObject response)
        {
            string label;
            string init = "N/A";

            // Unlike the version reader, an absent e.label falls back to "N/A".
            label = (string)response.SelectToken("e.label");
            if (label != null)
                return label;

            return init;
        }

        /// <summary>
        /// Copies the firmware version, serial number and hardware version from e.fwrv, e.snum and
        /// e.hwrv. Any absent key sets that property to null.
        /// </summary>
        public static void ExtractActuatorInfo(JObject response, CoapActuator actuator)
        {
            actuator.Version = (string)response.SelectToken("e.fwrv");
            actuator.SerialNumber = (string)response.SelectToken("e.snum");
            actuator.HardwareVersion = (string)response.SelectToken("e.hwrv");
        }

        /// <summary>
        /// Reads the same three fields as ExtractActuatorInfo and writes them to a sensor.
        /// </summary>
        public static void ExtractSensorInfo(JObject response, CoapSensor sensor)
        {
            sensor.Version = (string)response.SelectToken("e.fwrv");
            sensor.SerialNumber = (string)response.SelectToken("e.snum");
            sensor.HardwareVersion = (string)response.SelectToken("e.hwrv");
        }

        /// <summary>
        /// Scales the raw integer by ten to the power e.m, with an e.m outside -5..5 treated as 0.
        /// Value 7 with m = 2 gives "700", and value 2345 with m = -2 gives "23", since integer
        /// division drops the fraction. Any failure is logged and returns an empty string.
        /// </summary>
        public static string ExtractSensorData(JObject response, SensorType sensorType)
        {
            try
            {
                string valueString;

                int value = GetSensorValue(response, sensorType);

                // Convert.ToInt32 of a missing token (null) is 0, so an absent e.m means no
                // scaling.
                int m = Convert.ToInt32(response.SelectToken("e.m"));


                if (m > 5 || m < -5)
                {
                    m = 0;
                }

                if (m >= 0)
                {
                    valueString = (value * (int)Math.Pow(10, m)).ToString();
                }
                else
                {
                    valueString = (value / (int)Math.Pow(10, Math.Abs(m))).ToString();
                }

                return valueString;
            }
            catch (Exception ex)
            {
                Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Occupancy, switch and LEDr read their own fields (e.bv, e.ii, e.pi), and every other
        /// listed type reads e.vi. Unlisted types and absent fields give 0.
        /// </summary>
        private static Int32 GetSensorValue(JObject response, SensorType sensorType)
        {

            switch (sensorType)
            {
                case SensorType.AmbientLight:
                case SensorType.ColorTemperature:
                case SensorType.Power:
                case SensorType.AirQuality:
                case SensorType.Temperature:
                case SensorType.Humidity:
                case SensorType.Energy:
                    return Convert.ToInt32(response.SelectToken("e.vi"));
                case SensorType.Occupancy:
                    return Convert.ToInt32(response.SelectToken("e.bv"));
                case SensorType.Switch:
                    return Convert.ToInt32(response.SelectToken("e.ii"));
                case SensorType.LEDr:
                    return Convert.ToInt32(response.SelectToken("e.pi"));
                default:
                    return 0;
            }

        }


        #endregion

        #region logging APIs
        /// <summary>
        /// These wrappers fix the log level per method and always pass true as the last DEBUG_MSG
        /// argument.
        /// </summary>
        public static void INFO_MESSAGE(string msg)
        {
            Utilities.DEBUG_MSG(LogLevel.Info, msg, true);
        }

        public static void ERROR_MESSAGE(string msg)
        {
            Utilities.DEBUG_MSG(LogLevel.Error, msg, true);
        }

        public static void VERBOSE_MESSAGE(string msg)
        {
            Utilities.DEBUG_MSG(LogLevel.Verbose, msg, true);
        }
        #endregion


        /// <summary>
        /// Reads e.madr; an absent key gives null, not the empty initial value.
        /// </summary>
        internal static string ExtractServerIP(JObject response)
        {
            string serverIP_address="";


            serverIP_address = (string)response.SelectToken("e.madr");

            return serverIP_address;
        }

        internal static string ExtractMotorName(JObject response)
        {
            return (string)response.SelectToken("e.n"); // Name
        }

        internal static string ExtractUuid(JObject response)
        {
            return (string)response.SelectToken("e.uuid");
        }

        /// <summary>
        /// The explicit uint conversion needs e.pi to hold a number. Unlike the RSSI readers, there
        /// is no absent-field fallback.
        /// </summary>
        internal static UInt32 ExtractLightPresentValue(JObject response)
        {
            UInt32 presentValue;

            presentValue = (uint)response.SelectToken("e.pi");

            return presentValue;
        }

        /// <summary>
        /// Uses the same conversion as the light reader, but reads e.percent.
        /// </summary>
        internal static UInt32 ExtractMotorPresentValue(JObject response)
        {
            UInt32 presentValue;

            presentValue = (uint)response.SelectToken("e.percent");
            return presentValue;
        }

        /// <summary>
        /// Returns the JSON form of a CBOR reply. It returns null for a null response, for any
        /// other content type including plain text, and for a payload that fails CBOR decoding or
        /// JSON parsing; those failures are logged.
        /// </summary>
        internal static JObject ParseResponse(Response response)
        {
            string payload;
            CBORObject cborres = null;

            if(response == null)
            {
                return null;
            }

            if (response.ContentType == MediaType.ApplicationCbor)
            {
                try
                {
                    cborres = CBORObject.DecodeFromBytes(response.Payload);
                }
                catch (CBORException exception)
                {
                    Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway", exception);
                    return null;
                }

                payload = cborres.ToJSONString();

                try
                {
                    JObject obj = JObject.Parse(payload);
                    return obj;
                }
                catch (JsonReaderException exception)
                {
                    Log.Instance.Logger.Error("Exception caught: INVALID reply from gateway", exception);
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Reads e.mmac, which is null when absent.
        /// </summary>
        internal static string ExtractMacAddress(JObject response)
        {
            string macAddress;

            macAddress = (string)response.SelectToken("e.mmac"); // MAC Address

            return macAddress;
        }

        internal static Int32 ExtractSensorRssi(JObject parsedResponse)
        {
            // Presence is tested first, so a reply without e.rssi yields 0 instead of reaching the
            // conversion.
            if (parsedResponse.SelectToken("e.rssi") != null)
            {
                Int32 rssi = (Int32)parsedResponse.SelectToken("e.rssi"); // RSSI
                return rssi;
            }
            return 0;
        }

        internal static long ExtractSensorRssiTmvl(JObject parsedResponse)
        {
            // The key contains a space, so the JSONPath uses bracket notation. An absent key
            // yields 0.
            if (parsedResponse.SelectToken(@"e.['rssi tmvl']") != null)
            {
                long rssiTmvl = (long)parsedResponse.SelectToken(@"e.['rssi tmvl']"); // RSSI Time stamp
                return rssiTmvl;
            }
            return 0;
        }
    }
}
