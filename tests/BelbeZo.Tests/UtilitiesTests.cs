/*
 * Drives Utilities.updateGatewayListView, Home.SortGateways, ProjectParser and
 * LogManagerHelper.SetLoggingLevel directly, without opening a window. NewListHome builds a Home
 * that has only the fields the list and sort code are given here. NewGateway makes gateways on the
 * shared fixture's Processor, and Rows reads back the pnlGateway controls in the list panel. Tests
 * that change process-wide state, such as Console.Out or the log4net root appenders, restore it in
 * a finally block so later tests in the "Program" collection see it unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using BelbeZo.Devices;
using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json.Linq;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// Utilities' device list, the project parser and the logging level.
    /// </summary>
    [Collection("Program")]
    public class UtilitiesTests
    {
        /// <summary>
        /// Shared through the "Program" collection, so every test here uses the same processor
        /// instance.
        /// </summary>
        private readonly ProgramFixture fixture;

        public UtilitiesTests(ProgramFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The parts of Home that pnlGateway and SortGateways read, on an unconstructed Home (no
        /// window, timers or sockets). Finalizers are suppressed because the objects were never
        /// constructed.
        /// </summary>
        private static Home NewListHome()
        {
            // GetUninitializedObject runs no constructor, so every field not assigned below stays
            // null or zero.
            Home home = (Home)FormatterServices.GetUninitializedObject(typeof(Home));
            GC.SuppressFinalize(home);
            home.GATEWAY_HEADER_HEIGHT = 83;
            home.pnlDeviceList = new Panel() { Width = 1200 };
            home.toolTip1 = new ToolTip();
            home.imgProgress = new PictureBox();
            home.pfcBold = new PrivateFontCollection();
            // First(File.Exists) takes the earliest path that exists, which lets the same code
            // find Karla on a build output or a system font folder; if none exists it throws
            // InvalidOperationException.
            home.pfcBold.AddFontFile(new[]
            {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Karla_Bold.ttf"),
                "/usr/share/fonts/truetype/karla/Karla-Bold.otf",
                "/usr/share/fonts/truetype/karla/Karla[wght].ttf"
            }.First(File.Exists));
            // Only the label is set on the dropdown, and its text is what selects the sort order.
            // "Sort By" is the default, and the IP test replaces it.
            CustomDropdown sort = (CustomDropdown)FormatterServices.GetUninitializedObject(typeof(CustomDropdown));
            GC.SuppressFinalize(sort);
            sort.lblText = new Label() { Text = "Sort By" };
            home.btnGatewaySort = sort;
            return home;
        }

        private gateway NewGateway(string ip, GatewayStatus status)
        {
            // Each gateway gets its status set right after construction, so tests choose online or
            // offline without a network search.
            gateway g = new gateway(ip, fixture.Processor);
            g.setStatusOfEndpoint(status);
            return g;
        }

        /// <summary>
        /// OfType skips any control in the panel that is not a gateway row.
        /// </summary>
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

            // Row order after a refresh is not part of this check, so both sides are sorted before
            // comparing.
            Assert.Equal(new[] { "127.0.0.43", "127.0.0.44" }, first.Select(r => r.gateWay.IPv4Address).OrderBy(ip => ip));
            // Controls compare by reference, so this passes only if the second refresh kept the
            // same row objects and added none.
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

            // The row for the gateway dropped from the list must be gone, while the offline one
            // stays.
            pnlGateway row = Assert.Single(Rows(home));
            Assert.Same(wentOffline, row.gateWay);
            // An offline gateway keeps its row, and the row's expand button is tagged "offline".
            Assert.Equal("offline", row.btnExpand.Tag);
        }

        [Fact]
        public void IpAddressOrderFollowsTheAddressesNumbers()
        {
            Home home = NewListHome();
            List<gateway> gateways = new[] { "127.0.1.12", "127.0.11.2", "127.0.0.100" }.Select(ip => NewGateway(ip, GatewayStatus.Online)).ToList();
            Utilities.updateGatewayListView(home.pnlDeviceList, gateways, home);
            home.btnGatewaySort.lblText.Text = "IP Address";

            home.SortGateways();
            // As numbers, the addresses are 2130709250, 2130706700 and 2130706532, so the expected
            // row order is falling by numeric value.
            Assert.Equal(new[] { "127.0.11.2", "127.0.1.12", "127.0.0.100" }, Rows(home).Select(r => r.gateWay.IPv4Address));
            // 127.0.1.12 as a number, second in the rising order.
            Assert.Equal(1, Rows(home)[0].GetGatewayPostion(home, home.pnlDeviceList, 2130706700));
        }

        [Fact]
        public void ProjectWith250SpacesAndAddressesWithoutPortIsRead()
        {
            JObject spaces = new JObject();
            // Keys run from user_space_1 to user_space_250, so index 249 must be the last space.
            for (int i = 1; i <= 250; i++)
            {
                spaces["user_space_" + i] = new JObject { ["name"] = "space " + i };
            }
            JObject floor = new JObject
            {
                ["name"] = "floor 1",
                ["fixtures"] = new JObject { ["fixture-1-1_1"] = new JObject { ["name"] = "light", ["address"] = "127.0.0.5" } },
                ["sensors"] = new JObject { ["sensor-1-1_1"] = new JObject { ["name"] = "pir" } }
            };
            string project = new JObject { ["Prirotec"] = new JObject
            {
                ["controllers"] = new JObject { ["controller_1"] = new JObject { ["spaces"] = spaces } },
                ["buildings"] = new JObject { ["building_1"] = new JObject { ["floors"] = new JObject { ["floor_1"] = floor } } }
            } }.ToString();

            // The original writer is kept so the finally block can put it back even when the
            // assertion fails.
            TextWriter console = Console.Out;
            Console.SetOut(TextWriter.Null);    // the parser prints every space it counts
            try
            {
                Assert.Equal("space 250", ProjectParser.getProjectSpaces(project)[249].name);
            }
            finally
            {
                Console.SetOut(console);
            }
            BelbeZoFixture light = ProjectParser.getProjectFixtureDetails(project, "fixture-1-1_1");
            Assert.Equal("127.0.0.5", light.address);
            // The fixture address has no port part, so the parsed port is null.
            Assert.Null(light.port);
            // The sensor entry has no address key, and its parsed address is null.
            Assert.Null(ProjectParser.getProjectSensorDetails(project, "sensor-1-1_1").address);
        }

        [Fact]
        public void LoggingLevelIsSetOnAConsoleAppenderWithoutThreshold()
        {
            // Casting to the log4net Logger reaches the Hierarchy whose root holds the appenders.
            Hierarchy hierarchy = ((Logger)Log.Instance.Logger.Logger).Hierarchy;
            // A new ConsoleAppender has no threshold set; SetLoggingLevel("error") must set it to
            // Level.Error.
            ConsoleAppender console = new ConsoleAppender { Name = "console", Layout = new SimpleLayout() };
            hierarchy.Root.AddAppender(console);
            try
            {
                LogManagerHelper.SetLoggingLevel("error");
                Assert.Equal(Level.Error, console.Threshold);
            }
            finally
            {
                // Removing the appender afterwards keeps the added console output out of later
                // tests.
                hierarchy.Root.RemoveAppender(console);
            }
        }
    }
}
