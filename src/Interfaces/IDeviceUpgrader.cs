/*
 * Declares an internal upgrade contract; one start method takes two DateTime values.
 */
using System;

namespace BelbeZo.Interfaces
{
	interface IDeviceUpgrader
	{
		void beginFirmwareUpgrade();

		void startUpgrade();

		void startUpgrades(DateTime dtDownload, DateTime dtInstall);

		void abortUpgrades();
	}
}
