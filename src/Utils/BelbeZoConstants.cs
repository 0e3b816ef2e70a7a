namespace BelbeZo.Utils
{
    /// <summary>
    /// Holds constans used in BelbeZo
    /// </summary>
    public class BelbeZoConstants
    {
        /// <summary>
        /// The motor gateway class.
        /// </summary>
        public const string MotorGatewayClass = "Motor Gateway";

        /// <summary>
        /// A whole-octet range in the "a-b" form that the address range parser accepts.
        /// </summary>
        public const string IPRange = "1-255";

        public BelbeZoConstants()
        {
        }
    }
}
