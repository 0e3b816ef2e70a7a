// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): a received CoAP response.
using System;
using System.Net;
using System.Text;

namespace CoAP
{
    /// <summary>
    /// A response as received by a Request.
    /// </summary>
    public class Response
    {
        internal Response(Message message, IPEndPoint source)
        {
            StatusCode = (StatusCode)message.Code;
            ContentType = message.ContentFormat;
            Payload = message.Payload;
            Source = source;
        }

        public StatusCode StatusCode { get; private set; }

        /// <summary>Content-Format of the payload, -1 when the response names none.</summary>
        public int ContentType { get; private set; }

        public byte[] Payload { get; private set; }

        public string PayloadString
        {
            get { return Encoding.UTF8.GetString(Payload); }
        }

        /// <summary>The IPv4 endpoint the response came from; prints as "ip:port".</summary>
        public EndPoint Source { get; private set; }
    }

    /// <summary>
    /// Arguments of Request.Respond.
    /// </summary>
    public class ResponseEventArgs : EventArgs
    {
        public ResponseEventArgs(Response response)
        {
            Response = response;
        }

        public Response Response { get; private set; }
    }
}
