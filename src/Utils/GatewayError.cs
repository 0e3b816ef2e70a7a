/*
 * Lists three result codes; ok is value zero and the default.
 */
namespace BelbeZo.Utils
{
    public enum GatewayError
    {
        ok,
        errorBusy,
        errorNotConnected
    }
}
