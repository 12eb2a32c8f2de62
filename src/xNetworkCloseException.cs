/*
 * Exception deriving from xNetworkException; the parameterless constructor passes an empty
 * message, and the others forward their arguments.
 */
using System;

namespace AlsaVik
{
    public class xNetworkCloseException : xNetworkException
    {
        public xNetworkCloseException() : base("") { }
        public xNetworkCloseException(string Message) : base(Message) { }
        public xNetworkCloseException(string Message, Exception InnerException) : base(Message, InnerException) { }
    }
}
