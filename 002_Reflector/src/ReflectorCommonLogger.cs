/*
 * Routes shared common-logging calls to the application's Logger by level: Debug goes to D,
 * Verbose goes to V, and every other level goes to P.
 */
using ZaltefenWPFObjects;

namespace Reflector
{
    public class ReflectorCommonLogger : ZaltefenCommonLogger
    {
        /// <summary>
        /// Replaces whatever instance LoggingInstance held with a new ReflectorCommonLogger, so
        /// logging done through it reaches Log below.
        /// </summary>
        public static void AttachCommonLoggingInstance()
        {
            ZaltefenCommonLogger.LoggingInstance = new ReflectorCommonLogger();
        }

        public override void Log(string logline, ZaltefenCommonLoggingLevel level)
        {
            switch (level)
            {
                case ZaltefenCommonLoggingLevel.Debug:
                    Zaltefen.Logger.D(logline);
                    break;
                case ZaltefenCommonLoggingLevel.Verbose:
                    Zaltefen.Logger.V(logline);
                    break;
                default:
                    Zaltefen.Logger.P(logline);
                    break;
            }
        }
    }
}
