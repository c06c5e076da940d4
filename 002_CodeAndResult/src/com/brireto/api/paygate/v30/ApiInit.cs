/*
 * Startup check run before any request. It reads the loaded configuration and confirms that the
 * plat.url address answers without an HTTP error. It also checks that each merchant private-key
 * file and the platform certificate file exist with the expected extension. Each failure throws an
 * Exception with a readable message, and progress is printed and logged. The extension defaults
 * live in static fields that config entries replace, and a replaced value stays for later calls.
 */
using System;
using System.Collections;
using com.brireto.api.log;
using com.brireto.api.util;
using System.IO;
using System.Net;

namespace com.brireto.api.paygate.v30
{
    /// <summary>
    /// BRIRETO API的初始化操作类
    /// </summary>
    public class ApiInit
    {
        private static String prikeyExpand = ".der";
        private static String platCertExpand = ".crt";

        /// <summary>
        /// 初始化操作
        /// </summary>
        public static void init()
        {
            //加载配置  
            Hashtable configs = new Hashtable();
            try
            {
                // Reading CONFIGS runs SysConfig's static constructor. That constructor catches
                // its own errors, so a missing file shows up below as an empty table.
                configs = SysConfig.CONFIGS;
            }
            catch (Exception)
            {
                throw new Exception("加载配置文件失败!");
            }

            if (configs == null || configs.Count == 0)
            {
                throw new Exception("配置文件中未发现配置项");
            }

            //检查api log日志文件 
            ILogger log = LogManager.getLogger();

            Console.WriteLine("加载配置文件成功");
            log.info("加载配置文件成功!");

            //检查网关路径是否可连接
            String platUrl = StringUtil.trim(SysConfig.getConfig("plat.url"));
            // The address is checked before the key files, so an unreachable platform stops init
            // before any file is examined.
            checkUrlConnection(platUrl);

            Console.WriteLine("连接平台地址" + platUrl + "成功!");
            log.info("连接平台地址" + platUrl + "成功!");

            //检查私钥文件是否可用
            if (StringUtil.isNotEmpty((String)configs["prikey.expand.name"]))
            {
                // The value must include the dot, e.g. ".der", because checkKey compares it with
                // FileInfo.Extension.
                prikeyExpand=StringUtil.trim(configs["prikey.expand.name"]);
            }
            //检查平台证书文件是否可用
            if (StringUtil.isNotEmpty((String)configs["platcert.expand.name"]))
            {
                platCertExpand = StringUtil.trim(configs["platcert.expand.name"]);
            }

            int mkCounter = 0;
            // Any key containing .mer.prikey.path counts, such as 9996.mer.prikey.path; each such
            // path is checked and counted.
            foreach (DictionaryEntry kit in configs)
            {
                //如果发现是不是商户私钥证书的,不做任何处理
                if (!kit.Key.ToString().Contains(".mer.prikey.path"))
                {
                    continue;
                }
                String certPath = StringUtil.trim(kit.Value.ToString());
                checkKey(kit.Key.ToString(), certPath, prikeyExpand);
                mkCounter++;
                Console.WriteLine("加载" + certPath + "成功!");
            }
            // At least one merchant key entry is required.
            if (mkCounter == 0)
            {
                log.info("未找到商户私钥配置信息,配置格式为:merId.mer.prikey.path=证书路径,例:9996.mer.prikey.path=c:/testMer.key.der");
                Console.WriteLine("未找到商户私钥配置信息,配置格式为:merId.mer.prikey.path=证书路径,例:9996.mer.prikey.path=c:/testMer.key.der");
                throw new Exception("未找到商户私钥配置信息,请检查!");
            }

            // A missing plat.cert.path becomes an empty string, which checkKey rejects.
            String platCertPath = StringUtil.trim(configs["plat.cert.path"]);
            checkKey("plat.cert.path", platCertPath, platCertExpand);
            log.info("加载" + platCertPath + "成功!");
            Console.WriteLine("加载" + platCertPath + "成功!");

            log.info("UMPAY商户API初始化 成功!");
            Console.WriteLine("UMPAY商户API初始化成功!");
        }

        /// <summary>
        /// 检测URL是否可以连接通
        /// </summary>
        /// <param name="url"></param>
        private static void checkUrlConnection(String url)
        {
            if (StringUtil.isEmpty(url))
            {
                throw new Exception("配置文件中plat.url配值项不存在或值为空,请检查!");
            }
            try
            {
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                // Timeout is in milliseconds: 60 * 1000 is 60 seconds.
                req.Timeout = 60 * 1000;
                HttpWebResponse resp = (HttpWebResponse)(req.GetResponse());
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    Console.WriteLine("平台地址连接正常");
                }
            }
            catch (WebException wex)
            {
                // GetResponse throws for error statuses with the response attached. A null
                // Response means no HTTP reply came back at all, as with a refused connection or a
                // timeout.
                HttpWebResponse resp = (HttpWebResponse)wex.Response;
                if (resp == null)
                {
                    throw new Exception("连接" + url + "失败:" + wex.Message);
                }
                // Each mapped status gets its own message; any other status falls to default with
                // the status name.
                switch (resp.StatusCode)
                {
                    case HttpStatusCode.BadRequest:
                        throw new Exception("请求" + url + "错误!");
                    case HttpStatusCode.NotFound:
                        throw new Exception("你访问的地址" + url + "不存在!");
                    case HttpStatusCode.RequestTimeout:
                        throw new Exception("连接" + url + "超时!");
                    case HttpStatusCode.InternalServerError:
                        throw new Exception("连接" + url + "失败:服务器内部错误500!");
                    case HttpStatusCode.ServiceUnavailable:
                        throw new Exception("连接" + url + "失败:服务器不可用!");
                    default:
                        throw new Exception("连接" + url + "失败,响应状态:" + resp.StatusCode);
                }
            }

        }

        /// <summary>
        /// 检测证书文件是否可用
        /// </summary>
        /// <param name="key">配置项名称</param>
        /// <param name="certPath">证书完整路径名称</param>
        /// <param name="expandName">证书文件的扩展名</param>
        private static void checkKey(String key, String certPath, String expandName)
        {
            if (StringUtil.isEmpty(certPath))
            {
                throw new Exception("配置文件中:" + key + "的配置项不存在或值为空,请检查!");
            }
            // A relative path resolves against the current working directory.
            FileInfo fileInfo = new FileInfo(certPath);
            if (!fileInfo.Exists)
            {
                throw new Exception("证书文件" + certPath + "不存在!");
            }

            String fileExpand = fileInfo.Extension;
            // The comparison is exact and case-sensitive, so key.DER fails against .der.
            if (!expandName.Equals(fileExpand))
            {
                throw new Exception(key + "配置的证书文件类型不正确,扩展名应该是" + expandName);
            }


        }


    }
}
