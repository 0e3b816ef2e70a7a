using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Firmware upgrades against the stand-ins: the TFTP service (stubs/ServiceProcess starting
    /// stubs/TftpServer on port 69) and gateways played by GatewaySim, for the batch run's steps on
    /// 127.0.0.131 and for the one-gateway window on a searched 127.0.0.2.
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

        /// <summary>
        /// Waits for a shown window of the type named, acts on it on the UI thread and waits until
        /// it has closed.
        /// </summary>
        private T Answer<T>(string typeName, int seconds, Func<Form, T> act)
        {
            Form window = null;
            Assert.True(fixture.WaitFor(() => (window = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == typeName && f.Visible)) != null, seconds), typeName + " did not open");
            T result = fixture.Ui(() => act(window));
            Assert.True(fixture.WaitFor(() => !window.Visible, 10));
            return result;
        }

        /// <summary>Answers Mono's message box (a MessageBoxForm) and returns its text.</summary>
        private string AnswerMessageBox(DialogResult answer, int seconds = 20)
        {
            return Answer("MessageBoxForm", seconds, box =>
            {
                string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                box.DialogResult = answer;
                return text;
            });
        }

        /// <summary>
        /// Picks the file in Mono's file dialog (a DialogForm): its name typed in, then Open, clicked
        /// once this call has returned, so that what Open starts does not run inside the test's call.
        /// </summary>
        private void PickFile(string path)
        {
            Answer("DialogForm", 20, dialog =>
            {
                ProgramFixture.Find<ComboBox>(dialog, c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.BeginInvoke(new Action(ProgramFixture.Find<Button>(dialog, b => b.Text == "Open").PerformClick));
                return path;
            });
        }

        private static void Set(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>A gateway in the shared manager's list, reported Online.</summary>
        private gateway Listed(string ip)
        {
            gateway g = new gateway(ip, fixture.Processor);
            g.setStatusOfEndpoint(GatewayStatus.Online);
            fixture.Ui(() => fixture.Home.GwManager.addGateway(g));
            return g;
        }

        [Fact]
        public void BatchSelectAllOverAPickedRowThenAFileOfAServedName()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "belbezo-firmware")).FullName;
            File.WriteAllBytes(Path.Combine(folder, "fw-2.3.0.bin"), new byte[1500]);
            // An older file of that name, served by an earlier run.
            File.WriteAllBytes(Directory.CreateDirectory("C:/ProgramData/Sydera").FullName + "/fw-2.3.0.bin", new byte[10]);
            gateway a = Listed("127.0.0.132"), b = Listed("127.0.0.133");
            batchFirmwareUpdatePopup popup = null;
            try
            {
                Button browse = fixture.Ui(() =>
                {
                    popup = new batchFirmwareUpdatePopup(fixture.Home);
                    popup.Show();
                    panelGateway rowA = ProgramFixture.Find<panelGateway>(popup, p => p.gateway == a);
                    // Row A picked, then Select All, then row A taken out again.
                    rowA.gatewaySelectBox.Checked = true;
                    ProgramFixture.Find<CustomCheckBox>(popup, c => !(c.Parent is panelGateway)).Checked = true;
                    rowA.gatewaySelectBox.Checked = false;
                    Assert.DoesNotContain(rowA, popup.selectedPanelGateways);
                    Assert.Contains(ProgramFixture.Find<panelGateway>(popup, p => p.gateway == b), popup.selectedPanelGateways);
                    ((OpenFileDialog)typeof(batchFirmwareUpdatePopup).GetField("openFileDialogProject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(popup)).InitialDirectory = folder;
                    return ProgramFixture.Find<Button>(popup, x => x.Name == "OpenFileBrowserButton");
                });
                fixture.Home.BeginInvoke(new Action(() => browse.PerformClick()));
                PickFile(Path.Combine(folder, "fw-2.3.0.bin"));
                Assert.Equal("Are you sure you want to continue with firmware loading?", AnswerMessageBox(DialogResult.No));
                Assert.Equal(1500, new FileInfo("C:/ProgramData/Sydera/fw-2.3.0.bin").Length);
            }
            finally
            {
                fixture.Ui(() =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" || f.GetType().Name == "DialogForm").ToList())
                    {
                        open.Close();
                    }
                    if (popup != null)
                    {
                        Call(popup, "picClose_Click", null, EventArgs.Empty);
                    }
                    fixture.Home.GwManager.removeGateway(a);
                    fixture.Home.GwManager.removeGateway(b);
                });
            }
        }

        [Fact]
        public void InstallNeverTakenAfterThreeRetriesEndsAsATimeout()
        {
            gateway g = Listed(GatewayIp);
            g.isTFTP_install_command_sent = true;
            batchFirmwareUpdatePopup popup = null;
            try
            {
                string status = fixture.Ui(() =>
                {
                    popup = new batchFirmwareUpdatePopup(fixture.Home);
                    // The run's last check: the file served, the install sent three times and the
                    // gateway back Online without reporting new firmware.
                    panelGateway item = new panelGateway(g) { isLoadCommandSent = true, isLoadedStatus = true, isFirmwareTransferedStatus = true, isInstallCommandCalled = true, StatusTimeout = 40, retryLoad = 3 };
                    popup.isFirmwareUpgradeClick = true;
                    popup.selectedPanelGateways.Add(item);
                    Set(popup, "tempselectedPanelGateways", new List<panelGateway> { item });
                    Set(popup, "servedGatewayIp", new List<string> { GatewayIp });
                    foreach (string list in new[] { "installedGatewayIp", "timoutGatewayIp", "notLoadedGatewayIp" })
                    {
                        Set(popup, list, new List<string>());
                    }
                    Call(popup, "tmr_GatewayStatus_Tick", null, EventArgs.Empty);
                    return item.lblGateWayUpdatedStatusValue.Text;
                });
                Assert.Equal("Install failed. Please try again.", status);
            }
            finally
            {
                fixture.Ui(() =>
                {
                    popup?.Dispose();
                    fixture.Home.GwManager.removeGateway(g);
                });
            }
        }

        [Fact]
        public void FirmwareStatesInQuickSuccessionReachTheWindowWithoutError()
        {
            // Two states handed on before the window's worker has completed its first run.
            StatusUpdateReceivedEventHandler raise = (StatusUpdateReceivedEventHandler)typeof(MessageProcessor)
                .GetField("OnStatusMessage", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(fixture.Processor);
            raise(fixture.Processor, new StatusEventArgs(GatewayIp, GatewayStatus.Loading));
            raise(fixture.Processor, new StatusEventArgs(GatewayIp, GatewayStatus.LoadingCompleted));
        }

        [Fact]
        public void BatchRunServesTheFileReadsTheLogAndInstallsTheNewVersion()
        {
            GatewaySimProcess sim = new GatewaySimProcess(GatewayIp);
            batchFirmwareUpdatePopup popup = null;
            try
            {
                gateway g = new gateway(GatewayIp, fixture.Processor);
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
                Assert.True(sim.Printed("back up, firmware 2.1.0", 20));
                Assert.True(sim.Printed("udp: /tftp/127.0.0.1"));
                Assert.True(sim.Printed("udp: /fw/file/set/" + FileName));
                Assert.True(sim.Printed("udp: /fw/file/install/1"));
            }
            finally
            {
                if (popup != null)
                {
                    fixture.Ui(() => Call(popup, "picClose_Click", null, EventArgs.Empty));
                }
                sim.Dispose();
            }
        }

        [Fact]
        public void UpgradeWindowRefusesAnotherFileTypeAndInstallsABinFile()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "belbezo-firmware")).FullName;
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "not firmware");
            File.WriteAllBytes(Path.Combine(folder, "fw-2.2.0.bin"), new byte[1500]);
            File.WriteAllBytes(Directory.CreateDirectory("C:/ProgramData/Sydera").FullName + "/fw-2.2.0.bin", new byte[10]);
            using (GatewaySimProcess sim = new GatewaySimProcess("1"))
            {
                fixture.Search("127.0.0.2-3");
                // The row shows its three motors (its first opening closes a gear popup), and the
                // window takes the version it shows as the one to replace.
                Assert.True(fixture.WaitFor(() => fixture.MotorRows("127.0.0.2").Count == 3 && fixture.Row("127.0.0.2").gateWay.Version != ""));
                // The gear popup's Upgrade Firmware opens the window modally.
                Button upgrade = fixture.Ui(() =>
                {
                    fixture.Row("127.0.0.2").btnGWSettings.PerformClick();
                    return ProgramFixture.Find<Button>(fixture.Home, b => b.Name == "btnUpgradeFirmware" && b.Visible);
                });
                fixture.Home.BeginInvoke(new Action(() => upgrade.PerformClick()));
                UpgradeFirmware window = null;
                Assert.True(fixture.WaitFor(() => (window = Application.OpenForms.OfType<UpgradeFirmware>().FirstOrDefault()) != null, 10));
                Button browse = fixture.Ui(() => ProgramFixture.Find<Button>(window, b => b.Name == "OpenFileBrowserButton"));
                // The dialog opens on this folder, not on the last one Mono remembers: Mono's dialog
                // deadlocks when Open is clicked while it still makes thumbnails of images there.
                ((OpenFileDialog)typeof(UpgradeFirmware).GetField("openFileDialogProject", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window)).InitialDirectory = folder;
                try
                {
                    fixture.Home.BeginInvoke(new Action(() => browse.PerformClick()));
                    PickFile(Path.Combine(folder, "notes.txt"));
                    Assert.Equal("Please select the correct firmware file.", AnswerMessageBox(DialogResult.OK));

                    fixture.Home.BeginInvoke(new Action(() => browse.PerformClick()));
                    PickFile(Path.Combine(folder, "fw-2.2.0.bin"));
                    Assert.Equal("Are you sure you want to continue with firmware loading?", AnswerMessageBox(DialogResult.Yes));
                    Assert.Equal(1500, new FileInfo("C:/ProgramData/Sydera/fw-2.2.0.bin").Length);
                    Assert.Equal("Gateway 127.0.0.2 was successfully updated.", AnswerMessageBox(DialogResult.OK, 90));
                    Assert.True(sim.Printed("[127.0.0.2]   load: fw-2.2.0.bin"));
                    Assert.True(sim.Printed("[127.0.0.2] back up, firmware 2.2.0"));
                }
                finally
                {
                    // A box or dialog left by a failed step closes first: the window waits under it.
                    fixture.Ui(() =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" || f.GetType().Name == "DialogForm").ToList())
                        {
                            open.Close();
                        }
                    });
                    fixture.Ui(() => Call(window, "picClose_Click", null, EventArgs.Empty));
                }
            }
        }
    }
}
