/*
 * Hands out one shared logger, created as a FileLog on first use unless setLogger installed
 * another before that. init holds the text of false or true to mark whether logger is set.
 */
using System;

namespace com.brireto.api.log
{
    /// <summary>
    /// UMPAY日志管理工具类
    /// </summary>
    public class LogManager
    {

       

        private static string init = bool.FalseString;
        private static ILogger logger;

        /// <summary>
        /// 获得日志记录器
        /// </summary>
        /// <returns>UMPAY日志记录器</returns>
        public static ILogger getLogger()
        {
            if (!bool.FalseString.Equals(init)) return logger;
            lock (init)
            {
                // Checked again under the lock so that two threads racing past the first check
                // create only one FileLog.
                if (!bool.FalseString.Equals(init)) return logger;
                logger = new FileLog();
                init = bool.TrueString;
            }

           

            return logger;
        }

        /// <summary>
        /// 设置自定义日志记录器
        /// </summary>
        /// <param name="logger_">需要设置的日志记录器</param>
        public static void setLogger(ILogger logger_)
        {
            logger = logger_;
            init = bool.TrueString;
        }
    }
}
