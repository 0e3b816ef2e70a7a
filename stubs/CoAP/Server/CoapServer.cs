// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): a CoAP server on one UDP endpoint.
using System;
using System.Linq;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CoAP.Server.Resources;

namespace CoAP.Server
{
    /// <summary>
    /// Serves a tree of resources. Start() binds the endpoint and handles requests one by one on
    /// a background thread: the path segments are walked from the top-level resources, the
    /// method goes to DoGet/DoPut, and /.well-known/core lists every resource
    /// without children (the program reads a link under actuators/ or sensors/ as one with a node
    /// segment after it) in link format.
    /// </summary>
    public class CoapServer
    {
        private readonly IPEndPoint endPoint;
        private readonly Resource root = new Resource("");
        private Socket socket;

        /// <summary>Port 5683 on every address.</summary>
        public CoapServer()
            : this(5683)
        {
        }

        public CoapServer(int port)
            : this(new IPEndPoint(IPAddress.Any, port))
        {
        }

        public CoapServer(IPEndPoint endPoint)
        {
            this.endPoint = endPoint;
        }

        public void Add(Resource r)
        {
            root.Add(r);
        }

        public void Start()
        {
            socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.Bind(endPoint);
            Thread receiver = new Thread(Receive);
            receiver.IsBackground = true;
            receiver.Start(socket);
        }

        /// <summary>
        /// Closes the endpoint; a server that was never started has nothing to close.
        /// </summary>
        public void Stop()
        {
            if (socket != null)
                socket.Close();
            socket = null;
        }

        private void Receive(object state)
        {
            Socket s = (Socket)state;
            byte[] buffer = new byte[65536];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = s.ReceiveFrom(buffer, ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (s != socket)
                        return;
                    continue;
                }

                Message message = Message.Decode(buffer, length);
                if (message == null || message.Code < 1 || message.Code > 31 || message.Type > Message.Non)
                    continue;
                Handle(s, message, (IPEndPoint)remote);
            }
        }

        private void Handle(Socket s, Message message, IPEndPoint remote)
        {
            Request request = new Request((Method)message.Code, message.Type == Message.Con);
            request.URI = new Uri("coap://" + endPoint + "/" + string.Join("/", message.Path.ConvertAll(Uri.EscapeDataString)));
            request.Payload = message.Payload;
            request.ContentType = message.ContentFormat;
            CoapExchange exchange = new CoapExchange(request, s, remote, message);

            if (request.Method == Method.GET && string.Join("/", message.Path) == ".well-known/core")
            {
                List<string> links = new List<string>();
                AddLinks(root, "", links);
                exchange.Respond(StatusCode.Content, string.Join(",", links), MediaType.ApplicationLinkFormat);
                return;
            }

            Resource resource = root;
            foreach (string segment in message.Path)
            {
                resource = resource.GetChild(segment);
                if (resource == null)
                    break;
            }
            if (resource == null || resource == root)
            {
                exchange.Respond(StatusCode.NotFound);
                return;
            }

            try
            {
                resource.HandleRequest(exchange);
            }
            catch (Exception)
            {
                exchange.Respond(StatusCode.InternalServerError);
            }
        }

        private static void AddLinks(Resource parent, string path, List<string> links)
        {
            foreach (Resource child in parent.Children)
            {
                string childPath = path + "/" + child.Name;
                if (!child.Children.Any())
                    links.Add("<" + childPath + ">");
                AddLinks(child, childPath, links);
            }
        }
    }
}
