/*
 * Event payload holding an IP address, a type string and an array of string values; the
 * constructor stores each argument unchanged, and all three stay settable afterwards.
 */
using System;

namespace BelbeZo
{
    public class SensorEventArgs : EventArgs
    {
        public string[] values { get; set; }

        public string type { get; set; }

        public string ipAddress { get; set; }
        public SensorEventArgs(string ipAddress, string[] values, string type)
        {
            this.ipAddress = ipAddress;
            this.values = values;
            this.type = type;
        }
    }
}
