// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): a client request sent over UDP from its own ephemeral socket.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CoAP
{
    /// <summary>
    /// A CoAP request. Send() transmits it to the URI's host and port (5683 when none is given)
    /// and listens for the reply. A confirmable request is sent again every 2 s until it is
    /// acknowledged; after 6 s without a reply the exchange ends and WaitForResponse gives null.
    /// On the server side the same type carries the received request.
    /// </summary>
    public class Request
    {
        private const int DefaultPort = 5683;
        private const int AckTimeout = 2000;
        private const int ExchangeLifetime = 6000;
        private const int DefaultWait = 10000;

        private readonly bool confirmable;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private Response response;

        public Request(Method method, bool confirmable)
        {
            Method = method;
            this.confirmable = confirmable;
            ContentType = -1;
        }

        /// <summary>
        /// Raised on the receiving thread with this request as sender when the reply arrives.
        /// </summary>
        public event EventHandler<ResponseEventArgs> Respond;

        public Method Method { get; private set; }

        /// <summary>coap://host[:port]/path; each path segment becomes a Uri-Path option.</summary>
        public Uri URI { get; set; }

        public byte[] Payload { get; set; }

        /// <summary>Content-Format of the payload; -1 (the default) sends no such option.</summary>
        public int ContentType { get; set; }

        public void Send()
        {
            Message message = new Message();
            message.Type = confirmable ? Message.Con : Message.Non;
            message.Code = (int)Method;
            message.MessageId = Message.NextMessageId();
            message.Token = Message.NewToken();
            message.ContentFormat = ContentType;
            message.Payload = Payload;
            foreach (string segment in URI.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                message.Path.Add(Uri.UnescapeDataString(segment));

            IPAddress address;
            if (!IPAddress.TryParse(URI.DnsSafeHost, out address))
            {
                message.Host = URI.DnsSafeHost;
                address = Dns.GetHostAddresses(URI.DnsSafeHost).First(a => a.AddressFamily == AddressFamily.InterNetwork);
            }
            IPEndPoint destination = new IPEndPoint(address, URI.Port > 0 ? URI.Port : DefaultPort);

            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(new IPEndPoint(IPAddress.Any, 0));
            byte[] datagram = message.Encode();
            socket.SendTo(datagram, destination);

            Thread receiver = new Thread(() => Receive(socket, destination, datagram, message));
            receiver.IsBackground = true;
            receiver.Start();
        }

        /// <summary>
        /// Waits for the reply; null when the exchange ended without one (about 6 s after Send).
        /// </summary>
        public Response WaitForResponse()
        {
            return WaitForResponse(DefaultWait);
        }

        public Response WaitForResponse(int millisecondsTimeout)
        {
            done.WaitOne(millisecondsTimeout);
            return response;
        }

        /// <summary>
        /// Retransmits a confirmable request until it is acknowledged, takes the reply matching the
        /// message id (piggybacked ACK) or the token (separate or NON reply), then closes the socket.
        /// </summary>
        private void Receive(Socket socket, IPEndPoint destination, byte[] datagram, Message sent)
        {
            DateTime giveUp = DateTime.UtcNow.AddMilliseconds(ExchangeLifetime);
            DateTime resend = DateTime.UtcNow.AddMilliseconds(AckTimeout);
            bool acknowledged = !confirmable;
            byte[] buffer = new byte[65536];

            try
            {
                while (DateTime.UtcNow < giveUp)
                {
                    if (!acknowledged && DateTime.UtcNow >= resend)
                    {
                        socket.SendTo(datagram, destination);
                        resend = DateTime.UtcNow.AddMilliseconds(AckTimeout);
                    }
                    DateTime wake = !acknowledged && resend < giveUp ? resend : giveUp;
                    socket.ReceiveTimeout = Math.Max(1, (int)(wake - DateTime.UtcNow).TotalMilliseconds);

                    EndPoint source = new IPEndPoint(IPAddress.Any, 0);
                    int length;
                    try
                    {
                        length = socket.ReceiveFrom(buffer, ref source);
                    }
                    catch (SocketException)
                    {
                        continue;
                    }

                    Message reply = Message.Decode(buffer, length);
                    if (reply == null)
                        continue;
                    if (reply.Type == Message.Ack)
                    {
                        if (reply.MessageId != sent.MessageId)
                            continue;
                        acknowledged = true;
                        if (reply.Code == 0)
                            continue;
                    }
                    if (reply.Type > Message.Ack || !reply.Token.SequenceEqual(sent.Token))
                        continue;
                    if (reply.Type == Message.Con)
                    {
                        Message ack = new Message();
                        ack.Type = Message.Ack;
                        ack.MessageId = reply.MessageId;
                        socket.SendTo(ack.Encode(), source);
                    }

                    response = new Response(reply, (IPEndPoint)source);
                    EventHandler<ResponseEventArgs> handler = Respond;
                    if (handler != null)
                        handler(this, new ResponseEventArgs(response));
                    done.Set();
                    break;
                }
            }
            finally
            {
                socket.Close();
                done.Set();
            }
        }
    }
}
