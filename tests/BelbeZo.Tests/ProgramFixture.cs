using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelbeZo.Tests
{
    /// <summary>
    /// The program as Program.Main starts it: one Home on its own UI thread running Application.Run,
    /// with the settings pointing at this machine. Home starts the dispatchers, GatewayManager and
    /// MessageProcessor once per process, so every test that needs them shares this one.
    /// </summary>
    public sealed class ProgramFixture
    {
        public Home Home { get; private set; }

        public ProgramFixture()
        {
            WindowFonts.Install();
            Properties.Settings.Default.ControlServerMulticastIPAddress = "127.0.0.1";
            Properties.Settings.Default.SettingsDefaultIPAddress = "127.0.0.2-4";
            Properties.Settings.Default.MulticastTargetAddress = "127.0.0.1";
            Properties.Settings.Default.BroadcastTargetAddress = "127.0.0.1";
            ManualResetEvent shown = new ManualResetEvent(false);
            Thread ui = new Thread(() =>
            {
                Home = new Home();
                Home.Shown += (s, e) => shown.Set();
                Application.Run(Home);
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.WaitOne(30000), "Home was not shown");
        }

        /// <summary>Runs an action on Home's UI thread.</summary>
        public T Ui<T>(Func<T> action)
        {
            return (T)Home.Invoke(action);
        }

        public void Ui(Action action)
        {
            Home.Invoke(action);
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
