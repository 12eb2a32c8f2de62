/*
 * Exception types for web-result failures and network timeouts. Each offers a constructor with no
 * message, one with a message, and one that wraps an inner exception. The timeout type derives
 * from xNetworkException, so handlers that catch that base type also catch timeouts.
 */
using System;

namespace AlsaVik
{	
    public class xWebResultException : Exception
    {
        /// <summary>
        /// Passes an empty message, not null.
        /// </summary>
        public xWebResultException()
            : base(string.Empty)
        {
        }

        public xWebResultException(string Message)
            : base(Message)
        {
        }

        public xWebResultException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }

    }

    public class xNetworkTimeOutException : xNetworkException
    {
        public xNetworkTimeOutException()
            : base(string.Empty)
        {
        }

        public xNetworkTimeOutException(string Message)
            : base(Message)
        {
        }

        public xNetworkTimeOutException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {
        }

    }

}
