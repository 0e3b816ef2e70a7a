using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace BelbeZo.Tests
{
    /// <summary>
    /// The program's start: Home built and run as Program.Main does opens on the Devices screen.
    /// </summary>
    [Collection("Program")]
    public class StartTests
    {
        private readonly ProgramFixture program;

        public StartTests(ProgramFixture program)
        {
            this.program = program;
        }

        [Fact]
        public void MainWindowOpensOnTheDevicesScreen()
        {
            Assert.True(program.Ui(() => program.Home.Visible
                && program.Home.Controls.Find("pnlDevicesContent", true).Single().Visible
                && !program.Home.Controls.Find("pnlSettingsContent", true).Single().Visible
                && program.Home.Controls.OfType<pnSortDropDownlList>().Any()));
        }
    }
}
