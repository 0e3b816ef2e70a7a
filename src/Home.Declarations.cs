/*
 * Declares the Home form's shared static counters and limits, its UI enums, its delegate
 * signatures and a UDP listener loop for tests. waitForUDPMessage binds to testListeningPort and
 * repeats while testThreadStarted is set, acting on whichever test flag is checked first. Test 1
 * counts datagrams against sendCount and checks their size against sendSize. Test 2 clears its own
 * flag. Test 4 alternates two coolwarm LED commands built from random values and passes each to
 * injectCommand.
 */
using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Text;
using System.Threading;

namespace BelbeZo
{
    using System.IO.Ports;

    using BelbeZo.Utils;

    using Newtonsoft.Json;


    using System.Data;

    using CoAP;


    using System.Threading.Tasks;
    using System.Net.NetworkInformation;

    /// <summary>
    /// The home.
    /// </summary>
    public partial class Home : Form
    {
        static int pirCounter = 0;
        static int multicastPort = 55234;

        public static List<string> gatewayList = new List<string>();

        /// <summary>
        /// nextX and nextY start at 5, the same value as padding.
        /// </summary>
        private static int nextX = 5;

        private static int nextY = 5;

        private static int padding = 5;

        private static int currentZoneCount = 0;

        private static int MAX_ZONE_COUNT = 50;

        private enum SCREEN
        {
            Devices = 1,
            Settings = 2,
            Reports = 3,
            Help = 4
        }

        private delegate void SensorSetLabelCallback(Label l, string text);

        private delegate void SensorSetTextCallback(RichTextBox TextBox, string text);

        private delegate void SetTextCallback(string text);

        private delegate Zone getActiveZoneCallback();

        public async Task waitForUDPMessage()
        {
            // The client is disposed only once the outer loop ends, after testThreadStarted is
            // cleared.
            using (var udpClient = new UdpClient(testListeningPort))
            {
                var received = "";
                // Thread.Sleep blocks the calling thread for one second before any receive.
                Thread.Sleep(1000);
                while (testThreadStarted)
                {
                    if (test1Started)
                    {
                        int rcvCount = 0;
                        ExpectedCount = sendCount;
                        // ExpectedCount is reset to sendCount on every pass, so this inner loop
                        // awaits until that many non-empty datagrams arrive.
                        while (ExpectedCount > 0)
                        {
                            UdpReceiveResult result = await udpClient.ReceiveAsync();
                            received = Encoding.ASCII.GetString(result.Buffer);
                            // Empty datagrams are neither counted nor checked.
                            if (received != "")
                            {
                                ExpectedCount--;
                                rcvCount++;
                                // Compares the decoded string length with sendSize but logs the
                                // buffer length; ASCII decoding yields one char per byte, so the
                                // two match. With sendSize 64, a 60-byte datagram logs a size
                                // error and is still counted.
                                if (received.Length != sendSize)
                                {
                                    Helpers.INFO_MESSAGE("\nMessage size error expected = " + sendSize.ToString() + " Rcvd: " + result.Buffer.Length.ToString() + "\n");
                                }
                            }
                        }
                        Helpers.INFO_MESSAGE("\nMessage count expected = " + sendCount.ToString() + " Rcvd: " + rcvCount.ToString() + "\n");
                    }
                    else if (test2Started)
                    {
                        // Clearing the flag makes this branch run once per set.
                        test2Started = false;
                    }
                    else if (test3Started)
                    {
                    }
                    else if (test4Started)
                    {
                        Random m_random = new Random();
                        String injected_command = "";
                        // Next's upper bound is exclusive, so cool is 30 to 119 and warm is 30 to
                        // 79.
                        test4Cool = m_random.Next(30, 120);
                        test4Warm = m_random.Next(30, 80);
                        // Alternates on each pass; with cool 45, warm 60 and cmdSeqNum 7, this
                        // branch builds /leds/coolwarm/set/45/60/75/250/0/index/7 and then waits
                        // 25 seconds.
                        if (test4Lightson)
                        {
                            test4Lightson = false;
                            injected_command = "/leds/coolwarm/set/" + test4Cool.ToString() + "/" + test4Warm.ToString() + "/75/250/0/index/" + cmdSeqNum.ToString();
                            Helpers.INFO_MESSAGE("lights on\n");
                            Thread.Sleep(25000);
                        }
                        else
                        {
                            test4Lightson = true;
                            // Same path with 50 instead of 75, followed by a 20-second wait.
                            injected_command = "/leds/coolwarm/set/" + test4Cool.ToString() + "/" + test4Warm.ToString() + "/50/250/0/index/" + cmdSeqNum.ToString();
                            Helpers.INFO_MESSAGE("lights off\n");
                            Thread.Sleep(20000);
                        }

                        // Called only after the sleep, so each command is sent about 20 to 25
                        // seconds after its values were drawn.
                        injectCommand(injected_command);
                    }
                }
            }
        }

        private enum DEMO_STATE
        {
            ALL_OFF, COOL_UP, COOL_DOWN,
            WARM_UP, WARM_DOWN,
            COOL_WARM_UP, COOL_WARM_DOWN,
            RED_ON, GREEN_ON,
            BLUE_ON,
            WHITE_ON,
            COOL3_WARM1_UP, COOL3_WARM1_DOWN,
            COOL1_WARM3_UP, COOL1_WARM3_DOWN
        }

        public enum GuiState
        {
            NORMAL,
            FWUPGRADE
        }

        private enum UIViewState
        {
            WIRELESS_PAIRING, LOGS, DASHBOARD, DEVICEFINDER, WIRELESSDEVICEFINDER, GWFIRMWAREUPGRADE, CONTROLLERFIRMWAREUPGRADE, DEVICES, HOME, SETTINGS
        }
    }
}
