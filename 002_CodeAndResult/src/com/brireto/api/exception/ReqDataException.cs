using System;

namespace com.brireto.api.exception
{
    /// <summary>
    /// 请求数据异常
    /// </summary>
    public class ReqDataException : ApplicationException
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ReqDataException()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public ReqDataException(string message)
            : base(message)
        {


        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public ReqDataException(string message, Exception ex)
            : base(message, ex)
        {

        }
    }
}
