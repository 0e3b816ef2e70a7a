// Stand-in for the CoAP library the program is written against (own code, written from the
// program's call sites): a node of a CoapServer's resource tree.
using System.Collections.Generic;

namespace CoAP.Server.Resources
{
    /// <summary>
    /// A resource named by one path segment, with child resources below it. Subclasses override
    /// the handlers of the methods they serve; the others answer MethodNotAllowed.
    /// </summary>
    public class Resource
    {
        private readonly List<Resource> children = new List<Resource>();

        public Resource(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        internal IEnumerable<Resource> Children
        {
            get { return children; }
        }

        public void Add(Resource child)
        {
            children.Add(child);
        }

        /// <summary>
        /// The child with this name, or null.
        /// </summary>
        public Resource GetChild(string name)
        {
            return children.Find(c => c.Name == name);
        }

        protected virtual void DoGet(CoapExchange exchange)
        {
            exchange.Respond(StatusCode.MethodNotAllowed);
        }

        protected virtual void DoPut(CoapExchange exchange)
        {
            exchange.Respond(StatusCode.MethodNotAllowed);
        }

        internal void HandleRequest(CoapExchange exchange)
        {
            if (exchange.Request.Method == Method.GET)
                DoGet(exchange);
            else if (exchange.Request.Method == Method.PUT)
                DoPut(exchange);
            else
                exchange.Respond(StatusCode.MethodNotAllowed);
        }
    }
}
