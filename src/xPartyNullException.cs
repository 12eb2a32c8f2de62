/*
 * Exception deriving from xPartyException; the parameterless constructor passes an empty message,
 * and the others forward their arguments.
 */
using System;

namespace AlsaVik
{
    public class xPartyNullException : xPartyException
    {
        public xPartyNullException() : base("") { }
        public xPartyNullException(string Message) : base(Message) { }
        public xPartyNullException(string Message, Exception InnerException) : base(Message, InnerException) { }
    }
}
