/*
 * Exception subtype whose constructors pass their arguments to Exception; the parameterless one
 * passes an empty message.
 */
using System;

namespace AlsaVik
{
	public class xPartyException : Exception
	{
		public xPartyException()
			:base("")
		{
		}

		public xPartyException(String Message)
			: base(Message)
		{
		}

		public xPartyException(String Message, Exception InnerException)
			: base(Message, InnerException)
		{
		}

	}
}
