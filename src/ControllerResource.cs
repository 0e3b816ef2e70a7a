using CoAP.Server.Resources;

namespace BelbeZo
{
    /// <summary>
    /// The "/controller" resource of the program's own CoAP server (GatewayManager). It answers
    /// every method with the Resource defaults.
    /// </summary>
    public class ControllerResource : Resource
    {
        public ControllerResource(string name) : base(name)
        {

        }
    }
}
