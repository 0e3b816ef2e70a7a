using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Properties;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Timers;

namespace BelbeZo.Utils
{
    /// <summary>Implementation of a singleton MulticastManager class to broadcast discovery server ip address.</summary>
    public class MulticastManager
    {
        private static MulticastManager singleTonObject;
        private static object lockingObject = new object();
        private int Counter { get; set; }
        private System.Timers.Timer MulticastingTimer;
        private bool IsInProgress { get; set; }

        /// <summary>Initializes a new instance of the MulticastManager class.</summary>
        private MulticastManager()
        {
            // Elapsed fires every 1000 ms on a thread-pool thread, so the handler runs off the UI
            // thread.
            MulticastingTimer = new System.Timers.Timer(1000);
            MulticastingTimer.Elapsed += new System.Timers.ElapsedEventHandler(MulticastingTimer_Elapsed);
        }

        /// <summary>This method will gets called when Timer reaches its threshold to publish Server IP Addresss.</summary>
        /// <param name="sender">application start event sender.</param>
        /// <param name="e">event args to pull the data along with the event.</param>
        private void MulticastingTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs 60 sends, one per tick, then stops on the 61st tick, giving roughly one minute
            // of announcements per Start.
            if (Counter < 60)  // timer runs for 60 seconds
            {
                Counter++;      // every second 
                string strIpaddress = Settings.Default.ControlServerMulticastIPAddress;
                if (Helpers.IsIPAddressValid(strIpaddress, false))
                {
                    // Fixed UDP port that listeners are expected to use for the announcement.
                    int multicastport = 55234;
                    // A new client is created on every tick, once per send.
                    UdpClient udpclient = new UdpClient();  // our client to send
                    string targetAddress = string.Empty;
                    // Self-discovery mode sends to the multicast target of the settings
                    // (MulticastTargetAddress); otherwise to their broadcast target (BroadcastTargetAddress).
                    if (Utilities.MulticastControlServerSelfDiscoveryEnabled)
                    {
                        targetAddress = Settings.Default.MulticastTargetAddress;
                        IPAddress multicastipaddress = IPAddress.Parse(targetAddress);
                        udpclient.Connect(multicastipaddress, multicastport); // destination to send, group port to send it on.
                    }
                    else
                    {
                        targetAddress = Settings.Default.BroadcastTargetAddress;
                        IPAddress multicastipaddress = IPAddress.Parse(targetAddress);
                        udpclient.EnableBroadcast = true;
                        udpclient.Connect(multicastipaddress, multicastport); // destination to send, group port to send it on.
                    }
                    Log.Instance.Logger.Info("UDP setup done for: " + strIpaddress);
                    string value = "/server/address/" + strIpaddress;
                    ASCIIEncoding ASCII = new ASCIIEncoding();
                    byte[] bytes = ASCII.GetBytes(value);
                    Log.Instance.Logger.Info("Server Discovery " + strIpaddress);
                    int bytessent = udpclient.Send(bytes, bytes.Length);
                    // A short send is only logged and never retried; the next tick sends a fresh
                    // announcement.
                    if (bytessent != bytes.Length)    // didn't send message, error
                    {
                        Log.Instance.Logger.Debug(value + " problem with announcement sent using " + targetAddress);
                    }
                    udpclient.Close();
                }
            }
            else
            {
                // Resetting the counter and the flag here lets a later Start begin a full new
                // minute.
                Counter = 0;
                IsInProgress = false;
                MulticastingTimer.Stop();
            }
        }

        /// <summary>Gets an instance for singleton class.</summary>
        public static MulticastManager Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two racing callers from both constructing one.
                if (singleTonObject == null)
                {
                    lock (lockingObject)
                    {
                        if (singleTonObject == null)
                        {
                            singleTonObject = new MulticastManager();
                        }
                    }
                }
                return singleTonObject;
            }
        }

        /// <summary>To start udp DDP multicast server IP address.</summary>
        public void Start()
        {
            // A Start during an active run does not start a second timer; it only rewinds the
            // counter, extending the current run by up to another 60 ticks.
            if (IsInProgress)
            {
                Counter = 0;
                return;
            }
            IsInProgress = true;
            MulticastingTimer.Start();
        }
    }
}
