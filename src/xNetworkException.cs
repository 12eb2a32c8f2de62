using System;

namespace AlsaVik
{
    public class xNetworkException : Exception
    {
        #region 생성자
        public xNetworkException()
            : base("")
        {

        }

        public xNetworkException(string Message)
            : base(Message)
        {

        }

        public xNetworkException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {

        }
        #endregion
    }

    public class xNetworkConnectException : xNetworkException
    {
        #region 생성자
        public xNetworkConnectException()
            : base("")
        {

        }

        public xNetworkConnectException(string Message)
            : base(Message)
        {

        }

        public xNetworkConnectException(string Message, Exception InnerException)
            : base(Message, InnerException)
        {

        }
        #endregion
    }
}
