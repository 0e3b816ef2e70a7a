using System.Collections.Concurrent;
using System.Threading;

namespace BelbeZo.Models
{
    //This class processes the incomming souce in queue based asynchronous way 
    // Output type is obtained by implenting Process class with derived type T1
    internal class SingletonQueueBase<T, T1> : SingletonBase<T> where T : class where T1 : class
    {
        private Thread _workerThread;
        private bool _isQuit = false;

        private static AutoResetEvent _autoResetEvent = null;
        private static volatile object _syncAutoResetLock = new object();
        private ConcurrentQueue<T1> _queue = new ConcurrentQueue<T1>();

        //Number of queued items
        internal int QueueCount
        {
            get
            {
                return _queue.Count;
            }
        }

        // Worker thread name
        public string ThreadName { get; protected set; }

        //public methods
        internal void Init()
        {
            // The thread must be created by ConstructorInit before Init, and starts before PreInit
            // runs.
            _workerThread.Start();
            PreInit();
        }

        internal void DeInit()
        {
            PreDeInit();

            _isQuit = true;
            lock (_syncAutoResetLock)
            {
                _autoResetEvent.Set();
            }
        }

        //private methods
        protected override void ConstructorInit()
        {
            _autoResetEvent = new AutoResetEvent(false);
            _workerThread = new Thread(ProcessQueueItems);
            _workerThread.Priority = ThreadPriority.Normal;
        }

        protected void Enque(T1 item)
        {
            _queue.Enqueue(item);

            lock (_syncAutoResetLock)
            {
                _autoResetEvent.Set();
            }
        }

        // Worker thread process the incomming queue item 
        protected virtual void Process(T1 queueItem)
        {
            //nothing to do
        }

        //PreDeInit func called before de-init
        protected virtual void PreDeInit()
        {
            //nothing to do
        }

        //PreInit func called on init after the worker thread starts
        protected virtual void PreInit()
        {
            //nothing to do
        }

        private void ProcessQueueItems()
        {
            T1 result;
            // WaitOne blocks until Enque or DeInit sets the event, so the worker sleeps while the
            // queue is empty.
            while (_autoResetEvent.WaitOne())
            {
                // Quit is checked after each wake, so items still queued when DeInit runs are not
                // processed.
                if (_isQuit)
                {
                    break;
                }

                lock (_syncAutoResetLock)
                {
                    // The event is cleared before draining; an Enque arriving during the drain
                    // sets it again, so that item is picked up on the next pass.
                    _autoResetEvent.Reset();
                }

                // Drains the whole queue on one signal, since several Enque calls may collapse
                // into a single set of the auto-reset event.
                while (_queue.Count > 0)
                {
                    try
                    {
                        // TryDequeue can still fail after the Count check, so Process runs only on
                        // a dequeued item.
                        if (_queue.TryDequeue(out result))
                        {
                            Process(result);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        SingletonBase<LogManager.Log>.Instance.Logger.Error("Queue item processing failed", ex);
                    }
                }
            }
        }
    }
}
