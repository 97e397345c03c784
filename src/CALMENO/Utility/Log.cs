/*
 * Writes text log lines to files under the application's base directory. Savelog and the obsolete
 * GetErrorInfo overloads all lead into one private Savelog, which skips empty messages, appends to
 * a per-day file chosen by LogType, and never throws. SaveExtlog instead writes each entry to its
 * own new file under log/ext and returns that file's name. InfoLog and WarnLog are Exception
 * subclasses that carry only a message.
 */
using System;
using System.Text;
using System.IO;

namespace CALMENO.Utility
{
    /// <summary>
    /// InfoLog
    /// </summary>
    public class InfoLog : Exception
    {
        public InfoLog(string str) : base(str)
        {
        }
    }
    /// <summary>
    /// WarnLog
    /// </summary>
    public class WarnLog : Exception
    {
        public WarnLog(string str) : base(str)
        {
        }
    }
    /// <summary>
    /// 日志辅助类
    /// </summary>
    public static class Log
    {
        [Obsolete("请使用Savelog" ,false )]
        public static string GetErrorInfo(string strLog, LogType et)
        {
            // Passes the same text as both the returned message and the written body.
            return Savelog(strLog, strLog, et);
        }
        [Obsolete("请使用Savelog", false)]
        public static string GetErrorInfo(Exception ex)
        {
            return Savelog(ex.Message, ex.ToString(), LogType.ERROR);
        }
        /// <summary>
        /// 保持日志信息
        /// </summary>
        /// <param name="strLog"></param>
        /// <param name="et"></param>
        /// <returns></returns>
        public static string Savelog(string strLog, LogType? et)
        {
            return Savelog(strLog, strLog, et);
        }
        /// <summary>
        /// 保持日志信息
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string Savelog(Exception ex)
        {
            // Writes the full ex.ToString(), including type and stack trace, but returns only
            // ex.Message.
            return Savelog(ex.Message, ex.ToString(), LogType.ERROR);
        }
        /// <summary>
        /// 保持日志信息
        /// </summary>
        /// <param name="strMessage"></param>
        /// <param name="strToString"></param>
        /// <returns></returns>
        private static string Savelog(string strMessage, string strToString, LogType? et)
        {
            try
            {
                // An empty message is still returned but nothing is written. WriteLog's returned
                // error text is ignored, and the empty catch drops anything else.
                if (strMessage != "")
                {
                    WriteLog(strToString, et);
                }
            }
            catch
            {
            }
            return strMessage;
        }

        /// <summary>
        /// 将日志信息存储到文件
        /// </summary>
        /// <param name="strLog"></param>
        /// <returns></returns>
        private static string WriteLog(string strLog, LogType? et)
        {
            var rtv = "";
            try
            {
                var path = AppContext.BaseDirectory + "log";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // Maps the type to a file suffix: null and unlisted values give info, ERROR gives
                // error, WARN gives warn, and Worker gives worker.
                string typeStr = "info";
                if (!et.HasValue)
                {
                    typeStr = "info";
                }
                else if (et == LogType.ERROR)
                {
                    typeStr = "error";
                }
                else if (et == LogType.WARN)
                { typeStr = "warn"; }
                else if (et == LogType.Worker)
                {  typeStr = "worker"; }
                else
                {
                    typeStr = "info";
                }

                // Uses one file per day and type, named yyyy_MM_dd_ followed by the suffix and
                // .log. Each line gets a [HH:mm:ss] prefix and CRLF and is written in
                // Encoding.Default.
                string fileName = path + "/" + DateTime.Now.ToString("yyyy_MM_dd_") + typeStr + ".log";
                var logLine = DateTime.Now.ToString("[HH:mm:ss]") + ":" + strLog + "\r\n";
                File.AppendAllText(fileName, logLine, Encoding.Default);


            }
            catch (Exception ex)
            {
                // Failures come back as text, so WriteLog never throws; an empty return means the
                // line was written.
                rtv = ex.Message;
            }
            return rtv;

        }
        /// <summary>
        /// Writes only when strLog is not the empty string. Returns the created file name, or an
        /// empty string when nothing was written. Unlike Savelog, I/O errors propagate to the
        /// caller.
        /// </summary>
        public static string SaveExtlog(string strLog, LogType? et)
        {
            string rtv = "";
            if (strLog != "")
            {
                rtv = WriteExtLog(strLog, et);
            }
            return rtv;
        }
        private static string WriteExtLog(string strLog, LogType? et)
        {
            var path = AppContext.BaseDirectory + "log/ext";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Same mapping as WriteLog, except that Worker has no case here and falls through to
            // info.
            string typeStr = "info";
            if (!et.HasValue)
            {
                typeStr = "info";
            }
            else if (et == LogType.ERROR)
            {
                typeStr = "error";
            }
            else if (et == LogType.WARN)
            {
                typeStr = "warn";
            }
            else
            {
                typeStr = "info";
            }
            Random r = new Random();
            // A timestamp down to microseconds plus a seven-digit random number (1000000 to
            // 9999999) gives a fresh name per call, so AppendAllText normally creates a new file
            // rather than appending.
            string logName = DateTime.Now.ToString("yyyy_MM_dd_HHmmss_ffffff_") + r.Next(1000000, 10000000).ToString() + "_" + typeStr + ".log";
            string fileName = path + "/" + logName;
            var logLine = DateTime.Now.ToString("[HH:mm:ss]") + ":" + strLog + "\r\n";
            File.AppendAllText(fileName, logLine, Encoding.Default);
            return logName;


        }

    }
}
