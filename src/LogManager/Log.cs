using log4net;

namespace BelbeZo.LogManager
{
    /// <summary>
    /// Single shared wrapper over the log4net logger named "BelbeZoLogger", so every caller writes
    /// through the same logger and its configuration.
    /// </summary>
    public class Log : Models.SingletonBase<Log>
    {
        private ILog _logger;

        public log4net.ILog Logger
        {
            get { return _logger; }

        }


        private Log()
        {
            _logger = log4net.LogManager.GetLogger("BelbeZoLogger");
        }


    }
}
