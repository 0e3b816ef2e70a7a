/*
 * Holds the settings of one firmware upgrade: the TFTP server address, the image file name, the
 * upgrade type and an interval. All four are set through the constructor and stay writable
 * afterwards.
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

namespace BelbeZo
{
    public class FirmwareUpgradeInfos
    {
        public string tftpAddress { get; set; }
        public string fileName { get; set; }
        public Utils.FirmwareUpgradeType type { get; set; }    
        public int interval { get; set; }

        public FirmwareUpgradeInfos(string tftpAddress, string fileName, FirmwareUpgradeType type, int interval)
        {
            this.tftpAddress = tftpAddress;
            this.fileName = fileName;
            this.type = type;
            this.interval = interval;
        }    
    }
}
