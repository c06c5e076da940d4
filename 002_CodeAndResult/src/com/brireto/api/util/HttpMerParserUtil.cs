/*
 * Extracts the platform's payload from an HTML response and turns it into maps. getHtml reads the
 * stream to text, and getMeta cuts the quoted value out of the MobilePayPlatform META tag. The two
 * getDataByContent overloads split that value, either by '|' into named positional fields or by
 * '&' into key=value pairs, and each getDataByHtml chains getMeta with one of them. getPlain and
 * getSign split '|'-joined content at its last '|' into the signed text and the trailing
 * signature.
 */
using System;
using com.brireto.api.log;
using com.brireto.api.common;
using com.brireto.api.extend;

namespace com.brireto.api.util
{
    public class HttpMerParserUtil
    {
        private static ILogger log = LogManager.getLogger();

        /// <summary>
        /// Finds the start of the payload tag case-insensitively; getMeta also uses it to strip
        /// that prefix before cutting out the quoted value.
        /// </summary>
        private static System.Text.RegularExpressions.Regex reg =
            new System.Text.RegularExpressions.Regex("<META NAME=\"MobilePayPlatform\"",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        /// <summary>
        /// Collapses whitespace and line breaks between '&gt;' and the next '&lt;' so getMeta can
        /// find the end of the META tag by searching for the literal "&gt;&lt;".
        /// </summary>
        private static System.Text.RegularExpressions.Regex regReplace =
            new System.Text.RegularExpressions.Regex(">\\s*\\n*\\s*\\n*<",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        /// <summary>
        /// 获取html响应字段的值
        /// </summary>
        /// <param name="html">html</param>
        /// <param name="field">字段名</param>
        /// <returns></returns>
        public static LinkedHashMap getDataByHtml(string html, string field)
        {
            string content = getMeta(html);
            log.info("getDataByHtml content=" + content);
            return getDataByContent(content, field);
        }

        /// <summary>
        /// 获取meta响应字段的值
        /// </summary>
        /// <param name="meta">meta数据</param>
        /// <param name="field">待解析的字段，用,分割，对应数据依次出现顺序为replyUrl等字段</param>
        /// <returns></returns>
        public static LinkedHashMap getDataByContent(string meta, string field)
        {
            log.info("getDataByContent ReqData content=" + meta + ",field=" + field);
            LinkedHashMap dataInfo = new LinkedHashMap();

            // Empty entries are kept, so "a||c" gives three values and positions stay aligned with
            // the field names; a null meta throws here, before the field check.
            String[] values = splitMeta(meta, "|");
            if (StringUtil.isEmpty(field))
            {
                throw new Exception("请传入待解析的字段名");
            }
            //检查field的对应数据的顺序和values一致，可通过判断字段个数来确定
            String[] fieldNames = field.Split(',');
            // Fields are matched purely by position, so only the count is checked: field "a,b,c"
            // against meta "x|y" throws, while a reordered list of the same length is accepted.
            if (values.Length != fieldNames.Length)
            {
                throw new ApplicationException("待解析数据格式不正确，该功能应该包括" + field + "字段值");
            }
            for (int i = 0; i < values.Length; i++)
            {
                // Only the field named by Const.RETMSG is trimmed and passed through
                // Base64.decode; other values are stored exactly as split, surrounding spaces
                // included.
                if (fieldNames[i].Equals(Const.RETMSG))
                {
                    string data = StringUtil.trim(values[i]);
                    //retmsg待转换
                    data = Base64.decode(data);
                    dataInfo.put(Const.RETMSG, data);
                }
                else
                {
                    dataInfo.put(fieldNames[i], values[i]);
                }
            }

            log.info("getDataByContent return data:" + dataInfo);
            return dataInfo;
        }

        /// <summary>
        /// 获取html响应字段的值
        /// </summary>
        /// <param name="html">html</param>
        /// <returns></returns>
        public static System.Collections.Hashtable getDataByHtml(string html)
        {
            string content = getMeta(html);
            log.info("getDataByHtml content=" + content);
            return getDataByContent(content);
        }


        /// <summary>
        ///  获取meta响应字段的值
        /// </summary>
        /// <param name="meta">meta数据</param>
        /// <returns></returns>
        public static System.Collections.Hashtable getDataByContent(string meta)
        {

            log.info("getDataByContent reqData=" + meta);
            System.Collections.Hashtable dataInfo = new System.Collections.Hashtable();

            //把reqData="value1=..&value2=..&value3=xx"格式里的值分离出来
            String[] values = splitMeta(meta, "&");
            for (int i = 0; i < values.Length; i++)
            {
                String value = values[i];
                // Splits on every '=', so the branches cover "k=v", a bare "k" stored with an
                // empty value, and values that contain '=': for "sign=ab==" the last branch cuts
                // at the first '=', giving key "sign" and value "ab==". A key that appears twice
                // makes Hashtable.Add throw ArgumentException.
                String[] keyAndValue = value.Split('=');
                if (keyAndValue.Length == 2)
                {
                    dataInfo.Add(keyAndValue[0], keyAndValue[1]);
                }
                else if (keyAndValue.Length == 1)
                {
                    dataInfo.Add(keyAndValue[0], "");
                }
                else if (keyAndValue.Length > 2)
                {
                    dataInfo.Add(value.Substring(0, value.IndexOf("=")), value.Substring(value.IndexOf("=") + 1));
                }
            }
            log.info("getDataByContent return data=" + dataInfo);
            return dataInfo;
        }

        /// meta数据获取
        public static string getMeta(string html)
        {
            // Trace: for <META NAME="MobilePayPlatform" CONTENT="a|b">, a newline, then <body>,
            // the newline is collapsed, text from the tag start through its '>' is kept, the
            // matched prefix is removed leaving CONTENT="a|b">, and the cut between the first and
            // last double quote returns a|b.
            html = regReplace.Replace(html, "><");
            System.Text.RegularExpressions.Match m = reg.Match(html);
            if (!m.Success)
                throw new ApplicationException("待解析数据中没有MobilePayPlatform的META标签");
            html = html.Substring(m.Index);
            // The +1 keeps the tag's own '>'; if no tag follows, eidx is 0, the text becomes empty
            // and the LastIndexOf cut below throws ArgumentOutOfRangeException.
            int eidx = html.IndexOf("><") + 1;

            html = html.Substring(0, eidx);

            html = html.Replace("\r", "");
            html = reg.Replace(html, "");
            html = html.Substring(html.IndexOf("\"") + 1);
            html = html.Substring(0, html.LastIndexOf("\""));
            return html;
        }

        /// <summary>
        /// 获取html内容
        /// </summary>
        /// <param name="stream">采用工具HttpPoster发起请求平台返回的输入流</param>
        /// <returns>响应html内容</returns>
        public static string getHtml(System.IO.Stream stream)
        {
            try
            {
                // StreamReader defaults to UTF-8 with byte-order-mark detection; any read failure
                // is rethrown with the original as inner exception.
                System.IO.StreamReader sr = new System.IO.StreamReader(stream);
                return sr.ReadToEnd();
            }
            catch (Exception e)
            {
                throw new Exception("获取平台响应数据出错", e);
            }
        }

        /// <summary>
        /// 分解metaText 返回各个value的键值对
        /// </summary>
        /// <param name="meta">要分解的meta字符串</param>
        /// <param name="splitStr">分隔符</param>
        /// <returns>分解后的字符串数组</returns>
        private static string[] splitMeta(string meta, string splitStr)
        {
            return meta.Split(new string[] { splitStr }, StringSplitOptions.None);
        }

        /// <summary>
        /// 获取响应中的signature的明文
        /// </summary>
        /// <param name="content">html</param>
        /// <returns></returns>
        public static string getPlain(string content)
        {
            // Example: "a|b|SIG" gives plain "a|b"; with no '|', LastIndexOf returns -1 and
            // Substring throws ArgumentOutOfRangeException.
            int eidx = content.LastIndexOf('|');
            string plain = content.Substring(0, eidx);
            log.debug("getPlain data: content=" + content + ",plain=" + plain);
            return plain;
        }

        /// <summary>
        /// 获取响应中的signature的密文
        /// </summary>
        /// <param name="content">html</param>
        /// <returns></returns>
        public static string getSign(string content)
        {
            // Uses the same last '|' as getPlain, so "a|b|SIG" gives "SIG"; with no '|' the index
            // becomes 0 and the whole content is returned.
            int sidx = content.LastIndexOf('|') + 1;
            string sign = content.Substring(sidx);
            log.info("getSign data: content=" + content + ",sign=" + sign);
            return sign;
        }
    }
}
