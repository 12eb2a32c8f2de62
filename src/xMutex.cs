/*
 * Lock that cannot be re-entered, built on a bool flag guarded by Monitor on this instance.
 */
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

		/// <summary>
		/// Waits while the flag is set, then claims it, so it always returns true; a second call by
		/// the holder blocks until some thread releases.
		/// </summary>
		public bool WaitOne()
		{
			lock(this)
            { 
				while (Lock == true)
					Monitor.Wait(this);

                Lock = true;
            }

            return Lock;
		}

		public void ReleaseMutex ()
		{ 
            lock(this)
            { 
                Lock = false;
                // Wakes one waiter, which checks the flag again before it claims the lock.
                Monitor.Pulse(this);
            }
		}
	}
}
