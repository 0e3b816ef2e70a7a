/*
 * Work item queued on CoapDispatch that carries either a CoAP request or a UDP command string,
 * plus an address and a priority. New instances default to COAP type and NORMAL priority.
 */
using CoAP;
using System.Net;

namespace BelbeZo.Utils
{
    public class message
    {
        public string url { get; set; }

        public IPEndPoint ipEndPoint { get; set; }

        public messageType msgType { get; set; }
        
        public messagePriority priority { get; set; }

        public string udpcmd { set; get; }

        public Request coapcmd { get; set; }


        public enum messageType : int
        {
            COAP,
            UDP
        }

        public enum messagePriority : int
        {
            HIGH,
            LOW,
            NORMAL
        }



        public message()
        {
            this.msgType = messageType.COAP;
            this.priority = messagePriority.NORMAL;
        }
    }

}
