/*
 * Checks a platform notification. The fields arrive as a Hashtable and the sign entry is read from
 * it. PlainUtil.notifyPlain rebuilds the plain string from the same object, and SignUtil.verify
 * compares the two. The caller's table is returned with sign included only when verification
 * passes; otherwise ReqDataException is thrown.
 */
using System;
using System.Collections;
using com.brireto.api.util;
using com.brireto.api.log;
using com.brireto.api.exception;
using com.brireto.api.common;

namespace com.brireto.api.paygate.v40.plat2mer
{
    /// <summary>
    /// 该类主要用于验签，交易成功后网关会向商户发送一个通知，包括验签字段signature
    /// </summary>

    public class NotifyUnionData
    {

        private static ILogger log_ = LogManager.getLogger();
        /// <summary>
        /// 从平台请求通知中获取数据
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Hashtable getPlatReqNotifyData(object obj)
        {
            Hashtable data = DataUtil.getData(obj);
            log_.info("getPlatReqNotifyData reqData:" + data);
            if (data == null || data.Count == 0)
            {
                throw new ReqDataException("待解析的数据对象为空");
            }
            // The table must hold a sign entry; without one, ToString is called on null and throws
            // NullReferenceException.
            String sign = data[Const.SIGN].ToString();
            log_.info("getPlatNotifyData sign=" + sign);
            Hashtable makePlain = PlainUtil.notifyPlain(obj, false);
            String plain = makePlain[Const.PLAIN].ToString();
            log_.info("getPlatNotifyData plain=" + plain);
            
            bool deSign = SignUtil.verify(plain, sign);
            log_.debug("V4.0 getPlatNotifyData deSign:" + deSign);
            if (!deSign)
            {
                throw new ReqDataException("数据验签失败");
            }
            return data;
        }
    }
}
