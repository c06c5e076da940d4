/*
 * Converts between text and Base64, using code page 936 (GBK) for the byte form. decode restores
 * the right text only for data that was encoded with the same code page.
 */
using System;
using System.Text;

namespace com.brireto.api.common
{
    /// <summary>
    /// Base64类
    /// </summary>
    public sealed class Base64
    {
        /// <summary>
        /// Base64编码器
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String encode(String str)
        {
            byte[] encData = GBK.GetBytes(str);
            return Convert.ToBase64String(encData);

        }

        private static Encoding GBK = Encoding.GetEncoding(936);

        /// <summary>
        /// Base64解码器
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String decode(String str)
        {
            // Malformed input throws FormatException here; StringUtil.getExpandValue turns that
            // into ParameterCheckException.
            byte[] decData = Convert.FromBase64String(str);
            return GBK.GetString(decData);
        }
    }
}
