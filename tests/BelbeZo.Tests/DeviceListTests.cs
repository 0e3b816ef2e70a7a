using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The device list's jobs after a search against the gateway stand-in (Lobby on 127.0.0.2 with
    /// motors 1A, 2B and 3C; Hallway on 127.0.0.3 with four): a motor's row, expanding a gateway
    /// row, the gear popup and the advanced search.
    /// </summary>
    [Collection("Program")]
    public class DeviceListTests
    {
        private readonly ProgramFixture program;

        /// <summary>
        /// xUnit hands in the collection's single ProgramFixture, so every test works on the same
        /// running Home window.
        /// </summary>
        public DeviceListTests(ProgramFixture program)
        {
            this.program = program;
        }

        /// <summary>Opens the row's gear popup and clicks its button of that name.</summary>
        private void Gear(string ip, string name)
        {
            program.Ui(() =>
            {
                // Both clicks share one Ui call so that the popup the first click opens is already
                // shown when the second click searches for its button.
                program.Row(ip).btnGWSettings.PerformClick();
                // The Visible check makes Find skip any hidden button of the same name.
                ProgramFixture.Find<Button>(program.Home, b => b.Name == name && b.Visible).PerformClick();
            });
        }

        [Fact]
        public void MotorRowUpAndGoToPositionReachThatMotor()
        {
            using (GatewaySimProcess sim = new GatewaySimProcess("1"))
            {
                program.Search("127.0.0.2-3");
                Assert.True(program.WaitFor(() => program.MotorRows("127.0.0.2").Count == 3));
                // Single throws unless exactly one row has node address 1A.
                PnlMotor east = program.Ui(() => program.MotorRows("127.0.0.2").Single(m => m.motor.NodeAddress == "1A"));

                program.Ui(() => east.btnMotorCtrlUp.PerformClick());
                Assert.True(sim.Printed("[127.0.0.2] coap: PUT actuators/1A sdn.move.up -> 100%"));

                // Go To Position opens the position window modally.
                program.Home.BeginInvoke(new Action(() => east.btnMotorCtrlPercentage.PerformClick()));
                // WaitFor's lambda assigns window, so the found form can be used after the wait.
                MotorPosition window = null;
                // The click was posted with BeginInvoke, so the modal loop runs on the UI thread
                // while this thread waits up to ten seconds for the form to appear.
                Assert.True(program.WaitFor(() => (window = Application.OpenForms.OfType<MotorPosition>().FirstOrDefault()) != null, 10));
                program.Ui(() =>
                {
                    // The condition matches any BorderedTextBox, so the first one found takes the
                    // position.
                    ProgramFixture.Find<BorderedTextBox>(window, t => true).Text = "40";
                    ProgramFixture.Find<Button>(window, b => b.Text == "Start").PerformClick();
                    // Closing the window ends its modal loop, which lets the posted click return.
                    window.Close();
                });
                Assert.True(sim.Printed("[127.0.0.2] coap: PUT actuators/1A sdn.move.to -> 40%"));
            }
        }

        [Fact]
        public void ExpandButtonHidesAndShowsTheMotorRows()
        {
            using (new GatewaySimProcess("1"))
            {
                program.Search("127.0.0.2-3");
                Assert.True(program.WaitFor(() => program.MotorRows("127.0.0.2").Count == 3));
                pnlGateway row = program.Ui(() => program.Row("127.0.0.2"));

                // The first click collapses the row: its motor rows are taken out and only the
                // header's height remains.
                program.Ui(() => row.btnExpand.PerformClick());
                Assert.Empty(program.Ui(() => program.MotorRows("127.0.0.2")));
                Assert.Equal(program.Home.GATEWAY_HEADER_HEIGHT, program.Ui(() => row.Height));

                // The second click expands the row again, and the same three motors come back.
                program.Ui(() => row.btnExpand.PerformClick());
                // Sorting makes the check pass whatever order the rows were added in.
                Assert.Equal(new[] { "1A", "2B", "3C" }, program.Ui(() => program.MotorRows("127.0.0.2").Select(m => m.motor.NodeAddress).OrderBy(n => n).ToArray()));
            }
        }

        [Fact]
        public void GearPopupWinksEachMotorRemovesARowAndRestarts()
        {
            using (GatewaySimProcess sim = new GatewaySimProcess("2"))
            {
                program.Search("127.0.0.2-3");
                // The Hallway row must exist as well, because the test later removes it.
                Assert.True(program.WaitFor(() => program.MotorRows("127.0.0.2").Count == 3 && program.Row("127.0.0.3") != null));

                Gear("127.0.0.2", "btnWink");
                // The three wink lines are 1A, 2B and 3C in decimal: 26, 43 and 60.
                Assert.True(sim.Printed("[127.0.0.2] udp: motor/wink/26"));
                Assert.True(sim.Printed("[127.0.0.2] udp: motor/wink/43"));
                Assert.True(sim.Printed("[127.0.0.2] udp: motor/wink/60"));

                Gear("127.0.0.3", "btnRemove");
                // The row is gone as soon as the Remove click returns, with no wait.
                Assert.Null(program.Ui(() => program.Row("127.0.0.3")));
                // The device count is updated later, so the test waits up to ten seconds for it to
                // drop from two to one.
                Assert.True(program.WaitFor(() => program.Home.lblDeviceCount.Text == "1", 10));

                Gear("127.0.0.2", "btnReset");
                Assert.True(sim.Printed("[127.0.0.2] udp: /fw/reset"));
            }
        }

        [Fact]
        public void AdvancedSearchListsTheGatewayAtThatAddressAlone()
        {
            using (new GatewaySimProcess("2"))
            {
                program.Ui(() => program.Home.DoAdvancedSearch("127.0.0.3"));
                // The Hallway gateway reports four motors, compared with three for the Lobby.
                Assert.True(program.WaitFor(() => program.MotorRows("127.0.0.3").Count == 4));
                Assert.Equal(new[] { "127.0.0.3" }, program.Ui(() => program.Home.GwManager.getGatewayList().Select(g => g.IPv4Address).ToArray()));
                Assert.True(program.WaitFor(() => program.Home.lblDeviceCount.Text == "1", 10));
            }
        }
    }
}
