/*
 * Command-line client for the platform. It runs ApiInit's startup checks and turns each key=value
 * argument into a request field. It then passes the fields to Mer2Plat_v40.makeReqDataByGet,
 * requests the URL it returns, and prints the platform's verified reply sorted by key. Any
 * exception, including a failed signature check inside Plat2Mer_v40.getResData, ends with exit
 * code 1.
 */
using System;
using System.Collections;
using System.Net;
using com.brireto.api.common;
using com.brireto.api.paygate.v30;
using com.brireto.api.paygate.v40;

namespace PayGateSign
{
    /// <summary>
    /// 商户端示例程序: 初始化API, 以命令行的 key=value 字段组GET请求并签名, 发送到平台, 验签并打印平台应答
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                ApiInit.init();
                Hashtable order = new Hashtable();
                foreach (String arg in args)
                {
                    int idx = arg.IndexOf('=');
                    // idx 0 means an empty key and -1 means there is no '=', so both are rejected.
                    // "a=b=c" gives key a and value b=c, and a repeated key keeps its last value.
                    if (idx <= 0)
                        throw new ArgumentException("字段应为key=value格式:" + arg);
                    order[arg.Substring(0, idx)] = arg.Substring(idx + 1);
                }
                ReqData req = Mer2Plat_v40.makeReqDataByGet(order);
                Console.WriteLine("请求URL: " + req.Url);
                using (WebResponse resp = WebRequest.Create(req.Url).GetResponse())
                {
                    Hashtable data = Plat2Mer_v40.getResData(resp.GetResponseStream());
                    ArrayList keys = new ArrayList(data.Keys);
                    keys.Sort();
                    Console.WriteLine("平台应答 (验签通过):");
                    foreach (Object key in keys)
                        Console.WriteLine(key + "=" + data[key]);
                }
                return 0;
            }
            catch (Exception ex)
            {
                // The inner message carries the cause that RetDataException wraps, such as a
                // signature mismatch.
                Console.WriteLine("错误: " + ex.Message + (ex.InnerException == null ? "" : " " + ex.InnerException.Message));
                return 1;
            }
        }
    }
}
