namespace BelbeZo.Devices
{
    /// <summary>
    /// A fixture entry of a project file, as read by ProjectParser.getProjectFixtureDetails. The
    /// project's "address" ("ip:port") is split into address and port.
    /// </summary>
    public class BelbeZoFixture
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
