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
    /// <summary>
    /// Placeholder type with no members.
    /// </summary>
    class coapGateway
    {
        public coapGateway()
        {

        }
    }
}
