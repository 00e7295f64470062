/*
 * Holds sound loop points as a serialized list and, after deserialization, a lookup by lowercased
 * name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;	

namespace DalraDor.Sound
{
	[Serializable] 
	public class LoopPointList : ISerializationCallbackReceiver
	{
		[Serializable]
		public class LoopPoint
		{
			[SerializeField]
			public string name;
			public float introBoundary;
			public float loopingBoundary;
		}	

		[SerializeField] 
		public List<LoopPoint> loopPoint;
		
		[NonSerialized]
		public Dictionary<string, LoopPoint> loopPointMap;

		public void OnBeforeSerialize()
		{

		}

		public void OnAfterDeserialize()
		{
			loopPointMap = new Dictionary<string, LoopPoint>();

			foreach (var t in loopPoint)
			{
				// Names are lowercased, so two names differing only in case make Add throw.
				loopPointMap.Add( t.name.ToLower(), t );	
			}

		}

		public LoopPoint Search( string name )
		{
			// Before deserialization there is no map and every search gives null.
			if( loopPointMap == null ) return null;

			// Lowercasing the query makes the lookup case-insensitive.
			var key = name.ToLower();
			if( !loopPointMap.ContainsKey( key ) ) return null;


			return loopPointMap[ key ];
		}
	}
}
