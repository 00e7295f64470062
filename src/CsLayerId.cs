using System.Collections.Generic;

namespace DalraDor
{
	/// <summary>
	/// Identity of a layer, used as its key in layer groups. A layer that can hold others gets
	/// the next number; the others share -1. Every id is listed until its layer is disposed.
	/// </summary>
	public class CsLayerId
	{
		private static readonly List<CsLayerId> list = new List<CsLayerId>();
		private static int nextId;

		public CsLayerBase Owner { get; private set; }
		public int Id { get; private set; }

		public CsLayerId(CsLayerBase owner) : this(owner, nextId++)
		{
		}

		public CsLayerId(CsLayerBase owner, int id)
		{
			Owner = owner;
			Id = id;
			lock (list)
			{
				list.Add(this);
			}
		}

		/// <summary>
		/// The live layers of a type, in a new list (the caller may dispose them).
		/// </summary>
		public static List<CsLayerBase> GetLayerList(LayerType type)
		{
			var result = new List<CsLayerBase>();
			lock (list)
			{
				list.RemoveAll(x => x.Owner.IsDispose);
				foreach (var item in list)
				{
					if (item.Owner.LayerType == type && item.Owner.LayerId == item)
					{
						result.Add(item.Owner);
					}
				}
			}
			return result;
		}
	}
}
