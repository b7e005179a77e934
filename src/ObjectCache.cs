/*
 * Keeps objects in a Hashtable keyed by any object. Writes go through SaveCache as an asynchronous
 * delegate call on the thread pool, while reads go straight to the table. SaveCache returns before
 * the store happens, so a GetObject right after it may still return null.
 */
using System;
using System.Collections;

namespace LorveRel
{
	public class ObjectCache
	{
		public virtual void Clear()
		{
			lock (_Cache.SyncRoot)
			{
				_Cache.Clear();
			}
		}
		public virtual void DelObject(object key)
		{
			lock (_Cache.SyncRoot)
			{
				_Cache.Remove(key);
			}
		}

		public virtual object GetObject(object key)
		{
			if (_Cache.ContainsKey(key))
			{
				return _Cache[key];
			}
			return null;
		}
		private void Results(IAsyncResult ar)
		{
			// Completes the asynchronous call started in SaveCache. EndInvoke rethrows any
			// exception raised by SetCache here, on the callback thread.
			EventSaveCache veKeys = (EventSaveCache)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			veKeys.EndInvoke(ar);
		}


		public void SaveCache(object key, object value)
		{
			EventSaveCache veCache = new EventSaveCache(SetCache);
			veCache.BeginInvoke(key, value, new AsyncCallback(Results), null);
		}

		protected virtual void SetCache(object key, object value)
		{//使用lock由于在不同线程存储对象，必须确保每次只有一个线程地去存储对象，使用此lock方法

			lock (_Cache.SyncRoot)
			{
				// An existing key keeps its first value, so saving again under the same key never
				// replaces it.
				if (!_Cache.ContainsKey(key))
				{
					_Cache.Add(key, value);
				}
			}
		}

		/// <summary>
		/// Gets the number of elements actually contained in the cache table.
		/// </summary>
		public int Count
		{
			get
			{
				return _Cache.Count;
			}
		}
		protected Hashtable _Cache = new Hashtable();
		protected object _LockObj = new object();
	}
}
