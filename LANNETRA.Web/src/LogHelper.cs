/*
 * Static wrapper over one log4net logger, configured in the static constructor from Log4Net.config
 * in the application base directory before any logging call runs. Info, Error and Debug methods
 * forward to it, and a parameterless Log records the calling method's class and stack frame.
 */
using System;
using log4net;

namespace LANNETRA.Web
{
    public class LogHelper
    {
        #region Member Variables
        static ILog logger;
        #endregion

        #region Constructors
        static LogHelper()
        {
            logger = getLogger();
        }

        public LogHelper() { }

        #endregion

        #region Log Methods
        /// <summary>
        /// 日志信息 Log Info.
        /// </summary>
        /// <param name="logStr"></param>
        public static void Log(string logStr)
        {
            logger.Info(logStr);
        }

        public static void Log()
        {
            System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
            // Frame 0 is this method, so frame 1 is its caller; the logged line reads class:{full
            // type name}, Details:{frame text}.
            System.Diagnostics.StackFrame frame = trace.GetFrames()[1];
            if (frame != null)
            {
                string className = frame.GetMethod().DeclaringType.FullName;
                Log(string.Format("class:{0}, Details:{1}", className, frame.ToString()));
            }
        }

        /// <summary>
        /// Writes at Debug level when forDebug is true; false logs nothing.
        /// </summary>
        public static void Log(string str, bool forDebug)
        {
            if (forDebug)
            {
                Debug(str);
            }
        }

        /// <summary>
        /// 错误信息 Error Info.
        /// </summary>
        /// <param name="err"></param>
        public static void Error(string err)
        {
            logger.Error(err);
        }

        public static void Debug(string str)
        {
            logger.Debug(str);
        }
        #endregion

        #region Private Methods
        private static ILog getLogger()
        {
            log4net.Config.XmlConfigurator.Configure(new System.IO.FileInfo(AppDomain.CurrentDomain.BaseDirectory + "/Log4Net.config"));

            return LogManager.GetLogger("");
        }
        #endregion
    }
}
