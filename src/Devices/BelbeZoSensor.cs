namespace BelbeZo.Devices
{
    /// <summary>
    /// A sensor entry of a project file, as read by ProjectParser.getProjectSensorDetails. The
    /// project's "address" ("ip:port") is split into address and port.
    /// </summary>
    public class BelbeZoSensor
    {
        public string name;
        public string controller;
        public string protocol;
        public string type;
        public string role;
        public string space;
        public string address;
        public string port;
        public string colorSpace;
        public string gridX;
        public string gridY;
    }
}
