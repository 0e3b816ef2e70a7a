/*
 * Lists three states; an unset field defaults to FastDiscovery, value zero.
 */
namespace BelbeZo.Utils
{
	public enum DeviceDisoveryState
	{
		FastDiscovery,
		SlowDiscovery,
		ResourceUpdate
	}
}
