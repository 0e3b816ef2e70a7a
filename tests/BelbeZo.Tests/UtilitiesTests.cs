using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BelbeZo.Dispatcher;
using BelbeZo.Models;
using BelbeZo.Utils;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Utilities' device list and firmware commands. The gateway of the firmware test is played
    /// on 127.0.0.41.
    /// </summary>
    [Collection("Program")]
    public class UtilitiesTests
    {
        private const string GatewayIp = "127.0.0.41";

        /// <summary>
        /// The parts of Home that pnlGateway and SortGateways read, on an unconstructed Home (no
        /// window, timers or sockets). Finalizers are suppressed because the objects were never
        /// constructed.
        /// </summary>
        private static Home NewListHome()
        {
            Home home = (Home)FormatterServices.GetUninitializedObject(typeof(Home));
            GC.SuppressFinalize(home);
            home.GATEWAY_HEADER_HEIGHT = 83;
            home.pnlDeviceList = new Panel() { Width = 1200 };
            home.toolTip1 = new ToolTip();
            home.imgProgress = new PictureBox();
            home.pfcBold = new PrivateFontCollection();
            home.pfcBold.AddFontFile(new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Karla_Bold.ttf"),
                "/usr/share/fonts/truetype/karla/Karla-Bold.otf",
                "/usr/share/fonts/truetype/karla/Karla[wght].ttf"
            }.First(File.Exists));
            CustomDropdown sort = (CustomDropdown)FormatterServices.GetUninitializedObject(typeof(CustomDropdown));
            GC.SuppressFinalize(sort);
            sort.lblText = new Label() { Text = "Sort By" };
            home.btnGatewaySort = sort;
            return home;
        }

        private static gateway NewGateway(string ip, GatewayStatus status)
        {
            Home home = (Home)FormatterServices.GetUninitializedObject(typeof(Home));
            GC.SuppressFinalize(home);
            gateway g = new gateway(ip, new MessageProcessor(home, null));
            g.setStatusOfEndpoint(status);
            return g;
        }

        private static List<pnlGateway> Rows(Home home)
        {
            return home.pnlDeviceList.Controls.OfType<pnlGateway>().ToList();
        }

        [Fact]
        public void ListGetsOneRowPerOnlineGatewayAndNoneOnSecondRefresh()
        {
            Home home = NewListHome();
            List<gateway> gateways = new List<gateway>()
            {
                NewGateway("127.0.0.43", GatewayStatus.Online),
                NewGateway("127.0.0.44", GatewayStatus.Online),
                // Never answered the search: no row.
                NewGateway("127.0.0.45", GatewayStatus.Offline)
            };

            Utilities.updateGatewayListView(home.pnlDeviceList, gateways, home);
            List<pnlGateway> first = Rows(home);
            Utilities.updateGatewayListView(home.pnlDeviceList, gateways, home);

            Assert.Equal(new[] { "127.0.0.43", "127.0.0.44" }, first.Select(r => r.gateWay.IPv4Address).OrderBy(ip => ip));
            Assert.Equal(first.OrderBy(r => r.Name), Rows(home).OrderBy(r => r.Name));
        }

        [Fact]
        public void RowOfGatewayNoLongerListedIsRemovedAndOfflineRowKept()
        {
            Home home = NewListHome();
            gateway removed = NewGateway("127.0.0.46", GatewayStatus.Online);
            gateway wentOffline = NewGateway("127.0.0.47", GatewayStatus.Online);
            List<gateway> gateways = new List<gateway>() { removed, wentOffline };
            Utilities.updateGatewayListView(home.pnlDeviceList, gateways, home);

            gateways.Remove(removed);
            wentOffline.setStatusOfEndpoint(GatewayStatus.Offline);
            Utilities.updateGatewayListView(home.pnlDeviceList, gateways, home);

            pnlGateway row = Assert.Single(Rows(home));
            Assert.Same(wentOffline, row.gateWay);
            Assert.Equal("offline", row.btnExpand.Tag);
        }

        [Fact]
        public void OnlineCountBeforeFirstSearchIsIgnored()
        {
            // GatewayManager's poll passes its form, which stays null until the first search.
            Utilities.updateOnlineGatewayCount(null);
        }

        [Fact]
        public void UpgradeAndInstallSendTheFourFirmwareCommandsToTheGateway()
        {
            try { SingletonBase<UdpDispatch>.Instance.Init(); } catch (ThreadStateException) { }
            gateway g = NewGateway(GatewayIp, GatewayStatus.Online);

            using (UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Parse(GatewayIp), 9760)))
            {
                peer.Client.ReceiveTimeout = 5000;
                List<gateway> updateGateways = new List<gateway>() { g };
                Utilities.upgradeGatewayList(updateGateways, 1, "127.0.0.1", "gw_fw.bin", 1);
                Utilities.installFirmware(updateGateways, 1);

                List<string> received = new List<string>();
                IPEndPoint from = null;
                for (int i = 0; i < 4; i++)
                {
                    received.Add(Encoding.ASCII.GetString(peer.Receive(ref from)));
                }
                Assert.Equal(new[] { "/tftp/127.0.0.1", "/fw/file/set/gw_fw.bin", "/fw/file/load/gw_fw.bin", "/fw/file/install/1" }, received);
            }
        }
    }
}
