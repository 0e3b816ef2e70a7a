using CoAP;
using BelbeZo.Models;
using System;
using System.Collections.Generic;

namespace BelbeZo.MonitorManager
{
    /// <summary>
    /// This Queue used for storing the response and requests to process later
    /// Monitoring responses are added to this Queue for further process.
    /// Thjis will be processed in a separate thread queueName = "MonitoringQueueThread";
    /// </summary>
    class MonitoringQueue : SingletonQueueBase<MonitoringQueue, Tuple<CoAP.Response, Action<CoAP.Response>>>
    {
        /// <summary>
        /// The constructor is private. ThreadName is set here, before any item can be stored.
        /// </summary>
        MonitoringQueue(): base()
        {
            ThreadName = "MonitoringQueueThread";
        }

        /// <summary>
        /// Enqueue an Item to the Monitoring Queue bo be processed later.
        /// </summary>
        /// <param name="reponse">Response received for adding to queue</param>
        /// <param name="methodToExecute">Method to execute the reponse</param>
        internal void Store(CoAP.Response reponse, Action<CoAP.Response> methodToExecute)
        {
            // The response is paired with its handler so Process later calls that exact handler
            // with that exact response.
            Tuple<CoAP.Response, Action<CoAP.Response>> data = new Tuple<CoAP.Response, Action<CoAP.Response>>(reponse, methodToExecute);

            this.Enque(data);
        }

        protected override void Process(Tuple<CoAP.Response, Action<CoAP.Response>> queueItem)
        {
            // An exception from the handler is not caught here.
            queueItem.Item2(queueItem.Item1);
        }
    }
}
