/*
 * Traces calls by scope. Creating an xTrace logs an entry line for the calling method, and Dispose
 * logs the matching exit line with the elapsed time; both lines are indented by a nesting depth
 * kept for each thread. Lines go into a shared static queue capped at MaxLogSize, which
 * DumpConsole or DumpFile empties. Each open trace stays in sActives until it is disposed, and a
 * background thread started by the first constructor wakes each second to scan that list and prune
 * sThreads. Nearly every step catches and discards its exceptions.
 */
using System;
using System.Text;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;

namespace AlsaVik
{
	public class xTrace : IDisposable
	{
		/// <summary>
		/// Record for one thread; Layer counts the traces currently open on that managed thread.
		/// </summary>
		public class xThread
		{
			public Thread Thread
			{
				get;
				set;
			} 
			public int Layer
			{
				get;
				set;
			} 

			public xThread(Thread thread)
			{
				Thread = thread;
				Layer = 0;
			}
		}

		/// <summary>
		/// Entry in sActives recording when an open trace began, in xTime.Now units.
		/// </summary>
		public class xActive
		{
			public double CreateTime
			{
			    get;
			    set;
			}
			public int ID
			{
			    get;
			    set;
			} 

		    public xActive(double create_time, int id)
		    {
		        CreateTime = create_time;
		        ID = id;
		    }
		}
		private static int sMaxLogSize = 10000;
		/// <summary>
		/// Oldest lines are dropped once the queue exceeds this count; lowering it does not trim
		/// the queue at once, because each Enqueue drops only one line.
		/// </summary>
		public static int MaxLogSize
		{
			get
			{
                Monitor.Enter(sMessages);
                int value = sMaxLogSize;
                Monitor.Exit(sMessages);
				return value;
			}
			set
			{
                Monitor.Enter(sMessages);
                sMaxLogSize = value;
                Monitor.Exit(sMessages);
			}
		}

		/// <summary>
		/// Age in xTime.Now units after which ThreadCheckTime treats an open trace as slow.
		/// </summary>
		private static double sSlowFuncDelayTime = 1; 
		public static double SlowFuncDelayTime
		{
			get
			{
				Monitor.Enter(sMessages);
                double value = sSlowFuncDelayTime;
				Monitor.Exit(sMessages);
				return value;
			}
			set
			{
				Monitor.Enter(sMessages);
				sSlowFuncDelayTime = value;
                Monitor.Exit(sMessages);
			}
		}


		/// <summary>
		/// Shared log buffer; it is also the object the two settings above lock on.
		/// </summary>
		protected static Queue<string> sMessages = new Queue<string>();
		protected static Dictionary<long, xActive> sActives = new Dictionary<long, xActive>();

		/// <summary>
		/// Keyed by ManagedThreadId; an entry is added per thread and is removed only when its
		/// value is null.
		/// </summary>
		private static Dictionary<int, xThread> sThreads = new Dictionary<int, xThread>();
		private static Thread sThread;

		/// <summary>
		/// Next trace ID; it is taken and incremented under a lock on sActives.
		/// </summary>
		private static int sID = 0;

		private int ID;
		private double CreateTime; 
		private bool IsDispose = false;
		 
		public static void Clear()
		{
			xEntity.Lock(sMessages);
			try
			{
				sMessages.Clear();
			}
			catch (Exception)
			{
			}
			finally
			{
				xEntity.Unlock(sMessages);
			} 
		} 

		public static void DumpConsole()
		{
			xEntity.Lock(sMessages);
			try
			{
				while (sMessages.Count > 0)
					Console.WriteLine(sMessages.Dequeue());
			}
			catch (Exception)
			{
			}
			finally
			{
				xEntity.Unlock(sMessages);
			} 
		}

