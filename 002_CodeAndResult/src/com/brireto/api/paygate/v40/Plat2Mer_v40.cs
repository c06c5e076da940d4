/*
 * Entry points for reading platform replies. The getResData overloads and getResDataByMeta accept
 * full HTML, a response stream or already extracted META content and pass it to PlatUnionResData
 * for parsing and signature checking. They wrap any failure in RetDataException with the cause as
 * the inner exception. getPlatNotifyData passes a notification table to NotifyUnionData without
 * that wrapping, so its ReqDataException reaches the caller directly.
 */
using System;
using System.IO;
using System.Collections;
using com.brireto.api.exception;
using com.brireto.api.paygate.v40.plat2mer;

namespace com.brireto.api.paygate.v40
{
    /// <summary>
    /// 平台数据返回类
    /// </summary>

    public class Plat2Mer_v40
    {

        /// <summary>
        /// 解析平台后台表单数据并验签
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static Hashtable getResData(String html)
        {
            Hashtable ht = new Hashtable();
            try
            {
                // A RetDataException from a failed signature check is wrapped again here. The
                // outer message is therefore the parse-error text, and the real reason sits in
                // InnerException.
                ht = PlatUnionResData.getData(html);
            }
            catch (Exception ex)
            {
                throw new RetDataException("解析后台平台响应数据出错", ex);
            }
            return ht;
        }

        /// <summary>
        /// 从流中获取平台的响应数据.流的数据必须为UTF-8编码格式,并且需要带有BOM标记
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Hashtable getResData(System.IO.Stream stream)
        {
            Hashtable ht = new Hashtable();
            try
            {
                ht = PlatUnionResData.getDataByStream(stream);
            }
            catch (Exception ex)
            {
                throw new RetDataException("解析后台平台响应数据出错", ex);
            }
            return ht;
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="meta"></param>
        /// <returns></returns>
        public static Hashtable getResDataByMeta(String meta)
        {
            Hashtable ht = new Hashtable();
            try
            {
                ht = PlatUnionResData.getDataByContent(meta);
            }
            catch (Exception ex)
            {
                throw new RetDataException("解析后台平台响应数据出错", ex);
            }
            return ht;
        }

        /// <summary>
        /// 获取后台通知信息并验签
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Hashtable getPlatNotifyData(Object obj)
        {
            return NotifyUnionData.getPlatReqNotifyData(obj);

        }
    }
}
