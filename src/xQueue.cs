/*
 * Wraps a Queue and runs each operation under xEntity.Lock on that queue, keeping a cached
 * snapshot array for access by index. Enqueue, Dequeue and Clear set Modify, so the next read of
 * Values rebuilds the array, and Get and the indexer read through that array. Failures go to
 * Error, and the call returns 0, null or default instead of throwing.
 */
using System;
using System.Collections.Generic;

namespace AlsaVik
{
	public class xQueue<TValue> : xObject
	{
		public Queue<TValue> DB
		{
		    get;
		    private set;
		}
		private bool Modify; 
		private TValue[] Array ;

		public TValue this[int Index]
		{
			get
			{
				return this.Get(Index);
			}
		}

		public int Count
		{
			get
			{
				xEntity.Lock(DB);
				try
				{
					return DB.Count;
				}
				catch (Exception e)
				{
					Error(e);
					return 0;
				}
				finally
				{
					xEntity.Unlock(DB);
				}
			}
		}

		public TValue[] Values
		{
			get
			{
				xEntity.Lock(DB);
				try
				{
					// The array is rebuilt only after a change; between changes every caller gets
					// the same array instance, so writing into it changes what later readers see.
					if (Modify || Array == null)
					{
						Modify = false;
						Array = new TValue[DB.Count];
						int i = 0;
						foreach (TValue value in DB)
							Array[i++] = value;
					}
					return Array;
				}
				catch (Exception e)
				{
					Error(e);
					return null;
				}
				finally
				{
					xEntity.Unlock(DB);
				}
			}
		}

		public xQueue()
			: base()
		{
			DB = new Queue<TValue>();
		}

		public void Enqueue(TValue Value)
		{
			xEntity.Lock(DB);
			try
			{
				DB.Enqueue(Value);
				Modify = true;
			}
			catch (Exception e)
			{
				Error(e);
			}
			finally
			{
				xEntity.Unlock(DB);
			}
		}

		/// <summary>
		/// Returns default(TValue) on an empty queue, which looks the same as a stored default
		/// value.
		/// </summary>
		public TValue Dequeue()
		{
			xEntity.Lock(DB);
			try
			{
				if (DB.Count > 0)
				{
					TValue value = DB.Dequeue();
					Modify = true;
					return value;
				}
			}
			catch (InvalidOperationException)
			{
			}
			catch (Exception e)
			{
				Error(e);
			}
			finally
			{
				xEntity.Unlock(DB);
			}
			return default(TValue);
		} 

		public TValue Get(int Index)
		{
			xEntity.Lock(DB);
			try
			{
				// An index outside the snapshot throws IndexOutOfRangeException, which goes to
				// Error and yields default.
				return Values[Index];
			}
			catch (System.Collections.Generic.KeyNotFoundException)
			{
				return default(TValue);
			}
			catch (Exception e)
			{
				Error(e);
				return default(TValue);
			}
			finally
			{
				xEntity.Unlock(DB);
			}
		}

		public void Clear()
		{
			xEntity.Lock(DB);
			try
			{
				DB.Clear();
				Modify = true;
			}
			catch (Exception e)
			{
				Error(e);
			}
			finally
			{
				xEntity.Unlock(DB);
			}
		}
	}
}
