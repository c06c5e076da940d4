using System;

namespace com.brireto.api.exception
{
    /// <summary>
    /// 参数校验异常
    /// </summary>
   public class ParameterCheckException : ApplicationException
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ParameterCheckException()
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        public ParameterCheckException(string message)
            : base(message)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public ParameterCheckException(string message, Exception ex)
            : base(message, ex)
        {

        }
    }
}
