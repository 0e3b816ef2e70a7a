/*
 * Event data carrying only the address, as text, of the gateway an event concerns.
 */
using System;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Windows.Forms;
using BelbeZo;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using System.Collections.Concurrent;
using Newtonsoft.Json.Linq;

namespace BelbeZo
{
    public class GwEventArgs : EventArgs
    {
        public string ipAddress { get; set; }

        public GwEventArgs(string address)
        {
            ipAddress = address;
        }
    }

}
