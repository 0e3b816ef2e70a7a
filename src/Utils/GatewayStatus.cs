/*
 * Lists eight states; an unset field reads as Offline, while Unknown is seven.
 */
namespace BelbeZo.Utils
{
	public enum GatewayStatus
	{
		Offline,
		Online,
		Loading,
		Commissioning,
		StartUpgrade,
		LoadingCompleted,
		LoadingFailed,
		Unknown
	}
}
