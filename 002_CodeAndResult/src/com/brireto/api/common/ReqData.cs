using System;
using System.Collections;
using com.brireto.api.extend;

namespace com.brireto.api.common
{
    /// <summary>
    /// 请求数据对象
    /// </summary>
    public class ReqData
    {
        private String url;
        /// <summary>
        /// 明文
        /// </summary>
        private String plain;
        /// <summary>
        /// 签名
        /// </summary>
        private String sign;


        /// <summary>
        /// 请求数据的字段的符合HashMap
        /// </summary>
        private HashMap field = new HashMap();

        /// <summary>
        /// 创建请求对象,例创建一个ReqData rd=new ReqData();
        /// </summary>
        public ReqData()
        {

        }


        /// <summary>
        /// 以请求的URL创建一个新的请求对象,例ReqData rd=new ReqData(url)
        /// </summary>
        /// <param name="url">请求访问的URL</param>
        public ReqData(String url)
        {
            // Only the URL is set. The field map stays empty until PutAll is called.
            this.url = url;
        }

        /// <summary>
        /// 以请求的URL和请求的字段列表创建请求对象
        /// </summary>
        /// <param name="url">请求访问的URL</param>
        /// <param name="field">请求的字段列表</param>
        public ReqData(String url, HashMap field)
        {
            this.url = url;
            // The passed map is not kept. Its entries are put into the map this instance created
            // itself.
            this.field.putAll(field);
        }




        /// <summary>
        /// 获取或设置请求访问的URL
        /// </summary>
        public String Url
        {
            set { this.url = value; }
            get { return url; }
        }

        /// <summary>
        /// 获取请求访问的字段HashTable
        /// </summary>
        public Hashtable Field
        {
            // Callers get a Hashtable rather than the internal HashMap. Add fields through PutAll.
            get { return field.toHashTable(); }
        }

        /// <summary>
        /// 设置请求的字段
        /// </summary>
        /// <param name="hasmap"></param>
        public void PutAll(HashMap hasmap)
        {
            // Entries are added to what is already there. No member of this class removes a field.
            field.putAll(hasmap);
        }

        /// <summary>
        /// 获取或设置明文格式
        /// </summary>
        public String Plain
        {
            // Plain and Sign are plain stored values. Nothing here derives them from Field, so the
            // caller must keep them consistent with it.
            set
            {
                this.plain = value;
            }
            get
            {
                return plain;
            }
        }
        /// <summary>
        /// 获取或设置签名格式
        /// </summary>
        public String Sign
        {
            set
            {
                this.sign = value;
            }
            get
            {
                return sign;
            }
        }
    }
}
