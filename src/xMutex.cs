using System.Threading;

namespace AlsaVik
{
	public class xMutex
	{
		private bool Lock;

		public xMutex(bool initiallyOwned)
		{
			Lock = initiallyOwned;
		}

		public bool WaitOne()
		{
			while (Lock == true)
				Thread.Sleep(0);

			lock(this)
            { 
                Lock = true;
            }

            return Lock;
		}

		public void ReleaseMutex ()
		{ 
            lock(this)
            { 
                Lock = false;
            }
		}
	}
}
