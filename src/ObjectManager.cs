/*
 * Generic object pool. AllocObject reuses a released object if one exists, otherwise creates one.
 * ReleaseObject returns it to the free list, returning false if it was not in use.
 */
using System.Collections.Generic;

namespace DalraDor
{
	public class ObjectManagerBase<T> where T : class, new()
	{
		protected LinkedList<T> UsedObjects = new LinkedList<T>();
		protected LinkedList<T> FreeObjects = new LinkedList<T>();

		public T AllocObject()
		{
			T ret = default(T);
			if (FreeObjects.Count > 0) {
				ret = FreeObjects.First.Value;
				FreeObjects.RemoveFirst();
			} else {
				ret = new T();
			}
			UsedObjects.AddFirst(ret);
			return ret;
		}

		public bool ReleaseObject(T obj)
		{
			// A linear search, using the type's equality.
			LinkedListNode<T> used = UsedObjects.Find(obj);
			if (used == null) {
				return false;
			}

			UsedObjects.Remove(used);
			FreeObjects.AddFirst(obj);

			return true;
		}
	}


	public class ObjectManager : SingletonClass<ObjectManager>
	{
	}
}
