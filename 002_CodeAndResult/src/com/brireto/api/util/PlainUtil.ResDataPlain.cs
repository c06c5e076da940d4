/*
 * Splits a reply table into its signature and the plain string that was signed. The sign entry is
 * taken out, the remaining non-null entries are copied into a LinkedHashMap, and
 * StringUtil.getPlainByAnd joins them as key=value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.brireto.api.extend;
using com.brireto.api.common;
using com.brireto.api.log;

namespace com.brireto.api.util
{
    /// <summary>
    /// 生成明文或者签名的类
    /// </summary>

    public partial class PlainUtil
    {
        private static ILogger log = LogManager.getLogger();

        /// <summary>
        /// 解析返回数据出明文和签名
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static Hashtable getResPlain(Object obj)
        {
            Hashtable retHt = new Hashtable();
            //获得Hashtable对象.
            Hashtable ht = DataUtil.getData(obj);

            String sign = ht[Const.SIGN].ToString();
            // DataUtil.getData returns the caller's table itself, so this removal also drops sign
            // from the caller's data. A table without sign has already thrown
            // NullReferenceException on the line above.
            ht.Remove(Const.SIGN);
            //转换成LinkedHashMap并去掉sign字段
            LinkedHashMap map = getMap(ht);

            //生成明文
            String plain = StringUtil.getPlainByAnd(map);


            log.debug("明文串：" + plain);

            retHt.Add(Const.PLAIN, plain);
            retHt.Add(Const.SIGN, sign);

            return retHt;


        }

        private static LinkedHashMap getMap(Hashtable ht)
        {
            log.info("从请求数据中获得的data数据域,值为：" + ht);
            LinkedHashMap map = new LinkedHashMap();
            Object[] hashTableKeyArray = new Object[ht.Keys.Count];
            // The order follows Hashtable enumeration, which is neither sorted nor insertion
            // order, so the field order of the plain string is whatever the hash layout gives.
            ht.Keys.CopyTo(hashTableKeyArray, 0);
            Object obj_temp;
            foreach (Object obj_key in hashTableKeyArray)
            {
                log.info("key=" + obj_key + ",value=" + ht[obj_key]);
                if (Const.SIGN.Equals(obj_key))
                {
                    continue;
                }
                obj_temp = ht[obj_key];
                if (obj_temp != null)
                {
                    map.put(obj_key, obj_temp);
                }
            }
            log.info("从请求数据中获得的data数据域,不为空的值为：" + map.ToString());
            return map;

        }
    }
}
