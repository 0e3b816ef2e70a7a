using System;

namespace BelbeZo
{
    /// <summary>
    /// A zone's sensor average: the zone name, the reading kind ("pw", "ct", "aq", "al", "temp",
    /// "hum") and the value as text.
    /// </summary>
    public class SensorAveEventArgs : EventArgs
    {
        public string zoneName { get; set; }

        public string type { get; set; }

        public string value { get; set; }

        public SensorAveEventArgs(string zoneName, double value, string type)
        {
            this.zoneName = zoneName;
            this.value = value.ToString();
            this.type = type;
        }
    }
}
