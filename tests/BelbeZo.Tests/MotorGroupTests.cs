/*
 * Drives the gateway row's buttons, the groups popup, the name popups and the IP configuration
 * view on Home's UI thread, then checks the text commands they send. It does this by binding its
 * own UDP socket on the gateway's loopback address and port 9760. Each test that checks commands
 * opens that socket with GatewayPort before clicking, builds a fresh row with NewRow and reads
 * datagrams with ReceiveUntil, because other commands may arrive before the one being checked.
 * Gateway replies are not sent over the network; the test calls the popups' reply handlers
 * directly on the UI thread, as MessageProcessor would.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using BelbeZo.Devices;
using BelbeZo.Utils;
using Xunit;
using static BelbeZo.Tests.ProgramFixture;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Gateway row, group, rename and IP jobs through Home's rows and the popups, shown without a
    /// modal loop. The test plays the gateway's command port 9760 on its own loopback address.
    /// </summary>
    [Collection("Program")]
    public class MotorGroupTests
    {
        /// <summary>
        /// An address of its own, so this class's socket on port 9760 does not clash with the peers
        /// other test classes bind on other loopback addresses; binding the same address and port
        /// twice would throw.
        /// </summary>
        private const string GatewayIp = "127.0.0.121";

        /// <summary>
        /// Shared across the collection, so Home, its manager and every row added here outlive each
        /// test.
        /// </summary>
        private readonly ProgramFixture program;

        public MotorGroupTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>
        /// A gateway row with one motor, node 1A (26), in group 1 at priority 1, built by Home's code.
        /// </summary>
        private pnlGateway NewRow()
        {
            Home home = program.Home;
            // Built on Home's thread because the row creates controls and is added to Home's
            // device list, which only that thread may touch.
            return program.Ui(() =>
            {
                // Taking the program's processor means replies arriving on 9761 reach this
                // gateway's object rather than a second processor.
                gateway gw = new gateway(GatewayIp, program.Processor);
                CoapMotor motor = new CoapMotor("Motor 1", "motor", "uuid-1", GatewayIp, gw, "/prirotec/actuators/1A");
                // GroupSaveMovesTheMotorToItsNewPriority depends on this membership: moving the
                // motor to priority 3 is expected to send a remove for node 26 in group 1 before
                // the add.
                motor.Groups[1] = 1;
                gw.CoapMotors.Add(motor);
                pnlGateway row = new pnlGateway(gw, home);
                // The row is never removed, so rows from earlier tests stay in the shared device
                // list.
                home.pnlDeviceList.Controls.Add(row);
                return row;
            });
        }

        /// <summary>
        /// Reads commands until one starts with prefix, for 10 s at most (or the 5 s receive timeout
        /// throws).
        /// </summary>
        private static List<string> ReceiveUntil(UdpClient port, string prefix)
        {
            List<string> seen = new List<string>();
            // The deadline is checked only after each Receive returns, and each Receive can wait
            // up to 5 s, so a run can last about 15 s. If no command matches in time, the list
            // ends with a non-matching entry and the caller's assertion fails on it.
            DateTime end = DateTime.Now.AddSeconds(10);
            IPEndPoint from = null;
            do
            {
                // Each datagram is one whole command in ASCII, for example "motor/up/all".
                seen.Add(Encoding.ASCII.GetString(port.Receive(ref from)));
            }
            while (!seen.Last().StartsWith(prefix) && DateTime.Now < end);
            return seen;
        }

        private static UdpClient GatewayPort()
        {
            // Bound before any click, so a command sent during the click is queued rather than
            // lost.
            UdpClient port = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 9760));
            // Without a timeout, a command that never comes would block Receive forever; with one,
            // Receive throws SocketException after 5 s.
            port.Client.ReceiveTimeout = 5000;
            return port;
        }

        [Fact]
        public void GatewayRowButtonsMoveAllMotors()
        {
            // Disposing frees address and port 9760 for the next test that binds them.
            using (UdpClient port = GatewayPort())
            {
                pnlGateway row = NewRow();
                program.Ui(() => row.btnCtrlUp.PerformClick());
                // Last() is checked rather than the whole list because other commands may come
                // first.
                Assert.Equal("motor/up/all", ReceiveUntil(port, "motor/").Last());
                program.Ui(() => row.btnCtrlClose.PerformClick());
                Assert.Equal("motor/stop/all", ReceiveUntil(port, "motor/").Last());
            }
        }

        [Fact]
        public void GroupSaveMovesTheMotorToItsNewPriority()
        {
            using (UdpClient port = GatewayPort())
            {
                pnlGateway row = NewRow();
                // Show rather than ShowDialog, so the Ui call returns and the test thread can go
                // on driving the popup.
                frmGroupsPopup popup = program.Ui(() =>
                {
                    frmGroupsPopup p = new frmGroupsPopup(row, GatewayIp) { parentHome = program.Home, gwmanager = program.Home.GwManager };
                    p.Show();
                    return p;
                });
                // Closing in finally keeps a failed test from leaving the popup open on the shared
                // UI thread.
                try
                {
                    program.Ui(() =>
                    {
                        // Group 1's cell for the motor: pick priority 3 in the popup's list, then Save.
                        CustomDropdown cell = Find<CustomDropdown>(popup, d => d.motor != null && d.groupID == 1);
                        // The arrow opens the cell's priority list; the "3" button is then found
                        // only among the list's children, so other buttons labelled "3" are not
                        // picked.
                        cell.Controls.OfType<CustomDropdownArrow>().First().PerformClick();
                        Find<Button>(popup, b => b.Text == "3" && b.Parent is pnDropDownlList).PerformClick();
                        Find<Button>(popup, b => b.Text == "Save").PerformClick();
                    });
                    // If fewer than two commands arrive, seen[seen.Count - 2] throws and the test
                    // fails.
                    List<string> seen = ReceiveUntil(port, "motorgroup/add/");
                    Assert.Equal("motorgroup/remove/26/1", seen[seen.Count - 2]);
                    // Worked example: node 26, group 1, new priority 3.
                    Assert.Equal("motorgroup/add/26/1/3", seen.Last());
                }
                finally
                {
                    program.Ui(() => popup.Close());
                }
            }
        }

        [Fact]
        public void GroupRenameClosesWhenTheGatewayReportsTheNewName()
        {
            using (UdpClient port = GatewayPort())
            {
                pnlGateway row = NewRow();
                // The name popup looks the gateway up in the groups popup's manager.
                GatewayManager manager = program.Home.GwManager;
                // Done on the UI thread and undone in finally, so later tests do not find this
                // gateway in the shared manager.
                program.Ui(() => manager.addGateway(row.gateWay));
                frmGroupsPopup groups = program.Ui(() =>
                {
                    frmGroupsPopup p = new frmGroupsPopup(row, GatewayIp) { parentHome = program.Home, gwmanager = manager };
                    p.Show();
                    return p;
                });
                try
                {
                    // The opener shows the name popup modally; it runs inside that dialog's loop.
                    TextBox nameBox = program.Ui(() => Find<TextBox>(groups, t => t.Tag is int && (int)t.Tag == 2));
                    // Ui would wait for the modal loop to end and time out after a minute, so
                    // BeginInvoke posts the click and returns at once.
                    program.Home.BeginInvoke(new Action(() => groups.updateGroupNameItem_Click(nameBox, EventArgs.Empty)));
                    GroupNamePopup popup = null;
                    // Polls the open forms every 100 ms, about 5 s in all, for the modal popup to
                    // appear.
                    for (int i = 0; i < 50 && popup == null; i++)
                    {
                        System.Threading.Thread.Sleep(100);
                        popup = program.Ui(() => Application.OpenForms.OfType<GroupNamePopup>().FirstOrDefault());
                    }
                    Assert.NotNull(popup);
                    program.Ui(() =>
                    {
                        Find<BorderedTextBox>(popup, t => true).Text = "Skylights";
                        Find<Button>(popup, b => b.Text == "Save").PerformClick();
                    });
                    Assert.Equal("motorgroup/set/label/2/Skylights", ReceiveUntil(port, "motorgroup/set/").Last());

                    // A first reply with the old name: the name is sent again and read back again.
                    program.Ui(() => popup.updatedNameReceived(row.gateWay, "Group 2"));
                    // The same set command is sent again, followed by a get request to read the
                    // name back.
                    Assert.Equal("motorgroup/set/label/2/Skylights", ReceiveUntil(port, "motorgroup/set/").Last());
                    Assert.StartsWith("motorgroup/get/label/", ReceiveUntil(port, "motorgroup/get/").Last());

                    // The gateway's "Group ID 2 is named as Skylights" reply, as MessageProcessor passes it on.
                    program.Ui(() =>
                    {
                        // Group 2's name is written at index 1, as the gateway object holds it
                        // before the popup is told.
                        row.gateWay.arrGroupNameLabel[1] = "Skylights";
                        popup.updatedNameReceived(row.gateWay, "Skylights");
                    });
                    // A form shown with ShowDialog is hidden, not disposed, when it closes, so
                    // either state counts as closed.
                    Assert.True(program.Ui(() => popup.IsDisposed || !popup.Visible));
                }
                finally
                {
                    program.Ui(() =>
                    {
                        // ToList copies the forms first, because closing one removes it from
                        // OpenForms during the loop.
                        foreach (GroupNamePopup open in Application.OpenForms.OfType<GroupNamePopup>().ToList())
                        {
                            open.Close();
                        }
                        groups.Close();
                        manager.removeGateway(row.gateWay);
                    });
                }
            }
        }

        [Fact]
        public void GatewayRenameSendsTheLabelAndClosesOnReadBack()
        {
            using (UdpClient port = GatewayPort())
            {
                pnlGateway row = NewRow();
                MotorNamePopup popup = program.Ui(() =>
                {
                    MotorNamePopup p = new MotorNamePopup(row.gateWay, "Lobby") { homeClass = program.Home, pnlGateway = row };
                    p.Show();
                    Find<BorderedTextBox>(p, t => true).Text = "Front Lobby";
                    Find<Button>(p, b => b.Text == "Save").PerformClick();
                    return p;
                });
                Assert.Equal("gateway/set/label/Front Lobby", ReceiveUntil(port, "gateway/").Last());

                // The identity reply hands the label read back to the popup.
                program.Ui(() => popup.checkGatewayNameSaved("Front Lobby"));
                Assert.True(program.Ui(() => popup.IsDisposed || !popup.Visible));
            }
        }

        [Fact]
        public void NamePopupsOpenFromEachListAndRefuseBarredCharacters()
        {
            // No socket is bound here: a refused name is expected to stop at the popup with an
            // error label.
            pnlGateway row = NewRow();
            program.Ui(() =>
            {
                // The list-of-gateways constructor is only opened and cancelled, to check that it
                // builds and closes.
                MotorNamePopup fromGateways = new MotorNamePopup(new List<gateway> { row.gateWay }, "Lobby");
                fromGateways.Show();
                Find<Button>(fromGateways, b => b.Text == "Cancel").PerformClick();
                foreach (MotorNamePopup p in new[] { new MotorNamePopup(row.gateWay, "Lobby"), new MotorNamePopup(row.gateWay.CoapMotors, "Motor 1") })
                {
                    p.homeClass = program.Home;
                    p.Show();
                    // The angle brackets are the characters the popups must refuse; each popup
                    // stays open, showing the error label.
                    Find<BorderedTextBox>(p, t => true).Text = "Lobby <1> A";
                    Find<Button>(p, b => b.Text == "Save").PerformClick();
                    Assert.NotNull(Find<Label>(p, l => l.Text == "Please enter valid characters."));
                    p.Close();
                }
            });
        }

        [Fact]
        public void StaticAddressIsSentWithItsCommand()
        {
            using (UdpClient port = GatewayPort())
            {
                pnlGateway row = NewRow();
                program.Ui(() =>
                {
                    // The view gets the command prefix, and the typed address is appended to it
                    // when Set is clicked.
                    IPConfigView view = new IPConfigView(new List<gateway> { row.gateWay }, "ipconfig/set/static/", GatewayIp, false);
                    view.Show();
                    Find<BorderedTextBox>(view, t => true).Text = "127.0.0.122";
                    Find<Button>(view, b => b.Text == "Set").PerformClick();
                });
                Assert.Equal("ipconfig/set/static/127.0.0.122", ReceiveUntil(port, "ipconfig/").Last());
                // Read on the test thread after the command arrives: the gateway's IP type is
                // already marked as waiting by then.
                Assert.Equal("Waiting", row.gateWay.IP_Type);
            }
        }
    }
}
