/*
 * Wraps a single log4net logger: the static constructor loads Log4Net.config from the application
 * base directory once, before any member runs, and each method then writes at Info, Error or Debug
 * level.
 */
using log4net;
using log4net.Config;
using System;
using System.IO;

namespace LANNETRA.Service
{
    public static class LogHelper
    {
        private static ILog logger;

        static LogHelper()
        {
            logger = getLogger();
        }

        public static void Log(string logStr)
        {
            logger.Info(logStr);
        }

        public static void Log()//远程代码被执行的log
        {

            System.Diagnostics.StackTrace ss = new System.Diagnostics.StackTrace();
            System.Diagnostics.StackFrame[] sf = ss.GetFrames();

            // Frame 0 is this method, so frame 1 is its caller, whose declaring type and frame
            // text are logged at Info level.
            System.Diagnostics.StackFrame frame = sf[1];

            if (frame != null)
            {
                String className = frame.GetMethod().DeclaringType.FullName;
                Log(String.Format("class:{0}, Details:{1}", className, frame.ToString()));
            }

        }

        /// <summary>
        /// 根据程序运行方式而设定的记录log，真-记录，假-不记录。
        /// </summary>
        /// <param name="str"></param>
        /// <param name="forDebug"></param>
        public static void Log(string str, bool forDebug)
        {
            // When forDebug is false nothing is written; when it is true the text goes out at
            // Debug level, not Info.
            if (forDebug)
            {
                Debug(str);
            }
        }

        public static void Error(string err)
        {
            logger.Error(err);
        }

        public static void Debug(string str)
        {
            logger.Debug(str);
        }

        private static ILog getLogger()
        {
            var file = new FileInfo(AppDomain.CurrentDomain.BaseDirectory + "/Log4Net.config");
            XmlConfigurator.Configure(file);
            return LogManager.GetLogger("");

        }
    }
}
