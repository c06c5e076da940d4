/*
 * Maps a function code to a platform URL. The static constructor parses Const.UMPAYSTIE_URLS once,
 * and getUrl joins the plat.url config value, the appname and the code's path.
 */
using System;
using com.brireto.api.extend;
using com.brireto.api.common;

namespace com.brireto.api.factory
{
    /// <summary>
    /// 操作域名工厂
    /// </summary>
    public class UrlFactory
    {
        private static HashMap urls;

        static UrlFactory() {
            urls = new HashMap();
            urls.putAll(util.StringUtil.getCompartKeyAndVal(Const.UMPAYSTIE_URLS, ";"));      
        
        }

        
        /// <summary>
        /// 获得URL
        /// </summary>
        /// <param name="appname"></param>
        /// <param name="funcode"></param>
        /// <returns></returns>
        /// 
        public static String getUrl(String appname, String funcode)
        {
            String umpaysite = util.SysConfig.getConfig(util.SysConfig.PIX_PLAT_URL);
            String urlsVule = (String)urls.get(funcode);
            if (util.StringUtil.isEmpty(urlsVule)) { throw new ApplicationException("获取平台URL失败"); }
            // For example, appname "spay" and funcode "payservice" give
            // {plat.url}/spay/pay/payservice.do; an unknown funcode has already thrown above.
            return umpaysite + "/" + appname + urlsVule;
        }
    }
}
