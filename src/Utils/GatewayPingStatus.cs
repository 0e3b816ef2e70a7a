/*
 * Lists three ping states; an unset field reads as Online, not Unknown.
 */
namespace BelbeZo.Utils
{
	public enum GatewayPingStatus
	{
		Online,
		Offline,
		Unknown
	}
}
