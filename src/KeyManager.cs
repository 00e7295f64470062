using System;
using System.Collections.Generic;

namespace DalraDor
{
	/// <summary>
	/// Singleton registry of items by key (planes, sounds, graphics, relative statuses...).
	/// A missing key reads as null. Storing an item under a key names the item after it.
	/// </summary>
	public class KeyManager<TSelf, TItem> : SingletonClass<TSelf>
		where TSelf : class, new()
		where TItem : class
	{
		protected Dictionary<string, TItem> objectList = new Dictionary<string, TItem>();

		public TItem this[string key]
		{
			get
			{
				TItem item;
				if (key != null && objectList.TryGetValue(key, out item))
				{
					return item;
				}
				return null;
			}
			set
			{
				BeforeOverWrite(key, value);
				objectList[key] = value;
				(value as IKeyName)?.UpdateKeyName(key);
			}
		}

		public ICollection<string> Keys
		{
			get { return objectList.Keys; }
		}

		public ICollection<TItem> Values
		{
			get { return objectList.Values; }
		}

		/// <summary>
		/// Called before an item is stored under key, while this[key] still gives the old one.
		/// By default the replaced item is disposed.
		/// </summary>
		public virtual void BeforeOverWrite(string key, TItem newItem)
		{
			var old = this[key];
			if (old != null && old != newItem)
			{
				(old as IDisposable)?.Dispose();
			}
		}

		public void Add(string key, TItem item)
		{
			this[key] = item;
		}

		public bool ContainsKey(string key)
		{
			return key != null && objectList.ContainsKey(key);
		}

		/// <summary>
		/// Only unregisters; the caller disposes the item.
		/// </summary>
		public bool Remove(string key)
		{
			return key != null && objectList.Remove(key);
		}

		public bool Remove(TItem item)
		{
			string key = KeyOf(item);
			return key != null && objectList.Remove(key);
		}

		/// <summary>
		/// The key item is stored under, or null.
		/// </summary>
		public string KeyOf(TItem item)
		{
			foreach (var pair in objectList)
			{
				if (pair.Value == item)
				{
					return pair.Key;
				}
			}
			return null;
		}
	}
}
