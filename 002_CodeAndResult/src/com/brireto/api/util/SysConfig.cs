/*
 * Loads the key=value settings file once, in the static constructor, and serves it from cfgPanl.
 * The path comes from the UMPAYCONFIG environment variable when that names an existing file.
 * Otherwise it is the first fixed drive whose root holds briretoCfg.ini, and failing that the C:
 * default. Load errors are printed and swallowed, so a missing or unreadable file leaves an empty
 * or partly filled table.
 */
using System;
using System.IO;
using System.Collections;

namespace com.brireto.api.util
{
    /// <summary>
    /// 获取配置文件中的数据
    /// </summary>
    public class SysConfig
    {

        private static String filePath = "C:\\briretoCfg.ini";
        private static String pathName = "UMPAYCONFIG";
        private static Hashtable cfgPanl = new Hashtable();
        #region 配置文件中对应项

        /// <summary>
        /// Key names for the log path and platform address settings, exposed through the read-only
        /// properties below.
        /// </summary>
        private static String pix_logPath = "logPath";
        private static String pix_plat_url = "plat.url";
       
        public static String PIX_LOGPATH
        {
            get
            {
                return pix_logPath;
            }
        }

        public static String PIX_PLAT_URL
        {
            get
            {
                return pix_plat_url;
            }
        }


        #endregion



        /// <summary>
        /// 静态初始化
        /// </summary>
        static SysConfig()
        {

            //加载参数配置

            StreamReader sr = null;
            try
            {
                lock (cfgPanl)
                {

                    //从环境变量中直接获得
                    String configPath = Environment.GetEnvironmentVariable(pathName);
                    if (configPath != null && !"".Equals(configPath) && File.Exists(configPath))
                    {
                        Console.WriteLine("从环境变量中获取配置文件路径成功:" + configPath);
                        filePath = configPath;
                    }
                    else
                    {
                        //从磁盘上找
                        DriveInfo[] df = DriveInfo.GetDrives();
                        foreach (DriveInfo item in df)
                        {
                            //找磁盘                            
                            if ("Fixed".Equals(item.DriveType.ToString()))
                            {
                                String path = item.Name + "briretoCfg.ini";
                                if (File.Exists(path))
                                {
                                    filePath = path;
                                    break;
                                }
                            }
                            
                        }

                        Console.WriteLine("环境变量中未配置UMPAYCONFIG项或所配文件不存在,使用默认组合路径:" + filePath);
                    }
                    //定义系统配置文件的路径

                    sr = new StreamReader(filePath); ;
                    while (!sr.EndOfStream)
                    {
                        String data = sr.ReadLine().Trim();
                        // Lines beginning with ';' are comments; blank lines and lines without '='
                        // are skipped below.
                        if (data.StartsWith(";"))
                        {
                            continue;
                        }
                        Int32 idx = data.IndexOf('=');
                        if (idx == -1)
                            continue;
                        // Only the whole line is trimmed and the split is at the first '=', so "a
                        // = b=c" stores key "a " and value " b=c". A later line with the same key
                        // overwrites the earlier one.
                        cfgPanl[data.Substring(0, idx)] = data.Substring(idx + 1);

                    }

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("加载配置文件失败" + ex.Message);
            }
            finally
            {
                if (sr != null)
                {
                    try
                    {
                        sr.Close();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("关闭配置文件流失败" + ex.Message);
                    }
                }
            }

        }

        /// <summary>
        /// 根据关键字key来取值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string getConfig(string key)
        {
            // An empty table, as after a failed load, gives "" for every key; otherwise a missing
            // key gives null.
            if (cfgPanl.Count == 0) return "";
            return (String)cfgPanl[key];
        }

        /// <summary>
        /// 获得配置项
        /// </summary>
        public static Hashtable CONFIGS
        {
            // The live table is returned, so changes made through it are seen by getConfig.
            get { return cfgPanl; }

        }
    }
}
