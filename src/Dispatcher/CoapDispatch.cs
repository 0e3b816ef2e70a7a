using BelbeZo.LogManager;
using BelbeZo.Models;
using BelbeZo.Utils;
using System;

namespace BelbeZo.Dispatcher
{
    /// <summary>
    /// Queue of outgoing CoAP requests. Helpers.DoGetRequest stores each GET here, and the worker
    /// thread (queueName = "CoapDispatchThread") sends them one after the other. The request's
    /// own Respond event and WaitForResponse then deliver the reply to whoever is waiting.
    /// </summary>
    class CoapDispatch : SingletonQueueBase<CoapDispatch, message>, Interfaces.IDispatcher
    {
        CoapDispatch() : base()
        {
            ThreadName = "CoapDispatchThread";
        }

        /// <summary>
        /// Enqueue a message carrying a CoAP request, to be sent by the worker thread.
        /// </summary>
        /// <param name="msg">Message whose coapcmd is the request to send</param>
        internal void Store(message msg)
        {
            this.Enque(msg);
        }

        /// <summary>
        /// Sends the message's CoAP request.
        /// </summary>
        /// <param name="cmd">Message whose coapcmd is the request to send</param>
        public void send(message cmd)
        {
            cmd.coapcmd.Send();
        }

        protected override void Process(message queueItem)
        {
            send(queueItem);
        }

        /// <summary>
        /// Handler for NetworkChange.NetworkAddressChanged. Every request carries its own
        /// destination, so there is nothing to rebind; the change is only logged.
        /// </summary>
        public void AddressChangedCallback(object sender, EventArgs e)
        {
            Log.Instance.Logger.Info("CoapDispatch: network address changed");
        }
    }
}
