/*
 * Checks the logging classes with the configuration that TestConfig.init loads before each test.
 * The log file path comes from SysConfig, and the file is read through a separate cat process.
 * Backdating the file's modification time to yesterday makes the next write by a new FileLog move
 * the old content to the file name plus a yyyyMMdd suffix. Further checks cover writing after a
 * discarded FileLog is collected and keeping lines whole under four writer threads. setLogger is
 * checked in a fresh application domain, where the static LogManager state has not yet been
 * touched.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using com.brireto.api.log;
using com.brireto.api.util;
using Xunit;

namespace PayGateSign.Tests
{
    /// <summary>
    /// API 日志写入 logPath, 跨日后滚动为带日期的文件; setLogger 换入调用方的日志记录器
    /// </summary>
    public class LogTests
    {
        private class ListLog : ILogger
        {
            /// <summary>
            /// Collects every message and ignores any exception argument.
            /// </summary>
            public readonly List<string> Lines = new List<string>();
            public void info(String msg) { Lines.Add(msg); }
            public void debug(String msg) { Lines.Add(msg); }
            public void info(String msg, Exception ex) { Lines.Add(msg); }
            public void debug(String msg, Exception ex) { Lines.Add(msg); }
        }

        public LogTests()
        {
            // xUnit creates a new instance for each test, so the configuration is loaded again
            // before every test.
            TestConfig.init();
        }

        /// <summary>
        /// FileLog 独占打开日志文件 (Mono 在本进程内也如此检查), 故由另一进程读取
        /// </summary>
        private static string read(string file)
        {
            // The path is quoted so that cat receives it as a single argument even if it contains
            // spaces.
            ProcessStartInfo cat = new ProcessStartInfo("cat", "\"" + file + "\"") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 };
            using (Process process = Process.Start(cat))
                return process.StandardOutput.ReadToEnd();
        }

        [Fact]
        public void aLineLandsInTheLogFileAndRollsOverToADatedFileAfterMidnight()
        {
            string file = SysConfig.getConfig(SysConfig.PIX_LOGPATH);
            LogManager.getLogger().info("第一行");
            Assert.Contains("第一行", read(file));

            DateTime yesterday = DateTime.Now.AddDays(-1);
            // Backdating the modification time makes the file look as if it was last written the
            // previous day.
            File.SetLastWriteTime(file, yesterday);
            ILogger log = new FileLog();
            log.info("第二行");

            // The rolled file name is the log path plus "." and yesterday's date in yyyyMMdd form;
            // it keeps the first line, and the second line starts the new file.
            string dated = file + "." + yesterday.ToString("yyyyMMdd");
            Assert.Contains("第一行", read(dated));
            Assert.DoesNotContain("第二行", read(dated));
            Assert.Contains("第二行", read(file));

            // 另一个 FileLog 被回收后, 日志照常写入
            dropALogger();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            LogManager.getLogger().info("第三行");
            Assert.Contains("第三行", read(file));

            // 多个线程同时写, 每行完整
            Thread[] threads = new Thread[4];
            // 4 threads write 500 lines each, 2000 in all; the pattern counts only lines that run
            // whole from "]" to a newline, so interleaved output would fall short of the count.
            for (int t = 0; t < threads.Length; t++)
            {
                int n = t;
                threads[t] = new Thread(() => { for (int i = 0; i < 500; i++) LogManager.getLogger().info("并发" + n + "-" + i + "行"); });
                threads[t].Start();
            }
            foreach (Thread thread in threads) thread.Join();
            Assert.Equal(2000, Regex.Matches(read(file), "\\]并发\\d-\\d+行\n").Count);
        }

        /// <summary>
        /// NoInlining keeps the new FileLog in a frame of its own, so no local variable in the
        /// caller keeps it reachable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void dropALogger()
        {
            new FileLog();
        }

        /// <summary>
        /// 在新的应用程序域中, 首次 getLogger() 之前 setLogger
        /// </summary>
        private static void setLoggerFirst()
        {
            ListLog mine = new ListLog();
            LogManager.setLogger(mine);
            LogManager.getLogger().info("商户日志");
            // The results are returned as AppDomain data, because the ListLog instance exists only
            // inside the other domain.
            AppDomain.CurrentDomain.SetData("lines", string.Join("|", mine.Lines));
            AppDomain.CurrentDomain.SetData("same", LogManager.getLogger() == mine);
        }

        [Fact]
        public void aLoggerPutInWithSetLoggerIsTheOneHandedOut()
        {
            // The new domain copies the current setup, so it loads the same assemblies and
            // configuration but starts with its own static state.
            AppDomain domain = AppDomain.CreateDomain("setLogger", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(setLoggerFirst);
                Assert.Equal(true, domain.GetData("same"));
                Assert.Equal("商户日志", domain.GetData("lines"));
            }
            finally
            {
                // The domain is unloaded even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
