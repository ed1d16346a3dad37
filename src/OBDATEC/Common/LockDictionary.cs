/*
 * A Dictionary whose add, set, remove, lookup and clear calls each take one shared lock. These
 * methods hide the base ones with new, so the lock applies only through a LockDictionary-typed
 * reference. The indexer, ContainsKey and enumeration take no lock, and LockObj is exposed so
 * callers can lock around them.
 */
using System.Collections.Generic;

namespace OBDATEC.Common
{
    public class LockDictionary<TKey,TValue> : Dictionary<TKey, TValue>
    {
        private object _lockObj = new object();
        
        public object LockObj
        {
            get
            {
                return _lockObj;
            }
        }

        public new void Add(TKey key, TValue value)
        {
            lock (_lockObj)
            {
                base.Add(key, value);
            }
        }

        /// <summary>
        /// Unlike Add, overwrites an existing key instead of throwing.
        /// </summary>
        public void Set(TKey key, TValue value)
        {
            lock (_lockObj)
            {
                base[key] = value;
            }
        }

        public new void Remove(TKey key)
        {
            lock (_lockObj)
            {
                base.Remove(key);
            }
        }

        public new bool TryGetValue(TKey key, out TValue value)
        {
            lock (_lockObj)
            {
                if (base.TryGetValue(key, out value))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public new void Clear()
        {
            lock (_lockObj)
            {
                base.Clear();
            }
        }
    }
}
