/*
 * Helpers that accept only a System.Collections.Hashtable as the data object and throw a plain
 * Exception for anything else.
 */
using System;
using System.Collections;

namespace com.brireto.api.util
{
    /// <summary>
    /// 需要对某特定类型的数据集合操作的工具类
    /// </summary>

    public class DataUtil
    {
        /// <summary>
        /// 从给定的数据集合中获取指定字段值
        /// </summary>
        /// <param name="key">数据项Key</param>
        /// <param name="dataPanle">数据集合</param>
        /// <returns>当数据集合合法,且给定key项合法时返回对应的值,否则返回空字符串</returns>
        public static String getData(String key, Object dataPanle)
        {
            // null fails the is test and so throws like any other type.
            if (dataPanle is Hashtable)
            {
                Hashtable dpl = (Hashtable) dataPanle;
                Object dt = dpl[key];
                if (dt != null)
                {
                    if (dt is String)
                    {
                        return (String) dt;
                    }
                    else
                    {
                        // Non-string values come back through ToString, so an int 100 becomes
                        // "100".
                        return dt.ToString();
                    }
                }
                else
                {
                    return "";
                }
            }
            else
            {
                throw new Exception("数据集合只支持System.Collections.Hashtable");
            }
        }


        /// <summary>
        /// 将一个对象转为Hashtable对象
        /// </summary>
        /// <param name="dataPanel">被转化的对象</param>
        /// <returns>HashTable,当Object无法强制转为Hashtable时抛出异常.</returns>
        public static Hashtable getData(Object dataPanel)
        {
            Hashtable dtpnl = new Hashtable();
            if (dataPanel is Hashtable)
            {
                // The cast returns the caller's own table, not a copy. Mer2PlatUtils clones it
                // before changing fields, while PlainUtil.getResPlain removes sign from it
                // directly.
                dtpnl = (Hashtable)dataPanel;
            }
            else
            {
                throw new Exception("数据集合只支持System.Collections.Hashtable");
            }

            return dtpnl;
        }

    }
}
