namespace BelbeZo.Devices
{
    /// <summary>
    /// A user space of a project file, as read by ProjectParser.getProjectSpaces. The fixture and
    /// sensor arrays hold entry keys such as "fixture-1-1_3"; each is null when the space has none.
    /// </summary>
    public class Space
    {
        public string name;
        public string layer;
        public string defaultBrightness;
        public string type;
        public string[] activeFixtures;
        public string[] activeSensors;
    }
}
