/*
 * Holds one gateway's descriptive details as plain settable string properties with no logic of its
 * own, so every value, addresses and numbers included, is kept as text.
 */
using System;
using CoAP;
using Newtonsoft.Json.Linq;
using BelbeZo.Utils;
using Newtonsoft.Json;
using System.ServiceProcess;

namespace BelbeZo.Models
{
    public class GatewayDetailsModel
    {
        public String IPAdress { get; set; }
        public String Label { get; set; }
        public String Type { get; set; }
        public String SerialNumber { get; set; }
        public String Protocol { get; set; }
        public String FirmwareVersion { get; set; }
        public String MacAddress { get; set; }
        public String ServerIPAddress { get; set; }
        public String NodeAddress { get; set; }
        /// <summary>
        /// Groups is a single string rather than a collection, so any list of groups must be packed
        /// into one text value.
        /// </summary>
        public String Groups { get; set; }
    }
}
