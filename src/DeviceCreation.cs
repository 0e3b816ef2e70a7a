/*
 * Turns a user-entered IPv4 address range into gateway objects, and holds the sensor-feature flags
 * a creation dialog can set. CreateDevices checks the text, parses it into the range table through
 * AddressRange, then walks each address and asks Helpers to create a gateway there in the active
 * zone, tagging each one CoAPv1. ConvertAddressToRange builds "a.b.c.1-255" range strings from
 * local addresses. The nested comparer treats addresses that share a third octet as the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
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


namespace BelbeZo
{
    public class DeviceCreation
    {
        private Home parent = null;
        private const int cbMax = 20;
        private MessageProcessor msgProcessor = null;
        private GatewayManager gwManager = null;
        private Zone ActiveZone = null;
        /// <summary>
        /// Parsed form of the last range given to CreateDevices, as AddressRange.ParseRange
        /// returned it; null when parsing failed.
        /// </summary>
        public byte[,] range { get; set; }
        public bool ambientLight { get; set; }
        public bool airQuality { get; set; }
        public bool presence { get; set; }
        public bool colorTemp { get; set; }
        public bool temp { get; set; }
        public bool humidity { get; set; }
        public bool cool { get; set; }
        public bool warm { get; set; }
        public bool coolwarm { get; set; }
        public bool PrirotecTroffer { get; set; }
        public bool ProtocolUDP { get; set; }

        /// <summary>
        /// The six sensor flags start false here; cool, warm, coolwarm, PrirotecTroffer and
        /// ProtocolUDP keep the bool default, which is also false.
        /// </summary>
        public DeviceCreation(Home f, MessageProcessor mp, GatewayManager gm, Zone zone)
        {
            parent = f;
            msgProcessor = mp;
            gwManager = gm;
            ActiveZone = zone;
            presence = false;
            ambientLight = false;
            airQuality = false;
            colorTemp = false;
            temp = false;
            humidity = false;
            return;
        }

        void FillComboBoxWithIPAddress()
        {
            string hostName = Dns.GetHostName();
        }

        IEnumerable<string> ConvertAddressToRange(IEnumerable<IPAddress> addresses)
        {
            List<string> iplist = new List<string>();
            // Only IPv4 addresses remain, so each Split('.') below yields exactly four parts.
            addresses = addresses.Where(x => x.AddressFamily == AddressFamily.InterNetwork); // For IPV4

            IEnumerable<IPAddress> distinctAddresses = addresses.Distinct(new IpAddressComparer());

            foreach (var ip in distinctAddresses)
            {
                var parts = ip.ToString().Split('.');
                parts[3] = "1-255";
                var ipAsString = string.Join(".", parts);
                iplist.Add(ipAsString);
            }

            return iplist;

        }

        /// <summary>
        /// Returns false, creating nothing, when the text fails validation or parsing. Otherwise it
        /// creates a gateway per address and returns true. It returns false at the first address
        /// for which Helpers gives no gateway; gateways made for earlier addresses are not removed
        /// here.
        /// </summary>
        public bool CreateDevices(String addressRange)
        {
            if (!Helpers.IsIPAddressValid(addressRange))
            {
                return false;
            }

            range = AddressRange.ParseRange(addressRange);

            if (range == null)
            {
                return false;
            }

           PrirotecTroffer = false;
            
            foreach (var address in AddressRange.Enumerate(range))
            {
                    var coapGateway = Helpers.AddNewGatewayDevice(address.ToString(), msgProcessor, ActiveZone, gwManager);
                    if (coapGateway == null)
                    {
                        return false;
                    }
                // The protocol is set after creation, so every gateway built here is tagged
                // CoAPv1.
                coapGateway.Protocol = "CoAPv1";
            }            
            
            return true;
        }


        class IpAddressComparer : EqualityComparer<IPAddress>
        {
            public override int GetHashCode(IPAddress obj)
            {
                // Returns the comparer's own hash, identical for every address, so Distinct puts
                // all addresses in one bucket and decides by Equals alone.
                return base.GetHashCode();
            }
            public override bool Equals(IPAddress x, IPAddress y)
            {
                string[] xValues = x.ToString().Split('.');
                string[] yValues = y.ToString().Split('.');


                if ((xValues[2] == yValues[2]))
                    return true;

                return false;
            }
        }
    }
}
