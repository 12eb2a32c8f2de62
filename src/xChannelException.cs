/*
 * Exception type for channel errors; the parameterless form passes an empty message.
 */
using System;

namespace AlsaVik
{
	public class xChannelException : Exception
	{
		public xChannelException()
			:base("")
		{
		}

		public xChannelException(String Message)
			: base(Message)
		{
		}

		public xChannelException(String Message, Exception InnerException)
			: base(Message, InnerException)
		{
		}

	}
}
