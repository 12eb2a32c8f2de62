/*
 * Exception deriving from xNetworkException; the parameterless constructor passes an empty
 * message, and the others forward message and inner exception.
 */
using System;

namespace AlsaVik
{
    public class xNetworkOverPacketException : xNetworkException
    {
        public xNetworkOverPacketException() : base("") { }
        public xNetworkOverPacketException(string Message) : base(Message) { }
        public xNetworkOverPacketException(string Message, Exception InnerException) : base(Message, InnerException) { }
    }
}
