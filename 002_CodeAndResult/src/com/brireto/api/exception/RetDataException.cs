using System;

namespace com.brireto.api.exception
{
    /// <summary>
    /// 响应数据异常
    /// </summary>
   public class RetDataException:ApplicationException
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public RetDataException()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public RetDataException(string message)
            : base(message)
        {


        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public RetDataException(string message, Exception ex)
            : base(message, ex)
        {

        }
    }
}
