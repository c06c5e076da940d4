/*
 * String helpers used across the API: null-tolerant trimming and emptiness tests, UTF-8 URL
 * encoding, joining a LinkedHashMap into a plain string, and parsing delimited key/value text for
 * URL paths and the expand field.
 */
using System;
using System.Text;
using System.Collections;

using System.Web;
using com.brireto.api.extend;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.log;

namespace com.brireto.api.util
{
    /// <summary>
    /// 字符串工具类
    /// </summary>
    public class StringUtil
    {
        /// <summary>
        /// The logger is fetched once, when the class is first used.
        /// </summary>
        private static ILogger log = LogManager.getLogger();

        /// <summary>
        /// 去除对象两端的空白字符,具有安全性处理功能,当该入参为Null时返回空字符串
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static String trim(Object obj)
        {
            if (null == obj)
                return "";
            else
                return obj.ToString().Trim();
        }

        /// <summary>
        /// 判断字符串是否为空(String.Empty也认为为空),当此方法返回时说明可以认为str为空,反之则不为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isEmpty(String str)
        {
            // Whitespace-only strings count as empty, so "  " is empty.
            return null == str || "".Equals(str.Trim());
        }

        /// <summary>
        /// 判断字符串非为空,当此方法返回时说明可以认为str不为空,反之则为空
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool isNotEmpty(String str)
        {
            return !isEmpty(str);
        }

        /// <summary>
        /// 将字符进行URL编码,采用UTF8编码格式
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String encode(string str)
        {
            if (null == str)
                return "";
            else
            {
                // Spaces become "+" under HttpUtility's form encoding.
                return HttpUtility.UrlEncode(str, System.Text.Encoding.UTF8);
            }
        }

        /// <summary>
        /// 将LinkedHashMap对象中的key和val以&amp;的方式连接在一起组成串
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static String getPlainByAnd(LinkedHashMap map)
        {
            StringBuilder sb = new StringBuilder(128);

            ArrayList keyList = map.keyList();

            // Keys are cast to String, so a non-string key throws InvalidCastException.
            foreach (String key in keyList)
            {
                sb.Append(key).Append("=").Append(map.get(key)).Append("&");

            }

            // With keys a and b holding 1 and 2, the builder has "a=1&b=2&", and the trim below
            // leaves "a=1&b=2". An empty map leaves "", and Substring(0, -1) then throws
            // ArgumentOutOfRangeException.
            String plain = sb.ToString();
            //去掉最后一个"&"        
            plain = plain.Substring(0, plain.Length - 1);
            log.info("明文串：" + plain);

            return plain;
        }

        /// <summary>
        /// 将LinkedHashMap对象中的val以|的方式连接在一起组成串
        /// </summary>
        /// <param name="map"></param>
        /// <returns></returns>
        public static String getPlainByLine(LinkedHashMap map)
        {
            StringBuilder sb = new StringBuilder(128);

            ArrayList keyList = map.keyList();

            foreach (String key in keyList)
            {
                sb.Append(map.get(key)).Append("|");
            }

            // Same trailing-separator trim: values 1 and 2 give "1|2". Keys are dropped, and an
            // empty map throws the same way.
            String plain = sb.ToString();
            //去掉最后有一个"|"        
            plain = plain.Substring(0, plain.Length - 1);
            log.debug("明文串：" + plain);

            return plain;
        }

        /// <summary>
        /// 以指定分隔符分解字符串.分隔后会去掉两端空白
        /// </summary>
        /// <param name="str">被分解的字符串,例:a=b,c=d</param>
        /// <param name="split">分隔符号,例:,</param>         
        /// <returns>
        /// 
        /// </returns>
        public static HashMap getCompartKeyAndVal(String str, String split)
        {
            HashMap hm = new HashMap();
            if (isNotEmpty(str))
            {
                // RemoveEmptyEntries drops the empty piece after a trailing separator, as in
                // Const.UMPAYSTIE_URLS.
                String[] exp = str.Split(new String[] { split }, StringSplitOptions.RemoveEmptyEntries);
                if (exp != null && exp.Length > 0)
                {
                    for (int i = 0; i < exp.Length; i++)
                    {
                        if (isNotEmpty(exp[i]))
                        {
                            // Empty pieces are removed before the length check, so "a==b" is kept
                            // as a mapped to b. "a=" (one piece) and "a=b=c" (three pieces) are
                            // skipped without error.
                            String[] values = exp[i].Split(new String[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (null != values && values.Length == 2)
                            {
                                // Both sides are trimmed, so " a = b " stores a and b.
                                hm.put(trim(values[0]), trim(values[1]));
                            }
                        }
                    }
                }
            }

            return hm;
        }

        /// <summary>
        /// 根据特殊数据丢集合获取可携带的扩展字段,如果out字段存在特殊字符时,平台会将该字段转码发送给网关,商户必须Base64解码out字段
        /// </summary>
        /// <param name="expand">扩展字段串</param>
        /// <returns></returns>
        public static HashMap getExpandValue(String expand)
        {
            HashMap hm = new HashMap();
            if (isNotEmpty(expand))
            {
                // Entries are split on ';' and then on ':'. Neither character belongs to the
                // Base64 alphabet, so splitting never cuts an encoded value.
                String[] exp = expand.Split(new String[]{";"},StringSplitOptions.RemoveEmptyEntries);
                if (exp != null && exp.Length > 0)
                {
                    for (int i = 0; i < exp.Length; i++)
                    {
                        // An entry with no ':' or with more than two pieces is skipped without
                        // error.
                        String[] values = exp[i].Split(new String[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                        if (null != values && values.Length == 2)
                        {
                            String key = values[0];
                            String val = values[1];                         
                            try
                            {
                                // Values are Base64-decoded as GBK text; a malformed value becomes
                                // ParameterCheckException, and the original error is not kept.
                                hm.put(key,Base64.decode(val));
                            }
                            catch (Exception)
                            {
                                throw new ParameterCheckException("expand字段值异常,请检查!");                                
                            }
                        }
                    }
                }
            }
            return hm;
        }

    }
}
