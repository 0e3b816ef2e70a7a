using BelbeZo.Devices;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// A pick in Home's shared list reaches Home's own TextChanged handler for a motor's priority
    /// dropdown. That handler ignores text changes unless the list marked the dropdown first.
    /// </summary>
    [Collection("Program")]
    public class DropdownTests
    {
        /// <summary>
        /// Loopback address of this test's gateway; the test plays its command port 9760.
        /// </summary>
        private const string GatewayIp = "127.0.9.1";

        private readonly ProgramFixture program;

        public DropdownTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void PickInPriorityListSendsMotorToGroup()
        {
            using (UdpClient gatewayPort = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 9760)))
            {
                gatewayPort.Client.ReceiveTimeout = 5000;
                Home home = program.Home;
                CustomDropdown priority = program.Ui(() =>
                {
                    // One gateway row with one motor, node 1A (26), built and expanded by Home's code.
                    gateway gw = new gateway(GatewayIp, program.Processor);
                    gw.CoapMotors.Add(new CoapMotor("Motor 1", "motor", "uuid-1", GatewayIp, gw, "/prirotec/actuators/1A"));
                    pnlGateway row = new pnlGateway(gw, home);
                    home.pnlDeviceList.Controls.Add(row);
                    home.ExpandGateway(row);
                    return row.pnlGatewayBody.Controls.OfType<PnlMotor>().First().btnMotorPriority;
                });

                program.Ui(() =>
                {
                    priority.Controls.OfType<CustomDropdownArrow>().First().PerformClick();
                    pnDropDownlList list = home.Controls.OfType<pnDropDownlList>().First(l => !(l is pnSortDropDownlList));
                    list.Controls.OfType<Button>().First(item => item.Text == "2").PerformClick();
                });

                // Home's handler clears the mark when it acts, and its command goes to the gateway.
                Assert.False(priority.isManualSet);
                IPEndPoint from = null;
                string command = Encoding.ASCII.GetString(gatewayPort.Receive(ref from));
                Assert.Equal("motorgroup/add/26/0/2", command.Trim());
            }
        }
    }
}
