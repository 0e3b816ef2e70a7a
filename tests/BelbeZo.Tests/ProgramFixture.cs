using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
            // Program.Main's handler of exceptions on the window's thread.
            Application.ThreadException += (ThreadExceptionEventHandler)Delegate.CreateDelegate(typeof(ThreadExceptionEventHandler),
                typeof(Home).Assembly.GetType("BelbeZo.Program").GetMethod("Application_ThreadException", BindingFlags.Static | BindingFlags.NonPublic));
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

        /// <summary>
        /// Home's MessageProcessor, the one receiving on UDP 9761: gateways a test builds take it, so
        /// no other processor runs beside the program's.
        /// </summary>
        public MessageProcessor Processor
        {
            get { return (MessageProcessor)typeof(Home).GetField("msgProcessor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Home); }
        }

        /// <summary>
        /// Runs an action on Home's UI thread; throws if the thread has not run it within a minute,
        /// so a blocked UI thread fails the test instead of hanging the run.
        /// </summary>
        public T Ui<T>(Func<T> action)
        {
            IAsyncResult call = Home.BeginInvoke(action);
            if (!call.AsyncWaitHandle.WaitOne(60000))
            {
                throw new TimeoutException("the UI thread did not run the call within a minute");
            }
            return (T)Home.EndInvoke(call);
        }

        public void Ui(Action action)
        {
            Ui<object>(() => { action(); return null; });
        }

        /// <summary>Checks the condition on the UI thread four times a second until it holds or the time runs out.</summary>
        public bool WaitFor(Func<bool> condition, int seconds = 40)
        {
            for (int i = 0; i < seconds * 4; i++)
            {
                if (Ui(condition))
                {
                    return true;
                }
                Thread.Sleep(250);
            }
            return false;
        }

        /// <summary>Searches the range as the Search button does with that range saved in Settings.</summary>
        public void Search(string range)
        {
            Properties.Settings.Default.SettingsDefaultIPAddress = range;
            Ui(() => Home.btnSearch_Click(null, EventArgs.Empty));
        }

        /// <summary>The device list's row of the gateway at ip, or null; on the UI thread.</summary>
        public pnlGateway Row(string ip)
        {
            return Home.pnlDeviceList.Controls.OfType<pnlGateway>().FirstOrDefault(r => r.gateWay.IPv4Address == ip);
        }

        /// <summary>The motor rows shown under the gateway's row; on the UI thread.</summary>
        public List<PnlMotor> MotorRows(string ip)
        {
            pnlGateway row = Row(ip);
            return row == null ? new List<PnlMotor>() : row.pnlGatewayBody.Controls.OfType<PnlMotor>().ToList();
        }

        /// <summary>The first control under root, at any depth, of type T that matches.</summary>
        public static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control c in root.Controls)
            {
                if (c is T && match((T)c))
                {
                    return (T)c;
                }
                T inner = Find(c, match);
                if (inner != null)
                {
                    return inner;
                }
            }
            return null;
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<ProgramFixture>
    {
    }
}
