/*
 * Checks that Log appends each entry to the file log/yyyy_MM_dd_<type>.log under the base
 * directory, with the type in lower case, and that SaveExtlog creates a separate file under
 * log/ext on each call.
 */
using System;
using System.IO;
using System.Text;
using CALMENO.Utility;
using Xunit;

namespace CALMENO.Utility.Tests
{
    public class LogTests
    {
        private static string LogFile(string strType)
        {
            return AppContext.BaseDirectory + "log/" + DateTime.Now.ToString("yyyy_MM_dd_") + strType + ".log";
        }

        [Fact]
        public void Savelog_writes_the_dated_file_of_each_type()
        {
            // Log files build up across runs, so a GUID mark makes this run's lines findable.
            string strMark = Guid.NewGuid().ToString("N");
            // Saving an exception returns its message, and the error file gets the exception's
            // full text, type name included.
            Assert.Equal("e" + strMark, Log.Savelog(new Exception("e" + strMark)));
            Log.Savelog("w" + strMark, LogType.WARN);
            Log.Savelog("k" + strMark, LogType.Worker);
            // A null type goes to the info file, and other types must not leak into it.
            Log.Savelog("i" + strMark, null);
#pragma warning disable CS0618
            // The obsolete GetErrorInfo still writes to the error file.
            Log.GetErrorInfo("g" + strMark, LogType.ERROR);
#pragma warning restore CS0618

            Assert.Contains("System.Exception: e" + strMark, File.ReadAllText(LogFile("error"), Encoding.Default));
            Assert.Contains("g" + strMark, File.ReadAllText(LogFile("error"), Encoding.Default));
            Assert.Contains("w" + strMark, File.ReadAllText(LogFile("warn"), Encoding.Default));
            Assert.Contains("k" + strMark, File.ReadAllText(LogFile("worker"), Encoding.Default));
            Assert.Contains("i" + strMark, File.ReadAllText(LogFile("info"), Encoding.Default));
            Assert.DoesNotContain("w" + strMark, File.ReadAllText(LogFile("info"), Encoding.Default));
        }

        [Fact]
        public void SaveExtlog_writes_one_file_a_call()
        {
            string strFile1 = Log.SaveExtlog("扩展日志", LogType.WARN);
            string strFile2 = Log.SaveExtlog("扩展日志", LogType.WARN);
            Assert.NotEqual(strFile1, strFile2);
            Assert.EndsWith("_warn.log", strFile1);
            Assert.Contains("扩展日志", File.ReadAllText(AppContext.BaseDirectory + "log/ext/" + strFile2, Encoding.Default));
            // Empty text writes no file and gives "".
            Assert.Equal("", Log.SaveExtlog("", LogType.WARN));
        }
    }
}
