/*
 * Lists three upgrade types; an unset field defaults to firmwareTypeUnknown, value zero.
 */
namespace BelbeZo.Utils
{
	public enum FirmwareUpgradeType
	{
		firmwareTypeUnknown,
		firmwareTypeGateway,
		firmwareTypeController
	}
}
