/*
 * Subtype of xNetworkException named for an unknown network order; its constructors only pass the
 * message and inner exception on.
 */
using System;

namespace AlsaVik
{
	public class xNetworkUnknownOrderException : xNetworkException
	{
		public xNetworkUnknownOrderException()
			:base("")
		{
		}

		public xNetworkUnknownOrderException(String Message)
			: base(Message)
		{
		}

		public xNetworkUnknownOrderException(String Message, Exception InnerException)
			: base(Message, InnerException)
		{
		}
	}
}
