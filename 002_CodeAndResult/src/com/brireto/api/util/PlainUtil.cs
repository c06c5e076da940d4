/*
 * Builds the sorted key=value strings that requests are signed over and that responses are checked
 * against. Request objects become a Hashtable via DataUtil.getData. Their keys are sorted and
 * joined with '&'. origPlain and merNotifyPlain also pass a second string to SignUtil.sign and
 * return the sent string under Const.PLAIN and the signature under Const.SIGN, while conMeta
 * returns only the plain string. getResPlain parses a platform response into a map and adds the
 * sorted string without signature fields so it can be verified.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using com.brireto.api.common;
using com.brireto.api.exception;
using com.brireto.api.log;
using System.Web;

namespace com.brireto.api.util
{
    /// <summary>
	/// 类名称：PlainUtil
	/// 类描述：明文生成类
	/// </summary>
    public partial class PlainUtil
    {
        private static ILogger log_ = LogManager.getLogger();

        /// <summary>
        /// 建立明文串
        /// </summary>
        /// <returns>校验后的请求数据对象Hashtable</returns>
        public static Hashtable makePlain(object obj)
        {
            // The map must hold Const.MER_ID; origPlain trims that value to choose the private key
            // used for signing.
            Hashtable reqMap = DataUtil.getData(obj);

            Hashtable outmap = origPlain(reqMap);

            log_.info("PlainUtil.origPlain 返回的map为:" + outmap.ToString());
            return outmap;
        }

        /// <summary>
        /// 建立明文串
        /// </summary>
        /// <param name="b">调用商户通知方法时为true，调用对账查询方法时为false</param>
        /// <returns>校验后的请求数据对象Hashtable</returns>
        public static Hashtable notifyPlain(object obj, bool b)
        {
            // This empty table is always replaced: true yields a plain string and signature, false
            // only the plain string.
            Hashtable outmap = new Hashtable();
            Hashtable reqMap = DataUtil.getData(obj);
            if (b)
            {
                log_.info("调用merNotifyPlain(reqMap)");
                outmap = merNotifyPlain(reqMap);
            }
            else
            {
                log_.info("调用conMeta(reqMap)");
                outmap = conMeta(reqMap);
            }

            return outmap;
        }

        /// <summary>
        /// 平台返回响应信息明文获取
        /// </summary>
        /// <param name="res">响应明文</param>
        /// <returns></returns>
        public static Hashtable getResPlain(string res)
        {
            //分割平台返回的响应内容键值对
            string[] tempStrs = null;
            Hashtable strmap = new Hashtable();
            Hashtable tempMap = new Hashtable();
            try
            {
                // Each segment is split only at its first '=', so Base64 values ending in '='
                // survive; a key repeated in the response makes Hashtable.Add throw, which the
                // catch turns into ParameterCheckException.
                tempStrs = res.Split('&');
                for (int i = 0; i < tempStrs.Length; i++)
                {
                    tempMap = split(tempStrs[i], 2);
                    foreach (System.Collections.DictionaryEntry de in tempMap)
                    {
                        strmap.Add(de.Key, de.Value);
                    }
                }
                tempStrs = new string[strmap.Keys.Count];
                strmap.Keys.CopyTo(tempStrs, 0);
                // The plain text is rebuilt in key order, not response order: "b=2&a=1" yields
                // "a=1&b=2".
                Array.Sort(tempStrs);
                StringBuilder tempPlain = new StringBuilder();
                for (int i = 0; i < tempStrs.Length; i++)
                {
                    // StartsWith drops every key beginning with the Const.SIGN text, not only an
                    // exact match; those fields stay in the map but are left out of the signed
                    // text.
                    if (!tempStrs[i].StartsWith(Const.SIGN))
                    {
                        tempPlain.Append(tempStrs[i]).Append("=").Append(strmap[tempStrs[i]]).Append("&");
                    }
                }
                string orgplain = tempPlain.ToString();
                // Removes the trailing '&'; if every key was dropped the builder is empty,
                // Substring(0, -1) throws and the whole response is reported as unparseable.
                orgplain = orgplain.Substring(0, orgplain.Length - 1);
                strmap.Add(Const.PLAIN, orgplain);
                log_.info("平台返回信息解析获得的map为：" + strmap.ToString());
                return strmap;
            }
            catch (Exception ex)
            {
                throw new ParameterCheckException("平台返回信息" + res + "解析异常", ex);
            }
        }

        /// <summary>
        /// Unlike getResPlain, keeps segments in their given order and appends each raw segment
        /// instead of a sorted rebuild; signature-prefixed segments are still parsed into the map.
        /// </summary>
        private static Hashtable resPlain(string[] str)
        {
            Hashtable map = new Hashtable();
            Hashtable temp = new Hashtable();
            StringBuilder orgPlain = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                if (!str[i].StartsWith(Const.SIGN))
                {
                    orgPlain.Append(str[i]).Append("&");
                }
                temp = split(str[i], 2);
                foreach (System.Collections.DictionaryEntry de in temp)
                {
                    map.Add(de.Key, de.Value);
                }
            }
            string tempPlain = orgPlain.ToString();
            tempPlain = tempPlain.Substring(0, tempPlain.Length - 1);
            map.Add(Const.PLAIN, tempPlain);
            log_.info("平台返回信息解析获得的map为：" + map.ToString());
            return map;
        }

        /// <summary>
        /// Splits on every '=', so "k" gives an empty value, "k=v" a pair, and a segment with more
        /// than one '=' throws ParameterCheckException.
        /// </summary>
        private static Hashtable split(string s)
        {
            Hashtable tmap = new Hashtable();
            string[] strArray = null;
            try
            {
                strArray = s.Split('=');
            }
            catch (Exception e)
            {
                log_.info("分解平台返回信息" + s + "发生异常！" + e);
            }
            if (strArray.Length == 1)
            {
                tmap.Add(strArray[0], "");
            }
            else if (strArray.Length == 2)
            {
                tmap.Add(strArray[0], strArray[1]);
            }
            else
            {
                throw new ParameterCheckException("分解平台返回信息" + s + "发生异常");
            }
            return tmap;
        }
        private static Hashtable split(string s, int limit)
        {
            Hashtable tmap = new Hashtable();
            string[] strArray = null;
            try
            {
                // With limit 2 the result has one or two parts, so "k=a=b" becomes key "k" and
                // value "a=b", and the else branch is reached only for a larger limit.
                strArray = s.Split(new char[] { '=' }, limit);
            }
            catch (Exception e)
            {
                log_.info("分解平台返回信息" + s + "发生异常！" + e);
            }
            if (strArray.Length == 1)
            {
                tmap.Add(strArray[0], "");
            }
            else if (strArray.Length == 2)
            {
                tmap.Add(strArray[0], strArray[1]);
            }
            else
            {
                throw new ParameterCheckException("分解平台返回信息" + s + "发生异常");
            }
            return tmap;
        }

        /// <summary>
        /// 构造查询请求明文
        /// </summary>
        /// <param name="map">checkGateWayParam()返回的Map对象</param>
        /// <returns>请求明文</returns>
        private static Hashtable conMeta(Hashtable map)
        {

            // CopyTo into a string array needs every key to be a string; otherwise it throws
            // InvalidCastException outside the try block.
            string[] keys = new string[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            Array.Sort(keys);
            string plain = null;
            string key = null;
            string value = null;
            StringBuilder tmpstr = new StringBuilder();

            try
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    key = keys[i];
                    // A null value makes ToString throw, and the catch names the failing key;
                    // values are not URL-encoded here and signature-prefixed keys are skipped.
                    value = map[key].ToString();
                    if (!key.StartsWith(Const.SIGN))
                    {
                        tmpstr.Append(key).Append("=").Append(value).Append("&");
                    }
                }
                plain = tmpstr.ToString();
                // An empty map, or one holding only signature keys, leaves the string empty, so
                // this Substring throws and is reported as ParameterCheckException.
                plain = plain.Substring(0, plain.Length - 1);
                log_.info("请求数据获得的明文串为：" + plain);
            }
            catch (Exception ex)
            {
                log_.info("进行字段规则校验发生异常" + ex);
                throw new ParameterCheckException("请求字段" + key + "在进行规则校验发生异常");
            }
            Hashtable outmap = new Hashtable();
            outmap.Add(Const.PLAIN, plain);
            return outmap;
        }

        /// <summary>
        /// 构造通知请求明文和密文
        /// </summary>
        /// <param name="map">checkGateWayParam()返回的Map对象</param>
        /// <returns>请求明文</returns>
        private static Hashtable merNotifyPlain(Hashtable map)
        {

            object[] keys = new object[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            // Sorting object keys relies on their IComparable implementation; keys of mixed types
            // throw InvalidOperationException outside the try block.
            Array.Sort(keys);
            string plain = null;
            string encryptPlain = null;
            string key = null;
            string value = null;
            StringBuilder tmpstr = new StringBuilder();
            StringBuilder tmpEnstr = new StringBuilder();
            try
            {
                for (int i = 0; i < keys.Length; i++)
                {
                    key = keys[i].ToString();
                    value = map[key].ToString();
                    // Const.SIGN_TYPE goes only into the sent string; every other key goes into
                    // both, including signature-prefixed ones, since none are skipped here. The
                    // signed text is thus the sent text minus the sign-type pair.
                    if (Const.SIGN_TYPE.Equals(key))
                    {
                        tmpstr.Append(key).Append("=").Append(value).Append("&");
                    }
                    else
                    {
                        tmpstr.Append(key).Append("=").Append(value).Append("&");
                        tmpEnstr.Append(key).Append("=").Append(value).Append("&");
                    }
                }
            }
            catch (Exception ex)
            {
                log_.info("进行字段规则校验发生异常" + ex);
                throw new ParameterCheckException("请求字段" + key + "在进行规则校验发生异常");
            }
            Hashtable outmap = new Hashtable();
            string sign;
            try
            {
                plain = tmpstr.ToString();
                plain = plain.Substring(0, plain.Length - 1);
                log_.info("请求数据获得的编码明文串为：" + plain);
                encryptPlain = tmpEnstr.ToString();
                encryptPlain = encryptPlain.Substring(0, encryptPlain.Length - 1);
                log_.info("请求数据获得的加密明文串为：" + encryptPlain);
                // The signature covers encryptPlain, not plain; any signing failure, such as a
                // missing key file, is rethrown with its message.
                sign = SignUtil.sign(encryptPlain, StringUtil.trim(map[Const.MER_ID]));
                log_.info("请求数据获得的加密串为：" + sign);
            }
            catch (Exception e)
            {
                log_.info("明文串在使用私钥进行加密处理时发生异常" + e);
                throw new ParameterCheckException("明文串在使用私钥进行加密处理时发生异常" + e.Message);
            }
            outmap.Add(Const.PLAIN, plain);
            outmap.Add(Const.SIGN, sign);
            return outmap;
        }

        /// <summary>
        /// 构造表单提交请求明文和密文
        /// </summary>
        /// <param name="map">checkGateWayParam()返回的Map对象</param>
        /// <returns>请求明文和密文</returns>
        private static Hashtable origPlain(Hashtable map)
        {
            object[] keys = new object[map.Keys.Count];
            map.Keys.CopyTo(keys, 0);
            Array.Sort(keys);
            string plain = null;
            string encryptPlain = null;
            string key = null;
            string value = null;
            string encodeValue = null;
            StringBuilder tmpstr = new StringBuilder();
            StringBuilder tmpEnstr = new StringBuilder();

            try
            {

                for (int i = 0; i < keys.Length; i++)
                {
                    key = keys[i].ToString();
                    value = map[key].ToString();
                    if (Const.SIGN_TYPE.Equals(key))
                    {
                        tmpstr.Append(key).Append("=").Append(value).Append("&");
                    }
                    else
                    {
                        // Only the sent string carries URL-encoded values: "a b&c" appears as
                        // "a+b%26c" in plain but as "a b&c" in encryptPlain, so the signature
                        // matches the decoded values.
                        encodeValue = HttpUtility.UrlEncode(value,Encoding.UTF8);
                        tmpstr.Append(key).Append("=").Append(encodeValue).Append("&");
                        tmpEnstr.Append(key).Append("=").Append(value).Append("&");
                    }
                }
            }
            catch (Exception e)
            {
                log_.info(key + "进行字段规则校验发生异常" + e);
                throw new ParameterCheckException("请求字段" + key + "在进行规则校验发生异常");
            }
            Hashtable outmap = new Hashtable();
            string sign;
            try
            {
                plain = tmpstr.ToString();
                plain = plain.Substring(0, plain.Length - 1);
                log_.info("请求数据获得的编码明文串为：" + plain);
                encryptPlain = tmpEnstr.ToString();
                encryptPlain = encryptPlain.Substring(0, encryptPlain.Length - 1);
                log_.info("请求数据获得的加密明文串为：" + encryptPlain);
                // An empty map already failed at the Substring above; here the trimmed
                // Const.MER_ID value picks the key file, as in merNotifyPlain.
                sign = SignUtil.sign(encryptPlain, StringUtil.trim(map[Const.MER_ID]));
                log_.info("请求数据获得的加密串为：" + sign);
            }
            catch (Exception e)
            {
                log_.info("明文串进行加密处理时发生异常" + e);
                throw new ParameterCheckException("明文串在进行加密处理发生异常" + e.Message);
            }
            outmap.Add(Const.PLAIN, plain);
            outmap.Add(Const.SIGN, sign);
            return outmap;
        }
    }
}
