using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System;

namespace BelbeZo.LogManager
{
    public class LogManagerHelper
    {
        private static readonly ILog logger = BelbeZo.LogManager.Log.Instance.Logger;

        public static void SetLoggingLevel(string logType)
        {
            // The cast assumes the logger comes from log4net's hierarchy repository; any other
            // repository type throws here.
            Logger logger = (Logger)((ILoggerWrapper)LogManagerHelper.logger).Logger;

            foreach (IAppender curAppender in logger.Hierarchy.Root.Appenders)
            {
                // Only the root appender named "console" is changed, so file or other appenders
                // keep logging at their own level.
                if (curAppender.Name == "console")
                {
                    var level = ((AppenderSkeleton)curAppender).Threshold;
                    // Returns early when the threshold already matches, so listeners are not
                    // notified of a change that did not happen. An appender configured without a
                    // threshold has null here, which matches no level.
                    if (level == GetLevelType(logType))
                        return;
                    ((AppenderSkeleton)curAppender).Threshold = GetLevelType(logType);
                    // Notifies repository listeners after the threshold change.
                    logger.Hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
                }
            }
        }

        private static Level GetLevelType(string logType)
        {
            switch (logType)
            {
                case "error":
                    return Level.Error;
                case "info":
                    return Level.Info;
                case "verbose":
                    return Level.All;
            }
            // Any unrecognised value, null included, shows everything, the same as "verbose".
            return Level.All;
        }

    }
}
