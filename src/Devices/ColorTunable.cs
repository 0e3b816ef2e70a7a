/*
 * Drives a tunable-white light. Each payload put to the node's url carries intensity after pi and
 * colour temperature after vi, with the fade field fixed at 500 whatever at is passed. Intensity
 * resends the stored kelvin with the new level, and Ki stores both values before sending them.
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
    class ColorTunable : CoapActuator
    {
        public ColorTunable()
        {

        }

        public ColorTunable(
            string _name,
            string _class,
            string _uuid,
            string ipAddress,
            gateway _gateway,
            string uri)
            : base(_name, _class, _uuid, ipAddress, _gateway, uri)
        {

        }

        public override void Intensity(int val, int at)
        {
            name.ToUpper();
            string value = ",10,uuid," + uuid + ",n," + name + ",u,K,cl," + _class + ",m,0,a,100,ca,10,pi,"
                + val + ",vi," + kelvin + ",at,500,";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
            intensity = val;
        }

        public override void Ki(int k, int i, int at)
        {
            name.ToUpper();
            kelvin = k;
            intensity = i;

            string value = ",10,uuid," + uuid + ",n," + name + ",u,K,cl," + _class + ",m,0,a,100,ca,10,pi," + i + ",vi," + kelvin + ",at,500";

            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] payload = ascii.GetBytes(value);
            Helpers.DoPutRequest(payload, url, 0);
        }

        /// <summary>
        /// Alternate function for toggle implementation for ang-g devices
        /// </summary>
        public override void Toggle()
        {
            // Decides by the stored intensity, which Ki updates. At 0 it turns the light on at 100
            // and 3700 K, otherwise off at 0; either way kelvin becomes 3700.
            if (intensity == 0)
            {
                Ki(3700, 100, 0);
            }
            else
            {
                Ki(3700, 0, 0);
            }
        }

        /// <summary>
        /// Stores the pushed value as intensity, so a following Toggle acts on the device's
        /// reported level.
        /// </summary>
        internal override void SetPresentValue<T>(T value)
        {
            intensity = Convert.ToInt32(value);
        }
    }
}
