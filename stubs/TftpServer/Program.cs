// Stand-in for the TFTP server service "TFTPServer" that the firmware upgrade starts (on Windows an
// installed TFTP server service): serves the files of one folder to TFTP read requests (RFC 1350, octet
// mode) on UDP port 69 and writes the log lines batchFirmwareUpdatePopup.Tftp_ParseLogFile reads.
// Started and killed by the ServiceController stand-in (stubs/ServiceProcess).
//
// Usage: TftpServer.exe [--root <folder served>] [--log <log folder>] [--address <ip>] [--parent <pid>]
// Defaults: the current folder, its Log subfolder, 127.0.0.1, no parent.

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TftpServer
{
    /// <summary>
    /// Reads the arguments, starts the server, writes one ready line on standard output and runs until
    /// killed or, when a parent process id is given, until that process is gone.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string root = Directory.GetCurrentDirectory();
            string logFolder = Path.Combine(root, "Log");
            IPAddress address = IPAddress.Loopback;
            int parentId = 0;

            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--root":
                        root = args[i + 1];
                        break;
                    case "--log":
                        logFolder = args[i + 1];
                        break;
                    case "--address":
                        address = IPAddress.Parse(args[i + 1]);
                        break;
                    case "--parent":
                        parentId = int.Parse(args[i + 1]);
                        break;
                    default:
                        Console.Error.WriteLine("Unknown argument " + args[i]);
                        return 2;
                }
            }

            ServerLog log = new ServerLog(logFolder);
            FileServer server = new FileServer(root, address, log);
            try
            {
                server.Start();
            }
            catch (SocketException ex)
            {
                Console.Error.WriteLine("TFTP server: cannot listen on " + address + ":" + FileServer.Port + " - " + ex.Message);
                return 1;
            }

            log.Write("TFTP server listening on " + address + ":" + FileServer.Port + ", serving " + Path.GetFullPath(root));
            Console.WriteLine("TFTP server listening on " + address + ":" + FileServer.Port + ", serving " + Path.GetFullPath(root));
            Console.Out.Flush();

            while (parentId == 0 || IsRunning(parentId))
            {
                Thread.Sleep(1000);
            }
            return 0;
        }

        private static bool IsRunning(int processId)
        {
            try
            {
                using (Process process = Process.GetProcessById(processId))
                {
                    return !process.HasExited;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
