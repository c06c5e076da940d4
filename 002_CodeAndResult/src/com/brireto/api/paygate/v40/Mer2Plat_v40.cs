/*
 * Static entry points that build gateway request data and notification responses for a merchant.
 * Each public Get/Post method passes the matching method constant to a private helper. The helper
 * resolves the pay application name from configuration and delegates to Mer2PlatUtils. The make*
 * methods route to makeReqData and the ReqData* methods route to getReqData. merNotifyResData
 * instead joins the plain text and signature that PlainUtil produces.
 */
using System;
using System.Collections;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.util;
using com.brireto.api.log;

namespace com.brireto.api.paygate.v40
{
    /// <summary>
    ///  网关产品商户端请求处理类.
    /// </summary>
    public class Mer2Plat_v40
    {
        private static ILogger log_ = LogManager.getLogger();

        /// <summary>
        ///  构造uri数据,GET请求方式.
        /// </summary>
        /// <param name="obj">receiveMessage返回结果对象</param>
        /// <returns>ReqData对象</returns>
        /// <exception cref="ApiException">网关处理异常时抛出</exception>
        public static ReqData makeReqDataByGet(Object obj)
        {
            return makeReqDataByService(obj, Const.METHOD_GET);
        }

        /// <summary>
        ///  构造表单数据,POST请求方式.
        /// </summary>
        /// <param name="obj">receiveMessage返回结果对象</param>
        /// <returns>ReqData对象</returns>
        /// <exception cref="ApiException">网关处理异常时抛出</exception>
		public static ReqData makeReqDataByPost(Object obj)
        {
            return makeReqDataByService(obj, Const.METHOD_POST);
        }

        /// <summary>
        ///  构造uri数据,GET请求方式.
        /// </summary>
        /// <param name="obj">receiveMessage返回结果对象</param>
        /// <returns>ReqData对象</returns>
        /// <exception cref="ApiException">网关处理异常时抛出</exception>
        public static ReqData ReqDataByGet(Object obj)
        {
            return reqDataByService(obj, Const.METHOD_GET);
        }

        /// <summary>
        ///  构造表单数据,POST请求方式.
        /// </summary>
        /// <param name="obj">receiveMessage返回结果对象</param>
        /// <returns>ReqData对象</returns>
        /// <exception cref="ApiException">网关处理异常时抛出</exception>
		public static ReqData ReqDataByPost(Object obj)
        {
            return reqDataByService(obj, Const.METHOD_POST);
        }

        /// <summary>
        /// Same shape as makeReqDataByService but calls getReqData. The two request paths differ
        /// only in the Mer2PlatUtils method they use.
        /// </summary>
        private static ReqData reqDataByService(Object obj, string method)
        {
            string appName = getAppName();
            return Mer2PlatUtils.getReqData(appName, obj, method);
        }

        private static ReqData makeReqDataByService(Object obj, string method)
        {
            string appName = getAppName();
            return Mer2PlatUtils.makeReqData(appName, obj, method);
        }

        /// <summary>
        ///  构造商户对通知的响应数据.
        /// </summary>
        /// <param name="obj">通知数据对象</param>
        /// <returns>商户通知响应串</returns>
        /// <exception cref="ApiException">网关处理异常时抛出</exception>
		public static string merNotifyResData(Object obj)
        {
            // notifyPlain returns a Hashtable holding the plain text and the signature. If either
            // entry is missing, the ToString call on it throws.
            Hashtable ht = PlainUtil.notifyPlain(obj, true);
            string plain = ht[Const.PLAIN].ToString();
            string sign = ht[Const.SIGN].ToString();
            // For example, plain "a=1&b=2" with sign "S" produces "a=1&b=2&sign=S".
            return plain + "&sign=" + sign;
        }

        /// <summary>
        ///  得到app前缀.
        /// </summary>
        /// <returns>app前缀</returns>
        private static String getAppName()
        {
			// The name is read from configuration on every call, so a configuration change applies
			// to the next request.
			return PlatAppNameUtil.getPayAppName();
        }
    }
}
