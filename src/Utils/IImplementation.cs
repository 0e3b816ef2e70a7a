/*
 * Declares shared enumerations for logging verbosity, upgrade progress, gateway upgrade results,
 * gateway, sensor and light kinds, and status-monitor stages, with no members beyond the enum
 * values themselves.
 */
namespace BelbeZo.Utils
{
    /// <summary>
    /// None is declared first, so it has value 0 and default(LogLevel) is None.
    /// </summary>
    public enum LogLevel
    {
        None,
        Verbose,
        Info,
        Error
    }
    public enum UpgradeStatus
    {
        StartUpgrade,
        LoadingFile,
        Loading,
        LoadCompleted,
        LoadTimedOut,
        LoadFailed,
        UpgradeSuccessful,
        UpgradeFailed,
        NormalMode
    }
    public enum GatewayUpgradeStatus
    {
        NotDone,
        Ok,
        Failed,
        Timedout,
        Aborted
    }
    public enum GatewayType
    {
        MotorGateway,
        WiredGateway,
        WirelessGateway
    }
    public enum SensorType
    {
        AmbientLight,
        ColorTemperature,
        Power,
        Occupancy,
        Switch,
        AirQuality,
        Temperature,
        Humidity,
        Energy,
        LEDr
    }
    public enum LightType
    {
        CoolWarm,
        Cool,
        Warm,
        /// <summary>
        /// None comes last with value 3, so default(LightType) is CoolWarm, not None.
        /// </summary>
        None
    }

    public enum StatusMonitorState
    {
        DeviceDiscovery,
        GatewayValuesUpdate,
        EndpointsValueUpdate,
        VersionInfoUpdate,
        SensorDataUpdate,
        ActuatorDataUpdate
    }
}
