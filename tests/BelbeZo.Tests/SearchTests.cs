using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.Devices;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Search on the Devices screen against the gateway stand-in playing three gateways on
    /// 127.0.0.2-4 (Lobby 3 motors, Hallway 4, Office 2); 127.0.0.5 in the range has no gateway.
    /// </summary>
    [Collection("Program")]
    public class SearchTests
    {
        private readonly ProgramFixture fixture;

        public SearchTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>Gateway IPs in the order the rows show, top to bottom (docked rows: last child on top).</summary>
        private string[] RowOrder()
        {
            return fixture.Ui(() => fixture.Home.pnlDeviceList.Controls.OfType<pnlGateway>()
                .Reverse().Select(p => p.gateWay.IPv4Address).ToArray());
        }

        [Fact]
        public void SearchShowsTheGatewaysOnlineWithTheirMotorsAndSortReordersThem()
        {
            using (new GatewaySimProcess("3"))
            {
                fixture.Search("127.0.0.2-5");

                string[] want = { "127.0.0.2 Lobby 3", "127.0.0.3 Hallway 4", "127.0.0.4 Office 2" };
                string[] seen = null;
                int rows = 0;
                for (int i = 0; i < 80 && !(seen != null && want.SequenceEqual(seen) && rows == 3); i++)
                {
                    Thread.Sleep(500);
                    seen = fixture.Ui(() => fixture.Home.GwManager.getGatewayList()
                        .Where(g => g.getStatusOfEndpoint() == GatewayStatus.Online)
                        .Select(g => g.IPv4Address + " " + g.GatewayLabel + " " + g.CoapMotors.Count)
                        .OrderBy(s => s).ToArray());
                    rows = RowOrder().Length;
                }
                Assert.Equal(want, seen);
                Assert.Equal(3, rows);
                // GatewayManager's 2 s poll sets the count after the rows may already show.
                Assert.True(fixture.WaitFor(() => fixture.Home.lblDeviceCount.Text == "3", 20));
                gateway lobby = fixture.Ui(() => fixture.Home.GwManager.getGatewayList().First(g => g.IPv4Address == "127.0.0.2"));
                Assert.Equal("1.4.2", lobby.Version);
                Assert.Equal("East Window 1A 0, West Window 2B 50, Skylight 3C 100",
                    string.Join(", ", lobby.CoapMotors.OrderBy(m => m.NodeAddress).Select(m => m.name + " " + m.NodeAddress + " " + m.intensity)));

                fixture.Ui(() => fixture.Home.btnGatewaySort.Text = "Gateway Name");
                Assert.Equal(new[] { "127.0.0.3", "127.0.0.2", "127.0.0.4" }, RowOrder());
                fixture.Ui(() => fixture.Home.btnGatewaySort.Text = "IP Address");
                Assert.Equal(new[] { "127.0.0.2", "127.0.0.3", "127.0.0.4" }, RowOrder());
            }
        }
    }
}
