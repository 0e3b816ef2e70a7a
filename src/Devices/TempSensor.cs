using BelbeZo.Utils;

namespace BelbeZo.Devices
{
    /// <summary>
    /// Temperature sensor. It differs from the base only in the sensor type it reports.
    /// </summary>
    public class TempSensor : CoapSensor
    {
        public TempSensor(string _name, string _unit, string _class, string _uuid, string ipAddress, gateway _gateway)
            : base(_name, _unit, _class, _uuid, ipAddress, _gateway)
        {
            sensorType = SensorType.Temperature;
        }
    }
}
