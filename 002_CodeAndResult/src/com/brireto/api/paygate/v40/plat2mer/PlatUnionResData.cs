/*
 * Parses a platform reply and verifies its signature. getData and getDataByStream first reduce
 * HTML or a stream to META content through HttpMerParserUtil, and every path ends in
 * getDataByContent. That method takes the plain string and signature from PlainUtil.getResPlain,
 * checks them with SignUtil.verify, and returns the table getResPlain produced. Blank HTML in
 * getData gives ReqDataException, and failures in getDataByContent give RetDataException.
 */
using System;
using System.Collections;
using System.IO;
using com.brireto.api.exception;
using com.brireto.api.log;
using com.brireto.api.util;
using com.brireto.api.common;

namespace com.brireto.api.paygate.v40.plat2mer
{
    /// <summary>
    /// 该类解析平台反馈的数据
    /// </summary>

    public class PlatUnionResData
    {

        private static ILogger log_ = LogManager.getLogger();
        /// <summary>
        /// 根据HTML文本解析数据集合并验签
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public static Hashtable getData(String html)
        {
            if (StringUtil.isEmpty(html))
            {
                throw new ReqDataException("请传入需解析的HTML");
            }
            //截取出<META>标签内容
            String content = HttpMerParserUtil.getMeta(html);
            return getDataByContent(content);
        }

        /// <summary>
        /// 根据HTML的META标签内容解析并验签
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static Hashtable getDataByContent(String content)
        {
            String plain = "";
            String sign = "";
            Hashtable ht = new Hashtable();
            try
            {
                // Any error while splitting, including a missing plain or sign entry whose
                // ToString hits null, is logged and rethrown as RetDataException.
                ht = PlainUtil.getResPlain(content);                

                plain = ht[Const.PLAIN].ToString();
                sign = ht[Const.SIGN].ToString();               
            }
            catch (Exception ex)
            {
                log_.info("请求数据分解发生异常" + ex);
                throw new RetDataException("平台响应数据分解发生异常", ex);
            }
            // 验签名  
            bool deSign = SignUtil.verify(plain, sign);
            if (!deSign)
            {
                throw new RetDataException("数据验签失败");
            }
            log_.info("验签正确");
            return ht;
        }

        /// <summary>
        /// 从字节流中获取数据集合解析并验签
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        public static Hashtable getDataByStream(Stream stream)
        {
            String text = HttpMerParserUtil.getHtml(stream);

            // The whole reply text is written to the log before parsing.
            log_.info("根据流获取到的HTML为：" + text);
            String content = HttpMerParserUtil.getMeta(text);
            log_.info("根据HTML获取到的meta内容为："+ content);
            return getDataByContent(content);
        }
    }
}
