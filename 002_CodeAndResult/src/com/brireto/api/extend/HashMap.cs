using System;
using System.Collections;

namespace com.brireto.api.extend
{
    /// <summary>
    /// 封装Hashtable，以object的形式返回对象，以免出现强制类型转换的相关异常
    /// </summary>
    public class HashMap
    {
        private Hashtable ht = new Hashtable();

        /// <summary>
        /// 存储值
        /// </summary>
        /// <param name="key">key</param>
        /// <param name="value">value</param>
        public void put(object key, object value)
        {
            // Hashtable.Add throws on a key that is already present, so the old entry is removed
            // first and put always overwrites.
            if (ht.Contains(key))
                ht.Remove(key);
            ht.Add(key, value);
        }

        /// <summary>
        /// 获得值
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>object</returns>
        public object get(object key)
        {
            return ht[key];
        }

        /// <summary>
        /// 存储值
        /// </summary>
        /// <param name="map">HashMap key value hashMap</param>
        public void putAll(HashMap map)
        {
            foreach (DictionaryEntry entry in map.ht)
            {
                // Indexer assignment overwrites, so on a shared key the value from the other map
                // wins.
                ht[entry.Key] = entry.Value;
            }
        }

        public void putAll(Hashtable tab)
        {
            foreach (DictionaryEntry entry in tab)
            {
                ht[entry.Key] = entry.Value;
            }
        }

        /// <summary>
        /// 输出对应的Hashtable类型对象
        /// </summary>
        /// <returns>Hashtable</returns>
        public Hashtable toHashTable()
        {
            // This is a shallow copy: adding or removing keys on the result leaves this map
            // unchanged, but the value objects are shared.
            return (Hashtable)ht.Clone();
        }
    }
}