		/// <summary>
		/// Writes a banner with the UTC time and the title, then moves every queued line into
		/// trace.log, relative to the working directory. Nothing is written when the queue is
		/// empty.
		/// </summary>
		public static void DumpFile(string title)
		{ 
			xEntity.Lock(sMessages);
			try
			{
				int count = sMessages.Count;
				if (count > 0)
				{
					using (FileStream fs = new FileStream("trace.log", FileMode.Append))
					{
						using (StreamWriter writer = new StreamWriter(fs, Encoding.UTF8))
						{
							writer.WriteLine("------------------------------------------------------------------");
							writer.WriteLine(DateTime.UtcNow + "\r\n" + title);
							writer.WriteLine("------------------------------------------------------------------");

							while (count > 0)
							{
								writer.WriteLine(sMessages.Dequeue());
								count = sMessages.Count;
							}

							writer.Flush();
							writer.Close();
						}

						fs.Close();
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				xEntity.Unlock(sMessages);
			} 
		} 

		public static void DumpDB(string title)
		{
		} 

		/// <summary>
		/// The thread must be registered before AddLayer runs; otherwise the lookup in AddLayer
		/// throws and the depth falls back to 0.
		/// </summary>
		public xTrace()
		{ 
			try
			{
				lock (sThreads)
				{
					if (sThread == null)
					{
						sThread = new Thread(ThreadCheckTime);
						sThread.IsBackground = true;
						sThread.Start();
					}
				}

				int thread_id = Thread.CurrentThread.ManagedThreadId;

				xEntity.Lock(sThreads);
				try
				{ 	
					if (sThreads.ContainsKey(thread_id) == false)
						sThreads[thread_id] = new xThread(Thread.CurrentThread);
				}
				catch (Exception)
				{
				}
				finally
				{
					xEntity.Unlock(sThreads);
				}

				string layer = "";
				// AddLayer returns the depth before it increments. The outermost trace gets 0 tabs
				// and leaves Layer at 1; on dispose, SubLayer returns 0 again, so the entry and
				// exit lines line up.
				int num = AddLayer(thread_id);
				for (int i = 0 ; i < num ; ++i)
					layer += "\t";

				lock (sActives)
				{
					ID = sID++;
				}

				// frames[1] is the method that called this constructor, so the entry line names
				// the traced method.
				StackTrace stack = new StackTrace (true);
				StackFrame[] frames = stack.GetFrames(); 

				// Pads the ID to 10 digits and the thread id to 5, then adds the tabs and a
				// greater-than sign that marks an entry line.
				string msg = ID.ToString("d10") + ":" + xTime.GmtNow_ToString() + ":" + thread_id.ToString("d05") + layer + ">";
				msg += frames[1].GetMethod().ReflectedType.Name + "::" + frames[1].GetMethod().Name; 
				CreateTime = xTime.Now();
				Enqueue(msg);

				xEntity.Lock(sActives);
				try
				{ 
					sActives[ID] = new xActive(CreateTime, ID);
				}
				catch (Exception)
				{
				}
				finally
				{
					xEntity.Unlock(sActives);
				} 
			}
			catch (Exception)
			{
			}
		}

		~xTrace()
		{ 
			Dispose(false);
		} 

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an explicit Dispose logs the exit line and removes the sActives entry. A finalizer
		/// run only marks the object disposed, so a trace that is never disposed stays in sActives
		/// and keeps its thread's depth raised.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (IsDispose == true)
				return;

			try
			{
				if (disposing == true)
				{ 
					int thread_id = Thread.CurrentThread.ManagedThreadId;

					double elapsed_time = xTime.Now() - CreateTime;

					string layer = "";
					int num = SubLayer(thread_id);
					for (int i = 0 ; i < num ; ++i)
						layer += "\t"; 

					StackTrace stack = new StackTrace (true);
					StackFrame[] frames = stack.GetFrames();

					string msg = ID.ToString("d10") + ":" + xTime.GmtNow_ToString() + ":" + thread_id.ToString("d05") + layer + "<";
					// frames[2] skips Dispose(bool) and Dispose() to reach the method that
					// disposed the trace. This assumes the trace is disposed on the thread that
					// created it, in reverse order of creation.
					msg += frames[2].GetMethod().ReflectedType.Name + "::" + frames[2].GetMethod().Name + "=>" + elapsed_time;

					Enqueue(msg);
				
					xEntity.Lock(sActives);
					try
					{ 
						sActives.Remove(ID);
					}
					catch
					{
					}
					finally
					{
						xEntity.Unlock(sActives);
					} 
				}
			}
			catch (Exception)
			{
			}
			 
			IsDispose = true;
		}

		/// <summary>
		/// After each add, drops the oldest line if the count is over sMaxLogSize, so the queue
		/// grows by at most one past the limit and never stays there.
		/// </summary>
		public static void Enqueue(string message)
		{
			xEntity.Lock(sMessages);
			try
			{
				sMessages.Enqueue(message);
				if (sMessages.Count > sMaxLogSize)
					sMessages.Dequeue();
			}
			catch (Exception)
			{
			}
			finally
			{ 
				xEntity.Unlock(sMessages);
			}
		}

		public int AddLayer(int thread_id)
		{
			xEntity.Lock(sThreads);
			try
			{
				xThread thread = sThreads[thread_id];
				return thread.Layer++;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				xEntity.Unlock(sThreads);
			}
		}

		public int SubLayer(int thread_id)
		{
			xEntity.Lock(sThreads);
			try
			{
				xThread thread = sThreads[thread_id];
				return --thread.Layer;
			}
			catch (Exception)
			{
				return 0;
			}
			finally
			{
				xEntity.Unlock(sThreads);
			}
		}
		/// <summary>
		/// Every second, walks the open traces and stops at the first one older than
		/// sSlowFuncDelayTime or after ten entries.
		/// </summary>
		public void ThreadCheckTime()
		{
			while (true)
			{
				Thread.Sleep(1000);

				double now = xTime.Now();

				bool print_log = false;
					
				xEntity.Lock(sActives);
				try
				{ 
					int num = 0;

					foreach (xActive active in sActives.Values)
					{
						if (now - active.CreateTime > sSlowFuncDelayTime)
						{
							print_log = true;
							break;
						}

						num += 1;

						if (num >= 10)
							break;
					}
				}
				catch (Exception)
				{
				}
				finally
				{
					xEntity.Unlock(sActives);
				}
 
				xEntity.Lock(sThreads);
				try
				{  
					// Removes at most one entry per pass: the last one seen with a null value
					// whose key is above zero.
					int remove = 0;

					foreach (KeyValuePair<int, xThread> thread in sThreads)
					{
						if (thread.Value == null)
							remove = thread.Key;
					}

					if (remove > 0)
						sThreads.Remove(remove);
				}
				catch (Exception)
				{
				}
				finally
				{
					xEntity.Unlock(sThreads);
				} 
			}
		}
	}

}
