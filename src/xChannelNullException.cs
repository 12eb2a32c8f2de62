/*
 * Exception deriving from xChannelException; the parameterless constructor passes an empty
 * message, and the others forward their arguments.
 */
using System;

namespace AlsaVik
{
    public class xChannelNullException : xChannelException
    {
        public xChannelNullException() : base("") { }
        public xChannelNullException(string Message) : base(Message) { }
        public xChannelNullException(string Message, Exception InnerException) : base(Message, InnerException) { }
    }
}
