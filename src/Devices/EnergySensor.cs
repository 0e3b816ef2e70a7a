/*
 * A CoapSensor reader for an energy resource. It inherits polling, decoding and multiplier scaling
 * unchanged and only sets the sensor type to Energy.
 */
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
    public class EnergySensor : CoapSensor
    {
        public EnergySensor(string _name, string _unit, string _class, string _uuid, string ipAddress, gateway _gateway)
            : base(_name, _unit, _class, _uuid, ipAddress, _gateway)
        {
            sensorType = SensorType.Energy;
        }
    }
}
