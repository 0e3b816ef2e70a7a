/*
 * Event payload pairing an IP address with a Utils.GatewayStatus value, both assigned directly
 * from the constructor arguments.
 */
using System;

namespace BelbeZo
{
    public class StatusEventArgs : EventArgs
    {
        public string ipAddress { get; set; }
        public Utils.GatewayStatus status;
        public StatusEventArgs(string IPAddress, Utils.GatewayStatus s)
        {
            ipAddress = IPAddress;
            status = s;
        }
    }
}
