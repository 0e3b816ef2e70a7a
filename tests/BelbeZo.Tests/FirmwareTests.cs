using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceProcess;
using System.Threading;
using BelbeZo.Dispatcher;
using BelbeZo.Models;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The batch firmware run's steps against the stand-ins: the TFTP service (stubs/ServiceProcess
    /// starting stubs/TftpServer on 127.0.0.1:69) and a gateway played by GatewaySim on 127.0.0.131.
    /// </summary>
    [Collection("Program")]
    public class FirmwareTests
    {
        private const string GatewayIp = "127.0.0.131";
        private const string FileName = "fw-2.1.0.bin";

        private readonly ProgramFixture fixture;

        public FirmwareTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        private static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        private static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static bool Printed(List<string> printed, string text)
        {
            lock (printed)
            {
                return printed.Exists(l => l.Contains(text));
            }
        }

        [Fact]
        public void BatchRunServesTheFileReadsTheLogAndInstallsTheNewVersion()
        {
            string sim = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../stubs/GatewaySim/bin/Debug/net48/GatewaySim.exe"));
            Process gw = Process.Start(new ProcessStartInfo("mono", "\"" + sim + "\" " + GatewayIp)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            List<string> printed = new List<string>();
            gw.OutputDataReceived += (s, e) => { if (e.Data != null) lock (printed) printed.Add(e.Data); };
            gw.BeginOutputReadLine();
            batchFirmwareUpdatePopup popup = null;
            try
            {
                try { SingletonBase<UdpDispatch>.Instance.Init(); } catch (ThreadStateException) { }
                Home home = (Home)FormatterServices.GetUninitializedObject(typeof(Home));
                GC.SuppressFinalize(home);
                gateway g = new gateway(GatewayIp, new MessageProcessor(home, null));
                g.setStatusOfEndpoint(GatewayStatus.Online);
                List<gateway> updateGateways = new List<gateway>() { g };

                panelGateway item = null;
                fixture.Ui(() =>
                {
                    popup = new batchFirmwareUpdatePopup(fixture.Home);
                    item = new panelGateway(g);
                    Set(popup, "TptpService", new ServiceController("TFTPServer"));
                    Set(popup, "loadededGatewayIp", new List<string>());
                    Set(popup, "blocksServerdGatewayIp", new List<string>());
                });
                // What OpenFileBrowserButton_Click does with the picked file.
                File.WriteAllBytes("C:/ProgramData/Sydera/" + FileName, new byte[1300]);

                // The run's order (gatewayFirmwareUpgrade_Click): clear the log, start the service,
                // take the start time, send the load commands.
                fixture.Ui(() => Call(popup, "Tftp_ClearLogFile"));
                Assert.Equal(1, fixture.Ui(() => (int)Call(popup, "Tftp_StartService")));
                Set(popup, "StartDateTime", DateTime.Now);
                Thread.Sleep(1000);
                Utilities.upgradeGatewayListNew(updateGateways, 1, "127.0.0.1", FileName, 1);

                // processTFTPLog's reading of the server's log, until the served line shows.
                int rtn = 0;
                string status = "";
                for (int i = 0; i < 40 && rtn != 1; i++)
                {
                    Thread.Sleep(250);
                    object[] args = { item, status, item.pgrUpdateProgress, item.lblGateWayFirmwareFilename };
                    rtn = fixture.Ui(() => (int)Call(popup, "Tftp_ParseLogFile", args));
                    status = (string)args[1];
                }
                Assert.Equal(1, rtn);
                Assert.Equal("Firmware File Transferred", status);

                Utilities.installFirmwareNew(updateGateways, 1);
                for (int i = 0; i < 80 && !Printed(printed, "back up, firmware 2.1.0"); i++)
                {
                    Thread.Sleep(250);
                }
                Assert.True(Printed(printed, "udp: /tftp/127.0.0.1"));
                Assert.True(Printed(printed, "udp: /fw/file/set/" + FileName));
                Assert.True(Printed(printed, "udp: /fw/file/install/1"));
                Assert.True(Printed(printed, "back up, firmware 2.1.0"));
            }
            finally
            {
                if (popup != null)
                {
                    fixture.Ui(() => Call(popup, "picClose_Click", null, EventArgs.Empty));
                }
                gw.Kill();
                gw.WaitForExit();
            }
        }
    }
}
