// Stand-in for System.ServiceProcess.ServiceController (the Windows service manager), built in place of
// System.ServiceProcess off Windows. It knows the one service the program controls, "TFTPServer" (on
// Windows an installed TFTP server service that serves the firmware folder): Start runs TftpServer.exe,
// found beside this assembly, as a child process (under mono when not on Windows), Stop kills it, and
// Status follows the process.

using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace System.ServiceProcess
{
    /// <summary>
    /// Controls the TFTP server. The server process is shared by every instance, as a service is shared
    /// by every controller of it.
    /// </summary>
    public class ServiceController
    {
        /// <summary>
        /// The folder batchFirmwareUpdatePopup copies the firmware file into. RootFolder turns its
        /// backslashes into the platform's separator, so off Windows it names the folder
        /// C:/ProgramData/Sydera under the working directory.
        /// </summary>
        private const string FirmwareFolder = "C:\\ProgramData\\Sydera\\";

        private static readonly object serverLock = new object();
        private static Process serverProcess;

        /// <summary>
        /// The last server process that wrote its ready line.
        /// </summary>
        private static Process readyProcess;

        static ServiceController()
        {
            // The server does not outlive the program.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => StopServer();
        }

        /// <summary>
        /// Refers to the service by name. The firmware folder is created here, as the service's install
        /// would have, because the program copies the file into it before starting the service.
        /// </summary>
        public ServiceController(string name)
        {
            ServiceName = name;
            Directory.CreateDirectory(RootFolder);
        }

        /// <summary>
        /// The name given to the constructor.
        /// </summary>
        public string ServiceName { get; }

        /// <summary>
        /// Stopped when no server process is alive, StartPending until the server has written its
        /// ready line, Running after that.
        /// </summary>
        public ServiceControllerStatus Status
        {
            get
            {
                lock (serverLock)
                {
                    if (serverProcess == null || serverProcess.HasExited)
                    {
                        return ServiceControllerStatus.Stopped;
                    }
                    return readyProcess == serverProcess ? ServiceControllerStatus.Running : ServiceControllerStatus.StartPending;
                }
            }
        }

        /// <summary>
        /// The folder served: the firmware folder as the program's working directory resolves it.
        /// </summary>
        private static string RootFolder
        {
            get { return Path.GetFullPath(FirmwareFolder.Replace('\\', Path.DirectorySeparatorChar)).TrimEnd(Path.DirectorySeparatorChar); }
        }

        /// <summary>
        /// The folder of the server's log, StartupPath\Log, where batchFirmwareUpdatePopup reads it.
        /// </summary>
        private static string LogFolder
        {
            get { return Path.Combine(Application.StartupPath, "Log"); }
        }

        /// <summary>
        /// Lists the installed services: the TFTP server.
        /// </summary>
        public static ServiceController[] GetServices()
        {
            return new[] { new ServiceController("TFTPServer") };
        }

        /// <summary>
        /// Runs the server on all local addresses, as the Windows service listens, serving the firmware
        /// folder and logging beside the program.
        /// The server is told this process's id and ends when this process is gone.
        /// </summary>
        public void Start()
        {
            lock (serverLock)
            {
                if (serverProcess != null && !serverProcess.HasExited)
                {
                    throw new InvalidOperationException("An instance of the service is already running.");
                }

                // CodeBase, not Location: a shadow-copying host (the test runner) copies this
                // assembly alone elsewhere.
                string exe = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ServiceController).Assembly.CodeBase).LocalPath), "TftpServer.exe");
                string arguments = "--root " + Quote(RootFolder) + " --log " + Quote(LogFolder)
                    + " --address 0.0.0.0 --parent " + Process.GetCurrentProcess().Id;

                ProcessStartInfo info = new ProcessStartInfo();
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    info.FileName = exe;
                    info.Arguments = arguments;
                }
                else
                {
                    info.FileName = "mono";
                    info.Arguments = Quote(exe) + " " + arguments;
                }
                info.UseShellExecute = false;
                info.CreateNoWindow = true;
                info.RedirectStandardOutput = true;

                Process process = Process.Start(info);
                serverProcess = process;
                // Read here, not by a thread-pool callback: the program waits for Running on its UI
                // thread, and pool threads may be waiting for that thread. The line ends the server's
                // output; a server that cannot listen exits without it.
                if (process.StandardOutput.ReadLine() != null)
                {
                    readyProcess = process;
                }
            }
        }

        /// <summary>
        /// Kills the server process.
        /// </summary>
        public void Stop()
        {
            StopServer();
        }

        /// <summary>
        /// Waits until Status is the one given; throws a TimeoutException when the time runs out first.
        /// </summary>
        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.UtcNow >= end)
                {
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                }
                Thread.Sleep(50);
            }
        }

        private static void StopServer()
        {
            lock (serverLock)
            {
                if (serverProcess != null && !serverProcess.HasExited)
                {
                    serverProcess.Kill();
                    serverProcess.WaitForExit();
                }
            }
        }

        private static string Quote(string text)
        {
            return "\"" + text + "\"";
        }
    }
}
