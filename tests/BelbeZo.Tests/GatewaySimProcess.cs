using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The gateway stand-in (stubs/GatewaySim) run under mono with the arguments given, as start.sh
    /// runs it; every line it prints is kept.
    /// </summary>
    public sealed class GatewaySimProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> printed = new List<string>();

        public GatewaySimProcess(string arguments)
        {
            string exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/GatewaySim/bin/Debug/net48/GatewaySim.exe"));
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (printed) printed.Add(e.Data); };
            process.BeginOutputReadLine();
            bool running = Printed("GatewaySim running");
            if (!running)
            {
                // Not handed to the test's using, so stopped here: its addresses stay free.
                Dispose();
            }
            Assert.True(running, "the gateway stand-in did not start");
        }

        /// <summary>Waits up to the seconds given for a printed line that contains the text.</summary>
        public bool Printed(string text, int seconds = 10)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                lock (printed)
                {
                    if (printed.Exists(l => l.Contains(text)))
                    {
                        return true;
                    }
                }
                Thread.Sleep(100);
            }
            return false;
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit(5000);
        }
    }
}
