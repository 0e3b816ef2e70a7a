using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using System;
using System.Net.Sockets;
using System.Text;

namespace BelbeZo.Dispatcher
{
    /// <summary>
    /// Queue of outgoing UDP text commands. gateway.insertCommand stores each command here, and
    /// the worker thread (queueName = "UdpDispatchThread") sends its text as ASCII to the message's
    /// ipEndPoint. Gateways answer on the port MessageProcessor listens on, not to this socket.
    /// </summary>
    class UdpDispatch : SingletonQueueBase<UdpDispatch, message>, Interfaces.IDispatcher
    {
        private UdpClient udpClient;

        UdpDispatch() : base()
        {
            ThreadName = "UdpDispatchThread";
            udpClient = new UdpClient();
        }

        /// <summary>
        /// Enqueue a UDP command to be sent by the worker thread.
        /// </summary>
        /// <param name="msg">Message whose udpcmd is sent to its ipEndPoint</param>
        internal void Store(message msg)
        {
            this.Enque(msg);
        }

        /// <summary>
        /// Sends the message's udpcmd as ASCII to its ipEndPoint.
        /// </summary>
        /// <param name="cmd">Message whose udpcmd is sent to its ipEndPoint</param>
        public void send(message cmd)
        {
            byte[] data = Encoding.ASCII.GetBytes(cmd.udpcmd);
            udpClient.Send(data, data.Length, cmd.ipEndPoint);
        }

        protected override void Process(message queueItem)
        {
            send(queueItem);
        }

        protected override void PreDeInit()
        {
            udpClient.Close();
        }

        /// <summary>
        /// Handler for NetworkChange.NetworkAddressChanged: the socket is replaced, so the next
        /// command goes out through the current network settings.
        /// </summary>
        public void AddressChangedCallback(object sender, EventArgs e)
        {
            Log.Instance.Logger.Info("UdpDispatch: network address changed");

            UdpClient oldClient = udpClient;
            udpClient = new UdpClient();
            oldClient.Close();
        }
    }
}
