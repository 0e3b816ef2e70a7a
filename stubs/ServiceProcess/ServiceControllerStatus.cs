// Stand-in for System.ServiceProcess.ServiceControllerStatus (the Windows service manager's service
// states), built in place of System.ServiceProcess off Windows. Values are those of the framework.

namespace System.ServiceProcess
{
    /// <summary>
    /// The state of a service as ServiceController.Status reports it.
    /// </summary>
    public enum ServiceControllerStatus
    {
        /// <summary>The service is not running.</summary>
        Stopped = 1,

        /// <summary>The service has been started and is not ready yet.</summary>
        StartPending = 2,

        /// <summary>The service is running.</summary>
        Running = 4
    }
}
