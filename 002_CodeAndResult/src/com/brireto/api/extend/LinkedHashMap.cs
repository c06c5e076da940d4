/*
 * Map that keeps keys in insertion order by pairing a Hashtable for lookups with an ArrayList for
 * order. StringUtil.getPlainByAnd and getPlainByLine walk keyList to build plain strings in that
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;

namespace com.brireto.api.extend
{
    /// <summary>
    /// 该类实现类似Java LinkedHashMap功能
    /// </summary>

    public class LinkedHashMap
    {

        private Hashtable ht = new Hashtable();
        private ArrayList al = new ArrayList();

       public   LinkedHashMap()
        {

        }

        public void put(Object key, Object value)
        {
            // Putting an existing key removes it first, so an update moves the key to the end of
            // the order.
            if (ht.Contains(key))
            {
                ht.Remove(key);
                al.Remove(key);
            }
            ht.Add(key, value);
            al.Add(key);
        }

        public Object get(Object key)
        {
            return ht[key];
        }

        public ArrayList keyList()
        {
            // Returns the internal list itself, so changes to it alter the map's order.
            return al;
        }

        public Hashtable toHashTable()
        {
            Hashtable retHt = (Hashtable)ht.Clone();
            return retHt;
        }

        public String toString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < al.Count; i++)
            {
                if (i > 0)
                    sb.Append("&");
                sb.Append(al[i]).Append("=").Append(ht[al[i]]);

            }
            return sb.ToString();
        }

    }
}
