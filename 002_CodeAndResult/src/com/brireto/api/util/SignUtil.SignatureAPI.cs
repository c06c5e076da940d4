/*
 * Signs a plain string through SignatureAPI with the private key at the mer.prikey.path setting
 * and returns the result Base64-encoded as GBK text.
 */
using System;
using com.brireto.api.log;
using com.brireto.api.common;

namespace com.brireto.api.util
{
    /// <summary>
    /// 生成签名工具类
    /// </summary>

    public partial class SignUtil
    {
        private static ILogger log = LogManager.getLogger();
        /// <summary>
        /// 签名并返回Base64编码字符串
        /// </summary>
        /// <param name="plain"></param>
        /// <returns></returns>
        public static String sign(String plain)
        {

            log.debug("加签的字符串为："+plain);
            // If that setting is absent while other settings loaded, getConfig returns null and
            // ToString throws.
            String sign = SignatureAPI.signature(plain, SysConfig.getConfig("mer.prikey.path").ToString());

            return Base64.encode(sign);
        }

    }
}
