/*
 * Exercises Home's Settings Save, the server announcement, the /sensor/al poll and the gateway
 * report file against the shared running program. Fake peers bind on their own loopback addresses
 * so that no two sockets clash. SaveWith registers a temporary gateway, fills Home's private
 * fields found by reflection, runs Save and collects what reaches that gateway's port 9760.
 * Settings and gateways a test changes are restored in finally blocks because
 * Properties.Settings.Default and the manager are shared by every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.Devices;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The Settings screen's Save, the server announcement, the sensor polling and the report file,
    /// through the running Home. Peers sit on 127.0.0.141-145.
    /// </summary>
    [Collection("Program")]
    public class SettingsTests
    {
        private readonly ProgramFixture fixture;

        public SettingsTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        private T Field<T>(string name)
        {
            // Reflection reaches Home's private controls by name; a misspelled name makes GetField
            // return null and this line throw.
            return (T)typeof(Home).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(fixture.Home);
        }

        private gateway NewGateway(string ip)
        {
            // Gateways take the program's processor so replies on 9761 reach them.
            return new gateway(ip, fixture.Processor);
        }

        /// <summary>Datagrams received within the time given, as text.</summary>
        private static List<string> Receive(UdpClient peer, int milliseconds, Func<string, bool> until)
        {
            List<string> got = new List<string>();
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // Each pass shrinks the receive timeout to the time left. For example, with 8000 ms
            // allowed and 3000 ms gone, the timeout becomes 5000. Math.Max keeps it at least 1
            // because a ReceiveTimeout of 0 means wait forever.
            while (DateTime.Now < end)
            {
                peer.Client.ReceiveTimeout = Math.Max(1, (int)(end - DateTime.Now).TotalMilliseconds);
                IPEndPoint from = null;
                try
                {
                    got.Add(Encoding.ASCII.GetString(peer.Receive(ref from)));
                }
                catch (SocketException)
                {
                    // A timeout ends the wait and returns what was collected, so an empty list
                    // means nothing arrived in time.
                    break;
                }
                if (until(got.Last()))
                {
                    break;
                }
            }
            return got;
        }

        private List<string> SaveWith(string ip, string lldp)
        {
            gateway g = NewGateway(ip);
            // Registered so that Save has a gateway to send to; it is removed in finally.
            fixture.Home.GwManager.addGateway(g);
            try
            {
                // Bound before Save runs so that no command is lost.
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(ip), 9760)))
                {
                    fixture.Ui(() =>
                    {
                        Field<BorderedTextBox>("txtSettings_IP").Text = "127.0.0.2-4";
                        Field<BorderedTextBox>("txtSettings_LLDP").Text = lldp;
                        Field<BorderedTextBox>("txtSettings_MulticastIP").Text = "127.0.0.1";
                        // Turned off here so that SaveKeepsSettings can check that false was
                        // stored.
                        Field<JCS.ToggleSwitch>("btnEnableDisable_60").Checked = false;
                        fixture.Home.btnSaveSettings_Click(null, EventArgs.Empty);
                    });
                    // Stops at the LLDP command or after 8 s.
                    return Receive(peer, 8000, m => m.StartsWith("/lldp/set/"));
                }
            }
            finally
            {
                fixture.Home.GwManager.removeGateway(g);
            }
        }

        [Fact]
        public void SaveKeepsSettingsForTheNextStartAndSendsTheCappedLldp()
        {
            List<string> sent = SaveWith("127.0.0.141", "60");

            Assert.Contains("/fw/log/level/verbose", sent);
            // The entered 60 goes out as 30, while the saved setting keeps 60.
            Assert.Equal("/lldp/set/30", sent.Last());
            // A new Settings reads user.config as the next start does.
            Properties.Settings next = new Properties.Settings();
            Assert.Equal(60, next.LLDP);
            Assert.False(next.Enable60WattSupport);
            Assert.Equal("127.0.0.2-4", next.SettingsDefaultIPAddress);
            // A setting this Save did not touch must read back the same from the file.
            Assert.Equal(Properties.Settings.Default.normalPanelColor, next.normalPanelColor);
        }

        [Fact]
        public void NonNumericLldpStopsTheSaveBeforeAnyCommand()
        {
            int before = Properties.Settings.Default.LLDP;

            // "25.5" is not a whole number: nothing reaches the port in 8 s, and the stored value
            // stays as it was.
            Assert.Empty(SaveWith("127.0.0.142", "25.5"));
            Assert.Equal(before, Properties.Settings.Default.LLDP);
        }

        [Fact]
        public void AnnouncementReachesTheConfiguredTarget()
        {
            // Restored in finally so that later announcements go back to 127.0.0.1.
            Properties.Settings.Default.MulticastTargetAddress = "127.0.0.143";
            Utilities.MulticastControlServerSelfDiscoveryEnabled = true;
            try
            {
                using (UdpClient listener = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.143"), 55234)))
                {
                    MulticastManager.Instance.Start();
                    // The filter stops after the first datagram; the assertion then needs it to be
                    // the only one, carrying the configured control-server address.
                    List<string> got = Receive(listener, 5000, m => true);

                    Assert.Equal(new[] { "/server/address/" + Properties.Settings.Default.ControlServerMulticastIPAddress }, got);
                }
            }
            finally
            {
                Properties.Settings.Default.MulticastTargetAddress = "127.0.0.1";
            }
        }

        [Fact]
        public void SensorPollReplyLandsInTheGatewaysValue()
        {
            gateway g = NewGateway("127.0.0.144");
            fixture.Home.GwManager.addGateway(g);
            // Enabling this makes the program poll the gateways in the manager with /sensor/al;
            // the flag is turned off again right after the first poll so that no more are sent.
            Properties.Settings.Default.EnableALSupport = true;
            try
            {
                using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.144"), 9760)))
                {
                    Assert.Contains("/sensor/al", Receive(peer, 8000, m => m == "/sensor/al"));
                    Properties.Settings.Default.EnableALSupport = false;

                    byte[] reply = Encoding.ASCII.GetBytes("sensor#al#321");
                    peer.Send(reply, reply.Length, new IPEndPoint(IPAddress.Loopback, 9761));
                    // Waits up to about 5 s for the value to reach the gateway.
                    for (int i = 0; i < 50 && g.getAL() != 321; i++)
                    {
                        Thread.Sleep(100);
                    }
                    Assert.Equal(321, g.getAL());
                }
            }
            finally
            {
                Properties.Settings.Default.EnableALSupport = false;
                fixture.Home.GwManager.removeGateway(g);
            }
        }

        [Fact]
        public void ReportHoldsOnlineGatewaysWithTheirMotors()
        {
            gateway online = NewGateway("127.0.0.145");
            online.GatewayLabel = "Lab";
            online.setStatusOfEndpoint(GatewayStatus.Online);
            online.CoapMotors.Add(new CoapMotor { name = "Blind", _class = "motor", NodeAddress = "1A" });
            // Never set online, so it must not appear in the report.
            gateway offline = NewGateway("127.0.0.146");
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BelbeZo", "GatewayDetails.csv");

            // The panel is thrown away; only the CSV file written during the update is checked.
            fixture.Ui(() => Utilities.updateGatewayListView(new Panel(), new List<gateway> { online, offline }, fixture.Home));
            string[] rows = new string[0];
            for (int i = 0; i < 50 && !rows.Any(r => r.StartsWith("127.0.0.145,")); i++)
            {
                Thread.Sleep(100);
                rows = File.Exists(path) ? File.ReadAllLines(path) : rows;
            }

            // Three lines: the first is not checked, then the online gateway and its one motor;
            // the motor's line starts with an empty IP column.
            Assert.Equal(3, rows.Length);
            Assert.StartsWith("127.0.0.145,Lab,", rows[1]);
            Assert.StartsWith(",Blind,motor,", rows[2]);
        }

        [Fact]
        public void RowSubmittedInTheIpChooserBecomesTheComputerIp()
        {
            BorderedTextBox shown = Field<BorderedTextBox>("txtSettings_MulticastIP");
            // Captures the UI thread so that the handler below can tell whether the box changed
            // from any other thread.
            Thread ui = fixture.Ui(() => { shown.Text = "127.0.0.1"; return Thread.CurrentThread; });
            bool offThread = false;
            EventHandler watch = (s, e) => offThread |= Thread.CurrentThread != ui;
            shown.textBox.TextChanged += watch;
            try
            {
                fixture.Ui(() => fixture.Home.showAvailableiPAddress(new Dictionary<string, string> { { "lan0", "127.0.0.150" }, { "lan1", "127.0.0.151" } }, true));
                popupNotification chooser = null;
                // The lambda assigns the chooser while checking for it, so it can be used once the
                // wait succeeds.
                Assert.True(fixture.WaitFor(() => (chooser = Application.OpenForms.OfType<popupNotification>().FirstOrDefault()) != null, 10));
                fixture.Ui(() =>
                {
                    // A click on the lan1 row, then Submit.
                    PanelDoubleBuffered row = ProgramFixture.Find<PanelDoubleBuffered>(chooser, p => "lan1".Equals(p.Tag));
                    // OnClick is protected on Control and a panel has no PerformClick, so
                    // reflection raises the row's click.
                    typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, new object[] { EventArgs.Empty });
                    chooser.btnYes.PerformClick();
                });

                // Both conditions are needed: the chooser must close and the chosen lan1 address
                // must show in the box.
                Assert.True(fixture.WaitFor(() => chooser.IsDisposed && Field<BorderedTextBox>("txtSettings_MulticastIP").Text == "127.0.0.151", 10));
                Assert.Equal("127.0.0.151", Properties.Settings.Default.ControlServerMulticastIPAddress);
                Assert.False(offThread, "the chosen address was written from a pool thread");
            }
            finally
            {
                // Unhooked and reset so that the shared box and setting do not affect later tests.
                shown.textBox.TextChanged -= watch;
                Properties.Settings.Default.ControlServerMulticastIPAddress = "127.0.0.1";
            }
        }
    }
}
