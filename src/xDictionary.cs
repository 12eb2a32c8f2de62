/*
 * Wraps a Dictionary so every read and write runs between xEntity.Lock(DB) and xEntity.Unlock(DB),
 * with the unlock in a finally block so it runs even when the body throws. Failures become neutral
 * results (0, false, default or an empty array) after being passed to Error. Missing or null keys
 * in Get, and any failure in Remove, return without calling Error. Add, Remove and Clear set
 * Modify, which tells Values to rebuild its cached array.
 */
using System;
using System.Collections.Generic;

namespace AlsaVik
{
    public class xDictionary<TKey, TValue> : xObject
    {
        public Dictionary<TKey, TValue> DB { get; private set; }
        public TValue this[TKey Key]
        {
            get { return Get(Key); }
            // Setting through the indexer overwrites an existing key instead of failing on a
            // duplicate. Reading a missing key yields default(TValue) instead of throwing.
            set { Add(Key, value); }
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
                catch (Exception E)
                {
                    Error(E);
                    return 0;
                }
                finally
                {
                    xEntity.Unlock(DB);
                }
            }
        }

        /// <summary>
        /// Set by every Add, Remove and Clear (Remove sets it even when the key was absent), and
        /// cleared when Values rebuilds Array.
        /// </summary>
        private bool Modify;
        private TValue[] Array;

        public TValue[] Values
        {
            get
            {
                xEntity.Lock(DB);
                try
                {
                    // Callers get the same cached array until the next change, so two reads with
                    // no change between them return one instance, and writing into it alters what
                    // later readers see.
                    if (Modify || Array == null)
                    {
                        Modify = false;
                        Array = new TValue[DB.Count];
                        DB.Values.CopyTo(Array, 0);
                    }

                    return Array;
                }
                catch (Exception E)
                {
                    Error(E);
                    return new TValue[0];
                }
                finally
                {
                    xEntity.Unlock(DB);
                }
            }
        }

        public xDictionary()
        {
            DB = new Dictionary<TKey, TValue>();
        }

        public bool ContainsKey(TKey Key)
        {
            xEntity.Lock(DB);
            try
            {
                return DB.ContainsKey(Key);
            }
            catch (Exception E)
            {
                Error(E);
                return false;
            }
            finally
            {
                xEntity.Unlock(DB);
            }
        }

        public TValue Get(TKey Key)
        {
            xEntity.Lock(DB);
            try
            {
                return DB[Key];
            }
            catch (KeyNotFoundException)
            {
                return default(TValue);
            }
            catch (ArgumentNullException)
            {
                // A null key makes the Dictionary indexer throw ArgumentNullException, so
                // Get(null) also returns default.
                return default(TValue);
            }
            catch (Exception E)
            {
                Error(E);
                return default(TValue);
            }
            finally
            {
                xEntity.Unlock(DB);
            }
        }

        public bool Add(TKey Key, TValue Value)
        {
            xEntity.Lock(DB);
            try
            {
                DB[Key] = Value;

                // The assignment yields true, so a successful Add both marks the cache stale and
                // reports success.
                return Modify = true;
            }
            catch (Exception E)
            {
                Error(E);
                return false;
            }
            finally
            {
                xEntity.Unlock(DB);
            }
        }

        public bool Remove(TKey Key)
        {
            xEntity.Lock(DB);
            try
            {
                bool Removed = DB.Remove(Key);

                Modify = true;

                return Removed;
            }
            catch
            {
                return false;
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
            catch (Exception E)
            {
                Error(E);
            }
            finally
            {
                xEntity.Unlock(DB);
            }
        }
    }
}
