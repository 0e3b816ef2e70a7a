/*
 * Drives one RGBW beacon node through its gateway. Intensity puts a comma-separated text payload
 * to the node's CoAP url with the new level after vi, then records that level in intensity. The at
 * argument is not sent, and SetPresentValue ignores values pushed to it.
 */
using System;
using System.Net.Sockets;
using System.Text;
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
using BelbeZo.Dispatcher;

namespace BelbeZo.Devices
{
    internal class Beacon : CoapActuator
    {
        public Beacon()
        {

        }

        public Beacon(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            CoapDispatch _coapDispatcher,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        public override void Intensity(int val, int at)
        {
            name.ToUpper();
            // Only uuid, name, class and the level vary; the rest of the payload is fixed.
            string value = ",8,uuid," + uuid + ",n," + name + ",u,rgbw,cl," + _class + ",m,0,a,100,ca,10,vi,"
                + val + ",";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            this.intensity = val;
        }


        internal override void SetPresentValue<T>(T input)
        {
        }
    }
}
