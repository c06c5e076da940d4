/*
 * Writes timestamped log lines to one file that every FileLog instance shares through static
 * state, and starts a new file each day. The constructor counts the instance and opens or creates
 * the file. Each write checks whether the current time has passed the stored end-of-day cutoff. If
 * it has, the write closes the writer, renames the file with a date suffix and reopens a fresh
 * file before writing. The finalizer decrements the count and closes the writer once the last
 * instance is collected.
 */
using System;
using System.IO;
using com.brireto.api.util;

namespace com.brireto.api.log
{
    public class FileLog : ILogger
    {
        /// <summary>
        /// Single writer shared by all instances; createFile opens it, and the last instance's
        /// finalizer sets it back to null.
        /// </summary>
        private static StreamWriter sw = null;
        //写日志、滚动文件与关闭sw时的锁
        private static readonly object locker = new object();
        //共用sw的FileLog实例数
        private static int instances = 0;
        //log文件路径
        private static string filePath = SysConfig.getConfig(SysConfig.PIX_LOGPATH);
        //日志文件对象
        private static FileInfo logfile = null;
        //下次生成新文件的时间
        private static long createFileNextTime;

        public FileLog()
        {

            // filePath is static, so this fallback applies to every later instance as well.
            if (filePath == null || "".Equals(filePath))
                filePath = @"C:\evteTro\ralleLix.log";
            // The count and the static file state are shared, so creating instances on several
            // threads must not interleave here.
            lock (locker)
            {
                instances++;
                createFile(filePath);
            }
        }

        void ILogger.info(string msg)
        {
            writeLog(msg);
        }

        void ILogger.debug(string msg)
        {
            writeLog(msg);
        }

        void ILogger.info(string msg, Exception ex)
        {
            writeLog(msg, ex);
        }

        void ILogger.debug(string msg, Exception ex)
        {
            writeLog(msg, ex);
        }

        /// <summary>
        /// Sets the rollover cutoff to 23:59:59 of the current log day. For a new file that day is
        /// today. For an existing file it is the file's last-write date, so a file last written
        /// yesterday rolls over on the first write today. A last-write date in the future is
        /// replaced by today. Any failure is swallowed, which leaves sw unchanged.
        /// </summary>
        private void createFile(string filePath)
        {
            logfile = new FileInfo(filePath);
            try
            {
                if (!logfile.Exists)
                {
                    DirectoryInfo dir = logfile.Directory;
                    if (!dir.Exists)
                        dir.Create();
                    FileStream fs = logfile.Create();
                    sw = new StreamWriter(fs);
                    string today = DateTime.Now.ToString("yyyyMMdd") + "235959";
                    createFileNextTime = DateTime.ParseExact(today, "yyyyMMddHHmmss", null).Ticks;
                }
                else
                {
                    long filetime = logfile.LastWriteTime.Ticks;
                    string createDate = logfile.LastWriteTime.ToString("yyyyMMdd");
                    if (filetime > DateTime.Now.Ticks)
                    {
                        createDate = DateTime.Now.ToString("yyyyMMdd");
                    }
                    createFileNextTime = DateTime.ParseExact(createDate + "235959", "yyyyMMddHHmmss", null).Ticks;
                }
                // An existing shared writer is kept, so a second instance does not open the same
                // file twice.
                if (null == sw)
                    sw = logfile.AppendText();
            }
            catch (Exception)
            {
                //此处不打印日志到文件, 因为写文件日志出错可能引起死循环.
            }
        }

        private bool checkTime()
        {
            long now = DateTime.Now.Ticks;
            return now > createFileNextTime;
        }

        private void writeLog(string msg, Exception ex)
        {
            try
            {
                // The unlocked check keeps the common path cheap. The check inside the lock makes
                // sure only one thread renames the file.
                if (checkTime())
                {
                    lock (locker)
                    {
                        if (checkTime())
                        {

                            sw.Close();
                            //重命名文件
                            FileInfo fi = new FileInfo(filePath);
                            string lastwritedate = fi.LastWriteTime.ToString("yyyyMMdd");
                            // For example, "x.log" last written on day D becomes "x.log.D". If
                            // that name is taken, the suffix is repeated, giving "x.log.D.D" and
                            // so on.
                            string recovername = filePath + "." + lastwritedate;
                            FileInfo recoverfile = new FileInfo(recovername);
                            while (recoverfile.Exists)
                            {
                                recovername = recovername + "." + lastwritedate;
                                recoverfile = new FileInfo(recovername);
                            }
                            recoverfile = null;
                            // Once the file is moved, the path no longer exists, so createFile
                            // takes its new-file branch. That branch opens a fresh writer and
                            // resets the cutoff to today.
                            logfile.MoveTo(recovername);

                            createFile(filePath);
                        }
                    }
                }
                // Locking keeps lines from different threads from interleaving. Only the
                // exception's stack trace is written, not its message, and each call flushes.
                lock (locker)
                {
                    sw.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss.fffff]") + msg);
                    if (ex != null)
                    {
                        sw.WriteLine(DateTime.Now.ToString("[yyyy-MM-dd HH:mm:ss.fffff]") + ex.StackTrace);
                    }
                    sw.Flush();
                }
            }
            catch (Exception)
            {
                //此处不打印日志到系统，记录日志失败属于系统失败。
            }
        }

        private void writeLog(string msg)
        {
            writeLog(msg, null);
        }

        ~FileLog()
        {
            lock (locker)
            {
                //sw为所有实例共用,最后一个实例回收时才关闭
                if (--instances == 0 && null != sw)
                {
                    try
                    {
                        sw.Close();
                    }
                    catch (Exception){}
                    sw = null;
                }
            }
        }
    }

}
