// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): one request received by a CoapServer and the way to answer it.
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace CoAP.Server
{
    /// <summary>
    /// A received request. A confirmable request is answered by a piggybacked ACK carrying its
    /// message id, a non-confirmable one by a NON response; both echo the token.
    /// </summary>
    public class CoapExchange
    {
        private readonly Socket socket;
        private readonly IPEndPoint remote;
        private readonly Message received;

        internal CoapExchange(Request request, Socket socket, IPEndPoint remote, Message received)
        {
            Request = request;
            this.socket = socket;
            this.remote = remote;
            this.received = received;
        }

        public Request Request { get; private set; }

        public void Respond(StatusCode code)
        {
            Send(code, null, -1);
        }

        public void Respond(StatusCode code, byte[] payload, int contentType)
        {
            Send(code, payload, contentType);
        }

        public void Respond(StatusCode code, string payload, int contentType)
        {
            Send(code, Encoding.UTF8.GetBytes(payload), contentType);
        }

        private void Send(StatusCode code, byte[] payload, int contentType)
        {
            Message response = new Message();
            response.Code = (int)code;
            response.Token = received.Token;
            response.ContentFormat = contentType;
            response.Payload = payload;
            if (received.Type == Message.Con)
            {
                response.Type = Message.Ack;
                response.MessageId = received.MessageId;
            }
            else
            {
                response.Type = Message.Non;
                response.MessageId = Message.NextMessageId();
            }
            socket.SendTo(response.Encode(), remote);
        }
    }
}
