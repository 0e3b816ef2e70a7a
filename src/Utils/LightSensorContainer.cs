/*
 * Holds an array of CoAP actuators alongside an array of CoAP sensors.
 */
using BelbeZo.Devices;
using System.CodeDom;

namespace BelbeZo.Utils
{
    public class LightSensorContainer
    {
        public CoapActuator[] CoapLights { get; set; }

        public CoapSensor[] CoapSensors { get; set; }
    }
}
